/*
 * Covers the program from launch to the board: the launch scene's version check per platform,
 * connection to the dashboard for the screen's platform, guests who enter by join link, the QR
 * code for that link, the log file with its error pop-ups, the loading screen and board export.
 * Some tests register Settings with Scenes before loading the launch scene themselves; others use
 * the World helpers StartProgram and JoinBoard. A Server replaced or disposed at the start changes
 * what the program's requests get back. Where a second member is needed, a Peer acts as the
 * organiser.
 */
using System.IO;
using Host;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZXing;

namespace Tests
{
    /// <summary>Launch, connection, guests, join link, log, loading screen, export.</summary>
    public class SessionTests : World
    {
        [Fact]
        public void LaunchOnLinuxGoesStraightToTheConnectionScene()
        {
            // With default settings and no platform set, the launch scene moves on to Connection
            // within three frames.
            Scenes.Register(Settings());
            SceneManager.LoadScene(Scenes.Launch);
            Frames(3);
            Assert.Equal(Scenes.Connection, Scene);
        }

        [Theory]
        [InlineData(RuntimePlatform.WindowsPlayer, "0.9.0", "NotLegitVersionScreen")]
        [InlineData(RuntimePlatform.WindowsPlayer, "1.0.0", "NewUpdateScreen")]
        [InlineData(RuntimePlatform.WindowsPlayer, "1.2.0", null)]
        [InlineData(RuntimePlatform.Android, "1.0.0", "NewUpdateScreen")]
        public void AutoUpdaterReadsTheStoreVersions(RuntimePlatform platform, string appVersion, string screen)
        {
            // The server reports a minimum of 1.0.0 and a current version of 1.2.0. An app version
            // of 0.9.0 hits NotLegitVersionScreen, 1.0.0 hits NewUpdateScreen, and 1.2.0 goes on
            // to Connection.
            server = new Server("--min_version", "1.0.0", "--current_version", "1.2.0");
            var settings = Settings();
            settings.version = appVersion;
            Scenes.Register(settings);
            Application.platform = platform;
            SceneManager.LoadScene(Scenes.Launch);
            Frames(1);
            // AutoUpdater only exists once the launch scene has loaded, so isUWP is set one frame
            // later.
            Find<AutoUpdater>().isUWP = true;
            Until(() => screen == null ? Scene == Scenes.Connection : Obj("Canvas/" + screen), "the update check ends on " + (screen ?? "the next scene"));
        }

        [Fact]
        public void ConnectSetsTheMemberIdAndOpensTheDashboardForThePlatform()
        {
            Screen.width = 1080; Screen.height = 1920;
            StartProgram();
            Assert.Equal("Dashboard - Mobile", Scene);
            Assert.Equal("1", Find<GameManager>().idMember);
            Assert.Equal("Mobile", Find<GameManager>().plateforme);
            // These two calls fix IsJsonArray's answers: true for a space-padded object and false
            // for a bare array.
            Assert.True(Find<WS_Client>().IsJsonArray(" {\"votes\":[1]} "));
            Assert.False(Find<WS_Client>().IsJsonArray("[1]"));
        }

        /// <summary>The organiser on the board, and the program opened by a join link whose entity was encrypted with that key.</summary>
        Peer GuestWaiting(string linkKey)
        {
            server = new Server();
            var organiser = new Peer(server, "alice");
            organiser.Send("brainstorm joined", new JObject { ["code"] = "KICKOFF" });
            // Empty credentials, together with the link, send the program to the guest scene.
            var settings = Settings("", "");
            // The link's idRoom is the room code, a dash, then entity "10" encrypted with linkKey,
            // or with the settings key when linkKey is null.
            settings.link = "https://app.example/redirection.html?idRoom=KICKOFF-" + new CryptManager { key = linkKey ?? settings.key }.EncryptString("10");
            Scenes.Register(settings);
            SceneManager.LoadScene(Scenes.Launch);
            Until(() => Scene == Scenes.Guest, "the guest scene opens");
            Frames(2);
            return organiser;
        }

        [Fact]
        public void GuestJoinsByLinkOnceTheOrganiserAccepts()
        {
            using var organiser = GuestWaiting(null);
            Find<GuestManager>().guestNameTMP.text = "Gina";
            Click("Canvas/Join");
            var request = JObject.Parse(organiser.WaitFor("new notification"));
            // The organiser gets a notification of type 1 whose data is a JSON string carrying the
            // guest's name.
            Assert.Equal(1, (int)request["type"]);
            Assert.Equal("Gina", (string)JObject.Parse((string)request["data"])["name"]);
            // Accepting with the same id and data opens the board for the guest under entity "10".
            organiser.Send("notification answer", new JObject { ["id"] = request["id"], ["type"] = 1, ["data"] = request["data"], ["accept"] = true });
            Until(() => Scene == "Brainstorm-View", "the accepted guest opens the board");
            Assert.Equal("10", Find<GameManager>().entityID);
        }

        [Fact]
        public void GuestLinkWhoseEntityDoesNotDecryptSendsNothing()
        {
            using var organiser = GuestWaiting("another key");
            Click("Canvas/Join");
            // Forty steps pass with no notification: a link encrypted with another key leads to no
            // request.
            Assert.False(Engine.RunUntil(() => organiser.Received.Any(m => m.action == "new notification"), 40));
        }

