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
        voteManager.voteTool.OnClick();
        voteManager.voteManagerData.SetIdVoteViewer(voteViewerManager.id);
    }
}
