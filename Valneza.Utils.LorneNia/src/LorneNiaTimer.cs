using System.Windows.Forms;
using System.Timers;

namespace Valneza.Utils.LorneNia {
	/// <summary>
	/// Timer carrying its LorneNia instance; inService flags that a tick is currently being
	/// handled.
	/// </summary>
	class LorneNiaTimer : System.Timers.Timer {
		public readonly LorneNia lorneNia;
		public bool inService;

		public LorneNiaTimer(LorneNia lorneNia) {
			this.lorneNia = lorneNia;
			this.inService = false;
		}

	}
}
