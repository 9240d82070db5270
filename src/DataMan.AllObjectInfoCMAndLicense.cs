/*
 * Builds the client's full object list from the management web service and handles license
 * requests. GET_ALLOBJECT_INFO_V2_CM first loads the management server, client config, GIS info,
 * user groups and users on the calling thread. It then starts nine tasks that query
 * m_WebSrvManager in parallel: federation sites, sites with their assignment tables and server
 * components, channels with their recorders, layouts, event actions, schedules, record schedules,
 * email and LDAP. After waiting for all of them, it appends each completed non-null result in task
 * order. The tasks share captured locals and write static defaults in DEF_VALUE as they go.
 * GetUnitsByRecorderGuidList serves the channel task, and the two license methods forward a
 * request to the web service and answer through OnResponse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using WebServiceStubDll;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Channels;
using CommonLib.IManager;
using CommonMessageForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonLib.Control;
using LogLib;

/**
 *  @file       DataMan.cs
 *  @date       2013/03/27
 *  @brief      We are responsible for DataMan Library.
 */
namespace DllDataMan
{
    public partial class DataMan : BaseMan
    {
        #region Get All Object V2

        /// <summary>
        /// Asks the web service for the components whose Guids are in componentGuidList and
        /// converts every returned stub to a Recorder, whatever its type. The result is an empty
        /// list, not null, when the stub call fails or yields a null list. The channel task calls
        /// this with the distinct parent Guids it collected.
        /// </summary>
        public List<BaseObj> GetUnitsByRecorderGuidList(Guid nSMKey, List<Guid> componentGuidList)
        {
            List<BaseObj> lstComponentInfo = new List<BaseObj>();
            List<ComponentStubModel> lstComponents = new List<ComponentStubModel>();
            // Timestamps in hh:mm:ss.fff (a 12-hour clock) bracket the stub call so its duration
            // can be read from the trace output; the same pattern recurs throughout the file.
            Trace.WriteLine("[성능 측정] " + String.Format("{0:hh:mm:ss.fff}", DateTime.Now) + " Component List 획득 시작");
            int stubResult = m_WebSrvManager.GET_COMPONENT_GUID_LIST(nSMKey, componentGuidList, lstComponents);
            Trace.WriteLine("[성능 측정] " + String.Format("{0:hh:mm:ss.fff}", DateTime.Now) + " Component List 획득 끝");
            if (stubResult == (int)RES_CODE.REQ_OK && lstComponents != null)
            {
                foreach (ComponentStubModel model in lstComponents)
                {
                    Recorder recorder = ObjConverter.ConvertRecorder(model);
                    lstComponentInfo.Add(recorder);
                }
            }
            return lstComponentInfo;
        }

