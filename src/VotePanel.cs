using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

/// <summary>
/// The vote panel: the model's vote view, the subject, the timer and the member's vote. YN votes
/// in VoteBool, SWOT in VoteMultipleChoice, POID_TOP in VoteOneChoice and KANO on a position board.
/// </summary>
public class VotePanel : MonoBehaviour
{
    [Header("Manager")]
    public VoteManager voteManager;
    /// <summary>
    /// The vote shown: the running vote's data, or a vote viewer's.
    /// </summary>
    public VoteManager_Data voteManagerData;
    public ButtonsVoteManager buttonManager;
    public FlexibleAnimationController animationController;
    public VoteCommentManager commentManager;
    public UserBubbleManager userBubbleManager;

    [Header("Vote views")]
    public VoteBool voteBool;
    public VoteMultipleChoice voteMultipleChoice;
    public VoteOneChoice voteOneChoice;
    public VotePositionBoard votePositionBoard;

    [Header("UI")]
    public GameObject prefabUsernameBubble;
    public GameObject touchDetector;
    public GameObject stillVotingTxt;
    public TextMeshProUGUI subjectText;
    public TMP_Dropdown subjectDd;
    public TextMeshProUGUI timerText;
    public GameObject adminButtons;
    public GameObject userScroll;

    [Header("Vote")]
    public Subject currentSubject;
    public Vote myVote;

    int timerMax, timerAct;
    float timeLeft;
    bool timerRunning;

    void Start()
    {
        subjectDd.onValueChanged.AddListener(ShowRound);
    }

    void Update()
    {
        if (!timerRunning) return;
        timeLeft = Mathf.Max(0, timeLeft - Time.deltaTime);
        timerText.text = Mathf.CeilToInt(timeLeft).ToString();
        if (timeLeft > 0) return;
        timerRunning = false;
        // When time is up the organiser moves the room on to the results.
        if (voteManager.gameManager.userRole.vote) voteManager.votePhase.ChangeVoteState("result");
    }

    VoteOneChoice ChoiceView(VoteModelType model) =>
        model == VoteModelType.SWOT ? voteMultipleChoice : model == VoteModelType.KANO ? votePositionBoard : voteOneChoice;

    /// <summary>
    /// Shows the model's vote view and starts the member's vote.
    /// </summary>
    public void InitializeVote(VoteModelType model, List<VoteParticipant> participants)
    {
        voteBool.gameObject.SetActive(model == VoteModelType.YN);
        voteBool.SetPanel(this);
        voteBool.SetVoteManagerData(voteManagerData);
        voteBool.SetUserBubbleManager(userBubbleManager);
        foreach (var view in new VoteOneChoice[] { voteMultipleChoice, voteOneChoice, votePositionBoard })
        {
            view.gameObject.SetActive(model != VoteModelType.YN && view == ChoiceView(model));
            view.votePanel = this;
            view.voteManagerData = voteManagerData;
            view.SetUserBubbleManager(userBubbleManager);
        }
        userBubbleManager.SpawnBubbles(participants);
        myVote = NewVote(model);
        buttonManager.SetInteractValidateVoteBtn(false);
        buttonManager.SetInteractAddCommentBtn(false);
    }

    Vote NewVote(VoteModelType model)
    {
        Vote vote = model switch
        {
            VoteModelType.KANO => new PositionVote(),
            VoteModelType.SWOT => new MultipleVote(),
            VoteModelType.YN => new BoolVote(),
            _ => new SingleVote { voteData = -1 }
        };
        vote.idUser = voteManager.gameManager.idMember;
        vote.nameUser = voteManager.gameManager.userName;
        return vote;
    }

    public void ShowChoiceUser(string id, string name)
    {
        if (voteManagerData.modelTypeSelected == VoteModelType.YN) voteBool.ShowChoiceUser(id, name);
        else ChoiceView(voteManagerData.modelTypeSelected).ShowChoiceUser(id, name);
    }

    public void SetDropDown(List<string> subjects)
    {
        subjectDd.options.Clear();
        foreach (var subject in subjects) subjectDd.options.Add(new TMP_Dropdown.OptionData(subject));
        subjectDd.SetValueWithoutNotify(0);
    }

    /// <summary>
    /// Shows the chosen finished round; dropdown entry i is results[i].
    /// </summary>
    void ShowRound(int index)
    {
        var data = voteManagerData;
        ResetVote(data.modelTypeSelected);
        ShowResults(data.modelTypeSelected, data.participants, data.results[index]);
        data.votes = data.results[index];
        currentSubject = data.results[index][0].subject;
        data.SetPhase(data.results[index][0].phase.votePhase, data.results[index][0].phase.remakeVotePhase);
        commentManager.commentShown.text = "";
    }

    public void ToggleDdSubject(bool state) => subjectDd.gameObject.SetActive(state);

    /// <summary>
    /// Clears the view and the member's vote for a new round.
    /// </summary>
    public void ResetVote(VoteModelType model)
    {
        if (model == VoteModelType.YN) voteBool.ResetVote();
        else ChoiceView(model).ResetChoice();
        myVote = NewVote(model);
        buttonManager.SetInteractValidateVoteBtn(false);
        buttonManager.SetInteractAddCommentBtn(false);
    }

    public void ShowResults(VoteModelType model, List<VoteParticipant> participants, List<Vote> votes)
    {
        userScroll.SetActive(true);
        userBubbleManager.SpawnBubbles(participants);
        if (model == VoteModelType.YN) voteBool.SpawnVote(votes);
        else ChoiceView(model).SpawnVote(votes);
        foreach (var vote in votes) userBubbleManager.ManageCommentIcon(vote.idUser, votes);
    }

    /// <summary>
    /// Sends the member's vote for the current subject and round.
    /// </summary>
    public void ValidVote()
    {
        myVote.idUser = voteManager.gameManager.idMember;
        myVote.nameUser = voteManager.gameManager.userName;
        myVote.subject = currentSubject;
        myVote.phase = voteManagerData.phase;
        // Vote is not [Serializable], so JsonUtility would drop it: Newtonsoft writes it.
        voteManager.wsClient.CreateRequest("newVote", JsonConvert.SerializeObject(myVote));
        buttonManager.SetInteractValidateVoteBtn(false);
    }

    public void SetTimerDuration(int duration)
    {
        timerMax = duration;
        timerAct = 0;
    }

    /// <summary>
    /// timerAct is the time already run, taken off when the timer starts.
    /// </summary>
    public void SetTimers(int max, int act)
    {
        timerMax = max;
        timerAct = act;
    }

    public void StartTimer()
    {
        timeLeft = Mathf.Max(0, timerMax - timerAct);
        timerAct = 0;
        timerRunning = true;
    }

    public void StopTimer() => timerRunning = false;

    public void ToggleAdminButton(bool state) => adminButtons.SetActive(state);

    public void HideUserScroll() => userScroll.SetActive(false);

    public void SetStillVotingText(int nbVoted)
    {
        stillVotingTxt.SetActive(true);
        stillVotingTxt.GetComponentInChildren<TextMeshProUGUI>().text = nbVoted + " / " + voteManagerData.participants.Count;
    }

    public void SetSubjectText(string subject) => subjectText.text = subject;
}
