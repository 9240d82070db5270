/*
 * Tests of the shared object model that need no server. A DataCenter built from one flat list
 * resolves parents, the nearest ancestor of a given type, and direct children. A SiteTable
 * attaches a node added before its parent and deletes whole subtrees. XMLManager keeps login data
 * and layouts in a file that each new instance reads again. ObjConverter carries recorders,
 * cameras and sensors through JSON stub models and back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.XMLManagerImpls;
using DllDataMan;
using Newtonsoft.Json;
using WebServiceStubDll;
using Xunit;

namespace Tests
{
    /// <summary>The rules the other tests rest on: DataCenter and SiteTable lookups, the local XML file, the conversions.</summary>
    public class CommonLibTests
    {
        /// <summary>
        /// Ids made once per class load and shared by all four tests; each test builds its own
        /// objects from them, so only the ids are shared between tests.
        /// </summary>
        private static readonly Guid MGMT = Guid.NewGuid(), SITE = Guid.NewGuid(), SUBSITE = Guid.NewGuid(), REC = Guid.NewGuid(), CAM = Guid.NewGuid();

        [Fact]
        public void DataCenterFindsChannelsByParentLinks()
        {
            DataCenter center = new DataCenter();
            SiteTable table = new SiteTable(SITE, MGMT);
            // The list mixes a null entry and a SiteTable in with the channels, and AddObjects is
            // expected to accept both. The second Guid given to each constructor links the tree
            // Camera to Recorder to Site to ManagementServer.
            center.AddObjects(new List<BaseObj>
            {
                new ManagementServer(MGMT, Guid.Empty), new Site(SITE, MGMT), null,
                new Recorder(REC, SITE, 0), new Camera(CAM, REC), table,
            });

            Assert.Equal(REC, center.GetParentUuid(CAM));
            Assert.Equal(REC, center.GetParentChannel(CAM).Uuid);
            // FindParentChannel skips ancestors of other types up to the first one of the asked
            // type; the next line shows it gives null, not an exception, when no ancestor matches.
            Assert.Equal(MGMT, center.FindParentChannel(CAM, CHANNEL_TYPE.SERVER).Uuid);
            Assert.Null(center.FindParentChannel(CAM, CHANNEL_TYPE.MEDIA_GATEWAY));
            List<BaseUnit> subs = new List<BaseUnit>();
            // GetSubChannels fills the caller's list, and only the direct child CAM is expected in
            // it.
            center.GetSubChannels(REC, ref subs);
            Assert.Equal(CAM, Assert.Single(subs).Uuid);
            Assert.Same(table, center.GetSiteTable(SITE));
            Assert.Null(center.GetChannel(Guid.NewGuid()));
        }

        [Fact]
        public void SiteTableLinksLateParentsAndDeletesSubtrees()
        {
            SiteTable table = new SiteTable(SITE, MGMT);
            // The camera names SUBSITE as its parent before any SUBSITE node exists; adding the
            // Site afterwards must attach the waiting camera to it as a child.
            table.AddNode(CAM, SUBSITE, 0, CHANNEL_TYPE.CAMERA);
            table.AddNode(new Site(SUBSITE, SITE));

            Assert.Contains(table.GetNode(SUBSITE).m_lstChild, n => n.m_Uuid == CAM);
            // Deleting a node takes its subtree with it, so CAM goes too.
            table.DeleteNode(SUBSITE);
            Assert.Null(table.GetNode(SUBSITE));
            Assert.Null(table.GetNode(CAM));
        }

        [Fact]
        public void XmlManagerKeepsLoginInfoAndLayoutsAcrossInstances()
        {
            // A unique temp file keeps runs apart. Each step uses a new XMLManager, so every value
            // checked must come back from the file and not from a live object.
            string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            LogInInfo info = new LogInInfo();
            info.m_strAddress = "127.0.0.1";
            info.m_nPort = 8080;
            info.m_strID = "operator";
            info.m_IsSaveID = 1;
            new XMLManager(strFile).InsertLogInInfo(info);
            Layout layout = new Layout();
            layout.Uuid = Guid.NewGuid();
            layout.Name = "first";
            new XMLManager(strFile).InsertLayout(layout);
            layout.Name = "renamed";
            // A second insert with the same Uuid replaces the layout instead of adding another
            // one, so a single layout named renamed remains.
            new XMLManager(strFile).InsertLayout(layout);

            XMLManager reread = new XMLManager(strFile);
            LogInInfo saved = reread.GetLogInInfo();
            Assert.Equal("operator", saved.m_strID);
            // The port and the save flag come back as unsigned values, hence the u suffixes.
            Assert.Equal(8080u, saved.m_nPort);
            Assert.Equal(1u, saved.m_IsSaveID);
            Assert.Equal("renamed", Assert.Single(reread.SelectLayoutList()).Name);
            reread.DeleteLayout(layout.Uuid);
            Assert.Empty(new XMLManager(strFile).SelectLayoutList());
            File.Delete(strFile);
        }

        [Fact]
        public void RecorderAndItsChannelsSurviveTheWireConversion()
        {
            Recorder recorder = new Recorder(REC, SITE, 0);
            recorder.Name = "NVR";
            Camera camera = new Camera(CAM, REC);
            camera.Name = "Door";
            Sensor sensor = new Sensor(Guid.NewGuid(), REC);

            // Each object goes to its stub, then to JSON and back through Newtonsoft, as it would
            // over the wire, before it is converted back.
            ComponentStubModel recStub = JsonConvert.DeserializeObject<ComponentStubModel>(JsonConvert.SerializeObject(ObjConverter.convert(recorder)));
            ChannelStubModel camStub = JsonConvert.DeserializeObject<ChannelStubModel>(JsonConvert.SerializeObject(ObjConverter.convert(camera)));
            ChannelStubModel senStub = JsonConvert.DeserializeObject<ChannelStubModel>(JsonConvert.SerializeObject(ObjConverter.convert(sensor)));

            Recorder back = ObjConverter.ConvertRecorder(recStub);
            Assert.Equal(REC, back.Uuid);
            Assert.Equal(SITE, back.ParentUuid);
            Assert.Equal("NVR", back.Name);
            // The stub keeps the channel type as its numeric code in a long.
            Assert.Equal((long)CHANNEL_TYPE.CAMERA, camStub.type);
            Assert.Equal((long)CHANNEL_TYPE.SENSOR, senStub.type);
            Camera camBack = ObjConverter.convertCamera(camStub);
            Assert.Equal(REC, camBack.ParentUuid);
            Assert.Equal("Door", camBack.Name);
            Assert.Equal(CHANNEL_TYPE.SENSOR, ObjConverter.convertSensor(senStub).ChannelType);
        }
    }
}
