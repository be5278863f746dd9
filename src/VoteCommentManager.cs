using TMPro;
using UnityEngine;

/// <summary>
/// A member's comment on their vote, sent as an AskingComment; the organiser can ask for them.
/// </summary>
public class VoteCommentManager : MonoBehaviour
{
    public VoteManager voteManager;
    public GameObject commentInputPanel;
    public TMP_InputField commentInput;
    public TextMeshProUGUI commentShown;
    AskingComment askedRound;

    public void ShowCommentInput() => commentInputPanel.SetActive(true);

    /// <summary>
    /// Closing the input drops an ask and the text typed, so that it opens empty.
    /// </summary>
    public void HideCommentInput()
    {
        askedRound = null;
        commentInput.text = "";
        commentInputPanel.SetActive(false);
    }

    public void ResetAll()
    {
        commentShown.text = "";
        HideCommentInput();
    }

    public void SendComment()
    {
        // While voting the comment goes with the member's vote.
        if (voteManager.voteTime == VoteTime.VOTING)
        {
            voteManager.votePanel.myVote.comment = commentInput.text;
            HideCommentInput();
            return;
        }
        var data = voteManager.voteManagerData;
        // An asked comment goes to the round it was asked on.
        var comment = askedRound ?? new AskingComment
        {
            idSubject = voteManager.votePanel.currentSubject.id,
            remakePhase = data.phase.remakeVotePhase
        };
        comment.idUser = voteManager.gameManager.idMember;
        comment.comment = commentInput.text;
        voteManager.wsClient.CreateRequest("voteComment", JsonUtility.ToJson(comment));
        HideCommentInput();
    }

    /// <summary>
    /// The organiser asks the highlighted member for a comment on their vote in the round shown.
    /// </summary>
    public void AskComment()
    {
        var bubble = voteManager.votePanel.userBubbleManager.FindLastHighlight();
        if (bubble) voteManager.wsClient.CreateRequest("askVoteComment", JsonUtility.ToJson(new AskingComment
        {
            idUser = bubble.idUser,
            idSubject = voteManager.votePanel.currentSubject.id,
            remakePhase = voteManager.voteManagerData.phase.remakeVotePhase
        }));
    }

    /// <summary>
    /// The organiser asks this member for a comment on that round.
    /// </summary>
    public void AskedForComment(AskingComment round)
    {
        askedRound = round;
        ShowCommentInput();
    }

    /// <summary>
    /// Shows the comment of the vote of the member highlighted in this panel (the vote's or a replay's).
    /// </summary>
    public void ShowHighlightedComment()
    {
        var panel = GetComponentInParent<VotePanel>();
        var bubble = panel.userBubbleManager.FindLastHighlight();
        if (!bubble) return;
        commentShown.text = panel.voteManagerData.votes.Find(v => v.idUser == bubble.idUser)?.comment ?? "";
    }
}
