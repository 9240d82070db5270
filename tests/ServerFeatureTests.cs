/*
 * End-to-end tests of client requests against a local StandInServer. Each test opens a Session,
 * sends typed requests through its Input and checks the reply. Many tests also read or write the
 * server's stored records over its REST routes to see what the client sent, or to seed data. Ask
 * pairs Request with WaitResponse, Rejected checks requests that are refused without a reply, and
 * Server logs in on its own for raw HTTP access. Several tests call EndSessions and then expect
 * later requests to be answered with a non-success code.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using CommonLib;
using CommonLib.Control;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Device tests, licence, media gateway change and masks, announcements,
    /// health check, event types, SSL and LDAP, panorama.</summary>
    public class ServerFeatureTests
    {
        /// <summary>Sends a request as the client does; the response, or null when none comes.</summary>
        private static RequestObj Ask(Session s, REQ_TYPE nCommand, SUB_REQ_TYPE nSub, long nParam, params BaseObj[] data)
        {
            // The return code of Request is dropped here; the ten-second wait is for requests that
            // do get a reply.
            int nRet;
            return Ask(s, nCommand, nSub, nParam, new List<BaseObj>(data), out nRet, 10000);
        }

        private static RequestObj Ask(Session s, REQ_TYPE nCommand, SUB_REQ_TYPE nSub, long nParam, List<BaseObj> data, out int nRet, int nWaitMs)
        {
            RequestObj req = new RequestObj(nCommand, nSub);
            req.m_nParam = nParam;
            req.m_lstData = data;
            // Request gives its return code at once. The reply is then awaited by command type for
            // up to nWaitMs, and null means none arrived in that time.
            nRet = s.Input.Request(ref req);
            return s.Input.WaitResponse(nCommand, nWaitMs);
        }

        /// <summary>A request the code rejects before any server call: its return value, with no response.</summary>
        private static int Rejected(Session s, REQ_TYPE nCommand, List<BaseObj> data)
        {
            int nRet;
            // A 500 ms wait is enough because no reply is wanted, and the assertion fails if one
            // does come.
            Assert.Null(Ask(s, nCommand, 0, 0, data, out nRet, 500));
            return nRet;
        }

        /// <summary>Reads (strBody null) or writes a record of the stand-in in a session of its own.</summary>
        private static string Server(Session s, string strMethod, string strRoute, string strBody = null)
        {
            string strBase = "http://127.0.0.1:" + s.Server.Port;
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                // Logs in to the REST API as the admin account. The session token from the reply
                // goes into the Session header of the actual call.
                string strLogin = client.UploadString(strBase + "/v2/sessions", "POST",
                    "{\"id\":\"" + StandInServer.ADMIN_ID + "\",\"password\":\"" + StandInServer.ADMIN_PW + "\"}");
                client.Headers["Session"] = (string)JObject.Parse(strLogin)["session"];
                try
                {
                    // GET downloads the record; any other method uploads the body, or an empty
                    // string when none is given.
                    return strMethod == "GET" ? client.DownloadString(strBase + strRoute) : client.UploadString(strBase + strRoute, strMethod, strBody ?? "");
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound)
                {
                    // A 404 becomes null so tests can assert that a record is absent; other HTTP
                    // errors still throw.
                    return null;
                }
            }
        }

        [Fact]
        public void PtzAuthorityEmailAndDdnsTestsAnswer()
        {
            using (Session s = new Session())
            {
                // Both cameras start at NO_DATA, so a SUCCESS afterwards shows that each item in
                // the reply was set by the handler.
                PtzAuthority cam1 = new PtzAuthority { Uuid = Guid.NewGuid(), m_resCode = RES_CODE.NO_DATA };
                PtzAuthority cam2 = new PtzAuthority { Uuid = Guid.NewGuid(), m_resCode = RES_CODE.NO_DATA };
                RequestObj res = Ask(s, REQ_TYPE.CMD_DEVICE_PAN_AUTHORITY_TEST, SUB_REQ_TYPE.GET_PTZ_AUTHORITY, 0, cam1, cam2);
                Assert.All(res.m_lstData.Cast<PtzAuthority>(), a => Assert.Equal(RES_CODE.SUCCESS, a.m_resCode));
                // A grant leaves an authority record for the camera on the server, and the release
                // below removes it, so the same read then finds nothing.
                Assert.NotNull(Server(s, "GET", "/V1/PTZ/" + cam2.Uuid + "/authority"));

                cam1.m_resCode = cam2.m_resCode = RES_CODE.NO_DATA;
                res = Ask(s, REQ_TYPE.CMD_DEVICE_PAN_AUTHORITY_TEST, SUB_REQ_TYPE.RELEASE_PTZ_AUTHORITY, 0, cam1, cam2);
                Assert.All(res.m_lstData.Cast<PtzAuthority>(), a => Assert.Equal(RES_CODE.SUCCESS, a.m_resCode));
                Assert.Null(Server(s, "GET", "/V1/PTZ/" + cam2.Uuid + "/authority"));

                // Another sub command touches no camera but is still answered.
                cam1.m_resCode = RES_CODE.NO_DATA;
                res = Ask(s, REQ_TYPE.CMD_DEVICE_PAN_AUTHORITY_TEST, SUB_REQ_TYPE.DDNS_TEST_VMS, 0, cam1);
                // The data come back unchanged and still hold NO_DATA.
                Assert.Equal(RES_CODE.NO_DATA, ((PtzAuthority)res.m_lstData[0]).m_resCode);

                Email email = new Email { Uuid = Guid.NewGuid(), Name = "smtp" };
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_DEVICE_EMAIL_TEST, 0, 0, email).m_nResCode);
                // A DdnsTest sent as email data is refused with no reply, and the return value is
                // DataMan.INVALID_SERVER.
                Assert.Equal(DllDataMan.DataMan.INVALID_SERVER, Rejected(s, REQ_TYPE.CMD_DEVICE_EMAIL_TEST, new List<BaseObj> { new DdnsTest() }));

                DdnsTest ddns = new DdnsTest { Uuid = Guid.NewGuid(), m_strAddress = "127.0.0.19", m_nPort = 80, m_strDdnsID = "cam.ddns" };
                res = Ask(s, REQ_TYPE.CMD_DEVICE_DDNS_TEST, SUB_REQ_TYPE.DDNS_TEST_VMS, 0, ddns);
                Assert.True(((DdnsTest)res.m_lstData[0]).m_bStatus);
                // The server keeps the body of the last DDNS test; its type and host fields show
                // which channel kind and host name the client sent.
                JObject sent = JObject.Parse(Server(s, "GET", "/V1/Test/DDNS"));
                Assert.Equal("CHANNEL_DDNS_VMS", (string)sent["type"]);
                Assert.Equal("cam.ddns", (string)sent["host"]);

                // Any other sub command tests the address as a CMS DDNS channel.
                ddns.m_bStatus = false;
                Assert.True(((DdnsTest)Ask(s, REQ_TYPE.CMD_DEVICE_DDNS_TEST, 0, 0, ddns).m_lstData[0]).m_bStatus);
                Assert.Equal("CHANNEL_DDNS_CMS", (string)JObject.Parse(Server(s, "GET", "/V1/Test/DDNS"))["type"]);
            }
        }

        [Fact]
        public void LicencesAreKeptButGrantNoCapability()
        {
            using (Session s = new Session())
            {
                // A new session starts with no licences stored.
                Assert.Empty(Ask(s, REQ_TYPE.CMD_GET_LICENSE, 0, 0).m_lstData);
                foreach (string strName in new[] { "Channels", "Transcoding" })
                {
                    License licence = new License { Uuid = Guid.NewGuid(), Name = strName };
                    Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_UPDATE_LICENSE, 0, 0, licence).m_nResCode);
                }

                RequestObj res = Ask(s, REQ_TYPE.CMD_GET_LICENSE, 0, 0);
                // Storage order is not part of the contract, so the names are sorted before they
                // are compared.
                Assert.Equal(new[] { "Channels", "Transcoding" }, res.m_lstData.Cast<License>().Select(l => l.Name).OrderBy(n => n));

                // Null data is refused before any call, with REQ_INVALIDATE_PARAM as the return
                // code.
                Assert.Equal((int)RES_CODE.REQ_INVALIDATE_PARAM, Rejected(s, REQ_TYPE.CMD_UPDATE_LICENSE, null));
                // A new login after the update still grants nothing.
                s.Input.Send(REQ_TYPE.CMD_LOGOUT, 0);
                Assert.Equal(RES_CODE.SUCCESS, s.Input.Send(REQ_TYPE.CMD_LOGIN, 0, s.LogIn(StandInServer.ADMIN_PW)).m_nResCode);
                // Capabilities stay off even with named licences stored and a fresh login.
                Assert.False(LicenseHandler.CheckActivation(LICENSE_CAP.TRANSCODING));
                Assert.False(LicenseHandler.CheckActivation(LICENSE_CAP.MULTI_SERVER));
            }
        }

        [Fact]
        public void MediaGatewayChangeAndCameraMaskRoundTrip()
        {
            using (Session s = new Session())
            {
                ChangeMediagatewayInfo change = new ChangeMediagatewayInfo { m_NewMediagatewayUuid = Guid.NewGuid() };
                Guid dev1 = Guid.NewGuid(), dev2 = Guid.NewGuid();
                change.ltDevice.Add(new ChangeMediagatewayInfo.DeviceInfo { m_DeviceUuid = dev1 });
                change.ltDevice.Add(new ChangeMediagatewayInfo.DeviceInfo { m_DeviceUuid = dev2 });
                // One request carries both devices, and the assign_device record for the new
                // gateway must name each device Uuid.
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_CHANGE_MEDIAGATEWAY, 0, 0, change).m_nResCode);
                string strSent = Server(s, "GET", "/v2/components/" + change.m_NewMediagatewayUuid + "/assign_device");
                Assert.Contains(dev1.ToString(), strSent);
                Assert.Contains(dev2.ToString(), strSent);

                CameraMask mask = new CameraMask { Uuid = Guid.NewGuid(), ParentUuid = Guid.NewGuid() };
                for (int i = 1; i <= 2; i++)
                {
                    // Both rectangles have a 640 by 480 original size and the same points, except
                    // the first X, which is 1 or 2. That X tells them apart on read-back and shows
                    // that their order is kept.
                    MaskRect rect = new MaskRect { sizeOrg = new Size(640, 480) };
                    rect.m_lstPoints.AddRange(new[] { new Point(i, 2), new Point(110, 2), new Point(110, 80), new Point(i, 80) });
                    mask.m_ltMask.Add(rect);
                }
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_UPDATE_CAMERA_MASK, 0, 0, mask).m_nResCode);

                CameraMask query = new CameraMask { Uuid = mask.Uuid, ParentUuid = mask.ParentUuid };
                CameraMask got = (CameraMask)Ask(s, REQ_TYPE.CMD_GET_CAMERA_MASK, 0, 0, query).m_lstData[0];
                Assert.Equal(new[] { 1, 2 }, got.m_ltMask.Select(m => m.m_lstPoints[0].X));
                Assert.Equal(new Size(640, 480), got.m_ltMask[1].sizeOrg);
                Assert.Equal(new Point(110, 80), got.m_ltMask[1].m_lstPoints[2]);

                // A stored mask of fewer than ten fields is dropped; no list at all is answered as an error.
                Server(s, "PUT", "/v2/components/" + mask.ParentUuid + "/channels/" + mask.Uuid + "/mask", "[\"1*2*3\",\"1*2*3*4*5*6*7*8*9*10\"]");
                got = (CameraMask)Ask(s, REQ_TYPE.CMD_GET_CAMERA_MASK, 0, 0, query).m_lstData[0];
                Assert.Equal(new Size(10, 9), got.m_ltMask.Single().sizeOrg);
                int nRet;
                // Null data still gets a reply, but its code is ERR_EXCEPTION_RESULT and not a
                // local rejection.
                Assert.Equal(RES_CODE.ERR_EXCEPTION_RESULT, Ask(s, REQ_TYPE.CMD_GET_CAMERA_MASK, 0, 0, null, out nRet, 10000).m_nResCode);

                // A mask the server refuses to give is answered with the failure.
                s.EndSessions();
                Assert.NotEqual(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_GET_CAMERA_MASK, 0, 0, query).m_nResCode);
            }
        }

        private static AnnouncementInfo NewAnnouncement(string strTitle, Guid group)
        {
            // One body entry and one user group are enough to check that the nested lists survive
            // the round trip.
            AnnouncementInfo info = new AnnouncementInfo { m_strAnnouncementTitle = strTitle, m_strAnnouncementDate = "2024-05-01" };
            info.m_ltAnnouncementObj.Add(new AnnouncementInfo.AnnounceObj { m_strAuthorID = "admin", m_strDescription = strTitle + " text" });
            info.m_AnnouncementGroup.m_ltUserGroupUUID.Add(group);
            return info;
        }

        private static List<AnnouncementInfo> Announcements(Session s, string strKeyword)
        {
            // A keyword query. The tests expect an empty keyword to match every announcement and
            // "moved" to match only the renamed one.
            AnnouncementQuery query = new AnnouncementQuery { m_nQueryType = ANNOUNCEMENT_QUERY_TYPE.ANNOUNCEMENT_QUERY_BY_KEY, m_strQueryKeyword = strKeyword };
            RequestObj res = Ask(s, REQ_TYPE.CMD_GET_ANNOUNCEMENT_OBJECT, 0, 0, query);
            Assert.Equal(RES_CODE.SUCCESS, res.m_nResCode);
            // Sorted by id because the order of the reply is not asserted.
            return res.m_lstData.Cast<AnnouncementInfo>().OrderBy(a => a.m_nAnnouncementID).ToList();
        }

        [Fact]
        public void AnnouncementsAddGetUpdateDelete()
        {
            using (Session s = new Session())
            {
                Guid group = Guid.NewGuid();
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_ADD_ANNOUNCEMENT_OBJECT, 0, 0, NewAnnouncement("Fire drill", group)).m_nResCode);
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_ADD_ANNOUNCEMENT_OBJECT, 0, 0, NewAnnouncement("Maintenance", group)).m_nResCode);

                List<AnnouncementInfo> lst = Announcements(s, "");
                // The server gives out ids 1 and 2 in the order the announcements were added.
                Assert.Equal(new uint[] { 1, 2 }, lst.Select(a => a.m_nAnnouncementID));
                Assert.Equal("Maintenance text", lst[1].m_ltAnnouncementObj.Single().m_strDescription);
                Assert.Equal(group, lst[1].m_AnnouncementGroup.m_ltUserGroupUUID.Single());

                lst[0].m_strAnnouncementTitle = "Fire drill moved";
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_UPDATE_ANNOUNCEMENT_OBJECT, 0, 0, lst[0]).m_nResCode);
                // The update is matched by id, so searching for the new title finds exactly the
                // changed announcement.
                Assert.Equal("Fire drill moved", Announcements(s, "moved").Single().m_strAnnouncementTitle);

                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_DELETE_ANNOUNCEMENT_OBJECT, 0, 0, lst[1]).m_nResCode);
                Assert.Equal(1u, Announcements(s, "").Single().m_nAnnouncementID);

                // An empty list for add and null data for get are both refused with no reply, and
                // both return REQUEST_FAIL_FROM_SERVER.
                Assert.Equal((int)RES_CODE.REQUEST_FAIL_FROM_SERVER, Rejected(s, REQ_TYPE.CMD_ADD_ANNOUNCEMENT_OBJECT, new List<BaseObj>()));
                Assert.Equal((int)RES_CODE.REQUEST_FAIL_FROM_SERVER, Rejected(s, REQ_TYPE.CMD_GET_ANNOUNCEMENT_OBJECT, null));
            }
        }

        [Fact]
        public void HealthCheckAnswersOnlyWhenAsynchronous()
        {
            using (Session s = new Session())
            {
                // Stores disk health data on the server; cpu gets none.
                Server(s, "PUT", "/V1/HealthCheck/disk", "{\"free\":42}");
                HealthcheckInfo disk = new HealthcheckInfo { m_type = "disk", m_Loction = "rack 1", m_strHealthInfo = "old" };
                // Only the disk entry comes back. The cpu entry, which has no stored data, is left
                // out when asked for alongside disk. The caller's location is kept, and the health
                // info is replaced by the stored JSON.
                RequestObj res = Ask(s, REQ_TYPE.CMD_GET_HEALTH_CHECK_INFO, 0, 0, disk, new HealthcheckInfo { m_type = "cpu" });
                HealthcheckInfo got = (HealthcheckInfo)res.m_lstData.Single();
                Assert.Equal("rack 1", got.m_Loction);
                Assert.Equal(42, (int)JObject.Parse(got.m_strHealthInfo)["free"]);

                res = Ask(s, REQ_TYPE.CMD_GET_HEALTH_CHECK_INFO, 0, 0, new HealthcheckInfo { m_type = "cpu" });
                // Asked for alone, cpu does come back, with empty health info.
                Assert.Equal("", ((HealthcheckInfo)res.m_lstData.Single()).m_strHealthInfo);

                int nRet;
                // With nParam 1 the same request gets no reply within 500 ms.
                Assert.Null(Ask(s, REQ_TYPE.CMD_GET_HEALTH_CHECK_INFO, 0, 1, new List<BaseObj> { disk }, out nRet, 500));
            }
        }

        private static List<EventInfo> EventTypes(Session s)
        {
            RequestObj req = new RequestObj(REQ_TYPE.CMD_GET_EVENTTABLE, 0);
            // The event table comes back in req.m_lstData right after Request returns, so no
            // WaitResponse is needed.
            Assert.Equal((int)RES_CODE.SUCCESS, s.Input.Request(ref req));
            return ((EventTable)req.m_lstData.Single()).GetList();
        }

        private static EventTable Table(params LOG_TYPE[] types)
        {
            EventTable table = new EventTable();
            foreach (LOG_TYPE type in types)
                table.Add(new EventInfo { m_nLogType = type });
            return table;
        }

        [Fact]
        public void EventTypesAddGetUpdateDelete()
        {
            using (Session s = new Session())
            {
                // Both entries have type 0. The server must give them two distinct non-zero types
                // and write them back into the caller's table, which the next lines read.
                EventTable added = Table(0, 0);
                Ask(s, REQ_TYPE.CMD_ADD_EVENTTYPE, 0, 0, added);
                LOG_TYPE[] values = added.GetList().Select(e => e.m_nLogType).ToArray();
                Assert.Equal(2, values.Distinct().Count());
                Assert.DoesNotContain((LOG_TYPE)0, values);
                Assert.Equal(values.OrderBy(v => v), EventTypes(s).Select(e => e.m_nLogType).OrderBy(v => v));

                // After the update the server holds three types: the two assigned ones plus 77.
                Assert.NotNull(Ask(s, REQ_TYPE.CMD_UPDATE_EVENTTABLE, 0, 0, Table(values[0], values[1], (LOG_TYPE)77)));
                Assert.Equal(3, EventTypes(s).Count);

                // Deleting the first assigned type and 77 leaves only the second.
                Assert.NotNull(Ask(s, REQ_TYPE.CMD_DELETE_EVENTTYPE, 0, 0, Table(values[0], (LOG_TYPE)77)));
                Assert.Equal(values[1], EventTypes(s).Single().m_nLogType);

                // Null data for add gets no reply, yet its return code is SUCCESS.
                Assert.Equal((int)RES_CODE.SUCCESS, Rejected(s, REQ_TYPE.CMD_ADD_EVENTTYPE, null));

                // What the server refuses is answered with the failure.
                s.EndSessions();
                Assert.NotEqual(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_ADD_EVENTTYPE, 0, 0, Table(0)).m_nResCode);
                // Update fails the same way once the sessions have ended.
                Assert.NotEqual(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_UPDATE_EVENTTABLE, 0, 0, Table(values[1])).m_nResCode);
            }
        }

        private static uint SslOption(Session s)
        {
            RequestObj res = Ask(s, REQ_TYPE.CMD_GET_SSL_OPTION, 0, 0);
            Assert.Equal(RES_CODE.SUCCESS, res.m_nResCode);
            // The reply carries a single SSLInformation, whose option is returned.
            return ((SSLInformation)res.m_lstData.Single()).m_nOption;
        }

        [Fact]
        public void SslOptionAndManualLdapSync()
        {
            using (Session s = new Session())
            {
                // A new session starts at option 0.
                Assert.Equal(0u, SslOption(s));
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_UPDATE_SSL_OPTION, 0, 0, new SSLInformation { m_nOption = 2 }).m_nResCode);
                Assert.Equal(2u, SslOption(s));
                // An option the code does not know is not sent.
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_UPDATE_SSL_OPTION, 0, 0, new SSLInformation { m_nOption = 5 }).m_nResCode);
                Assert.Equal(2u, SslOption(s));
                // An empty list gets no reply and returns REQUEST_FAIL_FROM_SERVER.
                Assert.Equal((int)RES_CODE.REQUEST_FAIL_FROM_SERVER, Rejected(s, REQ_TYPE.CMD_UPDATE_SSL_OPTION, new List<BaseObj>()));

                BaseObj ldap1 = new BaseObj { Uuid = Guid.NewGuid(), Name = "ldap1" };
                BaseObj ldap2 = new BaseObj { Uuid = Guid.NewGuid(), Name = "ldap2" };
                // Both LDAP entries go in one request, and the server then holds a sync record for
                // each Uuid that contains its name.
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_DO_MANUAL_SYNC_LDAP, 0, 0, ldap1, ldap2).m_nResCode);
                Assert.Contains("ldap1", Server(s, "GET", "/V1/Domain/LDAP/" + ldap1.Uuid + "/sync"));
                Assert.Contains("ldap2", Server(s, "GET", "/V1/Domain/LDAP/" + ldap2.Uuid + "/sync"));
            }
        }

        [Fact]
        public void PanoramaAssignmentAndMap()
        {
            using (Session s = new Session())
            {
                PanoramaAssignInfo assign = new PanoramaAssignInfo { Uuid = Guid.NewGuid() };
                Guid cam1 = Guid.NewGuid(), cam2 = Guid.NewGuid();
                assign.m_lstPanoramaAssignCamInfo.Add(new PanoramaAssignInfo.PanoramaAssignCamInfo { m_BoxCamUuid = cam1 });
                assign.m_lstPanoramaAssignCamInfo.Add(new PanoramaAssignInfo.PanoramaAssignCamInfo { m_BoxCamUuid = cam2 });
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_UPDATE_PANORAMA_CAMERA_ASSIGN, 0, 0, assign).m_nResCode);

                RequestObj res = Ask(s, REQ_TYPE.CMD_GET_PANORAMA_CAMERA_ASSIGN, 0, 0, new PanoramaAssignInfo { Uuid = assign.Uuid });
                // The camera order from the update is kept.
                Assert.Equal(new[] { cam1, cam2 }, ((PanoramaAssignInfo)res.m_lstData.Single()).m_lstPanoramaAssignCamInfo.Select(c => c.m_BoxCamUuid));

                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_DELETE_PANORAMA_CAMERA_ASSGN, 0, 0, assign).m_nResCode);
                res = Ask(s, REQ_TYPE.CMD_GET_PANORAMA_CAMERA_ASSIGN, 0, 0, new PanoramaAssignInfo { Uuid = assign.Uuid });
                // After the delete the query still returns one object, with an empty camera list.
                Assert.Empty(((PanoramaAssignInfo)res.m_lstData.Single()).m_lstPanoramaAssignCamInfo);

                string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(strDir);
                // Four arbitrary bytes serve as the map; the download must give back exactly these
                // bytes.
                File.WriteAllBytes(Path.Combine(strDir, "map.png"), new byte[] { 1, 2, 3, 250 });
                PanoramaMapInfo map = new PanoramaMapInfo { Uuid = assign.Uuid, m_strMapFilePath = Path.Combine(strDir, "map.png") };
                // Update uploads the file named by m_strMapFilePath for this panorama Uuid.
                Assert.Equal(RES_CODE.SUCCESS, Ask(s, REQ_TYPE.CMD_UPDATE_PANORAMA_MAP, 0, 0, map).m_nResCode);

                PanoramaMapInfo copy = new PanoramaMapInfo { Uuid = assign.Uuid, m_strMapFilePath = Path.Combine(strDir, "copy.png") };
                // Get writes the stored map to the path given in the query object and marks the
                // reply valid.
                res = Ask(s, REQ_TYPE.CMD_GET_PANORAMA_MAP, 0, 0, copy);
                Assert.True(((PanoramaMapInfo)res.m_lstData.Single()).m_bIsValid);
                Assert.Equal(new byte[] { 1, 2, 3, 250 }, File.ReadAllBytes(copy.m_strMapFilePath));

                // A panorama without a map is answered with code 0 and marked invalid.
                copy.Uuid = Guid.NewGuid();
                res = Ask(s, REQ_TYPE.CMD_GET_PANORAMA_MAP, 0, 0, copy);
                Assert.Equal(RES_CODE.SUCCESS, res.m_nResCode);
                Assert.False(((PanoramaMapInfo)res.m_lstData.Single()).m_bIsValid);
                // Removes the temp directory with both map files.
                Directory.Delete(strDir, true);
            }
        }
    }
}
