using System;
using System.Collections.Generic;

namespace Host
{
    /// <summary>
    /// The host's settings: "--name value" arguments, else BRAINSTORM_NAME environment variables, else the defaults.
    /// </summary>
    public class Settings
    {
        /// <summary>The stand-in server: socket, API and photos.</summary>
        public string server = "http://127.0.0.1:5080";
        /// <summary>The signed-in member: login (which the server knows the member by), shown name and entity.</summary>
        public string login = "alice", name = "Alice Martin", entity = "10";
        /// <summary>The key shared by every client for the join link's entity id.</summary>
        public string key = "brainstorm";
        /// <summary>The folder of PlayerPrefs and LogFile.txt.</summary>
        public string data;
        /// <summary>The join link the app was opened with, if any.</summary>
        public string link = "";
        /// <summary>The app's version, and "portrait" for the mobile scenes.</summary>
        public string version = "1.0.0", screen = "landscape";
        /// <summary>The platform the update check runs for (Android, IPhonePlayer, WindowsPlayer, LinuxPlayer; empty: the machine's), and "true" for a UWP build.</summary>
        public string platform = "", uwp = "false";

        public static Settings Read(string[] args)
        {
            var settings = new Settings();
            var given = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2) given[args[i].TrimStart('-')] = args[i + 1];
            foreach (var field in typeof(Settings).GetFields())
            {
                if (given.TryGetValue(field.Name, out var value) || (value = Environment.GetEnvironmentVariable("BRAINSTORM_" + field.Name.ToUpperInvariant())) != null)
                    field.SetValue(settings, value);
            }
            return settings;
        }

        public string SocketUrl => server.Replace("http://", "ws://") + "/ws?login=" + Uri.EscapeDataString(login);
    }
}