        /// <summary>
        /// Returns a flat list: the root objects in a fixed order, then the task results in the
        /// order the tasks are added to listOfTasks. If an exception escapes on this thread, it is
        /// logged and whatever was collected so far is returned, so callers can receive a partial
        /// list instead of an exception.
        /// </summary>
        public List<BaseObj> GET_ALLOBJECT_INFO_V2_CM(Guid nSMKey, string strServerIp, int nServerPort)
        {
            Trace.WriteLine("[성능 측정] " + String.Format("{0:hh:mm:ss.fff}", DateTime.Now) + " GET_ALLOBJECT_INFO_V2_CM 시작");
            List<BaseObj> lstRootObj = new List<BaseObj>();
            try
            {
                Guid managementServerGuid = Guid.Empty;
                Site topSite = null;
                // Points m_WebSrvManager at strServerIp and nServerPort before the first query
                // below.
                m_WebSrvManager.SetWebServerInfo(nSMKey, strServerIp, nServerPort);
                ManagementServer mgmt = new ManagementServer(Guid.Empty, Guid.Empty);
                ClientConfig clientConfig = new ClientConfig(Guid.Empty, Guid.Empty);
                GISServerInfo gisServerInfo = new GISServerInfo();
                // The three objects passed by ref are added below in whatever state SelectMgmt
                // leaves them. The result stored in ret here is later overwritten by the site
                // task.
                int ret = m_WebSrvManager.SelectMgmt(DEFAULT_SM_KEY, ref mgmt, ref clientConfig, ref gisServerInfo);
                lstRootObj.Add(mgmt);
                managementServerGuid = mgmt.Uuid;
                // mgmt.Uuid becomes the parent of the client config, the GIS info and every event
                // action table, and the site whose ParentUuid equals it is taken as the top site.
                DEF_VALUE.DEFAULT_MGMT_UID = mgmt.Uuid;
                // ClientConfig and GIS info receive fixed Guids from DEF_VALUE rather than Guids
                // from the server, and both hang under the management server.
                clientConfig.Uuid = DEF_VALUE.DEFAULT_CLIENTCONFIG_GUID;
                clientConfig.ParentUuid = managementServerGuid;
                lstRootObj.Add(clientConfig);
                gisServerInfo.Uuid = DEF_VALUE.DEFAULT_GISSERVER_GUID;
                gisServerInfo.ParentUuid = managementServerGuid;
                lstRootObj.Add(gisServerInfo);

                List<BaseObj> userGroupList = null;
                List<BaseObj> userList = null;
                // All groups are added before any user, and users then follow group by group in
                // the order the groups came back. The foreach casts each element, so every entry
                // must be a UserGroup. userGroupList is also read by the site and layout tasks, so
                // it has to be filled before they start.
                userGroupList = m_WebSrvManager.SelectUserGroupList(DEFAULT_SM_KEY);
                lstRootObj.AddRange(userGroupList);
                foreach (UserGroup ug in userGroupList)
                {
                    userList = m_WebSrvManager.SelectUserList(DEFAULT_SM_KEY, ug.Uuid);
                    lstRootObj.AddRange(userList);
                }
                // The logged-in group and user are copied into the static defaults here, before
                // any task starts.
                DEF_VALUE.DEFAULT_USER_GROUP_UID = m_LogInUserGroup.Uuid;
                DEF_VALUE.DEFAULT_USER_UID = m_LogInUser.Uuid;

                // No task touches lstRootObj; each returns its own list, and merging happens on
                // this thread after WaitAll, so lstRootObj is only written from this thread.
                List<Task<List<BaseObj>>> listOfTasks = new List<Task<List<BaseObj>>>();

                Task<List<BaseObj>> federationTask = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        List<BaseObj> lstFederations = null;
                        lstFederations = m_WebSrvManager.GetFederationSiteList(nSMKey);

                        // local default guid setting
                        foreach (FederationSiteInfo fedInfo in lstFederations)
                        {
                            // The entry with an empty ParentUuid is taken as the local system. If
                            // several entries have an empty parent, the last one's Guid stays in
                            // DEF_VALUE.LOCAL_SYSTEM_GUID.
                            if (fedInfo.ParentUuid == Guid.Empty)
                                DEF_VALUE.LOCAL_SYSTEM_GUID = fedInfo.Uuid;

                            LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, 
                                string.Format("[ ** Federation Site ** Name : {0}, IP : {1}, Port : {2}, Guid : {3}, MgmtGuid : {4} ] ", fedInfo.Name, fedInfo.m_strServerIP, fedInfo.m_nPortNum, fedInfo.Uuid, fedInfo.m_MgmtUuid)
                                , SUB_LOG_TYPE.FILE);
                        }

                        return lstFederations;
                    }
                    catch (Exception exception)
                    {
                        // A null federation list or a failed cast also lands here, so this task
                        // never faults; it yields null instead.
                        LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, "[EXCEPTION] Get All Object V2 (Federation) Fail : " + exception.Message, SUB_LOG_TYPE.OUTPUT);
                        return null;
                    }
                }
                );

                // Sites, site tables and server components. This task alone writes topSite and
                // DEF_VALUE.DEFAULT_SITE_UID, and only this task reads topSite, so no other task
                // depends on when it is set. Unlike the federation task it has no catch of its
                // own, so any exception faults it and is reported through WaitAll.
                Task<List<BaseObj>> siteTask = Task.Factory.StartNew(() =>
                {
                    List<BaseObj> tempRootObj = new List<BaseObj>();

                    List<BaseObj> siteList = m_WebSrvManager.SelectSiteList(DEFAULT_SM_KEY);
                    for (int i = 0; i < siteList.Count; i++)
                    {
                        // The camera ordering is replaced wholesale only when the stub returns a
                        // list; a null answer leaves the site's existing m_lstOrdering as it was.
                        List<Site.Ordering> lstCameraOrderings = m_WebSrvManager.SelectOrdering(nSMKey, siteList[i].Uuid);
                        if (lstCameraOrderings != null)
                        {
                            (siteList[i] as Site).m_lstOrdering.Clear();
                            (siteList[i] as Site).m_lstOrdering.AddRange(lstCameraOrderings);
                        }

                        // If several sites have the management server as their parent, the last
                        // one in the list becomes topSite.
                        if (siteList[i].ParentUuid == managementServerGuid)
                        {
                            topSite = siteList[i] as Site;
                            DEF_VALUE.DEFAULT_SITE_UID = siteList[i].Uuid;
                        }
                    }
                    tempRootObj.AddRange(siteList);

                    List<BaseObj> siteTableList = new List<BaseObj>();
                    // topSite is set only in the loop above, when a site's ParentUuid equals the
                    // management server Guid; with no such site the table's root is Guid.Empty.
                    SiteTable tempSiteTable = new SiteTable(topSite?.Uuid ?? Guid.Empty, mgmt.Uuid);
                    // The global site table is built first: each site becomes a node, then every
                    // channel assigned to that site is added under the site's Uuid. A malformed
                    // Guid string in an assignment throws a FormatException and faults the whole
                    // task.
                    for (int i = 0; i < siteList.Count; i++)
                    {
                        tempSiteTable.AddNode(siteList[i] as BaseUnit);
                        List<AssignStubModel> lstSA = new List<AssignStubModel>();
                        Trace.WriteLine("[성능 측정] " + String.Format("{0:hh:mm:ss.fff}", DateTime.Now) + " 사이트 할당정보 획득 시작");
                        m_WebSrvManager.SelectSiteAssignInfo(siteList[i].Uuid, ref lstSA);
                        Trace.WriteLine("[성능 측정] " + String.Format("{0:hh:mm:ss.fff}", DateTime.Now) + " 사이트 할당정보 획득 끝");
                        if (lstSA != null)
                        {
                            foreach (AssignStubModel sa in lstSA)
                            {
                                Guid channelGuid = new Guid(sa.channelGuid);
                                CHANNEL_TYPE nChannelType = (CHANNEL_TYPE)sa.channelType;
                                Guid componentGuid = new Guid(sa.componentGuid);
                                tempSiteTable.AddNode(channelGuid, siteList[i].Uuid, 0, nChannelType);
                            }
                        }
                    }
                    siteTableList.Add(tempSiteTable);

                    // Each user group gets its own SiteTable rooted at the group's Uuid. It holds
                    // the group's assigned channels plus the ancestor nodes copied from
                    // tempSiteTable, so the group's tree stays connected from each channel up to
                    // the group.
                    foreach (UserGroup ug in userGroupList)
                    {
                        SiteTable tempUG_SiteTable = new SiteTable(ug.Uuid, mgmt.Uuid);
                        List<AssignStubModel> lstUGA = new List<AssignStubModel>();
                        Trace.WriteLine("[성능 측정] " + String.Format("{0:hh:mm:ss.fff}", DateTime.Now) + " 유저그룹 할당정보 획득 시작");
                        m_WebSrvManager.SelectUserGroupAssignInfo(ug.Uuid, ref lstUGA);
                        Trace.WriteLine("[성능 측정] " + String.Format("{0:hh:mm:ss.fff}", DateTime.Now) + " 유저그룹 할당정보 획득 끝");
                        if (lstUGA != null)
                        {
                            foreach (AssignStubModel nodeInfo in lstUGA)
                            {
                                Guid channelGuid = new Guid(nodeInfo.channelGuid);
                                CHANNEL_TYPE nChannelType = (CHANNEL_TYPE)nodeInfo.channelType;
                                Guid componentGuid = new Guid(nodeInfo.componentGuid);

                                // Floating 이슈 해결에 필요한 로직
                                SiteTable.ChannelNode tableNode = tempSiteTable.GetNode(channelGuid);

                                List<SiteTable.ChannelNode> lstParentNodes = new List<SiteTable.ChannelNode>();

                                // A channel assigned to the group but absent from the global site
                                // table is logged and left out of the group table.
                                if (tableNode == null) 
                                {    LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("Cannot find channel on SiteTable : {0}", channelGuid));
                                    continue;
                                }

                                // The channel keeps the same parent it has in the global table,
                                // and it is added only after its ancestors.
                                Guid parentUuid = tableNode.m_LParentUuid;

                                // Gathers the nodes of tempSiteTable reached from the channel's
                                // parent into lstParentNodes; these are copied into the group
                                // table next.
                                FindParentNodes(tempSiteTable, tableNode.m_LParentUuid, ref lstParentNodes);

                                if (lstParentNodes.Count > 0)
                                {
                                    // The list is walked from its end, and any node already in the
                                    // group table is skipped, so channels sharing ancestors add
                                    // each ancestor once. Example: if the list for channel C holds
                                    // site S and top site T, T is added with the group's Uuid as
                                    // parent and S with its own parent. For a second channel under
                                    // S, both lookups succeed and nothing more is added.
                                    for (int j = lstParentNodes.Count - 1; j >= 0; j--)  // 중복 체크를 하는게 좋은 방법은 아니지만 로직을 수정하지 않을 경우 가장 간단한 방법임.
                                    {
                                        if (tempUG_SiteTable.GetNode(lstParentNodes[j].m_Uuid) == null)
                                        {
                                            // Only the top site is re-parented to the group. When
                                            // topSite is null, comparing a Guid with a null Guid?
                                            // is false, so every ancestor keeps its own parent.
                                            if(lstParentNodes[j].m_Uuid == topSite?.Uuid)
                                                tempUG_SiteTable.AddNode(lstParentNodes[j].m_Uuid, ug.Uuid, 0, lstParentNodes[j].m_nChannelType); // 사이트의 경우 : ParentUuid를 UserGroup의 Uuid로 설정
                                            else
                                                tempUG_SiteTable.AddNode(lstParentNodes[j].m_Uuid, lstParentNodes[j].m_LParentUuid, 0, lstParentNodes[j].m_nChannelType);
                                        }
                                    }
                                }
                                // --Floating 이슈 해결해야되는 로직 --

                                tempUG_SiteTable.AddNode(channelGuid, parentUuid, 0, nChannelType);
                            }
                        }
                        siteTableList.Add(tempUG_SiteTable);
                    }
                    tempRootObj.AddRange(siteTableList);

                    // Server components are sorted by type into media gateways, HA servers,
                    // transaction servers and ECS servers; any other type is ignored. If
                    // GET_SERVER_LIST fails, nothing from it is added, but the sites and tables
                    // built above are still returned.
                    List<ComponentStubModel> lstComponents = new List<ComponentStubModel>();
                    // Only this task writes the ret declared outside the tasks; the component task
                    // keeps its own result code.
                    ret = m_WebSrvManager.GET_SERVER_LIST(nSMKey, lstComponents);
                    if (ret == (int)RES_CODE.REQ_OK)
                    {
                        foreach (ComponentStubModel model in lstComponents)
                        {
                            if (model.type == (int)BASE_TYPE.MGMT_MEDIAGATEWAY)
                            {
                                MediaGateway mediaGateway = ObjConverter.convert(model);
                                tempRootObj.Add(mediaGateway);
                            }
                            else if (model.type == (int)BASE_TYPE.MGMT_HA)
                            {
                                HAServer haServer = ObjConverter.convertHA(model);
                                haServer.ParentUuid = topSite?.Uuid ?? Guid.Empty;
                                tempRootObj.Add(haServer);
                            }
                            else if (model.type == (int)BASE_TYPE.CHANNEL_TYPE_TS)
                            {
                                TransactionServer transactionServer = ObjConverter.convertTS(model);
                                tempRootObj.Add(transactionServer);
                            }
                            else if (model.type == (int)BASE_TYPE.MGMT_ECS)
                            {
                                // ECS, HA servers and external components are hung under topSite
                                // (Guid.Empty when no top site is found).
                                ExternalComponentServer externalServer = new ExternalComponentServer(Guid.Empty, topSite?.Uuid ?? Guid.Empty);
                                externalServer.Uuid = new Guid(model.guid);
                                // externalComponentGuid is not a local of this method. With
                                // several ECS servers, it ends up holding the Uuid of the last one
                                // processed.
                                externalComponentGuid = externalServer.Uuid;
                                externalServer.ChannelType = (CHANNEL_TYPE)(uint)model.type;
                                externalServer.SystemUuid = new Guid(model.systemGuid);

                                tempRootObj.Add(externalServer);

                                Recorder recorder = null;
                                List<BaseObj> lstConverted = new List<BaseObj>();
                                List<ComponentStubModel> lstV2Components = new List<ComponentStubModel>();
                                // For each ECS server the V2 component list is fetched, and only
                                // device gateways are kept, converted to Recorders parented to
                                // that ECS. If retV2 is not REQ_OK, lstConverted stays empty and
                                // the channel loop below does nothing.
                                int retV2 = m_WebSrvManager.GET_COMPONENTV2_LIST(nSMKey, externalServer.Uuid.ToString(), lstV2Components);
                                if (retV2 == (int)RES_CODE.REQ_OK)
                                {
                                    foreach (ComponentStubModel componentModel in lstV2Components)
                                    {
                                        if ((uint)componentModel.type == (int)BASE_TYPE.CHANNEL_TYPE_DEVICE_GATEWAY)
                                        {
                                            recorder = ObjConverter.ConvertRecorder(componentModel);
                                            recorder.ParentUuid = externalServer.Uuid;
                                            lstConverted.Add(recorder);
                                        }
                                    }
                                    tempRootObj.AddRange(lstConverted);
                                }

                                // Each recorder's V2 channels are fetched. Video, sensor, relay
                                // and EPOS channels are parented to the recorder, and other types
                                // are dropped. Entities come only from video channels and are
                                // appended after all of that recorder's channels.
                                foreach (Recorder recorderItem in lstConverted)
                                {
                                    BaseChannel channel = null;
                                    List<BaseObj> lstChannelConverted = new List<BaseObj>();
                                    List<BaseObj> lstEntityConverted = new List<BaseObj>();
                                    List<ChannelStubModel> lstChannels = new List<ChannelStubModel>();
                                    ret = m_WebSrvManager.GET_CHANNELV2_LIST(nSMKey, recorderItem.Uuid.ToString(), lstChannels);
                                    if (ret == (int)RES_CODE.REQ_OK)
                                    {
                                        foreach (ChannelStubModel channelModel in lstChannels)
                                        {
                                            // 채널 추가
                                            if ((uint)channelModel.type == (uint)BASE_TYPE.UNIT_TYPE_VIDEO)
                                            {
                                                channel = ObjConverter.convertCamera(channelModel);
                                                channel.ParentUuid = recorderItem.Uuid;
                                                lstChannelConverted.Add(channel);

                                                // 엔티티 추가
                                                List<BaseEntity> entityList = ObjConverter.ConvertEntityList(channelModel.EntityList);
                                                lstEntityConverted.AddRange(entityList);
                                            }
                                            else if ((uint)channelModel.type == (uint)BASE_TYPE.UNIT_TYPE_SENSOR)
                                            {
                                                channel = ObjConverter.convertSensor(channelModel);
                                                channel.ParentUuid = recorderItem.Uuid;
                                                lstChannelConverted.Add(channel);
                                            }
                                            else if ((uint)channelModel.type == (uint)BASE_TYPE.UNIT_TYPE_RELAY)
                                            {
                                                channel = ObjConverter.convertRelay(channelModel);
                                                channel.ParentUuid = recorderItem.Uuid;
                                                lstChannelConverted.Add(channel);
                                            }
                                            else if ((uint)channelModel.type == (uint)BASE_TYPE.UNIT_TYPE_EPOS)
                                            {
                                                channel = ObjConverter.convertEpos(channelModel);
                                                channel.ParentUuid = recorderItem.Uuid;
                                                lstChannelConverted.Add(channel);
                                            }
                                        }
                                        tempRootObj.AddRange(lstChannelConverted);
                                        tempRootObj.AddRange(lstEntityConverted);
                                    }
                                }

                            }
                        }
                    }
                    return tempRootObj;
                });

                // Loads every channel in a single call rather than one call per recorder. Channels
                // of the four known types are kept, and any other type yields a null channel that
                // is skipped. Each entity list of a video channel is added to lstConverted just
                // ahead of its camera.
                Task<List<BaseObj>> componentTask = Task.Factory.StartNew(() =>
                {
                    List<BaseObj> lstRecorderChannel = new List<BaseObj>();
                    SortedSet<Guid> recorderList = new SortedSet<Guid>();

                    List<ChannelStubModel> lstChannels = new List<ChannelStubModel>();
                    Trace.WriteLine("[성능 측정] " + String.Format("{0:hh:mm:ss.fff}", DateTime.Now) + " 전 채널 획득 시작");
                    int nChannelRet = m_WebSrvManager.GET_ALL_CHANNELS(nSMKey, lstChannels);
                    Trace.WriteLine("[성능 측정] " + String.Format("{0:hh:mm:ss.fff}", DateTime.Now) + " 전 채널 획득 끝");
                    List<BaseObj> lstConverted = new List<BaseObj>();
                    if (nChannelRet == (int)RES_CODE.REQ_OK && lstChannels != null)
                    {
                        foreach (ChannelStubModel model in lstChannels)
                        {
                            BaseChannel channel = null;
                            if ((uint)model.type == (uint)BASE_TYPE.UNIT_TYPE_VIDEO)
                            {
                                channel = ObjConverter.convertCamera(model);
                                List<BaseEntity> entityList = ObjConverter.ConvertEntityList(model.EntityList);
                                lstConverted.AddRange(entityList);
                            }
                            else if ((uint)model.type == (uint)BASE_TYPE.UNIT_TYPE_SENSOR)
                            {
                                channel = ObjConverter.convertSensor(model);
                            }
                            else if ((uint)model.type == (uint)BASE_TYPE.UNIT_TYPE_RELAY)
                            {
                                channel = ObjConverter.convertRelay(model);
                            }
                            else if ((uint)model.type == (uint)BASE_TYPE.UNIT_TYPE_EPOS)
                            {
                                channel = ObjConverter.convertEpos(model);
                            }

                            if (channel != null)
                            {
                                // A channel without a componentGuid is still returned, but it
                                // keeps the ParentUuid the converter gave it and adds no recorder.
                                // The SortedSet holds each recorder Guid once, so each recorder is
                                // requested only once.
                                if (model.componentGuid != null)
                                {
                                    Guid recorderGuid = new Guid(model.componentGuid);
                                    channel.ParentUuid = recorderGuid;
                                    if (!recorderList.Contains(recorderGuid))
                                    {
                                        recorderList.Add(recorderGuid);
                                    }                                
                                }
                                lstConverted.Add(channel);
                            }
                        }
                    }

                    // 카메라 중 parentGuid가 recorder임. recorder 가져오기
                    List<BaseObj> lstRecorder = GetUnitsByRecorderGuidList(nSMKey, recorderList.ToList());
                    // Recorders come before their channels in this task's result. If
                    // GET_ALL_CHANNELS fails, recorderList is empty and the recorder query is
                    // still made, with an empty list.
                    lstRecorderChannel.AddRange(lstRecorder);
                    lstRecorderChannel.AddRange(lstConverted);

                    return lstRecorderChannel;
                });

                // Layouts and one LayoutTable per user group.
                Task<List<BaseObj>> layoutTask = Task.Factory.StartNew(() =>
                {
                    List<BaseObj> tempRootObj = new List<BaseObj>();
                    List<BaseObj> lstLayout = new List<BaseObj>();

                    // 레이아웃 로드 (Stub 1회 콜)
                    lstLayout = m_WebSrvManager.SelectDomainLayoutList(nSMKey);

                    // 유효하지 않은 레이아웃 처리
                    List<BaseObj> baseObjList = lstLayout.Except(lstLayout.FindAll(u => (u is CommonLib.Channels.Layout && ((CommonLib.Channels.Layout)u).m_nLayoutType != (uint)LayoutType.BASIC)).ToList()).ToList();

                    // baseObjList keeps every object that is not a Layout and every Layout whose
                    // m_nLayoutType is BASIC; other layouts are dropped before anything is added
                    // or assigned. Except also yields each remaining element only once.
                    tempRootObj.AddRange(baseObjList);

                    // 각 UserGroup 별 레이아웃 로드 (Stub 1회 콜)
                    foreach (UserGroup ug in userGroupList)
                    {
                        // Each group's table links its assigned layouts and their child layouts.
                        // Keys of assignTable are matched against Guid.ToString(), which gives
                        // lowercase hyphenated text with case-sensitive comparison. The value is
                        // parsed as the parent Guid of the node.
                        LayoutTable tempLayoutTable = new LayoutTable(ug.Uuid, mgmt.Uuid);

                        // 레이아웃GUID - 유저그룹GUID 할당 정보
                        Dictionary<string, string> assignTable = new Dictionary<string, string>();
                        m_WebSrvManager.SelectLayoutAssignTable(nSMKey, ug.Uuid, ref assignTable);

                        // 키값만 가져옴(레이아웃 GUID)
                        List<string> lstKey = assignTable.Keys.ToList();

                        foreach (string guidStr in lstKey)
                        {
                            // An assigned layout that was filtered out above is not added itself,
                            // but its children whose ParentUuid matches the key still are. A
                            // malformed value in assignTable throws when parsed and faults the
                            // layout task.
                            Layout assignedLayout = (Layout)baseObjList.Find(l => l.Uuid.ToString() == guidStr);
                            if (assignedLayout != null)
                                tempLayoutTable.AddNode(new Guid(guidStr), new Guid(assignTable[guidStr]), assignedLayout.m_nScreenMode);

                            List<BaseObj> lstLayoutModel = baseObjList.FindAll(l => l.ParentUuid.ToString() == guidStr);
                            foreach (Layout layout in lstLayoutModel)
                            {
                                tempLayoutTable.AddNode(layout.Uuid, layout.ParentUuid, layout.m_nScreenMode);
                            }
                        }
                        tempRootObj.Add(tempLayoutTable);
                    }

                    return tempRootObj;


                });

                // Every event action table is parented to the management server. A null list
                // passes through unchanged and is skipped at merge time.
                Task<List<BaseObj>> eventActionTask = Task.Factory.StartNew(() =>
                {

                    List<BaseObj> lstEventAction = m_WebSrvManager.SelectAllEventActionTable(nSMKey);
                    if (lstEventAction != null)
                    {
                        foreach (EventActionTable item in lstEventAction)
                        {
                            item.ParentUuid = managementServerGuid;
                        }
                    }

                    return lstEventAction;
                });

                // This task and the three that follow return the stub results unchanged; nSMKey is
                // passed for both arguments of SelectScheduleList.
                Task<List<BaseObj>> scheduleTask = Task.Factory.StartNew(() =>
                {
                    return m_WebSrvManager.SelectScheduleList(nSMKey, nSMKey);
                });

                Task<List<BaseObj>> recordScheduleTask = Task.Factory.StartNew(() =>
                {
                    return m_WebSrvManager.SelectRecordScheduleList(nSMKey);
                });                

                Task<List<BaseObj>> emailConfigTask = Task.Factory.StartNew(() =>
                {
                    return m_WebSrvManager.SelectEmailList();
                });

                Task<List<BaseObj>> ldapConfigTask = Task.Factory.StartNew(() =>
                {
                    return m_WebSrvManager.SelectLDAP(nSMKey);
                });

                // Results are merged in this order, no matter which task finishes first, so the
                // returned list has a stable layout.
                listOfTasks.Add(federationTask);
                listOfTasks.Add(siteTask);
                listOfTasks.Add(componentTask);
                listOfTasks.Add(layoutTask);
                listOfTasks.Add(eventActionTask);
                listOfTasks.Add(scheduleTask);
                listOfTasks.Add(recordScheduleTask);
                listOfTasks.Add(emailConfigTask);
                listOfTasks.Add(ldapConfigTask);

                Task<List<BaseObj>>[] allTasksArray = listOfTasks.ToArray();
                try
                {
                    // WaitAll throws an AggregateException if any task faulted; the catch below
                    // then logs it, and the results of the other tasks are still merged.
                    Task.WaitAll(allTasksArray);
                }
                catch (AggregateException e)
                {
                    LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, "\nThe following exceptions have been thrown by WaitAll()");
                    for (int j = 0; j < e.InnerExceptions.Count; j++)
                    {
                        LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("\n-------------------------------------------------\n{0}", e.InnerExceptions[j].ToString()));
                    }
                }
                foreach (Task<List<BaseObj>> task in allTasksArray)
                {
                    // A faulted task adds nothing. A task may also return null (the federation
                    // task on its own exception, or a stub call returning null), so null results
                    // are skipped.
                    if (task.Status == TaskStatus.RanToCompletion && task.Result != null)
                    {
                        lstRootObj.AddRange(task.Result);
                    }
                }
                Trace.WriteLine(string.Format("MESSAGE : Get All Object V2...!!!"));
            }
            catch (Exception exception)
            {
                // Catches exceptions on this thread, for example from SelectMgmt, the user
                // queries, or a null userGroupList; task faults were already handled by the inner
                // catch. lstRootObj keeps everything added before the failure.
                LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, "[EXCEPTION] Get All Object V2 Fail : " + exception.Message, SUB_LOG_TYPE.OUTPUT);
            }

            Trace.WriteLine("[성능 측정] " + String.Format("{0:hh:mm:ss.fff}", DateTime.Now) + " GET_ALLOBJECT_INFO_V2_CM 끝");
            return lstRootObj;
        }

        #endregion
        #region License
        /// <summary>
        /// 라이센스 업데이트 요청시 req메시지를 해석하여 db와 연동
        /// </summary>
        public int Req_UpdaeteLicense(RequestObj ReqObj)
        {
            // Sends the first element of m_lstData, cast to License, to UpdateLicense, stores the
            // stub's code as m_nResCode and returns the result of OnResponse. A null m_lstData
            // returns REQ_INVALIDATE_PARAM at once without calling OnResponse.
            int nRet = 0;
            if (ReqObj.m_lstData == null)
                return (int)RES_CODE.REQ_INVALIDATE_PARAM;

            nRet = m_WebSrvManager.UpdateLicense((CommonLib.Control.License)ReqObj.m_lstData[0]);
            ReqObj.m_nResCode = (RES_CODE)nRet;
            return OnResponse(ReqObj);
        }

        /// <summary>
        /// Fills ReqObj.m_lstData in place with every license from SelectLicense, clearing its
        /// previous contents first, then answers through OnResponse. nRet stays 0, so the
        /// replacement branch always runs.
        /// </summary>
        public int Req_GetLicense(RequestObj ReqObj)
        {
            int nRet = 0;

            List<CommonLib.Control.License> licenseList = m_WebSrvManager.SelectLicense();

            if (nRet == 0)
            {
                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.AddRange(licenseList.Cast<BaseObj>().ToList());
            }
            return OnResponse(ReqObj);
        }
        #endregion
    }
}
