/*
 * Drives one brainstorm card in the dashboard: it fills the card's labels from a
 * BrainstormProperties and opens the right panel, comments and options menu when the card is
 * clicked. Awake finds the lobby, comments and options managers that every other method calls.
 * Start wires clicks differently by scene name: the mobile dashboard gets a chain of listeners
 * plus tab, send and delete handlers, while other scenes call SelectBrainstorm. SetBrainstormInfo
 * decides the card's update and delete rights (canUpd, canDel), which ShowOptions later passes to
 * the options menu.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Rendering.VirtualTexturing;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Playables;



public class BrainstormInfo : MonoBehaviour
{
    public BrainstormProperties properties;
    public RawImage brainstormImage;
    public List<BrainstormCommentProperties> commentsList;
    
    public BrainstormCommentsManager brainstormCommentsManager;
    public BrainstormOptionsManager brainstormOptionsManager;
    public LobbyManager lobbyManager;
    
    [Header("TMP")]

    
    public TextMeshProUGUI brainstormName;
    public TextMeshProUGUI dateText;
    public TextMeshProUGUI hourText;
    public TextMeshProUGUI organisatorName;

    [Header("GameObject")]

    public GameObject wait;
    public GameObject paused;
    public GameObject started;
    public GameObject cancel;
    public Button joinBrainstormMobile;
    public GameObject tool;
    public Transform pin;
    
    [Header("Participant")]
    public Button ongletParticipant;
    public Transform participantParent;

    [SerializeField] private GameObject participantsTab;
    
    [Header("Comment")]
    public Button ongletCommentBtn;
    public Button sendCommentBtn;
    public Transform commentParent;
    public SetCommentMenu commentAction;
    public GameObject moreOptionPanel;
    public TMP_InputField commentInputField;
    public EventTrigger deleteEventTrigger;
    
    [SerializeField] private GameObject commentsTab;

    [Header("Invitation")]
    public GameObject btnsObject;
    public GameObject btnJoin;
    
    /// <summary>
    /// Set to true by SetBrainstormInfo for role 1, or through ShowTool and ActiveOptions;
    /// DeactivateOptions clears canUpd.
    /// </summary>
    private bool canUpd = false;
    private bool canDel = false;

    private void Awake()
    {
        lobbyManager = FindFirstObjectByType<LobbyManager>();
        brainstormCommentsManager = FindFirstObjectByType<BrainstormCommentsManager>();
        brainstormOptionsManager = FindFirstObjectByType<BrainstormOptionsManager>();

        // Falls back to the comments manager's shared input field when none is assigned, so a
        // BrainstormCommentsManager must already be in the scene at Awake.
        if (!commentInputField)
        {
            commentInputField = brainstormCommentsManager.commentsInputField;
        }
    }


    public void Start()
    {
        //Pour le mobile
        if (SceneManager.GetActiveScene().name == "Dashboard - Mobile")
        {
            joinBrainstormMobile.onClick.AddListener(() =>
            {
                lobbyManager.JoinBrainstorm();
            });
             
            
            // Listeners on one button run in the order they are added: update the lobby for this
            // card, hide the options, mark it selected, then refresh whichever tab is open.
            GetComponent<Button>().onClick.AddListener(()=>
            {
                lobbyManager.UpdateManagerOnLobbyMobile(this);
            });
            GetComponent<Button>().onClick.AddListener(()=> brainstormOptionsManager.SetActiveOptions(false, true, true));
            GetComponent<Button>().onClick.AddListener(()=> lobbyManager.dashboardRotationManager.SetSelectedBrainstorm(this, true));
            GetComponent<Button>().onClick.AddListener(UpdatePanelActivated);
            
            ongletParticipant.onClick.AddListener(lobbyManager.GetParticipant);
            ongletCommentBtn.onClick.AddListener(lobbyManager.GetComment);
            sendCommentBtn.onClick.AddListener(brainstormCommentsManager.CommentInteraction);
            
            // A pointer click on the delete trigger asks the comments manager to delete the
            // comment on the database; a new entry is added each time Start runs.
            var deleteCommentReaction = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            deleteCommentReaction.callback.AddListener((data) => { brainstormCommentsManager.TryDeleteCommentOnBdd(); });
            deleteEventTrigger.triggers.Add(deleteCommentReaction);
            
            return;
        }
        
        GetComponent<Button>().onClick.AddListener(()=>SelectBrainstorm());
    }
    
    
    public void SelectBrainstorm()
    {
        // Only acts in the desktop "Dashboard" scene, so it does nothing in other scenes even if
        // invoked.
        if (SceneManager.GetActiveScene().name != "Dashboard") return;
        
        lobbyManager.UpdateBrainstormRightPanel(this);

        lobbyManager.rightPanel.SetActive(true);
        lobbyManager.rightPanel.transform.GetChild(1).gameObject.SetActive(true);
        
        brainstormCommentsManager.ClickOnBrainstorm(properties.code, this.gameObject);
        
        
        lobbyManager.widgetSelectFeedBack.SetSelectFeedBack(this.transform);
        brainstormOptionsManager.SetActiveOptions(false, true, true);

        // With neither tab flagged, the participants tab opens by default; otherwise the tab
        // already open is clicked again so it shows this brainstorm. If both flags are set, both
        // tabs are clicked and comments goes last.
        if (!lobbyManager.dashboardRotationManager.isInParticipantsPanel && !lobbyManager.dashboardRotationManager.isInCommentsPanel)
        {
            lobbyManager.rightPanelManager.ongletParticipant.onClick.Invoke();
        }
        else
        {
            if (lobbyManager.dashboardRotationManager.isInParticipantsPanel)
            {
                Debug.Log("inParticipantPanel");
                lobbyManager.rightPanelManager.ongletParticipant.onClick.Invoke();
            }
                
            
            if (lobbyManager.dashboardRotationManager.isInCommentsPanel)
            {
                Debug.Log("inCommentsPanel");
                lobbyManager.rightPanelManager.ongletComment.onClick.Invoke();
            }
               
                
        }

        lobbyManager.dashboardRotationManager.SetSelectedBrainstorm(this, true);
    }
    
    /// <summary>
    /// The status argument is not read; the card's state comes from roomProperties only.
    /// </summary>
    public void SetBrainstormInfo(BrainstormProperties roomProperties, BrainstormStatus status)
    {
        properties = roomProperties;

        brainstormName.text = roomProperties.name;
        // Shares the properties' comment list itself, so changes through either reference show in
        // both.
        commentsList = roomProperties.comments.commentsList;
        
        //Date parsing
        var dateParsed = DateTime.Parse(roomProperties.brainstormDate);
        //Date
        dateText.text = dateParsed.ToString("d");
        
        //Hour
        hourText.text = dateParsed.ToString("t");
        organisatorName.text = roomProperties.organisatorName;

        // Role 1 gets both rights and the tool without any permission check. Other roles go
        // through PermissionInvoker, which is given the method names as strings, so renaming
        // ShowTool or ActiveOptions must keep these in step; ActiveOptions' attribute names
        // DeactivateOptions while ShowTool's names none.
        if (roomProperties.idBrainstormRole == 1)
        {
            tool.SetActive(true);
            canUpd = true;
            canDel = true;
        }
        else
        {
            if (!lobbyManager)
            {
                lobbyManager = FindFirstObjectByType<LobbyManager>();
            }
            PermissionInvoker.InvokeIfPermitted(this, "ShowTool", Array.Empty<object>(), lobbyManager.GetGameManager().entityID, null);
            PermissionInvoker.InvokeIfPermitted(this, "ActiveOptions", Array.Empty<object>(), lobbyManager.GetGameManager().entityID, null);
        }
        
        if (!brainstormCommentsManager)
        {
            brainstormCommentsManager = FindFirstObjectByType<BrainstormCommentsManager>();
        }
                
        var sceneName = SceneManager.GetActiveScene().name;
        // Background images load only in the desktop "Dashboard" scene.
        if (sceneName != "Dashboard") return;
        
        // IDs of length 0 or 1 skip image loading.
        if (roomProperties.imageID.Length > 1)
        {
            SetImageBackground(roomProperties.imageID);
        }
    }

    /// <summary>
    /// Records this card with its image ID in GalleryExampleScript's static list and raises its
    /// counter before starting the load with OnPhotoLoaded as the callback.
    /// </summary>
    public void SetImageBackground(string imageID)
    {
        GalleryExampleScript.brainstormAndImageID.Add(new BrainstormAndimageID
        {
            brainstormInfo = this,
            imageID = imageID
        });
        GalleryExampleScript.brainstormNumber ++;
        GalleryExampleScript.LoadPhotoById(imageID, GalleryExampleScript.OnPhotoLoaded);
    }

    /// <summary>
    /// Grants the delete right and shows the tool when the entity permission allows it.
    /// </summary>
    [RequiresPermission("D_ALL_BR", PermissionScope.Entity, null)]
    public void ShowTool()
    {
        canDel = true;
        tool.SetActive(true);
    }

    /// <summary>
    /// Grants the update right and shows the tool when the entity permission allows it.
    /// </summary>
    [RequiresPermission("MAN_BR", PermissionScope.Entity, "DeactivateOptions")]
    public void ActiveOptions()
    {
        canUpd = true;
        tool.SetActive(true);
    }

    /// <summary>
    /// Undoes ActiveOptions by clearing the update right and hiding the tool, unless the delete
    /// right keeps it.
    /// </summary>
    public void DeactivateOptions()
    {
        canUpd = false;
        tool.SetActive(canDel);
    }

    /// <summary>
    /// On desktop a click also selects the card, as SelectBrainstorm does but without a default
    /// tab. Then the options menu is moved under this card's parent at the pin position and given
    /// this card's rights.
    /// </summary>
    public void ShowOptions()
    {
        //Si on est sur desktop quand on clique sur un brainstorm, on le sélectionne. 
        if (lobbyManager.wsClient.plateforme == "Desktop")
        {
            lobbyManager.widgetSelectFeedBack.SetSelectFeedBack(this.transform);
            lobbyManager.UpdateBrainstormRightPanel(this);

            lobbyManager.rightPanel.SetActive(true);
            lobbyManager.rightPanel.transform.GetChild(1).gameObject.SetActive(true);
        
            brainstormCommentsManager.ClickOnBrainstorm(properties.code, this.gameObject);
            if (lobbyManager.dashboardRotationManager.isInParticipantsPanel)
            {
                lobbyManager.rightPanelManager.ongletParticipant.onClick.Invoke();
            }
            if (lobbyManager.dashboardRotationManager.isInCommentsPanel)
            {
                lobbyManager.rightPanelManager.ongletComment.onClick.Invoke();
            }
        }
        
        brainstormOptionsManager.SetBrainstormInfoRef(this);
        brainstormOptionsManager.SetParent(this.transform.parent);
        brainstormOptionsManager.SetPositionOptions(pin.position);
        // Desktop always shows the menu; elsewhere it toggles, e.g. an open menu (activeSelf true)
        // passes false and closes.
        brainstormOptionsManager.SetActiveOptions(lobbyManager.wsClient.plateforme == "Desktop" || !brainstormOptionsManager.brainstormOptions.activeSelf, canUpd, canDel);
    }

    /// <summary>
    /// Reloads the participants or comments data for whichever tab is active, or both if both are.
    /// </summary>
    private void UpdatePanelActivated()
    {
        if (participantsTab.activeSelf)
        {
            lobbyManager.GetParticipant();
        }

        if (commentsTab.activeSelf)
        {
            lobbyManager.GetComment();
        }
    }
    
    /// <summary>
    /// Declining is handed to the lobby's invitation manager.
    /// </summary>
    public void RefuseInvMobile()
    {
        lobbyManager.brainstormInvitationManager.AskDeclineInvitation();
    }

    /// <summary>
    /// Accepting is handed to the lobby's invitation manager.
    /// </summary>
    public void AcceptInvMobile()
    {
        lobbyManager.brainstormInvitationManager.AcceptInvitation();
    }
}
