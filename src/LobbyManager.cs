/*
 * Loads the lobby through a chain of ApiManager requests, where each callback starts the next
 * step. Start asks for permissions, PermissionsReceived stores them and asks for the session list,
 * and BrainstormsReceived builds entries. Choosing an entry sets actualBrainstormProperties, which
 * the tab, join and delete-widget code reads. One argument dictionary serves every request, so
 * each sender clears and refills it just before sending. The form, save and delete flows follow
 * the same request-then-callback pattern.
 */
using System.Collections.Generic;
using System.Linq;
using Base;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The dashboard: loads the member's permissions and sessions from the API into entries, keeps the
/// selected session and fills the right panel with its participants and comments.
/// </summary>
public class LobbyManager : MonoBehaviour
{
    public WS_Client wsClient;
    public SceneLoader sceneLoader;
    public GameObject rightPanel;
    public TextMeshProUGUI rightPanelTitle;
    public InvitationManager brainstormInvitationManager;
    public BrainstormCommentsManager brainstormCommentsManager;
    [Header("Sessions")]
    public List<GameObject> brainstormGrids = new List<GameObject>();
    public GameObject brainstormPrefab;
    public BrainstormProperties actualBrainstormProperties;
    /// <summary>
    /// Role assets by role id - 1, the organiser's first.
    /// </summary>
    public List<BrainstormActions> brainstormRoles = new List<BrainstormActions>();
    [Header("Right panel")]
    public DashboardRotationManager dashboardRotationManager;
    public WidgetSelectFeedBack widgetSelectFeedBack;
    public RightPanelManager rightPanelManager;
    public GameObject participantsTab;
    public GameObject commentsTab;
    public Transform participantParent;
    public GameObject participantPrefab;
    [Header("Session form")]
    public GameObject brainstormForm;
    public TMP_InputField brainstormNameInput;
    public ChooseBrainstormBkgd brainstormBackground;
    public MemberSelectorManager memberSelectorManager;
    public BrainstormOptionsManager brainstormOptionsManager;
    public DeleteManager deleteManager;

    GameManager gameManager;
    /// <summary>
    /// The session the form updates; null for a new one.
    /// </summary>
    BrainstormProperties updatedBrainstorm;
    readonly SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();

    void Start()
    {
        // Cleared first so keys left by an earlier request don't go out with this one.
        argument.Clear();
        argument.Add("idEntity", GetGameManager().entityID);
        // Permissions first: each entry checks them when it is filled.
        ApiManager.Instance.SendRequest("/v1/entity/permissions/list.php", PermissionsReceived, argument);
    }

    public GameManager GetGameManager()
    {
        // Cached after the first search; Unity's bool check on the field also treats a destroyed
        // GameManager as missing and searches again.
        if (!gameManager) gameManager = FindFirstObjectByType<GameManager>();
        return gameManager;
    }

    void PermissionsReceived(string permissions)
    {
        // Each array element becomes a key mapped to true, so ["a","b"] gives {a:true, b:true}; a
        // repeated element makes ToDictionary throw.
        var granted = JArray.Parse(permissions).ToDictionary(key => key.ToString(), key => true);
        PermissionManager.Instance.SetEntityPermissions(GetGameManager().entityID, granted);
        // Sends argument as it was left, which is still the idEntity set in Start.
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/list.php", BrainstormsReceived, argument);
    }

    /// <summary>
    /// One entry per session; pending invitations go to the second grid when there is one.
    /// </summary>
    void BrainstormsReceived(string brainstorms)
    {
        foreach (var brainstorm in JArray.Parse(brainstorms))
        {
            var properties = JsonUtility.FromJson<BrainstormProperties>(brainstorm.ToString());
            // Skips a session already shown in any grid, inactive entries included, so reloading
            // after a save adds only new sessions and leaves existing entries with their old data.
            if (brainstormGrids.Any(g => g.GetComponentsInChildren<BrainstormInfo>(true).Any(b => b.properties.idBrainstorm == properties.idBrainstorm))) continue;
            // Grid 1 only for a pending invitation (idInvState 1) when there are at least two
            // grids; with one grid, pending sessions go to grid 0 too.
            var grid = brainstormGrids[properties.idInvState == 1 && brainstormGrids.Count > 1 ? 1 : 0];
            var entry = Instantiate(brainstormPrefab, grid.transform);
            entry.GetComponent<BrainstormInfo>().SetBrainstormInfo(properties, (BrainstormStatus)properties.idBrainstormStatus);
        }
    }

