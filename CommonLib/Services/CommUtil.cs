using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using Microsoft.Win32;
using LogLib;

namespace CommonLib
{
    /// <summary>
    /// Shared helpers: the product's registry settings, time_t conversions, OIDs, the model type
    /// and the local DB folder.
    /// Registry values live under HKEY_CURRENT_USER\Software\DllDataMan (Mono keeps them in a file
    /// under the user's home). A path such as "SVM(VMD)\SMAddress" names the value "SMAddress" of
    /// the key "SVM(VMD)" under that root; the Ex forms take the key and the value name apart.
    /// </summary>
    public class CommUtil
    {
        public const string REG_ROOT = @"Software\DllDataMan";
        public const string REG_COMMON = "COMMON";
        public const string REG_MODEL_TYPE = "ModelType";
        public const string REG_DB_PATH = "DBPath";
        public const string REG_DB_FILE_PATH = "DBFilePath";
        public const string DEFAULT_DB_FOLDER = "DllDataMan";
        public const string DEFAULT_DB_FILE = "DllDataMan.xml";

        private static readonly DateTime s_tEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #region [ Registry ]

        /// <summary>
        /// Reads a string value. False when the key or value is missing; strValue is then left as it was.
        /// </summary>
        public static bool GetRegValue(string strPath, ref string strValue)
        {
            string strKey, strName;
            SplitPath(strPath, out strKey, out strName);
            object value = ReadValue(strKey, strName);
            if (value == null)
            {
                return false;
            }
            strValue = Convert.ToString(value);
            return true;
        }

        /// <summary>
        /// Reads an integer value (stored as a number or as decimal text). False when the key or
        /// value is missing or is not a number; nValue is then left as it was.
        /// </summary>
        public static bool GetRegValue(string strPath, ref int nValue)
        {
            string strKey, strName;
            SplitPath(strPath, out strKey, out strName);
            int nRead;
            if (!ToInt(ReadValue(strKey, strName), out nRead))
            {
                return false;
            }
            nValue = nRead;
            return true;
        }

        public static bool SetRegValue(string strPath, string strValue)
        {
            string strKey, strName;
            SplitPath(strPath, out strKey, out strName);
            return WriteValue(strKey, strName, strValue ?? "", RegistryValueKind.String);
        }

        public static bool SetRegValue(string strPath, int nValue)
        {
            string strKey, strName;
            SplitPath(strPath, out strKey, out strName);
            return WriteValue(strKey, strName, nValue, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Value strName of key strSection as text; "" when missing.
        /// </summary>
        public static string GetRegValueEx(string strSection, string strName)
        {
            object value = ReadValue(strSection, strName);
            return value == null ? "" : Convert.ToString(value);
        }

        /// <summary>
        /// Value strName of key strSection as a number; 0 when missing or not a number.
        /// </summary>
        public static int GetRegIntValueEx(string strSection, string strName)
        {
            int nValue;
            return ToInt(ReadValue(strSection, strName), out nValue) ? nValue : 0;
        }

        public static bool SetRegValueEx(string strSection, string strName, string strValue)
        {
            return WriteValue(strSection, strName, strValue ?? "", RegistryValueKind.String);
        }

        private static void SplitPath(string strPath, out string strKey, out string strName)
        {
            int nPos = strPath.LastIndexOf('\\');
            if (nPos < 0)
            {
                strKey = "";
                strName = strPath;
            }
            else
            {
                strKey = strPath.Substring(0, nPos);
                strName = strPath.Substring(nPos + 1);
            }
        }

        private static string FullKey(string strKey)
        {
            return string.IsNullOrEmpty(strKey) ? REG_ROOT : REG_ROOT + "\\" + strKey;
        }

        private static object ReadValue(string strKey, string strName)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(FullKey(strKey), false))
                {
                    return key == null ? null : key.GetValue(strName);
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, null, "[CommUtil] registry read " + strKey + "\\" + strName + " : " + ex.Message, SUB_LOG_TYPE.ERROR);
                return null;
            }
        }

