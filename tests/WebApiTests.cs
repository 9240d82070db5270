/*
 * Drives WebServiceManager directly against a StandInServer, without DataMan's request path. One
 * test inserts, reads back and deletes a site, and the other checks the codes for a wrong password
 * and for a port with no server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using DllDataMan;
using Xunit;

namespace Tests
{
    /// <summary>The web API through WebServiceManager against the stand-in.</summary>
    public class WebApiTests
    {
        private static WebServiceManager Connect(int nPort)
        {
            WebServiceManager manager = new WebServiceManager();
            manager.AddWebSession(DataMan.DEFAULT_SM_KEY);
            manager.SetWebServerInfo(DataMan.DEFAULT_SM_KEY, "127.0.0.1", nPort);
            return manager;
        }

        private static int LogIn(WebServiceManager manager, string strPassword)
        {
            // Every ref output is discarded, and only the return code, 0 on success, is used.
            string strUser = "", strGroup = "", strSite = "", strSession = "";
            uint nLock = 0, nPeriod = 0, nFail = 0, nStatus = 0, nFeature = 0, nCap = 0;
            return manager.LogInRequest(StandInServer.ADMIN_ID, strPassword, ref strUser, ref strGroup, ref strSite, ref nLock, ref nPeriod,
                                        "127.0.0.1", ref nFail, ref strSession, ref nStatus, ref nFeature, ref nCap);
        }

        [Fact]
        public void ARecordWrittenIsReadBackAndDeleted()
        {
            using (StandInServer server = new StandInServer())
            {
                WebServiceManager manager = Connect(server.Port);
                Assert.Equal(0, LogIn(manager, StandInServer.ADMIN_PW));
                Guid uid = Guid.Empty;
                Site site = new Site(Guid.NewGuid(), Guid.Empty);
                site.Name = "Lobby";

                Assert.Equal(0, manager.InsertSite(site, ref uid));
                // Single fails the test if the insert left no site named Lobby, or more than one.
                Site read = (Site)manager.SelectSiteList(DataMan.DEFAULT_SM_KEY).Single(s => s.Name == "Lobby");
                Assert.Equal(0, manager.DeleteUnit(read));
                Assert.DoesNotContain(manager.SelectSiteList(DataMan.DEFAULT_SM_KEY), s => s.Name == "Lobby");
            }
        }

        [Fact]
        public void LoginErrorsAndAServerThatIsDownGiveTheirCodes()
        {
            using (StandInServer server = new StandInServer())
            {
                Assert.Equal(401, LogIn(Connect(server.Port), "wrong"));
            }
            // The server is already disposed here; port 1 is expected to have no listener, so
            // login gives 1091 and an insert gives the adaptor's network error.
            WebServiceManager down = Connect(1);
            Guid uid = Guid.Empty;
            Assert.Equal(1091, LogIn(down, StandInServer.ADMIN_PW));
            Assert.Equal(AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR, down.InsertSite(new Site(Guid.NewGuid(), Guid.Empty), ref uid));
        }
    }
}
