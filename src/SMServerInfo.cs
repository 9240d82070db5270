/*
 * Pairs a server index with a Guid key, both fixed at construction; IsSMKey returns true only when
 * the given Guid equals the stored key.
 */
using CommonLib;
using LogLib;
using System;

namespace DllDataMan
{
    public class SMServerInfo
    {
        private UInt32 m_nServerIndex;
        private Guid m_nSMKey;

        public SMServerInfo(UInt32 nServerIndex, Guid nSMKey)
        {
            m_nServerIndex = nServerIndex;
            m_nSMKey = nSMKey;
        }

        public bool IsSMKey(Guid nSMKey)
        {
            if (m_nSMKey == nSMKey)
                return true;
            return false;
        }
    }
}
