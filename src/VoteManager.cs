using UnityEngine;

/// <summary>
/// Joins the parts of a vote: preparing it (subjects, model), its room, panel and phases.
/// </summary>
public class VoteManager : MonoBehaviour
{
    public GameManager gameManager;
    public WS_Client wsClient;
    public CameraController cameraController;
    public VoteManager_Data voteManagerData;
    public VotePanel votePanel;
    public VotePhase votePhase;
    public VoteTool voteTool;
    public FlexibleAnimationController animationControllerBackground;
    public SubjectSelector subjectSelector;
    public ModelPicker modelPicker;
    public WaitingRoom waitingRoom;

    public VoteTime voteTime => votePhase.voteTime;

    void Awake()
    {
        gameManager = FindFirstObjectByType<GameManager>();
    }

    /// <summary>
    /// Clears the vote being prepared.
    /// </summary>
    public void Reset()
    {
        subjectSelector.ClearSelection();
        voteManagerData.subjects.Clear();
        voteManagerData.SetIdVoteViewer(-1);
        modelPicker.titleInput.text = "";
        modelPicker.animationController.Reset();
    }

    /// <summary>
    /// Camera movement is off while the vote panels are shown.
    /// </summary>
    public void SetStatePlayerMovement(bool panelsShown)
    {
        cameraController.SetAllMovement(!panelsShown);
    }
}
