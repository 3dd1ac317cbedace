/*
 * Exercises the update client against a local FenraRexStub service. It covers Checker's queries
 * and asynchronous download, then the CheckerCOM wrapper, which turns answers into COM types and
 * reports download events through native function pointers. Every test gets its own temporary
 * directory, created in the constructor and removed with its contents in Dispose. Downloads are
 * checked through events that set wait handles, each waited on for at most 20 seconds. The
 * one-download-at-a-time rule is shown by starting a transfer that never finishes, trying a
 * second, and then cancelling the first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using AutoUpdateClient;
using AutoUpdateClient.FenraRex;
using Xunit;

namespace Valneza.Tests
{
    /// <summary>
    /// Classes in the xUnit collection named FenraRex share the injected stub instance and are not
    /// run in parallel with each other.
    /// </summary>
    [Collection("FenraRex")]
    public class CheckerTests : IDisposable
    {
        readonly FenraRexStub stub;
        /// <summary>
        /// xUnit creates a new instance for every test, so each test writes into its own GUID-named
        /// folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public CheckerTests(FenraRexStub stub)
        {
            this.stub = stub;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void QueriesAnswerForTheProgramAndItsVersion()
        {
            using (Checker checker = new Checker(stub.Url))
            {
                ProgramInfo program = checker.GetProgramInfo("Demo");
                Assert.Equal(1, program.Id);
                Assert.Equal("Valneza Demo", program.FullName);
                Assert.Equal(7, program.UpdPeriod);
                // An unknown program name gives null rather than an exception.
                Assert.Null(checker.GetProgramInfo("Nieznany"));

                // From 1.0.0 the answer lists every later patch and is named after the newest,
                // 1.0.3. It is critical from 1.0.0, but from 1.0.2, where only 1.0.3 remains, it
                // is merely recommended.
                AppInfo update = checker.GetUpdateInfo("Demo", "1.0.0");
                Assert.Equal("1.0.3", update.Name);
                Assert.Equal(new[] { "1.0.1", "1.0.2", "1.0.3" }, update.Versions);
                Assert.True(update.IsCritical);
                Assert.Equal(stub.Address + "/files/demo-1.0.3.txt", update.Updateurl);
                Assert.True(checker.IsCriticalPatchAvailable("Demo", "1.0.0"));
                Assert.False(checker.IsCriticalPatchAvailable("Demo", "1.0.2"));
                Assert.True(checker.IsRecomendedPatchAvailable("Demo", "1.0.2"));
                // At 1.0.3 no patch is left, so the answer is null; the next version, 2.0, is
                // reported separately by GetNewestVersion.
                Assert.Null(checker.GetUpdateInfo("Demo", "1.0.3"));

                Assert.Equal("2.0", checker.GetNewestVersion("Demo", "1.0.3").Name);
                Assert.Null(checker.GetNewestVersion("Demo", "2.0"));
                // Asking with ids {2} and 1 yields exactly one marketing entry, whose Id is 2.
                Assert.Equal(2, Assert.Single(checker.GetMarketingInfo(new[] { 2 }, 1)).Id);
            }
        }

        [Fact]
        public void DownloadReportsProgressAndEndAndRefusesASecondAtOnce()
        {
            using (Checker checker = new Checker(stub.Url))
            {
                ManualResetEvent ended = new ManualResetEvent(false), progressed = new ManualResetEvent(false);
                AsyncCompletedEventArgs end = null;
                int reRuns = 0;
                // Progress only counts on the event where every byte has arrived, so the wait
                // covers the whole transfer and not just its first progress report.
                checker.DownloadProgressChanged += (sender, e) => { if (e.BytesReceived == e.TotalBytesToReceive) progressed.Set(); };
                checker.DownloadFileCompleted += (sender, e) => { end = e; ended.Set(); };
                checker.DownloadReRun += () => reRuns++;
                string url = stub.Address + "/files/demo-1.0.1.txt";

                Assert.True(checker.Download(url, Path.Combine(dir, "a.txt")));
                // Both the end event and the full-progress event must arrive within 20 seconds;
                // WaitAll returns false on timeout.
                Assert.True(WaitHandle.WaitAll(new WaitHandle[] { ended, progressed }, 20000));
                Assert.Null(end.Error);
                Assert.False(end.Cancelled);
                // The saved file must have the same text as the stub's source file.
                Assert.Equal(File.ReadAllText(stub.UpdateFile("demo-1.0.1.txt")), File.ReadAllText(Path.Combine(dir, "a.txt")));

                TcpListener listener;
                ended.Reset();
                // Silent hands back a URL and the listener behind it; this download is accepted
                // but keeps running, which the next call depends on.
                Assert.True(checker.Download(FenraRexStub.Silent(out listener), Path.Combine(dir, "b.txt")));
                // While a download is running, a second one is refused with false and raises
                // DownloadReRun exactly once.
                Assert.False(checker.Download(url, Path.Combine(dir, "c.txt")));
                Assert.Equal(1, reRuns);
                // Cancelling ends the running download with Cancelled set, and the refused target
                // c.txt is never created.
                checker.CancelDownload();
                Assert.True(ended.WaitOne(20000));
                Assert.True(end.Cancelled);
                Assert.False(File.Exists(Path.Combine(dir, "c.txt")));
                // The listener is stopped only after the cancelled download has ended.
                listener.Stop();
            }
        }

        [Fact]
        public void CheckerCOMConvertsAnswersAndCallsBackThroughFunctionPointers()
        {
            CheckerCOM com = new CheckerCOM();
            com.Adres = stub.Url;
            IAppInfoCOM update = com.GetUpdateInfo("Demo", "1.0.2");
            Assert.Equal(new[] { "1.0.3" }, update.Versions);
            Assert.False(update.IsCritical);
            Assert.Equal("Demo 2.0 już dostępne", com.GetNewestVersion("Demo", "1.0.0").Monit);
            Assert.Equal("Valneza Demo", com.GetProgramInfo("Demo").FullName);
            Assert.Equal(new[] { 1, 2 }, Assert.Single(com.GetMarketingInfo(new[] { 1 }, 0)).Programs);

            ManualResetEvent ended = new ManualResetEvent(false), progressed = new ManualResetEvent(false);
            List<IUpdCliErrorInfo> ends = new List<IUpdCliErrorInfo>();
            int reRuns = 0;
            // These delegates have the COM signatures; progress counts only when all bytes have
            // arrived and percent is 100.
            DownloadProgressChangedEventHandlerCOM progress = (bytes, total, percent) => { if (bytes == total && percent == 100) progressed.Set(); };
            // Completion error infos are collected in order: index 0 for the first download, 1 for
            // the cancelled one and 2 for the missing file.
            AsyncCompletedEventHandlerCOM completed = (cancelled, errorInfo) => { ends.Add(errorInfo); ended.Set(); };
            Checker.DownloadReRunHandler reRun = () => reRuns++;
            // Callbacks are registered as raw function pointers, the way a native caller would
            // pass them.
            com.AddDownloadProgressDelegate(Marshal.GetFunctionPointerForDelegate(progress));
            com.AddCompletedDownloadDelegate(Marshal.GetFunctionPointerForDelegate(completed));
            com.AddReRunDelegate(Marshal.GetFunctionPointerForDelegate(reRun));

            Assert.True(com.Download(update.Updateurl, Path.Combine(dir, "a.txt")));
            Assert.True(WaitHandle.WaitAll(new WaitHandle[] { ended, progressed }, 20000));
            // A successful download reports null error info.
            Assert.Null(ends[0]);

            TcpListener listener;
            ended.Reset();
            Assert.True(com.Download(FenraRexStub.Silent(out listener), Path.Combine(dir, "b.txt")));
            Assert.False(com.Download(update.Updateurl, Path.Combine(dir, "c.txt")));
            Assert.Equal(1, reRuns);
            // Removal is given a pointer obtained again from the same delegate; afterwards a
            // refused download no longer reaches reRun.
            com.RemoveReRunDelegate(Marshal.GetFunctionPointerForDelegate(reRun));
            Assert.False(com.Download(update.Updateurl, Path.Combine(dir, "d.txt")));
            Assert.Equal(1, reRuns);
            com.CancelDownload();
            Assert.True(ended.WaitOne(20000));
            listener.Stop();

            ended.Reset();
            // A missing file is still accepted as a download start. The failure arrives later in
            // the completion callback, whose message contains the HTTP status 404.
            Assert.True(com.Download(stub.Address + "/files/brak.txt", Path.Combine(dir, "e.txt")));
            Assert.True(ended.WaitOne(20000));
            Assert.Contains("404", ends[2].errorMsg);
            com.Dispose();
            // A function pointer does not keep its delegate reachable, so the delegates are kept
            // alive until after the wrapper is disposed.
            GC.KeepAlive(progress);
            GC.KeepAlive(completed);
            GC.KeepAlive(reRun);
        }

        [Fact]
        public void CheckerCOMGivesNullAndFalseWhenTheServiceCannotBeReached()
        {
            CheckerCOM com = new CheckerCOM();
            // Points the wrapper at a local port with no service behind it.
            com.Adres = "http://127.0.0.1:" + FenraRexStub.FreePort() + "/FenraRex.asmx";
            // Each query absorbs the connection failure and answers null or false instead of
            // throwing.
            Assert.Null(com.GetProgramInfo("Demo"));
            Assert.Null(com.GetNewestVersion("Demo", "1.0.0"));
            Assert.Null(com.GetUpdateInfo("Demo", "1.0.0"));
            Assert.False(com.IsCriticalPatchAvailable("Demo", "1.0.0"));
            Assert.False(com.IsRecomendedPatchAvailable("Demo", "1.0.0"));
            Assert.Null(com.GetMarketingInfo(new[] { 1 }, 0));
            // A string that is not a URL is refused at once with false.
            Assert.False(com.Download("nie adres", Path.Combine(dir, "a.txt")));
            com.Dispose();
        }
    }
}
