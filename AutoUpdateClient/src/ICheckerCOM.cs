/*
 * These are the COM-visible contracts through which native code reaches the update checker.
 * ICheckerCOM mirrors the service queries and adds download control. The small interfaces expose
 * the service's result types property by property. The Guid attributes are the interface
 * identities COM clients bind to, so they must not change while members keep their order and
 * signatures.
 */
using System;
using System.Runtime.InteropServices;

namespace AutoUpdateClient
{
    /// <summary>
    /// Called when a download ends; errorInfo is null on success and on plain cancellation.
    /// </summary>
    public delegate void AsyncCompletedEventHandlerCOM(bool cancelled, IUpdCliErrorInfo errorInfo);

    public delegate void DownloadProgressChangedEventHandlerCOM(long bytesReceived, long totalBytesToReceive, int progressPercentage);

    [ComVisible(true)]
    [Guid("8DC29BF2-D526-4305-9D46-03276FDDB484")]
    public interface ICheckerCOM
    {
        string Adres { get; set; }
        event AsyncCompletedEventHandlerCOM DownloadFileCompleted;
        event DownloadProgressChangedEventHandlerCOM DownloadProgressChanged;
        /// <summary>
        /// This event reuses Checker's own delegate type, whose handler takes no arguments, as the
        /// example's parameterless delegate shows.
        /// </summary>
        event Checker.DownloadReRunHandler DownloadReRun;
        void CancelDownload();
        void Dispose();
        bool Download(string url, string destin);
        MarketingInfoCOM[] GetMarketingInfo(int[] progid, int last);
        IAppBaseCOM GetNewestVersion(string name, string version);
        IProgramInfoCOM GetProgramInfo(string name);
        IAppInfoCOM GetUpdateInfo(string name, string version);
        bool IsCriticalPatchAvailable(string name, string version);
        bool IsRecomendedPatchAvailable(string name, string version);
        /// <summary>
        /// The Add and Remove pairs take a native function pointer instead of a .NET delegate, for
        /// clients that cannot subscribe to events. The example makes one with
        /// Marshal.GetFunctionPointerForDelegate and must keep that delegate reachable for as long
        /// as the pointer may be called.
        /// </summary>
        void AddDownloadProgressDelegate(IntPtr ptr);
        void AddCompletedDownloadDelegate(IntPtr ptr);
        void AddReRunDelegate(IntPtr ptr);
        void RemoveDownloadProgressDelegate(IntPtr ptr);
        void RemoveCompletedDownloadDelegate(IntPtr ptr);
        void RemoveReRunDelegate(IntPtr ptr);
    }

    [ComVisible(true)]
    [Guid("59E70BF1-73AD-416F-9535-873458E54027")]
    public interface IAppBaseCOM
    {
        string Name { get; set; }
        string Link { get; set; }
        string Monit { get; set; }
        string Description { get; set; }
    }

    [ComVisible(true)]
    [Guid("7F4017E9-C029-408D-A619-9F2A1F669AD2")]
    public interface IProgramInfoCOM
    {
        int UpdPeriod { get; set; }
        int Id { get; set; }
        string Name { get; set; }
        string FullName { get; set; }
    }

    [ComVisible(true)]
    [Guid("1E307F72-CF24-4F3A-9BA1-409FCEBB54BC")]
    public interface IAppInfoCOM
    {
        string Name { get; set; }
        string Link { get; set; }
        string Monit { get; set; }
        string Description { get; set; }
        string[] Versions { get; set; }
        bool IsCritical { get; set; }
        string Updateurl { get; set; }
    }

    [ComVisible(true)]
    [Guid("C10F0FBF-54B8-447A-BE31-BD429F02C714")]
    public interface IUpdCliErrorInfo
    {
        /// <summary>
        /// When the completion callback receives a non-null errorInfo, the example program prints
        /// errorMsg.
        /// </summary>
        string errorMsg { get; set; }
        string callStack { get; set; }
        string innerErrorMsg { get; set; }
    }
}
