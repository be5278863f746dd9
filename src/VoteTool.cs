/*
 * Controls the vote tool panel and its single start/cancel button, whose action depends on mode.
 * ManageRoomVoteData sets the mode and title through ChangeMode. OnClick then either opens subject
 * selection for a new vote or asks the server to cancel the running one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VoteTool : MonoBehaviour
{
    public enum Mode
    {
        Start,
        Cancel
    }

    public Mode mode = Mode.Start;
    
    public Button startCancelBtn;
    public Button openVoteToolBtn;
    public Button pwOpenVoteToolBtn;
    public GameObject menuDesactiveButton;
    
    public TextMeshProUGUI titleVote;

    public VoteManager voteManager;
    public FlexibleAnimationController animationController;
    public FlexibleAnimationController animationControllerMenuBar;
    public FlexibleAnimationController animationControllerMask;
    public CameraController cameraController;
    public bool isVisible;

    public void SetVisibleVoteTool(bool state)
    {
        gameObject.SetActive(state);
    }

    /// <summary>
    /// Flips the stored flag and drives the panel animation and menuDesactiveButton from it. Both
    /// follow isVisible, not the panel's current on-screen state.
    /// </summary>
    public void ToggleVisibleVoteTool()
    {
        isVisible = !isVisible;
        animationController.SetAnimationState(isVisible);
        menuDesactiveButton.SetActive(isVisible);
    }

    public void SetInteractableOpenVoteToolButton(bool state)
    {
        openVoteToolBtn.interactable = state;
    }

    public void ChangeMode(Mode a_mode, string a_title)
    {
        mode = a_mode;
        // Label comes from the enum name: "Start Vote" or "Cancel Vote". The tool panel may be hidden.
        startCancelBtn.GetComponentInChildren<TextMeshProUGUI>(true).text = mode + " Vote";
        titleVote.text = a_title;
    }

    public void OnClick()
    {
        switch (mode)
        {
            // Start locks camera interaction, resets the vote manager, opens subject selection and
            // toggles the tool panel. Cancel only sends the request and clears
            // isSelectingVoteSubjects; the mode itself changes only through ChangeMode.
            case Mode.Start:
                cameraController.SetCanInteract(false);
                cameraController.viewRotationManager.isSelectingVoteSubjects = true;
                voteManager.Reset();
                voteManager.subjectSelector.ToggleSelectSubject(true);
                ToggleVisibleVoteTool();
                SetStateAnimationMenuBar(true);
                break;
            case Mode.Cancel:
                voteManager.votePhase.CancelVote();
                cameraController.viewRotationManager.isSelectingVoteSubjects = false;
                break;
        }
    }

    public void SetStateAnimationMenuBar(bool state)
    {
        animationControllerMenuBar.SetAnimationState(state);
        animationControllerMask.SetAnimationState(state);
    }
}
