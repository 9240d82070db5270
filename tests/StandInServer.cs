/*
 * Starts the ManagementServer stub under mono with the port, admin ID and password as arguments,
 * then polls it over HTTP until it answers. Its output lines are gathered into a list that
 * WaitOutput blocks on, and its input carries BrokerCommand lines. The port depends only on the
 * test process's Id, so every instance in one run shares it, which is why parallel tests are
 * switched off.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the stand-in management server (stubs/ManagementServer) as its own process for a test class.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public const string ADMIN_ID = "admin";
        public const string ADMIN_PW = "admin1234";
        public readonly int Port;
        private readonly Process m_Process;
        private readonly System.Collections.Generic.List<string> m_lstOutput = new System.Collections.Generic.List<string>();

        public StandInServer()
        {
            // Process Id 4321 gives 18000 + 321 = 18321; ports stay within 18000 to 18999.
            Port = 18000 + Process.GetCurrentProcess().Id % 1000;
            string strRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
            string strExe = Path.Combine(strRoot, "stubs", "ManagementServer", "bin", "Release", "net48", "ManagementServer.exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} {3}", strExe, Port, ADMIN_ID, ADMIN_PW));
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            m_Process = Process.Start(info);
            // The null line that comes at the end of output is stored as an empty string; PulseAll
            // wakes any WaitOutput so it searches again.
            m_Process.OutputDataReceived += (o, e) => { lock (m_lstOutput) { m_lstOutput.Add(e.Data ?? ""); Monitor.PulseAll(m_lstOutput); } };
            m_Process.BeginOutputReadLine();
            // At most 100 tries, 100 ms apart, which gives about ten seconds in all.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    WebRequest.Create("http://127.0.0.1:" + Port + "/").GetResponse().Close();
                    return;
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    // A response with an error status such as 404 still shows that the server is
                    // listening.
                    return;
                }
                catch (WebException)
                {
                    // No response at all means nothing is listening yet, so wait and try again.
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("the stand-in server did not start");
        }

        /// <summary>Hands one line to the stand-in's command input: a broker message (stubs/ManagementServer/Broker.cs) or "endsessions".</summary>
        public void BrokerCommand(string strLine)
        {
            m_Process.StandardInput.WriteLine(strLine);
            m_Process.StandardInput.Flush();
        }

        /// <summary>Waits for a line of the stand-in's request log (it prints "METHOD PATH -> STATUS").</summary>
        public bool WaitOutput(string strPart, int nTimeoutMs)
        {
            DateTime end = DateTime.Now.AddMilliseconds(nTimeoutMs);
            lock (m_lstOutput)
            {
                // Lines logged before the call count too, since the whole list is searched;
                // Monitor.Wait releases the lock and wakes on each new line or when the time left
                // runs out.
                while (!m_lstOutput.Exists(l => l.Contains(strPart)))
                {
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(m_lstOutput, left);
                }
                return true;
            }
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, and that
            // is ignored.
            try { m_Process.Kill(); m_Process.WaitForExit(5000); } catch (InvalidOperationException) { }
        }
    }
}