    public void UpdateBrainstormRightPanel(BrainstormInfo brainstormInfo)
    {
        // Keeps the entry's own properties object, not a copy, so the participants written at 208
        // also land on that entry's data.
        actualBrainstormProperties = brainstormInfo.properties;
        rightPanelTitle.text = actualBrainstormProperties.name;
        brainstormInvitationManager.SetStateBtn(actualBrainstormProperties.idInvState == 1);
    }

    /// <summary>
    /// On mobile the right panel opens with the selected session.
    /// </summary>
    public void UpdateManagerOnLobbyMobile(BrainstormInfo brainstormInfo)
    {
        // On mobile the entry holds its own invitation and join buttons.
        brainstormInvitationManager.btnsObject.SetActive(false);
        brainstormInvitationManager.btnJoin.SetActive(false);
        // The references are swapped only after the previous entry's buttons are hidden above, so
        // the SetStateBtn call in UpdateBrainstormRightPanel now acts on this entry's buttons.
        brainstormInvitationManager.btnsObject = brainstormInfo.btnsObject;
        brainstormInvitationManager.btnJoin = brainstormInfo.btnJoin;
        UpdateBrainstormRightPanel(brainstormInfo);
        rightPanel.SetActive(true);
        // Picks the panel's child by position, so reordering its children changes what is shown.
        rightPanel.transform.GetChild(1).gameObject.SetActive(true);
        brainstormCommentsManager.ClickOnBrainstorm(actualBrainstormProperties.code, brainstormInfo.gameObject);
    }

    /// <summary>
    /// Opens one tab of the right panel, and prepares the request of the selected session.
    /// </summary>
    void OpenTab(bool participants)
    {
        // The panel flags live on dashboardRotationManager; BrainstormSaved reads
        // isInParticipantsPanel to decide whether to reload participants.
        dashboardRotationManager.isInParticipantsPanel = participants;
        dashboardRotationManager.isInCommentsPanel = !participants;
        participantsTab.SetActive(participants);
        commentsTab.SetActive(!participants);
        argument.Clear();
        // Requires a selected session; the caller sends this argument right after OpenTab returns.
        argument.Add("idBrainstorm", actualBrainstormProperties.idBrainstorm.ToString());
    }

    public void GetParticipant()
    {
        OpenTab(true);
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/participants/list.php", ParticipantsReceived, argument);
    }

    void ParticipantsReceived(string participants)
    {
        // Destroy takes effect at the end of the frame, so looping over the children while
        // destroying them is fine.
        foreach (Transform child in participantParent) Destroy(child.gameObject);
        // Replaces the selected session's participants array. MembersReceived and
        // ConfirmBrainstormForm later read participants from the session being edited.
        actualBrainstormProperties.participants = JArray.Parse(participants).Select(participant => JsonUtility.FromJson<BrainstormParticipantsProperties>(participant.ToString())).ToArray();
        foreach (var properties in actualBrainstormProperties.participants)
        {
            // Each row reads "first last - role".
            Instantiate(participantPrefab, participantParent).GetComponentInChildren<TextMeshProUGUI>(true).text =
                properties.firstName + " " + properties.lastName + " - " + properties.libBrainstormRole;
        }
    }

    public void GetComment()
    {
        OpenTab(false);
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/comments/list.php", brainstormCommentsManager.CommentsReceived, argument);
    }

    /// <summary>
    /// Opens the selected session with the member's role in it.
    /// </summary>
    public void JoinBrainstorm()
    {
        GetGameManager().room = actualBrainstormProperties;
        // Uses the field that GetGameManager filled on the line above. Role id 1 gives index 0
        // (the organiser); id 0 or an id past the list gives null.
        gameManager.userRole = brainstormRoles.ElementAtOrDefault(actualBrainstormProperties.idBrainstormRole - 1);
        // Any plateforme value other than "Desktop" loads the mobile scene.
        sceneLoader.StartLoadingScene(wsClient.plateforme == "Desktop" ? "Brainstorm-View" : "Brainstorm-View - Mobile");
    }

    public void DeleteBrainstormWidget(JObject brainstorm)
    {
        int idBrainstorm = (int)brainstorm["idBrainstorm"];
        // Searches every grid, inactive entries included; all entries with that id are destroyed.
        foreach (var entry in brainstormGrids.SelectMany(grid => grid.GetComponentsInChildren<BrainstormInfo>(true)))
        {
            if (entry.properties.idBrainstorm != idBrainstorm) continue;
            Destroy(entry.gameObject);
            // Reference comparison: the panel closes only if it was showing that entry's
            // properties object.
            if (actualBrainstormProperties == entry.properties) rightPanel.SetActive(false);
        }
    }

