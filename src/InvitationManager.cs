/*
 * Drives the accept and decline buttons for a brainstorm invitation and sends the chosen
 * invitation state to the server. Accepting posts state 2 right away. Declining first opens the
 * delete confirmation panel, which calls back into the state 3 request. Both requests take the
 * brainstorm id from the lobby manager's current brainstorm properties.
 */
using System;
using Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Random = System.Random;

public class InvitationManager : MonoBehaviour
{
    public DeleteManager deleteManager;
    public LobbyManager lobbyManager;
    public GameObject btnsObject;
    public GameObject btnJoin;

    /// <summary>
    /// Shows the accept/decline pair when invited and the join button otherwise, so only one of the
    /// two is active.
    /// </summary>
    public void SetStateBtn(bool isInvited)
    {
        btnsObject.SetActive(isInvited);
        btnJoin.SetActive(!isInvited); 
    }
    
    public void AcceptInvitation()
    {
        // Hides the buttons before the request so they can't be pressed again while it is pending.
        btnsObject.SetActive(false);
        SerializableDictionary<string, string> arguments = new SerializableDictionary<string, string>()
        {
            { "idBrainstorm", lobbyManager.actualBrainstormProperties.idBrainstorm.ToString()},
            { "idInvState", "2"}
        };

        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/participants/updateInvState.php",
                                           CallbackAccept, arguments);
        
    }
    public void AskDeclineInvitation()
    {
        deleteManager.SetInfo(lobbyManager.actualBrainstormProperties.idBrainstorm.ToString(),DeclineInvitation);
        deleteManager.ShowPanel();
    }
    /// <summary>
    /// The string from the confirmation panel is not used; the id is read again from the lobby
    /// manager.
    /// </summary>
    void DeclineInvitation(string data)
    {
        btnsObject.SetActive(false);
        SerializableDictionary<string, string> arguments = new SerializableDictionary<string, string>()
        {
            { "idBrainstorm", lobbyManager.actualBrainstormProperties.idBrainstorm.ToString()},
            { "idInvState", "3"}
        };

        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/participants/updateInvState.php",
                                           CallbackDecline, arguments);
        
    }
    void CallbackAccept(string message, SerializableDictionary<string, string> argument)
    {
        btnJoin.SetActive(true);
        // Stores the state that was sent, 2, parsed from the request arguments rather than from
        // the server message.
        lobbyManager.actualBrainstormProperties.idInvState = int.Parse(argument["idInvState"]);
    }
    
    void CallbackDecline(string message,  SerializableDictionary<string, string> argument)
    {
        // Wraps the declined id in a JObject, the form DeleteBrainstormWidget takes, so that
        // brainstorm's widget is removed from the lobby.
        JObject brainstorm = new JObject
        {
            ["idBrainstorm"] = argument["idBrainstorm"],
        };
        
        lobbyManager.DeleteBrainstormWidget(brainstorm);
    }

}
