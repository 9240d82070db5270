namespace CommonLib.IManager
{
    /// <summary>
    /// The manager side of a link to one client input. m_nManType is the type the manager files
    /// the sink under (and the requestor type pushed on requests that enter through it);
    /// m_nDestManType is the manager it leads to. Requests go to m_BaseMan, and responses, events
    /// and media go back to the input given to AcceptInput.
    /// </summary>
    public class IManInputSink
    {
        public MAN_TYPE     m_nManType;
        public MAN_TYPE     m_nDestManType;
        public BaseMan      m_BaseMan;

        protected IManInput m_Input;

        public IManInputSink()
        {
            m_nManType = MAN_TYPE.MAN_NONE;
            m_nDestManType = MAN_TYPE.MAN_NONE;
            m_BaseMan = null;
            m_Input = null;
        }

        /// <summary>
        /// Binds the client input to this sink in both directions.
        /// </summary>
        public virtual int AcceptInput(IManInput Input)
        {
            if (Input == null)
                return -1;

            m_Input = Input;
            Input.m_Sink = this;

            return 0;
        }

        public virtual int Request(ref RequestObj ReqObj)
        {
            if (m_BaseMan == null)
                return -1;

            return m_BaseMan.Request(ref ReqObj);
        }

        public virtual int OnResponse(RequestObj ResObj)
        {
            IManInput Input = m_Input;
            if (Input == null)
                return -1;

            return Input.OnResponse(ResObj);
        }

        public virtual int OnEvent(EventObj EvtObj)
        {
            IManInput Input = m_Input;
            if (Input == null)
                return -1;

            return Input.OnEvent(EvtObj);
        }

        public virtual int OnMedia(MediaObj MedObj)
        {
            IManInput Input = m_Input;
            if (Input == null)
                return -1;

            return Input.OnMedia(MedObj);
        }
    }
}
