/*
 * Tests Job's replication of paths on the example job XML, which is loaded fresh for each test so
 * edits never carry over. Replicate and ReplicateUsingRelativeOffset grow the paths under the
 * ReturnTool and rewrite the Input Count parameter, the connections, the names and the image
 * positions. The tests read the results back through JobXmlDoc, GetPath, Images and
 * GetImageLocations. The last two tests check that a job with a second ReturnTool, or with no
 * path, is left with its XML unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using UICommon;
using Xunit;

namespace Robotics.Tests.UICommon
{
    /// <summary>
    /// Runs on the job file shipped with the example: one path holding two Image nodes.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// CallerFilePath fills source with this file's path at compile time, so the example job is
        /// found three directories up and into examples, whatever the working directory is.
        /// </summary>
        private static Job LoadExampleJob([CallerFilePath] string source = "")
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Path.GetDirectoryName(source), "..", "..", "..", "examples", "UICommonExample", "ExampleJob.xml"));
            return new Job(doc);
        }

        private static XmlNode ReturnTool(Job job)
        {
            // Finds the Tool node whose Type attribute is ReturnTool; the example job has one.
            return XMLUtilities.GetSingleNodeByTypeAttributeAndAttributeValue(job.JobXmlDoc, "Tool", "Type", "ReturnTool");
        }

        [Fact]
        public void ReplicateWiresEveryPathIntoTheReturnTool()
        {
            Job job = LoadExampleJob();
            Assert.True(job.Valid);
            Assert.Equal(1, job.PathCount);

            // The single path of the example becomes three paths.
            job.Replicate(3);

            Assert.Equal(3, job.PathCount);
            XmlNode returnTool = ReturnTool(job);
            Assert.Equal("3", returnTool.SelectSingleNode("ParameterList/Parameter[@Name='Input Count']/@Value").Value);
            XmlNodeList connections = returnTool.SelectNodes("ConnectionList/Connection");
            // Connection i is named Input_i and has Blob_i as its source, which is the name of
            // path i+1. GetPath is therefore 1-based, while the connections are 0-based.
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal("Input_" + i, connections[i].Attributes["Name"].Value);
                Assert.Equal("Blob_" + i, connections[i].Attributes["Source"].Value);
                Assert.Equal(connections[i].Attributes["Source"].Value, job.GetPath(i + 1).Attributes["Name"].Value);
            }
            // Images run across all paths, two per path, so index 5 is the second image of the
            // third path (0 and 1 in path 1, 2 and 3 in path 2, 4 and 5 in path 3).
            Assert.Equal("Image_5", job.Images[5].Attributes["Name"].Value);
            // The renamed acquire tools stay connected to their own path's tool.
            Assert.Equal("Acquire_5", job.GetPath(3).SelectNodes("ConnectionList/Connection")[1].Attributes["Source"].Value);
        }

        [Fact]
        public void RelativeOffsetsMoveEachPathsImages()
        {
            Job job = LoadExampleJob();
            // Each offset applies to one path: path 1 moves by (0, 0) and path 2 by (100, 5). The
            // first image starts at X 10.5, so its copy in path 2 lands at 110.5. The second
            // image's Y of 25 is its starting 20 plus 5, and its IO of 2 is unchanged.
            job.ReplicateUsingRelativeOffset(new List<Point2D> { new Point2D(0, 0), new Point2D(100, 5) });

            List<List<ImageLocation>> paths = Job.GetImageLocations(job.JobXmlDoc);
            Assert.Equal(2, paths.Count);
            Assert.Equal(10.5, paths[0][0].X);
            Assert.Equal(110.5, paths[1][0].X);
            Assert.Equal(25, paths[1][1].Y);
            Assert.Equal(2, paths[1][1].IO);
            // Images[3] is path 2's second image, and its X attribute is the example's 30 plus
            // 100, written without decimals.
            Assert.Equal("130", job.Images[3].Attributes["X"].Value);
        }

        [Fact]
        public void ReplicateWritesGivenLocations()
        {
            Job job = LoadExampleJob();
            // One path is built per inner list, and each ImageLocation's X, Y and IO is written
            // into the matching Image node in order.
            job.Replicate(new List<List<ImageLocation>>
            {
                new List<ImageLocation> { new ImageLocation(1, 2, 1), new ImageLocation(3, 4, 2) },
                new List<ImageLocation> { new ImageLocation(5, 6, 1), new ImageLocation(7.5, 8, 2) },
            });

            Assert.Equal(2, job.PathCount);
            // Images[3] is path 2's second image, with X 7.5, and Images[2] is path 2's first
            // image, with Y 6.
            Assert.Equal("7.5", job.Images[3].Attributes["X"].Value);
            Assert.Equal("6", job.Images[2].Attributes["Y"].Value);
        }

        [Fact]
        public void JobWithTwoReturnToolsIsInvalidAndNotReplicated()
        {
            Job job = LoadExampleJob();
            XmlNode returnTool = ReturnTool(job);
            // Appending a deep clone next to the original leaves the job with two ReturnTools.
            returnTool.ParentNode.AppendChild(returnTool.CloneNode(true));
            // The snapshot is taken after the edit, so the comparison covers only what Replicate
            // does.
            string before = job.JobXmlDoc.OuterXml;

            // Valid and Replicatable reflect the document as it stands after the edit.
            Assert.False(job.Valid);
            Assert.False(job.Replicatable);
            job.Replicate(3);
            Assert.Equal(before, job.JobXmlDoc.OuterXml);
        }

        [Fact]
        public void JobWithoutPathsIsNotReplicated()
        {
            Job job = LoadExampleJob();
            XmlNode returnTool = ReturnTool(job);
            // Removing the only path leaves the job valid, but Replicate then has nothing to copy
            // and changes nothing.
            returnTool.RemoveChild(job.GetPath(1));
            string before = job.JobXmlDoc.OuterXml;

            Assert.True(job.Valid);
            job.Replicate(3);
            Assert.Equal(before, job.JobXmlDoc.OuterXml);
        }
    }
}
