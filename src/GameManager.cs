using NativeWebSocket;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives across scenes. Holds the socket to the server and the signed-in member, and hands every
/// server message to the socket client of the current scene.
/// </summary>
public class GameManager : MonoBehaviour
{
    [Header("Server")]
    public string serverUrl;
    public WebSocket ws;
    public WS_Client client;

    [Header("Member")]
    public string idMember;
    public string userName;
    public string entityID;
    public string plateforme;
    public BrainstormActions userRole;

    [Header("Brainstorm")]
    public BrainstormProperties room = new BrainstormProperties();
    /// <summary>
    /// The CODE-ENCRYPTEDENTITY part of the join link the app was opened with, empty otherwise.
    /// </summary>
    public string roomDeeplink = "";
    public string guestScene = "Guest";
    public ViewManager viewBrainstormManager;
    public CryptManager cryptManager = new CryptManager();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        var link = Application.absoluteURL ?? "";
        roomDeeplink = link.Contains("idRoom=") ? link.Substring(link.IndexOf("idRoom=") + 7) : "";
    }

    async void Start()
    {
        ws = new WebSocket(serverUrl);
        ws.OnMessage += bytes => client.ReceiveServerMessage(bytes);
        ws.OnError += error => UserLogManager.Instance.AddLog("Socket error : " + error);
        await ws.Connect();
    }

    void Update()
    {
        ws?.DispatchMessageQueue();
    }

    /// <summary>
    /// Called once the server is ready: the dashboard for the platform, or the guest scene when
    /// the app was opened by a join link.
    /// </summary>
    public void ChooseNextScene()
    {
        plateforme = client.GetPlateform();
        if (roomDeeplink != "")
        {
            SceneManager.LoadScene(guestScene);
            return;
        }
        SceneManager.LoadScene(plateforme == "Desktop" ? "Dashboard" : "Dashboard - Mobile");
    }
}
