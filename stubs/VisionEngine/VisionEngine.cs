// Plain stand-in for the SOLLAREN Vision Engine, not the engine. It lets the TeldaTix client
// (SOLLARENVisionEngine) and monitor (SOLLARENVisionMonitor) run on a machine without the engine:
// it listens on 127.0.0.1 on two ports, speaks UICommon's message framing with UICommon's own
// message classes, and serves the job XML files of a folder (read with UICommon.Job). There is no
// camera and no image processing: every reply is computed from the request and the job files.
// Job files hold distances in workspace units (bits) and angles in degrees; a tap is a Tool or
// Image element with a DataType attribute.
//
// Usage: VisionEngine.exe [jobs folder] [engine port] [monitor port] [bits per mm]
//        (defaults: the jobs folder beside the program, 22222, 11111, 100)

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using UICommon;

namespace VisionEngine
{
    /// <summary>
    /// The stand-in engine; Start and Stop it in-process (a port of 0 picks a free one).
    /// </summary>
    public class StandInEngine
    {
        // Result components of each tap type, in DataContainer.Numbers order: ":D" marks a
        // distance, ":A" an angle, no mark a plain number.
        private static readonly Dictionary<DataTypeEnum, string> Components = new Dictionary<DataTypeEnum, string>
        {
            { DataTypeEnum.eInt, "Value" }, { DataTypeEnum.eDbl, "Value:D" }, { DataTypeEnum.ePt2d, "X:D Y:D" },
            { DataTypeEnum.eLine, "Angle:A Radius:D" }, { DataTypeEnum.eCircle, "X:D Y:D Radius:D" },
            { DataTypeEnum.eCross, "X:D Y:D Rotation:A Skew:A" }, { DataTypeEnum.ePrs, "X:D Y:D Rotation:A" },
            { DataTypeEnum.eORS, "X:D Y:D Rotation:A" }, { DataTypeEnum.eFlatImage, "Width Height" },
            { DataTypeEnum.eImage, "Width Height" }, { DataTypeEnum.eOpq, "" }
        };

        private readonly object _lock = new object();
        private readonly string _jobFolder;
        private readonly int _bitsPerMM;
        private readonly TcpListener[] _listeners;
        private readonly Dictionary<int, Func<string, byte[], Message>> _handlers;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly List<Stream> _monitors = new List<Stream>();
        private readonly Dictionary<string, Dictionary<string, DataContainer>> _lastRun = new Dictionary<string, Dictionary<string, DataContainer>>();
        private readonly Dictionary<string, int> _iterations = new Dictionary<string, int>();
        private readonly List<string> _released = new List<string>();
        private string _lastJob = "";
        private string _calibration = "";

        public StandInEngine(string jobFolder, int enginePort, int monitorPort, int bitsPerMM)
        {
            _jobFolder = jobFolder;
            _bitsPerMM = bitsPerMM;
            _listeners = new[] { new TcpListener(IPAddress.Loopback, enginePort), new TcpListener(IPAddress.Loopback, monitorPort) };
            _handlers = new Dictionary<int, Func<string, byte[], Message>>
            {
                { UIMessageIDs.JOB_LIST_REQUEST_MSG_ID, JobList }, { UIMessageIDs.DATA_SOURCE_REQUEST_MSG_ID, DataSource },
                { UIMessageIDs.LOAD_JOB_REQUEST_MSG_ID, LoadJob }, { UIMessageIDs.LOAD_GET_IMAGE_REQUEST_MSG_ID, LoadGetImage },
                { UIMessageIDs.RUN_JOB_REQUEST_MSG_ID, RunJob }, { UIMessageIDs.FETCH_DATA_REQUEST_MSG_ID, FetchData },
                { UIMessageIDs.HARDWARE_CONFIGURATION_REQUEST_MSG_ID, HardwareConfiguration },
                { UIMessageIDs.SYSTEM_STATUS_REQUEST_MSG_ID, SystemStatus },
                { UIMessageIDs.QUICK_CAMERA_CAL_REQUEST_MSG_ID, QuickCameraCalibration },
                { UIMessageIDs.RELEASE_HARDWARE_MSG_ID, ReleaseHardware }
            };
        }

