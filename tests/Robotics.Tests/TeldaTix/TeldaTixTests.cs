/*
 * Runs the static vision client (Engine) and monitor (Monitor) against a StandInEngine on
 * loopback, shared through an xUnit collection fixture that starts the engine and connects the
 * monitor once. Because both clients are static, the collection runs apart from other tests, and
 * each test's Dispose resets the static switches and callbacks. Client tests load and run jobs,
 * then check the returned command lists and the XML results raised through VisionTaskEvent.
 * Monitor tests request task and tap lists and read each tap's data after a run, converted to the
 * monitor's distance unit. A last class checks DataContainer's type gate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using TeldaTix;
using UICommon;
using VisionEngine;
using Xunit;
using R = TeldaTix.SOLLAREN_VISION_TASK_RESULTS;
using Engine = TeldaTix.SOLLARENVisionEngine;
using Monitor = TeldaTix.SOLLARENVisionMonitor;

namespace Robotics.Tests.TeldaTix
{
    /// <summary>
    /// The stand-in engine on free loopback ports (100 bits per mm), with the client and the
    /// monitor connected to it; the client classes are static, so their tests share it one at a time.
    /// </summary>
    public sealed class StandInEngineFixture : IDisposable
    {
        /// <summary>
        /// Jobs come from a folder next to the test binaries; at the stated 100 bits per mm, 1000
        /// workspace units are 10 mm.
        /// </summary>
        public readonly StandInEngine StandIn = new StandInEngine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "jobs"), 0, 0, 100);

        public StandInEngineFixture()
        {
            StandIn.Start();
            // The statics must point at the engine's ports before StartEngine and ConnectToEngine
            // are called.
            Engine.HostAddress = Monitor.HostAddress = "127.0.0.1";
            Engine.PortNumber = StandIn.EnginePort;
            Monitor.PortNumber = StandIn.MonitorPort;
            Engine.TimeOutPeriod = Monitor.TimeOutPeriod = Waits.HangBoundMs;
            Assert.True(Engine.StartEngine());
            Assert.True(Monitor.ConnectToEngine());
        }

        public void Dispose()
        {
            Monitor.DisconnectFromEngine();
            Engine.ShutdownEngine();
            // The ports go back to fixed values, so later users of the statics do not keep this
            // run's ports.
            Engine.PortNumber = 22222;
            Monitor.PortNumber = 11111;
            StandIn.Stop();
        }
    }

    /// <summary>
    /// DisableParallelization keeps these tests from running alongside other collections, since
    /// they all drive the same static clients.
    /// </summary>
    [CollectionDefinition("TeldaTix engine", DisableParallelization = true)]
    public class TeldaTixEngineCollection : ICollectionFixture<StandInEngineFixture>
    {
    }

    [Collection("TeldaTix engine")]
    public class TeldaTixTests : IDisposable
    {
        private readonly StandInEngineFixture _fixture;

        public TeldaTixTests(StandInEngineFixture fixture)
        {
            _fixture = fixture;
        }

        // Puts back the static settings the tests change.
        public void Dispose()
        {
            // Restricted goes back to true, the value the load and run tests expect at their
            // start.
            Engine.Restricted = true;
            Engine.GlobalizeResults = false;
            Engine.VisionTaskEvent = null;
            Engine.ConnectionToEngineWasLostEvent = null;
            Engine.DistanceUnits = Monitor.DistanceUnits = SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE;
            Monitor.NotifyEvent = null;
            Monitor.TimeOutPeriod = Waits.HangBoundMs;
        }

        // A connection's BackgroundWorker counts as an open operation of xunit's test context,
        // which would then wait for it forever: connections made in a test are made without it.
        static void WithoutTestContext()
        {
            SynchronizationContext.SetSynchronizationContext(null);
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms for about the hang bound and then asserts once more, so a timeout
            // fails on the condition's final value; a 5000 ms bound would allow up to 100 polls.
            for (int i = 0; i < Waits.HangBoundMs / 50 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        [Fact]
        public void StartConnectsWithoutAnInstallKeyAndShutdownLeavesEveryCallNotRunning()
        {
            WithoutTestContext();
            // StartEngine still returns true while the fixture's connection is up.
            Assert.True(Engine.StartEngine());
            bool lost = false;
            Engine.ConnectionToEngineWasLostEvent = (s, e) => lost = true;
            Engine.ShutdownEngine();
            // The shutdown is seen through the lost-connection event, which the test polls for.
            WaitFor(() => lost);

            List<string> list = null;
            string text = "";
            Assert.Equal(R.SOLLAREN_VISION_ENGINENOTRUNNING, Engine.RequestVisionTaskList(ref list));
            Assert.Equal(R.SOLLAREN_VISION_ENGINENOTRUNNING, Engine.LoadVisionTask("Fiducials", ref text));
            Assert.Equal(R.SOLLAREN_VISION_ENGINENOTRUNNING, Engine.RunVisionTask("Fiducials"));
            Assert.Equal(R.SOLLAREN_VISION_ENGINENOTRUNNING, Engine.RequestVisionEngineStatus(ref text));
            Assert.Equal(R.SOLLAREN_VISION_ENGINENOTRUNNING, Engine.RunQuickCameraCalibration("CameraCal", ref text));
            Assert.Equal(R.SOLLAREN_VISION_ENGINENOTRUNNING, Engine.ReleaseHardware("Cam1", "Head1"));

            // Restarting leaves the engine running for the other tests, and both jobs are listed
            // again.
            Assert.True(Engine.StartEngine());
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.RequestVisionTaskList(ref list));
            Assert.Equal(new[] { "CameraCal", "Fiducials" }, list);
        }

        [Fact]
        public void LoadRefusesRestrictedModeAndReturnsTheCommandListWithOffsets()
        {
            string commands = "";
            // The overload without a command list fails while Restricted is set and works once it
            // is cleared.
            Assert.Equal(R.SOLLAREN_VISION_FAILED, Engine.LoadVisionTask("Fiducials"));
            Engine.Restricted = false;
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.LoadVisionTask("Fiducials"));
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.LoadVisionTask("CameraCal", ref commands));
            // CameraCal's two images sit at -500 and 500 workspace units, which is ±5 mm at 100
            // bits per mm.
            Assert.Equal("<CommandList><Image X=\"-500\" Y=\"0\" IO=\"1\" /><Image X=\"500\" Y=\"0\" IO=\"2\" /></CommandList>", commands);

            Engine.DistanceUnits = SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS;
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.LoadVisionTask("Fiducials", ref commands, 1.5, -2, 0, 0));
            // In mm, the Fiducials image at 1000, 2000 units (10, 20 mm) moves by the offsets: 10
            // + 1.5 = 11.5 and 20 - 2 = 18.
            Assert.Equal("<CommandList><Image X=\"11.5\" Y=\"18\" IO=\"1\" /></CommandList>", commands);
            Assert.Equal(R.SOLLAREN_VISION_FAILED, Engine.LoadVisionTask("Missing", ref commands));
        }

        [Fact]
        public void LoadGetImageNamesTheNewJobAndImagesTheBoxCentre()
        {
            string newJob = "", commands = "";
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.LoadGetImageTask("Fiducials", ref newJob, ref commands, 0, 0, 10, 4));
            Assert.Equal("Fiducials_Image", newJob);
            // The image job is the source job's name with "_Image" appended, and its one image is
            // at (5, 2), the centre given by the arguments 0, 0, 10, 4.
            Assert.Equal("<CommandList><Image X=\"5\" Y=\"2\" IO=\"1\" /></CommandList>", commands);

            newJob = "Kept";
            Assert.Equal(R.SOLLAREN_VISION_FAILED, Engine.LoadGetImageTask("Missing", ref newJob, ref commands, 0, 0, 1, 1));
            // A failed load leaves the ref job name untouched.
            Assert.Equal("Kept", newJob);
        }

        [Fact]
        public void RunOverloadsReportTheirResultsThroughTheEvent()
        {
            List<string> events = new List<string>();
            // Results arrive through the event, so the list is locked against the test thread
            // reading it.
            Engine.VisionTaskEvent = (job, summary, results) => { lock (events) events.Add(summary + results); };
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.RunVisionTask("Fiducials"));
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.RunVisionTask("Fiducials", 1.5, -2, 0.5, 0));
            List<ImageLocation> moved = new List<ImageLocation> { new ImageLocation(7, 8, 1) };
            // Moved image locations are refused while Restricted is set.
            Assert.Equal(R.SOLLAREN_VISION_FAILED, Engine.RunVisionTask("Fiducials", moved));
            Engine.Restricted = false;
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.RunVisionTask("Fiducials", moved));
            // Even a failed run raises the event, carrying the failure text as its summary.
            Assert.Equal(R.SOLLAREN_VISION_FAILED, Engine.RunVisionTask("Missing"));

            WaitFor(() => { lock (events) return events.Count == 4; });
            Assert.Contains("<Result Name=\"Hole.X\" Type=\"double\" Value=\"1000\" />", events[0]);
            Assert.Contains("<Result Name=\"Hole.X\" Type=\"double\" Value=\"1002\" />", events[1]);
            Assert.Contains("<Result Name=\"Hole.Y\" Type=\"double\" Value=\"8\" />", events[2]);
            Assert.StartsWith("Failed: no job named Missing", events[3]);
        }

        [Fact]
        public void GlobalizeResultsWritesTheDoublesInTheCurrentCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture, defaultCulture = CultureInfo.DefaultThreadCurrentCulture;
            string results = null;
            Engine.VisionTaskEvent = (job, summary, r) => results = r;
            Engine.GlobalizeResults = true;
            try
            {
                // DefaultThreadCurrentCulture is set too, so threads without a culture of their
                // own also format in de-DE; finally restores both.
                CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.RunVisionTask("Fiducials", 1.5, 0, 0, 0));
                WaitFor(() => results != null);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentCulture = defaultCulture;
            }
            // Gap is 62.5 workspace units written with a comma, and Hole.X is 1000 + 1.5 = 1001.5.
            Assert.Contains("<Result Name=\"Gap.Value\" Type=\"double\" Value=\"62,5\" />", results);
            Assert.Contains("<Result Name=\"Hole.X\" Type=\"double\" Value=\"1001,5\" />", results);
        }

        [Fact]
        public void LoadSendsOffsetsAndBoundsInTheInvariantCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            string commands = "", imageCommands = "", newJob = "";
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.LoadVisionTask("Fiducials", ref commands, 1.5, 0, 0, 0));
                Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.LoadGetImageTask("Fiducials", ref newJob, ref imageCommands, 0, 0, 10.5, 4));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // Despite the de-DE culture, the command lists use "." decimals: 1000 + 1.5, and a
            // centre of 10.5 / 2 = 5.25.
            Assert.Equal("<CommandList><Image X=\"1001.5\" Y=\"2000\" IO=\"1\" /></CommandList>", commands);
            Assert.Equal("<CommandList><Image X=\"5.25\" Y=\"2\" IO=\"1\" /></CommandList>", imageCommands);
        }

        [Fact]
        public void QuickCalibrationHandsBackTheEngineSummary()
        {
            string summary = "", missing = "unchanged";
            // Running on a task lets Wait bound a hang instead of blocking the test thread.
            Task<R> run = Task.Run(() => Engine.RunQuickCameraCalibration("CameraCal", ref summary));
            Assert.True(run.Wait(Waits.HangBoundMs));
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, run.Result);
            Assert.Equal("Calibrated with CameraCal: 2 image(s) centred at (0, 0), 100 bits per mm", summary);
            Assert.Equal(R.SOLLAREN_VISION_FAILED, Engine.RunQuickCameraCalibration("Missing", ref missing));
            // A failed calibration leaves the ref summary unchanged.
            Assert.Equal("unchanged", missing);
        }

        [Fact]
        public void StatusDescribesTheEngineAndRecordsReleasedHardware()
        {
            string status = "";
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.ReleaseHardware("Cam1", "Head1"));
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.RequestVisionEngineStatus(ref status));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(status);
            // The count of 2 matches the two jobs in the task list, and the released pair is
            // recorded in the same status XML.
            Assert.Equal("2", doc.SelectSingleNode("/Status/Jobs/@Count").Value);
            Assert.NotNull(doc.SelectSingleNode("/Status/Released[@Hardware='Camera=Cam1;Scanhead=Head1']"));
        }

        [Fact]
        public void MonitorReconnectsWithTheHandshakeAndListsTasksAndTaps()
        {
            WithoutTestContext();
            SOLLARENDataContainer data = new SOLLARENDataContainer();
            // Disconnecting the fixture's connection returns true; afterwards data requests report
            // ENGINENOTRUNNING.
            Assert.True(Monitor.DisconnectFromEngine());
            Assert.Equal(R.SOLLAREN_VISION_ENGINENOTRUNNING, Monitor.RequestData("Fiducials", "Hole", 1, ref data));
            // Starting and stopping a listener on port 0 yields a loopback port with nothing
            // listening on it.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            closed.Stop();
            Monitor.PortNumber = ((IPEndPoint)closed.LocalEndpoint).Port;
            Monitor.TimeOutPeriod = 1000;
            // With a 1000 ms timeout the connect fails, and ReasonForFailure carries the timeout
            // text.
            Assert.False(Monitor.ConnectToEngine());
            Assert.Equal("Failed to connect, timed out.", Monitor.ReasonForFailure);
            Monitor.PortNumber = _fixture.StandIn.MonitorPort;
            Assert.True(Monitor.ConnectToEngine());

            List<string> jobs = null;
            List<Pair<string, DataTypeEnum>> taps = null;
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Monitor.RequestVisionTaskList(ref jobs));
            Assert.Equal(new[] { "CameraCal", "Fiducials" }, jobs);
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Monitor.RequestVisionTaskTapList("Fiducials", ref taps));
            // Taps come in the job's order, each with its data type.
            Assert.Equal("Image_0:eFlatImage Count:eInt Gap:eDbl Edge:eLine Hole:eCircle Mark:eCross Center:ePt2d Pattern:ePrs Origin:eORS",
                         string.Join(" ", taps.Select(t => t.First + ":" + t.Second)));
        }

        [Fact]
        public void MonitorTapListsAreTheCallersOwnAndAFailedRequestFails()
        {
            List<Pair<string, DataTypeEnum>> fiducials = null, calibration = null;
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Monitor.RequestVisionTaskTapList("Fiducials", ref fiducials));
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Monitor.RequestVisionTaskTapList("CameraCal", ref calibration));
            // The failed request must leave calibration as it was, since the check below still
            // finds Dot_0 and Dot_1.
            Assert.Equal(R.SOLLAREN_VISION_FAILED, Monitor.RequestVisionTaskTapList("Missing", ref calibration));
            // fiducials keeps its nine taps after the second request, so each caller holds its own
            // list.
            Assert.Equal(9, fiducials.Count);
            Assert.Equal(new[] { "Dot_0", "Dot_1" }, calibration.Select(t => t.First));
        }

        [Fact]
        public void MonitorTaskListFailsOnADropAndTheReconnectReadsTheNewConfiguration()
        {
            WithoutTestContext();
            // A stand-in without its jobs folder closes the connection on a task list request.
            StandInEngine broken = new StandInEngine(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), 0, 0, 200);
            List<string> jobs = null;
            broken.Start();
            try
            {
                Monitor.DisconnectFromEngine();
                Monitor.PortNumber = broken.MonitorPort;
                Assert.True(Monitor.ConnectToEngine());
                Assert.Equal(R.SOLLAREN_VISION_FAILED, Monitor.RequestVisionTaskList(ref jobs));
                // A failed request leaves jobs null rather than an empty list.
                Assert.Null(jobs);
            }
            finally
            {
                broken.Stop();
                // The port goes back to the fixture's engine even if an assertion fails.
                Monitor.PortNumber = _fixture.StandIn.MonitorPort;
            }
            Assert.True(Monitor.ConnectToEngine());
            int iteration = RunAndWaitForNotify();
            Monitor.DistanceUnits = SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS;
            // Gap reads 0.625 mm, which is 62.5 units over the fixture's 100 bits per mm; with the
            // other engine's 200 it would read 0.3125.
            Assert.Equal(0.625, Tap<double>("Gap", iteration, DataTypeEnum.eDbl), 6);
        }

        // Runs Fiducials through the client and returns the iteration the monitor was notified of
        // for every tap.
        static int RunAndWaitForNotify()
        {
            List<string> notified = new List<string>();
            int iteration = 0;
            // iteration keeps the value of the last notification, and the later reads use it for
            // every tap.
            Monitor.NotifyEvent = (job, tap, it) => { lock (notified) notified.Add(tap); iteration = it; };
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Engine.RunVisionTask("Fiducials"));
            // Nine notifications come, one for each Fiducials tap, in the order asserted next.
            WaitFor(() => { lock (notified) return notified.Count == 9; });
            Assert.Equal("Image_0 Count Gap Edge Hole Mark Center Pattern Origin", string.Join(" ", notified));
            return iteration;
        }

        static T Tap<T>(string tap, int iteration, DataTypeEnum type)
        {
            SOLLARENDataContainer data = new SOLLARENDataContainer();
            T value = default(T);
            Assert.Equal(R.SOLLAREN_VISION_SUCCESS, Monitor.RequestData("Fiducials", tap, iteration, ref data));
            // The type is checked before extraction, since GetData fails for any other type.
            Assert.Equal(type, data.DataType());
            Assert.True(data.Data.GetData(ref value));
            return value;
        }

        [Fact]
        public void RequestDataConvertsEveryTapTypeToTheMonitorUnits()
        {
            int iteration = RunAndWaitForNotify();
            // Monitor conversions follow Monitor.DistanceUnits, which is set apart from
            // Engine.DistanceUnits; Dispose resets both.
            Monitor.DistanceUnits = SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS;
            // The count has no unit and comes back as 3.
            Assert.Equal(3, Tap<int>("Count", iteration, DataTypeEnum.eInt));
            Assert.Equal(0.625, Tap<double>("Gap", iteration, DataTypeEnum.eDbl), 6);
            Line line = Tap<Line>("Edge", iteration, DataTypeEnum.eLine);
            Assert.Equal(new[] { 90, 20.0 }, new[] { line.Angle, line.Radius }, new Near());
            Circle circle = Tap<Circle>("Hole", iteration, DataTypeEnum.eCircle);
            Assert.Equal(new[] { 10, 20, 1.5 }, new[] { circle.Center.X, circle.Center.Y, circle.Radius }, new Near());
            Cross cross = Tap<Cross>("Mark", iteration, DataTypeEnum.eCross);
            Assert.Equal(new[] { 10, 20, 30.0, 90 }, new[] { cross.Center.X, cross.Center.Y, cross.Rotation, cross.Skew }, new Near());
            Point2D point = Tap<Point2D>("Center", iteration, DataTypeEnum.ePt2d);
            Assert.Equal(new[] { 10, 20.0 }, new[] { point.X, point.Y }, new Near());
            PRS prs = Tap<PRS>("Pattern", iteration, DataTypeEnum.ePrs);
            Assert.Equal(new[] { 10, 20, 45.0 }, new[] { prs.Offset.X, prs.Offset.Y, prs.Rotation }, new Near());
            OrsStruct ors = Tap<OrsStruct>("Origin", iteration, DataTypeEnum.eORS);
            Assert.Equal(new[] { 10, 20, -45.0 }, new[] { ors.Offset.X, ors.Offset.Y, ors.Rotation }, new Near());
            FlatImage image = Tap<FlatImage>("Image_0", iteration, DataTypeEnum.eFlatImage);
            // The image is 4 by 3 with 12 data bytes, one per pixel.
            Assert.Equal(new[] { 4, 3, 12 }, new[] { image.Width, image.Height, image.Data.Length });

            Monitor.DistanceUnits = SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_INCHES;
            // In inches each mm value is divided by 25.4, so 0.625 mm becomes about 0.0246.
            Assert.Equal(0.625 / 25.4, Tap<double>("Gap", iteration, DataTypeEnum.eDbl), 6);
            circle = Tap<Circle>("Hole", iteration, DataTypeEnum.eCircle);
            Assert.Equal(new[] { 10 / 25.4, 1.5 / 25.4 }, new[] { circle.Center.X, circle.Radius }, new Near());
            point = Tap<Point2D>("Center", iteration, DataTypeEnum.ePt2d);
            Assert.Equal(20 / 25.4, point.Y, 6);
        }

        class Near : IEqualityComparer<double>
        {
            /// <summary>
            /// Doubles count as equal within 0.001.
            /// </summary>
            public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-3; }
            /// <summary>
            /// A constant hash sends every pair to Equals, which a tolerance comparison needs,
            /// because near values could otherwise hash apart.
            /// </summary>
            public int GetHashCode(double value) { return 0; }
        }
    }

    public class DataContainerTests
    {
        [Fact]
        public void GetDataHandsBackOnlyTheHeldType()
        {
            Circle held = new Circle { Radius = 2 }, circle = null;
            double number = 7;
            PRS prs = null;
            int count = 0;
            // GetData hands back the held object itself and returns false for any other type,
            // leaving the ref as it was: number stays 7.
            Assert.True(new DataContainer(DataTypeEnum.eCircle, held).GetData(ref circle));
            Assert.Same(held, circle);
            Assert.False(new DataContainer(DataTypeEnum.eCircle, held).GetData(ref number));
            Assert.Equal(7, number);
            Assert.False(new DataContainer(DataTypeEnum.eORS, new OrsStruct()).GetData(ref prs));
            Assert.False(new DataContainer(DataTypeEnum.eDbl, 1.5).GetData(ref count));
            // A container built from only a job, a tap and an iteration holds no value.
            Assert.False(new SOLLARENDataContainer("Fiducials", "Hole", 1).GetValue(ref circle));
        }
    }
}
