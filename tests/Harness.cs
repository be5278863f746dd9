/*
 * Runs the program's world for tests: Server starts a server process on a free loopback port, Peer
 * connects a websocket to it and queues what arrives on a background thread, and World resets the
 * engine and gives each test its own screen, platform, prefs folder and helpers. Settings creates
 * the Server on first use and reuses it within the test, so a rejoin reaches the same board, and
 * Dispose resets the engine before stopping the server. Engine and Screen are static, so the
 * assembly runs tests one at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The stand-in server, started on a free loopback port for one test.</summary>
    public sealed class Server : IDisposable
    {
        readonly Process process;
        public readonly string Url;

        /// <summary>
        /// Port 0 makes the OS pick a free port; the listener is stopped at once so the server
        /// process can bind it.
        /// </summary>
        public Server(params string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            // The build configuration is read from the test's output path, so the matching server
            // build is run.
            var configuration = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
            var dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Server/bin", configuration, "net10.0/Server.dll"));
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} " + string.Join(" ", args)) { RedirectStandardOutput = true, RedirectStandardError = true });
            // Polls up to 100 times at 100 ms, about ten seconds, until the port accepts a
            // connection, which is closed at once.
            for (int i = 0; i < 100; i++)
            {
                try { using var client = new TcpClient("127.0.0.1", port); return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("the stand-in server did not start");
        }

        /// <summary>
        /// Kills the process and waits, so it is gone before the next test.
        /// </summary>
        public void Dispose() { process.Kill(); process.WaitForExit(); }
    }

    /// <summary>Another member on the same server: a plain socket speaking the client's messages.</summary>
    public sealed class Peer : IDisposable
    {
        readonly ClientWebSocket socket = new ClientWebSocket();
        /// <summary>
        /// Written by the reader thread and read by the test thread, hence a concurrent queue; each
        /// entry is an action and its properties string.
        /// </summary>
        public readonly ConcurrentQueue<(string action, string properties)> Received = new ConcurrentQueue<(string, string)>();

        public Peer(Server server, string login)
        {
            // "http" becomes "ws" in the server address; the login goes in the query and may be
            // empty.
            socket.ConnectAsync(new Uri(server.Url.Replace("http", "ws") + "/ws?login=" + login), CancellationToken.None).Wait();
            new Thread(() =>
            {
                var buffer = new byte[1 << 16];
                try
                {
                    // Each receive is parsed as one JSON object of action and properties. A failed
                    // receive comes out of .Result as AggregateException and ends the thread,
                    // which as a background thread does not keep the process alive.
                    while (socket.State == WebSocketState.Open)
                    {
                        var result = socket.ReceiveAsync(buffer, CancellationToken.None).Result;
                        if (result.MessageType == WebSocketMessageType.Close) return;
                        var data = JObject.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count));
                        Received.Enqueue(((string)data["action"], (string)data["properties"]));
                    }
                }
                catch (AggregateException) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A string is sent as it is and anything else serialised to a JSON string, so properties
        /// is a string inside the envelope; the call blocks until sent.
        /// </summary>
        public void Send(string action, object properties) =>
            socket.SendAsync(Encoding.UTF8.GetBytes(new JObject { ["action"] = action, ["properties"] = properties is string s ? s : JToken.FromObject(properties).ToString() }.ToString()), WebSocketMessageType.Text, true, CancellationToken.None).Wait();

        /// <summary>Runs the world's frames until this peer gets the action; its properties.</summary>
        public string WaitFor(string action)
        {
            string found = null;
            // The condition also captures the properties of the latest message of that action, so
            // earlier ones are passed over; after 1000 frames the assertion fails.
            Assert.True(Engine.RunUntil(() => Received.Any(m => m.action == action) && (found = Received.Last(m => m.action == action).properties) != null, 1000), "peer got no " + action);
            return found;
        }

        public void Dispose() => socket.Dispose();
    }

    /// <summary>The program's world, as the host runs it: scenes loaded through SceneManager, frames run by hand.</summary>
    public abstract class World : IDisposable
    {
        protected Server server;

        protected World()
        {
            Engine.Reset();
            Screen.width = 1920; Screen.height = 1080;
            Application.platform = RuntimePlatform.LinuxPlayer;
            // A fresh folder per test, so saved prefs don't pass from one test to the next.
            PlayerPrefsFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "brainstorm-tests", Guid.NewGuid().ToString("N"));
        }

        protected readonly string PlayerPrefsFolder;

        protected Settings Settings(string login = "alice", string name = "Alice Martin") =>
            new Settings { server = (server ??= new Server()).Url, login = login, name = name, data = PlayerPrefsFolder };

        protected static void Frames(int count) { for (int i = 0; i < count; i++) Engine.Frame(); }

        protected static void Until(Func<bool> condition, string what) => Assert.True(Engine.RunUntil(condition, 1000), what);

        /// <summary>
        /// Includes inactive objects, so closed panels can be found and checked.
        /// </summary>
        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>(FindObjectsInactive.Include);

        protected static GameObject Obj(string path) => GameObject.Find(path);

        /// <summary>
        /// A missing path throws with the path as its message instead of clicking null.
        /// </summary>
        protected static void Click(string path) => Commands.Click(GameObject.Find(path) ?? throw new ArgumentException(path));

        protected static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>From the first scene through the connection to the dashboard, as the program starts.</summary>
        protected void StartProgram(Settings settings = null)
        {
            Scenes.Register(settings ?? Settings());
            SceneManager.LoadScene(Scenes.Launch);
            // Waits for a Dashboard scene with at least one session or invitation; a missing
            // Sessions or Invitations object makes the sum null, and null > 0 is false, so both
            // must exist.
            Until(() => Scene.StartsWith("Dashboard") && Obj("Sessions")?.transform.childCount + Obj("Invitations")?.transform.childCount > 0, "the dashboard shows the sessions");
            Frames(2);
        }

        /// <summary>On to the board of the first session, as its Join button does.</summary>
        protected void JoinBoard(Settings settings = null)
        {
            StartProgram(settings);
            // Clicks the first session and calls JoinBrainstorm directly, then waits for the board
            // scene, its note manager and the room code "KICKOFF"; five more frames let the board
            // settle.
            Click("Sessions/Brainstorm(Clone)");
            Find<LobbyManager>().JoinBrainstorm();
            Until(() => Scene == "Brainstorm-View" && Find<NewNoteSystemManager>() && Find<GameManager>().room.code == "KICKOFF", "the board opens");
            Frames(5);
        }

        public virtual void Dispose()
        {
            // The engine is reset before the server stops.
            Engine.Reset();
            server?.Dispose();
        }
    }
}
