using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using CommonLib.Channels;
using CommonLib.Control;
using LogLib;

namespace CommonLib.XMLManagerImpls
{
    /// <summary>
    /// The client's local store: one XML file holding the saved login info, the system info and
    /// the layouts of the last UI environment. Every call reads the file, and every change writes it
    /// back at once, so a new XMLManager on the same file sees what an earlier one wrote.
    ///
    /// File layout:
    ///   &lt;DllDataMan&gt;
    ///     &lt;LogInInfo&gt;{json}&lt;/LogInInfo&gt;
    ///     &lt;SystemInfo&gt;{json}&lt;/SystemInfo&gt;
    ///     &lt;Layouts&gt;&lt;Layout Uuid="..."&gt;{json}&lt;/Layout&gt;...&lt;/Layouts&gt;
    ///   &lt;/DllDataMan&gt;
    /// Each object is kept as the JSON of its public members, so the store follows the domain
    /// classes as they are.
    /// </summary>
    public class XMLManager
    {
        private const string ROOT = "DllDataMan";
        private const string LOGIN_INFO = "LogInInfo";
        private const string SYSTEM_INFO = "SystemInfo";
        private const string LAYOUTS = "Layouts";
        private const string LAYOUT = "Layout";
        private const string UUID = "Uuid";

        // One lock for all instances: several managers may share one file.
        private static readonly object s_lockFile = new object();

        private readonly string m_strFilePath;
        private readonly JsonSerializerSettings m_JsonSettings;

        /// <summary>
        /// strFile is the XML file; a bare or relative name is taken inside CommUtil.GetDBPath().
        /// </summary>
        public XMLManager(string strFile)
        {
            if (string.IsNullOrEmpty(strFile))
            {
                strFile = CommUtil.DEFAULT_DB_FILE;
            }
            m_strFilePath = Path.IsPathRooted(strFile) ? strFile : Path.Combine(CommUtil.GetDBPath(), strFile);

            m_JsonSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new CommonLibBinder(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Include,
            };
        }

        #region [ LogInInfo ]

        /// <summary>
        /// The saved login info; a new LogInInfo when none has been saved.
        /// </summary>
        public LogInInfo GetLogInInfo()
        {
            LogInInfo info = ReadObject<LogInInfo>(LOGIN_INFO);
            return info ?? new LogInInfo();
        }

        /// <summary>
        /// Saves the login info, replacing the one saved before.
        /// </summary>
        public void InsertLogInInfo(LogInInfo info)
        {
            WriteObject(LOGIN_INFO, info);
        }

        #endregion

        #region [ SystemInfo ]

        /// <summary>
        /// The saved system info; a new SystemInfo when none has been saved yet, null only when
        /// the file cannot be read.
        /// </summary>
        public SystemInfo GetSystemInfo()
        {
            XDocument doc;
            lock (s_lockFile)
            {
                doc = Load();
            }
            if (doc == null)
            {
                return null;
            }
            XElement elem = doc.Root.Element(SYSTEM_INFO);
            if (elem == null)
            {
                return new SystemInfo();
            }
            return FromJson<SystemInfo>(elem.Value);
        }

        public void UpdateSystemInfo(SystemInfo info)
        {
            WriteObject(SYSTEM_INFO, info);
        }

        #endregion

        #region [ Layout ]

        /// <summary>
        /// The saved layouts, in the order they were inserted.
        /// </summary>
        public List<BaseConfig> SelectLayoutList()
        {
            List<BaseConfig> lstLayout = new List<BaseConfig>();
            XDocument doc;
            lock (s_lockFile)
            {
                doc = Load();
            }
            if (doc == null)
            {
                return lstLayout;
            }
            XElement layouts = doc.Root.Element(LAYOUTS);
            if (layouts == null)
            {
                return lstLayout;
            }
            foreach (XElement elem in layouts.Elements(LAYOUT))
            {
                Layout layout = FromJson<Layout>(elem.Value);
                if (layout != null)
                {
                    lstLayout.Add(layout);
                }
            }
            return lstLayout;
        }

        /// <summary>
        /// Saves a layout; one saved before under the same Uuid is replaced.
        /// </summary>
        public void InsertLayout(Layout layout)
        {
            if (layout == null)
            {
                return;
            }
            string strJson = ToJson(layout);
            if (strJson == null)
            {
                return;
            }
            lock (s_lockFile)
            {
                XDocument doc = LoadOrNew();
                XElement layouts = doc.Root.Element(LAYOUTS);
                if (layouts == null)
                {
                    layouts = new XElement(LAYOUTS);
                    doc.Root.Add(layouts);
                }
                string strUuid = layout.Uuid.ToString();
                layouts.Elements(LAYOUT).Where(e => (string)e.Attribute(UUID) == strUuid).Remove();
                layouts.Add(new XElement(LAYOUT, new XAttribute(UUID, strUuid), strJson));
                Save(doc);
            }
        }

