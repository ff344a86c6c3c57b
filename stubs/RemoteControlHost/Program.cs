// Stand-in for the remote-control server of the laser-marking program. It is NOT the real program:
// a plain TCP server on 127.0.0.1 that speaks the telegram framing of MelsaNo.TelegramBuilder, serves
// one client at a time and answers every request once, echoing its command number, from the state
// that earlier requests set (remote mode, loaded job, laser, automatic mode, counters, pins, ...).
// Usage: RemoteControlHost.exe [port (default 2607)] [job folder]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MelsaNo;

namespace RemoteControlHost
{
    class Program
    {
        static void Main(string[] args)
        {
            RemoteControlServer server = new RemoteControlServer { Log = Console.Out };
            if (args.Length > 1)
                server.JobFolder = args[1];
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 2607);
            Console.WriteLine("Remote-control stand-in on 127.0.0.1:" + server.Port + ", jobs in " + server.JobFolder);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// The server. Start(0) picks a free port, which Port then reports.
    /// </summary>
    public class RemoteControlServer
    {
        /// <summary>
        /// The highest version any gate of the client asks for, so every gated command is open.
        /// </summary>
        public const string Version = "1.6.25.40";
        // Windows open, RTC, laser and motor initialised, ready, head ok.
        const uint StateBase = 0x801F;
        const uint AutoMode = 0x20, RemoteMode = 0x100, JobLoaded = 0x200, CommandError = 0x800, LaserOn = 0x2000,
            MarkingDone = 0x10000, RtcReleased = 0x40000, JobAborted = 0x80000;

        // Commands that only set or clear one status bit.
        static readonly Dictionary<int, uint> SwitchOn = new Dictionary<int, uint>
        {
            { TelegramBuilder.RM_MODE_REQUEST, RemoteMode }, { TelegramBuilder.RM_LAS_ON, LaserOn }, { TelegramBuilder.RM_RQ_RELEASE_RTC, RtcReleased }
        };
        static readonly Dictionary<int, uint> SwitchOff = new Dictionary<int, uint>
        {
            { TelegramBuilder.RM_MODE_OFF, RemoteMode }, { TelegramBuilder.RM_LAS_OFF, LaserOn },
            { TelegramBuilder.RM_AUTOMATIK_OFF, AutoMode }, { TelegramBuilder.RM_RQ_ACQUIRE_RTC, RtcReleased }
        };

        class Layer
        {
            public string Param = "Default";
            public int Count = 1, Fill;
            public double Area;
        }

        public int Port { get; private set; }
        public string JobFolder { get; set; } = Path.Combine(Path.GetTempPath(), "RemoteControlHostJobs");
        public TextWriter Log { get; set; }

        TcpListener listener;
        TcpClient client;
        uint status = StateBase;
        string jobName;
        SortedDictionary<string, Layer> layers;
        Dictionary<string, string> texts;
        int total, actual;
        uint outputs;
        readonly SortedDictionary<string, SortedDictionary<int, double>> paramSets =
            new SortedDictionary<string, SortedDictionary<int, double>>(StringComparer.Ordinal) { { "Default", new SortedDictionary<int, double>() } };
        readonly Dictionary<string, int> axes = new Dictionary<string, int>();
        readonly Dictionary<string, object[]> settings = new Dictionary<string, object[]>();

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            TcpClient c = client;
            if (c != null)
                c.Close();
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    using (client = listener.AcceptTcpClient())
                    {
                        try { Serve(client.GetStream()); }
                        catch (IOException) { }
                        catch (ObjectDisposedException) { }
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(NetworkStream stream)
        {
            byte[] body;
            while ((body = ReadFrame(stream)) != null)
            {
                // Frames with a wrong length or checksum are no request telegrams and get no answer.
                if (body.Length < 9 || BitConverter.ToInt32(body, 0) != body.Length - 5 ||
                    TelegramBuilder.GetChecksum(body, body.Length - 1) != body[body.Length - 1])
                    continue;
                int cmd = BitConverter.ToInt32(body, 4);
                Request request = new Request(body);
                byte[] payload;
                try { payload = Answer(cmd, request); }
                catch (EndOfStreamException) { payload = BitConverter.GetBytes(0); }
                byte[] answer = new byte[payload.Length + 9];
                BitConverter.GetBytes(payload.Length + 4).CopyTo(answer, 0);
                BitConverter.GetBytes(cmd).CopyTo(answer, 4);
                payload.CopyTo(answer, 8);
                answer[answer.Length - 1] = TelegramBuilder.GetChecksum(answer, answer.Length - 1);
                int len = answer.Length;
                answer = TelegramBuilder.AddFrame(answer, ref len);
                stream.Write(answer, 0, len);
                if (Log != null)
                    Log.WriteLine("{0} [{1}] -> {2} bytes, status 0x{3:X}", cmd, string.Join(", ", request.Values), payload.Length, status);
                if (cmd == TelegramBuilder.RM_CONNECTION_OFF)
                    return;
            }
        }

        /// <summary>
        /// Reads up to the next ETX and returns the unescaped bytes after the last STX, or null at the end of the stream.
        /// </summary>
        static byte[] ReadFrame(Stream stream)
        {
            List<byte> body = null;
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == TelegramBuilder.STX)
                    body = new List<byte>();
                else if (body == null)
                    continue;
                else if (b == TelegramBuilder.ETX)
                    return body.ToArray();
                else if (b != TelegramBuilder.DLE || (b = stream.ReadByte()) >= 0)
                    body.Add((byte)b);
            }
            return null;
        }

