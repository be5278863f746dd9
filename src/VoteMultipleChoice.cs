/*
 * Multiple-choice form of VoteOneChoice: a user may pick several choices, held as the values in
 * the panel's MultipleVote.voteData, and those values serve as indexes into choices when results
 * and a user's picks are shown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class VoteMultipleChoice : VoteOneChoice
{
    /// <summary>
    /// Counts are added onto each choice's current nbVote, so ResetChoice must zero them first or
    /// results pile up; e.g. votes [0,2] and [2] give choice 0 one vote and choice 2 two.
    /// </summary>
    public override void SpawnVote(List<Vote> votes)
    {
        UnselectAll();

        foreach (var vote in votes)
        {
            MultipleVote multipleVote = vote as MultipleVote;
            if (multipleVote != null)
            {
                foreach (int i in multipleVote.voteData)
                {
                    // Each stored value must be a valid index into choices.
                    VoteChoice obj = choices[i].GetComponent<VoteChoice>();
                    obj.SetNbVote(obj.GetNbVote()+1);
                    obj.UpdTxt();
                }
            }
        }
    }

    public override void ShowChoiceUser(string id, string name)
    {
        UnselectAll();

        if (usernameBubble) Destroy(usernameBubble);

        if (id == "-1")
        {
            return;
        }

        usernameBubble = Instantiate(votePanel.prefabUsernameBubble, transform);
        usernameBubble.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GetComponent<RectTransform>().rect.height / 2);
        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;
        userBubbleManager.SetUsernameBubble(usernameBubble);

        votePanel.touchDetector.SetActive(true);

        // Every choice in the user's first matching vote is highlighted.
        Vote result = voteManagerData.votes.Find(v => v.idUser == id);
        if (result != null)
        {
            MultipleVote currentVote = result as MultipleVote;
            if (currentVote != null)
            {
                foreach(int i in currentVote.voteData)
                {
                    Select(choices[i]);
                }
            }
        }
    }

    public override void ResetChoice()
    {
        foreach (var obj in choices)
        {
            VoteChoice btnChoice = obj.GetComponent<VoteChoice>();
            btnChoice.SetNbVote(0);
            // With nbVote at 0 the count animation shows just 0.
            btnChoice.UpdTxt();
            Unselect(obj);
        }

        MultipleVote myVote = votePanel.myVote as MultipleVote;
        if (myVote != null)
        {
            myVote.voteData.Clear();
        }
    }

    public override void HandleClick(PointerEventData eventData, GameObject objClicked)
    {
        // Clicks are ignored outside the voting time; with no voteManager set, clicks always go
        // through.
        if (voteManager && voteManager.voteTime != VoteTime.VOTING)
        {
            return;
        }

        VoteChoice objClick = objClicked.GetComponent<VoteChoice>();

        if (objClick.clicked)
        {
            objClick.clicked = false;
            // The value Unselect returns is the one removed from voteData, matching what Select
            // added.
            int unselectedVote = Unselect(objClicked);

            MultipleVote myVote = votePanel.myVote as MultipleVote;
            if (myVote != null)
            {
                myVote.voteData.Remove(unselectedVote);
                // Removing the last choice disables validating and adding a comment again, so
                // nothing is validated with no choice picked.
                if (myVote.voteData.Count == 0)
                {
                    votePanel.buttonManager.SetInteractValidateVoteBtn(false);
                    votePanel.buttonManager.SetInteractAddCommentBtn(false);
                }
            }
        }
        else
        {
            objClick.clicked = true;
            int selectedVote = Select(objClicked);

            MultipleVote myVote = votePanel.myVote as MultipleVote;
            if (myVote != null)
            {
                myVote.voteData.Add(selectedVote);
            }
   
            // Any selection enables both buttons, whether or not myVote is a MultipleVote.
            votePanel.buttonManager.SetInteractValidateVoteBtn(true);
            votePanel.buttonManager.SetInteractAddCommentBtn(true);
        }
    }
}
