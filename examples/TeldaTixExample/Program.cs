/*
 * Both clients are configured through static properties, giving each an address and a port, set
 * before StartEngine and ConnectToEngine are called. The engine is started first, and the program
 * stops if that fails. The monitor's notify callback records the latest iteration number, which
 * later selects the data to request. After the task is listed, loaded and run, the program polls
 * for that notification before reading the tap, and it disconnects the monitor before shutting the
 * engine down.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using TeldaTix;
using UICommon;

namespace TeldaTixExample
{
    /// <summary>
    /// Lists, loads and runs a vision task on the engine, then reads one of its taps through the
    /// monitor in millimetres and degrees. The engine (or its stand-in) must be running.
    /// Usage: TeldaTixExample.exe [job] [offset X] [offset Y] [tap] [engine port] [monitor port]
    /// </summary>
    class Program
    {
        static string Arg(string[] args, int index, string fallback)
        {
            return args.Length > index ? args[index] : fallback;
        }

        static void Main(string[] args)
        {
            string job = Arg(args, 0, "Fiducials");
            // Offsets parse in the invariant culture; with no arguments they are 10 and -5.
            double offsetX = double.Parse(Arg(args, 1, "10"), CultureInfo.InvariantCulture);
            double offsetY = double.Parse(Arg(args, 2, "-5"), CultureInfo.InvariantCulture);
            string tap = Arg(args, 3, "Hole");

            SOLLARENVisionEngine.HostAddress = "127.0.0.1";
            SOLLARENVisionEngine.PortNumber = int.Parse(Arg(args, 4, "22222"));
            SOLLARENVisionMonitor.HostAddress = "127.0.0.1";
            SOLLARENVisionMonitor.PortNumber = int.Parse(Arg(args, 5, "11111"));
            if (!SOLLARENVisionEngine.StartEngine())
            {
                Console.WriteLine("StartEngine failed: " + SOLLARENVisionEngine.ReasonForFailure);
                return;
            }

            // The monitor is connected first so that it hears the run's notifications.
            int iteration = 0;
            SOLLARENVisionMonitor.NotifyEvent = (jobName, tapName, it) => iteration = it;
            Console.WriteLine("Monitor connected: " + SOLLARENVisionMonitor.ConnectToEngine());

            List<string> tasks = new List<string>();
            Console.WriteLine("Task list ({0}): {1}", SOLLARENVisionEngine.RequestVisionTaskList(ref tasks), string.Join(", ", tasks));
            string commands = "";
            Console.WriteLine("Load ({0}): {1}", SOLLARENVisionEngine.LoadVisionTask(job, ref commands, offsetX, offsetY, 0, 0), commands);
            // The results handler is attached after loading and before RunVisionTask, so it is in
            // place for the run.
            SOLLARENVisionEngine.VisionTaskEvent = (name, summary, results) =>
                Console.WriteLine("Results of {0} ({1}): {2}", name, summary, results);
            Console.WriteLine("Run: " + SOLLARENVisionEngine.RunVisionTask(job, offsetX, offsetY, 0, 0));
            string status = "";
            Console.WriteLine("Status ({0}): {1}", SOLLARENVisionEngine.RequestVisionEngineStatus(ref status), status);
            string calibration = "";
            Console.WriteLine("Quick calibration ({0}): {1}", SOLLARENVisionEngine.RunQuickCameraCalibration("CameraCal", ref calibration), calibration);

            List<Pair<string, DataTypeEnum>> taps = new List<Pair<string, DataTypeEnum>>();
            SOLLARENVisionMonitor.RequestVisionTaskTapList(job, ref taps);
            Console.WriteLine("Taps: " + string.Join(", ", taps.Select(t => t.First + " (" + t.Second + ")")));
            // Polls every 100 ms for at most 50 rounds, about 5 s. If no notification arrives,
            // iteration stays 0 and data for iteration 0 is requested.
            for (int wait = 0; iteration == 0 && wait < 50; wait++)
            {
                Thread.Sleep(100);
            }
            SOLLARENVisionMonitor.DistanceUnits = SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS;
            SOLLARENVisionMonitor.AngleUnits = SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_DEGREES;
            SOLLARENDataContainer data = new SOLLARENDataContainer();
            // Arguments are evaluated left to right, so RequestData fills data before DataType()
            // and Valid are read. Valid numbers print with up to three decimals, so 2.34567 gives
            // 2.346.
            Console.WriteLine("Tap {0}, iteration {1} ({2}): {3} in mm and degrees: {4}", tap, iteration,
                SOLLARENVisionMonitor.RequestData(job, tap, iteration, ref data), data.DataType(),
                data.Valid ? string.Join(", ", data.Data.Numbers().Select(v => v.ToString("0.###", CultureInfo.InvariantCulture))) : "-");

            SOLLARENVisionMonitor.DisconnectFromEngine();
            SOLLARENVisionEngine.ShutdownEngine();
        }
    }
}
