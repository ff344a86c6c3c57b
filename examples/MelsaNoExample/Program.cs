using System;
using MelsaNo;

namespace MelsaNoExample
{
    /// <summary>
    /// Marks a job twice through the remote control interface of the laser-marking program on this machine.
    /// Usage: MelsaNoExample.exe [port] [job name]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 2607;
            string job = args.Length > 1 ? args[1] : "Example";
            byte[] ip = { 127, 0, 0, 1 };

            ILDRemoteControl remote = new DRADANOR_Functions();
            remote.SetTimeout(2000);
            if (remote.OpenConnection(ref ip, port) != 1)
            {
                Console.WriteLine("No connection to 127.0.0.1:" + port);
                remote.CloseConnection();
                return;
            }
            Console.WriteLine("Version: " + remote.GetVersion().TrimEnd('\0'));
            Console.WriteLine("Remote mode on: " + remote.SwitchRemoteMode(true));
            Console.WriteLine("Open job " + job + ": " + remote.OpenJob(job, false));
            Console.WriteLine("Set text: " + remote.SetText("Text1", "Hello"));
            Console.WriteLine("Start marking: " + remote.StartMarking() + ", " + remote.StartMarking());
            Console.WriteLine("Executions: " + remote.GetActualExecutions());
            Console.WriteLine("State: 0x" + remote.GetState().ToString("X"));
            Console.WriteLine("Last telegram: " + remote.GetByteStream());
            // The connection thread runs in the foreground, so the program ends only after this.
            remote.CloseConnection();
        }
    }
}
