/*
 * Exercises DRADANOR_Functions, a client for a marking system with laser, jobs, pins and axes, end
 * to end against a RemoteControlServer running in the same process on loopback. The constructor
 * gives each test its own server, client and job folder, and Dispose removes them, so no state
 * crosses tests. The helpers open the connection, switch to remote mode and open a job, because
 * most commands are refused without those. Results are checked through the 1/0 return codes, bits
 * of GetState, the captured byte stream, the host's log and files in the job folder.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using MelsaNo;
using RemoteControlHost;
using Xunit;

namespace Robotics.Tests.MelsaNo
{
    /// <summary>
    /// Drives DRADANOR_Functions against the stand-in host, started in-process on a free loopback port.
    /// </summary>
    public class MelsaNoTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID-named folder under the temp path keeps each test's saved jobs and imported
        /// files apart; Dispose deletes it recursively.
        /// </summary>
        readonly RemoteControlServer host = new RemoteControlServer { JobFolder = Path.Combine(Path.GetTempPath(), "MelsaNoTests", Guid.NewGuid().ToString("N")) };
        readonly DRADANOR_Functions remote = new DRADANOR_Functions();
        /// <summary>
        /// Kept in a field because OpenConnection takes the address by ref.
        /// </summary>
        byte[] ip = { 127, 0, 0, 1 };

        public MelsaNoTests()
        {
            // Port 0 lets the socket layer choose a free port; the tests then connect through
            // host.Port.
            host.Start(0);
            // Answers are awaited up to the shared hang bound, while execution waits are capped at
            // 3000 ms; ReadyInTheLastStateRoundCounts lowers the latter.
            remote.SetTimeout(Waits.HangBoundMs);
            remote.SetExecutionTimeout(3000);
        }

        public void Dispose()
        {
            // The client closes first, then the server stops, then the folder goes, and the folder
            // is removed only if a test created it.
            remote.CloseConnection();
            host.Stop();
            if (Directory.Exists(host.JobFolder))
                Directory.Delete(host.JobFolder, true);
        }

        /// <summary>
        /// Each enabled step asserts success, so a test fails at the step that broke rather than at
        /// a later refused command.
        /// </summary>
        void Connect(bool remoteMode = true, string job = null)
        {
            Assert.Equal(1, remote.OpenConnection(ref ip, host.Port));
            if (remoteMode)
                Assert.Equal(1, remote.SwitchRemoteMode(true));
            if (job != null)
                Assert.Equal(1, remote.OpenJob(job, false));
        }

        /// <summary>
        /// Leaves job j open with one imported layer named Logo, the starting point for the
        /// layer-based tests.
        /// </summary>
        void ConnectWithLogo()
        {
            Connect(job: "j");
            Assert.Equal(1, remote.ImportVectorGraphic(NewFile("a.dxf"), 0, 0, 10, 20, "Logo", 0));
        }

        /// <summary>
        /// Creates the job folder on demand, so the file always sits at a known path; the tests
        /// compare this path against a ".missing" one.
        /// </summary>
        string NewFile(string name)
        {
            Directory.CreateDirectory(host.JobFolder);
            string path = Path.Combine(host.JobFolder, name);
            File.WriteAllText(path, "0\nEOF\n");
            return path;
        }

        [Fact]
        public void ConnectReadsTheVersionAndCloses()
        {
            // Before any connection, the version is an empty string.
            Assert.Equal("", remote.GetVersion());
            Connect(false);
            // A second open on a live connection is refused with 0.
            Assert.Equal(0, remote.OpenConnection(ref ip, host.Port));
            // The version comes back padded with NUL characters, so they are trimmed before the
            // comparison with the server's constant.
            Assert.Equal(RemoteControlServer.Version, remote.GetVersion().TrimEnd('\0'));
            Assert.Equal(1, remote.CloseConnection());
            // Closing twice returns 1 and then 0.
            Assert.Equal(0, remote.CloseConnection());
        }

        [Fact]
        public void RemoteModeGatesCommandsAndShowsInTheState()
        {
            Connect(false);
            // Without remote mode, marking and automatic mode are refused.
            Assert.Equal(0, remote.StartMarking());
            Assert.Equal(0, remote.SwitchAutomaticModeOnNoWait());
            // Bit 0x100 of the state mirrors remote mode; GetStateAsInt exposes the same bits as a
            // signed value.
            Assert.Equal(0u, remote.GetState() & 0x100);
            Assert.Equal(1, remote.SwitchRemoteMode(true));
            Assert.Equal(0x100u, remote.GetState() & 0x100);
            Assert.Equal(1, remote.SwitchRemoteMode(false));
            Assert.Equal(0, remote.GetStateAsInt() & 0x100);
        }

        [Fact]
        public void JobsOpenAndSave()
        {
            Connect();
            // Saving needs an open job, so this first save fails.
            Assert.Equal(0, remote.SaveJob("a", false));
            Assert.Equal(1, remote.OpenJob("a", false));
            // Bit 0x200 is set once a job is open.
            Assert.Equal(0x200u, remote.GetState() & 0x200);
            Assert.Equal(1, remote.SaveJob("a", false));
            // Saving again under the same name with false is refused once file a exists, while
            // true is accepted.
            Assert.Equal(0, remote.SaveJob("a", false));
            Assert.Equal(1, remote.SaveJob("a", true));
            Assert.Equal(1, remote.OpenJobNoWait("b", true));
            Assert.True(File.Exists(Path.Combine(host.JobFolder, "a")));
        }

        [Fact]
        public void LaserAndLaserBeamSwitchTheLaser()
        {
            Connect();
            Assert.Equal(1, remote.SwitchLaser(true));
            // Bit 0x2000 follows the laser.
            Assert.Equal(0x2000u, remote.GetState() & 0x2000);
            Assert.Equal(1, remote.SwitchLaser(false));
            Assert.Equal(0u, remote.GetState() & 0x2000);
            // SwitchLaserBeam turns the laser on when its last argument is 1.0 and off when it is
            // 0.0, as bit 0x2000 shows.
            Assert.Equal(1, remote.SwitchLaserBeam(50.0, 20000.0, 10, 1.0));
            Assert.Equal(0x2000u, remote.GetState() & 0x2000);
            Assert.Equal(1, remote.SwitchLaserBeam(50.0, 20000.0, 10.5, 0.0));
            Assert.Equal(0u, remote.GetState() & 0x2000);
        }

        [Fact]
        public void VariantMarkingAndEmergencyStopNeedAJob()
        {
            Connect();
            // Variant selection and marking are refused until a job is open, even in remote mode.
            Assert.Equal(0, remote.SelectVariant("Part1"));
            Assert.Equal(0, remote.StartMarking());
            Assert.Equal(1, remote.OpenJob("j", false));
            Assert.Equal(1, remote.SelectVariant("Part1"));
            Assert.Equal(1, remote.StartMarking());
            Assert.Equal(1, remote.EmergencyStop());
            // An emergency stop leaves bit 0x80000 set.
            Assert.Equal(0x80000u, remote.GetState() & 0x80000);
        }

        [Fact]
        public void TextAndSerialNumberGoIntoTheJob()
        {
            Connect();
            // Text replacement also needs an open job.
            Assert.Equal(0, remote.SetText("T1", "Hello"));
            Assert.Equal(1, remote.OpenJob("j", false));
            Assert.Equal(1, remote.SetText("T1", "Hello"));
            Assert.Equal(1, remote.SetSerialNo("SERIALNO", 42, -2));
        }

        [Fact]
        public void ActualExecutionsReturnTheCount()
        {
            Connect(job: "j");
            Assert.Equal(1, remote.SetTotalExecutions(5));
            // The count starts at 0 after the total is set, and each StartMarking adds one; the
            // return values of those calls are not checked here.
            Assert.Equal(0, remote.GetActualExecutions());
            remote.StartMarking();
            remote.StartMarking();
            Assert.Equal(2, remote.GetActualExecutions());
        }

        [Fact]
        public void OutputPinsAreReadBackAsInputs()
        {
            Connect();
            Assert.Equal(1, remote.SetOutputPins(1, 0x81u, 0x80u));
            Assert.Equal(0x80u, remote.GetInputPins(1));
            Assert.Equal(1, remote.SetOutputPinsByInt(3, 1, 1));
            // Port 1 read as an int gives 0x10080: the 0x80 from the first call plus 0x10000,
            // which appears only after SetOutputPinsByInt(3, 1, 1).
            Assert.Equal(0x10080, remote.GetInputPinsAsInt(1));
            // Port 4 is refused, and port 2, never written, reads 0.
            Assert.Equal(0, remote.SetOutputPins(4, 1u, 1u));
            Assert.Equal(0u, remote.GetInputPins(2));
        }

        [Fact]
        public void TransformationsAreAccepted()
        {
            Connect();
            Assert.Equal(1, remote.SetTransformation(1, 2, 90));
            Assert.Equal(1, remote.SetTransformationEx(1, 2, 90, 2));
            // The fourth argument of SetTransformationEx is checked: 2 is accepted and 4 is
            // refused.
            Assert.Equal(0, remote.SetTransformationEx(1, 2, 90, 4));
            Assert.Equal(1, remote.SetScannerPosition(1, 2, 3));
            Assert.Equal(1, remote.SetGlobalTransformationMatrix(1, 0, 0, 1, 1));
            Assert.Equal(1, remote.SetPOFTransformation(1, 2, 3));
            Assert.Equal(1, remote.Set3DTransformation(1, 2, 3, 1, 0, 0, 1));
            Assert.Equal(1, remote.Set2ScanHeadTransformation(1, 2, 1, 0, 0, 1, 3, 4, 1, 0, 0, 1));
            Assert.Equal(1, remote.SetControlNodesTransformation(new[] { 1, 2 }, new[] { 0.5, 1 }, new[] { 0.5, 1 }, new[] { 0.0, 90 }));
            // The control node arrays must match in length, so one id with an empty x array is
            // refused.
            Assert.Equal(0, remote.SetControlNodesTransformation(new[] { 1 }, new double[0], new[] { 0.5 }, new[] { 0.0 }));
        }

        [Fact]
        public void AutomaticModeNeedsAJobAndSwitchesTheTransformationCommand()
        {
            Connect();
            // Automatic mode needs an open job.
            Assert.Equal(0, remote.SwitchAutomaticMode(true));
            Assert.Equal(1, remote.OpenJob("j", false));
            Assert.Equal(1, remote.SwitchAutomaticMode(true));
            // Bit 0x20 reports automatic mode.
            Assert.Equal(0x20u, remote.GetState() & 0x20);
            Assert.Equal(1, remote.SetTransformation(1, 2, 3));
            // In automatic mode the transformation goes out as a different command. After STX 0x02
            // come the 4-byte length 0x1c (28) and then command 0x10, which is doubled to 0x10
            // 0x10 because 0x10 is the framing's escape byte.
            Assert.StartsWith("0x02 0x1c 0x00 0x00 0x00 0x10 0x10 ", remote.GetByteStream());
            Assert.Equal(1, remote.SwitchAutomaticMode(false));
            Assert.Equal(1, remote.SwitchAutomaticModeOnNoWait());
        }

        [Fact]
        public void ConfigurationScanHeadAndMarkingParameters()
        {
            Connect(job: "j");
            Assert.Equal(1, remote.ChangeConfiguration("Line 2"));
            Assert.Equal(1, remote.SetScanHead(1));
            // A negative scan head number is refused.
            Assert.Equal(0, remote.SetScanHead(-1));
            Assert.Equal(1, remote.HideProgramGUI(5));
            Assert.Equal(1, remote.SetPowerScaleFactor(0.5, 0));
            // A power scale factor above 1 is refused; 0.5 is accepted.
            Assert.Equal(0, remote.SetPowerScaleFactor(1.5, 0));
            Assert.Equal(1, remote.SetMarkingParameter("Fine"));
            // With an empty last argument the parameter goes to Fine, the set just selected, not
            // to Default named first: the expected string below shows 3:25000 under Fine.
            Assert.Equal(1, remote.ReplaceSpecificParameter("Default", 3, 25000, ""));
            Assert.Equal(1, remote.SetMarkingParameterOfLayer("Coarse", "Default"));
            Assert.Equal(0, remote.SetMarkingParameterOfLayer("Coarse", "Nope"));
            // Naming Coarse in the last argument puts parameter 4 on Coarse, and Default carries
            // none.
            Assert.Equal(1, remote.ReplaceSpecificParameter("Default", 4, 0.5, "Coarse"));
            // Each set is listed as name,number, with any replaced parameters after " | " as
            // id:value, and the sets are separated by ";".
            Assert.Equal("Coarse,0 | 4:0.5;Default,1;Fine,2 | 3:25000", remote.GetMarkingParameterSets());
        }

        [Fact]
        public void VectorGraphicsImportIntoTheJob()
        {
            Connect(job: "j");
            string file = NewFile("logo.dxf");
            Assert.Equal(1, remote.ImportVectorGraphic(file, 0, 0, 10, 20, "Logo", 0));
            // The import refuses a file that does not exist.
            Assert.Equal(0, remote.ImportVectorGraphic(file + ".missing", 0, 0, 10, 20, "X", 0));
            // The NoWait import accepts an empty layer name.
            Assert.Equal(1, remote.ImportVectorGraphicNoWait(file, 0, 0, 5, 5, "", 0));
            Assert.Equal(1, remote.ConvertVectorToPoints("Logo", 0.1, -1, true));
            // Converting an unknown layer is refused.
            Assert.Equal(0, remote.ConvertVectorToPoints("Nope", 0.1, -1, true));
        }

        [Fact]
        public void ExecutionTimeAndLayerNamesComeFromTheJob()
        {
            ConnectWithLogo();
            // Marking counts apply only to existing layers.
            Assert.Equal(1, remote.SetMarkingCount("Logo", 2));
            Assert.Equal(0, remote.SetMarkingCount("Nope", 2));
            // Layer names come back separated by ";", including the job's Default layer.
            Assert.Equal("Default;Logo", remote.GetLayerNamesOfJob());
            Assert.Equal(4.0, remote.GetExecutionTime());
        }

        [Fact]
        public void AxisStateFollowsTheLastAxisCommand()
        {
            Connect();
            // An axis never commanded reports 0; each command then sets the state read back: 3
            // after command 2 and 2 after command 1.
            Assert.Equal(0, remote.GetAxisState("Z"));
            Assert.Equal(1, remote.AxisControllerCommand("Z", 2, 0, 1));
            Assert.Equal(3, remote.GetAxisState("Z"));
            Assert.Equal(1, remote.AxisControllerCommand("Z", 1, 12.5, 0));
            Assert.Equal(2, remote.GetAxisState("Z"));
            // The unknown axis Q is refused.
            Assert.Equal(0, remote.AxisControllerCommand("Q", 1, 0, 0));
        }

        [Fact]
        public void ReleasedRtcBlocksMarkingUntilAcquired()
        {
            Connect(job: "j");
            // While the RTC card is released, StartMarking is refused until AcquireRTC.
            Assert.Equal(1, remote.ReleaseRTC());
            Assert.Equal(0, remote.StartMarking());
            Assert.Equal(1, remote.AcquireRTC());
            Assert.Equal(1, remote.StartMarking());
            Assert.Equal(1, remote.SelectRTCCard(2, 1234));
            // SelectRTCCard accepts card 2 but refuses card 1 with the same second argument.
            Assert.Equal(0, remote.SelectRTCCard(1, 1234));
            Assert.Equal(1, remote.ReleaseRTC());
            // A released RTC shows as bit 0x40000.
            Assert.Equal(0x40000u, remote.GetState() & 0x40000);
        }

        [Fact]
        public void HeadAndSensorValuesAreDecoded()
        {
            Connect();
            // p1 and p2 start at 9, so the checks prove the call overwrote them, including with
            // zeros for parameter 1.
            double p1 = 9, p2 = 9, value;
            double[] all;
            int[] ids;
            double[] values;
            Assert.Equal(1, remote.RequestHeadParameter(1, 2, ref p1, ref p2));
            Assert.Equal(new[] { 101.0, -101.0 }, new[] { p1, p2 });
            Assert.Equal(1, remote.RequestHeadParameter(1, 1, ref p1, ref p2));
            Assert.Equal(new[] { 0.0, 0.0 }, new[] { p1, p2 });
            Assert.Equal(1, remote.GetExtendedHeadStateValue(2, 3, out p1, out p2));
            Assert.Equal(1, remote.GetExtendedHeadState(2, out all));
            // Value id 3 is element 2 of the full array, so value ids count from 1; sensor id 2
            // likewise matches values[1] below.
            Assert.Equal(p1, all[2]);
            Assert.Equal(1, remote.GetSensorValue(1, 2, out value));
            Assert.Equal(1, remote.GetAllSensorValues(1, out ids, out values));
            Assert.Equal(new[] { 1, 2, 3 }, ids);
            Assert.Equal(value, values[1]);
            // The unknown head or sensor group 9 is refused.
            Assert.Equal(0, remote.GetSensorValue(9, 2, out value));
            Assert.Equal(0, remote.GetExtendedHeadState(9, out all));
        }

        [Fact]
        public void SlicingChecksItsPinMasksAndFile()
        {
            Connect(job: "j");
            string stl = NewFile("part.stl");
            // The pin-mask arguments are checked even for an existing file: 8, or 0 with -1, is
            // refused, while 7 with 0 is accepted.
            Assert.Equal(0, remote.SliceSTLFile(stl, 0.1, 0.1, 0.05, 0, 0, 0, 10, 0, 0, 8, 0));
            Assert.Equal(0, remote.SliceSTLFile(stl, 0.1, 0.1, 0.05, 0, 0, 0, 10, 0, 0, 0, -1));
            Assert.Equal(0, remote.SliceSTLFile(stl + ".missing", 0.1, 0.1, 0.05, 0, 0, 0, 10, 0, 0, 7, 0));
            Assert.Equal(1, remote.SliceSTLFile(stl, 0.1, 0.1, 0.05, 0, 0, 0, 10, 0, 0, 7, 0));
            // The slice adds a layer named after the STL file without its extension.
            Assert.Equal("Default;part", remote.GetLayerNamesOfJob());
        }

        [Fact]
        public void FillingWaitsForTheJobAndChecksItsArguments()
        {
            ConnectWithLogo();
            Assert.Equal(1, remote.ApplyFilling("Logo", 1));
            Assert.Equal(0, remote.ApplyFilling("Nope", 1));
            // The NoWait filling refuses a second argument of 4, where the waiting call accepted
            // 1.
            Assert.Equal(0, remote.ApplyFillingNoWait("Logo", 4));
        }

        [Fact]
        public void MissingAnswersTimeOutAsTransmissionErrors()
        {
            Connect(false);
            // A 5 ms timeout is refused and 300 ms is accepted, which keeps the wait on the dead
            // host short.
            Assert.Equal(0, remote.SetTimeout(5));
            Assert.Equal(1, remote.SetTimeout(300));
            host.Stop();
            // With the host gone, GetState times out and returns 0, recording a transmission error
            // that the first GetTransmissionError reports and clears.
            Assert.Equal(0u, remote.GetState());
            Assert.Equal(1, remote.GetTransmissionError());
            Assert.Equal(0, remote.GetTransmissionError());
            DRADANOR_Functions other = new DRADANOR_Functions();
            other.SetTimeout(100);
            // A new client that fails to connect also records a transmission error.
            Assert.Equal(0, other.OpenConnection(ref ip, host.Port));
            Assert.Equal(1, other.GetTransmissionError());
            other.CloseConnection();
        }

        [Fact]
        public void ByteStreamShowsTheCommandNotTheStatePolls()
        {
            // Nothing has been sent yet, so the byte stream is empty.
            Assert.Equal("", remote.GetByteStream());
            Connect(false);
            // The connection telegram: STX, length 14 and command 1.
            Assert.StartsWith("0x02 0x0e 0x00 0x00 0x00 0x01 0x00 0x00 0x00 0x31 0x00 ", remote.GetByteStream());
            Assert.Equal(1, remote.SwitchRemoteMode(true));
            Assert.Equal(1, remote.OpenJob("j", false));
            // After OpenJob the stream holds command 7 with length 12, not the command 4 state
            // polls that may follow it.
            Assert.StartsWith("0x02 0x0c 0x00 0x00 0x00 0x07 0x00 0x00 0x00 0x6a 0x00 ", remote.GetByteStream());
        }

        [Fact]
        public void ReadyInTheLastStateRoundCounts()
        {
            // With only 30 ms allowed, the job's readiness can be seen only in the last state
            // round, and it must still record no transmission error.
            remote.SetExecutionTimeout(30);
            Connect(job: "j");
            Assert.Equal(0, remote.GetTransmissionError());
        }

        [Fact]
        public void RefusedImportDoesNotWaitForTheState()
        {
            StringWriter log = new StringWriter();
            // The host logs each received command, and a synchronized writer lets the host's
            // threads write while the test reads.
            TextWriter writer = TextWriter.Synchronized(log);
            host.Log = writer;
            Connect(job: "j");
            // The refused import is command 32; no command 4 state request may appear after its
            // log line, and SwitchLaser shows the connection still answers afterwards.
            Assert.Equal(0, remote.ImportVectorGraphic(Path.Combine(host.JobFolder, "missing.dxf"), 0, 0, 10, 20, "X", 0));
            Assert.Equal(1, remote.SwitchLaser(true));
            string text;
            // Locking the synchronized writer keeps this read from overlapping a write, because
            // its methods lock on that same object.
            lock (writer)
                text = log.ToString();
            // Log lines start with the command number followed by " ["; the search starts at the
            // first command 32 line.
            Assert.DoesNotContain("\n4 [", text.Substring(text.IndexOf("\n32 [")));
        }

        [Fact]
        public void HandlerAnswersWithoutASubscriber()
        {
            // TCP_Handler is driven directly, with no DRADANOR_Functions on top, to show it
            // collects answers on its own.
            TCP_Handler handler = new TCP_Handler { Port = host.Port, adr = IPAddress.Loopback };
            Assert.True(handler.InitTCPHandler());
            for (int i = 0; i < 2; i++)
            {
                // Two framed state requests (command 4) are queued, each under a lock on sendbuf.
                byte[] block = TelegramBuilder.MakeCommand(4);
                int len = block.Length;
                lock (handler.sendbuf)
                    handler.sendbuf.Enqueue(TelegramBuilder.AddFrame(block, ref len));
            }
            // Both answers must land in cmdAnswer within the hang bound.
            Assert.True(SpinWait.SpinUntil(() => handler.cmdAnswer.Count == 2, Waits.HangBoundMs));
            Assert.True(handler.m_connected);
            handler.m_go = false;
        }
    }
}
