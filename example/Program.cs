/*
 * Drives DataMan from the command line: it starts the service, logs in, loads every object the
 * server returns into the DataCenter, then logs out and stops. Login goes through the login
 * window, or uses the id and password given on the command line. PrintingInput is registered with
 * AcceptInput as the system input. Its Send turns the Request/OnResponse pair into a blocking call
 * by waiting on a lock that both share. Main runs these steps in a fixed order, from service start
 * to Release.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using CommonLib.Control;
using CommonLib.IManager;
using DllDataMan;

namespace Example
{
    /// <summary>
    /// The client's system input: prints each response and event DataMan hands back.
    /// </summary>
    class PrintingInput : IManInput
    {
        /// <summary>
        /// Written by OnResponse and read by Send, both under m_lock; null means the pending
        /// request has no response yet.
        /// </summary>
        public RequestObj m_LastResponse;
        private readonly object m_lock = new object();

        public PrintingInput() : base(MAN_TYPE.SYSTEM) { }

        public override int OnResponse(RequestObj ResObj)
        {
            Console.WriteLine("response {0}/{1}: {2}, {3} item(s)", ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nResCode, ResObj.m_lstData == null ? 0 : ResObj.m_lstData.Count);
            // PulseAll wakes Send's Wait, which then checks whether this response carries its
            // command.
            lock (m_lock) { m_LastResponse = ResObj; System.Threading.Monitor.PulseAll(m_lock); }
            return 0;
        }

        public override int OnEvent(EventObj EvtObj)
        {
            Console.WriteLine("event {0}/{1}", EvtObj.m_nCommand, EvtObj.m_nSubCommand);
            return 0;
        }

        /// <summary>
        /// Returns the first response whose command equals nCommand; the sub-command is not
        /// compared, and a null data adds nothing to the request.
        /// </summary>
        public RequestObj Send(REQ_TYPE nCommand, SUB_REQ_TYPE nSubCommand, BaseObj data)
        {
            RequestObj req = new RequestObj(nCommand, nSubCommand);
            if (data != null)
                req.m_lstData.Add(data);
            lock (m_lock)
            {
                // Cleared before Request so an earlier response cannot satisfy this call; the lock
                // stays held until Wait releases it.
                m_LastResponse = null;
                Request(ref req);
                while (m_LastResponse == null || m_LastResponse.m_nCommand != nCommand)
                {
                    // Each wait allows 30 s, and a response for another command restarts it, so
                    // the total can exceed 30 s.
                    if (!System.Threading.Monitor.Wait(m_lock, 30000))
                        throw new TimeoutException(nCommand + " got no response");
                }
                return m_LastResponse;
            }
        }
    }

    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Example.exe <server address> <port> [<id> <password>]");
                Console.Error.WriteLine("without id and password, the login window asks them and the unlock window is shown before logout");
                return 1;
            }

            DataCenter dataCenter = new DataCenter();
            DataMan dataMan = new DataMan(dataCenter);
            PrintingInput input = new PrintingInput();
            dataMan.AcceptInput(input);
            input.Send(REQ_TYPE.CMD_SERVICE_START, 0, null);

            LogInInfo logInInfo = new LogInInfo();
            logInInfo.m_strAddress = args[0];
            // uint.Parse throws on a port such as "abc", ending the program before any login.
            logInInfo.m_nPort = uint.Parse(args[1]);
            // With three arguments the window path is taken and the third argument is ignored.
            bool bWindows = args.Length < 4;
            RequestObj res;
            if (bWindows)
            {
                // The login window, pre-filled with the server (the client's own call, answered in place).
                res = new RequestObj(REQ_TYPE.CMD_LOGIN, 0);
                res.m_lstData.Add(logInInfo);
                dataMan.Req_OpenLogIn(res);
            }
            else
            {
                logInInfo.m_strID = args[2];
                logInInfo.m_strPassword = args[3];
                res = input.Send(REQ_TYPE.CMD_LOGIN, 0, logInInfo);
            }
            if (res.m_nResCode != RES_CODE.RES_CODE_SUCCESS)
            {
                Console.WriteLine("login failed: " + res.m_nResCode);
                return 2;
            }
            foreach (BaseObj obj in res.m_lstData)
                Console.WriteLine("logged in: {0} {1} {2}", obj.GetType().Name, obj.Uuid, obj.Name);

            res = input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_DATA_ALL_MGR, null);
            // The whole list goes to dataCenter, null entries included; only the printing below
            // skips nulls.
            dataCenter.AddObjects(res.m_lstData);
            foreach (BaseObj obj in res.m_lstData)
            {
                if (obj != null)
                    Console.WriteLine("loaded: {0} {1} {2}", obj.GetType().Name, obj.Uuid, obj.Name);
            }

            if (bWindows)
                input.Send(REQ_TYPE.CMD_UIUNLOCK, 0, null);
            // Teardown reverses setup: logout, service stop, then Release.
            input.Send(REQ_TYPE.CMD_LOGOUT, 0, null);
            input.Send(REQ_TYPE.CMD_SERVICE_STOP, 0, null);
            dataMan.Release();
            return 0;
        }
    }
}
