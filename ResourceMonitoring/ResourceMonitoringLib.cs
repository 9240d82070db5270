/*
 * Samples this process's CPU share, memory and thread count, and reports the latest sample as one
 * compact JSON object. The constructor takes a baseline of processor time and wall-clock time.
 * Each getUsageData call measures CPU use against that baseline and then makes the current reading
 * the new baseline. Both sampling and reporting hold m_lockObj, so generateJson never sees a
 * half-updated sample. It returns an empty string until getUsageData has run once.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json.Linq;

namespace ResourceMonitoring
{
    /// <summary>
    /// This process's resource use. getUsageData takes a sample; generateJson reports the last
    /// sample as a JSON object:
    ///   { "processName", "processId", "cpuUsage" (percent of the whole machine, 0..100, since the
    ///     previous sample or since the process started), "memoryUsage" (working set, bytes),
    ///     "privateMemory" (bytes), "threadCount", "time" (UTC time_t of the sample) }
    /// generateJson returns "" before the first sample.
    /// </summary>
    public class ResourceMonitoringLib
    {
        private readonly object m_lockObj = new object();

        private DateTime m_tLastSampleUtc;
        private TimeSpan m_tsLastCpuTime;
        private bool m_bHasSample;

        private string m_strProcessName;
        private int m_nProcessId;
        private double m_dCpuUsage;
        private long m_nWorkingSet;
        private long m_nPrivateMemory;
        private int m_nThreadCount;

        public ResourceMonitoringLib()
        {
            using (Process proc = Process.GetCurrentProcess())
            {
                m_strProcessName = proc.ProcessName;
                m_nProcessId = proc.Id;
                // The first sample's CPU figure therefore covers the time since this object was
                // created.
                m_tsLastCpuTime = proc.TotalProcessorTime;
                m_tLastSampleUtc = DateTime.UtcNow;
            }
        }

        public void getUsageData()
        {
            using (Process proc = Process.GetCurrentProcess())
            {
                DateTime tNowUtc = DateTime.UtcNow;
                TimeSpan tsCpu = proc.TotalProcessorTime;

                lock (m_lockObj)
                {
                    // Example: 500 ms of processor time over 1000 ms of wall time on 4 processors
                    // gives 500 / 4000 * 100 = 12.5 percent.
                    double dWallMs = (tNowUtc - m_tLastSampleUtc).TotalMilliseconds;
                    double dCpuMs = (tsCpu - m_tsLastCpuTime).TotalMilliseconds;
                    double dUsage = 0;
                    // Zero or negative elapsed time, as from a backward clock step, leaves the
                    // usage at 0 instead of dividing by it.
                    if (dWallMs > 0)
                    {
                        dUsage = dCpuMs / (dWallMs * Environment.ProcessorCount) * 100.0;
                    }
                    // Clamped to 0..100 and rounded to two decimals, so a computed 100.4 reports
                    // as 100 and 12.3456 as 12.35.
                    m_dCpuUsage = Math.Round(Math.Max(0, Math.Min(100, dUsage)), 2);
                    m_nWorkingSet = proc.WorkingSet64;
                    m_nPrivateMemory = proc.PrivateMemorySize64;
                    m_nThreadCount = proc.Threads.Count;
                    m_tLastSampleUtc = tNowUtc;
                    m_tsLastCpuTime = tsCpu;
                    m_bHasSample = true;
                }
            }
        }

        public string generateJson()
        {
            lock (m_lockObj)
            {
                if (!m_bHasSample)
                {
                    return "";
                }
                JObject report = new JObject();
                report["processName"] = m_strProcessName;
                report["processId"] = m_nProcessId;
                report["cpuUsage"] = m_dCpuUsage;
                report["memoryUsage"] = m_nWorkingSet;
                report["privateMemory"] = m_nPrivateMemory;
                report["threadCount"] = m_nThreadCount;
                // Whole seconds since the Unix epoch; the cast drops the fraction.
                report["time"] = (long)(m_tLastSampleUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                return report.ToString(Newtonsoft.Json.Formatting.None);
            }
        }
    }
}
