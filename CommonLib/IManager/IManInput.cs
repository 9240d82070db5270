namespace CommonLib.IManager
{
    /// <summary>
    /// The client side of a manager link. A client derives from it, sets ManType, hands it to the
    /// manager's AcceptInput and then sends requests with Request; the manager's answers come back
    /// through OnResponse, its events through OnEvent and media through OnMedia.
    /// </summary>
    public class IManInput
    {
        /// <summary>
        /// The kind of client this input is (DataMan accepts only MAN_TYPE.SYSTEM).
        /// </summary>
        public MAN_TYPE ManType { get; set; }

        /// <summary>
        /// The sink the manager attached to this input in AcceptInput; null until then.
        /// </summary>
        public IManInputSink m_Sink;

        public IManInput()
        {
            ManType = MAN_TYPE.MAN_NONE;
            m_Sink = null;
        }

        public IManInput(MAN_TYPE nManType)
        {
            ManType = nManType;
            m_Sink = null;
        }

        /// <summary>
        /// Sends a request to the manager through the attached sink. The sink's type is pushed as
        /// the requestor first, so the response finds its way back to this input. Returns -1 when
        /// no sink is attached yet, otherwise what the manager returns.
        /// </summary>
        public virtual int Request(ref RequestObj ReqObj)
        {
            IManInputSink Sink = m_Sink;
            if (Sink == null || ReqObj == null)
                return -1;

            ReqObj.PushRequestor(Sink.m_nManType);

            return Sink.Request(ref ReqObj);
        }

        public virtual int OnResponse(RequestObj ResObj)
        {
            return 0;
        }

        public virtual int OnEvent(EventObj EvtObj)
        {
            return 0;
        }

        public virtual int OnMedia(MediaObj MedObj)
        {
            return 0;
        }
    }
}
