/*
 * Describes one user of the controlled file by name, unique ID, host time offset, update time and
 * file write time; FACUsersQueue tells users apart by ID only.
 */
using System;

namespace Valneza.Utils.LorneNia {
	class FACUser {
		string name;
		string id;
        TimeSpan hostTimeOffs;
        DateTime updateTime;
        DateTime fileWrTime;

		public FACUser(TimeSpan timeOffset, DateTime fileWrTime) {
            this.name = Environment.UserDomainName + "\\" + Environment.UserName;
			this.id = System.Guid.NewGuid().ToString();
			this.hostTimeOffs = timeOffset;
			this.updateTime = DateTime.Now;
            this.fileWrTime = fileWrTime;
		}

		/// <summary>
		/// Rebuilds a user from stored values, unchanged.
		/// </summary>
		public FACUser(string name, string id, TimeSpan hostTimeOffs, DateTime updateTime, DateTime fileWrTime) {
			this.name = name;
			this.id = id;
			this.hostTimeOffs = hostTimeOffs;
			this.updateTime = updateTime;
			this.fileWrTime = fileWrTime;
		}

		public string Name {
			get {
				return name;
			}
		}

		public string ID {
			get {
				return id;
			}
		}

		public TimeSpan HostTimeOffs {
			get {
				return hostTimeOffs;
			}
			set {
				hostTimeOffs = value;
			}
		}

		public DateTime UpdateTime {
			get {
				return updateTime;
			}
			set {
				updateTime = value;
			}
		}

		public DateTime FileWrTime {
			get {
				return fileWrTime;
			}
			set {
				fileWrTime = value;
			}
		}
	}
}
