/*
 * Base client for WebSocket messaging that shares the socket held by GameManager. Start registers
 * this instance with GameManager, borrows its socket and, in the brainstorm view scenes, announces
 * the join unless a rotation has already started. Outgoing messages are wrapped in DataEmit as an
 * action name plus a properties string. Subclasses handle incoming bytes by overriding
 * ReceiveServerMessage.
 */
using UnityEngine;
using NativeWebSocket;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;


[System.Serializable]
public class DataEmit
{
    public string action;
    /// <summary>
    /// The payload is a plain string; callers such as Start put serialised JSON into it.
    /// </summary>
    public string properties;
}

public class WS_Client : MonoBehaviour
{
    public string plateforme = "";

    WebSocket ws;
    public LobbyManager lobbyManager;
    public GameManager gameManager;

    public SerializableDictionary<string, string> argument;

    protected virtual void Start()
    {
        argument = new SerializableDictionary<string, string>();

        gameManager = FindFirstObjectByType<GameManager>();

        // With no GameManager, ws stays unset and the platform is not copied, so sending is not
        // possible.
        if (!gameManager) // if the client scene is directly played.
            return;

        gameManager.client = this;
        ws = gameManager.ws;

        var currentSceneName = SceneManager.GetActiveScene().name;

        if (currentSceneName == "Brainstorm-View" || currentSceneName == "Brainstorm-View - Mobile") // BrainstormView
        {
            if (!FindFirstObjectByType<ViewRotationManager>().rotationStarted)
            {
                JObject code = new JObject
                {
                    ["code"] = gameManager.room.code,
                    ["idEntity"] = gameManager.entityID
                };
                // The join payload is a JSON object with the room code and entity id, sent as the
                // properties string.
                CreateRequest("brainstorm joined", code.ToString());

                UserLogManager.Instance.AddLog("Brainstorm " + gameManager.room.code + " joined !");
            }
        }

        plateforme = gameManager.plateforme;
    }

    void Update()
    {
    }
    async void OnApplicationQuit()
    {
        try
        {
            UserLogManager.Instance.AddLog("Quit Application!");
            // Close is awaited; errors are logged instead of thrown during shutdown.
            await ws.Close();
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public void CreateRequest(string action, string properties)
    {
        DataEmit dataEmit = new DataEmit
        {
            action = action,
            properties = properties
        };

        SendData(JsonUtility.ToJson(dataEmit));
    }

    async void SendData(string data)
    {
        // A socket that is not open is swapped for GameManager's current one before sending.
        if (ws.State != WebSocketState.Open) // if the websocket has a problem while updating.
        {
            ws = gameManager.ws;
        }
        
        // If the socket is still not open, the message is dropped without any error.
        if(ws.State == WebSocketState.Open)
            await ws.SendText(data);
    }

    public virtual void ReceiveServerMessage(byte[] bytes)
    {
        
    }

    public string GetPlateform()
    {
        // Integer division gives 0 only when the width is less than the height: 1080/1920 is 0, so
        // "Mobile"; 1920/1080 is 1, so "Desktop".
        if (Screen.width / Screen.height == 0)
        {
            return "Mobile";
        }
        else
        {
            return "Desktop";
        }
    }

    public bool IsJsonArray(string jsonData)
    {
        jsonData = jsonData.Trim();
        // Counts as an array only when the trimmed text ends with "]}", i.e. an object whose last
        // value is an array.
        return jsonData.EndsWith("]}");
    }
}
