/*
 * Round-trips UICommon messages through Pack and Unpack to check XML payloads, binary attachments,
 * culture handling and partial input. Frames.Unpack parses the ASCII header of a packed frame and
 * checks that Content-Length covers everything after the blank line. It then splits that body into
 * the XML text and a trailing attachment of Attachment-Length bytes, and hands both to a fresh
 * message's Unpack. Each test compares the unpacked fields with what was sent.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using UICommon;
using Xunit;

namespace Robotics.Tests.UICommon
{
    /// <summary>
    /// Splits a packed frame the way NetworkInterface does and hands the parts to Unpack.
    /// </summary>
    internal static class Frames
    {
        /// <summary>
        /// The new() constraint lets the helper create the target message before filling it from
        /// the frame.
        /// </summary>
        public static T Unpack<T>(byte[] frame) where T : Message, new()
        {
            string s = Encoding.ASCII.GetString(frame);
            // The header ends at the first blank line, and start is the first byte of the body.
            int start = s.IndexOf("\n\n") + 2;
            int content = int.Parse(Regex.Match(s, @"Content-Length: (\d+)\n").Groups[1].Value);
            int attLength = int.Parse(Regex.Match(s, @"Attachment-Length: (\d+)\n").Groups[1].Value);
            // Content-Length counts the XML plus the attachment, so it must equal every byte after
            // the header. For example, a 100-byte frame with a 40-byte header gives 60.
            Assert.Equal(frame.Length - start, content);

            // The XML is the body minus its last attLength bytes.
            string xml = s.Substring(start, content - attLength);
            byte[] attachment = new byte[attLength];
            // The attachment is copied from the raw frame, not from the decoded string, because
            // ASCII decoding replaces bytes above 127.
            Buffer.BlockCopy(frame, start + content - attLength, attachment, 0, attLength);
            T msg = new T();
            msg.Unpack(ref xml, ref attachment);
            return msg;
        }
    }

    public class MessageTests
    {
        [Fact]
        public void XmlPayloadRoundTrip()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement list = doc.CreateElement("List");
            XmlElement job = doc.CreateElement("Job");
            job.SetAttribute("Name", "Part A");
            list.AppendChild(job);

            JobListReplyMsg sent = new JobListReplyMsg();
            sent.JobList = list;
            sent.Success = true;
            sent.Notes = "two words";
            JobListReplyMsg got = Frames.Unpack<JobListReplyMsg>(sent.Pack());

            Assert.Equal("Part A", ((XmlElement)got.JobList.FirstChild).GetAttribute("Name"));
            Assert.True(got.Success);
            Assert.Equal("two words", got.Notes);
            // Extensions exists but has no children when nothing was added to it.
            Assert.False(got.Extensions.HasChildNodes);
        }

        [Fact]
        public void AttachmentRoundTripKeepsPatternSize()
        {
            SavePatternRequestMsg sent = new SavePatternRequestMsg();
            sent.JobName = "job";
            // A 3 by 2 pattern with six bytes travels as the attachment, and Width and Height must
            // come back with it.
            sent.Pattern = new FlatImage(3, 2, new byte[] { 1, 2, 3, 4, 5, 6 });
            SavePatternRequestMsg got = Frames.Unpack<SavePatternRequestMsg>(sent.Pack());

            Assert.Equal(3, got.Pattern.Width);
            Assert.Equal(2, got.Pattern.Height);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, got.Pattern.Data);
            Assert.Equal("job", got.JobName);
        }

        [Fact]
        public void LocalizedDoublesTravelInvariant()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 1.25 would be written as "1,25", so this culture shows whether Pack
            // formats doubles with the invariant culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                CalibrateSystemReplyMsg sent = new CalibrateSystemReplyMsg();
                sent.GalvoToPixelScale = 1.25;
                // Appended to the element the constructor registered, as callers do.
                XmlElement stat = sent.Statistics.OwnerDocument.CreateElement("Stat");
                // Marking the stat as a double makes its value subject to the same number
                // conversion as the message's own fields.
                stat.SetAttribute(UIXMLTags.TYPE_TAG, UIXMLTags.DOUBLE_TAG);
                stat.SetAttribute(UIXMLTags.VALUE_TAG, "0,5");
                sent.Statistics.AppendChild(stat);
                byte[] frame = sent.Pack();

                string wire = Encoding.ASCII.GetString(frame);
                Assert.Contains("\"1.25\"", wire);
                // The "0,5" value typed as double goes out as "0.5" and is written back as "0,5"
                // on unpack under de-DE.
                Assert.Contains("\"0.5\"", wire);
                CalibrateSystemReplyMsg got = Frames.Unpack<CalibrateSystemReplyMsg>(frame);
                Assert.Equal(1.25, got.GalvoToPixelScale);
                Assert.Equal("0,5", ((XmlElement)got.Statistics.FirstChild).GetAttribute(UIXMLTags.VALUE_TAG));
            }
            finally
            {
                // The thread's culture is restored so that later tests on this thread format
                // numbers as before.
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void UnpackLeavesMissingFieldsAlone()
        {
            JobListRequestMsg msg = new JobListRequestMsg();
            msg.Type = "All";
            // The XML carries only Extension, so Type must keep the "All" set before Unpack;
            // Unpack assigns only the fields it finds.
            string xml = "<Message Type=\"1003\"><Extension Type=\"string\" Value=\".job\" /></Message>";
            // An empty array stands for a frame without an attachment.
            byte[] none = new byte[0];
            msg.Unpack(ref xml, ref none);

            Assert.Equal("All", msg.Type);
            Assert.Equal(".job", msg.Extension);
        }
    }
}
