using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The viewer's "new vote" icon: starts a vote whose results join this viewer.
/// </summary>
public class VoteViewerNewVote : MonoBehaviour, IPointerClickHandler
{
    VoteManager voteManager;
    VoteViewerManager voteViewerManager;

    public void SetVoteManager(VoteManager manager) => voteManager = manager;

    public void SetVoteViewerManager(VoteViewerManager manager) => voteViewerManager = manager;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only a member with the vote right starts a vote, and only when none runs.
        if (!voteManager.gameManager.userRole.vote || voteManager.voteTool.mode != VoteTool.Mode.Start) return;
        voteManager.voteTool.OnClick();
        voteManager.voteManagerData.SetIdVoteViewer(voteViewerManager.id);
    }
}
