/*
 * Answers a "get object" request by its sub-command. It fills ReqObj.m_lstData with objects taken
 * from the web-service manager, the local database, the data center or the registry, then returns
 * what OnResponse gives for the filled request. A few branches gather results in a local list that
 * is appended to m_lstData at the end. Most branches instead clear m_lstData, copy the fetched
 * items in and return early. Many of them first read their query object from m_lstData[0], so
 * callers must put it at index 0. The method also writes the shared fields m_LogInInfo and
 * m_VMDInfo.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using WebServiceStubDll;
using LogLib;

namespace DllDataMan
{
	public partial class DataMan : BaseMan
	{
		/// <summary>
		/// ReqObj is both the request and the reply: its m_lstData holds the input objects on entry
		/// and the result objects on return. Sub-commands not matched below return 0 and skip
		/// OnResponse.
		/// </summary>
		public int Req_GetObject(ref RequestObj ReqObj)
		{
			// Only the branches that fall through to the tail at the end use this list; branches
			// that return early ignore it.
			var list = new List<BaseObj>();
			// Default server: loads the management server for DEFAULT_SM_KEY together with its
			// DDNS settings, and adds only the management server to the reply.
			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_DEFAULT_SERVER)
			{
				var managementServer = new ManagementServer(Guid.Empty, Guid.Empty);
				var clientConfig = new ClientConfig(Guid.Empty, Guid.Empty);
				var gisserverInfo = new GISServerInfo();
				// SelectMgmt fills all three objects passed by ref, so they are created first to
				// give it targets.
				this.m_WebSrvManager.SelectMgmt(DEFAULT_SM_KEY, ref managementServer, ref clientConfig, ref gisserverInfo);
				// The client config and GIS info get fixed default uuids and are parented under
				// the management server. Only the management server goes into list, though.
				clientConfig.Uuid = DEF_VALUE.DEFAULT_CLIENTCONFIG_GUID;
				clientConfig.ParentUuid = managementServer.Uuid;
				gisserverInfo.Uuid = DEF_VALUE.DEFAULT_GISSERVER_GUID;
				gisserverInfo.ParentUuid = managementServer.Uuid;
				string ddnsAccount = "";
				bool useDDNS = false;
				bool isUserDefDDNS = false;
				// The DDNS account and flags are read for the same key and then copied onto the
				// management server's network info.
				this.m_WebSrvManager.SelectDDNS(DEFAULT_SM_KEY, ref ddnsAccount, ref useDDNS, ref isUserDefDDNS);
				if (managementServer != null)
				{
					managementServer.NetInfo.m_strDdnsID = ddnsAccount;
					managementServer.NetInfo.m_bUseDdns = isUserDefDDNS;
					list.Add(managementServer);
				}
			}
			else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_SYSTEM_INFO)
			{
				// Login info is loaded from the database once and cached. Each later system-info
				// request reuses it and overwrites its server address, port and selected type.
				if(m_LogInInfo == null)
				{
					m_LogInInfo = m_DbMan.GetLogInInfo();
				}
				string smAddress = "127.0.0.1";
				int smPort = 9999;
				int smSelectedType = 0;
				smAddress = CommUtil.GetRegValueEx("COMMON", "SMAddress");
				if (smAddress == "") { smAddress = "127.0.0.1"; }
				smPort = CommUtil.GetRegIntValueEx("COMMON", "SMPort");
				if (smPort == 0) { smPort = 9999; }
				smSelectedType = CommUtil.GetRegIntValueEx("COMMON", "SMSelectedType");
				m_LogInInfo.m_strAddress = smAddress;
				m_LogInInfo.m_nPort = (uint)smPort;
				m_LogInInfo.m_nSMSelectedType = smSelectedType;

				// The system info is appended straight to m_lstData after whatever the caller
				// sent. list stays empty, so the tail adds nothing more.
				ReqObj.m_lstData.Add(m_DbMan.GetSystemInfo());// 시스템 정보
			}
			else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_EMAIL_INFO)
			{
				// The email units for the logged-in user's SM key replace list, and the tail
				// appends them.
				list = this.m_WebSrvManager.SelectUnitList(this.m_LogInUser.m_nLogInSMKey, typeof(Email));
			}
			else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_GIS_INFO)
			{
				list = new List<BaseObj>();
				// The GIS config is cast from the data center entry with the default GIS uuid.
				// m_lstData is cleared, so the reply holds only this object once the tail appends
				// list.
				GISServerInfo gisserverInfo = (GISServerInfo)this.m_DataCenter.GetConfig(DEF_VALUE.DEFAULT_GISSERVER_GUID);
				list.Add(gisserverInfo);
				ReqObj.m_lstData.Clear();
			}
			else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_DEFAULT_DECODER)
			{
			}
			else
			{
				// Remaining sub-commands. Nearly every branch here sends its own response and
				// returns.
				int httpStatus;
				if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_DATA_ALL_MGR)
				{
					// The gateway search runs only when the model type is VMX.
					if (CommUtil.GetModelType() != MODEL_TYPE.VMD && CommUtil.GetModelType() != MODEL_TYPE.VMC && CommUtil.GetModelType() == MODEL_TYPE.VMX)
					{
						Vmg vmg = null;
						var gateways = new List<BaseObj>();
						var serverModels = new List<ComponentStubModel>();
						// Only a status of 200 counts as success. On any other code, gateways stays
						// empty and the gateway search is skipped.
						int serverListStatus = this.m_WebSrvManager.GET_SERVER_LIST(DEFAULT_SM_KEY, 4099L, serverModels);
						if (serverListStatus == (int)HTTP_STATUS_CODE.OK && serverModels != null)
						{
							foreach (var componentStubModel in serverModels)
							{
								// Each server stub is converted to a Vmg and queued as a gateway
								// to search.
								vmg = ObjConverter.ConvertStubModelToVmg(componentStubModel);
								gateways.Add(vmg);
							}
						}
						// vmg is reset to null so that it marks whether a matching decoder server
						// was found. The gateway loop stops at the first gateway that holds one.
						vmg = null;
						foreach (var gateway in gateways)
						{
							var componentModels = new List<ComponentStubModel>();
							// The components of each gateway are listed by the gateway's uuid.
							httpStatus = this.m_WebSrvManager.GET_COMPONENTV2_LIST(DEFAULT_SM_KEY, gateway.Uuid.ToString(), componentModels);
							if (httpStatus == (int)HTTP_STATUS_CODE.OK && componentModels != null)
							{
								foreach (var componentStubModel in componentModels)
								{
									// Only components of type 4098 are converted to decoder
									// servers. Of those, only the one whose uuid equals
									// m_LogInVMDUuid is used.
									if (componentStubModel.type == 4098L)
									{
										var decoderServer = ObjConverter.ConvertDecoderServer(componentStubModel);
										if (decoderServer.Uuid == m_LogInVMDUuid)
										{
											// The decoder is parented under its gateway. Each
											// channel returned for it becomes a DecoderMonitor
											// parented under the decoder.
											decoderServer.ParentUuid = gateway.Uuid;
											var channelModels = new List<ChannelStubModel>();
											// The status of the channel query is not checked, so
											// only whatever channels channelModels received become
											// monitors.
											httpStatus = this.m_WebSrvManager.GET_CHANNELV2_LIST(DEFAULT_SM_KEY, decoderServer.Uuid.ToString(), channelModels);
											foreach (var channelStubModel in channelModels)
											{
												var decoderMonitor = ObjConverter.ConvertDecoderMonitor(channelStubModel);
												decoderMonitor.ParentUuid = decoderServer.Uuid;
												decoderServer.m_lstDecoderMonitor.Add(decoderMonitor);
											}
											// The gateway and then the decoder server are appended
											// to the reply, and the decoder is cached in
											// m_VMDInfo. The break ends the component loop, and
											// the non-null vmg then ends the gateway loop.
											vmg = (gateway as Vmg);
											this.m_VMDInfo = decoderServer;
											ReqObj.m_lstData.Add(vmg);
											ReqObj.m_lstData.Add(this.m_VMDInfo);
											break;
										}
									}
								}
							}
							if (vmg != null)
							{
								break;
							}
						}
					}

					List<BaseObj> allObjects = null;
					// VMC models use the _CM variant of the all-object query; every other model
					// uses V2. Both take the login SM key and the server IP and port.
					if (CommUtil.GetModelType() == MODEL_TYPE.VMC)
					{
						allObjects = this.GET_ALLOBJECT_INFO_V2_CM(this.m_LogInUser.m_nLogInSMKey, this.m_LogInFunc.GetServerIp(), this.m_LogInFunc.GetServerPort());
					}
					else
					{
						allObjects = this.GET_ALLOBJECT_INFO_V2(this.m_LogInUser.m_nLogInSMKey, this.m_LogInFunc.GetServerIp(), this.m_LogInFunc.GetServerPort());
					}
					// AddRange throws if allObjects is null, so both queries are expected to return a
					// list.
					ReqObj.m_lstData.AddRange(allObjects);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_MAP_EVT_ACT_GET)
				{
					list = new List<BaseObj>();
					// m_lstData[0] must be a Log; its uuid selects the event-action table. The
					// reply is cleared before the null check, so a null result sends back an empty
					// list.
					var log = (Log)ReqObj.m_lstData[0];
					Guid guid = this.m_LogInUser.m_nLogInSMKey;
					list = this.m_WebSrvManager.SelectEventActionTable(guid, log.Uuid);
					ReqObj.m_lstData.Clear();
					if (list != null)
					{
						for (int i = 0; i < list.Count; i++)
						{
							ReqObj.m_lstData.Add(list[i]);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.VMCSUB_LOG_EVENTACTION_LIST_V2)
				{
					list = new List<BaseObj>();
					Log log = (Log)ReqObj.m_lstData[0];
					// The SM key is found from the log's uuid. The reply keeps the log at index 0,
					// followed by its event actions.
					Guid smKey = FindSMKey(log.Uuid);
					list = this.m_WebSrvManager.GetEventAction(smKey, log);
					ReqObj.m_lstData.Clear();
					ReqObj.m_lstData.Add(log);
					if(list != null)
					{
						for (int i = 0; i < list.Count; i++)
						{
							ReqObj.m_lstData.Add(list[i]);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.VMCSUB_EVENTACTION_OUTPUTFILE_DOWNLOAD)
				{
					// The broadcast file of the event-action table is downloaded. The download's
					// result code becomes the response code, and m_lstData is left as sent.
					EventActionTable eventActionTable = (EventActionTable)ReqObj.m_lstData[0];
					int resCode = this.m_WebSrvManager.FileDownload(eventActionTable.m_strBroadcastPath, "", FILE_TYPE.EVENT_ACTION_BROADCAST_FILE, eventActionTable.m_nBroadcastFileIndex.ToString());
					ReqObj.m_nResCode = (RES_CODE)resCode;
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_MAP_INFO)
				{
					list = new List<BaseObj>();
					Layout layout = null;
					Guid uuid = this.m_LogInUserGroup.Uuid;
					// Each input item is cast to Layout and copied, so SelectMapInfo fills the
					// copy, not the caller's object. The copies are collected in list, m_lstData
					// is cleared, and the tail appends them in input order.
					foreach (var item in ReqObj.m_lstData)
					{
						layout = ((Layout)item).Copy();
						Guid guid = this.FindSMKey(layout.Uuid);
						this.m_WebSrvManager.SelectMapInfo(guid, layout, false);
						list.Add(layout);
					}
					ReqObj.m_lstData.Clear();
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_CAMERA_TYPE)
				{
					var cameraType = new CameraType();
					// The camera type is filled by ref and replaces the request data.
					this.m_WebSrvManager.GetCameraTypeList(ref cameraType);
					ReqObj.m_lstData.Clear();
					ReqObj.m_lstData.Add(cameraType);
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_CONFIRM_TYPE)
				{
					var confirmType = new ConfirmType();
					// The confirm type is appended without clearing, so it follows whatever the
					// request already held.
					this.m_WebSrvManager.GetConfirmTypeList(ref confirmType);
					ReqObj.m_lstData.Add(confirmType);
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_SECTION_CAMERA_INFO)
				{
					// Responds with the request unchanged.
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_LAYOUT_WEB_LIST_LAYOUT)
				{
					list = new List<BaseObj>();
					// m_lstData is cleared before the null check, so a null layout list gives an
					// empty reply.
					list = this.m_WebSrvManager.SelectLayoutListForVMC();
					ReqObj.m_lstData.Clear();
					if (list != null)
					{
						for (int i = 0; i < list.Count; i++)
						{
							ReqObj.m_lstData.Add(list[i]);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_GROUP_GET_GROUP_LIST_BY_GROUPID)
				{
					list = new List<BaseObj>();
					Guid guid = this.m_LogInUser.m_nLogInSMKey;
					// As above, the clear comes before the query, so a null group list also gives
					// an empty reply.
					ReqObj.m_lstData.Clear();
					list = this.m_WebSrvManager.SelectUserGroupList(guid);
					if (list != null)
					{
						for (int i = 0; i < list.Count; i++)
						{
							ReqObj.m_lstData.Add(list[i]);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_PRSGROUP_LIST)
				{
					// Needs at least one item; item 0 is read as a PresetGroupCtrl only for its
					// camera uuid. If the lookup returns null, the reply is the request as sent.
					if (ReqObj.m_lstData != null && ReqObj.m_lstData.Count > 0)
					{
						var presetGroupCtrl = new PresetGroupCtrl();
						presetGroupCtrl = (PresetGroupCtrl)ReqObj.m_lstData[0];
						Guid cameraUuid = presetGroupCtrl.m_CamUuid;
						presetGroupCtrl = this.m_WebSrvManager.SelectPresetGroup(cameraUuid);
						if (presetGroupCtrl != null)
						{
							// The camera uuid is copied onto the fetched preset group so the reply
							// carries it.
							presetGroupCtrl.m_CamUuid = cameraUuid;
							ReqObj.m_lstData.Clear();
							ReqObj.m_lstData.Add(presetGroupCtrl);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_FEDERATION_EXT_SYNCGETINFO)
				{
					foreach (BaseObj baseObj in ReqObj.m_lstData)
					{
						// Only objects whose exact type is FederationSiteInfo are synced;
						// subclasses are skipped. With several sites, the response code is the one
						// from the last sync.
						if (baseObj.GetType() == typeof(FederationSiteInfo))
						{
							int resCode2 = this.m_WebSrvManager.ManualSyncFederatedSite(baseObj);
							ReqObj.m_nResCode = (RES_CODE)resCode2;
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_FEDERATION_EXT_SITE_LIST)
				{
					List<BaseObj> federationSites = null;
					federationSites = this.m_WebSrvManager.GetFederationSiteList(this.m_LogInUser.m_nLogInSMKey);
					// Unlike the layout and group branches, these federation lists clear m_lstData
					// only when the result is non-null, so a null result sends the input back
					// unchanged.
					if (federationSites != null)
					{
						ReqObj.m_lstData.Clear();
						for (int i = 0; i < federationSites.Count; i++)
						{
							ReqObj.m_lstData.Add(federationSites[i]);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_FEDERATION_EXT_REQ_LIST)
				{
					List<BaseObj> federationRequests = null;
					// The request and event lists are queried with a null argument rather than the
					// login SM key.
					federationRequests = this.m_WebSrvManager.GetFederationRequestList(null);
					if (federationRequests != null)
					{
						ReqObj.m_lstData.Clear();
						for (int i = 0; i < federationRequests.Count; i++)
						{
							ReqObj.m_lstData.Add(federationRequests[i]);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_FEDERATION_EXT_EVT_LIST)
				{
					List<BaseObj> federationEvents = null;
					federationEvents = this.m_WebSrvManager.GetFederationEventList(null);
					if (federationEvents != null)
					{
						ReqObj.m_lstData.Clear();
						for (int i = 0; i < federationEvents.Count; i++)
						{
							ReqObj.m_lstData.Add(federationEvents[i]);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_LDAP_LIST)
				{
					// The LDAP list is fetched only for VMC models. Other models leave this branch
					// without returning, reach the tail with an empty list, and so respond with
					// m_lstData unchanged.
					if (CommUtil.GetModelType() == MODEL_TYPE.VMC)
					{
						List<BaseObj> ldapEntries = null;
						ldapEntries = this.m_WebSrvManager.SelectLDAP(this.m_LogInUser.m_nLogInSMKey);
						if (ldapEntries != null)
						{
							ReqObj.m_lstData.Clear();
							for (int i = 0; i < ldapEntries.Count; i++)
							{
								ReqObj.m_lstData.Add(ldapEntries[i]);
							}
						}
						return OnResponse(ReqObj);
					}
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_DEC_GET_DECODER_LIST)
				{
					list = new List<BaseObj>();
					DecoderServer decoderServer = (DecoderServer)ReqObj.m_lstData[0];
					// "total" mode keyed by the decoder server's own uuid.
					list = this.m_WebSrvManager.GetSVMDecoderList(DEFAULT_SM_KEY, "total", decoderServer.Uuid);
					if (list != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in list)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_DECODE_LIST)
				{
					list = new List<BaseObj>();
					DecoderServer decoderServer = (DecoderServer)ReqObj.m_lstData[0];
					// "list" mode keyed by the login user's site uid. Item 0 is still cast to
					// DecoderServer, so it must be one.
					Guid siteuid = this.m_LogInFunc.GetLoginUserSiteUID();
					list = this.m_WebSrvManager.GetSVMDecoderList(DEFAULT_SM_KEY, "list", siteuid);
					if (list != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in list)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_REG_DECODE_LIST)
				{
					List<BaseObj> registeredDecoders = new List<BaseObj>();
					// "registerlist" mode with Guid.Empty; no input object is read.
					registeredDecoders = this.m_WebSrvManager.GetSVMDecoderList(DEFAULT_SM_KEY, "registerlist", Guid.Empty);
					if (registeredDecoders != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in registeredDecoders)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_WALL_LIST)
				{
					List<BaseObj> walls = new List<BaseObj>();
					VideoWall videoWall = (VideoWall)ReqObj.m_lstData[0];
					// All walls for the uuid of the VideoWall at index 0.
					walls = this.m_WebSrvManager.GetWallList("total", videoWall.Uuid);
					if (walls != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in walls)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_WALLLAYOUT_LIST_LAYOUT)
				{
					List<BaseObj> wallLayouts = new List<BaseObj>();
					CommonLib.SVM.PointInfo pointInfo = null;
					// Index 0 must be a WallLayout. An optional PointInfo at index 1 is kept and
					// appended after the layouts, but only when the layout list is non-null.
					WallLayout layout = (WallLayout)ReqObj.m_lstData[0];
					if(ReqObj.m_lstData.Count > 1)
					{
						pointInfo = (CommonLib.SVM.PointInfo)ReqObj.m_lstData[1];
					}
					
					wallLayouts = this.m_WebSrvManager.GetWallLayoutList("list", default(Guid), layout.ParentUuid);
					if(wallLayouts != null)
					{
						ReqObj.m_lstData.Clear();
						foreach(var item in wallLayouts)
						{
							ReqObj.m_lstData.Add(item);
						}
						if(pointInfo != null)
						{
							ReqObj.m_lstData.Add(pointInfo);
						}
					}
					return OnResponse (ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_WALLLAYOUT_LIST)
				{
					List<BaseObj> wallLayouts = new List<BaseObj>();
					WallLayout wallLayout = (WallLayout)ReqObj.m_lstData[0];
					// "total" mode passes both the parent and own uuid; the "list" branch above
					// passes an empty guid and the parent.
					wallLayouts = this.m_WebSrvManager.GetWallLayoutList("total", wallLayout.ParentUuid, wallLayout.Uuid);
					if (wallLayouts != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in wallLayouts)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_SEQUENCE_LIST)
				{
					List<BaseObj> wallSequences = new List<BaseObj>();
					WallSequence wallSequence = (WallSequence)ReqObj.m_lstData[0];
					// Wall sequences in "total" mode, keyed by the parent and own uuid of the
					// WallSequence at index 0.
					wallSequences = this.m_WebSrvManager.GetWallLayoutSeqList("total", wallSequence.ParentUuid, wallSequence.Uuid);
					if (wallSequences != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in wallSequences)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_SEQUENCELIST_LAYOUT)
				{
					List<BaseObj> wallSequences = new List<BaseObj>();
					WallSequence wallSequence = (WallSequence)ReqObj.m_lstData[0];
					// The same keys in "list" mode.
					wallSequences = this.m_WebSrvManager.GetWallLayoutSeqList("list", wallSequence.ParentUuid, wallSequence.Uuid);
					if (wallSequences != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in wallSequences)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_MONSPOT_LIST)
				{
					List<BaseObj> monitorSpots = new List<BaseObj>();
					MonitorSpot monitorSpot = (MonitorSpot)ReqObj.m_lstData[0];
					// Monitor spots in "total" mode for the parent and own uuid.
					monitorSpots = this.m_WebSrvManager.GetMonitorSpotList("total", monitorSpot.ParentUuid, monitorSpot.Uuid);
					if (monitorSpots != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in monitorSpots)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_MONSPOT_LIST_LAYOUT)
				{
					List<BaseObj> monitorSpots = new List<BaseObj>();
					MonitorSpot monitorSpot = (MonitorSpot)ReqObj.m_lstData[0];
					// In "list" mode the parent uuid is passed for both ids.
					monitorSpots = this.m_WebSrvManager.GetMonitorSpotList("list", monitorSpot.ParentUuid, monitorSpot.ParentUuid);
					if (monitorSpots != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in monitorSpots)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_MONSPOT_LIST_DECODE_LOCK)
				{
					List<BaseObj> results = new List<BaseObj>();
					// Expects a PointInfo at index 0 and a WallLayout at index 1; the casts throw
					// otherwise. results stays empty here, so the reply holds only the point info.
					CommonLib.SVM.PointInfo pointinfo = (CommonLib.SVM.PointInfo)ReqObj.m_lstData[0];
					WallLayout wallLayout = (WallLayout)ReqObj.m_lstData[1];

					if (results != null)
					{
						ReqObj.m_lstData.Clear();
						ReqObj.m_lstData.Add(pointinfo);
						foreach (var item in results)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_DEC_LOCK)
				{
					List<BaseObj> results = new List<BaseObj>();
					// Index 0 must be a DecoderMonitor. The reply is cleared and filled from
					// results, which stays empty here.
					DecoderMonitor decoderMonitor = (DecoderMonitor)ReqObj.m_lstData[0];

					if (results != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in results)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_WALLSPT_LIST)
				{
					List<BaseObj> wallSpots = new List<BaseObj>();
					WallSpot wallSpot = (WallSpot)ReqObj.m_lstData[0];
					// Wall spots in "total" mode for the parent and own uuid.
					wallSpots = this.m_WebSrvManager.GetWallSpotList("total", wallSpot.ParentUuid, wallSpot.Uuid);
					if (wallSpots != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in wallSpots)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_WALLSPT_LIST_LAYOUT)
				{
					List<BaseObj> wallSpots = new List<BaseObj>();
					WallSpot wallSpot = (WallSpot)ReqObj.m_lstData[0];
					// "list" mode with an empty guid and the spot's parent uuid, as in the
					// wall-layout list.
					wallSpots = this.m_WebSrvManager.GetWallSpotList("list", default(Guid), wallSpot.ParentUuid);
					if (wallSpots != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in wallSpots)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_TILESPT_LIST)
				{
					List<BaseObj> tileSpots = new List<BaseObj>();
					TileSpot tileSpot = (TileSpot)ReqObj.m_lstData[0];
					// Tile spots in "total" mode for the parent and own uuid.
					tileSpots = this.m_WebSrvManager.GetTileSpotList("total", tileSpot.ParentUuid, tileSpot.Uuid);
					if (tileSpots != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in tileSpots)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_MONSEQ_LIST)
				{
					List<BaseObj> monitorSequences = new List<BaseObj>();
					MonitorSequence monitorSequence = (MonitorSequence)ReqObj.m_lstData[0];
					// Monitor sequences in "total" mode for the parent and own uuid.
					monitorSequences = this.m_WebSrvManager.GetMonitorSeqList("total", monitorSequence.ParentUuid, monitorSequence.Uuid);
					if (monitorSequences != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in monitorSequences)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_LAYOUT_WEB_GET_LAYOUT)
				{
					List<BaseObj> layouts = new List<BaseObj>();
					Layout layout = (Layout)ReqObj.m_lstData[0];
					// The SM key for the layout is found from its uuid before the layout is
					// selected under its parent.
					Guid smKey = FindSMKey(layout.Uuid);
					layouts = this.m_WebSrvManager.SelectLayout(smKey, layout.ParentUuid, layout.Uuid);
					if (layouts != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in layouts)
						{
							ReqObj.m_lstData.Add(item);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_CAMERA_LIST)
				{
					List<BaseObj> deviceObjects = new List<BaseObj>();

					bool hasNextPage = true;
					uint httpPageCount = 0;

					// Pages are read until a status other than OK or a page whose Nexthas is 0.
					// httpPageCount counts each pass.
					while (hasNextPage)
					{
						httpPageCount++;
						var deviceList = new DeviceListStubModel();
						int pageStatus = 0;
						if(pageStatus == (int)HTTP_STATUS_CODE.OK)
						{
							if(deviceList.DeviceList != null)
							{
								foreach (var deviceStubModel in deviceList.DeviceList)
								{
									Recorder recorder = null;
									deviceObjects.Add(recorder);

									// Channels are mapped by type: 8 to Camera, 10 to Sensor, 11
									// to Relay and 18 to Epos. Other channel types are skipped.
									foreach (ChannelStubModel channelStubModel in deviceStubModel.ChannelList.ChannelList)
									{
										if (channelStubModel.type == 8L)
										{
											Camera camera = ObjConverter.convertCamera(channelStubModel);
											deviceObjects.Add(camera);
										}
										else if (channelStubModel.type == 10L)
										{
											Sensor sensor = ObjConverter.convertSensor(channelStubModel);
											deviceObjects.Add(sensor);
										}
										else if (channelStubModel.type == 11L)
										{
											Relay relay = ObjConverter.convertRelay(channelStubModel);
											deviceObjects.Add(relay);
										}
										else if (channelStubModel.type == 18L)
										{
											Epos epos = ObjConverter.convertEpos(channelStubModel);
											deviceObjects.Add(epos);
										}
									}
								}

							}

							if(deviceList.Pagenation.Nexthas == 0L)
							{
								hasNextPage = false;
							}
						}
						else
						{
							hasNextPage = false;
						}
					}

					if (deviceObjects != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var item in deviceObjects)
						{
						ReqObj.m_lstData.Add(item);
						}
					}
						return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_SVM_ALLOBJECT_INFO)
				{
					// The whole request is handed to Req_SvmAllObject, and its return value is
					// passed back.
					return this.Req_SvmAllObject(ref ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_ZERO_CONFIG)
				{
					ZeroConfig zeroConfigInfo = new ZeroConfig();
					// The zero-config object carries the current session id and is appended
					// without clearing.
					zeroConfigInfo.m_strSessionID = m_strSessionID;
					ReqObj.m_lstData.Add(zeroConfigInfo);
					return OnResponse(ReqObj);
				}
				else
				{
					// Unknown sub-commands return 0 without calling OnResponse.
					return 0;
				}
			}
			// Tail for the fall-through branches: list is appended after whatever remains in
			// m_lstData, then the response is sent.
			if (list != null)
			{
				foreach (BaseObj item in list)
				{
					ReqObj.m_lstData.Add(item);
				}
			}
			return OnResponse(ReqObj);
		}
	}
}
