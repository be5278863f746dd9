using System.Collections.Generic;
using System.Linq;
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

    GameManager gameManager;
    readonly SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();

    void Start()
    {
        argument.Clear();
        argument.Add("idEntity", GetGameManager().entityID);
        // Permissions first: each entry checks them when it is filled.
        ApiManager.Instance.SendRequest("/v1/entity/permissions/list.php", PermissionsReceived, argument);
    }

    public GameManager GetGameManager()
    {
        if (!gameManager) gameManager = FindFirstObjectByType<GameManager>();
        return gameManager;
    }

    void PermissionsReceived(string permissions)
    {
        var granted = JArray.Parse(permissions).ToDictionary(key => key.ToString(), key => true);
        PermissionManager.Instance.SetEntityPermissions(GetGameManager().entityID, granted);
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
            var grid = brainstormGrids[properties.idInvState == 1 && brainstormGrids.Count > 1 ? 1 : 0];
            var entry = Instantiate(brainstormPrefab, grid.transform);
            entry.GetComponent<BrainstormInfo>().SetBrainstormInfo(properties, (BrainstormStatus)properties.idBrainstormStatus);
        }
    }

    public void UpdateBrainstormRightPanel(BrainstormInfo brainstormInfo)
    {
        actualBrainstormProperties = brainstormInfo.properties;
        rightPanelTitle.text = actualBrainstormProperties.name;
        brainstormInvitationManager.SetStateBtn(actualBrainstormProperties.idInvState == 1);
    }

    /// <summary>
    /// On mobile the right panel opens with the selected session.
    /// </summary>
    public void UpdateManagerOnLobbyMobile(BrainstormInfo brainstormInfo)
    {
        UpdateBrainstormRightPanel(brainstormInfo);
        rightPanel.SetActive(true);
        rightPanel.transform.GetChild(1).gameObject.SetActive(true);
        brainstormCommentsManager.ClickOnBrainstorm(actualBrainstormProperties.code, brainstormInfo.gameObject);
    }

    /// <summary>
    /// Opens one tab of the right panel, and prepares the request of the selected session.
    /// </summary>
    void OpenTab(bool participants)
    {
        dashboardRotationManager.isInParticipantsPanel = participants;
        dashboardRotationManager.isInCommentsPanel = !participants;
        participantsTab.SetActive(participants);
        commentsTab.SetActive(!participants);
        argument.Clear();
        argument.Add("idBrainstorm", actualBrainstormProperties.idBrainstorm.ToString());
    }

    public void GetParticipant()
    {
        OpenTab(true);
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/participants/list.php", ParticipantsReceived, argument);
    }

    void ParticipantsReceived(string participants)
    {
        foreach (Transform child in participantParent) Destroy(child.gameObject);
        foreach (var participant in JArray.Parse(participants))
        {
            var properties = JsonUtility.FromJson<BrainstormParticipantsProperties>(participant.ToString());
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
        gameManager.userRole = brainstormRoles[Mathf.Clamp(actualBrainstormProperties.idBrainstormRole - 1, 0, brainstormRoles.Count - 1)];
        sceneLoader.StartLoadingScene(wsClient.plateforme == "Desktop" ? "Brainstorm-View" : "Brainstorm-View - Mobile");
    }

    public void DeleteBrainstormWidget(JObject brainstorm)
    {
        int idBrainstorm = (int)brainstorm["idBrainstorm"];
        foreach (var entry in brainstormGrids.SelectMany(grid => grid.GetComponentsInChildren<BrainstormInfo>(true)))
        {
            if (entry.properties.idBrainstorm != idBrainstorm) continue;
            Destroy(entry.gameObject);
            if (actualBrainstormProperties == entry.properties) rightPanel.SetActive(false);
        }
    }
}
