/*
 * Shows a vote on one choice among several, each a VoteChoice object. SpawnVote counts every
 * SingleVote into its choice and refreshes the labels, and ShowChoiceUser marks one member's
 * choice under a name bubble. HandleClick records the member's own pick in the panel's vote.
 * VotePanel.InitializeVote sets votePanel, voteManagerData and the bubble manager on this view.
 * VotePositionBoard overrides the four virtual methods to work with points instead of choices.
 * Across this class, a voteData of -1 means no choice.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A vote on one choice among several (a SingleVote), in the pattern of VoteBool. Each choice is a
/// VoteChoice child whose clicks come here.
/// </summary>
public class VoteOneChoice : MonoBehaviour
{
    [Header("Manager")]
    public VotePanel votePanel;
    public VoteManager_Data voteManagerData;
    public VoteManager voteManager;
    protected UserBubbleManager userBubbleManager;

    [Header("UI")]
    public List<GameObject> choices = new List<GameObject>();
    protected GameObject usernameBubble;
    /// <summary>
    /// Border values passed to VoteChoice.ManageBorder for a marked and an unmarked choice.
    /// </summary>
    public int selectedBorder = 1;
    public int unselectedBorder = 4;

    public void SetUserBubbleManager(UserBubbleManager manager)
    {
        userBubbleManager = manager;
    }

    public void UnselectAll()
    {
        foreach (var choice in choices) Unselect(choice);
    }

    /// <summary>
    /// Marks the choice and returns its index.
    /// </summary>
    public int Select(GameObject choice)
    {
        // Select leaves clicked unchanged; HandleClick sets it beforehand. The index is -1 if the
        // object is not in choices.
        choice.GetComponent<VoteChoice>().ManageBorder(selectedBorder);
        return choices.IndexOf(choice);
    }

    public int Unselect(GameObject choice)
    {
        var voteChoice = choice.GetComponent<VoteChoice>();
        // Unlike Select, this also clears clicked, so UnselectAll resets the click state of every
        // choice.
        voteChoice.clicked = false;
        voteChoice.ManageBorder(unselectedBorder);
        return choices.IndexOf(choice);
    }

    public virtual void SpawnVote(List<Vote> votes)
    {
        UnselectAll();
        // Counts restart at zero, so calling this again with the same votes gives the same totals
        // instead of doubling them.
        foreach (var choice in choices) choice.GetComponent<VoteChoice>().SetNbVote(0);
        foreach (var vote in votes)
        {
            // Only SingleVote entries with voteData of 0 or more are counted; other vote types and
            // -1 are skipped. With votes 0, 2, 2 and -1 over three choices, the counts come out 1,
            // 0 and 2.
            if (vote is SingleVote singleVote && singleVote.voteData >= 0)
            {
                var choice = choices[singleVote.voteData].GetComponent<VoteChoice>();
                choice.SetNbVote(choice.GetNbVote() + 1);
            }
        }
        // Labels are refreshed once, after all the counting is done.
        foreach (var choice in choices) choice.GetComponent<VoteChoice>().UpdTxt();
    }

    public virtual void ShowChoiceUser(string id, string name)
    {
        UnselectAll();
        // The previous name bubble is removed first, so this view keeps at most one. An id of "-1"
        // only clears the marks and the bubble.
        if (usernameBubble) Destroy(usernameBubble);
        if (id == "-1") return;
        usernameBubble = Instantiate(votePanel.prefabUsernameBubble, transform);
        // The bubble is placed half the view's height up from its anchor, e.g. 200 units up on a
        // 400-unit-tall view.
        usernameBubble.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GetComponent<RectTransform>().rect.height / 2);
        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;
        // Handing the bubble to the manager lets it be destroyed when another view's bubble
        // replaces it.
        userBubbleManager.SetUsernameBubble(usernameBubble);
        votePanel.touchDetector.SetActive(true);
        // A choice is marked only when the member's vote is a SingleVote with a choice set;
        // otherwise every choice stays unmarked.
        if (voteManagerData.votes.Find(v => v.idUser == id) is SingleVote vote && vote.voteData >= 0) Select(choices[vote.voteData]);
    }

    public virtual void ResetChoice()
    {
        foreach (var obj in choices)
        {
            var choice = obj.GetComponent<VoteChoice>();
            choice.SetNbVote(0);
            choice.UpdTxt();
            Unselect(obj);
        }
        // The member's own vote is cleared back to -1 along with the view.
        if (votePanel.myVote is SingleVote myVote) myVote.voteData = -1;
    }

    /// <summary>
    /// Only during the voting phase: the clicked choice becomes the vote, the others are unmarked.
    /// </summary>
    public virtual void HandleClick(PointerEventData eventData, GameObject objClicked)
    {
        // Without a voteManager, clicks are always accepted; with one, only while VOTING.
        if (voteManager && voteManager.voteTime != VoteTime.VOTING) return;
        UnselectAll();
        objClicked.GetComponent<VoteChoice>().clicked = true;
        int selected = Select(objClicked);
        // The clicked choice's index becomes the vote, and a later click overwrites it.
        if (votePanel.myVote is SingleVote myVote) myVote.voteData = selected;
        votePanel.buttonManager.SetInteractValidateVoteBtn(true);
        votePanel.buttonManager.SetInteractAddCommentBtn(true);
    }
}
