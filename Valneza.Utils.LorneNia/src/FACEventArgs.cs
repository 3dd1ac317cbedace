/*
 * Carries one status change to FACStatusChanged handlers: the FAC_RES result, the owner's name and
 * ID and the count of waiting users, all fixed at construction and exposed read-only.
 */
using System;

namespace Valneza.Utils.LorneNia {
	public class FACEventArgs : EventArgs {
		FAC_RES status;
		string ownerName;
		string ownerID;
        int usersCntInQueue;

        public FACEventArgs(FAC_RES status, string ownerName, string ownerID, int usersCntInQueue) {
            this.status = status;
            this.ownerName = ownerName;
            this.ownerID = ownerID;
            this.usersCntInQueue = usersCntInQueue;
        }

		public FAC_RES Status {
			get {
				return status;
			}
		}

		public string OwnerName {
			get {
				return ownerName;
			}
		}

		public string OwnerID {
			get {
				return ownerID;
			}
		}

        public int UsersCntInQueue {
            get {
                return usersCntInQueue;
            }
        }

	}
}