        static byte[] Text(string s)
        {
            return Encoding.Unicode.GetBytes(s + "\0");
        }

        byte[] Answer(int cmd, Request r)
        {
            switch (cmd)
            {
                case TelegramBuilder.RM_PROGRAM_VERSION:
                    return Text(Version);
                case TelegramBuilder.RM_PROGRAM_STATUS:
                    return BitConverter.GetBytes(status);
                case TelegramBuilder.RM_RQ_EXECUTIONNO:
                    return BitConverter.GetBytes(actual);
                case TelegramBuilder.RM_GET_IO:
                    // The inputs are wired back to the outputs.
                    r.Int();
                    return BitConverter.GetBytes(outputs);
                case TelegramBuilder.RM_GET_MARKING_TIME:
                    return BitConverter.GetBytes(jobName == null ? 0.0 : layers.Values.Sum(l => l.Count * l.Area / 100 * (l.Fill > 0 ? 2 : 1)));
                case TelegramBuilder.RM_GET_MARKING_PARAM_SET:
                    return Text(string.Join(";", paramSets.Select((s, i) => s.Key + "," + i +
                        string.Concat(s.Value.Select(p => " | " + p.Key + ":" + p.Value.ToString(CultureInfo.InvariantCulture))))));
                case TelegramBuilder.RM_GET_LAYER_NAMES:
                    return Text(jobName == null ? "" : string.Join(";", layers.Keys));
                case TelegramBuilder.RM_GET_MOTOR_STATE_COMMAND:
                    r.Int();
                    int state;
                    return BitConverter.GetBytes(axes.TryGetValue(r.Str(), out state) ? state : 0);
                case TelegramBuilder.RM_GET_HEAD_VALUE:
                case TelegramBuilder.RM_GET_EXTENDED_HEAD_STATE:
                case TelegramBuilder.RM_GET_SENSOR_DATA:
                    return HeadValues(cmd, r.Int(), r.Int());
            }
            bool ok = (cmd <= TelegramBuilder.RM_MODE_OFF || (status & RemoteMode) != 0) && Execute(cmd, r);
            status = ok ? status & ~CommandError : status | CommandError;
            byte[] result = BitConverter.GetBytes(ok ? 1 : 0);
            // These four answer the object name after the result.
            if (cmd == TelegramBuilder.RM_SET_VAR || cmd == TelegramBuilder.RM_SET_SERIALNO ||
                cmd == TelegramBuilder.RM_SET_MARKING_COUNT || cmd == TelegramBuilder.RM_APPLY_FILLING)
                result = result.Concat(Text(r.Values.OfType<string>().FirstOrDefault() ?? "")).ToArray();
            return result;
        }

