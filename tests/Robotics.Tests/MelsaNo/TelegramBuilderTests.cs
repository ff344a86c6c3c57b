/*
 * Checks TelegramBuilder's framing on fixed byte arrays. A body is a length, a command, a payload
 * and a checksum byte, and framing wraps it in STX 0x02 and ETX 0x03, putting a 0x10 before any
 * 0x10, 0x02 or 0x03 inside. AddFrame and ExtractCommand must round-trip, CheckTelegram must split
 * a stream at the end of each frame, and ExtractCommand reports each kind of bad frame with its
 * own negative code.
 */
using System;
using System.Linq;
using MelsaNo;
using Xunit;

namespace Robotics.Tests.MelsaNo
{
    public class TelegramBuilderTests
    {
        // A status answer: length 8, command 4, status 0x030210 (DLE, STX and ETX bytes), checksum 6.
        static readonly byte[] Body = { 8, 0, 0, 0, 4, 0, 0, 0, 0x10, 0x02, 0x03, 0, 6 };
        /// <summary>
        /// Framing the body gives each of the three control bytes in the status a 0x10 prefix, so
        /// 13 body bytes plus 3 escapes plus STX and ETX make 18.
        /// </summary>
        static readonly byte[] Framed = { 2, 8, 0, 0, 0, 4, 0, 0, 0, 0x10, 0x10, 0x10, 0x02, 0x10, 0x03, 0, 6, 3 };

        [Fact]
        public void FramingEscapesAndExtractionRestores()
        {
            // The checksum covers every byte but the last, which holds it.
            Assert.Equal(6, TelegramBuilder.GetChecksum(Body, Body.Length - 1));
            // A bare command body is length 4, command 4 and checksum 8.
            Assert.Equal(new byte[] { 4, 0, 0, 0, 4, 0, 0, 0, 8 }, TelegramBuilder.MakeCommand(4));
            int len = Body.Length;
            Assert.Equal(Framed, TelegramBuilder.AddFrame(Body, ref len));
            Assert.Equal(Framed.Length, len);
            int cmd = 0;
            byte[] buf = (byte[])Framed.Clone();
            Assert.Equal(1, TelegramBuilder.ExtractCommand(ref cmd, ref buf));
            Assert.Equal(4, cmd);
            // Extraction strips the frame, the escapes and the header, leaving the status at
            // offset 0.
            Assert.Equal(0x030210u, BitConverter.ToUInt32(buf, 0));
        }

        [Fact]
        public void CheckTelegramSplitsFramesAndKeepsPartialOnes()
        {
            byte[] rest;
            // A complete frame followed by the start of another returns 1 and hands back the
            // leftover bytes.
            Assert.Equal(1, TelegramBuilder.CheckTelegram(Framed.Concat(new byte[] { 2, 9 }).ToArray(), out rest));
            Assert.Equal(new byte[] { 2, 9 }, rest);
            byte[] part = Framed.Take(10).ToArray();
            // A frame cut short returns 0 and keeps all its bytes for the next read.
            Assert.Equal(0, TelegramBuilder.CheckTelegram(part, out rest));
            Assert.Equal(part, rest);
            // Data that starts with ETX instead of STX returns -1.
            Assert.Equal(-1, TelegramBuilder.CheckTelegram(new byte[] { 3, 2 }, out rest));
        }

        [Fact]
        public void ConnectionRequestTakesAnAlphabeticPassword()
        {
            byte[] t = TelegramBuilder.MakeCommand(1, "ab");
            // The length of 10 counts the 4-byte command, a and b at two bytes each, and a
            // two-byte terminator.
            Assert.Equal(new byte[] { 10, 0, 0, 0, 1, 0, 0, 0, (byte)'a', 0, (byte)'b', 0, 0, 0 }, t.Take(14).ToArray());
        }

        [Fact]
        public void VectorGraphicWithoutLayerEndsWithTheInt()
        {
            byte[] t = TelegramBuilder.MakeCommand(32, "a", 1.0, 2.0, 3.0, 4.0, 7);
            Assert.Equal(51, t.Length);
            // Of the 51 bytes, the int sits at offsets 46 to 49, just before the single checksum
            // byte at 50.
            Assert.Equal(7, BitConverter.ToInt32(t, 46));
        }

        [Theory]
        [InlineData(10, -1, -2)]   // truncated: no ETX
        [InlineData(5, -1, -3)]    // fewer than 8 body bytes
        [InlineData(18, 1, -4)]    // length header does not match
        [InlineData(18, 16, -5)]   // checksum does not match
        public void ExtractCommandRejectsBadFrames(int keep, int changeAt, int expected)
        {
            byte[] buf = Framed.Take(keep).ToArray();
            // Truncated cases get an ETX added so they reach the later checks; the -2 case is left
            // without one.
            if (keep < Framed.Length && expected != -2)
                buf = buf.Concat(new byte[] { 3 }).ToArray();
            if (changeAt >= 0)
                buf[changeAt]++;
            int cmd = 0;
            Assert.Equal(expected, TelegramBuilder.ExtractCommand(ref cmd, ref buf));
        }
    }
}
