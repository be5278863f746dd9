/*
 * Takes a guest through joining a brainstorm. TryJoinBrainstorm reads the room code and encrypted
 * entity id from GameManager's stored deeplink, saves them and sends a "new guest" request through
 * ws. SendGuestNotification saves the name and guestID from its JSON argument in GameManager and
 * sends a join notification. CheckAcceptDecline loads the brainstorm scene when the status is
 * accept.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GuestManager : MonoBehaviour
{
    public WS_Client ws;
    public TMP_InputField guestNameTMP;
    public BrainstormActions userRole;

    private void Start()
    {
        // Kept across scene loads, so it still exists after CheckAcceptDecline loads a new scene.
        DontDestroyOnLoad(gameObject);
    }

    public void TryJoinBrainstorm()
    {
        // The deeplink needs at least two '-'-separated parts: part 0 is the room code, used as
        // is, and part 1 is decrypted into idEntity.
        string[] linkParts = ws.gameManager.roomDeeplink.Split('-');
        var idEntity = ws.gameManager.cryptManager.DecryptString(linkParts[1]);
        // A null decryption result stops before any GameManager state changes or any request is
        // sent.
        if (idEntity is null)
        {
            Debug.Log("idEntity is null");
            return;
        }

        JObject data = new JObject();
        ws.gameManager.entityID = idEntity;
        ws.gameManager.room.code = linkParts[0];
        data.Add("idEntity", idEntity);
        data.Add("code", linkParts[0]);
        data.Add("name", guestNameTMP.text);
        ws.CreateRequest("new guest", data.ToString());
    }

    public void CheckAcceptDecline(string properties)
    {
        var jsonObject = JObject.Parse(properties);
        var isAcceptDecline = jsonObject["status"]?.ToString();
        // Only "accept" and "decline" are acted on; any other or missing status does nothing.
        // Accept loads the desktop scene when plateforme is "Desktop" and the mobile one
        // otherwise.
        switch (isAcceptDecline)
        {
            case "accept" :
                SceneManager.LoadScene(ws.gameManager.plateforme == "Desktop"
                    ? "Brainstorm-View"
                    : "Brainstorm-View - Mobile");
                break;
            case "decline" :
                Debug.Log("Request decline looser !");
                break;
        }

    }

    /// <summary>
    /// The guestID and name become GameManager's idMember and userName, and userRole takes this
    /// component's Inspector value. The notification's data is a JSON string nested in the outer
    /// object, and the type is sent as its integer value.
    /// </summary>
    public void SendGuestNotification(string properties)
    {
        var jsonObject = JObject.Parse(properties);
        ws.gameManager.userName = jsonObject["name"]?.ToString();
        ws.gameManager.idMember = jsonObject["guestID"]?.ToString();
        ws.gameManager.userRole = userRole;
        var data = new JObject
        {
            ["guestID"] = jsonObject["guestID"],
            ["name"] = jsonObject["name"],
            ["idEntity"] = ws.gameManager.entityID, 
            ["code"] = ws.gameManager.room.code
        };

        var notification = new JObject
        {
            ["type"] = (int)NotificationType.JoinBrainstorm,
            ["data"] = data.ToString()
        };
        ws.CreateRequest("new notification", notification.ToString());
    }

    public void LeaveWaitingRoom()
    {
        // The payload is only the stored idMember string, not a JSON object.
        ws.CreateRequest("guest leave waiting room", ws.gameManager.idMember);
    }
}
