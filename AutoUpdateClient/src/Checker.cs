/*
 * Wraps a FenraRex service proxy for program and update queries, and a WebClient for asynchronous
 * file downloads. If the constructor fails, both stay null and the query methods return null or
 * false without calling out. Download starts at most one transfer at a time, and the WebClient's
 * progress and completion events are passed on through this class's own events. Dispose releases
 * and clears both objects.
 */
using System;
using System.Net;

namespace AutoUpdateClient
{
    public class Checker : IDisposable
    {
        #region Properties

        /// <summary>
        /// Raised with no arguments when Download is refused because a transfer is already running.
        /// </summary>
        public delegate void DownloadReRunHandler();

        private AutoUpdateClient.FenraRex.FenraRex _ws;
        private System.Net.WebClient _wc;
        /// <summary>
        /// Reads and writes the proxy's Url, so it needs _ws to be set.
        /// </summary>
        public string Adres
        {
            get { return _ws.Url; }
            set { _ws.Url = value; }
        }

        public event System.ComponentModel.AsyncCompletedEventHandler DownloadFileCompleted;
        public event System.Net.DownloadProgressChangedEventHandler DownloadProgressChanged;
        public event DownloadReRunHandler DownloadReRun;
        #endregion

        #region Constructors

        public Checker()
        {
            // Any exception here clears both fields rather than leaving one set, and the null
            // checks in the query methods and DeInit depend on that.
            try
            {
                _ws = new AutoUpdateClient.FenraRex.FenraRex();
                _wc = new WebClient();
                _wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(wc_DownloadFileCompleted);
                _wc.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
            }
            catch
            {
                _ws = null;
                _wc = null;
            }
        }

        public Checker(string adres)
            : this()
        {
            Adres = adres;
        }

        #endregion

        #region Data

        public AutoUpdateClient.FenraRex.ProgramInfo GetProgramInfo(string name)
        {
            if (_ws != null)
                return _ws.GetProgramInfo(name);
            else
                return null;
        }

        public AutoUpdateClient.FenraRex.AppBase GetNewestVersion(string name, string version)
        {
            if (_ws != null)
                return _ws.GetNewestVersion(name, version);
            else
                return null;
        }

        public bool IsCriticalPatchAvailable(string name, string version)
        {
            // The && short-circuits, so a missing proxy gives false without a service call.
            return ((_ws != null && _ws.IsCriticalPatchAvailable(name, version)));
        }

        public AutoUpdateClient.FenraRex.AppInfo GetUpdateInfo(string name, string version)
        {
            if (_ws != null)
                return _ws.GetUpdateInfo(name, version);
            else
                return null;
        }

        public bool IsRecomendedPatchAvailable(string name, string version)
        {
            return ((_ws != null && _ws.IsRecomendedPatchAvailable(name, version)));
        }

        public AutoUpdateClient.FenraRex.MarketingInfo[] GetMarketingInfo(int[] progid, int last)
        {
            if (_ws != null)
                return _ws.GetMarketingInfo(progid, last);
            else
                return null;
        }
        #endregion

        #region Downloading

        public bool Download(string url, string destin)
        {
            // The Uri is built before the busy check, so a malformed url throws even when no
            // download would start.
            Uri uri = new Uri(url);
            // A WebClient runs one asynchronous operation at a time, so a second request raises
            // DownloadReRun and returns false instead.
            if (_wc.IsBusy)
            {
                if (DownloadReRun != null) DownloadReRun();
                return false;
            }
            _wc.DownloadFileAsync(uri, destin);
            return true;
        }

        public void CancelDownload()
        {
            // The WebClient still raises its completion event, which reaches DownloadFileCompleted
            // with Cancelled set.
            _wc.CancelAsync();
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (DownloadProgressChanged != null)
                DownloadProgressChanged(sender, e);
        }

        private void wc_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (DownloadFileCompleted != null)
                DownloadFileCompleted(sender, e);
        }
        #endregion

        #region Dispose

        public void Dispose()
        {
            DeInit();
        }

        /// <summary>
        /// Each field is checked, disposed and then cleared, so a second Dispose call does nothing.
        /// </summary>
        private void DeInit()
        {
            if (_ws != null)
                _ws.Dispose();
            _ws = null;
            if (_wc != null)
                _wc.Dispose();
            _wc = null;
        }
        #endregion
    }
}