        /// <summary>
        /// Head and sensor values are numbers made from the head and selection asked for; heads 1 to 3 exist.
        /// </summary>
        static byte[] HeadValues(int cmd, int head, int selection)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(head >= 1 && head <= 3 ? 1 : 0);
            if (cmd == TelegramBuilder.RM_GET_SENSOR_DATA)
            {
                for (int id = selection == 0 ? 1 : selection; id <= (selection == 0 ? 3 : selection); id++)
                {
                    w.Write(id);
                    w.Write(head * 100 + id * 0.5);
                }
            }
            else if (selection == 0)
            {
                for (int i = 1; i <= 18; i++)
                    w.Write(head * 100 + i * 0.5);
            }
            else
            {
                w.Write(head * 100 + selection * 0.5);
                w.Write(-(head * 100 + selection * 0.5));
            }
            return ms.ToArray();
        }

        bool Keep(string key, params object[] values)
        {
            settings[key] = values;
            return true;
        }

        Layer Find(string name)
        {
            Layer layer = null;
            if (jobName != null)
                layers.TryGetValue(name, out layer);
            return layer;
        }

        SortedDictionary<int, double> ParamSet(string name)
        {
            SortedDictionary<int, double> set;
            if (!paramSets.TryGetValue(name, out set))
                paramSets[name] = set = new SortedDictionary<int, double>();
            return set;
        }

