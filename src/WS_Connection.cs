/*
 * Connection-stage handler for server messages: "ServerReady" moves GameManager to its next scene,
 * "new id" stores the member id it carries, and other actions are only logged.
 */
using UnityEngine;
using System.Text;
using NativeWebSocket;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class WS_Connection : WS_Client
{
    protected override void Start()
    {
        base.Start();
    }

    public override void ReceiveServerMessage(byte[] bytes)
    {
        // An empty frame is ignored before decoding.
        if (bytes.Length == 0) return;
        string jsonData = Encoding.UTF8.GetString(bytes);
        DataEmit data = JsonUtility.FromJson<DataEmit>(jsonData);

        switch (data.action)
        {
            case "ServerReady":
                gameManager.ChooseNextScene();
                break;
            case "new id":
                // The properties string is stored as the member id as is, without further parsing.
                gameManager.idMember = data.properties;
                break;
            default:
                UserLogManager.Instance.AddLog("Action not recognized : " + data.action);
                break;
        }

    }
}
