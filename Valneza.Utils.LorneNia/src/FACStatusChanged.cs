namespace Valneza.Utils.LorneNia {
	/// <summary>
	/// Raised with the sending LorneNia so one handler can serve several controlled files.
	/// </summary>
	public delegate void FACStatusChanged( LorneNia sender, FACEventArgs e );
}
