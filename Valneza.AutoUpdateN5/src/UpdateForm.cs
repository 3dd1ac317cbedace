/*
 * The dialog shows an update or new-version notice built from an UpdateInfo and can start its
 * download through an IUpdater. Pokaz stores both before ShowDialog, so the Load handler can fill
 * the labels, description and version from them. The download button creates a per-version folder
 * under the updater's LocalDir, calls BeginDownload and opens a non-modal progress dialog. The
 * "don't remind" flag is static, so its value carries over from one dialog instance to the next.
 */
using DevExpress.XtraEditors;

namespace Valneza.AutoUpdateN5 {
    /// <summary>
    /// In this file only LocalDir and BeginDownload are called; the instance is also handed to
    /// DownloadProgressDlg.
    /// </summary>
    public interface IUpdater {
        event System.ComponentModel.AsyncCompletedEventHandler DownloadFileCompleted;
        event System.Net.DownloadProgressChangedEventHandler DownloadProgressChanged;
        event DownloadReRunHandler DownloadReRun;

        void CancelDownload();
        bool BeginDownload(string url, string local);
        string Adres { get; set; }
        string LocalDir { get; set; }
        void RegisterApp(string name, string version);

        void Test();
        UpdateInfo GetNewVersionInfo();
        UpdateInfo GetUpdateInfo();

    }

    public delegate void DownloadReRunHandler();

    public partial class UpdateInfoDlg : XtraForm {
        /// <summary>
        /// Form heights used by Expand: bigSize shows the description memo and smallSize hides it.
        /// </summary>
        private const int bigSize = 291;
        private const int smallSize = 174;

        private static Valneza.Utils.CommonUtils.NonModalFormCreator _nm = null;
        private UpdateInfo _updinfo;
        private IUpdater _updater;
        /// <summary>
        /// Static, so the NiePrzypominaj property reads and writes one value shared by every
        /// dialog.
        /// </summary>
        private static bool _niePrzypominaj;
        private bool _expanded;
        public bool NiePrzypominaj {
            get { return _niePrzypominaj; }
            set { _niePrzypominaj = value; }
        }

        public UpdateInfoDlg()
            : base() {
            InitializeComponent();
            NiePrzypominaj = false;
        }

        private void Expand(bool expand) {
            Height = expand ? bigSize : smallSize;
            memoDescr.Visible = expand;
            _expanded = expand;
        }

        private void btnDownload_Click(object sender, System.EventArgs e) {
            string localDir;
            if (_updinfo != null) {
                // For Version "1.2" the folder becomes LocalDir\1.2, and the downloaded file keeps
                // the last path segment of UpdateUrl, e.g. setup.exe.
                localDir = System.IO.Path.Combine(_updater.LocalDir, _updinfo.Version);
                if (!System.IO.Directory.Exists(localDir)) {
                    System.IO.Directory.CreateDirectory(localDir);
                }

                string file = System.IO.Path.Combine(localDir, System.IO.Path.GetFileName(_updinfo.UpdateUrl));

                // The creator is static and shared by every instance of this dialog; while no
                // progress dialog is open it is built again for this dialog's file and updater.
                if (_nm == null || !_nm.IsDialogOpen()) {
                    _nm = new Valneza.Utils.CommonUtils.NonModalFormCreator(
                        () => {
                            var dp = new DownloadProgressDlg(_updater) ;
                            dp.SetDownloadedFile(file);
                            dp.SetDownloadStatus();
                            return dp;
                        });
                }

                // A second click while the progress dialog is still open only shows it again and
                // does not start another download.
                if (!_nm.IsDialogOpen()) {
                    _updater.BeginDownload(_updinfo.UpdateUrl, file);
                }
                _nm.ShowDialog();

                // Closes this modal dialog once the progress dialog has been shown.
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        /// <summary>
        /// Returns Abort without showing anything when newver is null; hiding the checkbox also
        /// clears the shared flag.
        /// </summary>
        public System.Windows.Forms.DialogResult Pokaz(IUpdater updater, UpdateInfo newver, bool pokazCheckboxa) {
            _updater = updater;
            _updinfo = newver;

            chbPrzypomnij.Visible = pokazCheckboxa;
            if (!pokazCheckboxa) {
                NiePrzypominaj = false;
            }

            if (_updinfo != null) {
                return ShowDialog();
            }

            return System.Windows.Forms.DialogResult.Abort;
        }

        private void UpdateInfoDlg_Load(object sender, System.EventArgs e) {
            chbPrzypomnij.Checked = NiePrzypominaj;

            // Reapplies the stored state to the height and memo visibility; a new instance starts
            // collapsed because _expanded is false.
            Expand(_expanded);

            btnDownload.Visible = false;
            if (_updinfo != null) {
                // An update hides the reminder checkbox and clears the flag, and only this type
                // shows the download button; a critical one gets red text.
                if (_updinfo.Type == UpdateInfo.Typ.Aktualizacja) {
                    chbPrzypomnij.Visible = false;
                    btnDownload.Visible = true;
                    NiePrzypominaj = false;
                    if (_updinfo.IsCritical) {
                        lblInfo.Text = Valneza.AutoUpdateN5.Properties.Resources.AktualizacjaKrytyczna;
                        lblInfo.ForeColor = System.Drawing.Color.Red;
                    } else {
                        lblInfo.Text = Valneza.AutoUpdateN5.Properties.Resources.AktualizacjaNormalna;
                        lblInfo.ForeColor = System.Drawing.Color.Black;
                    }
                } else if (_updinfo.Type == UpdateInfo.Typ.NowaWersja) {
                    lblInfo.Text = Valneza.AutoUpdateN5.Properties.Resources.NowaWersja;
                    lblInfo.ForeColor = System.Drawing.Color.Black;
                }
                lblMonit.Text = _updinfo.Monit;
                memoDescr.Text = _updinfo.Description;
                lblVer.Text = _updinfo.Version;
            }
        }

        private void btnOK_Click(object sender, System.EventArgs e) {
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void chbPrzypomnij_CheckedChanged(object sender, System.EventArgs e) {
            NiePrzypominaj = chbPrzypomnij.Checked;
        }

        private void lblWWW_Click(object sender, System.EventArgs e) {
            // Used when there is no UpdateInfo or its Link fails IsWebLink.
            string link = "http://www.vendor.example";
            if (_updinfo != null && IsWebLink(_updinfo.Link)) {
                link = _updinfo.Link;
            }
            Valneza.Utils.CommonUtils.CommonUtils.ShellExec(link);
        }

        /// <summary>
        /// Accepts only absolute http or https URIs, so an ftp link or a relative path returns
        /// false.
        /// </summary>
        private static bool IsWebLink(string link) {
            System.Uri uri;
            return !string.IsNullOrEmpty(link)
                && System.Uri.TryCreate(link, System.UriKind.Absolute, out uri)
                && (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps);
        }

        private void lblAdditionalInfo_Click(object sender, System.EventArgs e) {
            // Each click switches between the collapsed and the expanded layout.
            Expand(!_expanded);
        }
    }
}
