namespace SeldeRel.DarkModeDetect
{
    public enum Mode
    {
        /// <summary>
        /// Zero value, so a default Mode reads as Unspecified.
        /// </summary>
        Unspecified = 0,
        Light = 1,
        Dark = 2
    }

    public static class DarkModeDetector
    {
        /// <summary>
        /// Always returns Unspecified; callers must handle it as neither light nor dark.
        /// </summary>
        public static Mode CurrentMode
        {
            get
            {
                return Mode.Unspecified;
            }
        }
    }
}
