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
		/// Answers one UI object request selected by m_nSubCommand. The first five sub-commands and
		/// SUB_VMC_GET_MAP_INFO collect results in list, which is appended to ReqObj.m_lstData at
		/// the end. Every other branch fills m_lstData itself and returns early. An unknown
		/// sub-command returns 0 without sending any response.
		/// </summary>
		public int Req_GetObject(ref RequestObj ReqObj)
		{
			// Shared result buffer for the branches that fall through to the common tail below.
			// Branches that return early leave it unused.
			var list = new System.Collections.Generic.List<BaseObj>();
			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_DEFAULT_SERVER)
			{
				// Placeholders with empty Guids, filled in place by SelectMgmt through the ref
				// parameters.
				var managementServer = new ManagementServer(Guid.Empty, Guid.Empty);
				var clientConfig = new ClientConfig(Guid.Empty, Guid.Empty);
				var gisserverInfo = new GISServerInfo();
				this.m_WebSrvManager.SelectMgmt(DEFAULT_SM_KEY, ref managementServer, ref clientConfig, ref gisserverInfo);
				// The client config and GIS info are stored under fixed well-known Guids, with the
				// management server's Uuid as parent. SUB_VMC_GET_GIS_INFO later looks the GIS
				// info up by DEFAULT_GISSERVER_GUID.
				clientConfig.Uuid = DEF_VALUE.DEFAULT_CLIENTCONFIG_GUID;
				clientConfig.ParentUuid = managementServer.Uuid;
				gisserverInfo.Uuid = DEF_VALUE.DEFAULT_GISSERVER_GUID;
				gisserverInfo.ParentUuid = managementServer.Uuid;
				string ddnsAccount = "";
				bool useDDNS = false;
				bool isUserDefDDNS = false;
				// DDNS settings are read in a separate call, after the management server is
				// loaded, so they can be attached to its NetInfo below.
				this.m_WebSrvManager.SelectDDNS(DEFAULT_SM_KEY, ref ddnsAccount, ref useDDNS, ref isUserDefDDNS);
				if (managementServer != null)
				{
					managementServer.NetInfo.m_strDdnsID = ddnsAccount;
					// m_bUseDdns takes the user-defined DDNS flag, not useDDNS.
					managementServer.NetInfo.m_bUseDdns = isUserDefDDNS;
					// Only the management server is returned. The client config and GIS info are
					// not added to the response.
					list.Add(managementServer);
				}
			}
			else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_SYSTEM_INFO)
			{
				// Login info is loaded lazily from the local database on the first system-info
				// request and cached in m_LogInInfo afterwards.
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
				if (smSelectedType == 0) { smSelectedType = 0; }
				m_LogInInfo.m_strAddress = smAddress;
				// The port is cast to uint. A negative registry value would wrap to a large
				// unsigned number here.
				m_LogInInfo.m_nPort = (uint)smPort;
				m_LogInInfo.m_nSMSelectedType = smSelectedType;

				// System info goes straight into m_lstData. list stays empty, so the common tail
				// adds nothing more.
				ReqObj.m_lstData.Add(m_DbMan.GetSystemInfo());// 시스템 정보
			}
			else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_EMAIL_INFO)
			{
				// E-mail settings come from the management server of the logged-in user, not from
				// DEFAULT_SM_KEY.
				list = this.m_WebSrvManager.SelectUnitList(this.m_LogInUser.m_nLogInSMKey, typeof(Email));
			}
			else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_GIS_INFO)
			{
				list = new System.Collections.Generic.List<BaseObj>();
				// Read from the local data center cache, not the web service. The cast fails if a
				// different type is stored under that Guid.
				GISServerInfo gisserverInfo = (GISServerInfo)this.m_DataCenter.GetConfig(DEF_VALUE.DEFAULT_GISSERVER_GUID);
				list.Add(gisserverInfo);
				// The request payload is discarded so that only the GIS info added by the tail is
				// returned.
				ReqObj.m_lstData.Clear();
			}
			else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_DEFAULT_DECODER)
			{
			}
			else
			{
				int num;
				// Full data load. On the VMX model this first locates the gateway that owns the
				// logged-in decoder server, then appends every object returned by the all-object
				// query.
				if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_DATA_ALL_MGR)
				{
					if (CommUtil.GetModelType() != MODEL_TYPE.VMD && CommUtil.GetModelType() != MODEL_TYPE.VMC && CommUtil.GetModelType() == MODEL_TYPE.VMX)
					{
						Vmg vmg = null;
						var list2 = new System.Collections.Generic.List<BaseObj>();
						var list3 = new System.Collections.Generic.List<ComponentStubModel>();
						// Only a status of 200 counts as success. On any other code, list2 stays
						// empty and the gateway search is skipped.
						int num2 = this.m_WebSrvManager.GET_SERVER_LIST(DEFAULT_SM_KEY, 4099L, list3);
						if (num2 == 200 && list3 != null)
						{
							foreach (var componentStubModel in list3)
							{
								vmg = ObjConverter.ConvertStubModelToVmg(componentStubModel);
								list2.Add(vmg);
							}
						}
						vmg = null;
						foreach (var baseObj in list2)
						{
							// Each gateway's components are fetched one at a time. The search
							// stops at the first decoder server whose Uuid matches m_LogInVMDUuid.
							var list4 = new System.Collections.Generic.List<ComponentStubModel>();
							num = this.m_WebSrvManager.GET_COMPONENTV2_LIST(DEFAULT_SM_KEY, baseObj.Uuid.ToString(), list4);
							if (num == 200 && list4 != null)
							{
								foreach (var componentStubModel2 in list4)
								{
									if (componentStubModel2.type == 4098L)
									{
										var decoderServer = ObjConverter.ConvertDecoderServer(componentStubModel2);
										if (decoderServer.Uuid == m_LogInVMDUuid)
										{
											// The match is re-parented under the gateway it was
											// found in, and its monitors are re-parented under the
											// decoder server, so the UI tree links up.
											decoderServer.ParentUuid = baseObj.Uuid;
											var list5 = new System.Collections.Generic.List<ChannelStubModel>();
											// The status of the channel query is not checked, so
											// only whatever channels list5 received become
											// monitors.
											num = this.m_WebSrvManager.GET_CHANNELV2_LIST(DEFAULT_SM_KEY, decoderServer.Uuid.ToString(), list5);
											foreach (var channelStubModel in list5)
											{
												var decoderMonitor = ObjConverter.ConvertDecoderMonitor(channelStubModel);
												decoderMonitor.ParentUuid = decoderServer.Uuid;
												decoderServer.m_lstDecoderMonitor.Add(decoderMonitor);
											}
											vmg = (baseObj as Vmg);
											// m_VMDInfo is replaced only when a match is found.
											// Otherwise it keeps its previous value, and nothing
											// is added to the response.
											this.m_VMDInfo = decoderServer;
											// The gateway is added before its decoder server, so
											// the parent comes ahead of the child in the response.
											ReqObj.m_lstData.Add(vmg);
											ReqObj.m_lstData.Add(this.m_VMDInfo);
											break;
										}
									}
								}
							}
							// A non-null vmg means the inner loop matched, so the outer gateway
							// loop stops as well.
							if (vmg != null)
							{
								break;
							}
						}
					}

					System.Collections.Generic.List<BaseObj> list6 = null;
					// The VMC model uses the _CM variant of the all-object query. Every other
					// model uses the plain V2 query, against the login server's IP and port.
					if (CommUtil.GetModelType() == MODEL_TYPE.VMC)
					{
						list6 = this.GET_ALLOBJECT_INFO_V2_CM(this.m_LogInUser.m_nLogInSMKey, this.m_LogInFunc.GetServerIp(), this.m_LogInFunc.GetServerPort());
					}
					else
					{
						list6 = this.GET_ALLOBJECT_INFO_V2(this.m_LogInUser.m_nLogInSMKey, this.m_LogInFunc.GetServerIp(), this.m_LogInFunc.GetServerPort());
					}
					// AddRange throws if list6 is null, so both queries are expected to return a
					// list.
					ReqObj.m_lstData.AddRange(list6);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_MAP_EVT_ACT_GET)
				{
					list = new System.Collections.Generic.List<BaseObj>();
					// Expects a Log at index 0. An empty payload or a different type throws here.
					var log = (Log)ReqObj.m_lstData[0];
					Guid guid = this.m_LogInUser.m_nLogInSMKey;
					list = this.m_WebSrvManager.SelectEventActionTable(guid, log.Uuid);
					// The request Log is dropped, and only the event-action rows are returned.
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
					list = new System.Collections.Generic.List<BaseObj>();
					Log log = (Log)ReqObj.m_lstData[0];
					// The management server key is resolved from the log's Uuid, not from the
					// login, so logs from other servers can be queried.
					Guid smKey = FindSMKey(log.Uuid);
					list = this.m_WebSrvManager.GetEventAction(smKey, log);
					ReqObj.m_lstData.Clear();
					// The originating Log is kept first in the response, ahead of its event
					// actions, so the receiver can pair them.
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
					EventActionTable eventActionTable = (EventActionTable)ReqObj.m_lstData[0];
					// The web service status code is passed back as the response code, and
					// m_lstData is left unchanged.
					int resCode = this.m_WebSrvManager.FileDownload(eventActionTable.m_strBroadcastPath, "", FILE_TYPE.EVENT_ACTION_BROADCAST_FILE, eventActionTable.m_nBroadcastFileIndex.ToString());
					ReqObj.m_nResCode = (RES_CODE)resCode;
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_MAP_INFO)
				{
					list = new System.Collections.Generic.List<BaseObj>();
					Layout layout = null;
					new System.Collections.Generic.List<Layout.Map>();
					Guid uuid = this.m_LogInUserGroup.Uuid;
					foreach (var obj in ReqObj.m_lstData)
					{
						// Each layout is copied before SelectMapInfo fills it, so the caller's
						// instances in m_lstData are not modified.
						layout = ((Layout)obj).Copy();
						Guid guid = this.FindSMKey(layout.Uuid);
						this.m_WebSrvManager.SelectMapInfo(guid, layout, false);
						list.Add(layout);
					}
					// The input layouts are cleared. The copied layouts, now filled with map data,
					// are appended by the common tail.
					ReqObj.m_lstData.Clear();
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_CAMERA_TYPE)
				{
					var cameraType = new CameraType();
					this.m_WebSrvManager.GetCameraTypeList(ref cameraType);
					ReqObj.m_lstData.Clear();
					ReqObj.m_lstData.Add(cameraType);
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_CONFIRM_TYPE)
				{
					var confirmType = new ConfirmType();
					this.m_WebSrvManager.GetConfirmTypeList(ref confirmType);
					// Unlike the camera-type branch, m_lstData is not cleared here, so the confirm
					// type is added after any existing payload.
					ReqObj.m_lstData.Add(confirmType);
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_SECTION_CAMERA_INFO)
				{
					// Answers immediately, echoing the request unchanged.
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_LAYOUT_WEB_LIST_LAYOUT)
				{
					list = new System.Collections.Generic.List<BaseObj>();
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
					list = new System.Collections.Generic.List<BaseObj>();
					Guid guid = this.m_LogInUser.m_nLogInSMKey;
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
					// With an empty payload the request is echoed unchanged. It is also echoed
					// unchanged when the lookup returns null.
					if (ReqObj.m_lstData != null && ReqObj.m_lstData.Count > 0)
					{
						var presetGroupCtrl = new PresetGroupCtrl();
						presetGroupCtrl = (PresetGroupCtrl)ReqObj.m_lstData[0];
						Guid cameraUuid = presetGroupCtrl.m_CamUuid;
						presetGroupCtrl = this.m_WebSrvManager.SelectPresetGroup(cameraUuid);
						if (presetGroupCtrl != null)
						{
							// The camera Uuid is copied onto the returned group, because the
							// lookup result is tagged with it here rather than by the service.
							presetGroupCtrl.m_CamUuid = cameraUuid;
							ReqObj.m_lstData.Clear();
							ReqObj.m_lstData.Add(presetGroupCtrl);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_FEDERATION_EXT_SYNCGETINFO)
				{
					// Every FederationSiteInfo in the payload is synced. If there are several, the
					// response code reflects only the last one.
					foreach (BaseObj baseObj in ReqObj.m_lstData)
					{
						if (baseObj.GetType() == typeof(FederationSiteInfo))
						{
							int resCode2 = this.m_WebSrvManager.MannualSyncFederatedSite(baseObj);
							ReqObj.m_nResCode = (RES_CODE)resCode2;
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_FEDERATION_EXT_SITE_LIST)
				{
					System.Collections.Generic.List<BaseObj> list4 = null;
					list4 = this.m_WebSrvManager.GetFederationSiteList(this.m_LogInUser.m_nLogInSMKey);
					// In this and the similar list branches below, a null result leaves the
					// request payload in place, so the caller gets its own objects back.
					if (list4 != null)
					{
						ReqObj.m_lstData.Clear();
						for (int i = 0; i < list4.Count; i++)
						{
							ReqObj.m_lstData.Add(list4[i]);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_FEDERATION_EXT_REQ_LIST)
				{
					System.Collections.Generic.List<BaseObj> list5 = null;
					list5 = this.m_WebSrvManager.GetFederationRequestList(null);
					if (list5 != null)
					{
						ReqObj.m_lstData.Clear();
						for (int i = 0; i < list5.Count; i++)
						{
							ReqObj.m_lstData.Add(list5[i]);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_FEDERATION_EXT_EVT_LIST)
				{
					System.Collections.Generic.List<BaseObj> list6 = null;
					list6 = this.m_WebSrvManager.GetFederationEventList(null);
					if (list6 != null)
					{
						ReqObj.m_lstData.Clear();
						for (int i = 0; i < list6.Count; i++)
						{
							ReqObj.m_lstData.Add(list6[i]);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_LDAP_LIST)
				{
					// LDAP lists are only served on the VMC model. Other models fall through to
					// the common tail and return the unchanged payload.
					if (CommUtil.GetModelType() == MODEL_TYPE.VMC)
					{
						System.Collections.Generic.List<BaseObj> list7 = null;
						list7 = this.m_WebSrvManager.SelectLDAP(this.m_LogInUser.m_nLogInSMKey);
						if (list7 != null)
						{
							ReqObj.m_lstData.Clear();
							for (int i = 0; i < list7.Count; i++)
							{
								ReqObj.m_lstData.Add(list7[i]);
							}
						}
						return OnResponse(ReqObj);
					}
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_DEC_GET_DECODER_LIST)
				{
					list = new System.Collections.Generic.List<BaseObj>();
					DecoderServer decoderServer = (DecoderServer)ReqObj.m_lstData[0];
					// The "total", "list" and "registerlist" modes select different decoder
					// queries. Only "total" is keyed by the given decoder server.
					list = this.m_WebSrvManager.GetSVMDecoderList(DEFAULT_SM_KEY, "total", decoderServer.Uuid);
					if (list != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb in list)
						{
							ReqObj.m_lstData.Add(ojb);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_DECODE_LIST)
				{
					list = new System.Collections.Generic.List<BaseObj>();
					DecoderServer decoderServer = (DecoderServer)ReqObj.m_lstData[0];
					// The "list" mode is keyed by the login user's site, so the DecoderServer read
					// from the payload is not used in the query.
					Guid siteuid = this.m_LogInFunc.GetLoginUserSiteUID();
					list = this.m_WebSrvManager.GetSVMDecoderList(DEFAULT_SM_KEY, "list", siteuid);
					if (list != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb in list)
						{
							ReqObj.m_lstData.Add(ojb);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_REG_DECODE_LIST)
				{
					System.Collections.Generic.List<BaseObj> list8 = new System.Collections.Generic.List<BaseObj>();
					list8 = this.m_WebSrvManager.GetSVMDecoderList(DEFAULT_SM_KEY, "registerlist", Guid.Empty);
					if (list8 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb in list8)
						{
							ReqObj.m_lstData.Add(ojb);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_WALL_LIST)
				{
					System.Collections.Generic.List<BaseObj> list9 = new System.Collections.Generic.List<BaseObj>();
					VideoWall videoWall = (VideoWall)ReqObj.m_lstData[0];
					list9 = this.m_WebSrvManager.GetWallList("total", videoWall.Uuid);
					if (list9 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb2 in list9)
						{
							ReqObj.m_lstData.Add(ojb2);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_WALLLAYOUT_LIST_LAYOUT)
				{
					System.Collections.Generic.List<BaseObj> list10 = new System.Collections.Generic.List<BaseObj>();
					CommonLib.SVM.PointInfo pointInfo = null;
					WallLayout layout = (WallLayout)ReqObj.m_lstData[0];
					// An optional PointInfo at index 1 is carried through and appended after the
					// layouts, so the caller can match the reply to its request.
					if(ReqObj.m_lstData.Count > 1)
					{
						pointInfo = (CommonLib.SVM.PointInfo)ReqObj.m_lstData[1];
					}
					
					// In "list" mode the layouts are looked up by the parent Uuid, with an empty
					// Guid as the first key.
					list10 = this.m_WebSrvManager.GetWallLayoutList("list", default(Guid), layout.ParentUuid);
					if(list10 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach(var ojb3 in list10)
						{
							ReqObj.m_lstData.Add(ojb3);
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
					System.Collections.Generic.List<BaseObj> list11 = new System.Collections.Generic.List<BaseObj>();
					WallLayout wallLayout = (WallLayout)ReqObj.m_lstData[0];
					list11 = this.m_WebSrvManager.GetWallLayoutList("total", wallLayout.ParentUuid, wallLayout.Uuid);
					if (list11 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb4 in list11)
						{
							ReqObj.m_lstData.Add(ojb4);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_SEQUENCE_LIST)
				{
					System.Collections.Generic.List<BaseObj> list12 = new System.Collections.Generic.List<BaseObj>();
					WallSequence wallSequence = (WallSequence)ReqObj.m_lstData[0];
					list12 = this.m_WebSrvManager.GetWallLayoutSeqList("total", wallSequence.ParentUuid, wallSequence.Uuid);
					if (list12 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb5 in list12)
						{
							ReqObj.m_lstData.Add(ojb5);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_SEQUENCELIST_LAYOUT)
				{
					System.Collections.Generic.List<BaseObj> list13 = new System.Collections.Generic.List<BaseObj>();
					WallSequence wallSequence = (WallSequence)ReqObj.m_lstData[0];
					list13 = this.m_WebSrvManager.GetWallLayoutSeqList("list", wallSequence.ParentUuid, wallSequence.Uuid);
					if (list13 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb6 in list13)
						{
							ReqObj.m_lstData.Add(ojb6);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_MONSPOT_LIST)
				{
					System.Collections.Generic.List<BaseObj> list14 = new System.Collections.Generic.List<BaseObj>();
					MonitorSpot monitorSpot = (MonitorSpot)ReqObj.m_lstData[0];
					list14 = this.m_WebSrvManager.GetMonitorSpotList("total", monitorSpot.ParentUuid, monitorSpot.Uuid);
					if (list14 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb7 in list14)
						{
							ReqObj.m_lstData.Add(ojb7);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_MONSPOT_LIST_LAYOUT)
				{
					System.Collections.Generic.List<BaseObj> list15 = new System.Collections.Generic.List<BaseObj>();
					MonitorSpot monitorSpot = (MonitorSpot)ReqObj.m_lstData[0];
					// In "list" mode the parent Uuid is passed in both key positions.
					list15 = this.m_WebSrvManager.GetMonitorSpotList("list", monitorSpot.ParentUuid, monitorSpot.ParentUuid);
					if (list15 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb8 in list15)
						{
							ReqObj.m_lstData.Add(ojb8);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_MONSPOT_LIST_DECODE_LOCK)
				{
					System.Collections.Generic.List<BaseObj> list16 = new System.Collections.Generic.List<BaseObj>();
					CommonLib.SVM.PointInfo pointinfo = (CommonLib.SVM.PointInfo)ReqObj.m_lstData[0];
					WallLayout wallLayout = (WallLayout)ReqObj.m_lstData[1];

					if (list16 != null)
					{
						ReqObj.m_lstData.Clear();
						ReqObj.m_lstData.Add(pointinfo);
						foreach (var ojb9 in list16)
						{
							ReqObj.m_lstData.Add(ojb9);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_DEC_LOCK)
				{
					System.Collections.Generic.List<BaseObj> list17 = new System.Collections.Generic.List<BaseObj>();
					DecoderMonitor decoderMonitor = (DecoderMonitor)ReqObj.m_lstData[0];

					if (list17 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb10 in list17)
						{
							ReqObj.m_lstData.Add(ojb10);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_WALLSPT_LIST)
				{
					System.Collections.Generic.List<BaseObj> list18 = new System.Collections.Generic.List<BaseObj>();
					WallSpot wallSpot = (WallSpot)ReqObj.m_lstData[0];
					list18 = this.m_WebSrvManager.GetWallSpotList("total", wallSpot.ParentUuid, wallSpot.Uuid);
					if (list18 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb11 in list18)
						{
							ReqObj.m_lstData.Add(ojb11);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_WALLSPT_LIST_LAYOUT)
				{
					System.Collections.Generic.List<BaseObj> list19 = new System.Collections.Generic.List<BaseObj>();
					WallSpot wallSpot = (WallSpot)ReqObj.m_lstData[0];
					// In "list" mode the wall spots are looked up by parent Uuid, with an empty
					// first key, as in the wall-layout list.
					list19 = this.m_WebSrvManager.GetWallSpotList("list", default(Guid), wallSpot.ParentUuid);
					if (list19 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb12 in list19)
						{
							ReqObj.m_lstData.Add(ojb12);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_TILESPT_LIST)
				{
					System.Collections.Generic.List<BaseObj> list20 = new System.Collections.Generic.List<BaseObj>();
					TileSpot tileSpot = (TileSpot)ReqObj.m_lstData[0];
					list20 = this.m_WebSrvManager.GetTileSpotList("total", tileSpot.ParentUuid, tileSpot.Uuid);
					if (list20 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb13 in list20)
						{
							ReqObj.m_lstData.Add(ojb13);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_MONSEQ_LIST)
				{
					System.Collections.Generic.List<BaseObj> list21 = new System.Collections.Generic.List<BaseObj>();
					MonitorSequence monitorSequence = (MonitorSequence)ReqObj.m_lstData[0];
					list21 = this.m_WebSrvManager.GetMonitorSeqList("total", monitorSequence.ParentUuid, monitorSequence.Uuid);
					if (list21 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb14 in list21)
						{
							ReqObj.m_lstData.Add(ojb14);
						}
					}
					return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_LAYOUT_WEB_GET_LAYOUT)
				{
					System.Collections.Generic.List<BaseObj> list22 = new System.Collections.Generic.List<BaseObj>();
					Layout layout = (Layout)ReqObj.m_lstData[0];
					// The management server key is resolved per layout, so layouts stored on
					// different servers are queried from the right one.
					Guid smKey = FindSMKey(layout.Uuid);
					list22 = this.m_WebSrvManager.SelectLayout(smKey, layout.ParentUuid, layout.Uuid);
					if (list22 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb15 in list22)
						{
							ReqObj.m_lstData.Add(ojb15);
						}
					}
					return OnResponse(ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_GET_CAMERA_LIST)
				{
					System.Collections.Generic.List<BaseObj> list23 = new System.Collections.Generic.List<BaseObj>();
					new System.Collections.Generic.List<BaseObj>();

					bool isFirstPage = true;
					uint httpPageCount = 0;

					// Pages are requested one after another until the pagination reports no next
					// page. Any status other than 200 stops the loop.
					while (isFirstPage)
					{
						httpPageCount++;
						var deviceList = new DeviceListStubModel();
						int num3 = 0;
						if(num3 == 200)
						{
							if(deviceList.DeviceList != null)
							{
								foreach (var deviceStubModel in deviceList.DeviceList)
								{
									Recorder recorder = null;
									list23.Add(recorder);

									foreach (ChannelStubModel channelStubModel in deviceStubModel.ChannelList.ChannelList)
									{
										if (channelStubModel.type == 8L)
										{
											Camera camera = ObjConverter.convertCamera(channelStubModel);
											list23.Add(camera);
										}
										else if (channelStubModel.type == 10L)
										{
											Sensor sensor = ObjConverter.convertSensor(channelStubModel);
											list23.Add(sensor);
										}
										else if (channelStubModel.type == 11L)
										{
											Relay relay = ObjConverter.convertRelay(channelStubModel);
											list23.Add(relay);
										}
										else if (channelStubModel.type == 18L)
										{
											Epos epos = ObjConverter.convertEpos(channelStubModel);
											list23.Add(epos);
										}
									}
								}

							}

							// Nexthas equal to 0 marks the last page.
							if(deviceList.Pagenation.Nexthas == 0L)
							{
								isFirstPage = false;
							}
						}
						else
						{
							isFirstPage = false;
						}
					}

					if (list23 != null)
					{
						ReqObj.m_lstData.Clear();
						foreach (var ojb15 in list23)
						{
						ReqObj.m_lstData.Add(ojb15);
						}
					}
						return OnResponse(ReqObj);
				}
				else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_VMC_SVM_ALLOBJECT_INFO)
				{
					// Handled by Req_SvmAllObject, which sends its own response.
					return this.Req_SvmAllObject(ref ReqObj);
				}
				else if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_ZERO_CONFIG)
				{
					ZeroConfig zeroConfigInfo = new ZeroConfig();
					// Returns the current session ID, wrapped in a ZeroConfig object.
					zeroConfigInfo.m_strSessionID = m_strSessionID;
					ReqObj.m_lstData.Add(zeroConfigInfo);
					return OnResponse(ReqObj);
				}
				else
				{
					return 0;
				}
			}
			// Common tail for the branches that did not return early. The collected results are
			// appended after whatever remains in m_lstData.
			if (list != null)
			{
				foreach (BaseObj ojb16 in list)
				{
					ReqObj.m_lstData.Add(ojb16);
				}
			}
			return OnResponse(ReqObj);
		}
	}
}
