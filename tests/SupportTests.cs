/*
 * Exercises the support helpers for files, analog values, byte copying and hex dumps, timers and
 * the producer-consumer queue, mostly against real temp folders and background threads. Poll.Until
 * waits on a condition with a deadline, so results from watcher, timer and queue threads are
 * awaited instead of guessed with fixed sleeps. Each file test makes its own uniquely named folder
 * through Poll.TempDir, so tests never share files; the folders are left behind afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SOLNOTEC.Support;
using Xunit;

namespace LicenseSupportTests
{
    static class Poll
    {
        /// <summary>
        /// The condition is checked before the clock, so a condition that already holds returns
        /// true at once; otherwise it is re-checked every 10 ms and false comes back once more than
        /// ms milliseconds have passed.
        /// </summary>
        public static bool Until(Func<bool> done, int ms = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(10);
            }
            return true;
        }

        public static string TempDir()
        {
            // The "N" format gives 32 hex digits without dashes, so every call yields a new folder
            // name.
            string d = Path.Combine(Path.GetTempPath(), "solnotec-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }
    }

    public class SupportFileTests
    {
        [Fact]
        public void AtomicWriteReplacesAndListSkipsTempFilesSortedOrdinally()
        {
            string d = Poll.TempDir();
            SOLNOTECFile.WriteAtomic(d, "a", "1");
            // The second write must replace the first, not append to it or fail because the file
            // exists.
            SOLNOTECFile.WriteAtomic(d, "a", "2");
            Assert.Equal("2", File.ReadAllText(Path.Combine(d, "a")));
            // "B" sorts ahead of "a" because ordinal order compares character codes, and
            // upper-case letters come before lower-case ones.
            File.WriteAllText(Path.Combine(d, "B"), "");
            // A name carrying this suffix must not show up in the listing, as the next assertion
            // requires.
            File.WriteAllText(Path.Combine(d, "c" + str.ge(-111023069)), "");
            Assert.Equal(new[] { "B", "a" }, SOLNOTECFile.List(d));

            // Setting the flag creates the file and clearing it removes it again, so the final
            // listing holds only "B".
            SOLNOTECFile.SetFlag(d, "f", true);
            Assert.True(SOLNOTECFile.Exists(d, "f"));
            SOLNOTECFile.SetFlag(d, "f", false);
            SOLNOTECFile.Delete(d, "a");
            Assert.Equal(new[] { "B" }, SOLNOTECFile.List(d));
        }

        [Fact]
        public void FileFlagFollowsCreateDeleteAndRenames()
        {
            string d = Poll.TempDir();
            var changes = new List<bool>();
            using var flag = new SOLNOTECFileFlag(d, "flag");
            // The callback runs on the watcher's thread, so the list is locked both here and when
            // it is read.
            flag.onChanged = on => { lock (changes) changes.Add(on); };
            flag.Start();
            Assert.False(flag.isSet);

            SOLNOTECFile.WriteAtomic(d, "flag", "x");
            Assert.True(Poll.Until(() => flag.isSet));
            File.Move(Path.Combine(d, "flag"), Path.Combine(d, "gone"));
            Assert.True(Poll.Until(() => !flag.isSet));
            File.WriteAllText(Path.Combine(d, "flag"), "");
            Assert.True(Poll.Until(() => flag.isSet));
            File.Delete(Path.Combine(d, "flag"));
            Assert.True(Poll.Until(() => !flag.isSet));
            // Exactly four entries in this order show that each transition was reported once,
            // whether the file came or went by atomic write, rename, plain write or delete.
            lock (changes) Assert.Equal(new[] { true, false, true, false }, changes);
        }

        [Fact]
        public void WatcherRenameEventCarriesOldAndNewNames()
        {
            string d = Poll.TempDir();
            File.WriteAllText(Path.Combine(d, "old"), "");
            SOLNOTECFileEvent seen = null;
            using var w = new SOLNOTECFileWatcher(d, "*", false);
            // Only rename events are kept; create or change events raised for the same move are
            // ignored.
            w.onEvent = e => { if (e.change == SOLNOTECFileChange.Renamed) seen = e; };
            w.Start();
            File.Move(Path.Combine(d, "old"), Path.Combine(d, "new"));
            Assert.True(Poll.Until(() => seen != null));
            // The full paths must be the folder joined with each name, and all five fields are
            // compared at once.
            Assert.Equal((d, "new", "old", Path.Combine(d, "new"), Path.Combine(d, "old")),
                (seen.folder, seen.name, seen.oldName, seen.fullPath, seen.oldFullPath));
        }
    }

    public class SupportAnalogTests
    {
        [Fact]
        public void RaiseStepsByOneThenRepeatsUntilReleased()
        {
            var a = new SOLNOTECAnalog();
            var seen = new List<ushort>();
            a.onAnalog += v => { lock (seen) seen.Add(v); };
            // The first step is reported synchronously, since the list is checked without waiting.
            a.Raise(true);
            lock (seen) Assert.Equal(new ushort[] { 1 }, seen);
            // While raised, the value keeps stepping on its own, so the test waits for a few
            // repeats.
            Assert.True(Poll.Until(() => a.uShortValue >= 4));
            a.Raise(false);
            // After release the recorded values must be 1, 2, ... n with no gaps or repeats, so
            // each repeat adds exactly one.
            lock (seen) Assert.Equal(Enumerable.Range(1, seen.Count).Select(i => (ushort)i), seen);
            // A direct update skips stepping and is still reported to onAnalog.
            a.updateAnalog(42);
            lock (seen) Assert.Equal(42, seen.Last());
        }

        [Fact]
        public void RampReachesTargetExactlyInAboutTwoSeconds()
        {
            var a = new SOLNOTECAnalog();
            var seen = new List<ushort>();
            a.onAnalog += v => { lock (seen) seen.Add(v); };
            var sw = Stopwatch.StartNew();
            a.Ramp(100);
            Assert.True(Poll.Until(() => a.uShortValue == 100));
            // The wide window from 1.5 to 6 seconds allows for slow machines around the expected
            // ramp time.
            Assert.InRange(sw.ElapsedMilliseconds, 1500, 6000);
            // The ramp may never overshoot, and its last report must be the target itself.
            lock (seen) Assert.True(seen.All(v => v <= 100) && seen.Last() == 100);
        }

        [Fact]
        public void ConversionsAndScale()
        {
            Assert.Equal(32900, SOLNOTECAnalog.ToCrestron(50));
            // Percentages outside 0..100 are clamped to the ends of the 0..65535 range.
            Assert.Equal((0, 65535), (SOLNOTECAnalog.ToCrestron(-5), SOLNOTECAnalog.ToCrestron(120)));
            Assert.Equal((50, 100), (SOLNOTECAnalog.FromCrestron(32900), SOLNOTECAnalog.FromCrestron(65535)));
            // 5 sits halfway through 0..10, so it maps to halfway through 0..100, giving 50.
            Assert.Equal(50, SOLNOTECAnalog.Scale(5, 0, 10, 0, 100));
            // An input range of zero width (1..1) yields the output minimum, 7, instead of
            // dividing by zero.
            Assert.Equal(7, SOLNOTECAnalog.Scale(5, 1, 1, 7, 9));
        }
    }

    public class SupportBytesTests
    {
        [Fact]
        public void CopyRoundTripsAllBytesAndDecodesEscapes()
        {
            // All 256 byte values, so the round trip proves no value is lost or changed by the
            // string form.
            byte[] all = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            Assert.Equal(all, SOLNOTECCopy.StringToBytes(SOLNOTECCopy.BytesToString(all)));
            // \x4A is read as hex 4A, the letter J, while \xZZ is not valid hex and stays as its
            // four literal characters.
            Assert.Equal("aJb\\xZZ", SOLNOTECCopy.ToBinaryString("a\\x4Ab\\xZZ"));
        }

        [Fact]
        public void DumpLaysOutTwentyBytesALine()
        {
            // 41 bytes split into lines of 20, 20 and 1.
            byte[] data = Enumerable.Range(0, 41).Select(i => (byte)i).ToArray();
            string hex = SOLNOTECDump.Hex("L", data);
            // Substring(1) drops the one-character label before the dump is split into lines.
            string[] lines = hex.Substring(1).Split(str.ge(-111141752));
            Assert.Equal(new[] { 20, 20, 1 }, lines.Select(l => l.Split(' ').Length));
            // The second line begins at byte 20, so its second entry is byte 21.
            Assert.Equal(data[21].ToString(str.ge(-111090888)), lines[1].Split(' ')[1]);
            Assert.Equal(hex, SOLNOTECDump.Hex("L", SOLNOTECCopy.BytesToString(data)));
            // Null data yields just the label.
            Assert.Equal("L", SOLNOTECDump.Hex("L", (byte[])null));
        }
    }

    public class SupportTimerQueueTests
    {
        [Fact]
        public void TimerOneShotWaitsForStartRepeatStopsOnDispose()
        {
            int once = 0, many = 0;
            // The one-shot timer is built stopped, so it must not fire during the first 100 ms.
            var one = new SOLNOTECTimer(() => Interlocked.Increment(ref once), 20, false, false);
            var rep = new SOLNOTECTimer(20, true, true);
            // The repeating timer starts at once, so counting begins when the handler is attached.
            rep.onTimedout += () => Interlocked.Increment(ref many);
            Thread.Sleep(100);
            Assert.Equal(0, once);
            one.Start();
            Assert.True(Poll.Until(() => once == 1 && many >= 3));
            rep.Dispose();
            // A second Dispose must not throw.
            rep.Dispose();
            // The 50 ms pause lets a tick already in flight finish before the count is taken; it
            // must not grow over the next 150 ms.
            Thread.Sleep(50);
            int after = many;
            Thread.Sleep(150);
            Assert.Equal((1, after), (once, many));
            one.Dispose();
        }

        [Fact]
        public async Task QueueKeepsOrderRejectsWhenFullAndDropsOnDispose()
        {
            var got = new List<int>();
            var errors = new List<Exception>();
            var gate = new ManualResetEventSlim();
            var q = new PCQueue<int>("q", ThreadPriority.Normal, 3);
            // Handler exceptions are reported here, and the worker goes on to the next item.
            q.onException = (m, e) => { lock (errors) errors.Add(e); };
            q.onDequeued = i =>
            {
                lock (got) got.Add(i);
                // Item 0 throws, yet items 1 to 4 are still handled afterwards.
                if (i == 0) throw new InvalidOperationException();
                // Items 1 and 11 block the worker on the gate, so later items pile up in the
                // queue.
                if (i % 10 == 1) gate.Wait();
            };
            Assert.True(q.TryEnqueue(0) && q.TryEnqueue(1));
            Assert.True(Poll.Until(() => { lock (got) return got.Count == 2; }));
            Assert.True(q.TryEnqueue(2) && q.TryEnqueue(3) && q.TryEnqueue(4));
            // With item 1 held by the worker, items 2 to 4 fill all three slots, so item 5 is
            // refused; the held item does not count toward the limit.
            Assert.False(q.TryEnqueue(5));
            gate.Set();
            Assert.True(Poll.Until(() => { lock (got) return got.Count == 5; }));
            lock (got) Assert.Equal(new[] { 0, 1, 2, 3, 4 }, got);
            // Only item 0 threw, so exactly one error is recorded.
            lock (errors) Assert.Single(errors);

            q.Dispose();
            Assert.False(q.TryEnqueue(6));

            var d = new PCQueue<int>("d", ThreadPriority.Normal, 1000);
            // The same handler is reused, so item 11 blocks this worker on the gate.
            d.onDequeued = q.onDequeued;
            gate.Reset();
            Assert.True(d.TryEnqueue(11) && d.TryEnqueue(12));
            Assert.True(Poll.Until(() => { lock (got) return got.Count == 6; }));
            // Dispose runs on another task because it waits for the blocked handler to return.
            Task disposing = Task.Run(d.Dispose);
            // Once disposal has begun, enqueueing is refused even before the worker is free.
            Assert.True(Poll.Until(() => !d.TryEnqueue(13)));
            gate.Set();
            await disposing.WaitAsync(TimeSpan.FromSeconds(10));
            // Item 12 was still waiting when disposal started and is dropped, so 11 is the last
            // item handled.
            lock (got) Assert.Equal(11, got.Last());
        }
    }
}