        private static bool WriteValue(string strKey, string strName, object value, RegistryValueKind kind)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(FullKey(strKey)))
                {
                    key.SetValue(strName, value, kind);
                    // Mono writes its registry file lazily; Flush makes the value visible to the
                    // next process at once.
                    key.Flush();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, null, "[CommUtil] registry write " + strKey + "\\" + strName + " : " + ex.Message, SUB_LOG_TYPE.ERROR);
                return false;
            }
        }

        private static bool ToInt(object value, out int nValue)
        {
            nValue = 0;
            if (value == null)
            {
                return false;
            }
            if (value is int)
            {
                nValue = (int)value;
                return true;
            }
            if (value is long)
            {
                nValue = (int)(long)value;
                return true;
            }
            return int.TryParse(Convert.ToString(value).Trim(), out nValue);
        }

        #endregion

        #region [ time_t ]

        /// <summary>
        /// Seconds since 1970-01-01 00:00 UTC. A Local time is converted to UTC first; a time of
        /// any other kind is taken as UTC.
        /// </summary>
        public static long ConvertDateTimeToTimeT(DateTime tTime)
        {
            if (tTime.Kind == DateTimeKind.Local)
            {
                tTime = tTime.ToUniversalTime();
            }
            return (long)Math.Floor((DateTime.SpecifyKind(tTime, DateTimeKind.Utc) - s_tEpoch).TotalSeconds);
        }

        /// <summary>
        /// The time nTimeT seconds after 1970-01-01 00:00 UTC, as local time when nKind is Local and
        /// as UTC otherwise.
        /// </summary>
        public static DateTime ConvertTimeTToDateTime(long nTimeT, DateTimeKind nKind)
        {
            DateTime tUtc = s_tEpoch.AddSeconds(nTimeT);
            return nKind == DateTimeKind.Local ? tUtc.ToLocalTime() : tUtc;
        }

        #endregion

        #region [ OID ]

        /// <summary>
        /// The OID of a unit run by this machine: the hardware (MAC) address of this machine's
        /// first working network interface. With no such interface it falls back to the unit's Uuid.
        /// </summary>
        public static byte[] GetOIDFromBaseUnit(BaseUnit unit)
        {
            try
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
                        nic.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }
                    byte[] btAddress = nic.GetPhysicalAddress().GetAddressBytes();
                    if (btAddress.Length == 6 && Array.Exists(btAddress, b => b != 0))
                    {
                        return btAddress;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, null, "[CommUtil] GetOIDFromBaseUnit : " + ex.Message, SUB_LOG_TYPE.ERROR);
            }
            return unit == null ? new byte[16] : unit.Uuid.ToByteArray();
        }

        /// <summary>
        /// The OID as text: each byte as two upper-case hex digits, no separators.
        /// </summary>
        public static void ConvertbyteOIDTostrOID(ref string strOID, byte[] btOID)
        {
            StringBuilder sb = new StringBuilder();
            if (btOID != null)
            {
                foreach (byte b in btOID)
                {
                    sb.Append(b.ToString("X2"));
                }
            }
            strOID = sb.ToString();
        }

        #endregion

        #region [ Model / DB path ]

        /// <summary>
        /// The client model, from the registry value COMMON\ModelType (a MODEL_TYPE number);
        /// MODEL_TYPE.MGR when it is not set.
        /// </summary>
        public static MODEL_TYPE GetModelType()
        {
            int nModel = 0;
            if (GetRegValue(REG_COMMON + "\\" + REG_MODEL_TYPE, ref nModel))
            {
                return (MODEL_TYPE)nModel;
            }
            return MODEL_TYPE.MGR;
        }

        /// <summary>
        /// The folder of the local DB files (COMMON\DBPath, else the current user's application
        /// data folder + "DllDataMan"), without a trailing separator. The folder is created.
        /// </summary>
        public static string GetDBPath()
        {
            string strPath = GetRegValueEx(REG_COMMON, REG_DB_PATH);
            if (strPath.Length == 0)
            {
                strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), DEFAULT_DB_FOLDER);
            }
            strPath = strPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            try
            {
                Directory.CreateDirectory(strPath);
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, null, "[CommUtil] GetDBPath " + strPath + " : " + ex.Message, SUB_LOG_TYPE.ERROR);
            }
            return strPath;
        }

        /// <summary>
        /// The local XML DB file (COMMON\DBFilePath, else DllDataMan.xml in GetDBPath()).
        /// </summary>
        public static string GetDBFilePathRegValue()
        {
            string strFile = GetRegValueEx(REG_COMMON, REG_DB_FILE_PATH);
            if (strFile.Length == 0)
            {
                strFile = Path.Combine(GetDBPath(), DEFAULT_DB_FILE);
            }
            return strFile;
        }

        #endregion
    }
}
