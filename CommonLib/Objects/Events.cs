using System;
using System.Collections.Generic;
using CommonLib.Control;

namespace CommonLib.Control
{
    /// <summary>
    /// One event type (a log type the server knows).
    /// </summary>
    public class EventInfo
    {
        public LOG_TYPE m_nLogType;
    }
}

namespace CommonLib
{
    /// <summary>
    /// A list of event types, handed over as one object.
    /// </summary>
    public class EventTable : BaseObj
    {
        private List<EventInfo> m_lstEventInfo = new List<EventInfo>();

        public void Add(EventInfo info)
        {
            m_lstEventInfo.Add(info);
        }

        public List<EventInfo> GetList()
        {
            return m_lstEventInfo;
        }
    }

    /// <summary>
    /// An action message the server pushes (face recognition result and the like).
    /// </summary>
    public class EventActionInfo : BaseObj
    {
    }

    /// <summary>
    /// A recording schedule.
    /// </summary>
    public class RecordSchedule : BaseObj
    {
    }
}

namespace CommonLib.Channels
{
    /// <summary>
    /// An event action table (what happens on an event). A broadcast action plays a file the
    /// server keeps under m_nBroadcastFileIndex; m_strBroadcastPath is where it is downloaded to.
    /// </summary>
    public class EventActionTable : BaseObj
    {
        public string m_strBroadcastPath = "";
        public uint m_nBroadcastFileIndex;
    }

    /// <summary>
    /// A schedule: its time cycle and its entries.
    /// </summary>
    public class ScheduleInfo : BaseObj
    {
        public enum TIME_CYCLE
        {
            DAILY,
            WEEKLY,
        }

        /// <summary>
        /// One entry of a schedule.
        /// </summary>
        public class DailySchedule
        {
        }

        public TIME_CYCLE m_nTimeCycle;
        public List<DailySchedule> m_lstSchedule = new List<DailySchedule>();
    }
}
