namespace Seldenix {
    /// <summary>
    /// Settings that carry the licence data which Licensing reads and writes; the program's own
    /// settings class stores them with the rest.
    /// </summary>
    public abstract class Settings_with_Licensing {
        public string ID;
        public string Code;
        public string Init;
        public string Activationcode;
        public string LicensedUntil;
        public bool Warned_about_5_days_left = false;

        protected Settings_with_Licensing() {
            Settings_with_Licensing_Init();
        }

        /// <summary>Resets the licence fields; the warning flag stays.</summary>
        public void Settings_with_Licensing_Init() {
            ID = "";
            Code = "";
            Init = "";
            Activationcode = "";
            LicensedUntil = "";
        }

        public abstract void LoadSettings(bool ignore_cache);
        public abstract void SaveSettings();
    }
}
