using System.Collections.Generic;

namespace CommonLib.IManager
{
    /// <summary>
    /// Base of every manager: keeps the input sinks of its clients, takes requests and answers
    /// them through the requestor's sink, and raises events to its sinks.
    /// </summary>
    public class BaseMan
    {
        public MAN_TYPE         m_nManType;
        public SERVICE_STATUS   m_nStatus;

        private List<IManInputSink> m_lstInputSink;
        private object              m_lockInputSink;

        public BaseMan()
        {
            m_nManType = MAN_TYPE.MAN_NONE;
            m_nStatus = SERVICE_STATUS.SERVICE_STOPPED;
            m_lstInputSink = new List<IManInputSink>();
            m_lockInputSink = new object();
        }

        public SERVICE_STATUS Status
        {
            get { return m_nStatus; }
            set { m_nStatus = value; }
        }

        /// <summary>
        /// Registers a sink. A sink already registered is not added twice. Returns the count.
        /// </summary>
        public int AddInputSink(IManInputSink Sink)
        {
            if (Sink == null)
                return -1;

            lock (m_lockInputSink)
            {
                if (!m_lstInputSink.Contains(Sink))
                    m_lstInputSink.Add(Sink);

                return m_lstInputSink.Count;
            }
        }

        /// <summary>
        /// The most recently registered sink filed under nManType, or null.
        /// </summary>
        public IManInputSink GetInputSink(MAN_TYPE nManType)
        {
            lock (m_lockInputSink)
            {
                for (int i = m_lstInputSink.Count - 1; i >= 0; i--)
                {
                    if (m_lstInputSink[i].m_nManType == nManType)
                        return m_lstInputSink[i];
                }
            }

            return null;
        }

        public void ClearInputSink()
        {
            lock (m_lockInputSink)
            {
                m_lstInputSink.Clear();
            }
        }

        /// <summary>
        /// Handles one request; the base manager handles none and returns -1.
        /// </summary>
        public virtual int Request(ref RequestObj ReqObj)
        {
            return -1;
        }

        /// <summary>
        /// Sends a response back to the sink of its last requestor: 1 when no requestor is left,
        /// 1077 when no sink is registered for it, otherwise what the sink returns.
        /// </summary>
        public virtual int OnResponse(RequestObj ResObj)
        {
            MAN_TYPE nType = MAN_TYPE.MAN_NONE;
            IManInputSink Sink = null;

            if (ResObj == null)
                return 1;

            if (ResObj.PopRequestor(ref nType) < 0)
                return 1;

            if ((Sink = GetInputSink(nType)) == null)
                return 1077;

            return Sink.OnResponse(ResObj);
        }

        /// <summary>
        /// Raises an event to every sink that leads to this manager's type. Returns 260 when there
        /// is none, otherwise 0.
        /// </summary>
        public virtual int OnEvent(EventObj EvtObj)
        {
            List<IManInputSink> lstSink;
            lock (m_lockInputSink)
            {
                lstSink = m_lstInputSink.FindAll(s => s.m_nDestManType == m_nManType);
            }

            if (lstSink.Count == 0)
                return 260;

            foreach (IManInputSink Sink in lstSink)
                Sink.OnEvent(EvtObj);

            return 0;
        }

        public virtual int StartService()
        {
            m_nStatus = SERVICE_STATUS.SERVICE_STARTED;
            return 0;
        }

        public virtual int StopService()
        {
            m_nStatus = SERVICE_STATUS.SERVICE_STOPPED;
            return 0;
        }

        /// <summary>
        /// Attaches a client input through a new sink filed under the input's type. Returns -1
        /// for a null input.
        /// </summary>
        public virtual int AcceptInput(IManInput Input)
        {
            if (Input == null)
                return -1;

            IManInputSink Sink = new IManInputSink();
            Sink.m_nManType = Input.ManType;
            Sink.m_nDestManType = m_nManType;
            Sink.m_BaseMan = this;

            AddInputSink(Sink);

            return Sink.AcceptInput(Input);
        }
    }
}
