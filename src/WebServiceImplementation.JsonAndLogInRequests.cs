/*
 * Sends JSON HTTP requests through HttpWebRequest and turns each outcome into an integer result
 * code, with reply text passed back through the ref strResponseBuffer. The reply text is the body,
 * an HTTP status name, or a header value, depending on the method. Every method sets a JSON
 * content type, default credentials, a timeout in milliseconds and the header from
 * AddAuthorizationHeader before it sends anything. Most pick PUT/POST or DELETE/GET from a bool
 * flag, write an optional byte body, then read the response. The first three methods refuse to run
 * without a non-empty m_strSessionVal, and the password-change request clears that field. A
 * non-success status or a timeout arrives as an exception, which each method maps to codes in its
 * own way.
 */
using CommonLib;
using CommonMessageForms;
using LogLib;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using WebServiceStubDll;

namespace DllDataMan
{
    public partial class WebServiceImplementation
    {
        /// <summary>
        /// Sends strContent as a POST, or as a PUT when bUpdate is set, and returns SUCCESS with
        /// the reply in strResponseBuffer. On failure it returns a number taken from the server's
        /// JSON error body.
        /// </summary>
        public int WebServerRequestFederation(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            // Session guard: while m_strSessionVal is null or empty, no request is created and the
            // caller gets NW_ERR_NOT_LOGIN.
            if (m_strSessionVal == null) return (Int32)CommonLib.RES_CODE.NW_ERR_NOT_LOGIN;
            if (m_strSessionVal.Length == 0) return (Int32)CommonLib.RES_CODE.NW_ERR_NOT_LOGIN;

            // ret_val is never reassigned, so the success path always returns SUCCESS.
            CommonLib.RES_CODE ret_val = RES_CODE.SUCCESS;
            HttpWebRequest oHttpRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse oHttpResponse = null;
            Stream receiveStream = null;
            oHttpRequest.Credentials = CredentialCache.DefaultCredentials;
            oHttpRequest.ContentType = "application/json;charset=UTF-8";
            oHttpRequest.Accept = "application/json";
            // ContentLength must be set before GetRequestStream is called. A null body sends a
            // zero-length request and skips the write inside the try block.
            if (strContent == null)
                oHttpRequest.ContentLength = 0;
            else
                oHttpRequest.ContentLength = strContent.Length;
            // The timeout is 10 seconds. When it expires, the WebException has no Response, so the
            // result is NW_ERR_SERVER_INTERNAL.
            oHttpRequest.Timeout = 10000;
            
            // Headers must be added before the request stream or the response is opened, because
            // HttpWebRequest refuses header changes once the request has started.
            AddAuthorizationHeader(oHttpRequest, strURL);

            if (bUpdate)
            {
                oHttpRequest.Method = "PUT";
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]UPDATE URL: {0}",strURL), SUB_LOG_TYPE.LOG_TYPE_CMD);
            }
            else
            {
                oHttpRequest.Method = "POST";
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]INSERT URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CMD);
            }

            try
            {

                if (strContent != null && oHttpRequest.ContentLength > 0)
                {
                    Stream oRequestStream = oHttpRequest.GetRequestStream();
                    oRequestStream.Write(strContent, 0, strContent.Length);
                    oRequestStream.Close();
                }

                // GetResponse throws WebException for any non-success status, so only successful
                // replies reach the reading code below.
                oHttpResponse = (HttpWebResponse)oHttpRequest.GetResponse();


                // On the m_nV1Port port, a PUT reply is reduced to its status name, so 200 becomes
                // "OK" and 204 becomes "NoContent". This keeps strResponseBuffer non-empty even
                // when the body is empty. POST replies, and replies on other ports, return the
                // body text.
                if (oHttpRequest.Address.Port == m_nV1Port)
                {
                    if (oHttpRequest.Method == "PUT")
                    {
                        strResponseBuffer = string.Format("{0}", oHttpResponse.StatusCode);
                    }
                    else
                    {
                        receiveStream = oHttpResponse.GetResponseStream();
                        StreamReader myStreamReader = new StreamReader(receiveStream);
                        strResponseBuffer = myStreamReader.ReadToEnd();
                        myStreamReader.Close();
                    }
                }
                else
                {
                    receiveStream = oHttpResponse.GetResponseStream();
                    StreamReader myStreamReader = new StreamReader(receiveStream);
                    strResponseBuffer = myStreamReader.ReadToEnd();
                    myStreamReader.Close();
                }
                oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

            }
            catch (WebException ex)
            {
                // SERVER INTERNAL ERROR
                if (oHttpResponse != null)
                    oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("####[{0}]{1} : {2} ", oHttpRequest.Method, strURL,ex.Message), SUB_LOG_TYPE.LOG_TYPE_ERROR);

                int nErrorCode = 0;

                //1) JSON RESPONSE 데이터 피싱
                if (ex.Response != null)
                {
                    Stream errorStream = ex.Response.GetResponseStream();
                    StreamReader errorReader = new StreamReader(errorStream);
                    strResponseBuffer = errorReader.ReadToEnd();
                    if (errorStream != null) errorStream.Close();
                    if (errorReader != null) errorReader.Close();
                    
                    // The error body must be JSON with a code field. An empty body, or one without
                    // a code, is NW_ERR_SERVER_INTERNAL; a body that is not JSON throws out of this
                    // catch block to the caller.
                    TsmResponseStubModel oStubModel = JsonConvert.DeserializeObject<TsmResponseStubModel>(strResponseBuffer);
                    if (oStubModel == null || oStubModel.code == null)
                        return ((Int32)RES_CODE.NW_ERR_SERVER_INTERNAL);
                    // The last dash-separated part of the code field is the number returned. For
                    // example, "E-404" gives 404, while 401 and 601 become NW_ERR_SERVER_INTERNAL.
                    // If that part is not numeric, TryParse leaves nErrorCode at 0 and 0 is
                    // returned.
                    string[] sValue = oStubModel.code.Split('-');
                    int.TryParse(sValue[sValue.Length - 1], out nErrorCode);
                    if (nErrorCode == 401 || nErrorCode == 601)
                    {
                        return ((Int32)RES_CODE.NW_ERR_SERVER_INTERNAL);
                    }

                }
                else nErrorCode = ((Int32)RES_CODE.NW_ERR_SERVER_INTERNAL);

                // The parsed server number is passed on as it is. With no response at all, such as
                // a timeout or a refused connection, the result is NW_ERR_SERVER_INTERNAL.
                return nErrorCode;

            }

            // A success reply with an empty buffer is reported as NW_ERR_SERVER_INTERNAL, so a
            // caller never gets SUCCESS with nothing to parse.
            if (strResponseBuffer.Length == 0)
            {
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]{0}  : Result Length 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_ERROR);
                return (Int32)RES_CODE.NW_ERR_SERVER_INTERNAL;
            }

            return (Int32)ret_val;
        }

        /// <summary>
        /// Sends a GET, or a DELETE when bDelete is set, with no body. Every WebException collapses
        /// to NW_SVC_NOT_INITIALIZED, whatever status the server sent, so the server's status code
        /// is not passed on.
        /// </summary>
        public int WebServerRequest_JSON(string strURL, ref string strResponseBuffer,  bool bDelete)
        {
            if (m_strSessionVal == null) return (Int32)CommonLib.RES_CODE.NW_ERR_NOT_LOGIN;
            if (m_strSessionVal.Length == 0) return (Int32)CommonLib.RES_CODE.NW_ERR_NOT_LOGIN;

            CommonLib.RES_CODE ret_val = RES_CODE.SUCCESS;

            HttpWebRequest oHttpRequest = (HttpWebRequest)WebRequest.Create(strURL);

            HttpWebResponse oHttpResponse = null;
            Stream receiveStream = null;
            oHttpRequest.Credentials = CredentialCache.DefaultCredentials;
            oHttpRequest.ContentType = "application/json;charset=UTF-8";
            oHttpRequest.Accept = "application/json";
            // No ContentLength is set, because nothing is written to the request stream in this
            // method.
            oHttpRequest.Timeout = 10000;
            
            AddAuthorizationHeader(oHttpRequest, strURL);

            if (bDelete)
            {
                oHttpRequest.Method = "DELETE";
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]DELEETE URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CMD);
            }
            else
            {
                oHttpRequest.Method = "GET";
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]SELECT URL: {0}[json]", strURL), SUB_LOG_TYPE.LOG_TYPE_CMD);
            }
            
            try
            {
                    oHttpResponse = (HttpWebResponse)oHttpRequest.GetResponse();

                    // On the V1 port, a DELETE yields only the status name, for example "OK". A
                    // GET, or any verb on another port, yields the body text.
                    if (oHttpRequest.Address.Port == m_nV1Port)
                    {
                        if (oHttpRequest.Method == "DELETE")
                        {
                            strResponseBuffer = string.Format("{0}", oHttpResponse.StatusCode);
                        }
                        else
                        {
                            receiveStream = oHttpResponse.GetResponseStream();
                            StreamReader myStreamReader = new StreamReader(receiveStream);
                            strResponseBuffer = myStreamReader.ReadToEnd();
                            myStreamReader.Close();
                        }
                    }
                    else
                    {

                        receiveStream = oHttpResponse.GetResponseStream();
                        StreamReader myStreamReader = new StreamReader(receiveStream);
                        strResponseBuffer = myStreamReader.ReadToEnd();
                        myStreamReader.Close();
                    }

                oHttpResponse.Close();

                if (receiveStream != null) receiveStream.Close();

            }
            catch (WebException exception)
            {

                if (oHttpResponse != null) oHttpResponse.Close();

                if (receiveStream != null) receiveStream.Close();

                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("####[{0}]{1} : {2} ", oHttpRequest.Method, strURL, exception.Message), SUB_LOG_TYPE.LOG_TYPE_ERROR);

                return (Int32)CommonLib.RES_CODE.NW_SVC_NOT_INITIALIZED;
            }

            // An empty result on the success path is reported the same way as a network failure.
            if (strResponseBuffer.Length == 0)
            {
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]{0}  : Result Length 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_ERROR);
                return (Int32)CommonLib.RES_CODE.NW_SVC_NOT_INITIALIZED;
            }

            return (Int32)ret_val;
        }

        /// <summary>
        /// Always issues a DELETE with a 40-second timeout, four times the 10 seconds used by most
        /// calls here. Unlike most of the methods above, it catches every exception type, not only
        /// WebException.
        /// </summary>
        public int WebServerInitializeRequest(string strURL, ref string strResponseBuffer)
        {
            if (m_strSessionVal == null) return (Int32)CommonLib.RES_CODE.NW_ERR_NOT_LOGIN;
            if (m_strSessionVal.Length == 0) return (Int32)CommonLib.RES_CODE.NW_ERR_NOT_LOGIN;

            CommonLib.RES_CODE ret_val = RES_CODE.SUCCESS;

            HttpWebRequest oHttpRequest = (HttpWebRequest)WebRequest.Create(strURL);

            HttpWebResponse oHttpResponse = null;
            Stream receiveStream = null;
            oHttpRequest.Credentials = CredentialCache.DefaultCredentials;
            oHttpRequest.ContentType = "application/json;charset=UTF-8";
            oHttpRequest.Accept = "application/json";
            oHttpRequest.Timeout = 40000;

            AddAuthorizationHeader(oHttpRequest, strURL);

            oHttpRequest.Method = "DELETE";

            try
            {
                oHttpResponse = (HttpWebResponse)oHttpRequest.GetResponse();


                // Method was set to DELETE just above, so on the V1 port the inner test always
                // holds and the result is the status name. On other ports the body is read
                // instead.
                if (oHttpRequest.Address.Port == m_nV1Port)
                {
                    if (oHttpRequest.Method == "DELETE")
                    {
                        strResponseBuffer = string.Format("{0}", oHttpResponse.StatusCode);
                    }
                }
                else
                {
                    receiveStream = oHttpResponse.GetResponseStream();
                    StreamReader myStreamReader = new StreamReader(receiveStream);
                    strResponseBuffer = myStreamReader.ReadToEnd();
                    myStreamReader.Close();
                }

                oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

            }
            catch (Exception ex)
            {

                if (oHttpResponse != null) oHttpResponse.Close();

                if (receiveStream != null) receiveStream.Close();

                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("####[{0}]{1} : {2} ", oHttpRequest.Method, strURL,ex.Message), SUB_LOG_TYPE.LOG_TYPE_ERROR);

                // Any failure, whether network, HTTP status or stream, returns
                // NW_SVC_NOT_INITIALIZED.
                return (Int32)CommonLib.RES_CODE.NW_SVC_NOT_INITIALIZED;
            }

            if (strResponseBuffer.Length == 0)
            {
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]{0}  : Result Length 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_ERROR);
                return (Int32)CommonLib.RES_CODE.NW_SVC_NOT_INITIALIZED;
            }

            return (Int32)ret_val;
        }

        /// <summary>
        /// Runs without the session guard, since it is a login call. Each request gets a fresh
        /// CookieContainer and KeepAlive is off, so no cookies or pooled connection carry over from
        /// an earlier call.
        /// </summary>
        public int WebServerVMDLogInRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            CommonLib.RES_CODE ret_val = RES_CODE.SUCCESS;

            HttpWebRequest oHttpRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse oHttpResponse = null;
            Stream receiveStream = null;

            oHttpRequest.Credentials = CredentialCache.DefaultCredentials;
            oHttpRequest.ContentType = "application/json;charset=UTF-8";
            oHttpRequest.Accept = "application/json";
            oHttpRequest.CookieContainer = new CookieContainer();
            oHttpRequest.KeepAlive = false;

            if (strContent == null)
                oHttpRequest.ContentLength = 0;
            else
                oHttpRequest.ContentLength = strContent.Length;
            oHttpRequest.Timeout = 10000;

            AddAuthorizationHeader(oHttpRequest, strURL);

            if (bUpdate)
            {
                oHttpRequest.Method = "PUT";
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]UPDATE URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CMD);
            }
            else
            {
                oHttpRequest.Method = "POST";
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]INSERT URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CMD);
            }

            try
            {

                if (strContent != null && oHttpRequest.ContentLength > 0)
                {
                    Stream oRequestStream = oHttpRequest.GetRequestStream();
                    oRequestStream.Write(strContent, 0, strContent.Length);
                    oRequestStream.Close();
                }

                oHttpResponse = (HttpWebResponse)oHttpRequest.GetResponse();

                // The body is read without an empty-length check, so this method can return
                // SUCCESS with an empty strResponseBuffer.
                receiveStream = oHttpResponse.GetResponseStream();

                StreamReader myStreamReader = new StreamReader(receiveStream);

                strResponseBuffer = myStreamReader.ReadToEnd();

                oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

            }
            catch (WebException ex)
            {
                // SERVER INTERNAL ERROR

                int nErrorCode = 1091;

                // nErrorCode holds the raw HTTP status number when the server answered, and 1091
                // when there was no response. Only the status equal to KEY_MAN_SVC_EXIST_ASSET is
                // remapped below.
                if (ex.Response != null)
                    nErrorCode = (Int32)((HttpWebResponse)ex.Response).StatusCode;

                if (oHttpResponse != null)
                    oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("####[{0}]{1} : {2} ", oHttpRequest.Method, strURL,ex.Message), SUB_LOG_TYPE.LOG_TYPE_ERROR);

                if (nErrorCode == (int)KEY_MAN_SVC_ERR.KEY_MAN_SVC_EXIST_ASSET)
                    return (int)KEY_MAN_SVC_ERR.KEY_MAN_SVC_ERR_INCORRECT_PWD;//이미 로그인 상태지만 기존 로그인 세션 문서가 있는 경우 에러를 기존 약속대로 반환한다. 종료되고 다시 로그인
                else
                    return (Int32)CommonLib.RES_CODE.NW_SVC_NOT_INITIALIZED;//그 외에는 네트워크 에러

            }

            return (Int32)ret_val;
        }


        /// <summary>
        /// strContent must not be null, because its Length is read before the try block. A null
        /// value throws NullReferenceException straight to the caller.
        /// </summary>
        public int WebServerVMDPreRegRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            CommonLib.RES_CODE ret_val = RES_CODE.SUCCESS;

            HttpWebRequest oHttpRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse oHttpResponse = null;
            Stream receiveStream = null;

            oHttpRequest.Credentials = CredentialCache.DefaultCredentials;
            oHttpRequest.ContentType = "application/json;charset=UTF-8";
            oHttpRequest.Accept = "application/json";
            oHttpRequest.ContentLength = strContent.Length;
            oHttpRequest.CookieContainer = new CookieContainer();
            oHttpRequest.KeepAlive = false;
            // The 15-second timeout is longer than the 10 seconds used by most calls here.
            oHttpRequest.Timeout = 15000;

            AddAuthorizationHeader(oHttpRequest, strURL);

            if (bUpdate)
            {
                oHttpRequest.Method = "PUT";
            }
            else
            {
                oHttpRequest.Method = "POST";
            }

            try
            {
                // An empty array skips opening the request stream, and the request goes out with
                // ContentLength 0.
                if (strContent.Length > 0)
                {
                    Stream oRequestStream = oHttpRequest.GetRequestStream();
                    oRequestStream.Write(strContent, 0, strContent.Length);

                    oRequestStream.Close();
                }

                oHttpResponse = (HttpWebResponse)oHttpRequest.GetResponse();

                receiveStream = oHttpResponse.GetResponseStream();

                StreamReader myStreamReader = new StreamReader(receiveStream);

                strResponseBuffer = myStreamReader.ReadToEnd();

                myStreamReader.Close();

                oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

            }
            catch (WebException ex)
            {
                // SERVER INTERNAL ERROR
                if (oHttpResponse != null)
                    oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

                // On failure this returns the raw HTTP status number, for example 404, or 1091
                // when there is no response. It does not return a mapped RES_CODE, so callers see
                // server statuses directly.
                int nErrorCode = 1091;

                if (ex.Response != null)
                    nErrorCode = (Int32)((HttpWebResponse)ex.Response).StatusCode;

                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("####[{0}]{1} : {2} ", oHttpRequest.Method, strURL,ex.Message), SUB_LOG_TYPE.LOG_TYPE_ERROR);

                return nErrorCode;

            }

            if (strResponseBuffer.Length == 0)
            {
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[VMD]{0}   : Result Length = 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_ERROR);
                return (Int32)CommonLib.RES_CODE.NW_SVC_NOT_INITIALIZED;
            }

            return (Int32)ret_val;
        }

        /// <summary>
        /// Login call that also reports lockout details. For a lock status, the LockTime header is
        /// copied into strResponseBuffer and the parsed MissCount header into nLogInFailCnt. URLs
        /// containing "approval" get their own status mapping.
        /// </summary>
        public int WebServerLogInRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate, ref uint nLogInFailCnt)
        {
            CommonLib.RES_CODE ret_val = RES_CODE.SUCCESS;

            HttpWebRequest oHttpRequest = (HttpWebRequest)WebRequest.Create(strURL);

            HttpWebResponse oHttpResponse = null;
            Stream receiveStream = null;
            // Read before the response is closed.
            HttpStatusCode nStatusCode = 0;

            oHttpRequest.Credentials = CredentialCache.DefaultCredentials;
            oHttpRequest.ContentType = "application/json;charset=UTF-8";
            oHttpRequest.Accept = "application/json";
            // A null body is allowed here: ContentLength becomes 0 and the write is skipped.
            oHttpRequest.ContentLength = strContent == null ? 0 : strContent.Length;
            oHttpRequest.CookieContainer = new CookieContainer();
            oHttpRequest.KeepAlive = false;
            oHttpRequest.Timeout = 15000;

            AddAuthorizationHeader(oHttpRequest, strURL);

            if (bUpdate)
            {
                oHttpRequest.Method = "PUT";
            }
            else
            {
                oHttpRequest.Method = "POST";
            }

            try
            {
                if (strContent != null && strContent.Length > 0)
                {
                    Stream oRequestStream = oHttpRequest.GetRequestStream();
                    oRequestStream.Write(strContent, 0, strContent.Length);

                    oRequestStream.Close();
                }

                oHttpResponse = (HttpWebResponse)oHttpRequest.GetResponse();
                nStatusCode = oHttpResponse.StatusCode;

                if (oHttpResponse != null)
                {
                    receiveStream = oHttpResponse.GetResponseStream();
                    if (receiveStream != null)
                    {

                        StreamReader myStreamReader = new StreamReader(receiveStream);

                        strResponseBuffer = myStreamReader.ReadToEnd();

                        myStreamReader.Close();

                        oHttpResponse.Close();

                        receiveStream.Close();
                    }
                }

            }
            catch (WebException ex)
            {
                // SERVER INTERNAL ERROR
                if (oHttpResponse != null)
                    oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

                int nErrorCode = 1091;

                if (ex.Response != null)
                    nErrorCode = (Int32)((HttpWebResponse)ex.Response).StatusCode;

                // For approval URLs, the non-standard statuses 701, 703 and 711 map to
                // NW_ERR_AP_NEED_ACTIVE, NW_ERR_AP_CLEARD and NW_ERR_COMMON_2ND_COMFIRM. Any other
                // status returns 65535. These paths return before the error is logged.
                if (strURL.Contains("approval") && ex.Response != null)
                {
                    if (((HttpWebResponse)ex.Response).StatusCode == (HttpStatusCode)701)   //AP서버에서 아직 활성화 되지 않음
                    {
                        return (Int32)RES_CODE.NW_ERR_AP_NEED_ACTIVE;
                    }
                    else if (((HttpWebResponse)ex.Response).StatusCode == (HttpStatusCode)703)   //단말 최초 사용 - AP 서버 초기화 필요
                    {
                        return (Int32)RES_CODE.NW_ERR_AP_CLEARD;
                    }
                    else if (((HttpWebResponse)ex.Response).StatusCode == (HttpStatusCode)711)   //팀장 확인 오류
                    {
                        return (Int32)RES_CODE.NW_ERR_COMMON_2ND_COMFIRM;
                    }
                    else
                    {
                        return 65535;   //미정 에러..
                    }

                }


                // The lock branch runs only when the HTTP status number itself equals
                // NW_ERR_LOGIN_LOCK or NW_ERR_LOGIN_LOCK_WARNING. In that case strResponseBuffer
                // holds the LockTime header rather than a body.
                if (nErrorCode == (int)CommonLib.RES_CODE.NW_ERR_LOGIN_LOCK || nErrorCode == (int)CommonLib.RES_CODE.NW_ERR_LOGIN_LOCK_WARNING)
                {
                    strResponseBuffer = ((HttpWebResponse)ex.Response).Headers["LockTime"];

                    // A missing MissCount header sets the count to 0. A non-numeric value makes
                    // uint.Parse throw FormatException out of this catch block to the caller.
                    string sLogInFailCnt = ((HttpWebResponse)ex.Response).Headers["MissCount"];
                    if (sLogInFailCnt != null)
                        nLogInFailCnt = uint.Parse(sLogInFailCnt);
                    else
                        nLogInFailCnt = 0;

                }
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("####[{0}]{1} : {2} ", oHttpRequest.Method, strURL, ex.Message), SUB_LOG_TYPE.LOG_TYPE_ERROR);      
                // Non-approval failures return the raw status number, or 1091, after any lock
                // fields have been filled.
                return nErrorCode;

            }

            // A 200 reply on an approval URL is SUCCESS even when its body is empty. Other cases,
            // for example a 201 with an empty body, fall through to the empty check and get
            // NW_SVC_NOT_INITIALIZED.
            if (strURL.Contains("approval") && nStatusCode == HttpStatusCode.OK)
            {
                return (int)RES_CODE.SUCCESS;
            }

            if (strResponseBuffer.Length == 0)
            {
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]{0}   : Result Length = 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_ERROR);
                return (Int32)CommonLib.RES_CODE.NW_SVC_NOT_INITIALIZED;
            }

            return (Int32)ret_val;
        }

        /// <summary>
        /// Sends a password change and keeps only the status name in strResponseBuffer. The reply
        /// body is never read, and receiveStream stays null throughout.
        /// </summary>
        public int WebServerPwdChangeRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            CommonLib.RES_CODE ret_val = RES_CODE.SUCCESS;

            HttpWebRequest oHttpRequest = (HttpWebRequest)WebRequest.Create(strURL);

            HttpWebResponse oHttpResponse = null;
            Stream receiveStream = null;

            oHttpRequest.Credentials = CredentialCache.DefaultCredentials;
            oHttpRequest.ContentType = "application/json;charset=UTF-8";
            oHttpRequest.Accept = "application/json";

            // Clears the session before the request is sent, whether or not the change succeeds.
            // After this call, the three session-guarded methods above return NW_ERR_NOT_LOGIN
            // unless m_strSessionVal is set again.
            m_strSessionVal = "";

            oHttpRequest.Timeout = 10000;

            AddAuthorizationHeader(oHttpRequest, strURL);

            if (bUpdate)
            {
                oHttpRequest.Method = "PUT";
            }
            else
            {
                oHttpRequest.Method = "POST";
            }

            try
            {
                // A null strContent throws NullReferenceException here, and the catch-all below
                // turns it into NW_SVC_NOT_INITIALIZED.
                if (strContent.Length > 0)
                {
                    Stream oRequestStream = oHttpRequest.GetRequestStream();
                    oRequestStream.Write(strContent, 0, strContent.Length);

                    oRequestStream.Close();
                }

                oHttpResponse = (HttpWebResponse)oHttpRequest.GetResponse();

                if (oHttpResponse != null)
                {
                    // Only the status name is kept, for example "OK" for 200. Failing statuses
                    // never reach this point, because GetResponse throws for them.
                    strResponseBuffer = string.Format("{0}", oHttpResponse.StatusCode);
                }

                if (oHttpResponse != null)
                    oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

            }
            catch (Exception ex)
            {
                // SERVER INTERNAL ERROR
                if (oHttpResponse != null)
                    oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("####[{0}]{1} : {2} ", oHttpRequest.Method, strURL,ex.Message), SUB_LOG_TYPE.LOG_TYPE_ERROR);

                // Every exception type, including network, HTTP status and null-body failures,
                // ends here with NW_SVC_NOT_INITIALIZED.
                return (Int32)CommonLib.RES_CODE.NW_SVC_NOT_INITIALIZED;

            }

            if (strResponseBuffer.Length == 0)
            {
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]{0}   : Result Length = 0 ", strURL), SUB_LOG_TYPE.LOG_TYPE_ERROR);
                return (Int32)CommonLib.RES_CODE.NW_SVC_NOT_INITIALIZED;
            }

            return (Int32)ret_val;
        }

        /// <summary>
        /// Uses the same request setup as WebServerVMDLogInRequest, but maps any exception to
        /// NW_SVC_NOT_INITIALIZED without passing on the status. It has no empty-body check, so an
        /// empty reply still returns SUCCESS.
        /// </summary>
        public int WebServerDeviceLogInRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            CommonLib.RES_CODE ret_val = RES_CODE.SUCCESS;

            HttpWebRequest oHttpRequest = (HttpWebRequest)WebRequest.Create(strURL);
            HttpWebResponse oHttpResponse = null;
            Stream receiveStream = null;

            oHttpRequest.Credentials = CredentialCache.DefaultCredentials;
            oHttpRequest.ContentType = "application/json;charset=UTF-8";
            oHttpRequest.Accept = "application/json";
            oHttpRequest.CookieContainer = new CookieContainer();
            oHttpRequest.KeepAlive = false;

            if (strContent == null)
                oHttpRequest.ContentLength = 0;
            else
                oHttpRequest.ContentLength = strContent.Length;
            oHttpRequest.Timeout = 10000;

            AddAuthorizationHeader(oHttpRequest, strURL);

            if (bUpdate)
            {
                oHttpRequest.Method = "PUT";
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]UPDATE URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CMD);
            }
            else
            {
                oHttpRequest.Method = "POST";
                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("[SSM]INSERT URL: {0}", strURL), SUB_LOG_TYPE.LOG_TYPE_CMD);
            }

            try
            {

                // The write runs only for a non-null, non-empty body, which matches the
                // ContentLength set above.
                if (strContent != null && oHttpRequest.ContentLength > 0)
                {
                    Stream oRequestStream = oHttpRequest.GetRequestStream();
                    oRequestStream.Write(strContent, 0, strContent.Length);
                    oRequestStream.Close();
                }

                oHttpResponse = (HttpWebResponse)oHttpRequest.GetResponse();

                receiveStream = oHttpResponse.GetResponseStream();

                StreamReader myStreamReader = new StreamReader(receiveStream);

                strResponseBuffer = myStreamReader.ReadToEnd();
            
                myStreamReader.Close();

                oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

            }
            catch (Exception ex)
            {
                // SERVER INTERNAL ERROR
                if (oHttpResponse != null)
                    oHttpResponse.Close();

                if (receiveStream != null)
                    receiveStream.Close();

                LogLib.LogManager.OutputDebugString(ConfigInfo.MYID, this, string.Format("####[{0}]{1} : {2} ", oHttpRequest.Method, strURL,ex.Message), SUB_LOG_TYPE.LOG_TYPE_ERROR);

                return (Int32)CommonLib.RES_CODE.NW_SVC_NOT_INITIALIZED;

            }

            // Reaching this line means the reply was read without an exception. The buffer may be
            // empty.
            return (Int32)ret_val;
        }
    }
}
