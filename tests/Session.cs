using System;
using CommonLib;
using CommonLib.Control;
using DllDataMan;

namespace Tests
{
    /// <summary>
    /// The example's set-up for a test class: the stand-in server, a DataMan with its DataCenter and the
    /// client's system input, the service started and the administrator logged in with the full load
    /// put into the DataCenter.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public readonly StandInServer Server = new StandInServer();
        public readonly DataCenter Center = new DataCenter();
        public readonly DataMan Man;
        public readonly ClientInput Input = new ClientInput();

        public Session()
        {
            Man = new DataMan(Center);
            Man.AcceptInput(Input);
            Input.Send(REQ_TYPE.CMD_SERVICE_START, 0);
            RequestObj res = Input.Send(REQ_TYPE.CMD_LOGIN, 0, LogIn(StandInServer.ADMIN_PW));
            if (res == null || res.m_nResCode != RES_CODE.RES_CODE_SUCCESS)
                throw new InvalidOperationException("login failed: " + (res == null ? "no response" : res.m_nResCode.ToString()));
            Reload();
        }

        public LogInInfo LogIn(string strPassword)
        {
            LogInInfo info = new LogInInfo();
            info.m_strAddress = "127.0.0.1";
            info.m_nPort = (uint)Server.Port;
            info.m_strID = StandInServer.ADMIN_ID;
            info.m_strPassword = strPassword;
            return info;
        }

        /// <summary>Ends every session on the stand-in, as a server that drops its clients: DataMan's calls are then refused.</summary>
        public void EndSessions()
        {
            Server.BrokerCommand("endsessions");
            if (!Server.WaitOutput("sessions ended", 5000))
                throw new InvalidOperationException("the stand-in did not end its sessions");
        }

        /// <summary>The full load, put into the DataCenter as the client does.</summary>
        public RequestObj Reload()
        {
            RequestObj res = Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_DATA_ALL_MGR);
            Center.AddObjects(res.m_lstData);
            return res;
        }

        public void Dispose()
        {
            try
            {
                Input.Send(REQ_TYPE.CMD_LOGOUT, 0);
                Man.Release();
            }
            finally
            {
                Server.Dispose();
            }
        }
    }
}
