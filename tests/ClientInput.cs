/*
 * Records everything DataMan hands back to a client-side system input and lets tests block until a
 * matching response or event arrives. OnResponse and OnEvent append to their own list under that
 * list's lock and wake any waiter. WaitResponse, WaitEvent and Send take items out through
 * WaitFor, so each recorded item goes to at most one waiter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CommonLib;
using CommonLib.IManager;

namespace Tests
{
    /// <summary>
    /// The client's system input: records every response and event DataMan hands back.
    /// </summary>
    public class ClientInput : IManInput
    {
        /// <summary>
        /// Holds responses no waiter has claimed yet; the list doubles as the lock and monitor that
        /// OnResponse pulses and WaitFor waits on.
        /// </summary>
        private readonly List<RequestObj> m_lstResponse = new List<RequestObj>();
        private readonly List<EventObj> m_lstEvent = new List<EventObj>();

        public ClientInput() : base(MAN_TYPE.SYSTEM) { }

        public override int OnResponse(RequestObj ResObj)
        {
            // PulseAll wakes every blocked waiter, because each may be looking for a different
            // command and must rescan the list itself.
            lock (m_lstResponse) { m_lstResponse.Add(ResObj); Monitor.PulseAll(m_lstResponse); }
            return 0;
        }

        public override int OnEvent(EventObj EvtObj)
        {
            lock (m_lstEvent) { m_lstEvent.Add(EvtObj); Monitor.PulseAll(m_lstEvent); }
            return 0;
        }

        /// <summary>
        /// Matches on command alone, so when two requests with the same command are outstanding,
        /// the first recorded response of that command is returned.
        /// </summary>
        public RequestObj WaitResponse(REQ_TYPE nCommand, int nTimeoutMs = 10000)
        {
            return WaitFor(m_lstResponse, r => r.m_nCommand == nCommand, nTimeoutMs);
        }

        public EventObj WaitEvent(Func<EventObj, bool> match, int nTimeoutMs = 10000)
        {
            return WaitFor(m_lstEvent, match, nTimeoutMs);
        }

        private static T WaitFor<T>(List<T> lst, Func<T, bool> match, int nTimeoutMs) where T : class
        {
            // The deadline is fixed once, so each wakeup shortens the remaining wait: with 10000
            // ms and a wakeup after 4000 ms, at most about 6000 ms more are waited.
            DateTime end = DateTime.Now.AddMilliseconds(nTimeoutMs);
            lock (lst)
            {
                while (true)
                {
                    // FindIndex returns the earliest match, so matching items come out in arrival
                    // order, and removing it keeps later waits from seeing it again.
                    int i = lst.FindIndex(x => match(x));
                    if (i >= 0) { T found = lst[i]; lst.RemoveAt(i); return found; }
                    TimeSpan left = end - DateTime.Now;
                    // Returns null once the deadline passes with no match; a zero or negative
                    // timeout searches the list once without waiting.
                    if (left <= TimeSpan.Zero) return null;
                    // Wait releases the lock so OnResponse or OnEvent can add items, and the loop
                    // rescans whether it woke from a pulse or from the timeout.
                    Monitor.Wait(lst, left);
                }
            }
        }

        /// <summary>Sends a request the way the client does and waits for its response.</summary>
        public RequestObj Send(REQ_TYPE nCommand, SUB_REQ_TYPE nSub, params BaseObj[] data)
        {
            RequestObj req = new RequestObj();
            req.m_nCommand = nCommand;
            req.m_nSubCommand = nSub;
            req.m_lstData = new List<BaseObj>(data);
            // Waiting only after Request still finds a response that arrived first, because
            // OnResponse keeps it in the list.
            Request(ref req);
            return WaitResponse(nCommand);
        }
    }
}
