/*
 * Builds one flat list of every object a logged-in client needs: the management server with its
 * client, GIS and SSL settings, copies of the login user and group, and then federation sites,
 * sites and servers, layouts, schedules and favourites. The last five are fetched by concurrent
 * tasks that all call the same m_WebSrvManager. The site task also builds two SiteTable trees, one
 * for all sites and one limited to what the user group is assigned. It then loads the recorders
 * and channels behind those assignments through GetUnitsByRecorderGuidList. A failed task or step
 * is logged and leaves out only its own part, so callers may get a partial list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

using CommonLib;
using CommonLib.Channels;

using WebServiceStubDll;


namespace DllDataMan
{
    public partial class DataMan : CommonLib.IManager.BaseMan
    {
        /// <summary>
        /// Returns the merged list in a fixed order. First come the management server, client
        /// config, GIS info, user group and user. Then come the task results in start order. On any
        /// exception that escapes, the objects gathered so far are still returned.
        /// </summary>
        public List<BaseObj> GET_ALLOBJECT_INFO_V2(Guid nSMKey, string strServerIp, int nServerPort)
        {
#region DEBUG-STOP-WATCH
            // Trace timestamps use a 12-hour clock ("hh"), so they carry no AM/PM marker.
            System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} GET_ALLOBJECT_INFO_V2 시작");
#endregion

            List<BaseObj> localContainer = new List<BaseObj>();

            try
            {
                Guid managementServerGuid = Guid.Empty;
                Site topSite = null;

                // Points the web service manager at the given server before any Select call,
                // because every later request in this method and its tasks goes through it.
                m_WebSrvManager.SetWebServerInfo(nSMKey, strServerIp, nServerPort);

                ManagementServer newMgmt = new ManagementServer(Guid.Empty, Guid.Empty);
                ClientConfig newClientConfig = new ClientConfig(Guid.Empty, Guid.Empty);
                GISServerInfo newGisInfo = new GISServerInfo();

                // Fills the three ref objects in place; the returned code is not checked, so on
                // failure the Guid.Empty-keyed defaults built above are what get added.
                int ret = m_WebSrvManager.SelectMgmt(DEFAULT_SM_KEY, ref newMgmt, ref newClientConfig, ref newGisInfo);

                // 2023 - 07 - 15 SSL 적용 여부에 따른 인증서 정보 설정
                if (CommonLib.CommUtil.GetModelType() == MODEL_TYPE.VMD)
                {
                    // Only the VMD model probes for SSL, using the port stored in the registry;
                    // other models keep whatever SSL setting SelectMgmt returned.
                    int ssl_result = 0;
                    int port = 0;
                    CommonLib.CommUtil.GetRegValue("SVM(VMD)\\SMPort", ref port);
                    // The call's return value overwrites ssl_result, so only that value decides
                    // whether SSL and the VMD certificate file are set on the management server.
                    ssl_result = m_WebSrvManager.IsAliveServer_withSSL(DataMan.DEFAULT_SM_KEY, m_LogInFunc.GetServerIp(), port, ref ssl_result);

                    if (ssl_result == (int)RESPONSE_CODE.RESULT_NORMAL)
                    {
                        newMgmt.NetInfo.m_bUseSSL = true;
                        newMgmt.m_strCertFileName = CommonLib.DEF_VALUE.CERTIFICATION_VMD_FILENAME;
                    }
                }

                // The management server Uuid is published here as the process-wide default and
                // becomes the parent of the client config and GIS entries added right after.
                localContainer.Add(newMgmt);
                managementServerGuid = newMgmt.Uuid;
                CommonLib.DEF_VALUE.DEFAULT_MGMT_UID = newMgmt.Uuid;
                newClientConfig.ParentUuid = managementServerGuid;
                // The client config and GIS entries get fixed, well-known Uuids from DEF_VALUE
                // instead of the ones the server returned.
                newClientConfig.Uuid = CommonLib.DEF_VALUE.DEFAULT_CLIENTCONFIG_GUID;
                localContainer.Add(newClientConfig);
                newGisInfo.ParentUuid = managementServerGuid;
                newGisInfo.Uuid = CommonLib.DEF_VALUE.DEFAULT_GISSERVER_GUID;
                localContainer.Add(newGisInfo);
                // Copies of the login group and user are added, so later changes to the objects in
                // the list do not touch m_LogInUserGroup or m_LogInUser.
                localContainer.Add(m_LogInUserGroup.Copy());
                localContainer.Add(m_LogInUser.Copy());

                // The lambdas below capture topSite, managementServerGuid, newMgmt and ret, so
                // they read whatever values those hold when each task runs.
                List<System.Threading.Tasks.Task<List<BaseObj>>> tasks = new List<System.Threading.Tasks.Task<List<BaseObj>>>();
                // Fetches federation sites and logs each one. Any exception, including a null list
                // or an entry that is not a FederationSiteInfo, is caught and returns null, so no
                // federation entries are added at all.
                Func<List<BaseObj>> addFederationList = () =>
                {
                    try
                    {
                        List<BaseObj> fedList = null;
                        fedList = m_WebSrvManager.GetFederationSiteList(nSMKey);

                        foreach (BaseObj fed in fedList)
                        {
                            //연동시스템 Uid와 동일한 로컬 시스템 객체의 Guid를 획득
                            if (fed.ParentUuid == Guid.Empty)
                            {
                                // If several federation entries have an empty parent, the last one
                                // in the list sets LOCAL_SYSTEM_GUID.
                                CommonLib.DEF_VALUE.LOCAL_SYSTEM_GUID = fed.Uuid;
                            }

                            // The cast throws InvalidCastException for any other BaseObj type, and
                            // the catch below then drops the whole federation result.
                            FederationSiteInfo fObj = (FederationSiteInfo)fed;

                            LogLib.LogManager.OutputDebugString((int)LogType.LOG_TYPE_COMMON, this, string.Format("[ ** Federation Site ** Name : {0}, IP : {1}, Port : {2}, Guid : {3}, MgmtGuid : {4} ] ", fObj.Name, fObj.m_strServerIP, fObj.m_nPortNum, fObj.Uuid, fObj.m_MgmtUuid), LogLib.SUB_LOG_TYPE.INFO);
                        }

                        return fedList;
                    }
                    catch (Exception e)
                    {
                        LogLib.LogManager.OutputDebugString((int)LogType.LOG_TYPE_COMMON, this, "[EXCEPTION] Get All Object V2 (Federation) Fail : " + e.Message, LogLib.SUB_LOG_TYPE.ERROR);
                        return null;
                    }
                };

                // Builds the site part. It loads the sites with their orderings, builds the
                // all-sites tree, then the user-group tree from the group's channel assignments,
                // then the server components, and finally the group's recorders and channels.
                // Exceptions are not caught here, so any failure faults this task and all of its
                // results are skipped at the merge step.
                Func<List<BaseObj>> addSiteList = () =>
                {
                    List<BaseObj> container = new List<BaseObj>();
                    List<BaseObj> siteList = m_WebSrvManager.SelectSiteList(DataMan.DEFAULT_SM_KEY);

                    for(int i = 0; i < siteList.Count; i++)
                    {
                        // Site의 Ordering 정보를 Switching하기 위한 추가
                        List<Site.Ordering> orderingList = m_WebSrvManager.SelectOrdering(nSMKey, siteList[i].Uuid);
                        // The stored ordering is replaced only when the service returns a list; a
                        // null result keeps whatever ordering the site already had.
                        if(orderingList != null)
                        {
                            ((Site)siteList[i]).m_lstOrdering.Clear();
                            ((Site)siteList[i]).m_lstOrdering.AddRange(orderingList);
                        }

                        //데이타베이스에 최상위 site 는 MS GUID ;  : "ParentUUID=DEFAULT_SM_KEY"
                        if (siteList[i].ParentUuid == managementServerGuid)
                        {
                            // A site is the top site when its parent is the management server. If
                            // several match, the last one wins for both topSite and
                            // DEFAULT_SITE_UID.
                            topSite = (CommonLib.Site)siteList[i];
                            CommonLib.DEF_VALUE.DEFAULT_SITE_UID = siteList[i].Uuid;
                        }
                    }
                    container.AddRange(siteList);

                    // The root is the site the loop above found with the management server Uuid
                    // as its parent; if none matched, topSite is null and the root is Guid.Empty.
                    SiteTable tableSite = new SiteTable(topSite?.Uuid ?? Guid.Empty, newMgmt.Uuid);
                    for (int i = 0; i < siteList.Count; i++)
                    {
                        // Each site is added as a node first, then its assigned channels are added
                        // as children of that site, so GetNode can later find a channel's parent
                        // site.
                        tableSite.AddNode((BaseUnit)siteList[i]);

                        List<AssignStubModel> lstSiteAssign = new List<AssignStubModel>();

#region DEBUG-STOP-WATCH
                        System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} 사이트 할당정보 획득 시작");
#endregion
                        m_WebSrvManager.SelectSiteAssignInfo(siteList[i].Uuid, ref lstSiteAssign);
#region DEBUG-STOP-WATCH
                        System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} 사이트 할당정보 획득 끝");
#endregion

#region DEBUG-STOP-WATCH
                        System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} 사이트 테이블 노드 추가 시작");
#endregion
                        if (lstSiteAssign != null)
                        {
                            foreach (AssignStubModel item in lstSiteAssign)
                            {
                                // new Guid throws FormatException on a malformed string, which
                                // faults the whole site task.
                                Guid channelGuid = new Guid(item.channelGuid);
                                CommonLib.CHANNEL_TYPE channelType = (CommonLib.CHANNEL_TYPE)item.channelType;
                                Guid componentGuid = new Guid(item.componentGuid);
                                // Channels go in with their site Uuid as parent and 0 as the third
                                // argument, tagged with the channel type taken from the
                                // assignment.
                                tableSite.AddNode(channelGuid, siteList[i].Uuid, 0, channelType);
                            }
                        }
#region DEBUG-STOP-WATCH
                        System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} 사이트 테이블 노드 추가 끝");
#endregion
                    }

                    container.Add(tableSite);

                    List<BaseObj> lstSiteNew = new List<BaseObj>();
                    SortedSet<Guid> componentGuidSet = new SortedSet<Guid>();
                    Dictionary<Guid, Guid> channelComponentMap = new Dictionary<Guid, Guid>();
                    // The user-group tree is rooted at the login group. It receives only the
                    // channels assigned to that group, plus the chain of site nodes above each of
                    // them.
                    SiteTable tableUserGroup = new SiteTable(m_LogInUserGroup.Uuid, newMgmt.Uuid);
                    List<AssignStubModel> lstUserGroupAssign = new List<AssignStubModel>();
#region DEBUG-STOP-WATCH
                    System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} 유저그룹 할당정보 획득 시작");
#endregion
                    m_WebSrvManager.SelectUserGroupAssignInfo(m_LogInUserGroup.Uuid, ref lstUserGroupAssign);
#region DEBUG-STOP-WATCH
                    System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} 유저그룹 할당정보 획득 끝");
#endregion

#region DEBUG-STOP-WATCH
                    System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} 유저그룹 테이블 노드 추가 시작");
#endregion
                    // For each assigned channel, it records the component to fetch later and
                    // copies the channel's site ancestors into tableUserGroup. It then adds the
                    // channel under its site.
                    if (lstUserGroupAssign != null)
                    {
                        foreach (AssignStubModel item in lstUserGroupAssign)
                        {
                            Guid channelGuid = new Guid(item.channelGuid);
                            CommonLib.CHANNEL_TYPE channelType = (CommonLib.CHANNEL_TYPE)item.channelType;
                            Guid componentGuid = new Guid(item.componentGuid);

                            // The parent comes from the all-sites tree; a channel not assigned to
                            // any site gets Guid.Empty here and is skipped below.
                            Guid parentSiteGuid = tableSite.GetNode(channelGuid)?.m_LParentUuid ?? Guid.Empty;

                            componentGuidSet.Add(componentGuid);
                            // Only the first component seen for a channel is kept; a channel
                            // listed again with another component keeps its first mapping. The
                            // componentGuidSet, by contrast, collects every distinct component Guid in
                            // sorted order.
                            if (channelComponentMap.ContainsKey(channelGuid) == false)
                            {
                                channelComponentMap.Add(channelGuid, componentGuid);
                            }
                            SiteTable.ChannelNode node = tableSite.GetNode(channelGuid);
                            if (node != null)
                            {
                                List<SiteTable.ChannelNode> lstPN = new List<SiteTable.ChannelNode>();
                                // Collects the ancestor nodes of the channel's site from tableSite
                                // into lstPN.
                                FindParentNodes(tableSite, node.m_LParentUuid, ref lstPN);
                                if (lstPN.Count > 0)
                                {
                                    for (int i = lstPN.Count - 1; i >= 0; --i)
                                    {
                                        // The GetNode check means each ancestor is added only
                                        // once, even when many channels share it. For example, two
                                        // cameras under site B, which sits under the top site A,
                                        // add A and B once.
                                        if (tableUserGroup.GetNode(lstPN[i].m_Uuid) == null)
                                        {
                                            // The top site is reattached under the login user
                                            // group, so the group tree connects from its root down
                                            // to the sites. topSite being null makes this
                                            // comparison false, and every ancestor then keeps its
                                            // own parent.
                                            if (lstPN[i].m_Uuid == topSite?.Uuid)
                                            {
                                                tableUserGroup.AddNode(lstPN[i].m_Uuid, m_LogInUserGroup.Uuid, 0, lstPN[i].m_nChannelType);
                                            }
                                            else
                                            {
                                                tableUserGroup.AddNode(lstPN[i].m_Uuid, lstPN[i].m_LParentUuid, 0, lstPN[i].m_nChannelType);
                                            }
                                        }
                                    }
                                }
                                // The channel is added only when tableSite knows it (node !=
                                // null), so its component is still recorded in the map and set
                                // above even if the channel node is not added.
                                tableUserGroup.AddNode(channelGuid, parentSiteGuid, 0, channelType);
                            }
                        }
                    }
#region DEBUG-STOP-WATCH
                    System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} 유저그룹 테이블 노드 추가 끝");
#endregion

                    container.Add(tableUserGroup);

                    // lstSiteNew starts with the sites, tableSite and tableUserGroup, in that
                    // order, before any servers.
                    lstSiteNew.AddRange(container);

                    List<ComponentStubModel> serverList = new List<ComponentStubModel>();
                    // Writes the shared ret variable; server entries are added only on a success
                    // code, and any other code leaves no servers.
                    ret = m_WebSrvManager.GET_SERVER_LIST(nSMKey, serverList);

                    if (ret == (int)ENUM_RESPONSE_CODE.RESPONSE_SUCCESS)
                    {
                        foreach (var item in serverList)
                        {
                            // Only the four listed component types are turned into objects; any
                            // other server type in the list is ignored.
                            if (item.type == (long)CommonLib.CHANNEL_TYPE.MEDIA_GATEWAY)
                            {
                                MediaGateway server = ObjConverter.convert(item);
                                lstSiteNew.Add(server);
                            }
                            else if (item.type == (long)CommonLib.CHANNEL_TYPE.HA_SERVER)
                            {
                                HAServer server = ObjConverter.convertHA(item);
                                // HA servers are placed under the top site, or under Guid.Empty
                                // when no top site was found.
                                server.ParentUuid = topSite?.Uuid ?? Guid.Empty;
                                lstSiteNew.Add(server);
                            }
                            else if (item.type == (long)CommonLib.CHANNEL_TYPE.TRANSACTION_SERVER)
                            {
                                TransactionServer server = ObjConverter.convertTS(item);
                                lstSiteNew.Add(server);
                            }
                            else if (item.type == (long)CHANNEL_TYPE.EXTERNAL_COMPONENT)
                            {
                                ExternalComponentServer extServer = new ExternalComponentServer(Guid.Empty, topSite?.Uuid ?? Guid.Empty);
                                extServer.Uuid = new Guid(item.guid);
                                // The external component's Uuid is also stored in the
                                // externalComponentGuid member, outside this method's locals.
                                externalComponentGuid = extServer.Uuid;
                                extServer.ChannelType = (CHANNEL_TYPE)(uint)item.type;
                                lstSiteNew.Add(extServer);

                                Recorder oRecorder = null;
                                List<BaseObj> tempRecorderList = new List<BaseObj>();
                                List<ComponentStubModel> tempComponentList = new List<ComponentStubModel>();
                                // Of the external component's children, only RECORD_SERVER entries
                                // become Recorders, each parented to the external component.
                                int componentRet = m_WebSrvManager.GET_COMPONENTV2_LIST(nSMKey, extServer.Uuid.ToString(), tempComponentList);
                                if (componentRet == (int)ENUM_RESPONSE_CODE.RESPONSE_SUCCESS)
                                {
                                    foreach (var component in tempComponentList)
                                    {
                                        if ((CHANNEL_TYPE)component.type == CHANNEL_TYPE.RECORD_SERVER)
                                        {
                                            oRecorder = ObjConverter.ConvertRecorder(component);
                                            oRecorder.ParentUuid = extServer.Uuid;
                                            tempRecorderList.Add(oRecorder);
                                        }
                                    }
                                    lstSiteNew.AddRange(tempRecorderList);
                                }

                                // tempRecorderList stays empty when the component request fails,
                                // so no channels are then requested.
                                foreach (var recorderItem in tempRecorderList)
                                {
                                    BaseChannel oChannel = null;
                                    List<BaseObj> oChannelList = new List<BaseObj>();
                                    List<BaseObj> entityList = new List<BaseObj>();
                                    List<ChannelStubModel> lstChannelStub = new List<ChannelStubModel>();
                                    // Channels are fetched per recorder; only cameras, sensors,
                                    // relays and EPOS become objects, and only cameras add their
                                    // converted entities.
                                    ret = m_WebSrvManager.GET_CHANNELV2_LIST(nSMKey, recorderItem.Uuid.ToString(), lstChannelStub);

                                    if (ret == (int)ENUM_RESPONSE_CODE.RESPONSE_SUCCESS)
                                    {
                                        foreach (var channel in lstChannelStub)
                                        {
                                            if ((CHANNEL_TYPE)channel.type == CHANNEL_TYPE.CAMERA)
                                            {
                                                oChannel = ObjConverter.convertCamera(channel);
                                                oChannel.ParentUuid = recorderItem.Uuid;
                                                oChannelList.Add(oChannel);

                                                List<BaseEntity> lstEntities = ObjConverter.ConvertEntityList(channel.EntityList);
                                                entityList.AddRange(lstEntities);
                                            }
                                            else if ((CHANNEL_TYPE)channel.type == CHANNEL_TYPE.SENSOR)
                                            {
                                                oChannel = ObjConverter.convertSensor(channel);
                                                oChannel.ParentUuid = recorderItem.Uuid;
                                                oChannelList.Add(oChannel);
                                            }
                                            else if ((CHANNEL_TYPE)channel.type == CHANNEL_TYPE.RELAY)
                                            {
                                                oChannel = ObjConverter.convertRelay(channel);
                                                oChannel.ParentUuid = recorderItem.Uuid;
                                                oChannelList.Add(oChannel);
                                            }
                                            else if ((CHANNEL_TYPE)channel.type == CHANNEL_TYPE.EPOS)
                                            {
                                                oChannel = ObjConverter.convertEpos(channel);
                                                oChannel.ParentUuid = recorderItem.Uuid;
                                                oChannelList.Add(oChannel);
                                            }
                                        }
                                        // Per recorder, all channels are appended first and then
                                        // the camera entities.
                                        lstSiteNew.AddRange(oChannelList);
                                        lstSiteNew.AddRange(entityList);
                                    }
                                }
                            }
                        }
                    }

                    // Recorders and channels reached through the user group are loaded in one
                    // batch here, after all sites and servers, because it needs the full
                    // channelComponentMap and componentGuidSet built above.
                    lstSiteNew.AddRange(GetUnitsByRecorderGuidList(nSMKey, channelComponentMap, componentGuidSet.ToList()));

                    return lstSiteNew;
                };

                // Loads the group's layouts and a LayoutTable rooted at the login user group. For
                // non-VMD models, non-normal layouts are left out of both the list and the table.
                Func<List<BaseObj>> addLayoutList = () =>
                {
                    //레이아웃 목록 정보
                    List<BaseObj> containerTemp = new List<BaseObj>();

                    // A null result makes AddRange or Except throw, which faults this task so that
                    // no layouts are added.
                    List<BaseObj> lstReceiveLayout = m_WebSrvManager.SelectLayoutList(nSMKey, m_LogInUserGroup.Uuid);

                    List<BaseObj> lstLayout = null;
                    if (CommonLib.CommUtil.GetModelType() == MODEL_TYPE.VMD)
                    {
                        containerTemp.AddRange(lstReceiveLayout);
                    }
                    else
                    {
                        // 파일 플레이 레이아웃 제외하고 Tree에 추가
                        lstLayout = lstReceiveLayout.Except(lstReceiveLayout.FindAll(l => {
                            if (l is Layout && ((Layout)l).m_nLayoutType != (uint)LAYOUT_TYPE.NORMAL)
                                return true;
                            return false;
                        })).ToList();

                        containerTemp.AddRange(lstLayout);
                    }

                    LayoutTable table = new LayoutTable(m_LogInUserGroup.Uuid, newMgmt.Uuid);

                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    // The dictionary maps a layout Guid string to the Guid string of its parent in
                    // the assignment table.
                    m_WebSrvManager.SelectLayoutAssignTable(nSMKey, m_LogInUserGroup.Uuid, ref dic);

                    List<string> guidList = new List<string>(dic.Keys);

                    foreach (var guidStr in guidList)
                    {
                        Layout newLayout = null;
                        List<BaseObj> childLayouts = null;
                        if (CommonLib.CommUtil.GetModelType() == MODEL_TYPE.VMD)
                        {
                            // VMD searches the unfiltered list, so its table can include every
                            // layout type; other models search only the filtered lstLayout.
                            newLayout = (Layout)lstReceiveLayout.Find(l => l.Uuid.ToString() == guidStr);
                            childLayouts = lstReceiveLayout.FindAll(l => l.ParentUuid.ToString() == guidStr);
                        }
                        else
                        {
                            newLayout = (Layout)lstLayout.Find(l => l.Uuid.ToString() == guidStr);
                            childLayouts = lstLayout.FindAll(l => l.ParentUuid.ToString() == guidStr);
                        }

                        
                        // An assigned Guid with no matching layout adds no node, but its children
                        // found by ParentUuid are still added.
                        if (newLayout != null)
                        {
                            // Both dictionary strings are parsed with new Guid, so a malformed
                            // entry throws and faults the layout task.
                            table.AddNode(new Guid(guidStr), new Guid(dic[guidStr]), newLayout.m_nScreenMode);
                        }

                        // A child assigned in its own right can be added twice, once through its
                        // own key and once through its parent's key.
                        foreach (Layout choice in childLayouts)
                        {
                            table.AddNode(choice.Uuid, choice.ParentUuid, choice.m_nScreenMode);
                        }
                    }

                    containerTemp.Add(table);
                    return containerTemp;
                };



                Func<List<BaseObj>> addSchedules = () =>
                {
                    // The same key is passed as both arguments.
                    return m_WebSrvManager.SelectScheduleList(nSMKey, nSMKey);
                };

                Func<List<BaseObj>> addFavoriteList = () =>
                {
                    //EIT 만 즐겨찾기 담기 때문에
                    if (CommonLib.CommUtil.GetModelType() == MODEL_TYPE.EIT)
                    {
                        // Favourites are fetched only for the EIT model; other models return null,
                        // which the merge step skips.
                        return m_WebSrvManager.SelectFavoriteList(nSMKey, m_LogInUser.Uuid);
                    }
                    return null;
                };

                // StartNew queues each lambda on the thread pool, so all five run concurrently
                // against m_WebSrvManager and may set the shared DEF_VALUE statics in any order.
                tasks.Add(System.Threading.Tasks.Task<List<BaseObj>>.Factory.StartNew(addFederationList));
                tasks.Add(System.Threading.Tasks.Task<List<BaseObj>>.Factory.StartNew(addSiteList));
                tasks.Add(System.Threading.Tasks.Task<List<BaseObj>>.Factory.StartNew(addLayoutList));
                tasks.Add(System.Threading.Tasks.Task<List<BaseObj>>.Factory.StartNew(addSchedules));
                tasks.Add(System.Threading.Tasks.Task<List<BaseObj>>.Factory.StartNew(addFavoriteList));

                System.Threading.Tasks.Task<List<BaseObj>>[] taskArray = tasks.ToArray();
                try
                {
                    // WaitAll waits for every task even when some throw; if any task faulted it
                    // raises an AggregateException, which is logged below.
                    System.Threading.Tasks.Task.WaitAll(taskArray);
                }
                catch (AggregateException aex)
                {
                    // Each faulted task's full exception text is logged, and the method goes on to
                    // merge the tasks that succeeded.
                    LogLib.LogManager.OutputDebugString((int)LogType.LOG_TYPE_COMMON, this, "\nThe following exceptions have been thrown by WaitAll()");
                    for(int i = 0; i < aex.InnerExceptions.Count; ++i)
                    {
                        LogLib.LogManager.OutputDebugString((int)LogType.LOG_TYPE_COMMON, this, string.Format("\n-------------------------------------------------\n{0}", aex.InnerExceptions[i].ToString()));
                    }
                }

                foreach (System.Threading.Tasks.Task<List<BaseObj>> t in taskArray)
                {
                    // Results are merged in task order: federation, sites, layouts, schedules,
                    // favourites. A faulted task adds nothing; the others still do.
                    if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && t.Result != null)
                        localContainer.AddRange(t.Result);
                }
            }
            catch (Exception e)
            {
                // Catches failures from the setup before the tasks start, such as SetWebServerInfo
                // or SelectMgmt throwing.
                LogLib.LogManager.OutputDebugString((int)LogType.LOG_TYPE_COMMON, this, "[EXCEPTION] Get All Object V2 Fail : " + e.Message, LogLib.SUB_LOG_TYPE.ERROR);
            }


#region DEBUG-STOP-WATCH
            System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} GET_ALLOBJECT_INFO_V2 끝");
#endregion

            return localContainer;

        }

        /// <summary>
        /// Loads the recorders for the given component Guids and the channels from the mapping, and
        /// sets each channel's parent to its mapped component. It removes from the caller's
        /// dictionary any mapping whose component is not in componentGuidList, so the caller's map
        /// changes.
        /// </summary>
        public List<BaseObj> GetUnitsByRecorderGuidList(Guid nSMKey, Dictionary<Guid, Guid> channelComponentMapping, List<Guid> componentGuidList)
        {
            List<BaseObj> container = new List<BaseObj>();
            List<ComponentStubModel> serverList = new List<ComponentStubModel>();
#region DEBUG-STOP-WATCH
            System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} Component List 획득 시작");
#endregion
            // Every returned component becomes a Recorder without a type check; a failure code or
            // null list adds no recorders, but channels are still requested.
            int ret = m_WebSrvManager.GET_COMPONENT_GUID_LIST(nSMKey, componentGuidList, serverList);
#region DEBUG-STOP-WATCH
            System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} Component List 획득 끝");
#endregion
            if (ret == (int)ENUM_RESPONSE_CODE.RESPONSE_SUCCESS && serverList != null)
            {
                foreach (var item in serverList)
                {
                    Recorder server = ObjConverter.ConvertRecorder(item);
                    container.Add(server);
                }
            }
            List<ChannelStubModel> channelList = new List<ChannelStubModel>();
            

            //채널 GUID가 없는 녹화기 GUID는 제거한다.
            List<Guid> nonChannelComponentList = new List<Guid>();
            foreach(var mapping in channelComponentMapping)
            {
                // List.Find returns default(Guid), which is Guid.Empty, when nothing matches. A
                // mapping whose component is missing from the list is therefore marked for
                // removal.
                Guid result = componentGuidList.Find(item => item == mapping.Value);
                
                if (result == Guid.Empty)
                {
                    nonChannelComponentList.Add(mapping.Key);
                }
            }

            // Removal happens in a second loop because changing a Dictionary while enumerating it
            // throws InvalidOperationException.
            foreach(var item in nonChannelComponentList)
            {
                channelComponentMapping.Remove(item);
            }

#region DEBUG-STOP-WATCH
            System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} Channel List 획득 시작");
#endregion
            // Only channels still in the mapping are requested.
            ret = m_WebSrvManager.GET_CHANNEL_GUID_LIST(nSMKey, channelComponentMapping.Keys.ToList(), channelList);
#region DEBUG-STOP-WATCH
            System.Diagnostics.Trace.WriteLine($"[성능 측정] {System.DateTime.Now.ToString("hh:mm:ss.fff")} Channel List 획득 끝");
#endregion
            if (ret == (int)ENUM_RESPONSE_CODE.RESPONSE_SUCCESS && channelList != null)
            {
                foreach (var item in channelList)
                {
                    BaseChannel chl = null;
                    if ((CHANNEL_TYPE)item.type == CHANNEL_TYPE.CAMERA)
                    {
                        chl = ObjConverter.convertCamera(item);

                        // Camera entities are added before the mapping check below, so they stay
                        // in the result even if the camera itself is not added.
                        List<BaseEntity> entityContainer = ObjConverter.ConvertEntityList(item.EntityList);

                        container.AddRange(entityContainer);
                    }
                    else if ((CHANNEL_TYPE)item.type == CHANNEL_TYPE.SENSOR)
                    {
                        chl = ObjConverter.convertSensor(item);
                    }
                    else if ((CHANNEL_TYPE)item.type == CHANNEL_TYPE.RELAY)
                    {
                        chl = ObjConverter.convertRelay(item);
                    }
                    else if ((CHANNEL_TYPE)item.type == CHANNEL_TYPE.EPOS)
                    {
                        chl = ObjConverter.convertEpos(item);
                    }
                    else
                        continue;

                    // A channel is added only if its Uuid is a key in the mapping, and then under
                    // its mapped component. For example, mapping {C1 → R1} makes camera C1 a child
                    // of recorder R1.
                    if (chl != null && channelComponentMapping.ContainsKey(chl.Uuid))
                    {
                        chl.ParentUuid = channelComponentMapping[chl.Uuid];
                        container.Add(chl);
                    }
                }
            }
            return container;
        }
    }
}
