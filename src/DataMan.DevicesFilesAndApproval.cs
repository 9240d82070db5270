/*
 * Handles device login and logout, media gateway and camera mask changes, file upload and
 * download, and approval requests. Each handler passes the first item of the request's data list
 * to the web server manager and stores the returned code in m_nResCode. Most handlers then send
 * the request through OnResponse; Req_GetCameraMask returns it to the caller instead, and
 * Req_Approval uses OnResponseEx. Device login sets up the state that later requests use: it
 * registers and configures the web session, starts the MQ stub, and keeps the user group, client
 * IP and session ID in fields. The class at the end passes requests from the interface side on to
 * a BaseMan.
 */
using System;
using System.Text;
using System.Windows.Forms;
using CommonLib;
using CommonLib.IManager;
using CommonLib.Channels;
using CommonLib.Control;
using Newtonsoft.Json;



namespace DllDataMan
{
    public partial class DataMan : BaseMan
    {

        //========================================================//
        public static Guid DEFAULT_SM_KEY = Guid.Empty;
        /// <summary>
        /// Key of the MQ session that login starts with InitMOMStub and binds to the web session
        /// ID.
        /// </summary>
        public static Guid DEFAULT_SM_ZERO= Guid.Empty;
        //========================================================//

        public int Req_DeviceLogin(ref RequestObj ReqObj)
        {
            // A missing or empty data list counts as success, and the method returns before any
            // session is set up or any response is sent.
            int nRetVal = (int)RES_CODE.RES_OK;

            if (ReqObj.m_lstData == null)
                return nRetVal;

            if (0 == ReqObj.m_lstData.Count)
                return nRetVal;

            // Fallback address and port, used when the registry value is missing, empty or zero.
            // The address read here is also used for the MQ connection and SetServerInfo further
            // down.
            String strIPAddr = "127.0.0.1";
            int nPort = 9999;
            Guid userGroupUuid = Guid.Empty;

            // The runtime type of this first item picks the registry section, gateway or decoder,
            // that holds the server address and port.
            BaseObj baseobj = ReqObj.m_lstData[0];

            if (baseobj is Vmg)     // VMG 일 경우
            {
                Vmg LoginVmg = (Vmg)ReqObj.m_lstData[0];

                // A failed read or an empty string puts the fallback address back; a zero port is
                // handled the same way on the next line.
                if (CommUtil.GetRegValue("SVM(VMG)\\SMAddress", ref strIPAddr) == false || strIPAddr.Length == 0)
                    strIPAddr = "127.0.0.1";

                if (CommUtil.GetRegValue("SVM(VMG)\\SMPort", ref nPort) == false || (0 == nPort))
                    nPort = 9999;

                // The session is added before its server info is set, and both happen before
                // DeviceLogin sends anything through it.
                m_WebSrvManager.AddWebSession(DEFAULT_SM_KEY);
                m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, strIPAddr, nPort);

                // AddMQSession is called only on this gateway path; the decoder path reaches
                // InitMOMStub without it.
                m_MQManager.AddMQSession(DEFAULT_SM_ZERO);

                // DeviceLogin fills userGroupUuid. The value is copied onto the device and is used
                // again below to find the SM key and to select the group.
                nRetVal = m_WebSrvManager.DeviceLogin(LoginVmg, ref userGroupUuid);
                LoginVmg.m_UserGroupUuid = userGroupUuid;
                ReqObj.m_nResCode = (RES_CODE)nRetVal;
                if (nRetVal != (int)RES_CODE.RES_OK)
                {
                    return OnResponse(ReqObj);
                }
                else
                {
                    // On success the list holds only the logged-in gateway, which now carries its
                    // user group.
                    ReqObj.m_lstData.Clear();
                    ReqObj.m_lstData.Add(LoginVmg);
                }
            }
            else if (baseobj is DecoderServer)  // Decoder Server 일 경우
            {
                DecoderServer LoginDeco = (DecoderServer)ReqObj.m_lstData[0];

                if (CommUtil.GetRegValue("SVM(VMD)\\SMAddress", ref strIPAddr) == false || strIPAddr.Length == 0)
                    strIPAddr = "127.0.0.1";

                if (CommUtil.GetRegValue("SVM(VMD)\\SMPort", ref nPort) == false || (0 == nPort))
                    nPort = 9999;

                m_WebSrvManager.AddWebSession(DEFAULT_SM_KEY);
                m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, strIPAddr, nPort);

