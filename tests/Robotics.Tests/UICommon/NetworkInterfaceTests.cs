/*
 * Tests NetworkInterface against a TcpListener that plays the controller on a loopback port the OS
 * chooses. The constructor registers handlers for two reply IDs, opens the interface and accepts
 * its connection, so each test starts with a live socket pair. Handlers push what they decode into
 * a BlockingCollection, which Next drains with a bounded wait. ReadFrame reads what the interface
 * sends, and Write pushes raw bytes the other way, so tests can split, join or corrupt frames.
 * xunit builds a new instance for each test and calls Dispose afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UICommon;
using Xunit;

namespace Robotics.Tests.UICommon
{
    /// <summary>
    /// A TcpListener plays the controller that the NetworkInterface connects to.
    /// </summary>
    public class NetworkInterfaceTests : IDisposable
    {
        private TcpListener _listener;
        private NetworkInterface _net;
        private TcpClient _peer;
        private NetworkStream _stream;
        /// <summary>
        /// Handlers hand decoded values to the test through this blocking collection, and Next
        /// waits on it.
        /// </summary>
        private BlockingCollection<string> _received = new BlockingCollection<string>();

        public NetworkInterfaceTests()
        {
            // Port 0 makes the OS pick a free port, which the Port property reads back.
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            _net = new NetworkInterface("127.0.0.1", Port);
            _net.RegisterForMessage(UIMessageIDs.JOB_LIST_REPLY_MSG_ID, OnJobListReply);
            _net.RegisterForMessage(UIMessageIDs.CALIBRATION_PLATE_REPLY_MSG_ID, (d, a) =>
            {
                CalibrationPlateDescriptionReplyMsg m = new CalibrationPlateDescriptionReplyMsg();
                m.Unpack(ref d, ref a);
                _received.Add(m.CalibrationPlateName);
            });
            Connect();
        }

        private void OnJobListReply(string d, byte[] a)
        {
            JobListReplyMsg m = new JobListReplyMsg();
            m.Unpack(ref d, ref a);
            _received.Add(m.Notes);
        }

        private void Connect()
        {
            // Open has to succeed first, so that there is a connection for the listener to accept
            // within the hang bound.
            Assert.True(_net.Open());
            var accept = _listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(Waits.HangBoundMs));
            _peer = accept.Result;
            _stream = _peer.GetStream();
            // The read timeout makes ReadFrame fail instead of blocking for ever when nothing is
            // sent.
            _stream.ReadTimeout = Waits.HangBoundMs;
        }

        public void Dispose()
        {
            _net.Close();
            _peer.Close();
            _listener.Stop();
        }

        private int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        private string Next()
        {
            string s;
            // TryTake returns false once the bound passes, so a missing delivery fails with this
            // message rather than hanging.
            Assert.True(_received.TryTake(out s, Waits.HangBoundMs), "no message delivered");
            return s;
        }

        private static byte[] Reply(string notes)
        {
            JobListReplyMsg m = new JobListReplyMsg();
            m.Notes = notes;
            return m.Pack();
        }

        private void Write(byte[] data)
        {
            _stream.Write(data, 0, data.Length);
            _stream.Flush();
        }

        private byte[] ReadFrame()
        {
            List<byte> frame = new List<byte>();
            // Reading one byte at a time consumes nothing past the header before Content-Length is
            // known.
            while (!Encoding.ASCII.GetString(frame.ToArray()).EndsWith("\n\n"))
            {
                int b = _stream.ReadByte();
                // A result of -1 means the interface closed the connection in the middle of a
                // frame.
                Assert.NotEqual(-1, b);
                frame.Add((byte)b);
            }
            string header = Encoding.ASCII.GetString(frame.ToArray());
            byte[] body = new byte[int.Parse(Regex.Match(header, @"Content-Length: (\d+)").Groups[1].Value)];
            // Read may return fewer bytes than asked for, so the loop repeats until the body is
            // full.
            for (int read = 0; read < body.Length; )
            {
                read += _stream.Read(body, read, body.Length - read);
            }
            frame.AddRange(body);
            return frame.ToArray();
        }

        [Fact]
        public void MessagesTravelBothWays()
        {
            JobListRequestMsg request = new JobListRequestMsg();
            request.Type = "All";
            _net.Send(request);
            CalibrationPlateDescriptionRequestMsg plate = new CalibrationPlateDescriptionRequestMsg();
            plate.CalibrationPlateName = "Plate 1.5";
            // Two back-to-back sends must come out as two separate frames, in send order.
            _net.Send(plate);

            Assert.Equal("All", Frames.Unpack<JobListRequestMsg>(ReadFrame()).Type);
            Assert.Equal("Plate 1.5", Frames.Unpack<CalibrationPlateDescriptionRequestMsg>(ReadFrame()).CalibrationPlateName);

            Write(Reply("plain"));
            CalibrationPlateDescriptionReplyMsg reply = new CalibrationPlateDescriptionReplyMsg();
            reply.CalibrationPlateName = "localized";
            Write(reply.Pack());
            // Each reply reaches the handler registered for its message ID, in the order the
            // replies arrived.
            Assert.Equal("plain", Next());
            Assert.Equal("localized", Next());
        }

        [Fact]
        public void SplitAndJoinedFramesAreAllDelivered()
        {
            List<byte> data = new List<byte>(Reply("a"));
            data.AddRange(Reply("b"));
            // The first 30 bytes cut frame "a" short, and the second write carries the rest of it
            // joined to all of frame "b". The receiver must therefore buffer partial data and also
            // split joined frames.
            Write(data.GetRange(0, 30).ToArray());
            // The pause makes it likely that the two writes reach the interface as separate reads.
            Thread.Sleep(200);
            Write(data.GetRange(30, data.Count - 30).ToArray());

            Assert.Equal("a", Next());
            Assert.Equal("b", Next());
        }

        [Fact]
        public void HeaderWithoutContentLengthDropsTheBuffer()
        {
            // Kept as leftover, the bad header would be parsed again with the next frame's
            // Content-Length and the connection would close.
            Write(Encoding.ASCII.GetBytes("UIMessage\nAttachment-Length: 0\n\n<Message Type=\"1004\" />"));
            // The pause lets the bad bytes be handled on their own before the good frame arrives.
            Thread.Sleep(300);
            Write(Reply("kept"));

            Assert.Equal("kept", Next());
            // The bad header was dropped without closing the connection.
            Assert.True(_net.IsConnected);
        }

        [Fact]
        public void OpenAfterALostConnectionReceivesAgain()
        {
            ManualResetEventSlim lost = new ManualResetEventSlim();
            // Closing the peer's socket should make the interface raise ConnectionWasLost.
            _net.ConnectionWasLost += (s, e) => lost.Set();
            _peer.Close();
            Assert.True(lost.Wait(Waits.HangBoundMs), "loss not noticed");

            // Close cleared the callbacks, so they are registered again as before the first Open.
            _net.RegisterForMessage(UIMessageIDs.JOB_LIST_REPLY_MSG_ID, OnJobListReply);
            // Out of xunit's context, which would wait for the new worker to end, as for the first Open.
            SynchronizationContext.SetSynchronizationContext(null);
            // A second Open and accept replaces _peer and _stream, so Dispose closes the new
            // socket.
            Connect();
            Write(Reply("again"));
            Assert.Equal("again", Next());
        }

        [Fact]
        public void ConnectivityTestHonoursItsTimeout()
        {
            // A reachable listener has to answer true within the hang bound.
            Assert.True(new NetworkInterface("127.0.0.1", Port).TestForConnectivity(Waits.HangBoundMs));

            // A listener whose backlog is full lets further connects hang.
            TcpListener full = new TcpListener(IPAddress.Loopback, 0);
            // A backlog of 1 lets only a few pending connects queue on this listener.
            full.Start(1);
            int port = ((IPEndPoint)full.LocalEndpoint).Port;
            List<TcpClient> fillers = new List<TcpClient>();
            for (int i = 0; i < 4; i++)
            {
                TcpClient c = new TcpClient();
                // The connects are started without waiting for them, so they fill the backlog.
                c.BeginConnect(IPAddress.Loopback, port, null, null);
                fillers.Add(c);
            }
            // The pause gives the filler connects time to reach the listener before the timed
            // test.
            Thread.Sleep(200);
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                // With the backlog full, the connect cannot complete, so the test must return
                // false after about its 300 ms timeout.
                Assert.False(new NetworkInterface("127.0.0.1", port).TestForConnectivity(300));
                // A wait fixed at 2000 ms, whatever the timeout, would reach this bound.
                Assert.True(watch.ElapsedMilliseconds < 2000, watch.ElapsedMilliseconds + " ms");
            }
            finally
            {
                // Closing the fillers and stopping the listener releases the port even when the
                // assertions fail.
                fillers.ForEach(c => c.Close());
                full.Stop();
            }
        }
    }
}
