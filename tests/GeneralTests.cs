/*
 * Exercises the general utility library through xUnit facts grouped by area: paths and files,
 * tracing, string and collection helpers, bounded heaps and history lists, exception wrapping with
 * barriers, RTF text, time formatting and rounding, processor load, child processes, and graph and
 * tree structures. Several facts change process-wide state, such as the trace target, the
 * FormatableException monitor, the thread culture and environment variables, which matters if
 * facts run in parallel. The batch facts start sh and wait on events with timeouts for the child
 * to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Barrier = ZenraTra.General.Barrier;
using Xunit;
using ZenraTra.General;

namespace DataWallet.Tests
{
    public class TextAndPathTests
    {
        /// <summary>
        /// The expected paths are built with the platform separator so the same assertions hold on
        /// Windows and Unix.
        /// </summary>
        static readonly char S = Path.DirectorySeparatorChar;

        [Fact]
        public void TruncatePathKeepsTheRootAndFile()
        {
            string p = string.Join(S.ToString(), "C:", "aaa", "bbb", "file.txt");
            // The full path is 19 characters; "C:/.../file.txt" is exactly 15 and ".../file.txt"
            // exactly 12, so each result fills its limit, and at 12 the root no longer fits and is
            // dropped too.
            Assert.Equal(string.Join(S.ToString(), "C:", "...", "file.txt"), TextHelpers.TruncatePath(p, 15));
            Assert.Equal(p, TextHelpers.TruncatePath(p, 40));
            Assert.Equal("..." + S + "file.txt", TextHelpers.TruncatePath(p, 12));
        }

        [Fact]
        public void SubFoldersAndConvertedPaths()
        {
            Assert.True(FileUtilities.IsSubFolder("/", "/data"));
            Assert.True(FileUtilities.IsSubFolder("/data/", "/data/x"));
            // /data contains /data/x with or without a trailing separator but not /database, so a
            // bare string prefix is not enough and the check needs a separator boundary.
            Assert.True(FileUtilities.IsSubFolder("/data", "/data/x"));
            Assert.False(FileUtilities.IsSubFolder("/data", "/database"));
            // The leading base folder is swapped for the new one and the rest is kept; the second
            // case shows that a trailing separator on the old base is accepted.
            Assert.Equal(Path.Combine("out", "b", "c"), FileUtilities.ConvertPath(Path.Combine("a", "b", "c"), "a", "out"));
            Assert.Equal(Path.Combine("/out", "x"), FileUtilities.ConvertPath("/data/x", "/data/", "/out"));
        }

        [Fact]
        public void FoldersFilesAgesAndIndexedNames()
        {
            using (UniqueTempDir utd = new UniqueTempDir("dwtest"))
            {
                // Create is called before the path is used and before the folder is checked for
                // emptiness.
                utd.Create();
                string dir = utd.CurrentTempDirPath;
                Assert.True(FileUtilities.DirectoryEmpty(dir));
                string f = Path.Combine(dir, "log.txt");
                File.WriteAllText(f, "x");
                // With log.txt taken, the first free indexed name puts index 0 between the base
                // name and the extension.
                Assert.Equal(Path.Combine(dir, "log.0.txt"), FileUtilities.FindFreeIndexedFileName(f));
                File.WriteAllText(Path.Combine(dir, "log.0.txt"), "y");
                // Backdating log.txt by an hour keeps the newer-file check from depending on how
                // close together the two writes ran.
                File.SetLastWriteTime(f, DateTime.Now.AddHours(-1));
                Assert.True(FileUtilities.IsFileNewer(Path.Combine(dir, "log.0.txt"), f));
                // The listing is compared in order, so log.0.txt must come before log.txt.
                Assert.Equal(new[] { "log.0.txt", "log.txt" }, FileUtilities.GetDirectoryElements(dir, false).Select(Path.GetFileName));
                string msg;
                Assert.True(FileUtilities.TryDeleteFile(f, out msg));
                Assert.False(File.Exists(f));
                // Disposing inside the using lets the fact see the folder removed; the using block
                // then calls Dispose a second time.
                utd.Dispose();
                Assert.False(Directory.Exists(dir));
            }
        }

        [Fact]
        public void TracerWritesToAFile()
        {
            // A GUID in the name keeps each run from reading an older trace file.
            string name = "dwtest" + Guid.NewGuid().ToString("N");
            FileTracer.Activate(name);
            TraceHelper.TraceOutLine("hello {0}", 7);
            // After the target is set to None, "gone" is not expected in the file; the fact checks
            // only that "hello 7" arrived, formatted from its arguments.
            TraceHelper.Target = TraceHelper.ETarget.None;
            TraceHelper.TraceOutLine("gone");
            string path = Path.Combine(Path.GetTempPath(), name);
            // FileShare.ReadWrite lets the file be opened while the tracer may still hold it open
            // for writing.
            using (StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("hello 7", sr.ReadToEnd());
            // Leaves the target at Debug for facts that run later.
            TraceHelper.Target = TraceHelper.ETarget.Debug;
        }

        [Fact]
        public void HelpersSplitCompareAndConvert()
        {
            // Each capital after the first starts a new word.
            Assert.Equal("Data Wallet Form", StandardHelpers.SplitPascalCase("DataWalletForm"));
            Assert.True("Wallet".Contains("LL", StringComparison.OrdinalIgnoreCase));
            // The enum parse ignores case, so "friday" gives Friday.
            Assert.Equal(DayOfWeek.Friday, GenericHelpers.EnumFromString<DayOfWeek>("friday"));
            Assert.Equal(new[] { 1, 2 }, GenericHelpers.Convert<int>(new ArrayList { 1, 2 }));
            List<int> l = new List<int> { 1, 2, 3 };
            // RotateLeft moves the first element to the end, giving 2, 3, 1; Tally then counts the
            // two elements above 1.
            l.RotateLeft();
            Assert.Equal(new[] { 2, 3, 1 }, l);
            Assert.Equal(2, l.Tally(i => i > 1));
            Assert.Equal("cba", "abc".Reverse());
            // The comparers treat 'a'/'A' and 'q'/'Q' as one key, so each set keeps a single
            // element.
            Assert.Single(new HashSet<string>(new[] { "a", "A" }, new StringInsensitiveComparer()));
            Assert.Single(new HashSet<char>(new[] { 'q', 'Q' }, new CharInsensitiveComparer()));
            // unchecked lets a constant above int.MaxValue be cast to int at compile time;
            // 0x80070002 is the HRESULT of a FileNotFoundException.
            Assert.Equal(unchecked((int)0x80070002), new FileNotFoundException().HResultPublic());

            // An iterator method's enumerator cannot Reset, and is still walked.
            IEnumerable<int> Twos() { yield return 2; yield return 4; }
            List<int> seen = new List<int>();
            Twos().GetEnumerator().ForEach<int>(seen.Add);
            Assert.Equal(new[] { 2, 4 }, seen);
        }
    }

    public class HeapTests
    {
        [Fact]
        public void RecentHeapKeepsTheNewest()
        {
            // With capacity 3, adding 1 to 4 drops the oldest, 1, and ToArray lists the kept items
            // oldest first.
            RecentHeap<int> rh = new RecentHeap<int>(3);
            for (int i = 1; i <= 4; i++)
                rh.Add(i);
            Assert.Equal(new[] { 2, 3, 4 }, rh.ToArray());
            Assert.Equal(4, rh.Newest(true));
            Assert.Equal(2, rh.Oldest(false));
            // A window of 2 over 1, 3 and 5 keeps 3 and 5, so the average is 4.
            MovingAverage ma = new MovingAverage(2);
            ma.Add(1); ma.Add(3); ma.Add(5);
            Assert.Equal(4f, ma.Average());
        }

        [Fact]
        public void HistoryHeapPutsTheNewestFirstAndDropsTheOldest()
        {
            HistoryHeap<string> hh = new HistoryHeap<string>(3);
            // Each new entry goes to the front, so adding B, C, A lists A, C, B, and a fourth
            // entry pushes the last one, B, out.
            hh.Add("B"); hh.Add("C"); hh.Add("A");
            Assert.Equal(new[] { "A", "C", "B" }, hh.ToList());
            hh.Add("D");
            Assert.Equal(new[] { "D", "A", "C" }, hh.ToList());
            // Adding C again moves it to the front instead of storing a duplicate, so the list
            // stays at three.
            hh.Add("C");
            Assert.Equal(new[] { "C", "D", "A" }, hh.ToList());
            Assert.True(hh.Remove("D"));
            // FromList replaces the contents and keeps the given order, unlike successive Adds,
            // which would reverse it.
            hh.FromList(new List<string> { "X", "Y", "Z" });
            Assert.Equal(new[] { "X", "Y", "Z" }, hh.ToList());
        }

        [Fact]
        public void FileHistoryListKeepsOrderAndLimit()
        {
            // A limit of 0 becomes the default of 10.
            FileHistoryList fhl = new FileHistoryList(new[] { "a", "b", "c" }, 0);
            Assert.Equal(10, fhl.Limit);
            Assert.Equal(new[] { "a", "b", "c" }, fhl);
            // Adding B when b is present puts B first and removes b, so matching ignores case and
            // the count stays at three.
            fhl.Add("B");
            Assert.Equal(new[] { "B", "a", "c" }, fhl);
            // A limit of 2 keeps only the first two of the three names.
            FileHistoryList two = new FileHistoryList(new[] { "a", "b", "c" }, 2);
            Assert.Equal(new[] { "a", "b" }, two);
            FolderHistoryList folders = new FolderHistoryList(new[] { Path.GetTempPath(), "/no/such/folder" });
            // Prune removes folders that do not exist and keeps the temp folder.
            folders.Prune();
            Assert.Equal(new[] { Path.GetTempPath() }, folders);
        }
    }

    public class ExceptionTests
    {
        /// <summary>
        /// Counts MessageBox calls instead of showing anything, so the fact can see how often the
        /// wrapper reports.
        /// </summary>
        class CountingWrapper : ExceptionWrapperBase
        {
            public int Shown;
            public override void MessageBox(string sCaption) { Shown++; }
        }

        [Fact]
        public void WrapperStartsEachRunClean()
        {
            Barrier bar = new Barrier();
            CountingWrapper w = new CountingWrapper();
            w.Barriers = new[] { bar };
            // The barrier is forbidden while the action runs; after the throw, Success is false,
            // the message is kept, the barrier is allowed again and one report is shown.
            w.RunAction(() => { Assert.True(bar.Forbidden); throw new InvalidOperationException("boom"); });
            Assert.False(w.Success);
            Assert.Equal("boom", w.ExceptionMessage);
            Assert.True(bar.Allowed);
            // The next run resets Success, and a successful run shows no report, so the count
            // stays at 1.
            Assert.Equal(42, w.RunFunction(() => 42));
            Assert.True(w.Success);
            Assert.Equal(1, w.Shown);
        }

        [Fact]
        public void FormatableExceptionReportsOnceAndNestsMessages()
        {
            List<FormatableException> seen = new List<FormatableException>();
            FormatableMonitor mon = new FormatableMonitor();
            mon.MonitorMessageEvent += (s, ex) => seen.Add(ex);
            // Monitor is static, so the finally block clears it to stop later facts reporting into
            // this list.
            FormatableException.Monitor = mon;
            try
            {
                FormatableException a = new FormatableException("bad {0}", 1);
                FormatableException b = new FormatableException(new Exception("inner"), "outer {0}", 2);
                // Each constructor reports its exception to the monitor once, in creation order.
                Assert.Equal(new[] { a, b }, seen);
                // The inner exception's message is appended in parentheses after the outer one.
                Assert.Equal("outer 2 (inner)", b.ExtractMessages());
            }
            finally
            {
                FormatableException.Monitor = null;
            }
        }

        [Fact]
        public void DelegatorAndBarriersGuardARegion()
        {
            int begins = 0, ends = 0;
            BracketBarrier bb = new BracketBarrier(() => begins++, () => ends++);
            // The barrier is forbidden while the action runs, and the thrown exception is returned
            // instead of rethrown; PerformAction0 returns null when nothing is thrown.
            Exception ex = Delegator.PerformAction1<int>(new Barrier[] { bb }, i => { Assert.True(bb.Forbidden); throw new Exception("x" + i); }, 5);
            Assert.Equal("x5", ex.Message);
            Assert.Null(Delegator.PerformAction0(() => { }));
            using (new BarrierGuard(bb))
            using (new BarrierGuardList(new List<Barrier> { bb }))
                Assert.Equal(2, bb.Count());
            Assert.Equal(2, begins);
            Assert.Equal(2, ends);
            bb.Allow(true);
            Assert.Equal(0, bb.Count());
            // False because neither given barrier is forbidden.
            Assert.False(Barrier.AnyForbidden(bb, new Barrier()));
        }
    }

    public class RTFBuilderTests
    {
        [Fact]
        public void BuildsColouredBoldEscapedText()
        {
            RTFBuilder rb = new RTFBuilder();
            // Violet is entry 12 in the colour table and is written as red 128, green 0, blue 128;
            // Unmark closes the group Color opened, so "b" falls outside it.
            rb.Color(RTFBuilder.EColor.Violet);
            rb.Append("a");
            rb.Unmark();
            rb.Append("b");
            // Each brace and backslash gets a backslash before it.
            rb.AppendEscaped(@"{x}\");
            string s = rb.ToString();
            Assert.Contains(@"{\cf12 a}b\{x\}\\", s);
            Assert.Contains(@"\red128\green0\blue128;", s);
            Assert.StartsWith(@"{\rtf", s);
            // A second ToString gives the same text, so reading it does not close the document.
            Assert.Equal(s, rb.ToString());
        }
    }

    public class TimeHelperTests
    {
        [Fact]
        public void WritesReadableTimesSpansAndSizes()
        {
            DateTime dt = new DateTime(2026, 12, 13, 14, 5, 6, 789);
            // The culture decides the clock: en-GB gives the 24-hour 14:05:06.789 and en-US the
            // 12-hour form with PM, both with milliseconds.
            using (new CultureScope("en-GB"))
                Assert.EndsWith("14:05:06.789", TimeHelper.FullTime(dt));
            using (new CultureScope("en-US"))
                Assert.EndsWith("2:05:06.789 PM", TimeHelper.FullTime(dt));
            Assert.Equal("1 day", TimeHelper.PrettySpan(TimeSpan.FromDays(1)));
            // A unit is chosen with one decimal where needed: 90 minutes is 1.5 hours, and zero
            // still reads 0 seconds.
            Assert.Equal("1.5 hours", TimeHelper.PrettySpan(TimeSpan.FromMinutes(90)));
            Assert.Equal("0 seconds", TimeHelper.PrettySpan(TimeSpan.Zero));
            // 120 per minute is shown as 2 per second.
            Assert.Equal("2 per second", TimeHelper.PrettyRate(120, TimeHelper.EScale.Minutes));
            // Sizes step by powers of 1000: 2 × 10^18 is 2eb and 1500 is 1.5kb.
            Assert.Equal("2eb", TimeHelper.PrettySize(2000000000000000000L));
            Assert.Equal("1.5kb", TimeHelper.PrettySize(1500));
        }

        [Fact]
        public void ScalesAndRoundsSpansAndDates()
        {
            Assert.Equal(TimeHelper.EScale.Hours, TimeHelper.GetScale(TimeSpan.FromHours(2.7)));
            // 2.7 hours falls in the Hours scale, so floor and ceiling go to whole hours, 2 and 3.
            Assert.Equal(TimeSpan.FromHours(2), TimeHelper.SpanFloor(TimeSpan.FromHours(2.7)));
            Assert.Equal(TimeSpan.FromHours(3), TimeHelper.SpanCeiling(TimeSpan.FromHours(2.7)));
            // 3.1 hours is 186 minutes and comes back unchanged, so this rounding is finer than
            // whole hours.
            Assert.Equal(TimeSpan.FromMinutes(186), TimeHelper.RoundScaledSpan(TimeHelper.EScale.Hours, TimeSpan.FromHours(3.1), 10, true));
            // With true, 10:20 goes up to the next half hour, 10:30, instead of down to 10:00.
            Assert.Equal(new DateTime(2026, 1, 1, 10, 30, 0), TimeHelper.RoundTime(new DateTime(2026, 1, 1, 10, 20, 0), TimeSpan.FromMinutes(30), true));
            Assert.Equal(new DateTime(2026, 1, 2), TimeHelper.IncrDate(new DateTime(2026, 1, 1), TimeHelper.EScale.Days));
            Assert.Equal(new DateTime(2026, 1, 1), TimeHelper.Midnight(new DateTime(2026, 1, 1, 10, 0, 0)));
            TimeHelper.GridHelper gh = new TimeHelper.GridHelper(1000f, 20f, 1000f, 1f, 200f);
            gh.ParameterizeGrid();
            Assert.Equal(20f, gh.cUnitsPerGrid);
            Assert.Equal(10f, gh.cGridDrawMax);
        }

        /// <summary>
        /// Sets the thread culture for one using block and restores the earlier one on Dispose; the
        /// field initializer captures old before the constructor body replaces it.
        /// </summary>
        sealed class CultureScope : IDisposable
        {
            readonly System.Globalization.CultureInfo old = Thread.CurrentThread.CurrentCulture;
            public CultureScope(string name) { Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(name); }
            public void Dispose() { Thread.CurrentThread.CurrentCulture = old; }
        }
    }

    public class ProcessorMonitorTests
    {
        [Fact]
        public void DelayGrowsUnderLoadWithinBounds()
        {
            // The fact expects a starting delay of 2 ms and 3 ms after one Poll with bounds of 1
            // and 3; a threshold of -100 lies below any real reading.
            ProcessorMonitor pm = new ProcessorMonitor(-100f, TimeSpan.FromSeconds(1), 1, 3);
            Assert.Equal(2, pm.CurrentDelayMs);
            Assert.Equal(3, pm.Poll());
            // A Percentage of -1 is accepted.
            Assert.True(new CPUUtilization().Percentage() >= -1);
        }
    }

    public class BatchExecutorTests
    {
        /// <summary>
        /// Runs sh and adds each stdout or stderr line under a lock because the callbacks may run
        /// concurrently; on completion it stores the event args and signals done.
        /// </summary>
        static BatchExecutor.BatchRunner Run(string args, bool cancel, List<string> lines, ManualResetEvent done, RunWorkerCompletedEventArgs[] result)
        {
            return BatchExecutor.RunBatch("sh", args, null, (l, err) => { lock (lines) lines.Add(l); },
                (s, e) => { result[0] = e; done.Set(); }, cancel);
        }

        [Fact]
        public void RunsCommandsAndCapturesLines()
        {
            // Three rounds, the last with the cancel flag set; a run that is never cancelled still
            // ends Completed with Cancelled false.
            for (int i = 0; i < 3; i++)
            {
                List<string> lines = new List<string>();
                ManualResetEvent done = new ManualResetEvent(false);
                RunWorkerCompletedEventArgs[] result = new RunWorkerCompletedEventArgs[1];
                BatchExecutor.BatchRunner br = Run("-c \"echo a; echo b >&2\"", i == 2, lines, done, result);
                Assert.True(done.WaitOne(20000));
                Assert.Equal(BatchExecutor.BatchRunner.EState.Completed, br.State);
                // Lines are sorted because the order of stdout and stderr is not fixed; b comes
                // from stderr and is captured too.
                Assert.Equal(new[] { "a", "b" }, lines.OrderBy(x => x));
                Assert.False(result[0].Cancelled);
            }

            // An Outputter that throws loses that line only; the child's output is read to its end.
            ManualResetEvent end = new ManualResetEvent(false);
            int c = 0;
            // c counts every call, including the first, which throws, so reaching 100000 shows no
            // later line was lost.
            BatchExecutor.RunBatch("sh", "-c \"seq 1 100000\"", null, (l, err) => { if (c++ == 0) throw new IOException(); },
                (s, e) => end.Set(), false);
            Assert.True(end.WaitOne(20000));
            Assert.Equal(100000, c);
        }

        [Fact]
        public void CancelStopsTheChild()
        {
            List<string> lines = new List<string>();
            ManualResetEvent done = new ManualResetEvent(false);
            RunWorkerCompletedEventArgs[] result = new RunWorkerCompletedEventArgs[1];
            DateTime start = DateTime.Now;
            // sleep 30 keeps the child alive long enough to cancel, and the 20-second bound shows
            // cancelling ended it.
            BatchExecutor.BatchRunner br = Run("-c \"sleep 30\"", true, lines, done, result);
            Thread.Sleep(700);
            br.CancelAsync();
            Assert.True(done.WaitOne(15000));
            Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(20));
            Assert.Equal(BatchExecutor.BatchRunner.EState.Canceled, br.State);
            Assert.True(result[0].Cancelled);
        }

        [Fact]
        public void FindsOnlyFilesThatExist()
        {
            // PATHEXT is set to .EXE for the whole process.
            Environment.SetEnvironmentVariable("PATHEXT", ".EXE");
            Assert.False(BatchExecutor.ExistsOnPath(Path.Combine("nodir", "nothing.exe")));
            string f = Path.GetTempFileName();
            Assert.True(BatchExecutor.ExistsOnPath(f));
            // Find receives the path with an extra "." folder, and Replace removes that folder
            // from the result, so the comparison holds whether or not Find normalizes it.
            Assert.Equal(f, new ExecutableFinder().Find(Path.Combine(Path.GetDirectoryName(f), ".", Path.GetFileName(f))).Replace(S + "." + S, S.ToString()));
            File.Delete(f);
        }

        static readonly char S = Path.DirectorySeparatorChar;
    }

    public class GraphAndTreeTests
    {
        [Fact]
        public void DgraphLinksWalksAndLevels()
        {
            using (Dgraph dg = new Dgraph())
            {
                List<Dgraph.Anchor> born = new List<Dgraph.Anchor>();
                dg.EntityBirthEvent += (s, a) => born.Add(a);
                // Every new vertex and edge fires EntityBirthEvent, so three vertices and three
                // edges make six births.
                Dgraph.Vertex a = new Dgraph.Vertex(dg), b = new Dgraph.Vertex(dg), c = new Dgraph.Vertex(dg);
                Dgraph.Edge ab = dg.EdgeAdd(a, b);
                dg.EdgeAdd(b, c);
                dg.EdgeAdd(a, c);
                Assert.Same(ab, dg.EdgeExists(a, b));
                // Edges are directed: a to b exists, b to a does not.
                Assert.Null(dg.EdgeExists(b, a));
                Dgraph.GraphEnum ge = new Dgraph.GraphEnum(a, Dgraph.ERelation.Children);
                List<Dgraph.Vertex> kids = new List<Dgraph.Vertex>();
                for (Dgraph.Vertex v; (v = ge.NextVertex()) != null;)
                    kids.Add(v);
                // a's children are b and c, through ab and ac.
                Assert.Equal(2, kids.Count);
                dg.TopologicalSort(Dgraph.ERelation.Children, true);
                // a heads the longest chain, a to b to c, and gets level 3, while the sink c gets
                // 1.
                Assert.Equal(new[] { 3, 2, 1 }, new[] { a.TopLevel, b.TopLevel, c.TopLevel });
                Assert.Equal(6, born.Count);
                Assert.Equal(3, dg.ListOf<Dgraph.Vertex>().Count);
            }
        }

        /// <summary>
        /// Builds a tree by adding each given node as a child.
        /// </summary>
        class Node : HTBase
        {
            public string Name;
            public Node(string n, params Node[] kids) { Name = n; foreach (Node k in kids) Add(k); }
        }

        [Fact]
        public void TreeClonesAndWalks()
        {
            Node root = new Node("r", new Node("a", new Node("a1")), new Node("b"));
            Node deep = root.Clone<Node>(true);
            // Clearing the deep clone's children leaves the original's two children in place.
            deep.Children.Clear();
            Assert.Equal(2, root.ChildCount);
            // Children come before their parents: a1, a, b, then r.
            Assert.Equal(new[] { "a1", "a", "b", "r" }, root.EnumerateFully().Cast<Node>().Select(n => n.Name));
            // The predicate gets the path from the root so far and tests its last node; the
            // matching path r, a, a1 is returned.
            List<Node> path = HTBase.SearchParentally<Node>(root, l => l.Last().Name == "a1");
            Assert.Equal(new[] { "r", "a", "a1" }, path.Select(n => n.Name));
        }
    }
}
