using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MQClient
{
    /// <summary>
    /// One end of a broker link: a TCP connection that carries one message a line. A reader
    /// thread raises LineReceived for every line that arrives and Disconnected once when the link
    /// ends (closed by either side or broken).
    /// </summary>
    public class MQConnection
    {
        public event Action<MQConnection, string> LineReceived;
        public event Action<MQConnection> Disconnected;

        private TcpClient m_Client;
        private StreamReader m_Reader;
        private StreamWriter m_Writer;
        private Thread m_ReadThread;
        private readonly object m_lockSend = new object();
        private int m_nClosed;

        public string m_strLocalIp = "";
        public int m_nLocalPort;

        public MQConnection()
        {
        }

        /// <summary>
        /// Wraps an accepted connection (the broker side). Call Start to begin reading.
        /// </summary>
        public MQConnection(TcpClient client)
        {
            Attach(client);
        }

        public bool IsConnected
        {
            get { return m_Client != null && m_nClosed == 0; }
        }

        /// <summary>
        /// Connects to the broker and starts the reader thread. False when the broker cannot be
        /// reached within nTimeoutMs.
        /// </summary>
        public bool Connect(string strHost, int nPort, int nTimeoutMs)
        {
            TcpClient client = new TcpClient();
            try
            {
                IAsyncResult ar = client.BeginConnect(strHost, nPort, null, null);
                if (!ar.AsyncWaitHandle.WaitOne(nTimeoutMs) || !client.Connected)
                {
                    client.Close();
                    return false;
                }
                client.EndConnect(ar);
            }
            catch (Exception)
            {
                client.Close();
                return false;
            }
            Attach(client);
            Start();
            return true;
        }

        private void Attach(TcpClient client)
        {
            m_Client = client;
            m_Client.NoDelay = true;
            NetworkStream stream = client.GetStream();
            m_Reader = new StreamReader(stream, new UTF8Encoding(false));
            m_Writer = new StreamWriter(stream, new UTF8Encoding(false));
            m_Writer.NewLine = "\n";
            m_Writer.AutoFlush = true;
            IPEndPoint local = client.Client.LocalEndPoint as IPEndPoint;
            if (local != null)
            {
                m_strLocalIp = local.Address.ToString();
                m_nLocalPort = local.Port;
            }
            m_nClosed = 0;
        }

        public void Start()
        {
            m_ReadThread = new Thread(ReadLoop);
            m_ReadThread.IsBackground = true;
            m_ReadThread.Name = "MQConnection reader";
            m_ReadThread.Start();
        }

        /// <summary>
        /// Sends one line. False when the link is down (and then the link is closed).
        /// </summary>
        public bool Send(string strLine)
        {
            if (!IsConnected)
                return false;
            try
            {
                lock (m_lockSend)
                {
                    m_Writer.WriteLine(strLine);
                }
                return true;
            }
            catch (Exception)
            {
                Close();
                return false;
            }
        }

        /// <summary>
        /// Closes the link. Disconnected is raised once, by whichever of Close or the reader gets
        /// here first.
        /// </summary>
        public void Close()
        {
            if (Interlocked.Exchange(ref m_nClosed, 1) != 0)
                return;
            try
            {
                m_Client.Close();
            }
            catch (Exception)
            {
            }
            Action<MQConnection> handler = Disconnected;
            if (handler != null)
                handler(this);
        }

        private void ReadLoop()
        {
            try
            {
                string strLine;
                while ((strLine = m_Reader.ReadLine()) != null)
                {
                    if (strLine.Length == 0)
                        continue;
                    Action<MQConnection, string> handler = LineReceived;
                    if (handler == null)
                        continue;
                    // A handler that fails on one message must not end the link.
                    try
                    {
                        handler(this, strLine);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            Close();
        }
    }
}
