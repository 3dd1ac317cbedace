/*
 * Ordered waiting list; GetUserPosition scans by ID, returning the zero-based index or -1.
 */
using System.Collections.Generic;

namespace Valneza.Utils.LorneNia {
	internal class FACUsersQueue : List<FACUser> {
        internal int GetUserPosition(FACUser us) {
            for (int i = 0; i < this.Count; i++) {
                if (this[i].ID == us.ID) {
                    return i;
                }
            }
            return -1;
        }
	}
}
