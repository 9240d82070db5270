/*
 * Exercises DataMan end to end against a StandInServer. Each test drives a DataMan through a
 * ClientInput, either one it builds as a decoder station or the one a Session provides, and checks
 * the response codes and the events the DataMan raises. Server-side data is seeded or removed over
 * the server's HTTP API through Http, which logs in with its own administrator session on every
 * call. Broker notices are pushed with BrokerCommand and awaited with WaitEvent. Several tests
 * change the model type and the station's saved server address in the registry, and put them back
 * in finally blocks because that registry state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using DllDataMan;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Decoder (system) login and device login, federation, broker notices, resource report.</summary>
    public class BrokerAndSystemTests
    {
        /// <summary>
        /// Fixed group uid that every registration gives as the decoder's user group; the system
        /// and device logins are expected to hand it back.
        /// </summary>
        private static readonly Guid ADMIN_GROUP = new Guid("a0000000-0000-0000-0000-000000000002");
        /// <summary>
        /// Fixed parent site of the registered decoder; broker ordering notices also name it as
        /// their site, and the Lobby site is added under it.
        /// </summary>
        private static readonly Guid ROOT_SITE = new Guid("a0000000-0000-0000-0000-000000000003");

        #region helpers

        /// <summary>
        /// A DataMan of a decoder station (model VMD) with its service started and its system info
        /// (with the saved login info) read, as the station does at start; no login.
        /// </summary>
        private static DataMan StartStation(out ClientInput input)
        {
            // Each call builds a fresh DataMan over a new DataCenter, so a second call in one test
            // acts as a station restart; the tests Release the previous DataMan first.
            DataMan man = new DataMan(new DataCenter());
            input = new ClientInput();
            man.AcceptInput(input);
            // Both sends discard their result, so a failed start or system-info read only shows up
            // in the later login the test sends.
            input.Send(REQ_TYPE.CMD_SERVICE_START, 0);
            input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_VMC_SYSTEM_INFO);
            return man;
        }

        /// <summary>
        /// Builds a request without sending it, for checks that need the int code returned by
        /// Request instead of the RequestObj that Send gives back; the params array becomes
        /// m_lstData in order, and no data gives an empty list.
        /// </summary>
        private static RequestObj NewRequest(REQ_TYPE nCommand, SUB_REQ_TYPE nSub, params BaseObj[] data)
        {
            RequestObj req = new RequestObj();
            req.m_nCommand = nCommand;
            req.m_nSubCommand = nSub;
            req.m_lstData = new List<BaseObj>(data);
            return req;
        }

        /// <summary>
        /// Builds a valid registration of the decoder named Wall 1 that points at the test server's
        /// own port. RegisteredDecoder later finds the decoder by that same name, so the two must
        /// stay in step. Tests make it invalid by changing one field, e.g. m_nPort = 0 gives
        /// WRONG_FORMAT.
        /// </summary>
        private static RegisterToSM Registration(StandInServer server)
        {
            RegisterToSM info = new RegisterToSM();
            info.m_strName = "Wall 1";
            info.m_strIPAddr = "127.0.0.1";
            info.m_nPort = 9100;
            info.m_strSMIPAddr = "127.0.0.1";
            info.m_nSMPort = (uint)server.Port;
            info.m_UserGroupUuid = ADMIN_GROUP;
            info.ParentUuid = ROOT_SITE;
            return info;
        }

        /// <summary>An HTTP call to the stand-in with an administrator session of its own.</summary>
        internal static string Http(StandInServer server, string strMethod, string strPath, string strBody = null)
        {
            // Logs in afresh on every call instead of keeping a session, so each Http costs two
            // round trips; if this login fails, Call returns null and JObject.Parse throws,
            // failing the test inside the helper.
            string strLogin = Call(server, "POST", "/v2/sessions", JsonConvert.SerializeObject(new { id = StandInServer.ADMIN_ID, password = StandInServer.ADMIN_PW }), null);
            return Call(server, strMethod, strPath, strBody, (string)JObject.Parse(strLogin)["session"]);
        }

        private static string Call(StandInServer server, string strMethod, string strPath, string strBody, string strSession)
        {
            // Always targets the loopback address and the server's port; strPath is appended as
            // is, so it must start with a slash.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + server.Port + strPath);
            request.Method = strMethod;
            // The session goes in a header named Session; the login call itself passes null and
            // sends none.
            if (strSession != null)
                request.Headers["Session"] = strSession;
            // The body is written only when given, as UTF-8; GET and DELETE calls pass none.
            if (strBody != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(strBody);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            try
            {
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException)
            {
                // Any WebException, including an HTTP error status, yields null instead of
                // throwing; the resource-report poll uses this to retry until a report can be
                // read.
                return null;
            }
        }

        /// <summary>The uid of the decoder the stand-in holds (registered through the client).</summary>
        private static Guid RegisteredDecoder(StandInServer server)
        {
            // First throws if no component named Wall 1 exists, so a system login with
            // Registration must have succeeded before this is called.
            JArray components = JArray.Parse(Http(server, "GET", "/v2/components"));
            return new Guid((string)components.First(c => (string)c["name"] == "Wall 1")["guid"]);
        }

        /// <summary>A client input registered with DataMan as the sink of another manager (EVENT_MANAGER...).</summary>
        private static ClientInput AddSink(DataMan man, MAN_TYPE nType)
        {
            // Wires a second ClientInput into the DataMan as though it were another manager: the
            // sink carries the manager type, DATA_MANAGER as destination and the DataMan itself.
            // The event-manager test then receives its events on the returned input rather than on
            // the session's input.
            ClientInput input = new ClientInput();
            input.ManType = nType;
            IManInputSink sink = new IManInputSink();
            sink.m_nManType = nType;
            sink.m_nDestManType = MAN_TYPE.DATA_MANAGER;
            sink.m_BaseMan = man;
            sink.AcceptInput(input);
            man.AddInputSink(sink);
            return input;
        }

        internal static void SetModel(MODEL_TYPE nModel)
        {
            // Writes the model as an int under the common registry key; the panorama mapping check
            // shows DataMan's handling of notices depends on it, so tests that change it restore
            // MGR in finally.
            CommUtil.SetRegValue(CommUtil.REG_COMMON + "\\" + CommUtil.REG_MODEL_TYPE, (int)nModel);
        }

        private static void ResetStationRegistry()
        {
            // MGR is the model every test here restores as the default, and the saved server
            // address and port are blanked so a later station start finds no saved server.
            SetModel(MODEL_TYPE.MGR);
            CommUtil.SetRegValue(@"SVM(VMD)\SMAddress", "");
            CommUtil.SetRegValue(@"SVM(VMD)\SMPort", 0);
        }

        #endregion

        #region system (decoder) login, device login

        [Fact]
        public void DecoderRegistersThenLogsInWithItsSavedServer()
        {
            // The model is set before the station starts so the DataMan works as a decoder
            // station.
            SetModel(MODEL_TYPE.VMD);
            using (StandInServer server = new StandInServer())
            {
                try
                {
                    ClientInput input;
                    DataMan station = StartStation(out input);
                    RegisterToSM bad = Registration(server);
                    // Port 0 makes the registration invalid; it goes through Request to read the
                    // int WRONG_FORMAT code before any valid login is made.
                    bad.m_nPort = 0;
                    RequestObj req = NewRequest(REQ_TYPE.CMD_SYSTEM_LOGIN, SUB_REQ_TYPE.CMD_MODE_SYSTEM, bad);
                    Assert.Equal((int)RES_CODE.WRONG_FORMAT, input.Request(ref req));

                    RequestObj res = input.Send(REQ_TYPE.CMD_SYSTEM_LOGIN, SUB_REQ_TYPE.CMD_MODE_SYSTEM, Registration(server));

                    Assert.Equal(RES_CODE.RES_CODE_SUCCESS, res.m_nResCode);
                    Assert.Contains(res.m_lstData, o => o is UserGroup && o.Uuid == ADMIN_GROUP);
                    int nPort = 0;
                    Assert.True(CommUtil.GetRegValue(@"SVM(VMD)\SMPort", ref nPort));
                    Assert.Equal(server.Port, nPort);
                    // A second system login on the same DataMan is refused with ALREADY_LOGIN,
                    // which is why the station is released and restarted to test the login with
                    // the saved server.
                    req = NewRequest(REQ_TYPE.CMD_SYSTEM_LOGIN, SUB_REQ_TYPE.CMD_MODE_SYSTEM, Registration(server));
                    Assert.Equal((int)RES_CODE.ALREADY_LOGIN, input.Request(ref req));
                    station.Release();

                    // The next start logs in with the server saved in the registry.
                    DataMan again = StartStation(out input);
                    Guid decoder = RegisteredDecoder(server);
                    // Only the decoder uid read back from the server is passed, so the test does
                    // not depend on how the uid was assigned at registration.
                    res = input.Send(REQ_TYPE.CMD_LOGIN, SUB_REQ_TYPE.CMD_MODE_SYSTEM, new DecoderServer(decoder, Guid.Empty));
                    Assert.Equal(RES_CODE.RES_CODE_SUCCESS, res.m_nResCode);
                    Assert.Contains(res.m_lstData, o => o is UserGroup && o.Uuid == ADMIN_GROUP);

                    // A decoder the server no longer knows is refused with the server's code.
                    Http(server, "DELETE", "/v2/components/" + decoder);
                    res = input.Send(REQ_TYPE.CMD_LOGIN, SUB_REQ_TYPE.CMD_MODE_SYSTEM, new DecoderServer(decoder, Guid.Empty));
                    Assert.Equal(RES_CODE.ERR_MEMORY_ALLOCATION_FAILED, res.m_nResCode);
                    again.Release();
                }
                finally
                {
                    // Runs even when an assertion fails, so later tests do not start with VMD as
                    // model or this test's server saved; the server is disposed by the using block
                    // afterwards.
                    ResetStationRegistry();
                }
            }
        }

        [Fact]
        public void RegisteredDecoderDeviceLogsInAndOut()
        {
            SetModel(MODEL_TYPE.VMD);
            using (StandInServer server = new StandInServer())
            {
                try
                {
                    ClientInput input;
                    DataMan station = StartStation(out input);
                    // The system login here only registers the decoder on the server; the station
                    // is released right after, and the device login is tested on a fresh DataMan.
                    Assert.Equal(RES_CODE.RES_CODE_SUCCESS, input.Send(REQ_TYPE.CMD_SYSTEM_LOGIN, SUB_REQ_TYPE.CMD_MODE_SYSTEM, Registration(server)).m_nResCode);
                    station.Release();

                    DataMan device = StartStation(out input);
                    DecoderServer decoder = new DecoderServer(RegisteredDecoder(server), Guid.Empty);
                    // Device login and logout take 0 as sub-command and the same DecoderServer;
                    // the login answer holds one DecoderServer carrying the group uid from the
                    // registration.
                    RequestObj res = input.Send(REQ_TYPE.CMD_DEVICE_LOGIN, 0, decoder);

                    Assert.Equal(RES_CODE.RES_CODE_SUCCESS, res.m_nResCode);
                    Assert.Equal(ADMIN_GROUP, ((DecoderServer)res.m_lstData.Single()).m_UserGroupUuid);
                    res = input.Send(REQ_TYPE.CMD_DEVICE_LOGOUT, 0, decoder);
                    Assert.Equal(RES_CODE.RES_CODE_SUCCESS, res.m_nResCode);
                    // The session is gone: a second logout is refused, and so is the login of a
                    // decoder the server no longer knows.
                    Assert.Equal(RES_CODE.ERR_MEMORY_ALLOCATION_FAILED, input.Send(REQ_TYPE.CMD_DEVICE_LOGOUT, 0, decoder).m_nResCode);
                    // Deletes by decoder.Uuid, the uid the server assigned, so the next device
                    // login names a decoder the server no longer has.
                    Http(server, "DELETE", "/v2/components/" + decoder.Uuid);
                    Assert.Equal(RES_CODE.ERR_MEMORY_ALLOCATION_FAILED, input.Send(REQ_TYPE.CMD_DEVICE_LOGIN, 0, decoder).m_nResCode);
                    device.Release();
                }
                finally
                {
                    ResetStationRegistry();
                }
            }
        }

        #endregion

        #region federation

        [Fact]
        public void FederatedSitesAreAddedListedUpdatedSyncedAndDeleted()
        {
            using (Session s = new Session())
            {
                // The two sites differ only in name and address, so the list checks tell them
                // apart by Name.
                FederationSiteInfo east = new FederationSiteInfo { Name = "East", m_strServerIP = "127.0.0.11", m_nPortNum = 8080 };
                FederationSiteInfo west = new FederationSiteInfo { Name = "West", m_strServerIP = "127.0.0.12", m_nPortNum = 8080 };
                // Both sites go in one add request; the add fills in each object's Uuid, which the
                // later update, sync and delete requests depend on.
                RequestObj res = s.Input.Send(REQ_TYPE.CMD_ADD, SUB_REQ_TYPE.ADD_ARS_OBJECT, east, west);
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, res.m_nResCode);
                Assert.True(east.Uuid != Guid.Empty && west.Uuid != Guid.Empty);

                // Only the port changes, so reading 9090 back from the list shows the update
                // reached the server.
                west.m_nPortNum = 9090;
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.FB_UPDATE_FEDERATION, west).m_nResCode);
                // An item that is not a federated site is left out of the update.
                Site notFederated = new Site(east.Uuid, Guid.Empty) { Name = "Renamed" };
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.FB_UPDATE_FEDERATION, notFederated).m_nResCode);
                // The sync-info request is checked for success only; its returned data is not
                // inspected.
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_FEDERATION_EXT_SYNCGETINFO, west).m_nResCode);
                res = s.Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_FEDERATION_EXT_SITE_LIST);
                // Two entries, with East still named East, show the Site update above changed
                // nothing.
                Assert.Equal(2, res.m_lstData.Count);
                Assert.Equal(9090u, res.m_lstData.OfType<FederationSiteInfo>().Single(f => f.Name == "West").m_nPortNum);
                Assert.Contains(res.m_lstData, f => f.Name == "East");

                // CMD_DELETE with sub-command 0 removes a federated site when given its
                // FederationSiteInfo.
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_DELETE, 0, east).m_nResCode);
                res = s.Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_FEDERATION_EXT_SITE_LIST);
                Assert.Equal("West", res.m_lstData.Single().Name);
            }
        }

        [Fact]
        public void FederationRequestsAndEventsAreListedAndAnswered()
        {
            using (Session s = new Session())
            {
                Guid first = Guid.NewGuid(), second = Guid.NewGuid();
                // Requests are seeded on the server over HTTP, each keyed in the path by the same
                // uid as in its body.
                Http(s.Server, "PUT", "/V1/Federation/Request/" + first, JsonConvert.SerializeObject(new FederationSiteRequestInfo { Uuid = first, Name = "North" }));
                Http(s.Server, "PUT", "/V1/Federation/Request/" + second, JsonConvert.SerializeObject(new FederationSiteRequestInfo { Uuid = second, Name = "South" }));
                RequestObj res = s.Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_FEDERATION_EXT_REQ_LIST);
                // Names are sorted before comparing, so the order in which the server lists them
                // does not matter.
                Assert.Equal(new[] { "North", "South" }, res.m_lstData.Select(o => o.Name).OrderBy(n => n));

                // The listed object, not a new one, is passed on, so the approval and the delete
                // carry the server's own data for North.
                FederationSiteRequestInfo north = (FederationSiteRequestInfo)res.m_lstData.Single(o => o.Name == "North");
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.FB_FEDERATION_REQ_APPROVAL_HANDLE, north).m_nResCode);
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_DELETE, 0, north).m_nResCode);
                Assert.Equal("South", s.Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_FEDERATION_EXT_REQ_LIST).m_lstData.Single().Name);

                FederationEventInfo motion = new FederationEventInfo { Uuid = Guid.NewGuid(), Name = "Motion" };
                FederationEventInfo alarm = new FederationEventInfo { Uuid = Guid.NewGuid(), Name = "Alarm" };
                // Both events go in one update; the list, sorted by name to Alarm then Motion,
                // shows both were stored.
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.FEDERATIONEVENTINFO, motion, alarm).m_nResCode);
                res = s.Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_FEDERATION_EXT_EVT_LIST);
                Assert.Equal(new[] { "Alarm", "Motion" }, res.m_lstData.Select(o => o.Name).OrderBy(n => n));
            }
        }

        #endregion

        #region server notices through the broker

        [Fact]
        public void RecordChangesOnTheServerReachTheClientAsDbUpdates()
        {
            using (Session s = new Session())
            {
                // A new site under the root site; the add has to come back as an ON_ADD site event
                // through the broker, not only as a success code.
                Site site = new Site(Guid.NewGuid(), ROOT_SITE);
                site.Name = "Lobby";
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_ADD, 0, site).m_nResCode);
                // WaitEvent filters by command and sub-command, so other events raised in between
                // are passed over.
                EventObj added = s.Input.WaitEvent(e => e.m_nCommand == EVENT_TYPE.ON_ADD && e.m_nSubCommand == SUB_EVENT_TYPE.EVENT_SITE);
                Assert.Equal("Lobby", added.m_lstData.OfType<Site>().Single().Name);

                site.Name = "Hall";
                // The update and delete results are not asserted; the events are what show each
                // change reached the server and came back.
                s.Input.Send(REQ_TYPE.CMD_UPDATE, 0, site);
                EventObj updated = s.Input.WaitEvent(e => e.m_nCommand == EVENT_TYPE.ON_UPDATE && e.m_nSubCommand == SUB_EVENT_TYPE.EVENT_SITE);
                Assert.Equal("Hall", updated.m_lstData.OfType<Site>().Single().Name);

                s.Input.Send(REQ_TYPE.CMD_DELETE, 0, site);
                // The delete event carries the site uid in m_Uuid instead of the site object in
                // m_lstData.
                Assert.Equal(site.Uuid, s.Input.WaitEvent(e => e.m_nCommand == EVENT_TYPE.ON_DEL && e.m_nSubCommand == SUB_EVENT_TYPE.EVENT_SITE).m_Uuid);
            }
        }

        [Fact]
        public void BrokerNoticesReachTheClientsSystemSink()
        {
            using (Session s = new Session())
            {
                // Two announcements exist on the server, but the notice names only id 7, so the
                // announce event must carry a single item.
                Http(s.Server, "PUT", "/V1/Domain/Announcement/7", JsonConvert.SerializeObject(new Announcement { AnnouncementID = "7", AnnouncementTitle = "Drill" }));
                Http(s.Server, "PUT", "/V1/Domain/Announcement/8", JsonConvert.SerializeObject(new Announcement { AnnouncementID = "8", AnnouncementTitle = "Party" }));
                s.Server.BrokerCommand("announcement {\"id\":\"7\",\"date\":\"2024-01-01\"}");
                EventObj announce = s.Input.WaitEvent(e => e.m_nCommand == EVENT_TYPE.UPDATE_ANNOUNCE_DB);
                Assert.Single(announce.m_lstData);

                Guid dev1 = Guid.NewGuid(), dev2 = Guid.NewGuid();
                // The notice lists dev1 with ordering number 2 before dev2 with 1, and the
                // expected ordering is dev1 then dev2, so the check follows the notice's order
                // rather than ascending ordering_num.
                s.Server.BrokerCommand("ordering " + JsonConvert.SerializeObject(new[]
                {
                    new ordering { site_id = ROOT_SITE.ToString(), component_id = dev1.ToString(), ordering_num = 2 },
                    new ordering { site_id = ROOT_SITE.ToString(), component_id = dev2.ToString(), ordering_num = 1 },
                }));
                // The root site comes back as the single data item, with the notice's devices in
                // its ordering list.
                Site root = (Site)s.Input.WaitEvent(e => e.m_nSubCommand == SUB_EVENT_TYPE.UPDATE_ORDER).m_lstData.Single();
                Assert.Equal(new[] { dev1, dev2 }, root.m_lstOrdering.Select(o => o.m_nDeviceID));

                Guid fedSite = Guid.NewGuid();
                // A connect operation on a federated site raises a SITE_STATUS event whose m_Uuid
                // is that site.
                s.Server.BrokerCommand("childfederationassign " + JsonConvert.SerializeObject(new StwChildFederationAssignUpdateMsg { m_nOperation = DataMan.DB_NOTI_FEDERATION_CONNECT, m_lstSiteUIDList = { fedSite.ToString() } }));
                Assert.Equal(fedSite, s.Input.WaitEvent(e => e.m_nSubCommand == SUB_EVENT_TYPE.SITE_STATUS).m_Uuid);

                // For the channels notice only the arrival of an UPDATE event is checked, not its
                // data.
                s.Server.BrokerCommand("channels [{\"operation\":2,\"uid\":\"" + dev1 + "\",\"parent_uid\":\"" + dev2 + "\"}]");
                Assert.NotNull(s.Input.WaitEvent(e => e.m_nCommand == EVENT_TYPE.UPDATE));

                // The filter on m_Uuid picks the UPDATE_LAYOUT event for dev2 among any others the
                // two-channel delete raises.
                s.Server.BrokerCommand("assign " + JsonConvert.SerializeObject(new StwDBUpdateMsg { m_nType = DataMan.USERGROUP_LAYOUT_MAPPING, m_nOperation = (int)EVENT_OPERATION.DEL, m_lstChannelUIDList = { dev1.ToString(), dev2.ToString() } }));
                Assert.Equal(dev2, s.Input.WaitEvent(e => e.m_nSubCommand == SUB_EVENT_TYPE.UPDATE_LAYOUT && e.m_Uuid == dev2).m_Uuid);

                // Channels mapped to the group whose units the server does not give are left out of the site table update.
                s.Server.BrokerCommand("assign " + JsonConvert.SerializeObject(new StwDBUpdateMsg { m_nType = DataMan.USERGROUP_DEVICE_MAPPING, m_nOperation = (int)DB_OPERATION.INSERT, m_lstChannelUIDList = { dev1.ToString() }, m_lstParentUIDList = { dev2.ToString() }, m_lstExternalChannelUIDList = { dev2.ToString() } }));
                Assert.Empty(((SiteTableInfo)s.Input.WaitEvent(e => e.m_nSubCommand == SUB_EVENT_TYPE.UPDATE_SITETABLE_INFO).m_lstData.Single()).ChannelNodeList);

                // Panorama mappings are taken only by the CMS and WEB models.
                s.Server.BrokerCommand("mapping {\"delete\":false,\"mapping\":{\"TargetID\":\"" + dev1 + "\",\"Mapping\":[]}}");
                // The timeout form of WaitEvent returns null when nothing matches, which here
                // shows the default MGR model ignored the mapping notice.
                Assert.Null(s.Input.WaitEvent(e => e.m_nCommand == EVENT_TYPE.MAPPING_PANORAMA_BOXCAM_UPDATE, 2000));
                // The model is switched while the session runs, so the next mapping notice is
                // handled as CMS; finally puts MGR back even if the wait fails.
                SetModel(MODEL_TYPE.CMS);
                try
                {
                    s.Server.BrokerCommand("mapping {\"delete\":false,\"mapping\":{\"TargetID\":\"" + dev1 + "\",\"Mapping\":[{\"MappingID\":\"" + dev2 + "\",\"MappingPID\":\"" + dev1 + "\"}]}}");
                    // The panorama event's m_Uuid is the notice's TargetID, dev1.
                    Assert.Equal(dev1, s.Input.WaitEvent(e => e.m_nCommand == EVENT_TYPE.MAPPING_PANORAMA_BOXCAM_UPDATE).m_Uuid);
                }
                finally
                {
                    SetModel(MODEL_TYPE.MGR);
                }
            }
        }

        /// <summary>Clicks OK on the warning box the code opens, as the operator does.</summary>
        private static void CloseMessageBox()
        {
            Windows.Answer<CommonMessageForms.OneBtnForm>(true);
        }

        [Fact]
        public void UserNoticeWhileAtTheLoginStepClosesTheUnlockWindowOfALocalRecorder()
        {
            using (Session s = new Session())
            {
                // Model and status are changed after the Session has logged in, putting the
                // DataMan back at the login step as a local recorder.
                SetModel(MODEL_TYPE.LOCAL_NVR);
                try
                {
                    s.Man.Status = SERVICE_STATUS.LOGINFO;
                    // The unlock request is started through Windows.Start and its result read
                    // later through the returned function, so the test can send the notice while
                    // UnlockForm is open; Wait holds the test until that window is shown.
                    Func<RequestObj> unlock = Windows.Start(() => s.Input.Send(REQ_TYPE.CMD_UIUNLOCK, 0));
                    Windows.Wait<UnlockForm>();
                    s.Server.BrokerCommand("dbupdate {\"operation\":2,\"uid\":\"a0000000-0000-0000-0000-000000000001\",\"uid_type\":\"UID_USER\"}");
                    // The user notice closed the window, so the unlock request ends with FAILURE.
                    Assert.Equal(RES_CODE.FAILURE, unlock().m_nResCode);

                    // An update of the login group that the server no longer has raises nothing.
                    Http(s.Server, "DELETE", "/V1/Domain/UserGroup/" + ADMIN_GROUP);
                    s.Server.BrokerCommand("dbupdate {\"operation\":2,\"uid\":\"" + ADMIN_GROUP + "\",\"uid_type\":\"UID_USER_GROUP\"}");
                    Assert.Null(s.Input.WaitEvent(e => e.m_nCommand == EVENT_TYPE.ON_UPDATE && e.m_nSubCommand == SUB_EVENT_TYPE.EVENT_USER_GROUP, 2000));
                }
                finally
                {
                    SetModel(MODEL_TYPE.MGR);
                }
            }
        }

        [Fact]
        public void LostServerAndBrokerLinkReachTheClientAndTheLinkReturns()
        {
            using (Session s = new Session())
            {
                // The warning box this notice opens is answered before waiting for SERVICE_STOP.
                s.Server.BrokerCommand("mgmtdisconnect {\"error\":" + (int)RES_CODE.CHANNEL_ERR_MSG + "}");
                CloseMessageBox();
                Assert.NotNull(s.Input.WaitEvent(e => e.m_nCommand == EVENT_TYPE.SERVICE_STOP));

                // A plain broker disconnect raises DATA_IS_NEEDED after its own warning box is
                // answered.
                s.Server.BrokerCommand("disconnect");
                CloseMessageBox();
                Assert.NotNull(s.Input.WaitEvent(e => e.m_nCommand == EVENT_TYPE.DATA_IS_NEEDED));
                // The pause gives the client time to reconnect to the broker; an ordering notice
                // sent afterwards arriving as UPDATE_ORDER shows the link is back.
                Thread.Sleep(4000);
                s.Server.BrokerCommand("ordering " + JsonConvert.SerializeObject(new[] { new ordering { site_id = ROOT_SITE.ToString(), component_id = Guid.NewGuid().ToString(), ordering_num = 1 } }));
                Assert.NotNull(s.Input.WaitEvent(e => e.m_nSubCommand == SUB_EVENT_TYPE.UPDATE_ORDER));
            }
        }

        [Fact]
        public void EventNoticesReachTheEventManagerSink()
        {
            using (Session s = new Session())
            {
                // Event-manager events go to this extra sink, not to s.Input, so the waits below
                // use events.
                ClientInput events = AddSink(s.Man, MAN_TYPE.EVENT_MANAGER);
                Guid camera = Guid.NewGuid();

                // Two license logs for the same camera: the one with sub log type 2 raises no log
                // event, and only the one with log id 42 arrives; the timed wait after it shows no
                // second log event follows.
                s.Server.BrokerCommand("eventlog " + JsonConvert.SerializeObject(new Log(LOG_TYPE.LOG_TYPE_LICENSE) { Uuid = camera, m_nSubLogType = 2 }));
                s.Server.BrokerCommand("eventlog " + JsonConvert.SerializeObject(new Log(LOG_TYPE.LOG_TYPE_LICENSE) { Uuid = camera, m_nLogID = 42 }));
                EventObj log = events.WaitEvent(e => e.m_nCommand == EVENT_TYPE.EVENT_LOG_NOTI_LOG);
                Assert.Equal(42, log.m_nLogID);
                Assert.Null(events.WaitEvent(e => e.m_nCommand == EVENT_TYPE.EVENT_LOG_NOTI_LOG, 1000));

                // An action message comes back as the IVS face-result event carrying the camera
                // uid.
                s.Server.BrokerCommand("actionmessage " + JsonConvert.SerializeObject(new EventActionInfo { Uuid = camera }));
                Assert.Equal(camera, events.WaitEvent(e => e.m_nCommand == EVENT_TYPE.EVENT_LOG_NOTI_IVS_FACE_RESULT).m_Uuid);

                // The PTZ authority object is passed on as the single data item of the view-change
                // event.
                s.Server.BrokerCommand("ptzauthority " + JsonConvert.SerializeObject(new PtzAuthority { Uuid = camera }));
                Assert.Equal(camera, events.WaitEvent(e => e.m_nSubCommand == SUB_EVENT_TYPE.VIEW_CHANGE_PTZ_AUTHORITY).m_lstData.Single().Uuid);

                // The change names a new gateway and one device; the reinit event carries the
                // whole ChangeMediagatewayInfo, checked by its new gateway uid.
                ChangeMediagatewayInfo change = new ChangeMediagatewayInfo { m_NewMediagatewayUuid = Guid.NewGuid() };
                change.ltDevice.Add(new ChangeMediagatewayInfo.DeviceInfo { m_DeviceUuid = camera });
                s.Server.BrokerCommand("changemediagateway " + JsonConvert.SerializeObject(change));
                EventObj moved = events.WaitEvent(e => e.m_nCommand == EVENT_TYPE.STW_DEVICE_LOST_CONNECTION_REINIT);
                Assert.Equal(change.m_NewMediagatewayUuid, ((ChangeMediagatewayInfo)moved.m_lstData.Single()).m_NewMediagatewayUuid);
            }
        }

        #endregion

        #region resource-monitoring report

        [Fact]
        public void ResourceReportReachesTheServerOnItsTimer()
        {
            using (Session s = new Session())
            {
                // A null from Http is taken as no report yet; the loop polls up to 40 times with
                // 500 ms between misses, about 20 seconds plus request time, before giving up.
                JObject report = null;
                for (int i = 0; i < 40 && report == null; i++)
                {
                    string strReport = Http(s.Server, "GET", "/V1/ResourceMonitoring");
                    if (strReport != null)
                        report = JObject.Parse(strReport);
                    else
                        Thread.Sleep(500);
                }
                Assert.NotNull(report);
                // The report comes from this test process, so its processId must equal the current
                // process id; memoryUsage only has to be positive.
                Assert.Equal(System.Diagnostics.Process.GetCurrentProcess().Id, (int)report["processId"]);
                Assert.True((long)report["memoryUsage"] > 0);
            }
        }

        #endregion
    }
}
