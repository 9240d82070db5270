/*
 * Turns database change notices for the logged-in user group into events for channel mapping adds
 * and deletes, layout mapping adds and deletes, and announcement changes. Each public method reads
 * ids from the StwDBUpdateMsg, or a key, and looks up details through m_WebSrvManager or
 * m_DataCenter. It then fills EventObj instances, tags each with PROC_DBUPDATE_ADD_MAP and hands
 * them to OnEvent. The channel and layout paths also send a site or layout table update for
 * m_LogInUserGroup. The channel add path, and the delete path except on I3_SWORDFISH, end with a
 * federation change event. The announcement path returns what OnEvent returns; the others return
 * SUCCESS whether or not their lookups found anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using LogLib;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using WebServiceStubDll;

namespace DllDataMan
{
    /// <summary>
    /// <br>Description   : DataAccess Class</br>
    /// <br>Notes         : 데이터 관리 Manager</br>
    /// <br>Date          : 2012.11.15</br>
    /// </summary>
    public partial class DataMan : BaseMan
    {
        #region < 사용자 그룹 채널매핑 정보 변경 통지 >

        /// <summary>
        /// <br>Description   : 사용자 그룹 채널매핑 정보 추가 통지</br>
        /// <br>Date          : 2013.01.18</br>
        /// </summary>
        public int AddNotifyUserGroupChannelMapping(Guid nSMKey, StwDBUpdateMsg pDBUpdateInfo)
        {
            // Merges the parent ids into one list without repeats. List.Find returns Guid.Empty
            // when nothing matches, so an empty result means the id is new. For example, internal
            // {P1,P2} and external {P2,P3} give {P1,P2,P3}.
            List<Guid> lstParentUIDList = new List<Guid>();
            for (int i = 0; i < pDBUpdateInfo.m_lstParentUIDList.Count; i++)
            {
                Guid parentUID = new Guid(pDBUpdateInfo.m_lstParentUIDList[i]);
                Guid findParentUID = lstParentUIDList.Find(delegate(Guid guid)
                {
                    return guid == parentUID;
                });
                if (findParentUID == Guid.Empty)
                {
                    lstParentUIDList.Add(parentUID);
                }
            }
            // External parents are checked against the same list, so a parent already taken from
            // the internal list is not added twice.
            for (int i = 0; i < pDBUpdateInfo.m_lstExternalParentUIDList.Count; i++)
            {
                Guid parentUID = new Guid(pDBUpdateInfo.m_lstExternalParentUIDList[i]);
                Guid findParentUID = lstParentUIDList.Find(delegate(Guid guid)
                {
                    return guid == parentUID;
                });
                if (findParentUID == Guid.Empty)
                {
                    lstParentUIDList.Add(parentUID);
                }
            }

            // Two add events are filled side by side. Alarm-output units go into this ADD_UNIT
            // event and all other new units into the ADD_CHANNEL event below. Which of them is
            // sent is decided at the end of the method.
            EventObj Event2 = new EventObj(EVENT_TYPE.MONITOR_COMLIB, SUB_EVENT_TYPE.ADD_UNIT);
            Event2.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;

            EventObj Event = new EventObj(EVENT_TYPE.MONITOR_COMLIB, SUB_EVENT_TYPE.ADD_CHANNEL);
            Event.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;

            // 장비/카메라의 모니터와 스테이션 정보를 가져온다.
            List<AssignStubModel> lstAssignStubModel = new List<AssignStubModel>();
            // The list is passed by ref, so the call can replace it; that is why it is checked for
            // null before use.
            m_WebSrvManager.SelectUserGroupAssignInfo(m_LogInUserGroup.Uuid, ref lstAssignStubModel);
            Dictionary<Guid, Guid> mapUnit2MonitorInfo = new Dictionary<Guid, Guid>();
            if (lstAssignStubModel != null)
            {
                foreach (AssignStubModel info in lstAssignStubModel)
                {
                    Guid unitGuid = new Guid(info.channelGuid);
                    Guid monitorGuid = new Guid(info.componentGuid);
                    // Maps each unit (channel guid) to its monitor (component guid). When a unit
                    // appears in several records the first one wins, and the rest are skipped
                    // rather than making Dictionary.Add throw.
                    if (!mapUnit2MonitorInfo.ContainsKey(unitGuid))
                    {
                        mapUnit2MonitorInfo.Add(unitGuid, monitorGuid);
                    }
                }
            }

            // Units are loaded only when at least one parent id arrived; with none, both add
            // events stay empty.
            if (lstParentUIDList.Count > 0)
            {
                // Loads the units under the collected parents, passing the unit-to-monitor map
                // along with them.
                List<BaseObj> lstUnit = GetUnitsByRecorderGuidList(nSMKey, mapUnit2MonitorInfo, lstParentUIDList);
                if (lstUnit != null)
                {
                    foreach (BaseObj unit in lstUnit)
                    {
                        // Only units the data center does not hold yet are queued, so a unit
                        // already known produces no add event.
                        BaseObj pObject = m_DataCenter.GetChannel(unit.Uuid);
                        if (pObject == null)
                        {
                            // A unit counts as an alarm output only if it is a BaseUnit with
                            // ChannelType ANALOG_ALARM_OUT; every other loaded object, BaseUnit or
                            // not, goes to the ADD_CHANNEL event.
                            if (unit is BaseUnit && ((BaseUnit)unit).ChannelType == CHANNEL_TYPE.ANALOG_ALARM_OUT)
                            {
                                Event2.m_lstData.Add(unit);
                            }
                            else
                            {
                                Event.m_lstData.Add(unit);
                            }
                        }
                    }
                }
                else
                {
                    // A failed load is only logged. The method still builds the site table entry,
                    // sends an add event with no units and returns SUCCESS.
                    LogManager.OutputDebugString((int)SYSTEM_ERROR_ID.FATAL_ERROR, this, "MESSAGE : Device + Camera + Alarm Info Loading fail!!!");
                }
            }
            
            // Assign Node에도 업데이트
            EventObj siteTableUpdateMonitorEvent = new EventObj(EVENT_TYPE.MONITOR_LIVE_SERVICE, SUB_EVENT_TYPE.UPDATE_SITETABLE_INFO);
            // The site table entry belongs to the logged-in user group and is marked ADD. Only
            // channels whose type can be found get into its node list.
            siteTableUpdateMonitorEvent.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
            SiteTableInfo siteTableInfo = new SiteTableInfo();
            siteTableInfo.Uuid          = m_LogInUserGroup.Uuid;
            siteTableInfo.Operation     = SiteTableInfo.OPERATION.ADD;
            foreach(String channelUid in pDBUpdateInfo.m_lstChannelUIDList)
            {
                SiteTableInfo.ChannelAssignInfo channelAssignInfo = new SiteTableInfo.ChannelAssignInfo();
                Guid channelNodeUid                               = new Guid(channelUid);

                channelAssignInfo.ChannelNodeGuid = channelNodeUid;

                // Channel type comes from the data center when the channel is known. Otherwise it
                // comes from the units just loaded into the ADD_CHANNEL event, or for alarm outputs
                // the ADD_UNIT event. This needs those events to hold the unit, so this block must
                // stay after the unit loading above. A channel whose unit was not loaded has no
                // known type and is left out.
                BaseUnit unit = m_DataCenter.GetChannel(channelNodeUid);

                if (unit != null)
                {
                    channelAssignInfo.ChannelType = unit.ChannelType;
                }
                else
                {
                    BaseUnit loaded = (BaseUnit)(Event.m_lstData.Find(item => item.Uuid == channelNodeUid) ?? Event2.m_lstData.Find(item => item.Uuid == channelNodeUid));
                    if (loaded == null)
                        continue;
                    channelAssignInfo.ChannelType = loaded.ChannelType;
                }
                
                siteTableInfo.ChannelNodeList.Add(channelAssignInfo);
            }

            // External channel ids get the same lookup as internal ones. They also depend on the
            // unit loading above, and are left out when no type is found.
            foreach (String channelUid in pDBUpdateInfo.m_lstExternalChannelUIDList)
            {
                SiteTableInfo.ChannelAssignInfo channelAssignInfo = new SiteTableInfo.ChannelAssignInfo();
                Guid channelNodeUid                               = new Guid(channelUid);

                channelAssignInfo.ChannelNodeGuid = channelNodeUid;

                BaseUnit unit = m_DataCenter.GetChannel(channelNodeUid);

                if (unit != null)
                {
                    channelAssignInfo.ChannelType = unit.ChannelType;
                }
                else
                {
                    BaseUnit loaded = (BaseUnit)(Event.m_lstData.Find(item => item.Uuid == channelNodeUid) ?? Event2.m_lstData.Find(item => item.Uuid == channelNodeUid));
                    if (loaded == null)
                        continue;
                    channelAssignInfo.ChannelType = loaded.ChannelType;
                }

                siteTableInfo.ChannelNodeList.Add(channelAssignInfo);
            }

            // One site table entry carries the internal and external channels together.
            siteTableUpdateMonitorEvent.m_lstData.Add(siteTableInfo);

            // The site table update goes out before the unit add events.
            OnEvent(siteTableUpdateMonitorEvent);

            // 이벤트 전송
            if (Event2.m_lstData.Count > 0)
            {
                // When any alarm output was queued, the regular units are appended to the ADD_UNIT
                // event and only that event is sent, carrying both kinds. For example, one alarm
                // output and two cameras give a single ADD_UNIT event with three units.
                Event2.m_lstData.AddRange(Event.m_lstData);
                OnEvent(Event2);
            }
            else
            {
                // With no alarm outputs, the ADD_CHANNEL event is sent alone, even when it holds
                // no units.
                OnEvent(Event);
            }

            // Federation Hub에 변경사항 알림, 1 - S의 Assign Node에 추가됨
            EventObj federationChangeEvent = new EventObj((EVENT_TYPE)DB_NOTI_FEDERATION_CHANGE);
            // The federation change notice is sent on every call, after the other events.
            federationChangeEvent.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
            OnEvent(federationChangeEvent);

            return (int)SITE_CONNECT_ERROR.SUCCESS;
        }

        /// <summary>
        /// <br>Description   : 사용자 그룹 채널매핑 정보 삭제 통지</br>
        /// <br>Date          : 2013.01.18</br>
        /// </summary>
        public int DeleteNotifyUserGroupChannelMapping(Guid nSMKey, StwDBUpdateMsg pDBUpdateInfo)
        {
            // Same merged, repeat-free parent list as on the add path.
            List<Guid> lstParentUIDList = new List<Guid>();
            for (int i = 0; i < pDBUpdateInfo.m_lstParentUIDList.Count; i++)
            {
                Guid parentUID = new Guid(pDBUpdateInfo.m_lstParentUIDList[i]);
                Guid findParentUID = lstParentUIDList.Find(delegate(Guid guid)
                {
                    return guid == parentUID;
                });
                if (findParentUID == Guid.Empty)
                {
                    lstParentUIDList.Add(parentUID);
                }
            }
            for (int i = 0; i < pDBUpdateInfo.m_lstExternalParentUIDList.Count; i++)
            {
                Guid parentUID = new Guid(pDBUpdateInfo.m_lstExternalParentUIDList[i]);
                Guid findParentUID = lstParentUIDList.Find(delegate(Guid guid)
                {
                    return guid == parentUID;
                });
                if (findParentUID == Guid.Empty)
                {
                    lstParentUIDList.Add(parentUID);
                }
            }


            // The delete entry lists channel ids only. No channel type is looked up, unlike the
            // add path.
            EventObj siteTableUpdateMonitorEvent = new EventObj(EVENT_TYPE.MONITOR_LIVE_SERVICE, SUB_EVENT_TYPE.UPDATE_SITETABLE_INFO);
            SiteTableInfo siteTableInfo = new SiteTableInfo();
            siteTableInfo.Uuid = m_LogInUserGroup.Uuid;
            siteTableInfo.Operation = SiteTableInfo.OPERATION.DEL;
            // Internal and external channel ids enter the site table entry, as on the add path.
            foreach (String channelUid in pDBUpdateInfo.m_lstChannelUIDList)
            {
                SiteTableInfo.ChannelAssignInfo channelAssignInfo = new SiteTableInfo.ChannelAssignInfo();
                Guid channelNodeUid = new Guid(channelUid);
                channelAssignInfo.ChannelNodeGuid = channelNodeUid;
                siteTableInfo.ChannelNodeList.Add(channelAssignInfo);
            }
            foreach (String channelUid in pDBUpdateInfo.m_lstExternalChannelUIDList)
            {
                SiteTableInfo.ChannelAssignInfo channelAssignInfo = new SiteTableInfo.ChannelAssignInfo();
                channelAssignInfo.ChannelNodeGuid = new Guid(channelUid);
                siteTableInfo.ChannelNodeList.Add(channelAssignInfo);
            }
            // For camera or external device mappings, CANCEL_SITECAM is sent before the site table
            // update. Both events carry the same siteTableInfo object.
            if (pDBUpdateInfo.m_nType == (int)CHANNEL_TYPE.CAMERA || pDBUpdateInfo.m_nType == SITE_EXTERNAL_DEVICE_MAPPING)
            {
                // cam 북마크등을 지운다
                EventObj cameraCloseEvent = new EventObj(EVENT_TYPE.MONITOR_LIVE_SERVICE, SUB_EVENT_TYPE.CANCEL_SITECAM);
                cameraCloseEvent.m_lstData.Add(siteTableInfo);
                cameraCloseEvent.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
                OnEvent(cameraCloseEvent);
            }
            siteTableUpdateMonitorEvent.m_lstData.Add(siteTableInfo);
            siteTableUpdateMonitorEvent.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
            OnEvent(siteTableUpdateMonitorEvent);

            // On I3_SWORDFISH the method stops after the site table update. No node removal or
            // federation notice is sent.
            if (CommUtil.GetModelType() == MODEL_TYPE.I3_SWORDFISH)
            {
                // 스워드피쉬의 경우 지금은 여기 끝
                return (int)SITE_CONNECT_ERROR.SUCCESS;
            }

            // Collects one placeholder BaseChannel per removed channel id, internal then external.
            // Each holds only the id, with an empty parent and type GROUP.
            EventObj RemovedNode = new EventObj(EVENT_TYPE.COMMON_COMLIB, SUB_EVENT_TYPE.ADD_CHANNEL);
            RemovedNode.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
            foreach (String channelUid in pDBUpdateInfo.m_lstChannelUIDList)
            {
                Guid unitGuid = new Guid(channelUid);
                RemovedNode.m_lstData.Add(new BaseChannel(unitGuid, Guid.Empty, CHANNEL_TYPE.GROUP));
            }
            foreach (String channelUid in pDBUpdateInfo.m_lstExternalChannelUIDList)
            {
                Guid unitGuid = new Guid(channelUid);
                RemovedNode.m_lstData.Add(new BaseChannel(unitGuid, Guid.Empty, CHANNEL_TYPE.GROUP));
            }

            List<Guid> lstParentRecorderList = new List<Guid>();
            // Finds parents left with no children. It takes each parent's sub channels from the
            // data center and strikes out every channel id being removed. For example, parent P
            // with children A and B: removing A and B empties it, so P is queued; removing only A
            // leaves B, so P stays.
            foreach (Guid parentUidGuid in lstParentUIDList)
            {
                List<BaseUnit> units = new List<BaseUnit>();
                SortedSet<String> parentChannelUids = new SortedSet<string>();
                m_DataCenter.GetSubChannels(parentUidGuid, ref units);
                foreach (BaseUnit unit in units)
                    parentChannelUids.Add(unit.Uuid.ToString());

                foreach (String uidString in pDBUpdateInfo.m_lstChannelUIDList)
                    parentChannelUids.Remove(uidString);

                foreach (String uidString in pDBUpdateInfo.m_lstExternalChannelUIDList)
                    parentChannelUids.Remove(uidString);

                // A parent for which the data center returns no sub channels at all also ends up
                // here and is queued.
                if (parentChannelUids.Count == 0)
                {
                    // 지우려는 부모가 내부에 아무 child도 가지고 있지 않음
                    lstParentRecorderList.Add(parentUidGuid);
                }
            }
            if (lstParentRecorderList != null && lstParentRecorderList.Count > 0)
            {
                // 상위 노드가 없어지는 경우는 일단 맵별로 보내주고
                EventObj DBModifyEvent = new EventObj(EVENT_TYPE.COMMON_COMLIB, SUB_EVENT_TYPE.ADD_UNIT);
                DBModifyEvent.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
                for (int i = 0; i < lstParentRecorderList.Count; ++i)
                {
                    // Placeholder recorder holding only the parent id, with an empty parent and
                    // type GROUP.
                    Recorder recorder = new Recorder(lstParentRecorderList[i], Guid.Empty, RECORDER_TYPE.GROUP);
                    DBModifyEvent.m_lstData.Add(recorder);

                    List<BaseUnit> units = new List<BaseUnit>();
                    m_DataCenter.GetSubChannels(lstParentRecorderList[i], ref units);
                    if (units != null && units.Count > 0)
                    {
                        // Children of a parent being removed are dropped from the channel removal
                        // list. They are then only reported through their parent's ADD_UNIT entry,
                        // not twice.
                        RemovedNode.m_lstData.RemoveAll(item =>
                        {
                            return units.Exists(unit => unit.Uuid == item.Uuid);
                        });
                    }
                }

                // The event carries every emptied parent, but its m_Uuid names only the first.
                DBModifyEvent.m_Uuid = lstParentRecorderList[0];
                OnEvent(DBModifyEvent);
            }

            // Channel removals are sent only if some remain after parent coverage. The event's
            // m_Uuid is set to the first remaining channel.
            if (RemovedNode.m_lstData.Count > 0)
            {
                RemovedNode.m_Uuid = RemovedNode.m_lstData[0].Uuid;
                OnEvent(RemovedNode);
            }

            // Federation Hub에 변경사항 알림, 2 - S의 Assign Node에서 삭제됨
            EventObj federationChangeEvent = new EventObj((EVENT_TYPE)DB_NOTI_FEDERATION_CHANGE);
            // Federation notice sent last, after the parent and channel removals.
            federationChangeEvent.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
            OnEvent(federationChangeEvent);

            return (int)SITE_CONNECT_ERROR.SUCCESS;
        }

        #endregion

        #region < 사용자 그룹 레이아웃 매핑 정보 변경 통지 >

        /// <summary>
        /// <br>Description   : 사용자 그룹 레이아웃매핑 정보 추가 통지</br>
        /// <br>Date          : 2013.04.18</br>
        /// </summary>
        public int NotifyUserGroupLayoutMappingUpdate(Guid nSMKey, StwDBUpdateMsg pDBUpdateInfo)
        {
            // Layout ids arrive in m_lstChannelUIDList and are parsed in order.
            List<Guid> lstLayoutList = new List<Guid>();
            for (int i = 0; i < pDBUpdateInfo.m_lstChannelUIDList.Count; i++)
            {
                lstLayoutList.Add(new Guid(pDBUpdateInfo.m_lstChannelUIDList[i]));
            }

            if (pDBUpdateInfo.m_nOperation == (int)EVENT_OPERATION.ADD)
            {
                // add
                List<Guid> lstLayout = null;
                lstLayout = lstLayoutList;
                if (lstLayout != null)
                {
                    for (int i = 0 ; i < lstLayout.Count ; ++i)
                    {
                        List<BaseObj> layoutList = null;
                        Layout pLayout = null;
                        // Looks up the layout with Guid.Empty as the second argument, and only the
                        // first result is used, cast to Layout.
                        layoutList = m_WebSrvManager.SelectLayout(nSMKey, Guid.Empty, lstLayout[i]);
                        if (layoutList != null && layoutList.Count > 0)
                        {
                            // Unless the model is USE_SHARE_LAYOUT_GROUP, a layout whose type is
                            // not LAYOUT is skipped entirely: no map load, no log and no event.
                            pLayout = (Layout)layoutList[0];

                            // 2014.01.15 USE_SHARE_LAYOUT_GROUP이 아닐때 MAP이면 처리 하지 않음.
                            if (CommUtil.GetModelType() != MODEL_TYPE.USE_SHARE_LAYOUT_GROUP && pLayout.m_nLayoutType != (uint)LAYOUT_TYPE.LAYOUT)
                                continue;

                            // For multi-combo, map and full-zoom event map screens, map info is
                            // loaded into pLayout before the update event sends it.
                            if (pLayout.m_nScreenMode == SCREEN_MODE.SCREEN_MULTI_COMBO
                                || pLayout.m_nScreenMode == SCREEN_MODE.SCREEN_MAP
                                || pLayout.m_nScreenMode == SCREEN_MODE.SCREEN_FULL_ZOOM_EVENT_MAP)  // 2014.08.19 Not Change FullZoomMap Group ADD
                            {
                                m_WebSrvManager.SelectMapInfo(nSMKey, pLayout, true);
                            }
                        }

                        // pLayout stays null only when SelectLayout returned nothing for this id;
                        // that layout is logged and no event is sent.
                        if (pLayout == null)
                        {
                            LogManager.OutputDebugString((int)SYSTEM_ERROR_ID.FATAL_ERROR, this, "MESSAGE : Layout Info Loading fail...!!!");
                        }
                        else
                        {
                            // The add event names the layout, uses nSMKey as parent and carries
                            // the loaded layout under MONITOR_COMLIB.
                            EventObj receiveEvent = new EventObj();
                            receiveEvent.m_Uuid = lstLayout[i];
                            receiveEvent.m_ParentUuid = nSMKey;
                            receiveEvent.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
                            receiveEvent.m_nCommand = EVENT_TYPE.MONITOR_COMLIB;
                            receiveEvent.m_nSubCommand = SUB_EVENT_TYPE.UPDATE_LAYOUT;
                            receiveEvent.m_lstData.Add(pLayout);
                            OnEvent(receiveEvent);
                        }
                    }
                }
            }
            else if (pDBUpdateInfo.m_nOperation == (int)EVENT_OPERATION.DEL)
            {
                // delete
                List<Guid> lstLayout = null;

                lstLayout = lstLayoutList;
                if (lstLayout != null)
                {
                    for (int i = 0; i < lstLayout.Count; ++i)
                    {
                        // The delete event carries only the layout id, under COMMON_COMLIB, with
                        // no data attached.
                        EventObj removeEvent = new EventObj();
                        removeEvent.m_Uuid = lstLayout[i];
                        removeEvent.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
                        removeEvent.m_nCommand = EVENT_TYPE.COMMON_COMLIB;
                        removeEvent.m_nSubCommand = SUB_EVENT_TYPE.UPDATE_LAYOUT;
                        OnEvent(removeEvent);
                    }
                }
            }

            // The layout table update is sent on every call, after the per-layout events, whatever
            // the operation.
            EventObj siteTableUpdateMonitorEvent = new EventObj(EVENT_TYPE.MONITOR_LIVE_SERVICE, SUB_EVENT_TYPE.UPDATE_LAYOUTTABLE_INFO);
            LayoutTableInfo layoutTableInfo = new LayoutTableInfo();
            layoutTableInfo.Uuid = m_LogInUserGroup.Uuid;
            // Any operation other than ADD is recorded as DEL, including values that matched
            // neither branch above.
            layoutTableInfo.Operation = pDBUpdateInfo.m_nOperation == (int)EVENT_OPERATION.ADD ? LayoutTableInfo.OPERATION.ADD : LayoutTableInfo.OPERATION.DEL;
            for (int i = 0; i < pDBUpdateInfo.m_lstChannelUIDList.Count; ++i)
            {
                LayoutTableInfo.LayoutAssignInfo layoutAssignInfo = new LayoutTableInfo.LayoutAssignInfo();
                Guid NodeGuid       =   new Guid(pDBUpdateInfo.m_lstChannelUIDList[i]);
                // Layout and parent ids are paired by index. The parent list must have an entry
                // for every layout id, or indexing it throws.
                Guid ParentNodeGuid =   new Guid(pDBUpdateInfo.m_lstParentUIDList[i]);
                layoutAssignInfo.NodeGuid       =   NodeGuid;
                layoutAssignInfo.ParentNodeGuid =   ParentNodeGuid;
                layoutTableInfo.LayoutAssignList.Add(layoutAssignInfo);
            }

            siteTableUpdateMonitorEvent.m_lstData.Add(layoutTableInfo);
            siteTableUpdateMonitorEvent.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
            OnEvent(siteTableUpdateMonitorEvent);

            return (int)SITE_CONNECT_ERROR.SUCCESS;
        }
        #endregion

        #region < Announcement 정보 변경 통지 >


        /// <summary>
        /// <br>Description   : 우리전용 BBS 정보 추가/삭제 통지</br>
        /// <br>Date          : 2013.04.19</br>
        /// </summary>
        public int NotifyAnnouncement(Guid nSMKey, string strAnnouncementID, string strAnnouncementDate)
        {
            // The announcement event is filled from a key query on strAnnouncementID.
            EventObj EventAnnouncementList = new EventObj(EVENT_TYPE.UPDATE_ANNOUNCE_DB);
            EventAnnouncementList.m_nParam = (uint)PARALLEL_PROC.PROC_DBUPDATE_ADD_MAP;
            AnnouncementQuery announcementQuery = new AnnouncementQuery();
            announcementQuery.m_nQueryType = ANNOUNCEMENT_QUERY_TYPE.ANNOUNCEMENT_QUERY_BY_KEY;
            announcementQuery.m_strQueryKeyword = strAnnouncementID;
            // Search
            List<AnnouncementInfo> lstAnnouncementInfo = new List<AnnouncementInfo>();

            // Results are fetched again through the web service by query type and keyword, not
            // taken from the notice.
            lstAnnouncementInfo = m_WebSrvManager.SelectAnnouncementList(nSMKey, (uint)announcementQuery.m_nQueryType, announcementQuery.m_strQueryKeyword);
            // A null result leaves the event empty, but it is still sent.
            if (lstAnnouncementInfo != null)
            {
                for (int j = 0; j < lstAnnouncementInfo.Count; ++j)
                {
                    EventAnnouncementList.m_lstData.Add(lstAnnouncementInfo[j]);
                }
            }

            // Unlike the other methods, this returns OnEvent's result instead of a fixed SUCCESS.
            return OnEvent(EventAnnouncementList);
        }
        #endregion  // < Announcement 정보 변경 통지 >
    }
}
