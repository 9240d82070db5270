/*
 * Carries video-wall, tile, monitor-sequence and decoder data between the local object model and a
 * web service, and sends JSON HTTP requests to that service. The Get*List methods call the shared
 * m_WebServiceStub, convert each stub model with ObjConverter into CommonLib.Channels objects, and
 * return them as a List<BaseObj>, or null on failure. DeviceLogin first resolves the decoder's
 * Uuid through CheckRegistration, then opens a session with POST_SESSION and hands the parsed
 * session value to SetSessionInfo. The WebServer* request methods return the failure code at once
 * while m_strSessionVal is null or empty. Most status-returning methods give 0 or RES_CODE.OK on
 * success and RES_CODE.ERR_MEMORY_ALLOCATION_FAILED for almost any failure.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using Newtonsoft.Json;
using WebServiceStubDll;

using LogLib;
using CommonLib;
using CommonLib.Channels;

namespace DllDataMan
{
    public partial class WebServiceImplementation
    {
        #region LayoutMonitorImplementation

        /// <summary>
        /// Selects the request by strType: "list" fetches the wall spots of the device Uuid with
        /// GET_SPOT_LIST, while "total" and "single" both fetch one spot addressed by ParentUuid
        /// and Uuid with GET_SPOT; any other strType returns null. Callers must tell null (failure)
        /// apart from an empty list (an OK reply with zero spots). For example, "single" with
        /// parent P and id U sends GET_SPOT("P", "U", "deep") and yields a one-element list holding
        /// the converted spot.
        /// </summary>
        public List<BaseObj> GetWallSpotList(string strType, Guid ParentUuid, Guid Uuid)
        {
            // Without a configured server address no stub call is made, and the caller gets null,
            // the same as a failed request.
            if (m_WebServerURL == null || m_WebServerURL.Length == 0)
                return null;


            int nResponseCode = 0;


            if (strType == "list")
            {

                List<BaseObj> lstSpot = new List<BaseObj>();

                // The stub fills WSStubModel through an out parameter, so this new instance is
                // replaced by the call.
                WebServiceStubDll.SpotListStubModel WSStubModel = new WebServiceStubDll.SpotListStubModel();

                // Uuid is sent as the device id, "wall" as the spot type, an empty string as the
                // user group and "deep" as the depth; ParentUuid plays no part on this path.
                nResponseCode = (int)m_WebServiceStub.GET_SPOT_LIST(Uuid.ToString(), "wall", "", "deep", out WSStubModel);

                // Each nested guard falls through to the null return below, so a non-OK status, a
                // null model and a null SpotList all look the same to the caller.
                if (nResponseCode == (int)HTTP_STATUS_CODE.OK)
                {
                    if (WSStubModel != null)
                    {
                        if (WSStubModel.SpotList != null)
                        {
                            foreach (WebServiceStubDll.SpotStubModel ssmL in WSStubModel.SpotList)
                            {
                                // List entries go through ConvertWallSpot, while the single-spot
                                // path uses ConvertStubModelToWallSpot, so the two results come
                                // from separate mapping code.
                                CommonLib.Channels.WallSpot Spot = ObjConverter.ConvertWallSpot(ssmL);
                                lstSpot.Add(Spot);
                            }
                            // Returned even when SpotList was empty, which gives an empty but
                            // non-null list.
                            return lstSpot;
                        }
                    }
                }
                return null;
            }
            else if (strType == "total" || strType == "single")
            {
                List<BaseObj> lstSpot = new List<BaseObj>();
                WebServiceStubDll.SpotStubModel WSStubModel = new WebServiceStubDll.SpotStubModel();
                
                // Unlike the list path, ParentUuid is the first argument here, and both ids are
                // sent in the default hyphenated Guid text form.
                nResponseCode = (int)m_WebServiceStub.GET_SPOT(ParentUuid.ToString(), Uuid.ToString(), "deep", out WSStubModel);

                // Both the status and the model must be good; on success the list always holds
                // exactly one element.
                if (nResponseCode == (int)HTTP_STATUS_CODE.OK && WSStubModel != null)
                {
                    BaseObj Obj = ObjConverter.ConvertStubModelToWallSpot(WSStubModel);
                    lstSpot.Add(Obj);
                    return lstSpot;
                }
                return null;
            }
            // Reached for any strType other than "list", "total" or "single", null included, since
            // the string comparisons are false for null.
            return null;
        }
        /// <summary>
        /// Works like GetWallSpotList but asks for spot type "tile" and uses the tile converters,
        /// so the same strType rules, null returns and one-element single result apply.
        /// </summary>
        public List<BaseObj> GetTileSpotList(string strType, Guid ParentUuid, Guid Uuid) 
        {
            if (m_WebServerURL == null || m_WebServerURL.Length == 0)
                return null;


            int nResponseCode = 0;


            if (strType == "list")
            {

                List<BaseObj> lstSpot = new List<BaseObj>();

                WebServiceStubDll.SpotListStubModel WSStubModel = new WebServiceStubDll.SpotListStubModel();

                // Only the spot type "tile" differs from the wall request; ParentUuid is again not
                // sent on this path.
                nResponseCode = (int)m_WebServiceStub.GET_SPOT_LIST(Uuid.ToString(), "tile", "", "deep", out WSStubModel);

                if (nResponseCode == (int)HTTP_STATUS_CODE.OK)
                {
                    if (WSStubModel != null)
                    {
                        if (WSStubModel.SpotList != null)
                        {
                            foreach (WebServiceStubDll.SpotStubModel ssmL in WSStubModel.SpotList)
                            {
                                // Each entry becomes a TileSpot via ConvertTileSpot; the single
                                // path uses ConvertStubModelToTileSpot instead.
                                CommonLib.Channels.TileSpot Spot = ObjConverter.ConvertTileSpot(ssmL);
                                lstSpot.Add(Spot);
                            }
                            // An OK reply with an empty SpotList yields an empty list, not null.
                            return lstSpot;
                        }
                    }
                }
                return null;
            }
            else if (strType == "total" || strType == "single")
            {
                List<BaseObj> lstSpot = new List<BaseObj>();
                WebServiceStubDll.SpotStubModel WSStubModel = new WebServiceStubDll.SpotStubModel();

                // Both ids are sent as text; "total" and "single" produce the same request.
                nResponseCode = (int)m_WebServiceStub.GET_SPOT(ParentUuid.ToString(), Uuid.ToString(), "deep", out WSStubModel);

                if (nResponseCode == (int)HTTP_STATUS_CODE.OK && WSStubModel != null)
                {
                    BaseObj Obj = ObjConverter.ConvertStubModelToTileSpot(WSStubModel);
                    lstSpot.Add(Obj);
                    return lstSpot;
                }
                return null;
            }
            // Any other strType, null included, returns null without a stub call.
            return null;
        }
        /// <summary>
        /// Follows the spot methods but reads monitor sequences: "list" calls GET_SEQUENCE_LIST for
        /// the device Uuid with type "monitor", and every other strType, including null or a
        /// misspelling, takes the single GET_SEQUENCE path instead of returning null. So strType
        /// "abc" with parent P and id U still sends GET_SEQUENCE("P", "U", "deep").
        /// </summary>
        public List<BaseObj> GetMonitorSeqList(string strType, Guid ParentUuid, Guid Uuid)
        {
            if (m_WebServerURL == null || m_WebServerURL.Length == 0)
                return null;


            int nResponseCode = 0;


            if (strType == "list")
            {

                List<BaseObj> lstSequence = new List<BaseObj>();

                WebServiceStubDll.SequenceListStubModel WSStubModel = new WebServiceStubDll.SequenceListStubModel();

                nResponseCode = (int)m_WebServiceStub.GET_SEQUENCE_LIST(Uuid.ToString(), "monitor", "", "deep", out WSStubModel);

                if (nResponseCode == (int)HTTP_STATUS_CODE.OK)
                {
                    if (WSStubModel != null)
                    {
                        // Sequence lists arrive in the LayoutList property of
                        // SequenceListStubModel, not in a SpotList.
                        if (WSStubModel.LayoutList != null)
                        {
                            foreach (WebServiceStubDll.SequenceStubModel ssmL in WSStubModel.LayoutList)
                            {
                                // Each stub entry is mapped with ConvertMonitorLayoutSeq into a
                                // MonitorSequence.
                                CommonLib.Channels.MonitorSequence Sequence = ObjConverter.ConvertMonitorLayoutSeq(ssmL);
                                lstSequence.Add(Sequence);
                            }
                            return lstSequence;
                        }
                    }
                }
                return null;
            }
            else
            {
                // This else covers every value except "list", unlike the spot methods, which
                // accept only "total" and "single".
                List<BaseObj> lstSequence = new List<BaseObj>();
                WebServiceStubDll.SequenceStubModel WSStubModel = new WebServiceStubDll.SequenceStubModel();

                nResponseCode = (int)m_WebServiceStub.GET_SEQUENCE(ParentUuid.ToString(), Uuid.ToString(), "deep", out WSStubModel);

                // Returns a one-element list on success and null on a non-OK status or a null
                // model.
                if (nResponseCode == (int)HTTP_STATUS_CODE.OK && WSStubModel != null)
                {
                    BaseObj Obj = ObjConverter.ConvertStubModelToMonitorSequence(WSStubModel);
                    lstSequence.Add(Obj);
                    return lstSequence;
                }
                return null;
            }
        }

        #endregion

        #region VMDImplementation
        //test용 임시 구현
        public int UpdateSVMDecoder(string strType, BaseObj Obj)
        {
            // Stays 0 unless a request fails, so any strType other than "update" returns 0 without
            // contacting the server.
            int nResult = 0;
            if (strType == "update")
            {
                // Obj must be a DecoderServer; any other BaseObj makes this cast throw
                // InvalidCastException before any request is sent.
                WebServiceStubDll.ComponentStubModel ssm = ObjConverter.convert((CommonLib.Channels.DecoderServer)Obj);
                
                // The decoder component is written first, keyed by Obj.Uuid; its monitors are only
                // sent when this PUT returns OK.
                WebServiceStubDll.HTTP_STATUS_CODE nRes = m_WebServiceStub.PUT_COMPONENT(Obj.Uuid, ssm);

                //상위 super에서는 objects->decodermonitors만 들어옴.

                if (nRes == WebServiceStubDll.HTTP_STATUS_CODE.OK)
                {
                    
                    // Each DecoderMonitor is PUT as a channel under its own ParentUuid, in list
                    // order; the first non-OK reply stops the loop, and the PUTs already done are
                    // not undone here.
                    foreach (CommonLib.Channels.DecoderMonitor dm in ((CommonLib.Channels.DecoderServer)Obj).m_lstDecoderMonitor)
                    {
                        WebServiceStubDll.ChannelStubModel chssm = ObjConverter.convert(dm);
                        nRes = m_WebServiceStub.PUT_CHANNEL(dm.ParentUuid, dm.Uuid, chssm);
                        if (nRes != WebServiceStubDll.HTTP_STATUS_CODE.OK)
                        {
                            // A monitor failure gives the same code as a failed component PUT, so
                            // the caller cannot tell which step failed.
                            nResult = (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
                            break;
                        }
                    }
                }
                else
                    return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            }

            return nResult;

        }

        
        /// <summary>
        /// Writes a VideoWall as a component with one PUT keyed by Obj.Uuid and returns 0 on OK,
        /// else the generic failure code. Obj must be a VideoWall or the cast throws. Unlike
        /// UpdateSVMDecoder, no child objects are sent.
        /// </summary>
        public int UpdateVideoWall(BaseObj Obj)
        {
            WebServiceStubDll.ComponentStubModel ssm = ObjConverter.convert((CommonLib.Channels.VideoWall)Obj);
            WebServiceStubDll.HTTP_STATUS_CODE nRes = m_WebServiceStub.PUT_COMPONENT(Obj.Uuid, ssm);

            if (nRes == WebServiceStubDll.HTTP_STATUS_CODE.OK)
                return 0;

            return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
        }
        
        #endregion
        
        /// <summary>
        /// Logs a decoder in two steps: CheckRegistration resolves its Uuid from the decoder's OID,
        /// then POST_SESSION opens a session whose login result feeds SetSessionInfo and the
        /// caller's UserGroupUuid. Returns 0 on success, the code 10000 unchanged, or the generic
        /// failure code.
        /// </summary>
        public int DeviceLogin(BaseObj Obj, ref Guid UserGroupUuid)
        {
            string ssmS = null;

            int nResponseCode = 0;

            Guid DecoderUuid = new Guid();

            // The cast throws for anything that is not a DecoderServer, so the exact-type check
            // further down only filters out DecoderServer subclasses.
            CommonLib.Channels.DecoderServer dec = (CommonLib.Channels.DecoderServer)Obj;

            // DecoderUuid starts as Guid.Empty and is filled by reference; success needs both the
            // adaptor success code and a non-empty Guid.
            nResponseCode = CheckRegistration(ref DecoderUuid, CommonLib.CommUtil.GetOIDFromBaseUnit(dec));

            if (nResponseCode == AdaptorErrors.ERR_ADAPTOR_SUCCESS && DecoderUuid != Guid.Empty)
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("------------------------------------------------------------"));
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("MESSAGE       : VMD Uuid get from SM OK  {0}...!!!", DecoderUuid));
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("------------------------------------------------------------"));

                // The caller's decoder object takes the resolved Uuid here, so it stays changed
                // even if the session step later fails.
                dec.Uuid = DecoderUuid;
            }
            else if (nResponseCode == 10000) //REG_REQUIRED
                return nResponseCode;
            else
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("------------------------------------------------------------"));
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("MESSAGE       : VMD Uuid get from SM fail...!!!"));
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("------------------------------------------------------------"));
                nResponseCode = (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
                return nResponseCode;
            }



            // Exact type comparison: a subclass of DecoderServer skips the session step, and the
            // method returns 0 after registration alone.
            if (Obj.GetType() == typeof(CommonLib.Channels.DecoderServer))
            {
                string strDecoderOID = "";

                // The byte OID is turned into its string form, which is both stored as the
                // authorization password and passed to POST_SESSION.
                CommonLib.CommUtil.ConvertbyteOIDTostrOID(ref strDecoderOID, CommonLib.CommUtil.GetOIDFromBaseUnit(dec));

                

                // Set before POST_SESSION and left in place even if the session request fails.
                m_strAuthorizationUserPassword = strDecoderOID;

                uint nToken = 0;
                uint nSession = 0;
                // The session is requested for the resolved DecoderUuid; ssmS receives the raw
                // reply that GET_LOGIN_RESULT parses below.
                nResponseCode = (int)m_WebServiceStub.POST_SESSION(false, DecoderUuid.ToString(),
                                strDecoderOID, "0", 4098, "127.0.0.1/GetSession", ref nToken, ref nSession, ref ssmS);
                if (nResponseCode == (int)HTTP_STATUS_CODE.OK)
                {
                    string ssmURI = "";
                    string userGroup = "";
                    string Version = "";
                    string ssmSVal = "";
                    uint nCode = 0;

                    uint DdnsPort = 0;

                    uint HttpsPort = 0;

                    uint HttpsMport = 0;

                    // Splits the login reply held in ssmS into URI, user group, version, code,
                    // session value and three port fields.
                    m_WebServiceStub.GET_LOGIN_RESULT(ssmS, out ssmURI, out userGroup, out Version, out nCode, out ssmSVal, out DdnsPort, out HttpsPort, out HttpsMport);
                    //ssm에서 적용하는 UserGroup에 따라 Decoder또한 UserGroup Uuid 설정됨.

                    SetSessionInfo("", ssmSVal);

                    

                    // An empty user group leaves the caller's UserGroupUuid as it was; a non-empty
                    // value that is not a valid Guid makes Guid.Parse throw FormatException out of
                    // this method.
                    if (!string.IsNullOrEmpty(userGroup))
                        UserGroupUuid = Guid.Parse(userGroup);

                    // Success is reported as 0, not as the HTTP status of the session request.
                    nResponseCode = 0;
                }
                else
                {
                    nResponseCode = (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
                }
            }
            else
                return 0; //회피코드.

            return nResponseCode;
        }


        /// <summary>
        /// Ends the session by sending DELETE to the V1 session resource; a missing server address
        /// fails without a request.
        /// </summary>
        public int DeviceLogout(BaseObj Obj)
        {

            if (m_WebServerURL == null || m_WebServerURL.Length == 0)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            string ssmURI = m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/V1/Session";
            // Any status other than OK returns the generic failure code.
            WebServiceStubDll.HTTP_STATUS_CODE nRes = m_WebServiceStub.DELETE(ssmURI, true);

            if (nRes == WebServiceStubDll.HTTP_STATUS_CODE.OK)
            {
                return 0;
            }
            else
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
        }

        /// <summary>
        /// Copies connection and login settings into the shared stub; a null argument keeps the
        /// stub's current value, while an empty string overwrites it, so callers can change one
        /// field by passing null for the rest.
        /// </summary>
        public void SetVMDWebServiceStubInfo(string strAddress, string strPort, string strID, string strPassword, string strSession)
        {
            if (strAddress != null)
                m_WebServiceStub.ADDRESS = strAddress;

            if (strPort != null)
                m_WebServiceStub.PORT = strPort;

            if (strID != null)
                m_WebServiceStub.LOGIN_ID = strID;

            if (strPassword != null)
                m_WebServiceStub.LOGIN_PW = strPassword;

            if (strSession != null)
                m_WebServiceStub.SESSION = strSession;
        }

        /// <summary>
        /// Pass-through: the stub's HTTP status is returned as an int, and its out value replaces
        /// whatever the caller's ref variable held.
        /// </summary>
        public int GET_SEQUENCE_LIST(string device_id, string sequence_type, string usergroup, string depth, ref WebServiceStubDll.SequenceListStubModel sequenceList)
        {
            return (int)m_WebServiceStub.GET_SEQUENCE_LIST(device_id, sequence_type, usergroup, depth, out sequenceList);
        }

        /// <summary>
        /// Same pass-through pattern for wall layouts: status as int, and the ref argument is
        /// overwritten with the stub's result.
        /// </summary>
        public int GET_WALL_LAYOUT_LIST(string device_id, string usergroup_id, string depth, ref WebServiceStubDll.WallLayoutListStubModel layoutList)
        {
            return (int)m_WebServiceStub.GET_WALL_LAYOUT_LIST(device_id, usergroup_id, depth, out layoutList);
        }

        /// <summary>
        /// Same pass-through pattern for spot lists, without the conversion done by GetWallSpotList
        /// and GetTileSpotList.
        /// </summary>
        public int GET_SPOT_LIST(string device_id, string spot_type, string usergroup, string depth, ref WebServiceStubDll.SpotListStubModel spotList)
        {
            return (int)m_WebServiceStub.GET_SPOT_LIST(device_id, spot_type, usergroup, depth, out spotList);
        }



        /// <summary>
        /// Sends strContent as a JSON PUT to strURL with a 10-second timeout and returns the full
        /// response body through strResponseBuffer. A missing session, any exception or an empty
        /// body gives the generic failure code; otherwise RES_CODE.OK.
        /// </summary>
        public int WebServerUpdateLayoutRequest(string strURL, ref string strResponseBuffer, byte[] strContent)
        {
            // A null or empty session value fails before any request object is created, so
            // m_strSessionVal must hold a value before this or any of the request methods below is
            // called.
            if (m_strSessionVal == null)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            if (m_strSessionVal.Length == 0)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            RES_CODE res = RES_CODE.OK;

            // WebRequest.Create throws for a null or malformed URL; this happens outside the try
            // block, so it reaches the caller instead of becoming a failure code.
            HttpWebRequest HttpWebRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse HttpWebResponse = null;
            Stream stream = null;

            HttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            HttpWebRequest.ContentType = "application/json;charset=UTF-8";
            HttpWebRequest.Accept = "application/json";
            // ContentLength must match the bytes written; a null body sends an empty request with
            // length 0.
            if (strContent == null)
                HttpWebRequest.ContentLength = 0;
            else
                HttpWebRequest.ContentLength = strContent.Length;
            // Timeout is in milliseconds, so this request waits up to 10 seconds.
            HttpWebRequest.Timeout = 10000;

            // Headers are set before GetRequestStream or GetResponse, because HttpWebRequest
            // rejects header changes once the request has started.
            AddAuthorizationHeader(HttpWebRequest, strURL);

            HttpWebRequest.Method = "PUT";

            try
            {
                // The body is written and its stream closed before GetResponse, which completes
                // the request.
                if (strContent != null && HttpWebRequest.ContentLength > 0)
                {
                    Stream requestStream = HttpWebRequest.GetRequestStream();
                    requestStream.Write(strContent, 0, strContent.Length);
                    requestStream.Close();
                }

                // GetResponse throws WebException for error statuses, so only a success reply
                // reaches the reading code; this method catches every exception type.
                HttpWebResponse = (HttpWebResponse)HttpWebRequest.GetResponse();




                // Both port branches read the whole body the same way.
                if (HttpWebRequest.Address.Port == m_nV1Port)
                {
                    stream = HttpWebResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(stream);
                    strResponseBuffer = reader.ReadToEnd();
                    reader.Close();
                }
                else
                {
                    stream = HttpWebResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(stream);
                    strResponseBuffer = reader.ReadToEnd();
                    reader.Close();
                }

                HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();
            }
            catch (Exception x)
            {
                // Closes what was opened, then logs the method, URL and exception message to the
                // network log before returning the generic failure.
                if (HttpWebResponse != null)
                    HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();

                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("####[{0}]{1} : {2} ", HttpWebRequest.Method, strURL, x.Message), SUB_LOG_TYPE.LOG_TYPE_NETWORK);

                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            // A successful reply with an empty body still counts as a failure.
            if (strResponseBuffer.Length == 0)
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]{0}  : Result Length 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            return (int)res;
        }

        public void FinishWebRequest(IAsyncResult result)
        {
        }

        /// <summary>
        /// Posts strContent as JSON with a 4.5-second timeout, the shortest in this file. On the V1
        /// port the body is not read and strResponseBuffer gets the status name; on other ports it
        /// gets the body. Only WebException is caught, so other exceptions reach the caller.
        /// </summary>
        public int WebServerSendResourceMonitoringRequest(string strURL, ref string strResponseBuffer, byte[] strContent)
        {
            if (m_strSessionVal == null)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            if (m_strSessionVal.Length == 0)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            RES_CODE res = RES_CODE.OK;

            HttpWebRequest HttpWebRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse HttpWebResponse = null;
            Stream stream = null;

            HttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            HttpWebRequest.ContentType = "application/json;charset=UTF-8";
            HttpWebRequest.Accept = "application/json";
            if (strContent == null)
                HttpWebRequest.ContentLength = 0;
            else
                HttpWebRequest.ContentLength = strContent.Length;
            HttpWebRequest.Timeout = 4500;

            AddAuthorizationHeader(HttpWebRequest, strURL);

            HttpWebRequest.Method = "POST";

            try
            {
                if (strContent != null && HttpWebRequest.ContentLength > 0)
                {
                    Stream requestStream = HttpWebRequest.GetRequestStream();
                    requestStream.Write(strContent, 0, strContent.Length);
                    requestStream.Close();
                }

                HttpWebResponse = (HttpWebResponse)HttpWebRequest.GetResponse();


                // Address is the URI that actually answered, so after a redirect the port of the
                // final target decides this branch.
                if (HttpWebRequest.Address.Port == m_nV1Port)
                {
                    // HttpStatusCode formatted with {0} yields its enum name, so a 200 reply
                    // stores "OK" and a 201 reply "Created"; this buffer is never empty.
                    strResponseBuffer = String.Format("{0}", HttpWebResponse.StatusCode);
                }
                else
                {
                    stream = HttpWebResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(stream);
                    strResponseBuffer = reader.ReadToEnd();
                    reader.Close();
                }

                if (HttpWebResponse != null)
                    HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();

            }
            catch (WebException x)
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, strURL + " : " + x.Message, SUB_LOG_TYPE.LOG_TYPE_NETWORK);

                if (HttpWebResponse != null)
                    HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();

                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            // Reachable only with an empty body from a non-V1 port, since a status name is never
            // empty.
            if (strResponseBuffer.Length == 0)
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]{0}  : Result Length 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            return (int)res;
        }

        /// <summary>
        /// Sends strContent with PUT when bUpdate is true, POST otherwise, with a 10-second
        /// timeout, and returns the response body. Its one special case is a WebException carrying
        /// a reply with status 807, which returns 1091 instead of the generic failure code.
        /// </summary>
        public int WebServerSMAssignRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            if (m_strSessionVal == null)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            if (m_strSessionVal.Length == 0)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            RES_CODE res = RES_CODE.OK;

            HttpWebRequest HttpWebRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse HttpWebResponse = null;
            Stream stream = null;

            HttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            HttpWebRequest.ContentType = "application/json;charset=UTF-8";
            HttpWebRequest.Accept = "application/json";
            if (strContent == null)
                HttpWebRequest.ContentLength = 0;
            else
                HttpWebRequest.ContentLength = strContent.Length;
            HttpWebRequest.Timeout = 10000;

            AddAuthorizationHeader(HttpWebRequest, strURL);

            // bUpdate selects PUT or POST; both branches write the same message to the
            // configuration log.
            if (bUpdate)
            {
                HttpWebRequest.Method = "PUT";
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]UPDATE URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CONFIGURATION);
            }
            else
            {
                HttpWebRequest.Method = "POST";
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]UPDATE URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CONFIGURATION);
            }

            try
            {
                if (strContent != null && HttpWebRequest.ContentLength > 0)
                {
                    Stream requestStream = HttpWebRequest.GetRequestStream();
                    requestStream.Write(strContent, 0, strContent.Length);
                    requestStream.Close();
                }

                HttpWebResponse = (HttpWebResponse)HttpWebRequest.GetResponse();

                // Unlike most request methods here, the body is read whatever the port.
                stream = HttpWebResponse.GetResponseStream();
                StreamReader reader = new StreamReader(stream);
                strResponseBuffer = reader.ReadToEnd();
                reader.Close();

                HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();

            }
            catch (WebException x)
            {
                if (HttpWebResponse != null)
                    HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();

                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("####[{0}]{1} : {2} ", HttpWebRequest.Method, strURL, x.Message), SUB_LOG_TYPE.LOG_TYPE_NETWORK);

                // x.Response is null when no reply arrived, for example on a timeout or a refused
                // connection, so only server replies are checked for a status.
                if (x.Response != null)
                {
                    // A status without a mapping, including ordinary 4xx and 5xx codes, falls
                    // through to the generic failure below.
                    int errcode = (int)((HttpWebResponse)x.Response).StatusCode;
                    
                    if (errcode == 807) //LIMITATION
                    {
                        return 1091;
                    }
                }
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            if (strResponseBuffer.Length == 0)
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]{0}  : Result Length 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            return (int)res;
        }

        /// <summary>
        /// General JSON request with a 15-second timeout: bUpdate selects PUT (logged as UPDATE) or
        /// POST (logged as INSERT). On the V1 port a PUT returns only the status name in
        /// strResponseBuffer, while a POST returns the body; on other ports the body is always
        /// returned.
        /// </summary>
        public int WebServerRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            if (m_strSessionVal == null)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            if (m_strSessionVal.Length == 0)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            RES_CODE res = RES_CODE.OK;

            HttpWebRequest HttpWebRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse HttpWebResponse = null;
            Stream stream = null;

            HttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            HttpWebRequest.ContentType = "application/json;charset=UTF-8";
            HttpWebRequest.Accept = "application/json";
            if (strContent == null)
                HttpWebRequest.ContentLength = 0;
            else
                HttpWebRequest.ContentLength = strContent.Length;
            HttpWebRequest.Timeout = 15000;

            AddAuthorizationHeader(HttpWebRequest, strURL);

            if(bUpdate)
            {
                HttpWebRequest.Method = "PUT";
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]UPDATE URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CONFIGURATION);
            }
            else
            {
                HttpWebRequest.Method = "POST";
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]INSERT URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CONFIGURATION);
            }  

            try
            {
                if (strContent != null && HttpWebRequest.ContentLength > 0)
                {
                    Stream requestStream = HttpWebRequest.GetRequestStream();
                    requestStream.Write(strContent, 0, strContent.Length);
                    requestStream.Close();
                }

                HttpWebResponse = (HttpWebResponse)HttpWebRequest.GetResponse();

                //mqtt port는 put login 시에만 raw response message 받음.
                if (HttpWebRequest.Address.Port == m_nV1Port)
                {
                    // The method set above decides the branch, so only a PUT takes the status-name
                    // path.
                    if (HttpWebRequest.Method == "PUT")
                    {
                        // A 200 reply stores "OK"; this path cannot fail the empty-buffer check
                        // below.
                        strResponseBuffer = String.Format("{0}", HttpWebResponse.StatusCode);  
                    }
                    else//개별 layout get
                    {
                        stream = HttpWebResponse.GetResponseStream();
                        StreamReader reader = new StreamReader(stream);
                        strResponseBuffer = reader.ReadToEnd();
                        reader.Close();
                    }
                }
                else
                {
                    stream = HttpWebResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(stream);
                    strResponseBuffer = reader.ReadToEnd();
                    
                    reader.Close();
                }

                HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();
            }
            catch (WebException x)
            {
                if (HttpWebResponse != null)
                    HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();

                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("####[{0}]{1} : {2} ", HttpWebRequest.Method, strURL, x.Message), SUB_LOG_TYPE.LOG_TYPE_NETWORK);

                // Every WebException, whatever its status, gives the same failure code here.
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            // Only a body that was read can be empty, so a V1 POST or any non-V1 request with no
            // content fails here.
            if (strResponseBuffer.Length == 0)
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]{0}  : Result Length 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            return (int)res;
        }

        /// <summary>
        /// Always PUTs strContent with a 15-second timeout and returns the response body whatever
        /// the port. A missing session, a WebException or an empty body gives the generic failure
        /// code; other exceptions reach the caller.
        /// </summary>
        public int WebServerRequest_DDNS(string strURL, ref string strResponseBuffer, byte[] strContent)
        {
            if (m_strSessionVal == null)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            if (m_strSessionVal.Length == 0)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            RES_CODE res = RES_CODE.OK;

            HttpWebRequest HttpWebRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse HttpWebResponse = null;
            Stream stream = null;

            HttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            HttpWebRequest.ContentType = "application/json;charset=UTF-8";
            HttpWebRequest.Accept = "application/json";
            if (strContent == null)
                HttpWebRequest.ContentLength = 0;
            else
                HttpWebRequest.ContentLength = strContent.Length;
            HttpWebRequest.Timeout = 15000;

            AddAuthorizationHeader(HttpWebRequest, strURL);

            HttpWebRequest.Method = "PUT";
            // The URL is written to the configuration log before the request is sent, so a failed
            // request is still logged there.
            LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]UPDATE URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CONFIGURATION);
            try
            {
                if (strContent != null && HttpWebRequest.ContentLength > 0)
                {
                    Stream requestStream = HttpWebRequest.GetRequestStream();
                    requestStream.Write(strContent, 0, strContent.Length);
                    requestStream.Close();
                }

                HttpWebResponse = (HttpWebResponse)HttpWebRequest.GetResponse();

                //mqtt port는 put login 시에만 raw response message 받음.
                if (HttpWebRequest.Address.Port == m_nV1Port)
                {
                    stream = HttpWebResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(stream);
                    strResponseBuffer = reader.ReadToEnd();
                    reader.Close();
                }
                else
                {
                    stream = HttpWebResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(stream);
                    strResponseBuffer = reader.ReadToEnd();
                    reader.Close();
                }

                HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();
            }
            catch (WebException x)
            {
                if (HttpWebResponse != null)
                    HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();

                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("####[{0}]{1} : {2} ", HttpWebRequest.Method, strURL, x.Message), SUB_LOG_TYPE.LOG_TYPE_NETWORK);

                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            if (strResponseBuffer.Length == 0)
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]{0}  : Result Length 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            return (int)res;
        }

        /// <summary>
        /// POSTs strContent with a 40-second timeout, the longest in this file, and never reads the
        /// body: strResponseBuffer always gets the status name, such as "OK". Success therefore
        /// depends only on GetResponse not throwing.
        /// </summary>
        public int WebServerRequest_EmailTest(string strURL, ref string strResponseBuffer, byte[] strContent)
        {
            if (m_strSessionVal == null)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            if (m_strSessionVal.Length == 0)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            RES_CODE res = RES_CODE.OK;

            HttpWebRequest HttpWebRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse HttpWebResponse = null;
            Stream stream = null;

            HttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            HttpWebRequest.ContentType = "application/json;charset=UTF-8";
            HttpWebRequest.Accept = "application/json";
            if (strContent == null)
                HttpWebRequest.ContentLength = 0;
            else
                HttpWebRequest.ContentLength = strContent.Length;
            HttpWebRequest.Timeout = 40000;

            AddAuthorizationHeader(HttpWebRequest, strURL);

            HttpWebRequest.Method = "POST";
            LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]INSERT URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CONFIGURATION);
            
            try
            {
                if (strContent != null && HttpWebRequest.ContentLength > 0)
                {
                    Stream requestStream = HttpWebRequest.GetRequestStream();
                    requestStream.Write(strContent, 0, strContent.Length);
                    requestStream.Close();
                }

                HttpWebResponse = (HttpWebResponse)HttpWebRequest.GetResponse();

                // The status name is never empty, so the empty-buffer check below cannot fail on
                // this path.
                strResponseBuffer = String.Format("{0}", HttpWebResponse.StatusCode);
                
                HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();
            }
            catch (WebException x)
            {
                if (HttpWebResponse != null)
                    HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();

                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("####[{0}]{1} : {2} ", HttpWebRequest.Method, strURL, x.Message), SUB_LOG_TYPE.LOG_TYPE_NETWORK);

                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            if (strResponseBuffer.Length == 0)
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]{0}  : Result Length 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            return (int)res;
        }

        /// <summary>
        /// Same flow as WebServerRequest, with PUT or POST chosen by bUpdate and a V1-port PUT
        /// returning only the status name. It adds two error mappings: a reply with status 404
        /// returns 514 and status 400 returns 991; other failures give the generic code.
        /// </summary>
        public int WebServerRequest_SSLOption(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            if (m_strSessionVal == null)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            if (m_strSessionVal.Length == 0)
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;

            RES_CODE res = RES_CODE.OK;

            HttpWebRequest HttpWebRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse HttpWebResponse = null;
            Stream stream = null;

            HttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            HttpWebRequest.ContentType = "application/json;charset=UTF-8";
            HttpWebRequest.Accept = "application/json";
            if (strContent == null)
                HttpWebRequest.ContentLength = 0;
            else
                HttpWebRequest.ContentLength = strContent.Length;
            HttpWebRequest.Timeout = 15000;

            AddAuthorizationHeader(HttpWebRequest, strURL);

            if (bUpdate)
            {
                HttpWebRequest.Method = "PUT";
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]UPDATE URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CONFIGURATION);
            }
            else
            {
                HttpWebRequest.Method = "POST";
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]INSERT URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CONFIGURATION);
            }

            try
            {
                if (strContent != null && HttpWebRequest.ContentLength > 0)
                {
                    Stream requestStream = HttpWebRequest.GetRequestStream();
                    requestStream.Write(strContent, 0, strContent.Length);
                    requestStream.Close();
                }

                HttpWebResponse = (HttpWebResponse)HttpWebRequest.GetResponse();

                //mqtt port는 put login 시에만 raw response message 받음.
                if (HttpWebRequest.Address.Port == m_nV1Port)
                {
                    if (HttpWebRequest.Method == "PUT")
                    {
                        strResponseBuffer = String.Format("{0}", HttpWebResponse.StatusCode);
                    }
                    else
                    {
                        stream = HttpWebResponse.GetResponseStream();
                        StreamReader reader = new StreamReader(stream);
                        strResponseBuffer = reader.ReadToEnd();
                        reader.Close();
                    }
                }
                else
                {
                    stream = HttpWebResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(stream);
                    strResponseBuffer = reader.ReadToEnd();
                    reader.Close();
                }


                HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();

            }
            catch (WebException x)
            {
                if (HttpWebResponse != null)
                    HttpWebResponse.Close();

                if (stream != null)
                    stream.Close();

                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("####[{0}]{1} : {2} ", HttpWebRequest.Method, strURL, x.Message), SUB_LOG_TYPE.LOG_TYPE_NETWORK);

                // Checked only when the server actually replied; timeouts and connection failures
                // carry no Response and fall to the generic code.
                if (x.Response != null)
                {
                    // The status is read from the error reply itself, so 404 and 400 are mapped
                    // only when the server sent them.
                    int errcode = (int)((HttpWebResponse)x.Response).StatusCode;
                    if (errcode == 404) //create하는 event key가 없음.
                    {
                        return 514;
                    }
                    else if (errcode == 400) //LIMITATION
                    {
                        return 991;
                    }
                }
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            if (strResponseBuffer.Length == 0)
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, string.Format("[SSM]{0}  : Result Length 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            return (int)res;
        }
    }
}