        bool Execute(int cmd, Request r)
        {
            bool job = jobName != null;
            Layer layer;
            string name;
            object[] f;
            uint bit;
            if (SwitchOn.TryGetValue(cmd, out bit))
                status |= bit;
            else if (SwitchOff.TryGetValue(cmd, out bit))
                status &= ~bit;
            else switch (cmd)
            {
                case TelegramBuilder.RM_CONNECTION_REQUEST:
                    r.Str();
                    return true;
                case TelegramBuilder.RM_CONNECTION_OFF:
                    return true;
                case TelegramBuilder.RM_JOB_OPEN:
                    return OpenJob(r.Str(), r.Int() == 1);
                case TelegramBuilder.RM_JOB_SAVE:
                    return SaveJob(r.Str(), r.Int() == 1);
                case TelegramBuilder.RM_SELECT_VARIANT:
                    f = r.Fields("is");
                    return job && Keep("variant", f);
                case TelegramBuilder.RM_START_MARKING:
                    // Marking needs a job and the RTC; it counts the run.
                    if (!job || (status & RtcReleased) != 0)
                        return false;
                    actual++;
                    status = (status | MarkingDone) & ~JobAborted;
                    return true;
                case TelegramBuilder.RM_EMERGENCY_STOP:
                    status |= JobAborted;
                    return true;
                case TelegramBuilder.RM_SET_VAR:
                case TelegramBuilder.RM_SET_SERIALNO:
                    f = r.Fields(cmd == TelegramBuilder.RM_SET_VAR ? "ss" : "sii");
                    if (job)
                        texts[(string)f[0]] = f[1].ToString();
                    return job;
                case TelegramBuilder.RM_SET_AUTOMODE_TEMP_TRAFO:
                case TelegramBuilder.RM_SET_COORTRANSFORM:
                    // The temporary transformation (16) applies in automatic mode only.
                    f = r.Fields(r.Left >= 28 ? "dddi" : "ddd");
                    return (cmd == TelegramBuilder.RM_SET_COORTRANSFORM || (status & AutoMode) != 0) &&
                        Keep("transformation" + (f.Length > 3 ? f[3] : 1), f);
                case TelegramBuilder.RM_SET_PARTNO:
                    total = r.Int();
                    return total >= 0;
                case TelegramBuilder.RM_SET_IO:
                    int connector = r.Int();
                    string pins = r.Str();
                    // The lowest pin is the last character; X leaves a pin as it is.
                    for (int i = 0; i < pins.Length; i++)
                    {
                        bit = 1u << ((connector - 1) * 8 + i);
                        if (pins[pins.Length - 1 - i] == '1')
                            outputs |= bit;
                        else if (pins[pins.Length - 1 - i] == '0')
                            outputs &= ~bit;
                    }
                    return true;
                case TelegramBuilder.RM_AUTOMATIK_ON:
                    if (job)
                        status |= AutoMode;
                    return job;
                case TelegramBuilder.RM_SET_POS:
                    return Keep("position", r.Fields("ddd"));
                case TelegramBuilder.RM_CHANGE_CONFIG:
                    name = r.Str();
                    return name.Length > 0 && Keep("configuration", name);
                case TelegramBuilder.RM_SET_GLOBAL_TRAFO:
                    return Keep("global transformation", r.Fields("ddddi"));
                case TelegramBuilder.RM_SET_ACT_SCANHEAD:
                    int head = r.Int();
                    return head >= 0 && head <= 3 && Keep("scan head", head);
                case TelegramBuilder.RM_CHANGE_MARKING_PARAMETER:
                    name = r.Str();
                    if (!job || name.Length == 0)
                        return false;
                    ParamSet(name);
                    foreach (Layer l in layers.Values)
                        l.Param = name;
                    return true;
                case TelegramBuilder.RM_IMPORT_VECTOR_GRAPHIC:
                    f = r.Fields("sddddsi");
                    name = (string)f[5] == "" ? Path.GetFileNameWithoutExtension((string)f[0]) : (string)f[5];
                    if (!job || !File.Exists((string)f[0]))
                        return false;
                    layers[name] = new Layer { Area = (double)f[3] * (double)f[4] };
                    return true;
                case TelegramBuilder.RM_HIDE_PROGRAM_GUI:
                    return Keep("hide gui", r.Int());
                case TelegramBuilder.RM_SET_POWER_SCALING:
                    f = r.Fields("di");
                    return (double)f[0] >= 0 && (double)f[0] <= 1 && Keep("power factor", f);
                case TelegramBuilder.RM_SET_MARKING_PARAMETER_SET:
                    name = r.Str();
                    layer = Find(r.Str());
                    if (layer == null || name.Length == 0)
                        return false;
                    ParamSet(name);
                    layer.Param = name;
                    return true;
                case TelegramBuilder.RM_MOTOR_COMMAND:
                    // Axes Z, A, B and C; the state is the last command type + 1 (stop, move, reference run).
                    f = r.Fields("sidi");
                    name = (string)f[0];
                    if (name.Length != 1 || "ZABC".IndexOf(name, StringComparison.Ordinal) < 0 || (int)f[1] < 0 || (int)f[1] > 2)
                        return false;
                    axes[name] = (int)f[1] + 1;
                    return Keep("axis " + name, f);
                case TelegramBuilder.RM_SET_VIRTUAL_FIELD_TRAFO:
                    return Keep("pof transformation", r.Fields("ddd"));
                case TelegramBuilder.RM_SET_3DSYSTEM_TRAFO:
                    return Keep("3d transformation", r.Fields("ddddddd"));
                case TelegramBuilder.RM_SET_2SCANHEAD_TRAFO:
                    return Keep("2 head transformation", r.Fields(new string('d', 12)));
                case TelegramBuilder.RM_SELECT_CARD:
                    // Card types 0 and 2 exist.
                    f = r.Fields("ii");
                    return ((int)f[0] == 0 || (int)f[0] == 2) && Keep("card", f);
                case TelegramBuilder.RM_CONVERT_VECTOR2POINTS:
                    f = r.Fields("sdii");
                    return Find((string)f[0]) != null && (double)f[1] > 0 && Keep("points " + f[0], f);
                case TelegramBuilder.RM_ACTIVATE_LASER_BEAM:
                    // The on time keeps the laser on; 0 switches it off.
                    f = r.Fields(r.Left == 28 ? "ddid" : "dddd");
                    status = (double)f[3] != 0 ? status | LaserOn : status & ~LaserOn;
                    return Keep("laser beam", f);
                case TelegramBuilder.RM_REPLACE_PARAMETER:
                    layer = Find(r.Str());
                    f = r.Fields("id");
                    name = r.Left >= 2 ? r.Str() : "";
                    if (layer == null)
                        return false;
                    ParamSet(name.Length > 0 ? name : layer.Param)[(int)f[0]] = (double)f[1];
                    return true;
                case TelegramBuilder.RM_STL_SLICING:
                    // The slices become one layer named after the file, marked once per slice.
                    f = r.Fields("sddddddd");
                    if (!job || !File.Exists((string)f[0]) || (double)f[7] < 1)
                        return false;
                    layers[Path.GetFileNameWithoutExtension((string)f[0])] = new Layer { Count = (int)(double)f[7], Area = (double)f[1] * (double)f[2] };
                    return true;
                case TelegramBuilder.RM_SET_MARKING_COUNT:
                case TelegramBuilder.RM_APPLY_FILLING:
                    layer = Find(r.Str());
                    int value = r.Int();
                    if (layer == null || value < (cmd == TelegramBuilder.RM_SET_MARKING_COUNT ? 1 : 0) ||
                        (cmd == TelegramBuilder.RM_APPLY_FILLING && value > 3))
                        return false;
                    if (cmd == TelegramBuilder.RM_SET_MARKING_COUNT)
                        layer.Count = value;
                    else
                        layer.Fill = value;
                    return true;
                case TelegramBuilder.RM_SET_CONTROL_NODES_TRAFO:
                    List<object> nodes = new List<object>();
                    while (r.Left >= 28)
                        nodes.AddRange(r.Fields("iddd"));
                    return nodes.Count > 0 && Keep("control nodes", nodes.ToArray());
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the job file of that name from the job folder, or starts an empty job when there is none.
        /// </summary>
        bool OpenJob(string name, bool saveOld)
        {
            if (name.Length == 0 || (saveOld && jobName != null && !SaveJob(jobName, true)))
                return false;
            layers = new SortedDictionary<string, Layer>(StringComparer.Ordinal) { { "Default", new Layer() } };
            texts = new Dictionary<string, string>();
            string path = Path.Combine(JobFolder, name);
            if (File.Exists(path))
            {
                foreach (string[] f in File.ReadAllLines(path).Select(line => line.Split('\t')))
                {
                    if (f[0] == "T")
                        texts[f[1]] = f[2];
                    else
                        layers[f[1]] = new Layer { Param = f[2], Count = int.Parse(f[3]), Fill = int.Parse(f[4]), Area = double.Parse(f[5], CultureInfo.InvariantCulture) };
                }
            }
            jobName = name;
            actual = 0;
            status |= JobLoaded;
            return true;
        }

        bool SaveJob(string name, bool overwrite)
        {
            string path = Path.Combine(JobFolder, name);
            if (jobName == null || name.Length == 0 || (!overwrite && File.Exists(path)))
                return false;
            Directory.CreateDirectory(JobFolder);
            File.WriteAllLines(path, layers.Select(l => string.Join("\t", "L", l.Key, l.Value.Param, l.Value.Count, l.Value.Fill,
                l.Value.Area.ToString("R", CultureInfo.InvariantCulture))).Concat(texts.Select(t => "T\t" + t.Key + "\t" + t.Value)));
            jobName = name;
            return true;
        }

        /// <summary>
        /// Reads the fields of a request body in order; Values keeps them for the log.
        /// </summary>
        class Request
        {
            readonly BinaryReader reader;
            public readonly List<object> Values = new List<object>();

            public Request(byte[] body)
            {
                reader = new BinaryReader(new MemoryStream(body, 8, body.Length - 9));
            }

            public int Left
            {
                get { return (int)(reader.BaseStream.Length - reader.BaseStream.Position); }
            }

            public int Int()
            {
                return (int)Field('i');
            }

            public string Str()
            {
                return (string)Field('s');
            }

            /// <summary>
            /// i: int, d: double, s: UTF-16 string ending in NUL.
            /// </summary>
            public object[] Fields(string layout)
            {
                return layout.Select(Field).ToArray();
            }

            object Field(char kind)
            {
                object value;
                if (kind == 'i')
                    value = reader.ReadInt32();
                else if (kind == 'd')
                    value = reader.ReadDouble();
                else
                {
                    StringBuilder sb = new StringBuilder();
                    for (char c; (c = (char)reader.ReadUInt16()) != 0; )
                        sb.Append(c);
                    value = sb.ToString();
                }
                Values.Add(value);
                return value;
            }
        }
    }
}
