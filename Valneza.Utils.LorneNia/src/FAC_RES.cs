/*
 * Result codes delivered to handlers through FACEventArgs.Status.
 */
namespace Valneza.Utils.LorneNia {
    public enum FAC_RES :int { Owner, OwnerReload, Edit, Read, Removed, Deleted, Error, BadFormat };
}
