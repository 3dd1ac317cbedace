/*
 * Tests the Updater facade: how it maps service answers into UpdateInfo, its Test check, and the
 * Windows Forms dialogs built on it. UpdateInfoDlg is shown through Pokaz with a callback that
 * runs once the form is on screen, reads its controls and closes it, so the dialog call returns.
 * Downloads run asynchronously, and their events come back through a
 * WindowsFormsSynchronizationContext. PumpUntil therefore runs the message loop until the
 * completion flag is set. Each test gets its own Updater, pointed at the stub, and its own
 * temporary LocalDir, both released in Dispose.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Valneza.AutoUpdateN5;
using Xunit;

namespace Valneza.Tests
{
    [Collection("FenraRex")]
    public class UpdaterTests : IDisposable
    {
        readonly FenraRexStub stub;
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly Updater updater = new Updater();

        public UpdaterTests(FenraRexStub stub)
        {
            this.stub = stub;
            // The updater is pointed at the stub and at the per-test folder before any test calls
            // it.
            updater.Adres = stub.Url;
            updater.LocalDir = dir;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            updater.Dispose();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MapsTheUpdateAndTheNewVersion()
        {
            updater.RegisterApp("Demo", "1.0.0");
            UpdateInfo update = updater.GetUpdateInfo();
            // The patch answer maps to type Aktualizacja with the newest patch version, its URL
            // and its critical flag, plus the stub's texts for Monit, Description and Link.
            Assert.Equal(UpdateInfo.Typ.Aktualizacja, update.Type);
            Assert.Equal("1.0.3", update.Version);
            Assert.Equal(stub.Address + "/files/demo-1.0.3.txt", update.UpdateUrl);
            Assert.True(update.IsCritical);
            Assert.Equal("Nowe raporty", update.Monit);
            Assert.Equal("Dwa nowe raporty miesięczne.", update.Description);
            Assert.Equal("http://www.vendor.example/demo", update.Link);

            // Registering again replaces the version; at 1.0.3 no patch is left, and the next
            // version, 2.0, comes back as type NowaWersja.
            updater.RegisterApp("Demo", "1.0.3");
            Assert.Null(updater.GetUpdateInfo());
            UpdateInfo version = updater.GetNewVersionInfo();
            Assert.Equal(UpdateInfo.Typ.NowaWersja, version.Type);
            Assert.Equal("2.0", version.Version);
            Assert.Equal("Demo 2.0 już dostępne", version.Monit);
            Assert.Equal("Nowy wygląd i praca w sieci.", version.Description);
            Assert.Equal("http://www.vendor.example/demo2", version.Link);

            updater.RegisterApp("Demo", "2.0");
            // At 2.0 neither kind of update is offered.
            Assert.Null(updater.GetNewVersionInfo());
        }

        [Fact]
        public void TestThrowsWhenTheServiceDoesNotKnowTheProgramOrDoesNotAnswer()
        {
            updater.RegisterApp("Demo", "1.0.0");
            // Test returns normally when the service knows the program.
            updater.Test();
            updater.RegisterApp("Nieznany", "1.0");
            // For an unknown program, Test throws InvalidOperationException with a message that
            // names the program.
            Assert.Contains("Nieznany", Assert.Throws<InvalidOperationException>(() => updater.Test()).Message);
            updater.RegisterApp("Demo", "1.0.0");
            // With an address where nothing answers, the message contains the phrase checked below
            // instead.
            updater.Adres = "http://127.0.0.1:" + FenraRexStub.FreePort() + "/FenraRex.asmx";
            Assert.Contains("nie odpowiada", Assert.Throws<InvalidOperationException>(() => updater.Test()).Message);
        }

        // Shows the dialog as the program does and runs onShown once it is on screen.
        static DialogResult Pokaz(UpdateInfoDlg dlg, IUpdater updater, UpdateInfo info, Action onShown)
        {
            // The handler is attached before the dialog is shown, so onShown runs once the form is
            // visible; the callback has to close the dialog for the call to return.
            dlg.Shown += delegate { onShown(); };
            return dlg.Pokaz(updater, info, true);
        }

        static void PumpUntil(Func<bool> done)
        {
            // Runs up to 1000 rounds of 10 ms, about 10 seconds, without failing on timeout; the
            // assertions afterwards catch a download that never ended.
            for (int i = 0; !done() && i < 1000; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // One last DoEvents handles messages queued after done became true.
            Application.DoEvents();
        }

        [Fact]
        public void DialogForACriticalUpdateIsRedWithDownloadAndNoCheckbox()
        {
            updater.RegisterApp("Demo", "1.0.0");
            UpdateInfoDlg dlg = new UpdateInfoDlg();
            // Set to true beforehand to show that, for a critical update, the dialog clears it and
            // hides the checkbox.
            dlg.NiePrzypominaj = true;
            string text = null;
            Color color = Color.Empty;
            bool download = false, checkbox = true;
            Pokaz(dlg, updater, updater.GetUpdateInfo(), () =>
            {
                text = dlg.Controls["lblInfo"].Text;
                color = dlg.Controls["lblInfo"].ForeColor;
                download = dlg.Controls["btnDownload"].Visible;
                checkbox = dlg.Controls["chbPrzypomnij"].Visible;
                dlg.Close();
            });
            // A critical update gets a red label and a visible download button.
            Assert.Equal("Dostępna jest krytyczna aktualizacja", text);
            Assert.Equal(Color.Red, color);
            Assert.True(download);
            Assert.False(checkbox);
            Assert.False(dlg.NiePrzypominaj);
        }

        [Fact]
        public void DialogForANewVersionHasTheCheckboxAndNoDownload()
        {
            updater.RegisterApp("Demo", "1.0.3");
            UpdateInfoDlg dlg = new UpdateInfoDlg();
            string text = null, version = null;
            bool download = true, checkbox = false;
            Pokaz(dlg, updater, updater.GetNewVersionInfo(), () =>
            {
                text = dlg.Controls["lblInfo"].Text;
                version = dlg.Controls["lblVer"].Text;
                download = dlg.Controls["btnDownload"].Visible;
                checkbox = dlg.Controls["chbPrzypomnij"].Visible;
                ((CheckBox)dlg.Controls["chbPrzypomnij"]).Checked = true;
                dlg.Close();
            });
            Assert.Equal("Dostępna jest nowa wersja programu", text);
            Assert.Equal("2.0", version);
            Assert.False(download);
            Assert.True(checkbox);
            Assert.True(dlg.NiePrzypominaj);
        }

        [Fact]
        public void DownloadButtonSavesTheUpdateUnderItsVersionWhileTheProgressDialogShows()
        {
            // As in a Windows Forms program, the download's events come back on this thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            updater.RegisterApp("Demo", "1.0.0");
            bool ended = false;
            updater.DownloadFileCompleted += delegate { ended = true; };
            UpdateInfoDlg dlg = new UpdateInfoDlg();
            // Clicking download closes the info dialog with OK and leaves a DownloadProgressDlg
            // open; Single proves exactly one is open.
            Assert.Equal(DialogResult.OK, Pokaz(dlg, updater, updater.GetUpdateInfo(), () =>
                ((Button)dlg.Controls["btnDownload"]).PerformClick()));

            DownloadProgressDlg progress = Application.OpenForms.OfType<DownloadProgressDlg>().Single();
            Assert.True(progress.Visible);
            // The completion event is posted through the message loop, so the loop must be pumped
            // rather than blocked on.
            PumpUntil(() => ended);
            // The file lands in LocalDir under a folder named after the update version, here
            // 1.0.3.
            string file = Path.Combine(dir, "1.0.3", "demo-1.0.3.txt");
            Assert.Equal(File.ReadAllText(stub.UpdateFile("demo-1.0.3.txt")), File.ReadAllText(file));
            Assert.Equal(file, progress.Controls["lblFile"].Text);
            Assert.Equal("Pobieranie zakończone.", progress.Controls["lblStatus"].Text);
            ((Button)progress.Controls["btnClose"]).PerformClick();
            // Once the download has ended, the close button disposes the progress dialog.
            Assert.True(progress.IsDisposed);

            // A later dialog, with its own updater, gets a progress dialog for its own file.
            using (Updater other = new Updater())
            {
                // A second updater with its own LocalDir, starting from 1.0.2, still updates to
                // 1.0.3. Single again shows that the earlier progress dialog is gone, and the new
                // one names the file in its own folder.
                other.Adres = stub.Url;
                other.LocalDir = Path.Combine(dir, "inny");
                other.RegisterApp("Demo", "1.0.2");
                ended = false;
                other.DownloadFileCompleted += delegate { ended = true; };
                dlg = new UpdateInfoDlg();
                Pokaz(dlg, other, other.GetUpdateInfo(), () => ((Button)dlg.Controls["btnDownload"]).PerformClick());
                progress = Application.OpenForms.OfType<DownloadProgressDlg>().Single();
                PumpUntil(() => ended);
                Assert.Equal(Path.Combine(dir, "inny", "1.0.3", "demo-1.0.3.txt"), progress.Controls["lblFile"].Text);
                Assert.Equal("Pobieranie zakończone.", progress.Controls["lblStatus"].Text);
                // The download has already ended, so the dialog is simply closed.
                progress.Close();
            }
        }

        [Fact]
        public void ProgressDialogButtonCancelsARunningDownloadAndThenCloses()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            bool ended = false;
            updater.DownloadFileCompleted += delegate { ended = true; };
            // The progress dialog is built on the updater directly, without the info dialog, and
            // SetDownloadStatus prepares it before it is shown.
            DownloadProgressDlg progress = new DownloadProgressDlg(updater);
            progress.SetDownloadStatus();
            progress.Show();
            TcpListener listener;
            // The Silent URL keeps the download running, so the next button press acts as a
            // cancel.
            Assert.True(updater.BeginDownload(FenraRexStub.Silent(out listener), Path.Combine(dir, "x.txt")));
            Button button = (Button)progress.Controls["btnClose"];
            // While a download runs, the button cancels it, and the dialog stays open showing the
            // cancelled status.
            button.PerformClick();
            PumpUntil(() => ended);
            Assert.Equal("Pobieranie anulowane.", progress.Controls["lblStatus"].Text);
            Assert.False(progress.IsDisposed);
            // A second press, after the download has ended, closes and disposes the dialog.
            button.PerformClick();
            Assert.True(progress.IsDisposed);
            listener.Stop();
        }
    }
}
