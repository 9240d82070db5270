// STAND-IN: this is not the real management server. It is a small local substitute for it (the real
// one commands other machines and is not rebuilt here), serving just what the client code in src/
// needs: an in-memory JSON record store by route, sessions for one administrator account given on
// the command line, heartbeat, file upload/download to a temp folder, and (Broker) the
// message broker on 127.0.0.1:7676 and :61616. It grants no licence capability.
//
// usage: ManagementServer.exe <port> <adminId> <adminPassword>
//   serves http://127.0.0.1:<port>/ until killed; each line read from stdin goes to Broker.Command
//   (so a try or a test can push broker messages), but "endsessions", which ends every client
//   session as the server does when it drops its clients; end of stdin is ignored.
using System;
using System.Net;
using System.Threading;

namespace ManagementServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int nPort;
            if (args.Length < 3 || int.TryParse(args[0], out nPort) == false)
            {
                Console.Error.WriteLine("usage: ManagementServer.exe <port> <adminId> <adminPassword>");
                return 1;
            }

            RequestHandler handler = new RequestHandler(args[1], args[2]);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", nPort));
            listener.Start();

            Broker.Start();

            Thread stdinThread = new Thread(() => ReadCommands(handler));
            stdinThread.IsBackground = true;
            stdinThread.Start();

            Console.WriteLine("ManagementServer (stand-in) listening on http://127.0.0.1:{0}/", nPort);

            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                ThreadPool.QueueUserWorkItem(_ => handler.Handle(context));
            }
        }

        private static void ReadCommands(RequestHandler handler)
        {
            string strLine;
            while ((strLine = Console.In.ReadLine()) != null)
            {
                try
                {
                    if (strLine.Trim() == "endsessions")
                    {
                        handler.EndSessions();
                        Console.WriteLine("sessions ended");
                    }
                    else
                        Broker.Command(strLine);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("broker command failed: " + ex.Message);
                }
            }
        }
    }
}
