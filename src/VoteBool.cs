/*
 * Drives a yes/no vote: SpawnSubjectBox puts one swipeable subject card under parentSpawn and
 * shows the yes/no buttons, MakeVote passes a button press to that card, and once the card's exit
 * animation ends it calls ValidVote, which writes the answer into the panel's own vote when it is
 * a BoolVote and validates it. For results, SpawnVote clears the cards and counts BoolVote answers
 * into the two texts, while ShowChoiceUser highlights one user's answer. SetPanel,
 * SetVoteManagerData and SetUserBubbleManager must be called before the methods that use those
 * references.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Interface entre le bouton Valider du panel et le jeu
/// </summary>
public class VoteBool : MonoBehaviour
{
    [Header("Manager")]
    public VoteManager_Data voteManagerData;
    public VotePanel votePanel;
    protected UserBubbleManager userBubbleManager;

    [Header("UI")]
    protected GameObject usernameBubble;

    [Header("Subject")]
    public GameObject prefabSubjectBox;
    public Transform parentSpawn;
    private BoolVoteBehavior currentVote;

    [Header("Vote")]
    [SerializeField] private GameObject noBtn;
    [SerializeField] private GameObject yesBtn;

    [Header("Result")]
    public GameObject resultPanel;
    public TextMeshProUGUI noTxt;
    public TextMeshProUGUI yesTxt;

    public void SetBtnVote(bool show)
    {
        noBtn.SetActive(show);
        yesBtn.SetActive(show);
    }

    public void SetPanel(VotePanel panel)
    {
        votePanel = panel;
    }

    public void SetVoteManagerData(VoteManager_Data manager)
    {
        voteManagerData = manager;
    }

    public void SetUserBubbleManager(UserBubbleManager manager)
    {
        userBubbleManager = manager;
    }

    /// <summary>
    /// Showing or hiding the results always hides the vote buttons, so ResetVote leaves them hidden
    /// until the next SpawnSubjectBox.
    /// </summary>
    private void ToggleResultPanel(bool state)
    {
        resultPanel.SetActive(state);
        SetBtnVote(false);
    }

    private void SetYesTxt(string txt) { yesTxt.text = txt; }
    private void SetNoTxt(string txt) { noTxt.text = txt; }

    /// <summary>
    /// Only the newest card is kept in currentVote; MakeVote before any spawn has no card to act
    /// on.
    /// </summary>
    public void SpawnSubjectBox(string subject)
    {
        GameObject obj = Instantiate(prefabSubjectBox, parentSpawn);
        obj.GetComponent<BoolVoteBehavior>().SetSubjectText(subject);
        currentVote = obj.GetComponent<BoolVoteBehavior>();
        SetBtnVote(true);
    }

    public void MakeVote(bool isTrue)
    {
        currentVote.Vote(isTrue);
    }

    public void ValidVote(bool isTrue)
    {
        // A vote of another type is left untouched, but votePanel.ValidVote still runs.
        BoolVote myVote = votePanel.myVote as BoolVote;
        if (myVote != null)
        {
            myVote.voteData = isTrue;
        }


        votePanel.ValidVote();
    }

    /// <summary>
    /// Votes that aren't BoolVote count for neither side; e.g. answers true, false, true give yes 2
    /// and no 1.
    /// </summary>
    public void SpawnVote(List<Vote> votes) 
    {
        DestroyAllSubjectBox();
        ToggleResultPanel(true);
        int yes = 0, no = 0;

        foreach (var vote in votes)
        {
            BoolVote boolVote = vote as BoolVote;
            if (boolVote != null)
            {
                if (boolVote.voteData)
                {
                    yes++;
                }
                else
                {
                    no++;
                }
            }
        }

        SetYesTxt(yes.ToString());
        SetNoTxt(no.ToString());
    }

    public void ShowChoiceUser(string id, string name)
    {
        UnselectAll();

        if (usernameBubble) Destroy(usernameBubble);

        // The id -1 only clears the highlight and the bubble.
        if (id == "-1")
        {
            return;
        }

        usernameBubble = Instantiate(votePanel.prefabUsernameBubble, transform);
        // The bubble is placed half this object's height up from its anchor.
        usernameBubble.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GetComponent<RectTransform>().rect.height / 2);
        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;
        userBubbleManager.SetUsernameBubble(usernameBubble);

        votePanel.touchDetector.SetActive(true);

        // Only the first vote with this user id is shown; a user without a vote gets the bubble
        // but no highlight.
        Vote result = voteManagerData.votes.Find(v => v.idUser == id);
        if (result != null)
        {
            BoolVote currentVote = result as BoolVote;
            if (currentVote != null)
            {
                Select(currentVote.voteData);
            }
        }
    }
    /// <summary>
    /// The chosen count grows to font size 50, against 36 in UnselectAll.
    /// </summary>
    private void Select(bool voteData)
    {
        if (voteData)
        {
            yesTxt.fontSize = 50;
            return;
        }
        noTxt.fontSize = 50;
    }

    private void UnselectAll()
    {
        yesTxt.fontSize = 36;
        noTxt.fontSize = 36;
    }

    private void DestroyAllSubjectBox()
    {
        foreach (Transform transform in parentSpawn)
        {
            Destroy(transform.gameObject);
        }
    }

    public void ResetVote()
    {
        ToggleResultPanel(false);
    }
}