    /// <summary>
    /// The session form: empty for a new session, else the options' session with its name,
    /// background and participants.
    /// </summary>
    public void OpenBrainstormForm(bool update)
    {
        // The session comes from the options manager's entry, not from actualBrainstormProperties.
        updatedBrainstorm = update ? brainstormOptionsManager.brainstormInfo.properties : null;
        brainstormNameInput.text = update ? updatedBrainstorm.name : "";
        // The stored background id counts from 1, and the picker is given that id minus 1: id 3
        // gives SetBackground(2); a new session gets 0.
        brainstormBackground.SetBackground(update ? updatedBrainstorm.idBrainstormBackground - 1 : 0);
        brainstormForm.SetActive(true);
        argument.Clear();
        argument.Add("idEntity", GetGameManager().entityID);
        // The member list is fetched each time the form opens, and MembersReceived rebuilds the
        // selectors from it.
        ApiManager.Instance.SendRequest("/v1/entity/members/list.php", MembersReceived, argument);
    }

    void MembersReceived(string members)
    {
        // Old selectors are destroyed and the list is emptied before spawning, so opening the form
        // twice does not double them.
        foreach (var selector in memberSelectorManager.memberSelectors) Destroy(selector.gameObject);
        memberSelectorManager.memberSelectors.Clear();
        memberSelectorManager.SpawnMember(members);
        foreach (var selector in memberSelectorManager.memberSelectors)
        {
            // For a new session updatedBrainstorm is null, so every toggle is off and every
            // dropdown is at 0. In an update, role 2 maps to 1 and any other role to 0.
            var participant = updatedBrainstorm?.participants.FirstOrDefault(p => p.idMember == selector.idMember);
            selector.toggle.isOn = participant != null;
            // Dropdown positions as MemberSelectorManager maps them: 0 observer, 1 participant.
            selector.dropdown.value = participant?.idBrainstormRole == 2 ? 1 : 0;
        }
    }

    public void ConfirmBrainstormForm()
    {
        argument.Clear();
        argument.Add("name", brainstormNameInput.text);
        // Adds 1 back to brainstormBackground.i, matching the minus 1 in OpenBrainstormForm.
        argument.Add("idBrainstormBackground", (brainstormBackground.i + 1).ToString());
        // A null updatedBrainstorm means create with the selected members. Otherwise the added,
        // updated and removed members are worked out against the participants held for that
        // session.
        if (updatedBrainstorm == null)
        {
            argument.Add("members", memberSelectorManager.GetSelectedMembers());
            ApiManager.Instance.SendRequest("/v1/entity/brainstorms/create.php", BrainstormSaved, argument);
        }
        else
        {
            var participants = updatedBrainstorm.participants.ToList();
            argument.Add("idBrainstorm", updatedBrainstorm.idBrainstorm.ToString());
            argument.Add("addedMembers", memberSelectorManager.GetAddedParticipants(participants));
            argument.Add("updatedMembers", memberSelectorManager.GetUpdatedParticipants(participants));
            argument.Add("removedMembers", memberSelectorManager.GetRemovedParticipants(participants));
            ApiManager.Instance.SendRequest("/v1/entity/brainstorms/update.php", BrainstormSaved, argument);
        }
        // The form closes as soon as the request is sent, without waiting for the reply.
        brainstormForm.SetActive(false);
    }

    /// <summary>
    /// The list is loaded again with a new session, and an open participants tab with the changes.
    /// </summary>
    void BrainstormSaved(string brainstorm)
    {
        // GetParticipant fills argument and sends before it is cleared on the next line.
        if (dashboardRotationManager.isInParticipantsPanel) GetParticipant();
        argument.Clear();
        argument.Add("idEntity", GetGameManager().entityID);
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/list.php", BrainstormsReceived, argument);
    }

    public void AskDeleteBrainstorm()
    {
        // The id goes over as a string, and DeleteBrainstorm is handed over as the callback that
        // receives it.
        deleteManager.SetInfo(brainstormOptionsManager.brainstormInfo.properties.idBrainstorm.ToString(), DeleteBrainstorm);
        deleteManager.ShowPanel();
    }

    void DeleteBrainstorm(string idBrainstorm)
    {
        // The options menu is closed before the delete request is sent.
        brainstormOptionsManager.SetActiveOptions(false, false, false);
        argument.Clear();
        argument.Add("idBrainstorm", idBrainstorm);
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/delete.php", BrainstormDeleted, argument);
    }

    /// <summary>
    /// The other members' lobbies drop it too.
    /// </summary>
    void BrainstormDeleted(string brainstorm)
    {
        // The server's reply must carry idBrainstorm, since DeleteBrainstormWidget reads it.
        DeleteBrainstormWidget(JObject.Parse(brainstorm));
        // The same reply text is forwarded unchanged over the websocket.
        wsClient.CreateRequest("delete brainstorm", brainstorm);
    }
}
