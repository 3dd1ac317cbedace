/*
 * Adapts the update Checker to IUpdater, which the example passes to the update dialog.
 * RegisterApp only stores a program name and version, which every later query sends to the
 * Checker, so it must come before Test and the Get methods. Results of the service types are
 * turned into UpdateInfo. Download events are forwarded by adding handlers directly to the
 * Checker's events. DownloadReRun is raised again from a single handler attached in the
 * constructor.
 */
using System;
using AutoUpdateClient;

namespace Valneza.AutoUpdateN5 {
    /// <summary>
    /// IUpdater over the update service's Checker, for one registered program; dispose it to
    /// release the Checker.
    /// </summary>
    public class Updater : IUpdater, IDisposable {
        private readonly Checker _checker;
        private string _name;
        private string _version;

        public Updater() {
            _checker = new Checker();
            // The Checker handler is attached once for the Updater's lifetime. It reads
            // DownloadReRun when raised, so subscribers added later are still called, and nothing
            // happens while there are none.
            _checker.DownloadReRun += () => {
                if (DownloadReRun != null) DownloadReRun();
            };
        }

        /// <summary>
        /// Handlers go straight to the Checker, so the sender they receive is whatever the Checker
        /// passes, not this Updater.
        /// </summary>
        public event System.ComponentModel.AsyncCompletedEventHandler DownloadFileCompleted {
            add { _checker.DownloadFileCompleted += value; }
            remove { _checker.DownloadFileCompleted -= value; }
        }

        public event System.Net.DownloadProgressChangedEventHandler DownloadProgressChanged {
            add { _checker.DownloadProgressChanged += value; }
            remove { _checker.DownloadProgressChanged -= value; }
        }

        public event DownloadReRunHandler DownloadReRun;

        public string Adres {
            get { return _checker.Adres; }
            set { _checker.Adres = value; }
        }

        /// <summary>
        /// The folder that downloads go under, each version in its own subfolder.
        /// </summary>
        public string LocalDir { get; set; }

        /// <summary>
        /// Nothing is sent to the service here. Test and the Get methods use these values.
        /// </summary>
        public void RegisterApp(string name, string version) {
            _name = name;
            _version = version;
        }

        public void CancelDownload() {
            _checker.CancelDownload();
        }

        /// <summary>
        /// The Checker's bool result is returned unchanged. Progress and completion are reported
        /// through the forwarded events.
        /// </summary>
        public bool BeginDownload(string url, string local) {
            return _checker.Download(url, local);
        }

        /// <summary>
        /// Throws when the service does not answer or does not know the registered program.
        /// </summary>
        public void Test() {
            AutoUpdateClient.FenraRex.ProgramInfo program;
            // Any failure of the call, network or SOAP, is rethrown with the server address and
            // the original exception as InnerException. Callers then only need to catch
            // InvalidOperationException, as the example does.
            try {
                program = _checker.GetProgramInfo(_name);
            } catch (Exception ex) {
                throw new InvalidOperationException("Serwer aktualizacji " + Adres + " nie odpowiada: " + ex.Message, ex);
            }
            // A null reply means the service answered but has no program with this name.
            if (program == null) {
                throw new InvalidOperationException("Serwer aktualizacji nie zna programu " + _name + ".");
            }
        }

        public UpdateInfo GetUpdateInfo() {
            AutoUpdateClient.FenraRex.AppInfo app = _checker.GetUpdateInfo(_name, _version);
            // A null reply means no update for this version. The example then falls back to
            // GetNewVersionInfo.
            if (app == null) {
                return null;
            }
            UpdateInfo info = ToUpdateInfo(app, UpdateInfo.Typ.Aktualizacja);
            // UpdateUrl and IsCritical exist only on AppInfo, so they are set here rather than in
            // ToUpdateInfo. Versions is not copied.
            info.UpdateUrl = app.Updateurl;
            info.IsCritical = app.IsCritical;
            return info;
        }

        public UpdateInfo GetNewVersionInfo() {
            AutoUpdateClient.FenraRex.AppBase app = _checker.GetNewestVersion(_name, _version);
            return app == null ? null : ToUpdateInfo(app, UpdateInfo.Typ.NowaWersja);
        }

        /// <summary>
        /// This conversion is shared by both queries. AppBase.Name carries the version string,
        /// hence Version = app.Name.
        /// </summary>
        private static UpdateInfo ToUpdateInfo(AutoUpdateClient.FenraRex.AppBase app, UpdateInfo.Typ type) {
            return new UpdateInfo {
                Type = type,
                Version = app.Name,
                Monit = app.Monit,
                Description = app.Description,
                Link = app.Link
            };
        }

        /// <summary>
        /// Every member goes through the Checker, so the Updater must not be used after this call.
        /// </summary>
        public void Dispose() {
            _checker.Dispose();
        }
    }
}