        public void DeleteLayout(Guid Uuid)
        {
            string strUuid = Uuid.ToString();
            lock (s_lockFile)
            {
                XDocument doc = Load();
                XElement layouts = doc == null ? null : doc.Root.Element(LAYOUTS);
                if (layouts == null)
                {
                    return;
                }
                layouts.Elements(LAYOUT).Where(e => (string)e.Attribute(UUID) == strUuid).Remove();
                Save(doc);
            }
        }

        public void DeleteAllLayout()
        {
            lock (s_lockFile)
            {
                XDocument doc = Load();
                XElement layouts = doc == null ? null : doc.Root.Element(LAYOUTS);
                if (layouts == null)
                {
                    return;
                }
                layouts.RemoveNodes();
                Save(doc);
            }
        }

        #endregion

        #region [ File ]

        private T ReadObject<T>(string strName) where T : class
        {
            XDocument doc;
            lock (s_lockFile)
            {
                doc = Load();
            }
            XElement elem = doc == null ? null : doc.Root.Element(strName);
            return elem == null ? null : FromJson<T>(elem.Value);
        }

        private void WriteObject(string strName, object obj)
        {
            if (obj == null)
            {
                return;
            }
            string strJson = ToJson(obj);
            if (strJson == null)
            {
                return;
            }
            lock (s_lockFile)
            {
                XDocument doc = LoadOrNew();
                XElement elem = doc.Root.Element(strName);
                if (elem == null)
                {
                    doc.Root.Add(new XElement(strName, strJson));
                }
                else
                {
                    elem.Value = strJson;
                }
                Save(doc);
            }
        }

        /// <summary>
        /// The file's document; an empty one when the file does not exist yet, null when it cannot
        /// be read. Call under s_lockFile.
        /// </summary>
        private XDocument Load()
        {
            if (!File.Exists(m_strFilePath))
            {
                return new XDocument(new XElement(ROOT));
            }
            try
            {
                XDocument doc = XDocument.Load(m_strFilePath);
                if (doc.Root == null || doc.Root.Name != ROOT)
                {
                    LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[XMLManager] not a DB file : " + m_strFilePath, SUB_LOG_TYPE.ERROR);
                    return null;
                }
                return doc;
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[XMLManager] load " + m_strFilePath + " : " + ex.Message, SUB_LOG_TYPE.ERROR);
                return null;
            }
        }

        /// <summary>
        /// As Load, but an unreadable file is started over (it is rewritten by the next Save).
        /// </summary>
        private XDocument LoadOrNew()
        {
            return Load() ?? new XDocument(new XElement(ROOT));
        }

        private void Save(XDocument doc)
        {
            try
            {
                string strDir = Path.GetDirectoryName(m_strFilePath);
                if (!string.IsNullOrEmpty(strDir))
                {
                    Directory.CreateDirectory(strDir);
                }
                doc.Save(m_strFilePath);
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[XMLManager] save " + m_strFilePath + " : " + ex.Message, SUB_LOG_TYPE.ERROR);
            }
        }

        private string ToJson(object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj, obj.GetType(), m_JsonSettings);
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[XMLManager] serialize " + obj.GetType().Name + " : " + ex.Message, SUB_LOG_TYPE.ERROR);
                return null;
            }
        }

        private T FromJson<T>(string strJson) where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(strJson, m_JsonSettings);
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[XMLManager] read " + typeof(T).Name + " : " + ex.Message, SUB_LOG_TYPE.ERROR);
                return null;
            }
        }

        /// <summary>
        /// Type names written into the file ($type, for members whose value is a subclass of the
        /// declared type) are resolved only to types of CommonLib.
        /// </summary>
        private class CommonLibBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = base.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                {
                    throw new JsonSerializationException("Type not allowed in the DB file: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                if (type == null)
                {
                    return false;
                }
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    Type def = type.GetGenericTypeDefinition();
                    if (def.Assembly != typeof(object).Assembly && def.Assembly != typeof(BaseObj).Assembly)
                    {
                        return false;
                    }
                    if (def.Namespace != "System.Collections.Generic" && def.Assembly != typeof(BaseObj).Assembly)
                    {
                        return false;
                    }
                    return type.GetGenericArguments().All(IsAllowed);
                }
                return type.Assembly == typeof(BaseObj).Assembly || type.IsPrimitive || type.IsEnum ||
                       type == typeof(string) || type == typeof(Guid) || type == typeof(DateTime) || type == typeof(decimal);
            }
        }

        #endregion
    }
}
