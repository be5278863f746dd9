using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// One bubble for each participant of the vote; clicking one shows that member's choice.
/// </summary>
public class UserBubbleManager : MonoBehaviour
{
    public VotePanel votePanel;
    public GameObject bubblePrefab;
    public Transform bubbleParent;
    public List<UserBubble> bubbles = new List<UserBubble>();
    GameObject usernameBubble;

    public void SpawnBubbles(List<VoteParticipant> participants)
    {
        foreach (var bubble in bubbles) Destroy(bubble.gameObject);
        bubbles.Clear();
        foreach (var participant in participants)
        {
            var bubble = Instantiate(bubblePrefab, bubbleParent).GetComponent<UserBubble>();
            bubble.Set(participant, this);
            bubbles.Add(bubble);
        }
    }

    /// <summary>
    /// Keeps the name bubble shown over the vote, so that the next one replaces it.
    /// </summary>
    public void SetUsernameBubble(GameObject bubble)
    {
        if (usernameBubble && usernameBubble != bubble) Destroy(usernameBubble);
        usernameBubble = bubble;
    }

    public void Highlight(UserBubble bubble)
    {
        foreach (var other in bubbles) other.highlight.SetActive(other == bubble);
        votePanel.ShowChoiceUser(bubble.idUser, bubble.nameUser);
        votePanel.buttonManager.SetInteractShowCommentBtn(bubble.iconComment.activeSelf);
        // A member who voted in the round shown and gave no comment can be asked for one.
        votePanel.buttonManager.SetInteractAskCommentBtn(!bubble.iconComment.activeSelf
            && votePanel.voteManagerData.votes.Exists(v => v.idUser == bubble.idUser));
    }

    /// <summary>
    /// Shows the comment icon of a member whose vote (in the votes given, else the current ones) has a comment.
    /// </summary>
    public void ManageCommentIcon(string idUser, List<Vote> votes = null)
    {
        var vote = (votes ?? votePanel.voteManagerData.votes).Find(v => v.idUser == idUser);
        var bubble = bubbles.Find(b => b.idUser == idUser);
        if (bubble) bubble.iconComment.SetActive(!string.IsNullOrEmpty(vote?.comment));
    }

    public UserBubble FindLastHighlight()
    {
        return bubbles.LastOrDefault(b => b.highlight.activeSelf);
    }
}