        [Fact]
        public void JoinLinkQrCodeReadsBackToTheRoomAndEntity()
        {
            JoinBoard();
            var texture = (Texture2D)Obj("Share/QrCode").GetComponent<RawImage>().texture;
            var pixels = texture.GetPixels32();
            var luminance = new byte[pixels.Length];
            // The red channel alone serves as the Gray8 luminance that ZXing decodes.
            for (int i = 0; i < pixels.Length; i++) luminance[i] = pixels[i].r;
            var url = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(luminance, texture.width, texture.height, RGBLuminanceSource.BitmapFormat.Gray8)).Text;
            // Everything after idRoom= splits on its dash into the room code and the encrypted
            // entity.
            var link = url.Substring(url.IndexOf("idRoom=") + 7).Split('-');
            Assert.Equal("KICKOFF", link[0]);
            Assert.Equal("10", Find<GameManager>().cryptManager.DecryptString(link[1]));
        }

        [Fact]
        public void UserLogKeepsEntriesAndOpensThePopUpOnErrors()
        {
            // No server answers the launch scene's version request, and no GameManager exists yet.
            var settings = Settings();
            server.Dispose();
            server = null;
            Scenes.Register(settings);
            Application.platform = RuntimePlatform.Android;
            SceneManager.LoadScene(Scenes.Launch);
            var file = System.IO.Path.Combine(Application.persistentDataPath, "LogFile.txt");
            // The log file may not exist yet, so its presence is checked before it is read.
            Until(() => File.Exists(file) && File.ReadAllText(file).Contains("plateformVersion.php failed"), "the failed request is logged");
            Frames(5);
            // The extra frames show that the failure is written once, not again later.
            Assert.Single(Regex.Matches(File.ReadAllText(file), "plateformVersion.php failed"));
            Assert.Contains("[Error] Request /v1/versioning/plateformVersion.php failed", File.ReadAllText(file));
            // The desktop one of the two pop-ups, while no GameManager has chosen the platform.
            Assert.True(UserLogManager.errorPopUp[1].GetAnimationState());
            Assert.Equal(Scenes.Launch, Scene);
            UserLogManager.Instance.AddLog("hello log");
            Assert.Contains("hello log", File.ReadAllText(file));
        }

        [Fact]
        public void AnErrorOnTheMobileDashboardOpensTheMobilePopUpAndQuitIsLogged()
        {
            Screen.width = 1080; Screen.height = 1920;
            StartProgram();
            // This request fails, and on the mobile layout only errorPopUp[0] animates.
            ApiManager.Instance.SendRequest("/v1/missing.php", _ => { }, new SerializableDictionary<string, string>());
            Until(() => UserLogManager.errorPopUp[0].GetAnimationState(), "the mobile pop-up opens");
            Assert.False(UserLogManager.errorPopUp[1].GetAnimationState());
            Application.Quit();
            Assert.Contains("Quit Application!", File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "LogFile.txt")));
        }

        [Fact]
        public void UserLogIsTrimmedToTheNewest50KiB()
        {
            StartProgram();
            // 600 entries of about 107 characters each come to over 64 KB, above the 50 KiB the
            // file is held to.
            for (int i = 0; i < 600; i++) UserLogManager.Instance.AddLog("entry " + i + new string('x', 100));
            var text = File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "LogFile.txt"));
            // 300 bytes of slack are allowed over 50 KiB.
            Assert.True(new FileInfo(System.IO.Path.Combine(Application.persistentDataPath, "LogFile.txt")).Length <= 50 * 1024 + 300);
            Assert.Contains("entry 599", text);
            // "entry 0x" matches only the first entry, since later numbers like 10 put a digit
            // between "entry " and the x's.
            Assert.DoesNotContain("entry 0x", text);
        }

        [Fact]
        public void LoadingScreenHoldsTheSceneASecondThenLoadsIt()
        {
            StartProgram();
            Click("Sessions/Brainstorm(Clone)");
            Click("Canvas/RightPanel/Join");
            // After ten frames the loading screen is up and a dashboard is still the scene; the
            // board loads after the hold.
            Frames(10);
            Assert.True(Find<SceneLoader>().loadingScreen.activeSelf);
            Assert.StartsWith("Dashboard", Scene);
            Until(() => Scene == "Brainstorm-View", "the board is loaded after the hold");
        }

        [Fact]
        public void ExportSavesTheBoardsNotes()
        {
            JoinBoard();
            var notes = Find<NewNoteSystemManager>();
            notes.NewText("exported");
            notes.ConfirmNote("create");
            Until(() => notes.notesDictionary.Count == 1, "the note comes back");
            Find<Administrator>().GetFullBrainstormInfo();
            // The export writes the notes as JSON to PlayerPrefs, which Administrator.FromJson
            // reads back.
            Until(() => PlayerPrefs.GetString("brainstorm QUADARIA") != "", "the board is saved");
            Assert.Equal("exported", Administrator.FromJson<NewNoteProperties>(PlayerPrefs.GetString("brainstorm QUADARIA"))[0].text);
            // Becoming administrator shows the SaveBoard panel.
            Click("Canvas/BeAdministrator");
            Assert.True(Obj("Canvas/SaveBoard").activeSelf);
        }
    }
}
