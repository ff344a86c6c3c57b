/*
 * Exercises the UICommon collection and logging helpers: a fixed-size circular list, a
 * capacity-bounded observable queue, a console line buffer and a file data logger. Each test
 * builds a fresh instance, feeds it more items than it can hold, and checks what remains. For the
 * circular list it also checks which change notifications were raised. The logger test works in a
 * random temp directory that its finally block deletes, so files from one run never reach another.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using UICommon;
using Xunit;

namespace Robotics.Tests.UICommon
{
    public class HelperTests
    {
        [Fact]
        public void CircularListOverwritesTheOldestAndNotifies()
        {
            CircularList<int> list = new CircularList<int>(3);
            List<NotifyCollectionChangedAction> actions = new List<NotifyCollectionChangedAction>();
            // Only the action of each event is kept, so the whole order of notifications can be
            // compared as one array.
            list.CollectionChanged += (s, e) => actions.Add(e.Action);
            // With capacity 3, adds 1 to 3 fill the list, and 4 and 5 overwrite 1 and 2. That
            // leaves 3, 4, 5 in oldest-first order.
            for (int i = 1; i <= 5; i++)
            {
                list.Add(i);
            }

            Assert.Equal(new[] { 3, 4, 5 }, list.ToArray());
            Assert.Equal(3, list.Count);
            // IndexOf counts from the oldest kept item, so 5, the newest, sits at index 2.
            Assert.Equal(2, list.IndexOf(5));
            // Index 0 is the oldest kept item, 3, so the set replaces it and First then returns 9.
            list[0] = 9;
            Assert.Equal(9, list.First());
            // The two adds that overwrite, like the set, raise Reset: the count did not grow.
            NotifyCollectionChangedAction add = NotifyCollectionChangedAction.Add, reset = NotifyCollectionChangedAction.Reset;
            Assert.Equal(new[] { add, add, add, reset, reset, reset }, actions.ToArray());
        }

        [Fact]
        public void ObservableQueueKeepsTheNewestWithinCapacity()
        {
            ObservableQueue<string> queue = new ObservableQueue<string>(2);
            queue.Add("a");
            queue.Enqueue("b");
            // Add and Enqueue both obey the capacity: with room for two, the third item pushes out
            // "a".
            queue.Add("c");
            Assert.Equal(new[] { "b", "c" }, queue.ToArray());
            Assert.Equal("b", queue.Dequeue());

            // The test only checks that a capacity of -1 keeps both of two adds.
            ObservableQueue<string> unbounded = new ObservableQueue<string>(-1);
            unbounded.Add("a");
            unbounded.Add("b");
            Assert.Equal(2, unbounded.Count);
        }

        [Fact]
        public void ObservableQueueWithCapacityZeroKeepsTheNewest()
        {
            // Capacity 0 still keeps one item, the newest, rather than none.
            ObservableQueue<string> queue = new ObservableQueue<string>(0);
            queue.Add("a");
            queue.Enqueue("b");
            Assert.Equal(new[] { "b" }, queue.ToArray());
        }

        [Fact]
        public void ConsoleLinesBufferDropsTheOldestThird()
        {
            // Eight lines go into a four-line buffer, and the text keeps line3 to line7 after a
            // "...\n" marker. Kept lines end in "\r\n", while the marker ends in "\n".
            ConsoleLinesBuffer buffer = new ConsoleLinesBuffer(4);
            for (int i = 0; i < 8; i++)
            {
                buffer.Append("line" + i);
            }

            string text = buffer.Buffer.ToString();
            Assert.StartsWith("...\nline3\r\n", text);
            Assert.EndsWith("line6\r\nline7\r\n", text);
        }

        [Fact]
        public void DataLoggerWritesOnlyAfterInit()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                string path = Path.Combine(dir, "log.txt");
                // This existing content shows that Log before InitLogFile neither writes to the
                // file nor truncates it.
                File.WriteAllText(path, "old\n");
                DataLogger logger = new DataLogger(path);
                logger.Log("early");
                Assert.Equal("old\n", File.ReadAllText(path));

                // After a successful InitLogFile the old content is gone, and the object overload
                // writes the value's text, "2".
                Assert.True(logger.InitLogFile());
                logger.Log("first");
                logger.Log((object)2);
                Assert.Equal(new[] { "first", "2" }, File.ReadAllLines(path));

                // A path under a directory that does not exist makes InitLogFile return false, and
                // a later Log creates no file.
                DataLogger missing = new DataLogger(Path.Combine(dir, "no", "log.txt"));
                Assert.False(missing.InitLogFile());
                missing.Log("dropped");
                Assert.False(File.Exists(missing.LogFilePathName));
            }
            finally
            {
                // The recursive delete removes the log file together with the directory.
                Directory.Delete(dir, true);
            }
        }
    }
}
