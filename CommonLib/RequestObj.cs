using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// A request handed to a manager, and the same object handed back as its response.
    /// The requestor stack records which input sink each hop came from, so the manager can
    /// route the response back with PopRequestor.
    /// </summary>
    public class RequestObj
    {
        public REQ_TYPE         m_nCommand;
        public SUB_REQ_TYPE     m_nSubCommand;
        public long             m_nParam;
        public RES_CODE         m_nResCode;
        public int              m_nScreenID;
        public List<BaseObj>    m_lstData;

        private Stack<MAN_TYPE> m_stkRequestor;

        public RequestObj()
        {
            m_nCommand = 0;
            m_nSubCommand = 0;
            m_nParam = 0;
            m_nResCode = RES_CODE.RES_OK;
            m_nScreenID = 0;
            m_lstData = new List<BaseObj>();
            m_stkRequestor = new Stack<MAN_TYPE>();
        }

        public RequestObj(int nCommand) : this()
        {
            m_nCommand = (REQ_TYPE)nCommand;
        }

        public RequestObj(REQ_TYPE nCommand, SUB_REQ_TYPE nSubCommand) : this()
        {
            m_nCommand = nCommand;
            m_nSubCommand = nSubCommand;
        }

        /// <summary>
        /// Records the manager type of the sink the request enters through. Returns the depth.
        /// </summary>
        public int PushRequestor(MAN_TYPE nType)
        {
            lock (m_stkRequestor)
            {
                m_stkRequestor.Push(nType);
                return m_stkRequestor.Count;
            }
        }

        /// <summary>
        /// Takes the last requestor off the stack into nType. Returns the number left, or -1 when
        /// there was none (nType is then left as it was).
        /// </summary>
        public int PopRequestor(ref MAN_TYPE nType)
        {
            lock (m_stkRequestor)
            {
                if (m_stkRequestor.Count == 0)
                    return -1;

                nType = m_stkRequestor.Pop();
                return m_stkRequestor.Count;
            }
        }

        /// <summary>
        /// A copy with its own data list (the items are shared) and its own requestor stack, so a
        /// stored request can be answered again and again.
        /// </summary>
        public RequestObj Copy()
        {
            RequestObj copy = new RequestObj();
            copy.m_nCommand = m_nCommand;
            copy.m_nSubCommand = m_nSubCommand;
            copy.m_nParam = m_nParam;
            copy.m_nResCode = m_nResCode;
            copy.m_nScreenID = m_nScreenID;

            if (m_lstData != null)
                copy.m_lstData.AddRange(m_lstData);

            lock (m_stkRequestor)
            {
                MAN_TYPE[] arrRequestor = m_stkRequestor.ToArray();
                // ToArray lists the top first, so push from the bottom up to keep the order.
                for (int i = arrRequestor.Length - 1; i >= 0; i--)
                    copy.m_stkRequestor.Push(arrRequestor[i]);
            }

            return copy;
        }
    }
}
