/*
 * Central holder for the vote screens' buttons and animation controllers. Buttons are grouped by
 * the stage they belong to (voting, result, end), and each has two setters: one switches whether
 * it can be clicked, the other shows or hides its whole GameObject. Callers move the vote along by
 * calling these setters, and call ResetAnimation to put all six controllers back before a new
 * round. The class keeps no state beyond these references, so a missing reference makes the
 * matching setter fail.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonsVoteManager : MonoBehaviour
{
    [Header("Animations")]
    public FlexibleAnimationController animationControllerVoting;
    public FlexibleAnimationController animationControllerSendComment;
    public FlexibleAnimationController animationControllerAskComment;
    public FlexibleAnimationController animationControllerShowComment;
    public FlexibleAnimationController animationControllerResult;
    public FlexibleAnimationController animationControllerEnd;

    [Header("Vote")]
    public Button validateVoteBtn;
    public Button validateCommentBtn;
    public Button addCommentBtn;
    public Button closeCommentBtn;

    [Header("Result")]
    public Button askCommentBtn;
    public Button showCommentBtn;
    public Button remakeVoteBtn;
    public Button nextVoteBtn;

    [Header("End")]
    public Button closeVoteBtn;

    /// <summary>
    /// Interactable setters leave the button on screen and only allow or stop clicks, with Unity's
    /// Button showing its disabled tint while false.
    /// </summary>
    public void SetInteractValidateVoteBtn(bool state) { validateVoteBtn.interactable = state; }
    public void SetInteractValidateCommentBtn(bool state) { validateCommentBtn.interactable = state; }
    public void SetInteractAddCommentBtn(bool state) { addCommentBtn.interactable = state; }
    public void SetInteractCloseCommentBtn(bool state) { closeCommentBtn.interactable = state; }
    public void SetInteractAskCommentBtn(bool state) { askCommentBtn.interactable = state; }
    public void SetInteractShowCommentBtn(bool state) { showCommentBtn.interactable = state; }
    public void SetInteractRemakeVoteBtn(bool state) { remakeVoteBtn.interactable = state; }
    public void SetInteractNextVoteBtn(bool state) { nextVoteBtn.interactable = state; }
    public void SetInteractCloseVoteBtn(bool state) { closeVoteBtn.interactable = state; }

    /// <summary>
    /// Toggle setters deactivate the whole GameObject instead, so the button and its children leave
    /// layout and input whatever interactable holds.
    /// </summary>
    public void ToggleValidateVoteBtn(bool state) { validateVoteBtn.gameObject.SetActive(state);}
    public void ToggleValidateCommentBtn(bool state) { validateCommentBtn.gameObject.SetActive(state); }
    public void ToggleAddCommentBtn(bool state) { addCommentBtn.gameObject.SetActive(state); }
    public void ToggleCloseCommentBtn(bool state) { closeCommentBtn.gameObject.SetActive(state); }
    public void ToggleAskCommentBtn(bool state) { askCommentBtn.gameObject.SetActive(state); }
    public void ToggleShowCommentBtn(bool state) { showCommentBtn.gameObject.SetActive(state); }
    public void ToggleRemakeVoteBtn(bool state) { remakeVoteBtn.gameObject.SetActive(state); }
    public void ToggleNextVoteBtn(bool state) { nextVoteBtn.gameObject.SetActive(state); }
    public void ToggleCloseVoteBtn(bool state) { closeVoteBtn.gameObject.SetActive(state); }

    /// <summary>
    /// Each controller's Reset runs in the listed order, from the voting stage through to the end
    /// stage.
    /// </summary>
    public void ResetAnimation()
    {
        animationControllerVoting.Reset();
        animationControllerSendComment.Reset();
        animationControllerAskComment.Reset();
        animationControllerShowComment.Reset();
        animationControllerResult.Reset();
        animationControllerEnd.Reset();
    }
}