                nRetVal = m_WebSrvManager.DeviceLogin(LoginDeco, ref userGroupUuid);
                LoginDeco.m_UserGroupUuid = userGroupUuid;

                ReqObj.m_nResCode = (RES_CODE)nRetVal;
                // Unlike the gateway path, the list is rebuilt before the result is checked, so a
                // failed response still carries the decoder object.
                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(LoginDeco);
                // As on the gateway path, a failed login is answered at once, before the user
                // group lookup and the MQ setup.
                if (nRetVal != (int)RES_CODE.RES_OK)
                {
                    return OnResponse(ReqObj);
                }
            }

            // The SM key found for the group picks the session the UserGroup is read from; the
            // result is kept in m_LogInUserGroup.
            Guid smKey = FindSMKey(userGroupUuid); // 지정된 User Group 으로 Select Unit

            m_LogInUserGroup = (UserGroup)m_WebSrvManager.SelectUnit(smKey, userGroupUuid, typeof(UserGroup));

            String strClientIP = "";
            UInt32 nClientPort = 0;

            // Connects the MQ stub to the same server address on LoginFunc.MOM_PORT. The client IP
            // and port it reports come back through the ref arguments.
            Boolean bRet = m_MQManager.InitMOMStub(DEFAULT_SM_ZERO, strIPAddr, LoginFunc.MOM_PORT, ref strClientIP, ref nClientPort);

            // On this failure the method returns an error code straight away and does not call
            // OnResponse, so no response is sent.
            if (bRet == false)
                return (int)RES_CODE.ERR_EXCEPTION_RESULT;

            m_strClientIP = strClientIP;

            m_LogInUserGroup.Uuid = userGroupUuid;
            // Records the server address and port that the login used in m_LogInFunc.
            m_LogInFunc.SetServerInfo(false, strIPAddr, nPort);

            m_strSessionID = m_WebSrvManager.GetSessionID();

            // Must follow GetSessionID and the MQ init, since it binds the web session ID, client
            // IP, device Uuid and user group to the MQ session.
            m_MQManager.SetSessionID(DEFAULT_SM_ZERO, strClientIP, m_strSessionID, baseobj.Uuid, userGroupUuid);

