/*
 * A console driver with three modes, chosen by the first argument together with the exact argument
 * count. Any other input prints the usage line and exits with 2. Fac runs LorneNia from typed
 * commands until stop or end of input. Com calls every CheckerCOM query in turn and then downloads
 * through native function pointers. Update goes through Updater and the update dialogs. Com
 * returns 1 when the program is unknown and Update returns 1 when the service test fails;
 * otherwise they, and Fac always, return 0.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AutoUpdateClient;
using Valneza.AutoUpdateN5;
using Valneza.Utils.LorneNia;

namespace Valneza.Examples
{
    /// <summary>
    /// Tries the libraries by hand: "fac FILE" runs shared-file access control on FILE, "com URL APP
    /// VERSION DESTDIR" asks the update service through CheckerCOM as a native COM client would,
    /// "update URL APP VERSION DIR" shows the update dialog for APP.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The Windows Forms dialogs in Update need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Counts are matched exactly, so "fac" with an extra argument falls through to the
            // usage line.
            if (args.Length == 2 && args[0] == "fac")
                return Fac(args[1]);
            if (args.Length == 5 && args[0] == "com")
                return Com(args[1], args[2], args[3], args[4]);
            if (args.Length == 5 && args[0] == "update")
                return Update(args[1], args[2], args[3], args[4]);
            Console.Error.WriteLine("usage: fac FILE | com URL APP VERSION DESTDIR | update URL APP VERSION DIR");
            return 2;
        }

        static int Fac(string file)
        {
            LorneNia fac = new LorneNia();
            fac.OnFACStatusChanged += delegate(LorneNia sender, FACEventArgs e)
            {
                Console.WriteLine("event: {0}, owner {1} {2}, queue {3}", e.Status, e.OwnerName, e.OwnerID, e.UsersCntInQueue);
            };
            Console.WriteLine("StartFAC: " + fac.StartFAC(file));
            Console.WriteLine("commands: status, wait, takeover, valid, access, stop");
            string line;
            // Reads commands until end of input. Lines are trimmed, and unknown commands are
            // skipped silently.
            while ((line = Console.ReadLine()) != null)
            {
                switch (line.Trim())
                {
                    case "status":
                        string owner;
                        int queue;
                        // owner and queue are filled through out parameters alongside the returned
                        // FAC_RES.
                        FAC_RES res = fac.GetCurrentStatus(out owner, out queue);
                        Console.WriteLine("GetCurrentStatus: {0}, owner {1}, queue {2}", res, owner, queue);
                        break;
                    case "wait":
                        Console.WriteLine("Wait: " + fac.Wait());
                        break;
                    case "takeover":
                        Console.WriteLine("TakeOver: " + fac.TakeOver());
                        break;
                    case "valid":
                        Console.WriteLine("IsValidFileVersion: " + fac.IsValidFileVersion());
                        break;
                    case "access":
                        Console.WriteLine("HasWriteAccessPermision: " + fac.HasWriteAccessPermision());
                        break;
                    case "stop":
                        fac.StopFAC();
                        Console.WriteLine("StopFAC");
                        return 0;
                }
            }
            // Reached only at end of input, because "stop" returns from inside the loop. StopFAC
            // therefore runs on both exits.
            fac.StopFAC();
            return 0;
        }

        static int Com(string url, string app, string version, string destDir)
        {
            CheckerCOM checker = new CheckerCOM();
            checker.Adres = url;
            // GetProgramInfo comes first because its Id is needed for GetMarketingInfo below. A
            // null result ends the run with 1.
            IProgramInfoCOM program = checker.GetProgramInfo(app);
            if (program == null)
            {
                Console.WriteLine("GetProgramInfo: null");
                return 1;
            }
            Console.WriteLine("GetProgramInfo: id {0}, {1} ({2}), every {3} days", program.Id, program.Name, program.FullName, program.UpdPeriod);
            IAppBaseCOM newest = checker.GetNewestVersion(app, version);
            Console.WriteLine("GetNewestVersion: " + (newest == null ? "null" : string.Format("{0}, {1}, {2}", newest.Name, newest.Monit, newest.Link)));
            IAppInfoCOM update = checker.GetUpdateInfo(app, version);
            Console.WriteLine("GetUpdateInfo: " + (update == null ? "null" : string.Format("{0}, versions {1}, critical {2}, {3}, {4}",
                update.Name, string.Join(" ", update.Versions), update.IsCritical, update.Monit, update.Updateurl)));
            Console.WriteLine("IsCriticalPatchAvailable: " + checker.IsCriticalPatchAvailable(app, version));
            Console.WriteLine("IsRecomendedPatchAvailable: " + checker.IsRecomendedPatchAvailable(app, version));
            // Asks for marketing entries for this single program id, with 0 as last.
            foreach (MarketingInfoCOM m in checker.GetMarketingInfo(new int[] { program.Id }, 0))
                Console.WriteLine("GetMarketingInfo: {0} {1}: {2} {3}", m.Id, m.Name, m.Description, m.Link);
            // Without update info there is no URL to download, so the run ends here with 0.
            if (update == null)
                return 0;

            // A native client hands function pointers to its callbacks; these delegates stand for
            // them and are kept alive until the download ends.
            ManualResetEvent done = new ManualResetEvent(false);
            DownloadProgressChangedEventHandlerCOM progress = delegate(long received, long total, int percent)
            {
                Console.WriteLine("progress: {0} of {1} bytes, {2}%", received, total, percent);
            };
            AsyncCompletedEventHandlerCOM completed = delegate(bool cancelled, IUpdCliErrorInfo errorInfo)
            {
                Console.WriteLine("completed: cancelled {0}, error {1}", cancelled, errorInfo == null ? "none" : errorInfo.errorMsg);
                // This Set releases the WaitOne below. The wait has no timeout, so the run
                // continues only after this callback.
                done.Set();
            };
            Checker.DownloadReRunHandler reRun = delegate { Console.WriteLine("rerun: a download is already running"); };
            checker.AddDownloadProgressDelegate(Marshal.GetFunctionPointerForDelegate(progress));
            checker.AddCompletedDownloadDelegate(Marshal.GetFunctionPointerForDelegate(completed));
            checker.AddReRunDelegate(Marshal.GetFunctionPointerForDelegate(reRun));
            // The local name is the last segment of the URL path. A path ending in /files/app.zip
            // with destDir out gives out/app.zip.
            string file = Path.Combine(destDir, Path.GetFileName(new Uri(update.Updateurl).LocalPath));
            // Download's result is printed as returned. The transfer itself is reported through
            // the callbacks.
            Console.WriteLine("Download: {0} -> {1}", checker.Download(update.Updateurl, file), file);
            done.WaitOne();
            // Placed after the wait, these calls keep the delegates reachable up to here. Without
            // them, the garbage collector could collect the delegates once the Add calls are done,
            // while native pointers to them are still in use.
            GC.KeepAlive(progress);
            GC.KeepAlive(completed);
            GC.KeepAlive(reRun);
            // Disposed only after the completion callback has run.
            checker.Dispose();
            return 0;
        }

        static int Update(string url, string app, string version, string dir)
        {
            // Under Mono, Windows Forms sometimes cannot open the display when GDI+ starts right
            // before it ("Could not open display"); GDI+ is started ahead of the dialog.
            new System.Drawing.Bitmap(1, 1).Dispose();
            // The using block disposes the Updater, and with it the Checker, only after the
            // progress dialog's loop below returns. The Checker therefore stays alive while a
            // download shown in that dialog runs.
            using (Updater updater = new Updater())
            {
                updater.Adres = url;
                updater.RegisterApp(app, version);
                updater.LocalDir = dir;
                try
                {
                    updater.Test();
                }
                catch (InvalidOperationException e)
                {
                    Console.WriteLine("Test: " + e.Message);
                    return 1;
                }
                // An update for the current version takes precedence; a new version is looked up
                // only when there is none. When both are null, the dialog receives null.
                UpdateInfo info = updater.GetUpdateInfo() ?? updater.GetNewVersionInfo();
                Console.WriteLine(info == null ? "no update and no new version" : string.Format("{0} {1}, critical {2}: {3}",
                    info.Type, info.Version, info.IsCritical, info.Monit));
                // Attached before the dialog opens, so a download started from it is reported on
                // the console.
                updater.DownloadFileCompleted += delegate(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
                {
                    Console.WriteLine("download ended: cancelled {0}, error {1}", e.Cancelled, e.Error == null ? "none" : e.Error.Message);
                };
                // The dialog may leave a DownloadProgressDlg open, which the next line looks for.
                Console.WriteLine("Pokaz: " + new UpdateInfoDlg().Pokaz(updater, info, true));
                // The progress dialog is not modal; its messages need a loop until it is closed.
                DownloadProgressDlg progress = Application.OpenForms.OfType<DownloadProgressDlg>().FirstOrDefault();
                // When no progress dialog was left open, the Updater is disposed at once.
                if (progress != null)
                    Application.Run(progress);
            }
            return 0;
        }
    }
}
