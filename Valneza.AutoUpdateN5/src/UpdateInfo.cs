namespace Valneza.AutoUpdateN5 {
    /// <summary>
    /// What UpdateInfoDlg shows: an update of the installed version, or a new version of the
    /// program.
    /// </summary>
    public class UpdateInfo {
        public enum Typ {
            Aktualizacja,
            NowaWersja
        }

        public string Version { get; set; }
        public string UpdateUrl { get; set; }
        public Typ Type { get; set; }
        public bool IsCritical { get; set; }
        public string Monit { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
    }
}
