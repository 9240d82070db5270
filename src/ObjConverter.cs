/*
 * Converts between the client's objects and the web API stub models. Outgoing, ToComponent and
 * ToChannel copy identity, description and status into the model's own fields and serialize the
 * whole object into data through ToJson. Incoming, every converter goes through FromModel: it
 * deserializes data, or makes a new object, and then writes the model's guid, parent guid and name
 * over it. FromUnit adds description and status only when data is null. Every JSON read and write
 * uses the shared s_Settings, so the list, null and loop handling is the same in both directions.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using CommonLib.Control;
using CommonLib.Channels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebServiceStubDll;

namespace DllDataMan
{
    /// <summary>
    /// Conversions between the web API models (WebServiceStubDll) and the client objects.
    /// A model carries the object's identity in its own fields (guid, parentGuid, name, type)
    /// and the whole client object as JSON in "data", so an object stored by the client reads
    /// back whole; a model without data (made by the server) gives an object with the identity
    /// fields only. Channel and component types are the CHANNEL_TYPE values.
    /// </summary>
    public static class ObjConverter
    {
        /// <summary>
        /// Ignore drops back-references instead of throwing on cycles. Include writes null fields,
        /// so a null read back clears the field rather than keeping its old value. Replace makes a
        /// list that a constructor already filled take the JSON array in place of its own entries.
        /// Without Replace, a constructor list holding two defaults would end up with those two
        /// plus every stored item.
        /// </summary>
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        #region JSON

        public static string ToJson(object obj)
        {
            // Serializer errors are not caught here; they reach the caller.
            return JsonConvert.SerializeObject(obj, s_Settings);
        }

        /// <summary>
        /// Null when strJson is empty or not JSON of that type.
        /// </summary>
        public static object FromJson(string strJson, Type tID)
        {
            // Null and "" return before any parsing, so callers can pass an absent data field
            // straight in.
            if (string.IsNullOrEmpty(strJson))
                return null;
            try
            {
                // The runtime Type overload is used so that SelectUnit and SelectDomainList can
                // read a type they only know at run time.
                return JsonConvert.DeserializeObject(strJson, tID, s_Settings);
            }
            catch (Exception)
            {
                // Malformed JSON and JSON that does not fit tID both come back as null. Callers
                // follow with "?? new T()" or skip the item.
                return null;
            }
        }

        public static T FromJson<T>(string strJson) where T : class
        {
            // The as cast gives null whenever the non-generic overload gave null, so both
            // overloads fail the same way.
            return FromJson(strJson, typeof(T)) as T;
        }

        /// <summary>
        /// Fills obj's fields from strJson; a body that is not JSON leaves obj as it is.
        /// </summary>
        public static void Populate(string strJson, object obj)
        {
            // Null obj and empty text do nothing, so a missing answer leaves the target untouched.
            if (string.IsNullOrEmpty(strJson) || obj == null)
                return;
            try
            {
                // Only members present in the JSON are written. With Replace, a list member in the
                // JSON replaces the list in obj instead of being appended to it.
                JsonConvert.PopulateObject(strJson, obj, s_Settings);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Components

        /// <summary>
        /// The type code is fixed per class. The Recorder and DecoderMonitor converters are
        /// different: they take it from the object's own ChannelType.
        /// </summary>
        public static ComponentStubModel convert(MediaGateway obj) { return ToComponent(obj, (long)CHANNEL_TYPE.MEDIA_GATEWAY); }
        public static ComponentStubModel convert(TransactionServer obj) { return ToComponent(obj, (long)CHANNEL_TYPE.TRANSACTION_SERVER); }

        public static ComponentStubModel convert(Recorder obj)
        {
            // A recorder's type is its own ChannelType, so recorders of different kinds keep
            // distinct type codes on the server.
            ComponentStubModel stub = ToComponent(obj, (long)obj.ChannelType);
            // Extension goes into the model's own field as well as into data, so a model the
            // server builds without data can still carry it back (see ConvertRecorder).
            stub.extension = obj.Extension;
            return stub;
        }

        public static ComponentStubModel convert(DecoderServer obj)
        {
            // The type code here comes from EntityType, not from CHANNEL_TYPE as for the other
            // components.
            ComponentStubModel stub = ToComponent(obj, (long)EntityType.DecodeServerMonitor);
            stub.ChannelList = new List<ChannelStubModel>();
            // Each monitor becomes a channel model with its own JSON. ConvertDecoderServer reads
            // this list back to rebuild the monitors.
            foreach (DecoderMonitor monitor in obj.m_lstDecoderMonitor)
                stub.ChannelList.Add(convert(monitor));
            return stub;
        }

        public static ComponentStubModel convert(VideoWall obj) { return ToComponent(obj, (long)CHANNEL_TYPE.VIDEOWALL); }

        /// <summary>
        /// A media gateway component.
        /// </summary>
        public static MediaGateway convert(ComponentStubModel stub) { return FromComponent<MediaGateway>(stub); }
        /// <summary>
        /// Each of these goes FromComponent → FromUnit → FromModel and differs only in the type
        /// parameter.
        /// </summary>
        public static TransactionServer convertTS(ComponentStubModel stub) { return FromComponent<TransactionServer>(stub); }
        public static HAServer convertHA(ComponentStubModel stub) { return FromComponent<HAServer>(stub); }
        public static Vmg ConvertStubModelToVmg(ComponentStubModel stub) { return FromComponent<Vmg>(stub); }

        public static Recorder ConvertRecorder(ComponentStubModel stub)
        {
            // FromComponent never returns null: unreadable data gives a new Recorder with the
            // identity fields set.
            Recorder recorder = FromComponent<Recorder>(stub);
            // With data, Extension is already in the JSON. Only a server-made model without data
            // needs the separate field.
            if (stub.data == null)
                recorder.Extension = stub.extension;
            return recorder;
        }

        /// <summary>
        /// The decoder server; its monitors come from the model's channel list when it has one.
        /// </summary>
        public static DecoderServer ConvertDecoderServer(ComponentStubModel stub)
        {
            DecoderServer decoder = FromComponent<DecoderServer>(stub);
            // A null ChannelList keeps the monitors that came from data. A non-null but empty list
            // clears them all.
            if (stub.ChannelList != null)
            {
                // Clear first, so the monitors from data are not doubled with those from the
                // channel list.
                decoder.m_lstDecoderMonitor.Clear();
                foreach (ChannelStubModel channel in stub.ChannelList)
                {
                    DecoderMonitor monitor = ConvertDecoderMonitor(channel);
                    // FromChannel has already set ParentUuid from componentGuid. This line
                    // overrides it so each monitor points at this decoder whatever the channel
                    // model said.
                    monitor.ParentUuid = decoder.Uuid;
                    decoder.m_lstDecoderMonitor.Add(monitor);
                }
            }
            return decoder;
        }

        /// <summary>
        /// The video wall without its monitors (the callers add them from the channel list).
        /// </summary>
        public static VideoWall ConvertStubModelToVideoWall(ComponentStubModel stub)
        {
            VideoWall wall = FromComponent<VideoWall>(stub);
            // The list is emptied even when data held monitors, so callers start from an empty
            // wall.
            wall.m_lstWallMonitor.Clear();
            return wall;
        }

        #endregion

        #region Channels & entities

        /// <summary>
        /// Channel converters put the parent uid into componentGuid, not parentGuid (see
        /// ToChannel).
        /// </summary>
        public static ChannelStubModel convert(Camera obj) { return ToChannel(obj, (long)CHANNEL_TYPE.CAMERA); }
        public static ChannelStubModel convert(Sensor obj) { return ToChannel(obj, (long)CHANNEL_TYPE.SENSOR); }
        public static ChannelStubModel convert(Relay obj) { return ToChannel(obj, (long)CHANNEL_TYPE.RELAY); }
        public static ChannelStubModel convert(Epos obj) { return ToChannel(obj, (long)CHANNEL_TYPE.EPOS); }
        /// <summary>
        /// As with Recorder, the monitor's own ChannelType is the type code.
        /// </summary>
        public static ChannelStubModel convert(DecoderMonitor obj) { return ToChannel(obj, (long)obj.ChannelType); }

        /// <summary>
        /// Incoming channels take their parent from componentGuid, through FromChannel.
        /// </summary>
        public static Camera convertCamera(ChannelStubModel stub) { return FromChannel<Camera>(stub); }
        public static Sensor convertSensor(ChannelStubModel stub) { return FromChannel<Sensor>(stub); }
        public static Relay convertRelay(ChannelStubModel stub) { return FromChannel<Relay>(stub); }
        public static Epos convertEpos(ChannelStubModel stub) { return FromChannel<Epos>(stub); }
        public static DecoderMonitor ConvertDecoderMonitor(ChannelStubModel stub) { return FromChannel<DecoderMonitor>(stub); }
        public static WallMonitor ConvertStubModelToWallMonitor(ChannelStubModel stub) { return FromChannel<WallMonitor>(stub); }

        /// <summary>
        /// An entity's parent is its channel, so FromEntity takes ParentUuid from channelGuid and
        /// does not touch description or status.
        /// </summary>
        public static LiveVideoEntity convertLiveVideoEntity(EntityStubModel stub) { return FromEntity<LiveVideoEntity>(stub); }
        public static PlaybackVideoEntity convertPlaybackVideoEntity(EntityStubModel stub) { return FromEntity<PlaybackVideoEntity>(stub); }
        public static TalkEntity convertTalkEntity(EntityStubModel stub) { return FromEntity<TalkEntity>(stub); }

        /// <summary>
        /// The live video, playback and talk entities of the list; other types are left out.
        /// </summary>
        public static List<BaseEntity> ConvertEntityList(List<EntityStubModel> lstStub)
        {
            // A null list gives an empty list, not null, so callers can loop without checking.
            List<BaseEntity> list = new List<BaseEntity>();
            if (lstStub == null)
                return list;
            foreach (EntityStubModel stub in lstStub)
            {
                // Null entries are skipped, so the result can be shorter than the input.
                if (stub == null)
                    continue;
                // Types other than these three are dropped. The others keep their input order.
                if (stub.type == (long)ENTITY_TYPE.LIVE_VIDEO)
                    list.Add(convertLiveVideoEntity(stub));
                else if (stub.type == (long)ENTITY_TYPE.PLAYBACK_VIDEO)
                    list.Add(convertPlaybackVideoEntity(stub));
                else if (stub.type == (long)ENTITY_TYPE.TALK)
                    list.Add(convertTalkEntity(stub));
            }
            // With input types [LIVE_VIDEO, null, 99, TALK], the result holds two entities, live
            // then talk, assuming 99 is none of the three type values.
            return list;
        }

        #endregion

        #region Video wall layouts, sequences, spots

        /// <summary>
        /// Layouts, sequences and spots have no description or status field, so they use FromModel
        /// directly.
        /// </summary>
        public static WallLayout ConvertWallLayout(WallLayoutStubModel stub) { return FromModel<WallLayout>(stub.data, stub.guid, stub.parentGuid, stub.name); }
        /// <summary>
        /// Each ConvertStubModelTo… method only delegates to the shorter-named converter above it.
        /// </summary>
        public static WallLayout ConvertStubModelToWallLayout(WallLayoutStubModel stub) { return ConvertWallLayout(stub); }
        public static WallSequence ConvertWallLayoutSeq(SequenceStubModel stub) { return FromModel<WallSequence>(stub.data, stub.guid, stub.parentGuid, stub.name); }
        public static WallSequence ConvertStubModelToWallSequence(SequenceStubModel stub) { return ConvertWallLayoutSeq(stub); }
        public static MonitorSequence ConvertMonitorLayoutSeq(SequenceStubModel stub) { return FromModel<MonitorSequence>(stub.data, stub.guid, stub.parentGuid, stub.name); }
        public static MonitorSequence ConvertStubModelToMonitorSequence(SequenceStubModel stub) { return ConvertMonitorLayoutSeq(stub); }
        public static MonitorSpot ConvertMonitorSpot(SpotStubModel stub) { return FromModel<MonitorSpot>(stub.data, stub.guid, stub.parentGuid, stub.name); }
        public static MonitorSpot ConvertStubModelToMonitorSpot(SpotStubModel stub) { return ConvertMonitorSpot(stub); }
        public static WallSpot ConvertWallSpot(SpotStubModel stub) { return FromModel<WallSpot>(stub.data, stub.guid, stub.parentGuid, stub.name); }
        public static WallSpot ConvertStubModelToWallSpot(SpotStubModel stub) { return ConvertWallSpot(stub); }
        public static TileSpot ConvertTileSpot(SpotStubModel stub) { return FromModel<TileSpot>(stub.data, stub.guid, stub.parentGuid, stub.name); }
        public static TileSpot ConvertStubModelToTileSpot(SpotStubModel stub) { return ConvertTileSpot(stub); }

        #endregion

        #region Schedules, event types, licences, media gateway change

        /// <summary>
        /// A recording schedule as a one-entry list model (UID empty for a new schedule).
        /// </summary>
        public static RecordScheduleListStubModel convert(RecordSchedule obj)
        {
            // The server takes schedules wrapped in a list model, so a single schedule is sent as
            // a list of one.
            RecordScheduleStubModel stub = new RecordScheduleStubModel();
            // A schedule whose Uuid is empty is sent with a null UID rather than the all-zero guid
            // string.
            stub.UID = obj.Uuid == Guid.Empty ? null : obj.Uuid.ToString();
            stub.Name = obj.Name;
            // data holds the whole schedule, so the reverse conversion can restore every field.
            stub.data = ToJson(obj);
            RecordScheduleListStubModel list = new RecordScheduleListStubModel();
            list.RecordingSchedule = new List<RecordScheduleStubModel>() { stub };
            return list;
        }

        /// <summary>
        /// A null model or a null RecordingSchedule list gives an empty list.
        /// </summary>
        public static List<RecordSchedule> ConvertRecordScheduleList(RecordScheduleListStubModel stub)
        {
            List<RecordSchedule> list = new List<RecordSchedule>();
            if (stub == null || stub.RecordingSchedule == null)
                return list;
            foreach (RecordScheduleStubModel item in stub.RecordingSchedule)
                list.Add(FromModel<RecordSchedule>(item.data, item.UID, null, item.Name));
            return list;
        }

        public static EventTypeListStubModel convert(EventInfo obj)
        {
            EventTypeListStubModel list = new EventTypeListStubModel();
            // A single event type is still sent as a list of one.
            list.EventType = new List<EventTypeStubModel>() { ToEventType(obj) };
            return list;
        }

        /// <summary>
        /// Every event type of the table.
        /// </summary>
        public static EventTypeListStubModel convert(EventTable obj)
        {
            EventTypeListStubModel list = new EventTypeListStubModel();
            list.EventType = new List<EventTypeStubModel>();
            // Entries follow GetList order; an empty table gives an empty EventType list.
            foreach (EventInfo info in obj.GetList())
                list.EventType.Add(ToEventType(info));
            return list;
        }

        public static List<EventInfo> ConvertEventInfoList(EventTypeListStubModel stub)
        {
            List<EventInfo> list = new List<EventInfo>();
            if (stub == null || stub.EventType == null)
                return list;
            foreach (EventTypeStubModel item in stub.EventType)
            {
                // Missing or unreadable data gives a default EventInfo instead of skipping the
                // entry.
                EventInfo info = FromJson<EventInfo>(item.data) ?? new EventInfo();
                // The log type always comes from value and overrides any value in the JSON. A
                // value of 5 gives (LOG_TYPE)5 even when the JSON said otherwise.
                info.m_nLogType = (LOG_TYPE)item.value;
                list.Add(info);
            }
            return list;
        }

        public static List<License> ConvertLicenseList(LicenseListStubModel stub)
        {
            List<License> list = new List<License>();
            if (stub == null || stub.LicenseList == null)
                return list;
            foreach (LicenseStubModel item in stub.LicenseList)
            {
                // Unreadable data gives a new License, so every list entry yields one licence.
                License license = FromJson<License>(item.data) ?? new License();
                // The model's name is used only when the JSON has no name; a null name becomes "".
                if (string.IsNullOrEmpty(license.Name))
                    license.Name = item.name ?? "";
                list.Add(license);
            }
            return list;
        }

        /// <summary>
        /// A licence update as a type configuration entry: key is the licence name, value the
        /// licence itself.
        /// </summary>
        public static TypeConfigStubModel ConvertLicenseToTypeConfig(License obj)
        {
            TypeConfigStubModel stub = new TypeConfigStubModel();
            // "license" is the configuration type this entry is stored under, and the key is the
            // licence name.
            stub.type = "license";
            stub.key = obj.Name;
            stub.value = ToJson(obj);
            return stub;
        }

        public static MediaGatewayMappingStubModel ConvertMediaGatewayMapping(ChangeMediagatewayInfo obj)
        {
            MediaGatewayMappingStubModel stub = new MediaGatewayMappingStubModel();
            // The new gateway uid is written as a guid string; the old gateway is not sent.
            stub.mediaGatewayGuid = obj.m_NewMediagatewayUuid.ToString();
            stub.ChannelList = new List<string>();
            // Each device uid is added in list order; an empty ltDevice gives an empty
            // ChannelList.
            foreach (ChangeMediagatewayInfo.DeviceInfo device in obj.ltDevice)
                stub.ChannelList.Add(device.m_DeviceUuid.ToString());
            return stub;
        }

        #endregion

        #region Announcements

        /// <summary>
        /// The client form of an announcement (the reverse of WebServiceImplementation.UpdateAnnouncement).
        /// </summary>
        public static AnnouncementInfo ConvertAnnouncement(Announcement announcement)
        {
            AnnouncementInfo info = new AnnouncementInfo();
            uint nID;
            // A failed parse leaves nID at 0: "12" gives 12, and "abc", "-1" or null give 0.
            uint.TryParse(announcement.AnnouncementID, out nID);
            info.m_nAnnouncementID = nID;
            info.m_strAnnouncementTitle = announcement.AnnouncementTitle ?? "";
            info.m_strAnnouncementDate = announcement.AnnouncementDate ?? "";
            info.m_nInitialDate = announcement.InitialDate;
            // ParseGuid turns a missing or malformed uid into Guid.Empty instead of throwing.
            info.m_nInitializeAuthorUID = ParseGuid(announcement.InitialAuthorUID);
            info.m_strInitializeAuthorName = announcement.InitialAuthorName ?? "";

            if (announcement.AnnouncementObject != null)
            {
                foreach (AnnouncementObject item in announcement.AnnouncementObject)
                {
                    AnnouncementInfo.AnnounceObj obj = new AnnouncementInfo.AnnounceObj();
                    obj.m_strAuthorID = item.AuthorID ?? "";
                    obj.m_nAuthorUUID = ParseGuid(item.AuthorUID);
                    obj.m_nLastUpdate = item.LastUpdate;
                    obj.m_strDescription = item.Description ?? "";
                    // The status number is copied as it is.
                    obj.m_nStautus = item.Status;
                    info.m_ltAnnouncementObj.Add(obj);
                }
            }

            // Both the group and its GroupUID list may be null; either gives an announcement with
            // no groups.
            if (announcement.AnnouncementGroup != null && announcement.AnnouncementGroup.GroupUID != null)
            {
                foreach (string strGroup in announcement.AnnouncementGroup.GroupUID)
                    info.m_AnnouncementGroup.m_ltUserGroupUUID.Add(ParseGuid(strGroup));
            }
            return info;
        }

        /// <summary>
        /// True when the title or one of the descriptions holds the keyword (case ignored).
        /// </summary>
        public static bool HasKeyword(Announcement announcement, string strKeyword)
        {
            // strKeyword must not be null, because IndexOf throws on a null keyword.
            // SelectAnnouncementList only calls this with a non-empty keyword.
            if (Contains(announcement.AnnouncementTitle, strKeyword))
                return true;
            if (announcement.AnnouncementObject != null)
            {
                foreach (AnnouncementObject item in announcement.AnnouncementObject)
                {
                    if (Contains(item.Description, strKeyword))
                        return true;
                }
            }
            // With no match, or with a null title and no items, the result is false.
            return false;
        }

        public static void SetAnnouncementID(AnnouncementInfo info, long nID)
        {
            // The id must fit in a uint, the type of m_nAnnouncementID.
            info.m_nAnnouncementID = (uint)nID;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Shared by every component converter. The converter chooses the type code and this method
        /// fills the rest.
        /// </summary>
        private static ComponentStubModel ToComponent(BaseObj obj, long nType)
        {
            ComponentStubModel stub = new ComponentStubModel();
            // Guids are written as strings, so Guid.Empty becomes the all-zero guid string, not
            // null.
            stub.guid = obj.Uuid.ToString();
            stub.parentGuid = obj.ParentUuid.ToString();
            stub.name = obj.Name;
            stub.type = nType;
            // Only units have description and status; other BaseObj types leave those model fields
            // at their defaults.
            BaseUnit unit = obj as BaseUnit;
            if (unit != null)
            {
                stub.description = unit.Description;
                // The status enum travels as its integer value and FromUnit casts it back.
                stub.status = (int)unit.Status;
            }
            // data is serialized last, so it holds the object as it stands after the identity
            // fields were read.
            stub.data = ToJson(obj);
            return stub;
        }

        /// <summary>
        /// Same as ToComponent, except the parent goes into componentGuid, the field channel models
        /// use for their component.
        /// </summary>
        private static ChannelStubModel ToChannel(BaseObj obj, long nType)
        {
            ChannelStubModel stub = new ChannelStubModel();
            stub.guid = obj.Uuid.ToString();
            stub.componentGuid = obj.ParentUuid.ToString();
            stub.name = obj.Name;
            stub.type = nType;
            BaseUnit unit = obj as BaseUnit;
            if (unit != null)
            {
                stub.description = unit.Description;
                stub.status = (int)unit.Status;
            }
            stub.data = ToJson(obj);
            return stub;
        }

        private static EventTypeStubModel ToEventType(EventInfo info)
        {
            EventTypeStubModel stub = new EventTypeStubModel();
            // value carries the numeric log type and name its enum name. ConvertEventInfoList
            // reads back only value and data.
            stub.value = (uint)info.m_nLogType;
            stub.name = info.m_nLogType.ToString();
            stub.data = ToJson(info);
            return stub;
        }

        private static T FromComponent<T>(ComponentStubModel stub) where T : BaseObj, new()
        {
            // Components keep their parent in parentGuid.
            return FromUnit<T>(stub.data, stub.guid, stub.parentGuid, stub.name, stub.description, stub.status);
        }

        private static T FromChannel<T>(ChannelStubModel stub) where T : BaseObj, new()
        {
            // Channels keep their parent in componentGuid, which becomes ParentUuid.
            return FromUnit<T>(stub.data, stub.guid, stub.componentGuid, stub.name, stub.description, stub.status);
        }

        /// <summary>
        /// A model made by the server (no data) gives the unit its description and status too.
        /// </summary>
        private static T FromUnit<T>(string strData, string strGuid, string strParentGuid, string strName, string strDescription, int nStatus) where T : BaseObj, new()
        {
            T obj = FromModel<T>(strData, strGuid, strParentGuid, strName);
            BaseUnit unit = obj as BaseUnit;
            // Only exactly null data counts as server-made. With data "", FromJson still fails and
            // a new T is made, but description and status are not applied.
            if (unit != null && strData == null)
            {
                // A null description becomes "" so the unit never holds null.
                unit.Description = strDescription ?? "";
                unit.Status = (ENTITY_STATUS)nStatus;
            }
            return obj;
        }

        private static T FromEntity<T>(EntityStubModel stub) where T : BaseObj, new()
        {
            return FromModel<T>(stub.data, stub.guid, stub.channelGuid, stub.name);
        }

        /// <summary>
        /// The object from its JSON (or a new one), with the model's identity fields over it.
        /// </summary>
        private static T FromModel<T>(string strData, string strGuid, string strParentGuid, string strName) where T : BaseObj, new()
        {
            // Unreadable or absent data gives a new T, so the result is never null.
            T obj = FromJson<T>(strData) ?? new T();
            Guid g;
            // A uid that is missing or not a guid leaves the Uuid from the JSON in place. With
            // guid "x" and JSON Uuid A, the result keeps A.
            if (Guid.TryParse(strGuid, out g))
                obj.Uuid = g;
            if (Guid.TryParse(strParentGuid, out g))
                obj.ParentUuid = g;
            // A null name keeps the JSON's name, but "" overwrites it with an empty name.
            if (strName != null)
                obj.Name = strName;
            return obj;
        }

        private static Guid ParseGuid(string strGuid)
        {
            Guid g;
            // TryParse leaves g as Guid.Empty on failure, so null and malformed input both give
            // the empty guid.
            Guid.TryParse(strGuid, out g);
            return g;
        }

        private static bool Contains(string strText, string strKeyword)
        {
            // The search ignores case and culture: "Alarm" matches "fire alarm test".
            return strText != null && strText.IndexOf(strKeyword, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        #endregion
    }
}
