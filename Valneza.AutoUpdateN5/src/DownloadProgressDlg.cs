using DevExpress.XtraEditors;

namespace Valneza.AutoUpdateN5 {
    /// <summary>
    /// Shows the file that the updater downloads, its progress and how the download ended. The
    /// button cancels a running download and closes the dialog once the download has ended.
    /// </summary>
    public partial class DownloadProgressDlg : XtraForm {
        private IUpdater _updater;
        private bool _finished;

        public DownloadProgressDlg(IUpdater updater)
            : base() {
            InitializeComponent();
            _updater = updater;
            _updater.DownloadProgressChanged += updater_DownloadProgressChanged;
            _updater.DownloadFileCompleted += updater_DownloadFileCompleted;
            _updater.DownloadReRun += updater_DownloadReRun;
        }

        public void SetDownloadedFile(string file) {
            lblFile.Text = file;
        }

        /// <summary>
        /// Shows the download as running until the updater reports its end.
        /// </summary>
        public void SetDownloadStatus() {
            _finished = false;
            lblStatus.Text = "Trwa pobieranie...";
            btnClose.Text = "Anuluj";
        }

        private void updater_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e) {
            // A progress report can arrive after the end; it must not hide the result.
            if (!_finished) {
                lblStatus.Text = string.Format("Pobrano {0} z {1} bajtów ({2}%)", e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage);
            }
        }

        private void updater_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            _finished = true;
            if (e.Cancelled) {
                lblStatus.Text = "Pobieranie anulowane.";
            } else if (e.Error != null) {
                lblStatus.Text = "Błąd pobierania: " + e.Error.Message;
            } else {
                lblStatus.Text = "Pobieranie zakończone.";
            }
            btnClose.Text = "Zamknij";
        }

        private void updater_DownloadReRun() {
            lblStatus.Text = "Poprzednie pobieranie jeszcze trwa.";
        }

        private void btnClose_Click(object sender, System.EventArgs e) {
            if (_finished) {
                Close();
            } else {
                _updater.CancelDownload();
            }
        }

        // The updater outlives the dialog, so its events must not reach the closed form.
        private void DownloadProgressDlg_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
            _updater.DownloadProgressChanged -= updater_DownloadProgressChanged;
            _updater.DownloadFileCompleted -= updater_DownloadFileCompleted;
            _updater.DownloadReRun -= updater_DownloadReRun;
        }
    }
}
