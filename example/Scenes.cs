/*
 * Wires the app's scenes at startup. Register stores the host settings, applies them to the
 * application and screen, and maps each scene name to a builder method that creates the scene's
 * objects and fills their fields. Builders read the stored settings when a scene loads, so
 * Register has to run first. The two dashboard names share one builder, as do the two board names.
 * The launch scene keeps its error pop-ups across later loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The scenes the scripts load, each built as its Unity scene holds it.
    /// </summary>
    public static partial class Scenes
    {
        public const string Launch = "Launch", Connection = "ConnexionClientToServer", Guest = "Guest";
        /// <summary>
        /// Holds the defaults until Register replaces them with the host's settings.
        /// </summary>
        public static Settings settings = new Settings();

        /// <summary>The role assets, the organiser's first, then participant, observer (a guest's).</summary>
        public static readonly List<BrainstormActions> Roles = new List<BrainstormActions>
        {
            Role("Organiser", true), Role("Participant", false), Role("Observer", false)
        };

        /// <summary>
        /// Every role may modify, move and select. The all flag adds delete, vote, section
        /// interaction and section creation, and of the roles above only the organiser gets it.
        /// </summary>
        static BrainstormActions Role(string name, bool all)
        {
            var role = ScriptableObject.CreateInstance<BrainstormActions>();
            role.name = name;
            role.modification = role.move = role.selections = true;
            role.delete = role.vote = role.sectionInteraction = role.createSection = all;
            return role;
        }

        public static void Register(Settings hostSettings)
        {
            settings = hostSettings;
            Application.version = settings.version;
            Application.absoluteURL = settings.link;
            // An empty platform keeps the default. Any other value must be a RuntimePlatform name,
            // because Enum.Parse throws on an unknown one.
            if (settings.platform.Length > 0) Application.platform = System.Enum.Parse<RuntimePlatform>(settings.platform);
            if (!string.IsNullOrEmpty(settings.data)) Application.dataFolder = settings.data;
            // Any value other than portrait leaves the screen size as it is. This runs before any
            // canvas is built, and the canvas takes the screen size when it is created.
            if (settings.screen == "portrait") { Screen.width = 1080; Screen.height = 1920; }
            SceneManager.RegisterScene(Launch, BuildLaunch);
            SceneManager.RegisterScene(Connection, BuildConnection);
            SceneManager.RegisterScene(Guest, BuildGuest);
            SceneManager.RegisterScene("Dashboard", BuildDashboard);
            SceneManager.RegisterScene("Dashboard - Mobile", BuildDashboard);
            SceneManager.RegisterScene("Brainstorm-View", BuildBoard);
            SceneManager.RegisterScene("Brainstorm-View - Mobile", BuildBoard);
        }

        /// <summary>
        /// The canvas is sized to the screen at build time and centred on it; for example, 1080 by
        /// 1920 puts it at (540, 960).
        /// </summary>
        static void EventSystemAndCanvas(out Transform canvas)
        {
            Go("EventSystem").Add<EventSystem>();
            var canvasObject = Ui("Canvas", null, true, Screen.width, Screen.height);
            canvasObject.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
            canvasObject.Add<Canvas>();
            canvasObject.Add<GraphicRaycaster>();
            canvas = canvasObject.transform;
        }

        /// <summary>The first scene: the update check, and what lives across every scene (API, error pop-ups, theme).</summary>
        static void BuildLaunch()
        {
            EventSystemAndCanvas(out var canvas);
            var api = Go("ApiManager").Add<ApiManager>();
            api.apiUrl = settings.server;

            // The mobile pop-up first, then the desktop one, as the log manager picks them.
            UserLogManager.errorPopUp = new List<FlexibleAnimationController>();
            foreach (var kind in new[] { " - Mobile", "" })
            {
                var errorPopUp = Ui("ErrorPopUp" + kind, null, false);
                Text("Message", errorPopUp.transform, "Une erreur est survenue");
                var popUpAnimation = Go("ErrorPopUpAnimation" + kind).Add<FlexibleAnimationController>();
                popUpAnimation.panel = errorPopUp;
                // Both pop-ups and their animation objects are kept across scene loads, so the
                // objects in the log manager's list survive leaving the launch scene.
                Object.DontDestroyOnLoad(errorPopUp);
                Object.DontDestroyOnLoad(popUpAnimation);
                UserLogManager.errorPopUp.Add(popUpAnimation);
            }
            // The log manager hooks the log from the first frame on.
            _ = UserLogManager.Instance;

            var updater = Go("AutoUpdater").Add<AutoUpdater>();
            // Only the exact string true marks a UWP build.
            updater.isUWP = settings.uwp == "true";
            updater.autoUpdaterScreen = Ui("AutoUpdaterScreen", canvas, false);
            updater.currentActionText = Text("CurrentAction", updater.autoUpdaterScreen.transform);
            updater.newUpdateScreen = Ui("NewUpdateScreen", canvas, false);
            Button("Update", updater.newUpdateScreen.transform, updater, nameof(AutoUpdater.RedirectToUpdatePage));
            Button("Later", updater.newUpdateScreen.transform, updater, nameof(AutoUpdater.AppIsUpdated));
            updater.notLegitVersionScreen = Ui("NotLegitVersionScreen", canvas, false);
            Button("Update", updater.notLegitVersionScreen.transform, updater, nameof(AutoUpdater.RedirectToUpdatePage));
        }

        static void BuildConnection()
        {
            // The connection scene has no canvas. It only sets up the game manager from the
            // settings and adds a Client object with WS_Connection.
            var gameManager = Go("GameManager").Add<GameManager>();
            gameManager.serverUrl = settings.SocketUrl;
            gameManager.userName = settings.name;
            gameManager.entityID = settings.entity;
            gameManager.cryptManager.key = settings.key;
            // The guest scene is handed over by its name, which matches the builder registered for
            // it.
            gameManager.guestScene = Guest;
            Go("Client").Add<WS_Connection>();
        }

        /// <summary>A guest opened by a join link types a name and waits to be let in.</summary>
        static void BuildGuest()
        {
            EventSystemAndCanvas(out var canvas);
            Go("Client").Add<WS_ViewBrainstorm>();
            var guest = Go("GuestManager").Add<GuestManager>();
            // Roles[2] is the observer role, which has no delete or vote right.
            guest.userRole = Roles[2];
            guest.guestNameTMP = Input("GuestName", canvas);
            Button("Join", canvas, guest, nameof(GuestManager.TryJoinBrainstorm));
            Button("Leave", canvas, guest, nameof(GuestManager.LeaveWaitingRoom));
        }
    }
}
