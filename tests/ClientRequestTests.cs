using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using DllDataMan;
using Xunit;

namespace Tests
{
    /// <summary>Unlock, password, approval, UI environment, objects, PTZ, config, files, logs.</summary>
    public class ClientRequestTests
    {
        /// <summary>
        /// Depends on the RequestObj(command, sub) constructor creating m_lstData, since AddRange
        /// is called on it directly.
        /// </summary>
        private static RequestObj Req(REQ_TYPE nCommand, SUB_REQ_TYPE nSub, params BaseObj[] data)
        {
            RequestObj req = new RequestObj(nCommand, nSub);
            req.m_lstData.AddRange(data);
            return req;
        }

        /// <summary>Hands a request over without waiting for a response; DataMan's return value.</summary>
        private static int Post(Session s, RequestObj req)
        {
            // req reaches Post by value, so a caller sees only changes Request makes to the object
            // itself, never an object assigned back through ref; the CMD_GET_ENTITY checks read
            // those in-place changes.
            return s.Input.Request(ref req);
        }

        private static string TempDir()
        {
            // A fresh GUID in the name gives every call its own directory, so tests never read
            // each other's files.
            string strDir = Path.Combine(Path.GetTempPath(), "requests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            return strDir;
        }

        [Fact]
        public void UnlockPasswordChangeAndApproval()
        {
            using (Session s = new Session())
            {
                // The unlock Send is started through Windows.Start so the test can answer the
                // unlock form in between; calling unlock() afterwards yields that request's
                // response.
                Func<RequestObj> unlock = Windows.Start(() => s.Input.Send(REQ_TYPE.CMD_UIUNLOCK, 0));
                // Answering the form with a wrong password must leave its ID field holding the
                // admin ID and make the unlock fail with RES_CODE_INVALID_PASSWORD.
                Assert.Equal(StandInServer.ADMIN_ID, Windows.Answer<UnlockForm>(true, "Password", "wrong")["ID"]);
                Assert.Equal(RES_CODE.RES_CODE_INVALID_PASSWORD, unlock().m_nResCode);
                // The UI_UNLOCK_FORCE sub request, answered with the correct password, succeeds.
                unlock = Windows.Start(() => s.Input.Send(REQ_TYPE.CMD_UIUNLOCK, SUB_REQ_TYPE.UI_UNLOCK_FORCE));
                Windows.Answer<UnlockForm>(true, "Password", StandInServer.ADMIN_PW);
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, unlock().m_nResCode);

                // The login info from s.LogIn serves as the approval data; the same object is then
                // changed and sent again.
                LogInInfo approval = s.LogIn(StandInServer.ADMIN_PW);
                Assert.Equal(RES_CODE.SUCCESS, s.Input.Send(REQ_TYPE.CMD_APPROVAL, 0, approval).m_nResCode);
                // A 65-character ID must turn the approval that just succeeded into the code
                // checked on the next line.
                approval.m_strID = new string('a', 65);
                Assert.Equal((RES_CODE)4096, s.Input.Send(REQ_TYPE.CMD_APPROVAL, 0, approval).m_nResCode);

                PasswordChangeInfo change = new PasswordChangeInfo();
                change.m_strUserID = StandInServer.ADMIN_ID;
                change.m_strOldPassword = "wrong";
                change.m_strNewPassword = "new-secret";
                // A wrong old password is expected to come back as NW_SVC_NOT_INITIALIZED; the
                // same change with the right old password then succeeds.
                Assert.Equal(RES_CODE.NW_SVC_NOT_INITIALIZED, s.Input.Send(REQ_TYPE.CMD_PASSWORD_CHANGE, 0, change).m_nResCode);
                change.m_strOldPassword = StandInServer.ADMIN_PW;
                Assert.Equal(RES_CODE.SUCCESS, s.Input.Send(REQ_TYPE.CMD_PASSWORD_CHANGE, 0, change).m_nResCode);

                // The two logins show the change took effect: the old password is now refused and
                // the new one accepted.
                Assert.Equal(RES_CODE.RES_CODE_INVALID_PASSWORD, s.Input.Send(REQ_TYPE.CMD_LOGIN, 0, s.LogIn(StandInServer.ADMIN_PW)).m_nResCode);
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_LOGIN, 0, s.LogIn("new-secret")).m_nResCode);
            }
        }

        [Fact]
        public void LastEnvironmentIsSavedAndSurvivesANewDataMan()
        {
            using (Session s = new Session())
            {
                // Two layouts are saved as the last environment; the later CMD_GET expects them
                // back in this order with their UUIDs kept.
                Layout a = new Layout { Uuid = Guid.NewGuid(), Name = "left" };
                Layout b = new Layout { Uuid = Guid.NewGuid(), Name = "right" };
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_SET, 0, a, b).m_nResCode);
                // A CMD_SET with no data is answered with NONE, and the later read shows it did
                // not clear the pair saved just before.
                Assert.Equal(RES_CODE.NONE, s.Input.Send(REQ_TYPE.CMD_SET, 0).m_nResCode);

                // A second DataMan with its own new DataCenter and ClientInput must still read the
                // pair, so the environment is kept outside the first DataMan's memory.
                DataMan other = new DataMan(new DataCenter());
                ClientInput input = new ClientInput();
                other.AcceptInput(input);
                RequestObj res = input.Send(REQ_TYPE.CMD_GET, 0);
                other.Release();

                Assert.Equal(new[] { "left", "right" }, res.m_lstData.Select(o => o.Name).ToArray());
                Assert.Equal(a.Uuid, res.m_lstData[0].Uuid);
            }
        }

        [Fact]
        public void DomainObjectsAreAddedFoundUpdatedAndDeleted()
        {
            using (Session s = new Session())
            {
                // The first site in the DataCenter's site table is used as the parent of the new
                // site.
                Guid root = s.Center.GetAllSiteTable().First().Uuid;
                Site site = new Site(Guid.Empty, root) { Name = "north" };
                UserGroup group = new UserGroup { Name = "operators" };
                Layout layout = new Layout { Name = "wall" };
                Email email = new Email { Name = "smtp" };
                ScheduleInfo schedule = new ScheduleInfo { Name = "nights" };
                // One add carries five object types; the next assert checks that each returned
                // object got a non-empty UUID.
                RequestObj res = s.Input.Send(REQ_TYPE.CMD_ADD, 0, site, group, layout, email, schedule);
                Assert.Equal(RES_CODE.RES_OK, res.m_nResCode);
                Assert.All(res.m_lstData, o => Assert.NotEqual(Guid.Empty, o.Uuid));
                // The user's parent is group.Uuid, which exists only after the first add, so the
                // user and table go in a second request.
                User user = new User(Guid.Empty, group.Uuid) { Name = "op1" };
                EventActionTable table = new EventActionTable { Name = "on motion" };
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_ADD, 0, user, table).m_nResCode);

                RequestObj all = s.Reload();
                Assert.Contains(all.m_lstData, o => o is Site && o.Uuid == site.Uuid);
                Assert.Contains(all.m_lstData, o => o is Layout && o.Uuid == layout.Uuid);
                Assert.Contains(all.m_lstData, o => o is ScheduleInfo && o.Uuid == schedule.Uuid);
                // Email and group data are not checked through Reload but fetched with
                // CMD_GET_OBJECT and their own sub requests.
                Assert.Contains(s.Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_VMC_GET_EMAIL_INFO).m_lstData, o => o.Uuid == email.Uuid);
                Assert.Contains(s.Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_GROUP_GET_GROUP_LIST_BY_GROUPID).m_lstData, o => o.Name == "operators");
                // The Log is only a carrier for the table's UUID, the key SUB_VMC_MAP_EVT_ACT_GET
                // looks up.
                Log log = new Log { Uuid = table.Uuid };
                Assert.Equal("on motion", s.Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_VMC_MAP_EVT_ACT_GET, log).m_lstData.Single().Name);

                group.Name = "night operators";
                site.Name = "north wing";
                // A group rename goes through the UPDATE_USERGROUP_LINK sub request, while the
                // site update uses sub request 0.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.UPDATE_USERGROUP_LINK, group).m_nResCode);
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, 0, site).m_nResCode);
                Assert.Contains(s.Input.Send(REQ_TYPE.CMD_GET_OBJECT, SUB_REQ_TYPE.SUB_GROUP_GET_GROUP_LIST_BY_GROUPID).m_lstData, o => o.Name == "night operators");
                Assert.Contains(s.Reload().m_lstData, o => o is Site && o.Name == "north wing");

                // One delete removes objects of two types; the reload then must contain neither
                // UUID.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_DELETE, 0, site, layout).m_nResCode);
                all = s.Reload();
                Assert.DoesNotContain(all.m_lstData, o => o.Uuid == site.Uuid || o.Uuid == layout.Uuid);

                // A group update the server refuses is answered with the failure.
                s.EndSessions();
                // Only "not RES_OK" is checked, so any failure code passes.
                Assert.NotEqual(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.UPDATE_USERGROUP_LINK, group).m_nResCode);
            }
        }

        [Fact]
        public void DevicesAssignedToTheUserGroupComeWithTheFullLoad()
        {
            using (Session s = new Session())
            {
                // The first user group in the full load receives the camera assignment below.
                Guid groupUid = s.Reload().m_lstData.OfType<UserGroup>().First().Uuid;
                Recorder recorder = new Recorder(Guid.Empty, Guid.Empty, 0) { Name = "nvr" };
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_ADD, 0, recorder).m_nResCode);
                // Both cameras name the recorder as parent, so the recorder must be added first to
                // get its UUID.
                Camera cam1 = new Camera(Guid.Empty, recorder.Uuid) { Name = "door" };
                Camera cam2 = new Camera(Guid.Empty, recorder.Uuid) { Name = "gate" };
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_ADD, 0, cam1, cam2).m_nResCode);

                SiteTableInfo assign = new SiteTableInfo { Uuid = groupUid, Operation = SiteTableInfo.OPERATION.ADD };
                assign.ChannelNodeList.Add(new SiteTableInfo.ChannelAssignInfo { ChannelNodeGuid = cam1.Uuid });
                assign.ChannelNodeList.Add(new SiteTableInfo.ChannelAssignInfo { ChannelNodeGuid = cam2.Uuid });
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.USERGROUP_ASSIGN, assign).m_nResCode);
                Guid root = s.Center.GetAllSiteTable().First().Uuid;
                // The same channel list is also assigned under the root site through SITE_ASSIGN,
                // with no Uuid set on this info.
                SiteTableInfo siteAssign = new SiteTableInfo { ParentNodeGuid = root, Operation = SiteTableInfo.OPERATION.ADD };
                siteAssign.ChannelNodeList.AddRange(assign.ChannelNodeList);
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.SITE_ASSIGN, siteAssign).m_nResCode);

                RequestObj all = s.Reload();
                Assert.Contains(all.m_lstData, o => o is Recorder && o.Uuid == recorder.Uuid);
                // Names are sorted before comparing, so the order of the full load does not
                // matter.
                Assert.Equal(new[] { "door", "gate" }, all.m_lstData.OfType<Camera>().Select(c => c.Name).OrderBy(n => n).ToArray());

                cam1.Name = "front door";
                recorder.Name = "nvr-1";
                // A camera and a recorder are updated in one request, and the reload must show
                // both new names.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, 0, cam1, recorder).m_nResCode);
                all = s.Reload();
                Assert.Contains(all.m_lstData, o => o is Camera && o.Name == "front door");
                Assert.Contains(all.m_lstData, o => o is Recorder && o.Name == "nvr-1");

                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_DELETE, 0, cam2).m_nResCode);
                Assert.DoesNotContain(s.Reload().m_lstData, o => o.Uuid == cam2.Uuid);
                // Deleting the recorder with FB_RECORDERTYPE also takes cam1 out of the load,
                // though cam1 was never deleted on its own.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_DELETE, SUB_REQ_TYPE.FB_RECORDERTYPE, recorder).m_nResCode);
                Assert.DoesNotContain(s.Reload().m_lstData, o => o is Recorder || o is Camera);
            }
        }

        [Fact]
        public void EntitiesOfAssignedCamerasAreLoadedAndLookedUp()
        {
            using (Session s = new Session())
            {
                Guid groupUid = s.Reload().m_lstData.OfType<UserGroup>().First().Uuid;
                Recorder recorder = new Recorder(Guid.Empty, Guid.Empty, 0) { Name = "nvr" };
                // The add's response is not checked; only recorder.Uuid, filled in by the add, is
                // needed.
                s.Input.Send(REQ_TYPE.CMD_ADD, 0, recorder);
                Guid cam = Guid.NewGuid(), live = Guid.NewGuid(), playback = Guid.NewGuid();
                // The server keeps a camera's entities in its channel record (as a device registers it).
                string strChannel = "{\"guid\":\"" + cam + "\",\"componentGuid\":\"" + recorder.Uuid + "\",\"type\":9,\"name\":\"lobby\",\"EntityList\":["
                    + "{\"guid\":\"" + live + "\",\"channelGuid\":\"" + cam + "\",\"type\":1,\"name\":\"live\"},"
                    + "{\"guid\":\"" + playback + "\",\"channelGuid\":\"" + cam + "\",\"type\":2,\"name\":\"playback\"}]}";
                using (System.Net.WebClient web = new System.Net.WebClient())
                    web.UploadString("http://127.0.0.1:" + s.Server.Port + "/v2/components/" + recorder.Uuid + "/channels/" + cam, "PUT", strChannel);
                SiteTableInfo assign = new SiteTableInfo { Uuid = groupUid, Operation = SiteTableInfo.OPERATION.ADD };
                assign.ChannelNodeList.Add(new SiteTableInfo.ChannelAssignInfo { ChannelNodeGuid = cam });
                // Assigning the camera to the user group is what the following reload checks
                // against.
                s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.USERGROUP_ASSIGN, assign);

                RequestObj all = s.Reload();
                // The live entity's ParentUuid is the camera GUID given as channelGuid in the
                // stored record.
                Assert.Equal(cam, all.m_lstData.OfType<LiveVideoEntity>().Single().ParentUuid);
                Assert.Equal(playback, all.m_lstData.OfType<PlaybackVideoEntity>().Single().Uuid);

                // CMD_GET_ENTITY answers in the request itself, not through the sink.
                RequestObj req = Req(REQ_TYPE.CMD_GET_ENTITY, 0, new BaseEntity { Uuid = live });
                // Post returns 0, and the BaseEntity sent is replaced in req.m_lstData by a
                // LiveVideoEntity named after the stored entity.
                Assert.Equal(0, Post(s, req));
                Assert.Equal("live", Assert.IsType<LiveVideoEntity>(req.m_lstData.Single()).Name);
                // For an unknown UUID the request gets NW_SVC_NOT_INITIALIZED and keeps the plain
                // BaseEntity it was sent with.
                req = Req(REQ_TYPE.CMD_GET_ENTITY, 0, new BaseEntity { Uuid = Guid.NewGuid() });
                Post(s, req);
                Assert.Equal(RES_CODE.NW_SVC_NOT_INITIALIZED, req.m_nResCode);
                Assert.IsType<BaseEntity>(req.m_lstData.Single());
            }
        }

        [Fact]
        public void MediaGatewayRegistersAsynchronouslyAndIsDeleted()
        {
            using (Session s = new Session())
            {
                MediaGateway mg1 = new MediaGateway(Guid.Empty, Guid.Empty) { Name = "mg-a" };
                MediaGateway mg2 = new MediaGateway(Guid.Empty, Guid.Empty) { Name = "mg-b" };
                // The response must carry both gateways as MediaGateway objects in the order sent,
                // and mg1.Uuid is filled in by then.
                RequestObj res = s.Input.Send(REQ_TYPE.CMD_ADD, SUB_REQ_TYPE.ADD_MEDIA_GATEWAY, mg1, mg2);
                Assert.Equal(new[] { "mg-a", "mg-b" }, res.m_lstData.Select(o => o.Name).ToArray());
                Assert.All(res.m_lstData, o => Assert.IsType<MediaGateway>(o));
                Assert.Contains(s.Reload().m_lstData, o => o is MediaGateway && o.Uuid == mg1.Uuid);

                // A gateway in the DataCenter whose DDNS setting changed gets its DDNS record first.
                mg2.Name = "mg-b2";
                mg2.NetInfo.m_bUseDdns = true;
                mg2.NetInfo.m_strDdnsID = "mg-b.ddns";
                // Address and port lists are indexed by ADDRESS_TYPE; the IP_DDNS slot holds the
                // DDNS address and port.
                mg2.NetInfo.m_lstAddress[ADDRESS_TYPE.IP_DDNS] = "127.0.0.12";
                mg2.NetInfo.m_lstPort[ADDRESS_TYPE.IP_DDNS] = 8080;
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, 0, mg2).m_nResCode);
                // WaitOutput must see the DDNS PUT for mg2 with status 200 within 2000 ms.
                Assert.True(s.Server.WaitOutput("PUT /v2/components/" + mg2.Uuid + "/ddns/mediagateway -> 200", 2000));
                Assert.Contains(s.Reload().m_lstData, o => o is MediaGateway && o.Name == "mg-b2" && ((MediaGateway)o).NetInfo.m_strDdnsID == "mg-b.ddns");

                // Both gateways are deleted in one request, after which no MediaGateway remains in
                // the load.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_DELETE, 0, mg1, mg2).m_nResCode);
                Assert.DoesNotContain(s.Reload().m_lstData, o => o is MediaGateway);
            }
        }

        [Fact]
        public void LayoutAssignAndOrderingAreStored()
        {
            using (Session s = new Session())
            {
                Guid groupUid = s.Reload().m_lstData.OfType<UserGroup>().First().Uuid;
                Layout layout = new Layout { ParentUuid = Guid.NewGuid(), Name = "shared" };
                s.Input.Send(REQ_TYPE.CMD_ADD, 0, layout);

                // The info's Uuid is the user group, and the layout is assigned with that group as
                // parent node.
                LayoutTableInfo info = new LayoutTableInfo { Uuid = groupUid, Operation = LayoutTableInfo.OPERATION.ADD };
                info.LayoutAssignList.Add(new LayoutTableInfo.LayoutAssignInfo { NodeGuid = layout.Uuid, ParentNodeGuid = groupUid });
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.UPDATE_LAYOUT_ASSIGN, info).m_nResCode);
                // The stored LayoutTable's m_dicNode is keyed by layout UUID, and its entry
                // records the group as parent.
                Assert.Equal(groupUid, s.Reload().m_lstData.OfType<LayoutTable>().Single().m_dicNode[layout.Uuid].m_ParentUuid);

                // Sending the same info with DEL removes the assignment, leaving m_dicNode empty.
                info.Operation = LayoutTableInfo.OPERATION.DEL;
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.UPDATE_LAYOUT_ASSIGN, info).m_nResCode);
                Assert.Empty(s.Reload().m_lstData.OfType<LayoutTable>().Single().m_dicNode);

                Site root = s.Reload().m_lstData.OfType<Site>().First();
                // Orderings are added with numbers 2 then 1; the check after reload expects 2, 1,
                // so they are stored in list order, not sorted.
                root.m_lstOrdering.Add(new Site.Ordering { m_nDeviceID = Guid.NewGuid(), m_nOrderingNumber = 2 });
                root.m_lstOrdering.Add(new Site.Ordering { m_nDeviceID = Guid.NewGuid(), m_nOrderingNumber = 1 });
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.COMPONENT_ORDER, root).m_nResCode);
                Site loaded = s.Reload().m_lstData.OfType<Site>().Single(x => x.Uuid == root.Uuid);
                Assert.Equal(new uint[] { 2, 1 }, loaded.m_lstOrdering.Select(o => o.m_nOrderingNumber).ToArray());
            }
        }

        [Fact]
        public void CameraPresetsAreStoredAndReadAndLightIsSwitched()
        {
            using (Session s = new Session())
            {
                Recorder recorder = new Recorder(Guid.Empty, Guid.Empty, 0) { Name = "nvr" };
                s.Input.Send(REQ_TYPE.CMD_ADD, 0, recorder);
                Camera cam = new Camera(Guid.Empty, recorder.Uuid) { Name = "ptz" };
                s.Input.Send(REQ_TYPE.CMD_ADD, 0, cam);
                // The recorder and camera are also added to s.Center directly before the PTZ
                // requests below.
                s.Center.AddObjects(new List<BaseObj> { recorder, cam });

                PtzCtrl update = new PtzCtrl { Uuid = cam.Uuid, m_nCommand = PTZ_COMMAND.PTZ_CGI, m_nAction = PTZ_ACTION.CGI_UPDATE_CAMERA_PRESET };
                update.m_lstItem.Add(new PtzCtrl.ListItem { m_nIndex = 1, m_strName = "home" });
                update.m_lstItem.Add(new PtzCtrl.ListItem { m_nIndex = 2, m_strName = "gate" });
                // Two presets are stored with indexes 1 and 2; the CGI_GET_CAMERA_PRESET read
                // expects their names back as home, gate.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_PTZ, 0, update).m_nResCode);

                PtzCtrl get = new PtzCtrl { Uuid = cam.Uuid, m_nCommand = PTZ_COMMAND.PTZ_CGI, m_nAction = PTZ_ACTION.CGI_GET_CAMERA_PRESET };
                RequestObj res = s.Input.Send(REQ_TYPE.CMD_PTZ, 0, get);
                Assert.Equal(new[] { "home", "gate" }, ((PtzCtrl)res.m_lstData.Single()).m_lstItem.Select(i => i.m_strName).ToArray());

                // An action no case handles is still answered, the request untouched.
                PtzCtrl other = new PtzCtrl { Uuid = cam.Uuid, m_nCommand = PTZ_COMMAND.PTZ_CGI, m_nAction = (PTZ_ACTION)99 };
                // Assert.Same requires the response to hold the very object sent, not a copy.
                Assert.Same(other, s.Input.Send(REQ_TYPE.CMD_PTZ, 0, other).m_lstData.Single());

                // Light control with status 1 must reach the server as a PUT on the device's light
                // path.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_LIGHT_CONTROL, 0, new AlarmOutCtrl { Uuid = cam.Uuid, m_nStatus = 1 }).m_nResCode);
                Assert.True(s.Server.WaitOutput("PUT /V1/Device/" + cam.Uuid + "/light -> 200", 2000));

                // A preset group is stored as a preset group only.
                PresetGroupCtrl group = new PresetGroupCtrl { Uuid = Guid.NewGuid() };
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_UPDATE, SUB_REQ_TYPE.FB_PRESET_GROUP, group).m_nResCode);
                Assert.True(s.Server.WaitOutput("PUT /V1/Domain/PresetGroup/" + group.Uuid + " -> 200", 2000));
                // No request on the PresetGroupCtrl path may appear within 1000 ms.
                Assert.False(s.Server.WaitOutput("/V1/Domain/PresetGroupCtrl/", 1000));
            }
        }

        [Fact]
        public void ConfigurationIsExportedAndImportedWithProgress()
        {
            using (Session s = new Session())
            {
                Site site = new Site(Guid.Empty, s.Center.GetAllSiteTable().First().Uuid) { Name = "exported" };
                s.Input.Send(REQ_TYPE.CMD_ADD, 0, site);
                string strFile = Path.Combine(TempDir(), "config.json");

                // Export answers three times with the same command: PROGRESS, then data with
                // progress 100, then SUCCESS. The waits take them in that arrival order.
                RequestObj first = s.Input.Send(REQ_TYPE.CMD_CONFIG_EXPORT, 0, new CfgExport { m_strFileName = strFile });
                RequestObj second = s.Input.WaitResponse(REQ_TYPE.CMD_CONFIG_EXPORT);
                RequestObj last = s.Input.WaitResponse(REQ_TYPE.CMD_CONFIG_EXPORT);
                Assert.Equal(RES_CODE.PROGRESS, first.m_nResCode);
                Assert.Equal(100u, ((CfgExport)second.m_lstData[0]).m_nProgress);
                Assert.Equal(RES_CODE.SUCCESS, last.m_nResCode);
                // The exported file must contain the site added above.
                Assert.Contains("exported", File.ReadAllText(strFile));

                // The site is deleted before import, so its return after the import shows the
                // import restored it.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_DELETE, 0, site).m_nResCode);
                Assert.Equal(RES_CODE.PROGRESS, s.Input.Send(REQ_TYPE.CMD_CONFIG_IMPORT, 0, new CfgImport { m_strFileName = strFile }).m_nResCode);
                Assert.Equal(100u, ((CfgImport)s.Input.WaitResponse(REQ_TYPE.CMD_CONFIG_IMPORT).m_lstData[0]).m_nProgress);
                Assert.Equal(RES_CODE.SUCCESS, s.Input.WaitResponse(REQ_TYPE.CMD_CONFIG_IMPORT).m_nResCode);
                Assert.Contains(s.Reload().m_lstData, o => o.Uuid == site.Uuid);
            }
        }

        [Fact]
        public void FilesAreUploadedAndDownloadedAndTheDatabaseIsReset()
        {
            using (Session s = new Session())
            {
                string strDir = TempDir();
                File.WriteAllText(Path.Combine(strDir, "a.wav"), "sound-a");
                File.WriteAllText(Path.Combine(strDir, "b.wav"), "sound-b");
                FileManageCtrl up = new FileManageCtrl();
                up.m_lstFile.Add(new FileManageCtrl.FileItem { m_nFileType = FILE_TYPE.EVENT_ACTION_BROADCAST_FILE, m_strFilePath = strDir, m_strFileName = "a.wav" });
                up.m_lstFile.Add(new FileManageCtrl.FileItem { m_nFileType = FILE_TYPE.EVENT_ACTION_BROADCAST_FILE, m_strFilePath = strDir, m_strFileName = "b.wav" });
                // A successful upload writes a non-zero m_nIndex into each item sent.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_FILE_UPLOAD, 0, up).m_nResCode);
                Assert.All(up.m_lstFile, f => Assert.NotEqual(0u, f.m_nIndex));

                // A file that cannot be read fails the upload, though a later one goes through.
                FileManageCtrl partly = new FileManageCtrl();
                partly.m_lstFile.Add(new FileManageCtrl.FileItem { m_nFileType = FILE_TYPE.EVENT_ACTION_BROADCAST_FILE, m_strFilePath = strDir, m_strFileName = "none.wav" });
                partly.m_lstFile.Add(new FileManageCtrl.FileItem { m_nFileType = FILE_TYPE.EVENT_ACTION_BROADCAST_FILE, m_strFilePath = strDir, m_strFileName = "b.wav" });
                // The missing none.wav makes the result anything but RES_OK, even with b.wav after
                // it.
                Assert.NotEqual(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_FILE_UPLOAD, 0, partly).m_nResCode);

                string strOut = TempDir();
                FileManageCtrl down = new FileManageCtrl();
                down.m_lstFile.Add(new FileManageCtrl.FileItem { m_nFileType = FILE_TYPE.EVENT_ACTION_BROADCAST_FILE, m_strFilePath = strOut, m_strFileName = "a.wav" });
                down.m_lstFile.Add(new FileManageCtrl.FileItem { m_nFileType = FILE_TYPE.EVENT_ACTION_BROADCAST_FILE, m_strFilePath = strOut, m_strFileName = "b.wav" });
                // Download writes each known file under its name into m_strFilePath, here strOut.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_FILE_DOWNLOAD, 0, down).m_nResCode);
                Assert.Equal("sound-a", File.ReadAllText(Path.Combine(strOut, "a.wav")));
                Assert.Equal("sound-b", File.ReadAllText(Path.Combine(strOut, "b.wav")));

                // A name the server does not know has index 0 and is skipped.
                FileManageCtrl missing = new FileManageCtrl();
                missing.m_lstFile.Add(new FileManageCtrl.FileItem { m_nFileType = FILE_TYPE.EVENT_ACTION_BROADCAST_FILE, m_strFilePath = strOut, m_strFileName = "c.wav" });
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_FILE_DOWNLOAD, 0, missing).m_nResCode);
                Assert.Equal(0u, missing.m_lstFile[0].m_nIndex);
                Assert.False(File.Exists(Path.Combine(strOut, "c.wav")));

                Site site = new Site(Guid.Empty, s.Center.GetAllSiteTable().First().Uuid) { Name = "gone" };
                s.Input.Send(REQ_TYPE.CMD_ADD, 0, site);
                // A plain CMD_RESET posted with sub 0 returns -1; the SUB_CMD_APPLIANCE_ONLY reset
                // succeeds.
                Assert.Equal(-1, Post(s, Req(REQ_TYPE.CMD_RESET, 0)));
                Assert.Equal(RES_CODE.SUCCESS, s.Input.Send(REQ_TYPE.CMD_RESET, SUB_REQ_TYPE.SUB_CMD_APPLIANCE_ONLY).m_nResCode);
                // After the reset the service is started and the client logs in again, and the
                // site added before the reset must then be gone.
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_SERVICE_START, 0).m_nResCode);
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, s.Input.Send(REQ_TYPE.CMD_LOGIN, 0, s.LogIn(StandInServer.ADMIN_PW)).m_nResCode);
                Assert.DoesNotContain(s.Reload().m_lstData, o => o.Uuid == site.Uuid);
            }
        }

        [Fact]
        public void LogsAreInsertedQueriedConfirmedTransferredAndBackedUp()
        {
            using (Session s = new Session())
            {
                Log op = new Log(LOG_TYPE.LOG_OPR_START_ALL) { Uuid = Guid.NewGuid(), m_strLogMsg = "start" };
                Log sys = new Log(LOG_TYPE.ERROR) { Uuid = Guid.NewGuid(), m_strDescription = "disk" };
                // One insert carries a user-operation log and an error log; the server must see
                // one PUT on the user log path and one on the cms path.
                Assert.Equal(0, Post(s, Req(REQ_TYPE.CMD_LOG_INSERT, 0, op, sys)));
                Assert.True(s.Server.WaitOutput("PUT /V1/Log/user/", 2000));
                Assert.True(s.Server.WaitOutput("PUT /V1/Log/cms/", 2000));
                // LOG_UNKNOWN stops the batch: the logs after it are not sent.
                Log late = new Log(LOG_TYPE.ERROR) { Uuid = Guid.NewGuid(), m_strDescription = "late" };
                // Request returns int, so FAILURE is cast for the comparison.
                Assert.Equal((int)RES_CODE.FAILURE, Post(s, Req(REQ_TYPE.CMD_LOG_INSERT, 0, new Log(LOG_TYPE.LOG_UNKNOWN), late)));

                // The window spans one hour on either side of now, enough to include the logs just
                // inserted.
                LogQuery query = new LogQuery { m_tStart = DateTime.Now.AddHours(-1), m_tEnd = DateTime.Now.AddHours(1) };
                RequestObj res = s.Input.Send(REQ_TYPE.CMD_LOG_QUERY, 0, query);
                Assert.Equal(RES_CODE.RES_OK, res.m_nResCode);
                // The operation log's message "start" comes back as its m_strDescription; sorting
                // makes the result order irrelevant.
                Assert.Equal(new[] { "disk", "start" }, ((LogQuery)res.m_lstData[0]).m_lstLog.Select(l => l.m_strDescription).OrderBy(x => x).ToArray());

                Log confirm = new Log(LOG_TYPE.ERROR) { Uuid = sys.Uuid, m_nStatus = CONFIRM_STATUS.CONFIRM };
                res = s.Input.Send(REQ_TYPE.CMD_LOG_UPDATE, 0, confirm);
                // Confirming sets m_tConfirmTime on the returned log, expected within the last
                // minute.
                Assert.True(((Log)res.m_lstData[0]).m_tConfirmTime > DateTime.Now.AddMinutes(-1));
                Log transfer = new Log(LOG_TYPE.ERROR) { Uuid = op.Uuid, m_nStatus = CONFIRM_STATUS.CMS_WAIT };
                // A CMS_WAIT status starts a transfer, seen as a PUT on the transfer path for op's
                // UUID.
                Assert.NotNull(s.Input.Send(REQ_TYPE.CMD_LOG_UPDATE, 0, transfer));
                Assert.True(s.Server.WaitOutput("PUT /V1/Log/transfer/" + op.Uuid + " -> 200", 2000));

                string strDir = TempDir();
                File.WriteAllText(Path.Combine(strDir, "log.txt"), "log-lines");
                FileManageCtrl up = new FileManageCtrl();
                up.m_lstFile.Add(new FileManageCtrl.FileItem { m_nFileType = FILE_TYPE.Log_FILE, m_strFilePath = strDir, m_strFileName = "log.txt" });
                // The uploaded Log_FILE is the file the backup below copies, found by
                // m_strLogBackupFileName.
                s.Input.Send(REQ_TYPE.CMD_FILE_UPLOAD, 0, up);
                string strBackup = Path.Combine(TempDir(), "backup.txt");
                LogQuery backup = new LogQuery { m_strLogBackupFilePath = strBackup, m_strLogBackupFileName = "log.txt" };
                // m_strLogBackupFilePath is the full target path, file name included, and the file
                // must hold the uploaded text.
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_LOG_BACKUP, 0, backup).m_nResCode);
                Assert.Equal("log-lines", File.ReadAllText(strBackup));
            }
        }
    }
}
