/*
 * Exercises DataMan end to end: a service start and stop sent through ClientInput, the login and
 * full object load through Session, the LogInForm answered by Windows, and heartbeats. Every test
 * but the first builds a Session, which starts StandInServer, logs in and loads. Disposing the
 * Session logs out and kills the server. The load test changes the shared model through
 * BrokerAndSystemTests.SetModel, so it must put MGR back in a finally block, because tests run one
 * after another in the same process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using DllDataMan;
using Xunit;

namespace Tests
{
    /// <summary>The service, login, the full load, logout, heartbeat.</summary>
    public class ServiceAndLoginTests
    {
        [Fact]
        public void RequestThroughTheSystemSinkComesBackToTheRequestor()
        {
            // No StandInServer runs here, so DataMan over a fresh DataCenter has to answer the
            // service start and stop by itself.
            DataMan man = new DataMan(new DataCenter());
            ClientInput input = new ClientInput();
            Assert.Equal(0, man.AcceptInput(input));

            RequestObj res = input.Send(REQ_TYPE.CMD_SERVICE_START, 0);

            Assert.NotNull(res);
            Assert.Equal(RES_CODE.RES_OK, res.m_nResCode);
            Assert.NotNull(input.Send(REQ_TYPE.CMD_SERVICE_STOP, 0));
            // With ClientInput already attached, a further IManInput of type CUI_INTERFACE is
            // expected to be refused with -1.
            Assert.Equal(-1, man.AcceptInput(new CommonLib.IManager.IManInput(MAN_TYPE.CUI_INTERFACE)));
            man.Release();
        }

        [Fact]
        public void LoginLoadsTheUserGroupAndObjectsAndLogsOut()
        {
            using (Session s = new Session())
            {
                // Session's constructor has already loaded once into Center, so the first site
                // table's channel is found before this test reloads.
                Assert.NotNull(s.Center.GetChannel(s.Center.GetAllSiteTable().First().Uuid));
                RequestObj res = s.Reload();
                Assert.Contains(res.m_lstData, o => o is User && o.Name == StandInServer.ADMIN_ID);
                Assert.Contains(res.m_lstData, o => o is UserGroup);
                Assert.Contains(res.m_lstData, o => o is Site);
                Assert.Contains(res.m_lstData, o => o is ManagementServer);

                // The load of the VMC model keeps what loaded when a part fails: a malformed site
                // assignment costs the site part only.
                Guid root = new Guid("a0000000-0000-0000-0000-000000000003");
                // The model setting is global, which is why the finally below restores MGR even
                // when an assertion throws.
                BrokerAndSystemTests.SetModel(MODEL_TYPE.VMC);
                try
                {
                    BrokerAndSystemTests.Http(s.Server, "PUT", "/v2/sites/" + root + "/assign", "[{\"channelGuid\":\"bad\",\"channelType\":1,\"componentGuid\":\"bad\"}]");
                    Assert.Contains(s.Reload().m_lstData, o => o is LayoutTable);

                    // With no top site the site tables are still built, rooted at Guid.Empty, in
                    // either load; a channel of another kind adds nothing.
                    BrokerAndSystemTests.Http(s.Server, "DELETE", "/V1/Domain/Site/" + root);
                    // A new component with one channel of type 99 puts a channel of another kind
                    // into the next load.
                    Guid recorder = Guid.NewGuid(), channel = Guid.NewGuid();
                    BrokerAndSystemTests.Http(s.Server, "PUT", "/v2/components/" + recorder, "{\"guid\":\"" + recorder + "\",\"name\":\"nvr\"}");
                    BrokerAndSystemTests.Http(s.Server, "PUT", "/v2/components/" + recorder + "/channels/" + channel, "{\"guid\":\"" + channel + "\",\"type\":99,\"componentGuid\":\"" + recorder + "\"}");
                    res = s.Reload();
                    Assert.Contains(res.m_lstData, o => o is SiteTable && o.Uuid == Guid.Empty);
                    Assert.DoesNotContain(null, res.m_lstData);
                    BrokerAndSystemTests.SetModel(MODEL_TYPE.MGR);
                    Assert.Contains(s.Reload().m_lstData, o => o is SiteTable && o.Uuid == Guid.Empty);
                }
                finally
                {
                    BrokerAndSystemTests.SetModel(MODEL_TYPE.MGR);
                }
            }
        }
        [Fact]
        public void LoginWindowLogsInWithWhatIsTypedAndOpenLogInPreFillsIt()
        {
            using (Session s = new Session())
            {
                Assert.Equal(RES_CODE.RES_OK, s.Input.Send(REQ_TYPE.CMD_LOGOUT, 0).m_nResCode);
                // Send blocks while the modal form is open, so it runs on a thread of its own;
                // calling login() joins that thread and returns its RequestObj.
                Func<RequestObj> login = Windows.Start(() => s.Input.Send(REQ_TYPE.CMD_LOGIN, 0));
                // Cancelling still returns the fields as shown, so the pre-filled Address can be
                // checked, and the cancelled login answers NO_DATA.
                Assert.Equal("127.0.0.1", Windows.Answer<LogInForm>(false)["Address"]);
                Assert.Equal(RES_CODE.NO_DATA, login().m_nResCode);

                login = Windows.Start(() => s.Input.Send(REQ_TYPE.CMD_LOGIN, 0));
                Windows.Answer<LogInForm>(true, "ID", StandInServer.ADMIN_ID, "Password", "wrong");
                Assert.Equal(RES_CODE.RES_CODE_INVALID_PASSWORD, login().m_nResCode);

                login = Windows.Start(() => s.Input.Send(REQ_TYPE.CMD_LOGIN, 0));
                // Checking SaveID is expected to come back as m_IsSaveID == 1 in the LogInInfo of
                // the result.
                Windows.Answer<LogInForm>(true, "ID", StandInServer.ADMIN_ID, "Password", StandInServer.ADMIN_PW, "SaveID", "True");
                RequestObj res = login();
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, res.m_nResCode);
                Assert.Contains(res.m_lstData, o => o is User && o.Name == StandInServer.ADMIN_ID);
                Assert.Contains(res.m_lstData, o => o is LogInInfo && ((LogInInfo)o).m_IsSaveID == 1);
                s.Input.Send(REQ_TYPE.CMD_LOGOUT, 0);

                RequestObj open = new RequestObj();
                // The form is expected to show the ID and password from the LogInInfo in
                // open.m_lstData, which are read before OK is clicked; the outcome is checked on
                // open.m_nResCode.
                open.m_lstData.Add(s.LogIn(StandInServer.ADMIN_PW));
                Func<int> opened = Windows.Start(() => s.Man.Req_OpenLogIn(open));
                Dictionary<string, string> shown = Windows.Answer<LogInForm>(true);
                Assert.Equal(StandInServer.ADMIN_ID, shown["ID"]);
                Assert.Equal(StandInServer.ADMIN_PW, shown["Password"]);
                opened();
                Assert.Equal(RES_CODE.RES_CODE_SUCCESS, open.m_nResCode);
            }
        }

        [Fact]
        public void HeartbeatsKeepTheSessionAndAnEndedSessionLogsOut()
        {
            using (Session s = new Session())
            {
                // The heartbeat is seen only through the server's request log, with up to 20
                // seconds for the first successful one.
                Assert.True(s.Server.WaitOutput("/v2/sessions/heartbeat -> 200", 20000));
                // Once every session is dropped, the next heartbeat is expected to fail and raise
                // HEARTBEAT_FAIL with DATA_IS_NEEDED as its command.
                s.Server.BrokerCommand("endsessions");
                EventObj evt = s.Input.WaitEvent(e => e.m_nSubCommand == SUB_EVENT_TYPE.HEARTBEAT_FAIL, 20000);
                Assert.NotNull(evt);
                Assert.Equal(EVENT_TYPE.DATA_IS_NEEDED, evt.m_nCommand);
            }
        }
    }
}
