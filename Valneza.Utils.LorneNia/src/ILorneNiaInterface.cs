/*
 * Declares a contract for starting and stopping FAC on a named file, reporting status through
 * FAC_RES results and a change event.
 */
namespace Valneza.Utils.LorneNia
{
    public interface ILorneNiaInterface
    {
        FAC_RES StartFAC(string fullFileName);
        void StopFAC();
        event FACStatusChanged OnFACStatusChanged;
        FAC_RES GetCurrentStatus(out string ownerName, out int queueLength);
        bool IsValidFileVersion();
        bool HasWriteAccessPermision();
        FAC_RES Wait();
        FAC_RES TakeOver();
    }
}