        public int EnginePort { get { return ((IPEndPoint)_listeners[0].LocalEndpoint).Port; } }
        public int MonitorPort { get { return ((IPEndPoint)_listeners[1].LocalEndpoint).Port; } }

        public void Start()
        {
            for (int i = 0; i < _listeners.Length; i++)
            {
                TcpListener listener = _listeners[i];
                bool monitor = i == 1;
                listener.Start();
                new Thread(() => Accept(listener, monitor)) { IsBackground = true }.Start();
            }
        }

        public void Stop()
        {
            foreach (TcpListener listener in _listeners)
            {
                listener.Stop();
            }
            lock (_lock)
            {
                _clients.ForEach(c => c.Close());
                _clients.Clear();
                _monitors.Clear();
            }
        }

        static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "jobs");
            StandInEngine engine = new StandInEngine(folder, args.Length > 1 ? int.Parse(args[1]) : 22222,
                args.Length > 2 ? int.Parse(args[2]) : 11111, args.Length > 3 ? int.Parse(args[3]) : 100);
            engine.Start();
            Console.WriteLine("Stand-in vision engine: engine port 127.0.0.1:{0}, monitor port 127.0.0.1:{1}, jobs in {2}. Ctrl+C stops it.",
                engine.EnginePort, engine.MonitorPort, Path.GetFullPath(folder));
            Thread.Sleep(Timeout.Infinite);
        }

        #region Connections

        private void Accept(TcpListener listener, bool monitor)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (_lock)
                    {
                        _clients.Add(client);
                        if (monitor)
                        {
                            _monitors.Add(client.GetStream());
                        }
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            Stream stream = client.GetStream();
            string xml;
            byte[] attachment;
            try
            {
                while (ReadFrame(stream, out xml, out attachment))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xml);
                    int id = int.Parse(doc.DocumentElement.GetAttribute(UIXMLTags.TYPE_TAG), CultureInfo.InvariantCulture);
                    Func<string, byte[], Message> handler;
                    if (!_handlers.TryGetValue(id, out handler))
                    {
                        Console.WriteLine("Message {0} ignored", id);
                        continue;
                    }
                    Console.WriteLine("Message {0}: {1}", id, handler.Method.Name);
                    Message reply = handler(xml, attachment);
                    if (reply != null)
                    {
                        Send(stream, reply);
                    }
                    if (reply is RunJobReplyMsg)
                    {
                        Notify(((RunJobReplyMsg)reply).JobName);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Connection closed: " + ex.Message);
            }
            lock (_lock)
            {
                _clients.Remove(client);
                _monitors.Remove(stream);
            }
            client.Close();
        }

        // Reads one frame as UICommon.Message writes it: header lines up to a blank line, then
        // Content-Length bytes, of which the last Attachment-Length are the attachment.
        private static bool ReadFrame(Stream stream, out string xml, out byte[] attachment)
        {
            xml = null;
            attachment = null;
            StringBuilder header = new StringBuilder();
            while (header.Length < 2 || header[header.Length - 1] != '\n' || header[header.Length - 2] != '\n')
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return false;
                }
                header.Append((char)b);
            }
            int length = HeaderValue(header.ToString(), "Content-Length: ");
            int xmlLength = length - HeaderValue(header.ToString(), "Attachment-Length: ");
            byte[] body = new byte[length];
            for (int read = 0, n; read < length; read += n)
            {
                n = stream.Read(body, read, length - read);
                if (n <= 0)
                {
                    return false;
                }
            }
            xml = Encoding.ASCII.GetString(body, 0, xmlLength);
            attachment = body.Skip(xmlLength).ToArray();
            return true;
        }

        private static int HeaderValue(string header, string name)
        {
            int start = header.IndexOf(name, StringComparison.Ordinal) + name.Length;
            return int.Parse(header.Substring(start, header.IndexOf('\n', start) - start), CultureInfo.InvariantCulture);
        }

        private static void Send(Stream stream, Message msg)
        {
            byte[] data = msg.Pack();
            lock (stream)
            {
                stream.Write(data, 0, data.Length);
            }
        }

        // Tells every monitor connection that each tap of the job's last run has a new value.
        private void Notify(string jobName)
        {
            List<Stream> monitors;
            Dictionary<string, DataContainer> taps;
            int iteration;
            lock (_lock)
            {
                if (!_lastRun.TryGetValue(jobName, out taps))
                {
                    return;
                }
                iteration = _iterations[jobName];
                monitors = _monitors.ToList();
            }
            foreach (KeyValuePair<string, DataContainer> tap in taps)
            {
                NotifyMsg msg = new NotifyMsg();
                msg.JobName = jobName;
                msg.VariableName = tap.Key;
                msg.Iteration = iteration;
                msg.DataType = tap.Value.DataType.ToString().Substring(1);
                monitors.ForEach(m => Send(m, msg));
            }
        }

        #endregion

        #region Requests

        private static T Unpack<T>(string xml, byte[] attachment) where T : Message, new()
        {
            T msg = new T();
            msg.Unpack(ref xml, ref attachment);
            return msg;
        }

        private Message JobList(string xml, byte[] attachment)
        {
            JobListReplyMsg reply = new JobListReplyMsg();
            foreach (string name in JobNames())
            {
                XmlElement e = reply.JobList.OwnerDocument.CreateElement("Job");
                e.SetAttribute("Name", name);
                reply.JobList.AppendChild(e);
            }
            reply.Success = true;
            return reply;
        }

        private Message DataSource(string xml, byte[] attachment)
        {
            DataSourceRequestMsg request = Unpack<DataSourceRequestMsg>(xml, attachment);
            DataSourceReplyMsg reply = new DataSourceReplyMsg();
            reply.JobName = request.JobName;
            Job job = FindJob(request.JobName);
            reply.Success = job != null;
            reply.Notes = job == null ? "No job named " + request.JobName : "";
            foreach (XmlElement tap in job == null ? new List<XmlElement>() : Taps(job))
            {
                XmlElement e = reply.DataSources.OwnerDocument.CreateElement("DataSource");
                e.SetAttribute("Name", tap.GetAttribute("Name"));
                e.SetAttribute("DataType", tap.GetAttribute("DataType"));
                reply.DataSources.AppendChild(e);
            }
            return reply;
        }

        private Message LoadJob(string xml, byte[] attachment)
        {
            return Load(new LoadJobReplyMsg(), Unpack<LoadJobRequestMsg>(xml, attachment), null);
        }

        // One image location at the centre of the request's bounding box, for a new job.
        private Message LoadGetImage(string xml, byte[] attachment)
        {
            LoadGetImageRequestMsg request = Unpack<LoadGetImageRequestMsg>(xml, attachment);
            XmlElement box = request.Modifications["Bounding"];
            int units = request.DistanceUnits;
            Point2D centre = box == null ? null : new Point2D(
                ToWorkspace((Number(box, "MinX") + Number(box, "MaxX")) / 2, units),
                ToWorkspace((Number(box, "MinY") + Number(box, "MaxY")) / 2, units));
            LoadGetImageReplyMsg reply = new LoadGetImageReplyMsg();
            reply.NewJobName = string.IsNullOrEmpty(request.NewJobName) ? request.JobName + "_Image" : request.NewJobName;
            return Load(reply, request, centre);
        }

        // Fills a load reply with one Image command per image location, in the request's units.
        private Message Load(LoadJobReplyMsg reply, LoadJobRequestMsg request, Point2D single)
        {
            reply.JobName = request.JobName;
            Job job = FindJob(request.JobName);
            reply.Success = job != null;
            if (job == null)
            {
                reply.Summary = "Failed: no job named " + request.JobName;
                return reply;
            }
            Point2D solution;
            List<ImageLocation> locations = Locations(job, request.Modifications, request.DistanceUnits, out solution).SelectMany(p => p).ToList();
            if (single != null)
            {
                locations = new List<ImageLocation> { new ImageLocation(single.X, single.Y, locations.Count > 0 ? locations[0].IO : 0) };
            }
            foreach (ImageLocation location in locations)
            {
                XmlElement e = reply.CommandList.OwnerDocument.CreateElement("Image");
                e.SetAttribute("X", Text(FromWorkspace(location.X, request.DistanceUnits)));
                e.SetAttribute("Y", Text(FromWorkspace(location.Y, request.DistanceUnits)));
                e.SetAttribute("IO", location.IO.ToString(CultureInfo.InvariantCulture));
                reply.CommandList.AppendChild(e);
            }
            reply.Summary = "Loaded " + request.JobName + ": " + locations.Count + " image location(s)";
            return reply;
        }

        private Message RunJob(string xml, byte[] attachment)
        {
            RunJobRequestMsg request = Unpack<RunJobRequestMsg>(xml, attachment);
            RunJobReplyMsg reply = new RunJobReplyMsg();
            reply.JobName = request.JobName;
            reply.ResultsIncluded = true;
            Job job = FindJob(request.JobName);
            if (job == null)
            {
                reply.Summary = "Failed: no job named " + request.JobName;
                return reply;
            }
            Dictionary<string, DataContainer> taps = Measure(job, request.Modifications, request.DistanceUnits);
            foreach (KeyValuePair<string, DataContainer> tap in taps)
            {
                string[] names = Components[tap.Value.DataType].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                double[] values = tap.Value.Numbers();
                for (int i = 0; i < names.Length; i++)
                {
                    string[] kind = names[i].Split(':');
                    double value = kind.Length == 1 ? values[i] : kind[1] == "D"
                        ? FromWorkspace(values[i], request.DistanceUnits)
                        : (request.AngleUnits == 2 ? values[i] * 180 / Math.PI : values[i]);
                    XmlElement e = reply.Results.OwnerDocument.CreateElement("Result");
                    e.SetAttribute("Name", tap.Key + "." + kind[0]);
                    e.SetAttribute(UIXMLTags.TYPE_TAG, kind.Length == 1 ? UIXMLTags.INT_TAG : UIXMLTags.DOUBLE_TAG);
                    e.SetAttribute(UIXMLTags.VALUE_TAG, Text(value));
                    reply.Results.AppendChild(e);
                }
            }
            int iteration;
            lock (_lock)
            {
                _iterations.TryGetValue(request.JobName, out iteration);
                _iterations[request.JobName] = ++iteration;
                _lastRun[request.JobName] = taps;
                _lastJob = request.JobName;
            }
            reply.Summary = "Success: " + request.JobName + " iteration " + iteration + ", " + taps.Count + " tap(s)";
            return reply;
        }

        // The tap's value from the job's last run, when that run is the requested iteration.
        private Message FetchData(string xml, byte[] attachment)
        {
            FetchDataRequestMsg request = Unpack<FetchDataRequestMsg>(xml, attachment);
            FetchDataReplyMsg reply = new FetchDataReplyMsg();
            reply.JobName = request.JobName;
            reply.VarName = request.VariableName;
            reply.Iteration = request.Iteration;
            lock (_lock)
            {
                Dictionary<string, DataContainer> taps;
                DataContainer value;
                if (_lastRun.TryGetValue(request.JobName, out taps) && _iterations[request.JobName] == request.Iteration
                    && taps.TryGetValue(request.VariableName, out value))
                {
                    reply.DataValue = value;
                }
            }
            reply.AngleUnits = Components[reply.DataValue.DataType].Contains(":A") ? "Radians" : "None";
            reply.DistanceUnits = Components[reply.DataValue.DataType].Contains(":D") ? "Workspace" : "None";
            return reply;
        }

        private Message HardwareConfiguration(string xml, byte[] attachment)
        {
            HardwareConfigurationRequestMsg request = Unpack<HardwareConfigurationRequestMsg>(xml, attachment);
            HardwareConfigurationReplyMsg reply = new HardwareConfigurationReplyMsg();
            reply.ConfigurationName = string.IsNullOrEmpty(request.NewConfigName) ? Path.GetFileName(Path.GetFullPath(_jobFolder)) : request.NewConfigName;
            reply.BitsPerMM = _bitsPerMM;
            reply.Success = true;
            return reply;
        }

        private Message SystemStatus(string xml, byte[] attachment)
        {
            SystemStatusReplyMsg reply = new SystemStatusReplyMsg();
            lock (_lock)
            {
                int iteration;
                _iterations.TryGetValue(_lastJob, out iteration);
                Append(reply.Status, "Jobs", "Count", JobNames().Count().ToString(CultureInfo.InvariantCulture));
                Append(reply.Status, "LastRun", "Job", _lastJob).SetAttribute("Iteration", iteration.ToString(CultureInfo.InvariantCulture));
                Append(reply.Status, "Connections", "Count", _clients.Count.ToString(CultureInfo.InvariantCulture));
                Append(reply.Status, "Calibration", "Job", _calibration);
                _released.ForEach(r => Append(reply.Status, "Released", "Hardware", r));
            }
            reply.Success = true;
            return reply;
        }

        // Succeeds for a known job with image locations; the summary gives their count and centre.
        private Message QuickCameraCalibration(string xml, byte[] attachment)
        {
            QuickCameraCalibrationRequestMsg request = Unpack<QuickCameraCalibrationRequestMsg>(xml, attachment);
            QuickCameraCalibrationReplyMsg reply = new QuickCameraCalibrationReplyMsg();
            Job job = FindJob(request.CalibrationJobName);
            List<ImageLocation> locations = job == null ? new List<ImageLocation>()
                : Job.GetImageLocations(job.JobXmlDoc).SelectMany(p => p).ToList();
            reply.Success = locations.Count > 0;
            if (!reply.Success)
            {
                reply.Summary = "Failed: no calibration images in job " + request.CalibrationJobName;
                return reply;
            }
            reply.Summary = string.Format(CultureInfo.InvariantCulture, "Calibrated with {0}: {1} image(s) centred at ({2}, {3}), {4} bits per mm",
                request.CalibrationJobName, locations.Count, locations.Average(l => l.X), locations.Average(l => l.Y), _bitsPerMM);
            if (request.Update)
            {
                reply.NewCalibrationName = request.CalibrationJobName;
                lock (_lock)
                {
                    _calibration = request.CalibrationJobName;
                }
            }
            return reply;
        }

        // No reply: the release is recorded in the status.
        private Message ReleaseHardware(string xml, byte[] attachment)
        {
            ReleaseHardwareMsg request = Unpack<ReleaseHardwareMsg>(xml, attachment);
            lock (_lock)
            {
                _released.Add("Camera=" + request.Camera + ";Scanhead=" + request.Scanhead);
            }
            return null;
        }

        #endregion

        #region Jobs

        private IEnumerable<string> JobNames()
        {
            return Directory.GetFiles(_jobFolder, "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n);
        }

        private Job FindJob(string name)
        {
            if (!JobNames().Contains(name))
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(_jobFolder, name + ".xml"));
            return new Job(doc);
        }

        private static List<XmlElement> Taps(Job job)
        {
            return job.JobXmlDoc.SelectNodes("//*[@DataType]").Cast<XmlElement>().ToList();
        }

        // The job's image locations path by path, in workspace units: moved by the request's
        // Offset, or replaced in order by its Adjustment elements. solution is the SolnOffset.
        private List<List<ImageLocation>> Locations(Job job, XmlElement mods, int units, out Point2D solution)
        {
            List<List<ImageLocation>> locations = Job.GetImageLocations(job.JobXmlDoc);
            solution = new Point2D();
            XmlElement offset = mods == null ? null : mods["Offset"];
            if (offset != null)
            {
                Point2D move = new Point2D(ToWorkspace(Number(offset, "OffsetX"), units), ToWorkspace(Number(offset, "OffsetY"), units));
                job.OffsetImageLocations(ref locations, locations.Select(p => move).ToList());
                solution = new Point2D(ToWorkspace(Number(offset, "SolnOffsetX"), units), ToWorkspace(Number(offset, "SolnOffsetY"), units));
            }
            XmlNodeList adjustments = mods == null ? null : mods.GetElementsByTagName("Adjustment");
            int k = 0;
            foreach (List<ImageLocation> path in locations)
            {
                for (int j = 0; adjustments != null && j < path.Count && k < adjustments.Count; j++, k++)
                {
                    XmlElement a = (XmlElement)adjustments[k];
                    path[j] = new ImageLocation(ToWorkspace(Number(a, "X"), units), ToWorkspace(Number(a, "Y"), units), (int)Number(a, "IO"));
                }
            }
            return locations;
        }

        // The taps' values in workspace units and radians: each is found at the first image
        // location of its path, moved by the solution offset, with the Radius, Angle, Skew and
        // Value of its element.
        private Dictionary<string, DataContainer> Measure(Job job, XmlElement mods, int units)
        {
            Point2D solution;
            List<List<ImageLocation>> locations = Locations(job, mods, units, out solution);
            List<XmlNode> paths = Job.GetListOfPathNodes(job.JobXmlDoc);
            Dictionary<string, DataContainer> taps = new Dictionary<string, DataContainer>();
            foreach (XmlElement e in Taps(job))
            {
                XmlNode path = e;
                while (!paths.Contains(path))
                {
                    path = path.ParentNode;
                }
                ImageLocation at = locations[paths.IndexOf(path)][0];
                double x = at.X + solution.X, y = at.Y + solution.Y, r = Number(e, "Radius");
                double angle = Number(e, "Angle") * Math.PI / 180;
                int width = (int)Number(e, "Width"), height = (int)Number(e, "Height");
                DataTypeEnum type = Conversions.StringToDataTypeEnum(e.GetAttribute("DataType"));
                double[] v = type == DataTypeEnum.eInt ? new[] { Number(e, "Value") }
                    : type == DataTypeEnum.eDbl ? new[] { r }
                    : type == DataTypeEnum.eLine ? new[] { angle, x * Math.Cos(angle) + y * Math.Sin(angle) }
                    : type == DataTypeEnum.eCircle ? new[] { x, y, r }
                    : type == DataTypeEnum.eCross ? new[] { x, y, angle, Number(e, "Skew") * Math.PI / 180 }
                    : type == DataTypeEnum.ePrs || type == DataTypeEnum.eORS ? new[] { x, y, angle }
                    : type == DataTypeEnum.eFlatImage || type == DataTypeEnum.eImage ? new double[] { width, height }
                    : new[] { x, y };
                // Pixels: a ramp that starts at the image position.
                byte[] pixels = Enumerable.Range(0, width * height).Select(i => (byte)((i % width + i / width + (int)(x + y)) & 0xFF)).ToArray();
                taps[e.GetAttribute("Name")] = DataContainer.FromNumbers(type, v, pixels);
            }
            return taps;
        }

        #endregion

        #region Numbers and units

        // Distance units as the client numbers them: 2 millimetres, 3 inches, others workspace.
        private double ToWorkspace(double value, int units)
        {
            return units == 2 ? value * _bitsPerMM : units == 3 ? value * _bitsPerMM * 25.4 : value;
        }

        private double FromWorkspace(double value, int units)
        {
            return value / ToWorkspace(1, units);
        }

        // Numbers are read in the invariant culture, as the engine reads them.
        private static double Number(XmlElement e, string name)
        {
            string text = e.GetAttribute(name);
            return text.Length == 0 ? 0 : double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static string Text(double value)
        {
            return Math.Round(value, 9).ToString("R", CultureInfo.InvariantCulture);
        }

        private static XmlElement Append(XmlElement parent, string name, string attribute, string value)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            e.SetAttribute(attribute, value);
            parent.AppendChild(e);
            return e;
        }

        #endregion
    }
}
