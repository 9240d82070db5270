/*
 * Holds one event that a manager raises to its input sinks through BaseMan.OnEvent. The command
 * and sub-command say what happened, and the other fields carry the result, ids, log and
 * confirmation details, times and data objects. Every constructor chains to the parameterless one,
 * so the result starts as RES_OK and both Guids start empty.
 */
using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// An event a manager raises to its input sinks.
    /// </summary>
    public class EventObj
    {
        public EVENT_TYPE       m_nCommand;
        public SUB_EVENT_TYPE   m_nSubCommand;
        /// <summary>
        /// Carries values such as PARAM_TYPE.TO_LOCAL or DEF_VALUE.SERVER_LOGIN_FLAG (0x100) on
        /// login events.
        /// </summary>
        public long             m_nParam;
        public RES_CODE         m_nResCode;
        public Guid             m_Uuid;
        public Guid             m_ParentUuid;
        public long             m_nLogID;
        public CONFIRM_STATUS   m_nStatus;
        public DateTime         m_tEvent;
        public DateTime         m_tLocalEvent;
        public List<BaseObj>    m_lstData;

        public EventObj()
        {
            m_nResCode = RES_CODE.RES_OK;
            m_Uuid = Guid.Empty;
            m_ParentUuid = Guid.Empty;
            // Starts as an empty list rather than null, so sinks can enumerate it directly.
            m_lstData = new List<BaseObj>();
        }

        public EventObj(EVENT_TYPE nCommand) : this()
        {
            m_nCommand = nCommand;
        }

        public EventObj(EVENT_TYPE nCommand, SUB_EVENT_TYPE nSubCommand) : this()
        {
            m_nCommand = nCommand;
            m_nSubCommand = nSubCommand;
        }
    }
}
