// STAND-IN: part of the stand-in management server (see Program.cs): its in-memory store of JSON records by route.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ManagementServer
{
    /// <summary>
    /// The stand-in's in-memory store: raw JSON records keyed by route (path lower-cased, no
    /// query string, no trailing '/'). Every change calls Broker.RecordChanged(key, method).
    /// </summary>
    public class RecordStore
    {
        private readonly object m_Lock = new object();
        private readonly Dictionary<string, string> m_dicRecords = new Dictionary<string, string>();

        public static string Key(string strPath)
        {
            string strKey = strPath ?? "/";
            int nQuery = strKey.IndexOf('?');
            if (nQuery >= 0)
                strKey = strKey.Substring(0, nQuery);
            strKey = strKey.ToLowerInvariant().TrimEnd('/');
            if (strKey.Length == 0 || strKey[0] != '/')
                strKey = "/" + strKey;
            return strKey;
        }

        public void Put(string strPath, string strBody, string strMethod)
        {
            string strKey = Key(strPath);
            bool bNew;
            lock (m_Lock)
            {
                bNew = m_dicRecords.ContainsKey(strKey) == false;
                m_dicRecords[strKey] = strBody;
            }
            // A record that was not there before is reported as added, whatever the method.
            Broker.RecordChanged(strKey, bNew ? "POST" : strMethod);
        }

        public string Get(string strPath)
        {
            string strBody;
            lock (m_Lock)
            {
                if (m_dicRecords.TryGetValue(Key(strPath), out strBody))
                    return strBody;
            }
            return null;
        }

        /// <summary>The records stored exactly one level under strPath, in key order.</summary>
        public List<string> Children(string strPath)
        {
            string strPrefix = Key(strPath) + "/";
            if (strPrefix == "//")
                strPrefix = "/";
            lock (m_Lock)
            {
                return m_dicRecords
                    .Where(kv => kv.Key.StartsWith(strPrefix, StringComparison.Ordinal) && kv.Key.IndexOf('/', strPrefix.Length) < 0)
                    .OrderBy(kv => kv.Key, StringComparer.Ordinal)
                    .Select(kv => kv.Value)
                    .ToList();
            }
        }

        /// <summary>Removes strPath and everything under it; true when something was removed.</summary>
        public bool Delete(string strPath, string strMethod)
        {
            string strKey = Key(strPath);
            bool bRemoved;
            lock (m_Lock)
            {
                List<string> lstKeys = m_dicRecords.Keys.Where(k => k == strKey || k.StartsWith(strKey + "/", StringComparison.Ordinal)).ToList();
                foreach (string k in lstKeys)
                    m_dicRecords.Remove(k);
                bRemoved = lstKeys.Count > 0;
            }
            if (bRemoved)
                Broker.RecordChanged(strKey, strMethod);
            return bRemoved;
        }

        /// <summary>Stores a record without telling the broker (the seeded records).</summary>
        public void Seed(string strPath, string strBody)
        {
            lock (m_Lock)
            {
                m_dicRecords[Key(strPath)] = strBody;
            }
        }

        /// <summary>Removes every record (the caller re-seeds).</summary>
        public void Clear(string strPath, string strMethod)
        {
            lock (m_Lock)
            {
                m_dicRecords.Clear();
            }
            Broker.RecordChanged(Key(strPath), strMethod);
        }

        /// <summary>The whole store as one JSON object, key -> raw record.</summary>
        public string Dump()
        {
            lock (m_Lock)
            {
                return JsonConvert.SerializeObject(new SortedDictionary<string, string>(m_dicRecords, StringComparer.Ordinal), Formatting.Indented);
            }
        }

        /// <summary>Replaces the store with a Dump; false when strDump is not one.</summary>
        public bool Load(string strDump, string strPath, string strMethod)
        {
            Dictionary<string, string> dicRecords;
            try
            {
                dicRecords = JsonConvert.DeserializeObject<Dictionary<string, string>>(strDump);
            }
            catch (JsonException)
            {
                return false;
            }
            if (dicRecords == null)
                return false;
            lock (m_Lock)
            {
                m_dicRecords.Clear();
                foreach (KeyValuePair<string, string> kv in dicRecords)
                    m_dicRecords[Key(kv.Key)] = kv.Value;
            }
            Broker.RecordChanged(Key(strPath), strMethod);
            return true;
        }

        /// <summary>Parses a stored record for a JSON array answer (a record that is not JSON goes as a string).</summary>
        public static JToken ToToken(string strRecord)
        {
            try
            {
                return JToken.Parse(strRecord);
            }
            catch (JsonException)
            {
                return new JValue(strRecord);
            }
        }
    }
}
