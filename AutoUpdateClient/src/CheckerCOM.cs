/*
 * Exposes an update-checking service to COM and native callers by wrapping one Checker instance
 * that is created in the constructor and shared by every call. The data methods forward to the
 * Checker and copy each returned service record into a COM-facing class or struct. Any exception
 * from those methods comes back as null or false. Download events from the Checker pass through
 * three private handlers into private events. COM subscribers or native function pointers attach
 * to those events, and the Add and Remove methods wrap the pointers as delegates. UpdCliErrorInfo
 * carries the message, stack trace and first inner message of a failed download to the completion
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AutoUpdateClient
{
    /// <summary>
    /// Value-type copy of a marketing record for COM callers; Programs keeps a reference to the
    /// same array as the service object.
    /// </summary>
    public struct MarketingInfoCOM
    {
        private int[] programsField;

        private int idField;

        private string nameField;

        private string descriptionField;

        private string linkField;

        public int[] Programs
        {
            get
            {
                return this.programsField;
            }
            set
            {
                this.programsField = value;
            }
        }

        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        public string Link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
            }
        }
    }

    /// <summary>
    /// GetNewestVersion fills this class with the four string fields of the service record. When
    /// the service returns null, no instance is created at all.
    /// </summary>
    public class AppBaseCOM : IAppBaseCOM
    {
        private string nameField;

        private string linkField;

        private string monitField;

        private string descriptionField;

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string Link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
            }
        }

        public string Monit
        {
            get
            {
                return this.monitField;
            }
            set
            {
                this.monitField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }
    }

    /// <summary>
    /// GetProgramInfo fills this class. UpdPeriod is copied unchanged from the service record, with
    /// no conversion of units.
    /// </summary>
    public class ProgramInfoCOM : IProgramInfoCOM
    {
        private int updPeriodField;

        private int idField;

        private string nameField;

        private string fullNameField;


        public int UpdPeriod
        {
            get
            {
                return this.updPeriodField;
            }
            set
            {
                this.updPeriodField = value;
            }
        }

        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string FullName
        {
            get
            {
                return this.fullNameField;
            }
            set
            {
                this.fullNameField = value;
            }
        }
    }

    /// <summary>
    /// GetUpdateInfo fills this class. It builds Versions as a new array, so once an instance
    /// exists its Versions is never null; it is empty when the service sent no versions.
    /// </summary>
    public class AppInfoCOM : IAppInfoCOM
    {
        private string nameField;

        private string linkField;

        private string monitField;

        private string descriptionField;

        private string[] versionsField;

        private bool isCriticalField;

        private string updateurlField;
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string Link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
            }
        }

        public string Monit
        {
            get
            {
                return this.monitField;
            }
            set
            {
                this.monitField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        public string[] Versions
        {
            get
            {
                return this.versionsField;
            }
            set
            {
                this.versionsField = value;
            }
        }

        public bool IsCritical
        {
            get
            {
                return this.isCriticalField;
            }
            set
            {
                this.isCriticalField = value;
            }
        }

        public string Updateurl
        {
            get
            {
                return this.updateurlField;
            }
            set
            {
                this.updateurlField = value;
            }
        }
    }

    /// <summary>
    /// Created only by the completion handler, and only when the download reported an error.
    /// innerErrorMsg stays null when that error has no inner exception.
    /// </summary>
    public class UpdCliErrorInfo : IUpdCliErrorInfo
    {
        public string errorMsg { get; set; }
        public string callStack { get; set; }
        public string innerErrorMsg { get; set; }
    }

    /// <summary>
    /// COM-facing wrapper that turns service results into COM types and reports every failure as
    /// null or false, never as an exception.
    /// </summary>
    public class CheckerCOM : ICheckerCOM
    {
        #region Fields and properties

        /// <summary>
        /// Null when construction failed. Every member below either checks it first or relies on
        /// its try/catch to turn the resulting exception into null or false.
        /// </summary>
        private Checker _checker;
        /// <summary>
        /// These three fields hold the subscribers of the public events. The custom add and remove
        /// accessors write to them, and the private relay handlers read them when the Checker
        /// raises its own events.
        /// </summary>
        private event AsyncCompletedEventHandlerCOM _cEvent;
        private event DownloadProgressChangedEventHandlerCOM _pEvent;
        private event Checker.DownloadReRunHandler _dEvent;

        /// <summary>
        /// If the inner Checker cannot be built, _checker stays null; the data methods then catch
        /// the null dereference and return null or false.
        /// </summary>
        public CheckerCOM()
        {
            try
            {
                _checker = new Checker();
                // The subscriptions sit inside the same try block as the constructor call. If any
                // of them throws, _checker is reset to null, so a partly wired Checker is never
                // kept.
                _checker.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(_checker_DownloadFileCompleted);
                _checker.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(_checker_DownloadProgressChanged);
                _checker.DownloadReRun += _checker_DownloadReRun;
            }
            catch
            {
                _checker = null;
            }
        }

        /// <summary>
        /// Relays the Checker's DownloadReRun notification with no arguments. When nothing is
        /// subscribed, the notification is dropped.
        /// </summary>
        void _checker_DownloadReRun()
        {
            if (_dEvent != null)
                _dEvent();
        }
        /// <summary>
        /// Only the three numbers are passed, so native callbacks never receive managed
        /// event-argument objects.
        /// </summary>
        void _checker_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // For example, after 512 of 2048 bytes the subscriber receives (512, 2048, 25).
            // TotalBytesToReceive is whatever the Checker's event reports.
            if (_pEvent != null)
                _pEvent(e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage);
        }

        /// <summary>
        /// The error info is built only when a handler is attached, and it stays null on success or
        /// plain cancellation, so callers must check it for null before reading it.
        /// </summary>
        void _checker_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (_cEvent != null) {
                UpdCliErrorInfo errorInfo = null;
                if(e.Error != null){
                    errorInfo = new UpdCliErrorInfo();
                    errorInfo.errorMsg = e.Error.Message;
                    errorInfo.callStack = e.Error.StackTrace;
                    // Only one level of inner exception is kept; deeper causes are dropped.
                    if (e.Error.InnerException != null)
                        errorInfo.innerErrorMsg = e.Error.InnerException.Message;
                }

                // The cancel flag and the error info are passed independently. A plain
                // cancellation arrives as (true, null), and a failed download arrives as its
                // Cancelled flag together with the filled error info.
                _cEvent(e.Cancelled, errorInfo);
            }
        }

        /// <summary>
        /// Without a Checker, the getter returns null and the setter discards the value, so a write
        /// to a failed instance is lost without any error.
        /// </summary>
        public string Adres
        {
            get
            {
                if (_checker != null)
                    return _checker.Adres;
                else
                    return null;
            }
            set
            {
                if (_checker != null)
                    _checker.Adres = value;
            }
        }

        /// <summary>
        /// Does nothing when construction failed, so no completion event can follow from this call
        /// in that case.
        /// </summary>
        public void CancelDownload()
        {
            if (_checker != null)
                _checker.CancelDownload();
        }

        /// <summary>
        /// Only the Checker is disposed. The subscriber lists held in this wrapper are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            if (_checker != null)
                _checker.Dispose();
        }

        /// <summary>
        /// Any exception, such as a malformed url, becomes false, the same result as a busy client;
        /// DownloadReRun is raised only in the busy case.
        /// </summary>
        public bool Download(string url, string destin)
        {
            try
            {
                if (_checker != null)
                    return _checker.Download(url, destin);
                else
                    return false;
            }
            catch(Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// The custom accessors keep the subscriber list in this wrapper rather than in the
        /// Checker. The Checker is wired to the relay handler only once, in the constructor,
        /// however many subscribers come and go.
        /// </summary>
        public event AsyncCompletedEventHandlerCOM DownloadFileCompleted
        {
            add
            {
                _cEvent += value;
            }
            remove
            {
                // The null check avoids removing from an event that has no handlers.
                if (_cEvent != null) _cEvent -= value;
            }
        }

        /// <summary>
        /// Progress subscribers are stored in _pEvent and invoked by the progress relay with the
        /// three plain numbers.
        /// </summary>
        public event DownloadProgressChangedEventHandlerCOM DownloadProgressChanged
        {
            add
            {
                _pEvent += value;
            }
            remove
            {
                if (_pEvent != null) _pEvent -= value;
            }
        }

        /// <summary>
        /// Reuses the Checker's own delegate type, but subscribers are still kept in _dEvent rather
        /// than attached to the Checker directly.
        /// </summary>
        public event Checker.DownloadReRunHandler DownloadReRun
        {
            add
            {
                _dEvent += value;
            }
            remove
            {
                if (_dEvent != null) _dEvent -= value;
            }
        }
        #endregion

        #region Data

        /// <summary>
        /// An empty array means the service returned nothing, and null means the call threw. Each
        /// record is copied field by field into the COM struct.
        /// </summary>
        public MarketingInfoCOM[] GetMarketingInfo(int[] progid, int last)
        {
            try
            {
                AutoUpdateClient.FenraRex.MarketingInfo[] inf = _checker.GetMarketingInfo(progid, last);
                List<MarketingInfoCOM> res = new List<MarketingInfoCOM>();
                // Order is kept: two service records give a two-element array in the same order.
                // Because MarketingInfoCOM is a struct, each element is an independent copy except
                // for the shared Programs array.
                if (inf != null) foreach (AutoUpdateClient.FenraRex.MarketingInfo i in inf)
                    {
                        MarketingInfoCOM m = new MarketingInfoCOM();
                        m.Description = i.Description;
                        m.Id = i.Id;
                        m.Link = i.Link;
                        m.Name = i.Name;
                        m.Programs = i.Programs;
                        res.Add(m);
                    }
                return res.ToArray();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Only Name, Link, Monit and Description are copied into the result. A null from the
        /// service and any exception both come back as null.
        /// </summary>
        public IAppBaseCOM GetNewestVersion(string name, string version)
        {
            try
            {
                // The null check on the result covers both "no newer version" and "no service
                // client".
                AutoUpdateClient.FenraRex.AppBase inf = _checker.GetNewestVersion(name, version);
                AppBaseCOM res = null;
                if (inf != null)
                {
                    res = new AppBaseCOM();
                    res.Description = inf.Description;
                    res.Link = inf.Link;
                    res.Monit = inf.Monit;
                    res.Name = inf.Name;
                }
                return res;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A null record from the service and an exception both return null, so a COM caller cannot
        /// tell a missing program from a failed call.
        /// </summary>
        public IProgramInfoCOM GetProgramInfo(string name)
        {
            try
            {
                AutoUpdateClient.FenraRex.ProgramInfo inf = _checker.GetProgramInfo(name);
                ProgramInfoCOM res = null;
                if (inf != null)
                {
                    res = new ProgramInfoCOM();
                    res.FullName = inf.FullName;
                    res.Id = inf.Id;
                    res.Name = inf.Name;
                    res.UpdPeriod = inf.UpdPeriod;
                }
                return res;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the scalar fields directly. The version list is rebuilt into a fresh array, so
        /// the COM object does not share it with the service record.
        /// </summary>
        public IAppInfoCOM GetUpdateInfo(string name, string version)
        {
            try
            {
                AutoUpdateClient.FenraRex.AppInfo inf = _checker.GetUpdateInfo(name, version);
                AppInfoCOM res = null;
                if (inf != null)
                {
                    res = new AppInfoCOM();
                    res.Description = inf.Description;
                    res.IsCritical = inf.IsCritical;
                    res.Link = inf.Link;
                    res.Monit = inf.Monit;
                    res.Name = inf.Name;
                    res.Updateurl = inf.Updateurl;
                    // A null version list becomes an empty array. For example, null gives length
                    // 0, and a list of "1.0" and "1.1" gives the same two strings in the same
                    // order.
                    List<string> vers = new List<string>();
                    if (inf.Versions != null)
                        foreach (string s in inf.Versions)
                            vers.Add(s);
                    res.Versions = vers.ToArray();
                }
                return res;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A service failure returns false, the same as "no critical patch".
        /// </summary>
        public bool IsCriticalPatchAvailable(string name, string version)
        {
            try
            {
                return _checker.IsCriticalPatchAvailable(name, version);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Works like IsCriticalPatchAvailable: any exception, including one caused by a missing
        /// Checker, reads as false.
        /// </summary>
        public bool IsRecomendedPatchAvailable(string name, string version)
        {
            try
            {
                return _checker.IsRecomendedPatchAvailable(name, version);
            }
            catch
            {
                return false;
            }
        }
        #endregion


        /// <summary>
        /// Wraps a native function pointer as a delegate. The native caller must keep the function
        /// alive for as long as it stays subscribed.
        /// </summary>
        public void AddDownloadProgressDelegate(IntPtr ptr)
        {
            Delegate d = Marshal.GetDelegateForFunctionPointer(ptr, typeof(DownloadProgressChangedEventHandlerCOM));
            // Subscribing through the public event sends the wrapper into _pEvent. That field
            // keeps the managed delegate reachable for as long as it stays subscribed.
            DownloadProgressChanged += (DownloadProgressChangedEventHandlerCOM)d;
        }

        /// <summary>
        /// The native function must match the AsyncCompletedEventHandlerCOM signature.
        /// GetDelegateForFunctionPointer does not check the signature, so a mismatch shows up only
        /// when the callback is invoked.
        /// </summary>
        public void AddCompletedDownloadDelegate(IntPtr ptr)
        {
            Delegate d = Marshal.GetDelegateForFunctionPointer(ptr, typeof(AsyncCompletedEventHandlerCOM));
            // Completion callbacks receive the cancel flag and an error-info object that may be
            // null, as built by the completion relay.
            DownloadFileCompleted += (AsyncCompletedEventHandlerCOM)d;
        }

        /// <summary>
        /// The rerun callback takes no arguments, so the native function must be declared with an
        /// empty parameter list to match Checker.DownloadReRunHandler.
        /// </summary>
        public void AddReRunDelegate(IntPtr ptr)
        {
            Delegate d = Marshal.GetDelegateForFunctionPointer(ptr, typeof(Checker.DownloadReRunHandler));
            DownloadReRun += (Checker.DownloadReRunHandler)d;
        }



        /// <summary>
        /// A fresh wrapper is made for the same pointer. Removal works only if the runtime treats
        /// it as equal to the one that was added; otherwise the handler stays attached.
        /// </summary>
        public void RemoveDownloadProgressDelegate(IntPtr ptr)
        {
            Delegate d = Marshal.GetDelegateForFunctionPointer(ptr, typeof(DownloadProgressChangedEventHandlerCOM));
            DownloadProgressChanged -= (DownloadProgressChangedEventHandlerCOM)d;
        }

        /// <summary>
        /// Follows the same equality rule as RemoveDownloadProgressDelegate. When no completion
        /// handler is attached, the remove accessor skips the subtraction.
        /// </summary>
        public void RemoveCompletedDownloadDelegate(IntPtr ptr)
        {
            Delegate d = Marshal.GetDelegateForFunctionPointer(ptr, typeof(AsyncCompletedEventHandlerCOM));
            DownloadFileCompleted -= (AsyncCompletedEventHandlerCOM)d;
        }

        /// <summary>
        /// Follows the same equality rule as the other Remove methods. When _dEvent is empty, the
        /// accessor leaves it unchanged.
        /// </summary>
        public void RemoveReRunDelegate(IntPtr ptr)
        {
            Delegate d = Marshal.GetDelegateForFunctionPointer(ptr, typeof(Checker.DownloadReRunHandler));
            DownloadReRun -= (Checker.DownloadReRunHandler)d;
        }
    }
}
