using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using UICommon;

namespace UICommonExample
{
    /// <summary>
    /// Loads a vision job, replicates its path with a growing X offset, prints the image
    /// locations, then prints a job list request as it goes on the wire.
    /// Usage: UICommonExample.exe [job xml file] [path count]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string jobFile = args.Length > 0 ? args[0] : "examples/UICommonExample/ExampleJob.xml";
            int pathCount = args.Length > 1 ? int.Parse(args[1]) : 3;

            XmlDocument doc = new XmlDocument();
            doc.Load(jobFile);
            Job job = new Job(doc);
            Console.WriteLine("Valid: " + job.Valid + ", paths: " + job.PathCount);

            List<Point2D> offsets = new List<Point2D>();
            for (int i = 0; i < pathCount; i++)
            {
                offsets.Add(new Point2D(100.0 * i, 0));
            }
            job.ReplicateUsingRelativeOffset(offsets);
            Console.WriteLine("Replicated to " + job.PathCount + " paths");

            List<List<ImageLocation>> paths = Job.GetImageLocations(job.JobXmlDoc);
            for (int p = 0; p < paths.Count; p++)
            {
                foreach (ImageLocation loc in paths[p])
                {
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "path {0}: X={1} Y={2} IO={3}", p + 1, loc.X, loc.Y, loc.IO));
                }
            }

            JobListRequestMsg request = new JobListRequestMsg();
            request.Type = "All";
            request.Extension = ".job";
            Console.WriteLine("Frame:");
            Console.WriteLine(Encoding.ASCII.GetString(request.Pack()));
        }
    }
}