            return OnResponse(ReqObj);
        }

        public int Req_DeviceLogout(ref RequestObj ReqObj)
        {
            int nRetVal = (int)RES_CODE.RES_OK;

            // An empty or missing list is treated the same way as in login: success, with no
            // response sent.
            if (ReqObj.m_lstData == null)
                return nRetVal;

            if (0 == ReqObj.m_lstData.Count)
                return nRetVal;


            UInt32 nOpID = 0;
            BaseObj baseobj = ReqObj.m_lstData[0];

            // Logout is sent for the first item whatever its runtime type.
            nRetVal = m_WebSrvManager.DeviceLogout(baseobj);

            ReqObj.m_nResCode = (RES_CODE)nRetVal;

            return OnResponse(ReqObj);
        }

        public int Req_ChangeMediagateway(RequestObj ReqObj)
        {
            int nRetVal = (int)RES_CODE.RES_OK;

            // Unlike login and logout, a null list is an error here. An existing list is cast at
            // index 0 to ChangeMediagatewayInfo.
            if (ReqObj.m_lstData == null)
                return (int)RES_CODE.ERR_EXCEPTION_RESULT;

            nRetVal = m_WebSrvManager.ChangeMediagateway((ChangeMediagatewayInfo)ReqObj.m_lstData[0]);
            ReqObj.m_nResCode = (RES_CODE)nRetVal;

            return OnResponse(ReqObj);
        }

        public int Req_UpdateCameraMask(RequestObj ReqObj)
        {
            int nRetVal = (int)RES_CODE.RES_OK;

            // A null list is an error; otherwise the first item is used as the CameraMask to send.
            if (ReqObj.m_lstData == null)
                return (int)RES_CODE.ERR_EXCEPTION_RESULT;

            nRetVal = m_WebSrvManager.UpdateCameraMask((CameraMask)ReqObj.m_lstData[0]);
            ReqObj.m_nResCode = (RES_CODE)nRetVal;

            return OnResponse(ReqObj);
        }

        /// <summary>
        /// Unlike the other requests, this returns the request object to the caller and sends no
        /// response. On failure the list keeps the original mask and the code tells the failure.
        /// </summary>
        public RequestObj Req_GetCameraMask(RequestObj ReqObj)
        {
            int nRetVal = 0;
            if (ReqObj.m_lstData == null)
            {
                ReqObj.m_nResCode = RES_CODE.ERR_EXCEPTION_RESULT;
                return ReqObj;
            }

            Guid smKey;
            CameraMask cameramask = (CameraMask)ReqObj.m_lstData[0];
            // The SM key is found from the camera's Uuid. The fresh mask copies only Uuid and
            // ParentUuid, so on success the returned mask holds only what the server filled in.
            smKey = FindSMKey(cameramask.Uuid);
            CameraMask selectcameramask = new CameraMask();
            selectcameramask.Uuid = cameramask.Uuid;
            selectcameramask.ParentUuid = cameramask.ParentUuid;
            nRetVal = m_WebSrvManager.GetCameraMask(smKey, ref selectcameramask);
            ReqObj.m_nResCode = (RES_CODE)nRetVal;
            if (nRetVal == (int)RES_CODE.RES_OK)
            {
                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(selectcameramask);
            }

            return ReqObj;
        }

        public int Req_FileUpload(ref RequestObj ReqObj)
        {
            int nRetVal = (int)RES_CODE.RES_OK;

            if (ReqObj.m_lstData == null)
                return (int)RES_CODE.ERR_EXCEPTION_RESULT;

            // The first item is a FileManageCtrl, and each entry in its file list is uploaded in
            // turn.
            FileManageCtrl filemanage = (FileManageCtrl)ReqObj.m_lstData[0];
            int nFailVal = (int)RES_CODE.RES_OK;

            // Each file is uploaded in turn; the response code is the last failure, so a later
            // success does not hide an earlier failure.
            for (int i = 0; i < filemanage.m_lstFile.Count; i++)
            {
                // For certificate files, m_strFilePath is passed as it stands. Other files pass
                // the path and file name joined with a backslash.
                if (filemanage.m_lstFile[i].m_nFileType == FILE_TYPE.CERT)
                {
                    // Index 0 is sent as an empty string; index 3 is sent as "3". The server may
                    // rewrite strIndex, and the parsed value is stored back on the entry. A reply
                    // that is not a number leaves 0.
                    string strIndex = filemanage.m_lstFile[i].m_nIndex == 0 ? "" : filemanage.m_lstFile[i].m_nIndex.ToString();
                    nRetVal = m_WebSrvManager.FileUpload(filemanage.m_lstFile[i].m_strFilePath,
                                                        filemanage.m_lstFile[i].m_strFileName,
                                                        filemanage.m_lstFile[i].m_nFileType,
                                                        ref strIndex,
                                                        filemanage.m_lstFile[i].m_strQueryString);

                    uint index = 0;
                    UInt32.TryParse(strIndex, out index);
                    filemanage.m_lstFile[i].m_nIndex = index;
                }
                else
                {
                    string strIndex = filemanage.m_lstFile[i].m_nIndex == 0 ? "" : filemanage.m_lstFile[i].m_nIndex.ToString();
                    nRetVal = m_WebSrvManager.FileUpload(filemanage.m_lstFile[i].m_strFilePath + "\\" + filemanage.m_lstFile[i].m_strFileName,
                                                        filemanage.m_lstFile[i].m_strFileName,
                                                        filemanage.m_lstFile[i].m_nFileType,
                                                        ref strIndex,
                                                        filemanage.m_lstFile[i].m_strQueryString);

                    uint index = 0;
                    UInt32.TryParse(strIndex, out index);
                    filemanage.m_lstFile[i].m_nIndex = index;
                }
                if (nRetVal != (int)RES_CODE.RES_OK)
                    nFailVal = nRetVal;
            }

            ReqObj.m_nResCode = (RES_CODE)nFailVal;

            return OnResponse(ReqObj);
        }

        public int Req_FileDownload(ref RequestObj ReqObj)
        {
            int nRetVal = (int)RES_CODE.RES_OK;

            if (ReqObj.m_lstData == null)
                return (int)RES_CODE.ERR_EXCEPTION_RESULT;

            FileManageCtrl filemanage = (FileManageCtrl)ReqObj.m_lstData[0];
            int nFailVal = (int)RES_CODE.RES_OK;

            for (int i = 0; i < filemanage.m_lstFile.Count; i++)
            {
                // For certificates, the caller's name and path are replaced. The name is
                // SSMCert.pfx, or SSMCert_sch.pfx on the P5_School_Center model, and the folder is
                // the DB path.
                if (filemanage.m_lstFile[i].m_nFileType == FILE_TYPE.CERT)
                {
                    filemanage.m_lstFile[i].m_strFileName = "SSMCert.pfx";
                    if (CommUtil.GetModelType() == MODEL_TYPE.P5_School_Center)
                        filemanage.m_lstFile[i].m_strFileName = "SSMCert_sch.pfx";

                    filemanage.m_lstFile[i].m_strFilePath = CommUtil.GetDBPath();
                    nRetVal = m_WebSrvManager.FileDownload( filemanage.m_lstFile[i].m_strFilePath + "\\" + filemanage.m_lstFile[i].m_strFileName,
                                                            filemanage.m_lstFile[i].m_strFileName,
                                                            filemanage.m_lstFile[i].m_nFileType,
                                                            filemanage.m_lstFile[i].m_nIndex.ToString());
                }
                else
                {
                    int nIndex = 0;
                    // The index is looked up by file name and stored on the entry even when it is
                    // 0. An index of 0 skips the download for that file.
                    nIndex = m_WebSrvManager.GetFileIndex(filemanage.m_lstFile[i].m_strFileName);
                    filemanage.m_lstFile[i].m_nIndex = (uint)nIndex;

                    if (nIndex != 0)
                    {
                        nRetVal = m_WebSrvManager.FileDownload( filemanage.m_lstFile[i].m_strFilePath + "\\" + filemanage.m_lstFile[i].m_strFileName,
                                                                filemanage.m_lstFile[i].m_strFileName,
                                                                filemanage.m_lstFile[i].m_nFileType,
                                                                filemanage.m_lstFile[i].m_nIndex.ToString());
                    }
                }
                // As in the upload, a later success does not hide an earlier failure.
                if (nRetVal != (int)RES_CODE.RES_OK)
                    nFailVal = nRetVal;
            }

            // The response reports the last failing file's code, or RES_OK if no file failed.
            ReqObj.m_nResCode = (RES_CODE)nFailVal;

            return OnResponse(ReqObj);
        }

        public int Req_Approval(ref RequestObj ReqObj)
        {
            // The first item is cast to LogInInfo without a null or count check. The approval code
            // is answered through OnResponseEx instead of OnResponse.
            LogInInfo loginInfo = (LogInInfo)ReqObj.m_lstData[0];

            ReqObj.m_nResCode = (RES_CODE)m_WebSrvManager.GetApproval(loginInfo);

            return OnResponseEx(ReqObj);
        }
    }

    /// <summary>
    /// Input sink that marks requests as going from CUI_INTERFACE to DATA_MANAGER and hands each
    /// one, by reference, to the BaseMan given at construction.
    /// </summary>
    class ISystemInputSink : IManInputSink
    {
        public ISystemInputSink(BaseMan baseMan)
        {
            m_nManType = MAN_TYPE.CUI_INTERFACE;
            m_nDestManType = MAN_TYPE.DATA_MANAGER;
            m_BaseMan = baseMan;

        }

        public override int Request(ref RequestObj ReqObj)
        {
            return m_BaseMan.Request(ref ReqObj);
        }
    }

}
