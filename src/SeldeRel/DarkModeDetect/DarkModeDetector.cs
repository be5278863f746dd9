using System.Runtime.InteropServices;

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
        /// The system's preference: on Linux GNOME's color-scheme, then GTK_THEME; on Windows the
        /// AppsUseLightTheme registry value; on macOS AppleInterfaceStyle. Unspecified when it
        /// cannot tell; callers must handle it as neither light nor dark.
        /// </summary>
        public static Mode CurrentMode
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    return FromWindows(Run("reg", "query HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize /v AppsUseLightTheme"));
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    return FromMac(Run("defaults", "read -g AppleInterfaceStyle"));
                return FromLinux(Run("gsettings", "get org.gnome.desktop.interface color-scheme"), System.Environment.GetEnvironmentVariable("GTK_THEME"));
            }
        }

        /// <summary>
        /// 'prefer-dark' or 'prefer-light' from gsettings; else a GTK_THEME ending in ":dark" or
        /// "-dark" is dark, any other theme light.
        /// </summary>
        static Mode FromLinux(string colorScheme, string gtkTheme)
        {
            if (colorScheme != null && colorScheme.Contains("prefer-dark")) return Mode.Dark;
            if (colorScheme != null && colorScheme.Contains("prefer-light")) return Mode.Light;
            if (string.IsNullOrEmpty(gtkTheme)) return Mode.Unspecified;
            var theme = gtkTheme.ToLowerInvariant();
            return theme.EndsWith(":dark") || theme.EndsWith("-dark") ? Mode.Dark : Mode.Light;
        }

        /// <summary>
        /// The output of reg query: AppsUseLightTheme 0x0 is dark, 0x1 light.
        /// </summary>
        static Mode FromWindows(string regOutput)
        {
            if (regOutput == null || !regOutput.Contains("AppsUseLightTheme")) return Mode.Unspecified;
            return regOutput.TrimEnd().EndsWith("0x0") ? Mode.Dark : Mode.Light;
        }

        /// <summary>
        /// AppleInterfaceStyle is "Dark" in dark mode and missing in light mode.
        /// </summary>
        static Mode FromMac(string style)
        {
            return style != null && style.Trim() == "Dark" ? Mode.Dark : Mode.Light;
        }

        /// <summary>
        /// The command's output, or null when it cannot run or fails.
        /// </summary>
        static string Run(string file, string arguments)
        {
            try
            {
                var info = new System.Diagnostics.ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
                using (var process = System.Diagnostics.Process.Start(info))
                {
                    var output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return process.ExitCode == 0 ? output : null;
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
