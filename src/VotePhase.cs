/*
 * Defines the serializable data shapes exchanged with the vote server and drives the client side
 * of a vote through its stages. A server snapshot arrives in ManageRoomVoteData, which stores
 * config, subjects and phase in voteManager.voteManagerData and then dispatches on the state
 * string to StartVotePhase, StartResultVotePhase or EndPhase. The local voteTime field records the
 * current stage; it blocks re-entry into the result view and decides how incoming comments are
 * routed. Joining, leaving, cancelling and state changes are sent to the server as JSON through
 * voteManager.wsClient. The stage methods then rebuild panels and button animations from the data
 * stored in voteManagerData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vote subject. EndPhase and UpdateVoteComment match rounds to subjects by id, and name feeds
/// the subject text and the end-of-vote dropdown.
/// </summary>
[Serializable]
public class Subject
{
    public int id;
    public string name;
}

[Serializable]
public class OpenRoomProperties
{
    public string voteType;
    public VoteModelType modelType;
    public List<Subject> subjects;
    public int timerMax;
    public int idVoteViewer;
    public string title;
}

[Serializable]
public class VoteParticipant
{
    public string id;
    public string name;
}

/// <summary>
/// Gives JsonUtility a top-level object, because it cannot parse a bare JSON array;
/// VoteViewerCollector wraps a raw participants array as {"participants": ...} to read it through
/// this type.
/// </summary>
[Serializable]
public class ParticipantWrapper
{
    public List<VoteParticipant> participants;
}

/// <summary>
/// votePhase is a 0-based index into voteManagerData.subjects. remakeVotePhase counts re-runs of
/// the same subject: RestartVotePhase raises it by one and NextVotePhase resets it to 0.
/// </summary>
[Serializable]
public class Phase
{
    public int votePhase;
    public int remakeVotePhase;
}

/// <summary>
/// Body of the changeVoteState request. stateVote carries the requested state as a string, in the
/// same form as the strings ManageRoomVoteData compares against.
/// </summary>
[Serializable]
public class VoteState
{
    public string stateVote;
}

/// <summary>
/// Base vote record; each subclass adds a voteData field whose type depends on the model.
/// VoteViewerCollector picks the subclass by VoteModelType: KANO maps to PositionVote, SWOT to
/// MultipleVote and YN to BoolVote.
/// </summary>
[SerializeField]
public class Vote
{
    public string idUser;
    public string nameUser;
    /// <summary>
    /// subject and phase are created with the vote, so their fields can be set without a null
    /// check.
    /// </summary>
    public Subject subject = new Subject();
    public Phase phase = new Phase();
    public string comment;
}

[SerializeField]
public class PositionVote : Vote
{
    public Vector2 voteData;
}

[SerializeField]
public class SingleVote : Vote
{
    public int voteData;
}

[SerializeField]
public class MultipleVote : Vote
{
    public List<int> voteData = new List<int>();
}

[SerializeField]
public class BoolVote : Vote
{
    public bool voteData;
}

[Serializable]
public class VoteWrapper<T> where T : Vote
{
    public List<T> votes = new List<T>();
}

[Serializable]
public class ResultVote<T> where T : Vote
{
    public List<List<T>> results = new List<List<T>>();
}

[Serializable]
public class SubjectWrapper
{
    public List<Subject> subjects;
}

/// <summary>
/// Server snapshot of the whole vote room, consumed by ManageRoomVoteData. stateVote decides which
/// of the other fields are applied locally.
/// </summary>
[Serializable]
public class RoomVoteData<T> where T : Vote
{
    public Phase phase;
    public string voteType;
    public VoteModelType modelType;
    public List<VoteParticipant> participants = new List<VoteParticipant>();
    public List<Subject> subjects = new List<Subject>();
    public string stateVote;
    public int timerMax;
    public int timerAct;
    public int idVoteViewer;
    public string title;
    /// <summary>
    /// Votes of the current round; applied only in the "result" state.
    /// </summary>
    public List<T> votes = new List<T>();
    /// <summary>
    /// One inner list per finished round, where each list's first vote supplies that round's
    /// subject and phase. Applied only in the "end" state.
    /// </summary>
    public List<List<T>> results = new List<List<T>>();
}

[Serializable]
public class Voter
{
    public int nbVoted;
}

/// <summary>
/// Comment update for one user's vote. In the result stage only idUser is used. After the end,
/// idSubject and remakePhase select the round inside voteManagerData.results.
/// </summary>
[Serializable]
public class AskingComment
{
    public string idUser;
    public int idSubject;
    public int remakePhase;
    public string comment;
}

public class VoteViewerData<T> where T : Vote
{
    public int id;
    public VoteModelType modelTypeSelected;
    public List<List<T>> results = new List<List<T>>();
    public List<VoteParticipant> participants = new List<VoteParticipant>();
}

/// <summary>
/// Shape of a newly published vote as Newtonsoft deserializes it in NewVoteViewer.
/// idVoteViewerManager names the board, and idVoteViewer names the vote itself. position, subjects
/// and title are read only when that board has to be created.
/// </summary>
public class VoteViewerDataEmit<T> where T : Vote
{
    public int idVoteViewerManager;
    public Vector2 position;
    public List<Subject> subjects;
    public string title;
    public int idVoteViewer;
    public VoteModelType modelTypeSelected;
    public List<List<T>> results = new List<List<T>>();
    public List<VoteParticipant> participants = new List<VoteParticipant>();
}

public class VotePhase : MonoBehaviour
{
    [Header("UI")]
    public GameObject modelSelectionObj;
    public GameObject waitRoomObj;
    public GameObject votePanelObj;
    public GameObject notifJoinObj;

    [Header("Manager")]
    public VoteManager voteManager;

    [Header("Vote Time")]
    public VoteTime voteTime = VoteTime.CLOSE;

    [Header("Buttons")] public ButtonsVoteManager buttonManager;

    public void SetVoteTime(VoteTime vt)
    {
        voteTime = vt;
    }

    /// <summary>
    /// Rebuilds local state from a server snapshot. In the waiting room the config and the
    /// participants are stored and the join notice shown. Every other state is applied only if the
    /// local member is a participant. The tool button mode is set for everyone.
    /// </summary>
    public void ManageRoomVoteData<T>(RoomVoteData<T> data) where T : Vote
    {
        // Waiting room: only the config, the timer length and the participant list are stored. The
        // phase and the vote panels are left untouched.
        if (data.stateVote == "waitingRoom")
        {
            voteManager.voteManagerData.SetData(data.voteType, data.modelType, data.subjects,
                data.idVoteViewer);
            // Only the timer length matters before voting starts; the participant branch below
            // also passes timerAct, so a member rejoining a running vote resumes the timer.
            voteManager.votePanel.SetTimerDuration(data.timerMax);
            voteManager.waitingRoom.SetParticipants(data.participants);
            ShowNotifJoinVote();
        }
        else
        {
            // Find returns null when the local member id is not in the list, so non-participants
            // skip all state and UI rebuilding and only get the tool button update below.
            if (data.participants.Find(x => x.id == voteManager.gameManager.idMember) != null)
            {
                voteManager.voteManagerData.SetData(data.voteType, data.modelType, data.subjects,
                    data.idVoteViewer);
                voteManager.votePanel.SetTimers(data.timerMax, data.timerAct);
                voteManager.waitingRoom.SetParticipants(data.participants);

                // The phase must be stored before the switch, because StartVotePhase indexes
                // subjects by phase.votePhase.
                voteManager.voteManagerData.SetPhase(data.phase.votePhase, data.phase.remakeVotePhase);

                // Reads the model type and participants back from voteManagerData, so it depends
                // on the SetData and SetParticipants calls above.
                voteManager.votePanel.InitializeVote(voteManager.voteManagerData.modelTypeSelected,
                    voteManager.voteManagerData.participants);

                // Background, model picker and vote panel open for every participant state before
                // the switch, including a state string that matches no case.
                voteManager.animationControllerBackground.SetAnimationState(true,
                    voteManager.SetStatePlayerMovement);
                voteManager.modelPicker.animationController.SetAnimationState(true);
                voteManager.votePanel.animationController.SetAnimationState(true);

                // "remake" and "next" simply reuse StartVotePhase, because the phase stored above
                // already points at the right subject and round. An unknown string matches no case
                // and changes no stage.
                switch (data.stateVote)
                {
                    case "voting":
                        StartVotePhase();
                        break;
                    case "result":
                        // Votes are stored first because StartResultVotePhase draws the results
                        // from voteManagerData.votes.
                        voteManager.voteManagerData.SetVotes(data.votes);
                        StartResultVotePhase();
                        break;
                    case "remake":
                        StartVotePhase();
                        break;
                    case "next":
                        StartVotePhase();
                        break;
                    case "end":
                        // EndPhase builds the dropdown and the displayed round from
                        // voteManagerData.results, so the results are stored before it runs.
                        voteManager.voteManagerData.SetResults(data.results);
                        EndPhase();
                        break;
                }
            }
        }

        // Any state other than "close", the waiting room included, switches the tool button to
        // Cancel and shows the vote title. "close" restores Start with an empty title.
        if (data.stateVote != "close")
        {
            voteManager.voteTool.ChangeMode(VoteTool.Mode.Cancel, data.title);
        }
        else
        {
            voteManager.voteTool.ChangeMode(VoteTool.Mode.Start, "");
        }
    }

    /// <summary>
    /// Opens the background with the title input visible. isCreatingVote tells the camera's
    /// rotation manager that a vote is being set up.
    /// </summary>
    public void ShowModelPicker()
    {
        voteManager.animationControllerBackground.SetAnimationState(true,
            voteManager.SetStatePlayerMovement);
        voteManager.modelPicker.titleInput.gameObject.SetActive(true);
        
        voteManager.cameraController.viewRotationManager.isCreatingVote = true;
    }

    /// <summary>
    /// Same steps as the parameterless version, but the caller chooses whether the title input is
    /// shown.
    /// </summary>
    public void ShowModelPicker(bool showTitleInput = true)
    {
        voteManager.animationControllerBackground.SetAnimationState(true,
            voteManager.SetStatePlayerMovement);
        voteManager.modelPicker.titleInput.gameObject.SetActive(showTitleInput);
        
        voteManager.cameraController.viewRotationManager.isCreatingVote = true;
    }

    /// <summary>
    /// Sends the request with an empty body and changes no local state.
    /// </summary>
    public void CancelVote()
    {
        voteManager.wsClient.CreateRequest("cancelVote", "");
    }

    public void UnshowAllPanel()
    {
        voteManager.animationControllerBackground.SetAnimationState(false,
            voteManager.SetStatePlayerMovement);
    }

    /// <summary>
    /// Identifies the local member by id and display name. LeaveVote sends the same JSON shape to
    /// removeVoteParticipant.
    /// </summary>
    public void JoinVote()
    {
        VoteParticipant a_participant = new VoteParticipant
            { name = voteManager.gameManager.userName, id = voteManager.gameManager.idMember };
        voteManager.wsClient.CreateRequest("addVoteParticipant", JsonUtility.ToJson(a_participant));
    }

    public void LeaveVote()
    {
        VoteParticipant a_participant = new VoteParticipant
            { name = voteManager.gameManager.userName, id = voteManager.gameManager.idMember };
        voteManager.wsClient.CreateRequest("removeVoteParticipant", JsonUtility.ToJson(a_participant));
    }

    /// <summary>
    /// Resets the local stage to CLOSE and hides the background and the join notice; nothing is
    /// sent to the server.
    /// </summary>
    public void CloseWaitingVoteRoom()
    {
        SetVoteTime(VoteTime.CLOSE);
        voteManager.animationControllerBackground.SetAnimationState(false,
            voteManager.SetStatePlayerMovement);
        notifJoinObj.SetActive(false);
    }

    public void ShowWaitingRoom()
    {
        SetVoteTime(VoteTime.WAIT_ROOM);

        // userRole.vote selects the organiser buttons, and every other user gets the user buttons.
        // The same flag gates the admin buttons in StartResultVotePhase and the ask-comment button
        // in EndPhase.
        if (!voteManager.gameManager.userRole.vote)
        {
            voteManager.waitingRoom.TurnOnButtonUser();
        }
        else
        {
            voteManager.waitingRoom.TurnOnButtonOrganisator();
        }

        voteManager.modelPicker.animationController.SetAnimationState(true);
        voteManager.waitingRoom.animationControllerShow.SetAnimationState(true);
    }

    public void ShowNotifJoinVote()
    {
        notifJoinObj.SetActive(true);
    }

    public void ChangeVoteState(string voteState)
    {
        // While the result buttons' animation is playing, the request is dropped, not queued, so a
        // click during that transition has no effect.
        if (buttonManager.animationControllerResult.IsPlaying())
        {
            return;
        }

        VoteState state = new VoteState
        {
            stateVote = voteState
        };

        voteManager.wsClient.CreateRequest("changeVoteState", JsonUtility.ToJson(state));
    }

    /// <summary>
    /// Enters voting for the subject at phase.votePhase. Both the subject text and currentSubject
    /// are read from that index, so SetPhase must have run first; an index outside subjects throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void StartVotePhase()
    {
        SetVoteTime(VoteTime.VOTING);
        voteManager.waitingRoom.animationControllerHide.SetAnimationState(true);
        voteManager.votePanel.animationController.SetAnimationState(true);
        buttonManager.animationControllerVoting.SetAnimationState(true);

        voteManager.votePanel.ToggleAdminButton(false);
        voteManager.votePanel.ToggleDdSubject(false);
        voteManager.votePanel.HideUserScroll();

        voteManager.votePanel.SetStillVotingText(0);

        voteManager.votePanel.SetSubjectText(voteManager.voteManagerData
            .subjects[voteManager.voteManagerData.phase.votePhase].name);
        voteManager.votePanel.currentSubject =
            voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase];

        voteManager.votePanel.StartTimer();
        voteManager.votePanel.commentManager.ResetAll();
        // The voting buttons were switched on above. Yes/no votes then spawn a subject box and
        // switch the buttons off again, while every other model leaves them on.
        if (voteManager.voteManagerData.modelTypeSelected == VoteModelType.YN)
        {
            voteManager.votePanel.voteBool.SpawnSubjectBox(voteManager.votePanel.currentSubject.name);
            buttonManager.animationControllerVoting.SetAnimationState(false);
        }
        else
        {
            buttonManager.animationControllerVoting.SetAnimationState(true);
        }
    }

    public void StartResultVotePhase()
    {
        // Returns early when already in RESULT, so a repeated result message neither stops the
        // timer again nor redraws the results.
        if (voteTime == VoteTime.RESULT)
        {
            return;
        }

        SetVoteTime(VoteTime.RESULT);
        voteManager.votePanel.StopTimer();
        voteManager.votePanel.stillVotingTxt.SetActive(false);

        buttonManager.animationControllerVoting.SetAnimationState(false);
        buttonManager.animationControllerShowComment.SetAnimationState(true);
        // Both comment buttons start non-interactive. UpdateVoteComment enables show-comment once
        // the highlighted bubble carries a comment icon.
        buttonManager.SetInteractShowCommentBtn(false);
        buttonManager.SetInteractAskCommentBtn(false);

        voteManager.votePanel.commentManager.HideCommentInput();
        
        // Draws from voteManagerData.votes; when called from ManageRoomVoteData, those votes have
        // just been stored.
        voteManager.votePanel.ShowResults(voteManager.voteManagerData.modelTypeSelected,
            voteManager.voteManagerData.participants, voteManager.voteManagerData.votes);

        // Only users with userRole.vote get the admin buttons and the next-subject button.
        if (voteManager.gameManager.userRole.vote)
        {
            voteManager.votePanel.ToggleAdminButton(true);
            // NextVotePhase needs a next subject.
            buttonManager.ToggleNextVoteBtn(HasNextSubject());
        }
    }

    public void UpdateVoteComment(AskingComment newComment)
    {
        // During RESULT, the comment is written onto the current round's vote, matched by user id
        // alone.
        if (voteTime == VoteTime.RESULT)
        {
            voteManager.voteManagerData.votes.Find(x => x.idUser == newComment.idUser).comment = newComment.comment;
            voteManager.votePanel.userBubbleManager.ManageCommentIcon(newComment.idUser);
            // FindLastHighlight may return null; the null-conditional chain then yields false,
            // which leaves the show-comment button non-interactive.
            buttonManager.SetInteractShowCommentBtn(voteManager.votePanel.userBubbleManager.FindLastHighlight()
                ?.iconComment.activeSelf ?? false);
        }
        else if (voteTime == VoteTime.END)
        {
            // After the end, the round is found by subject id and remake count from each list's
            // first vote; for example, idSubject 3 with remakePhase 1 selects the second run of
            // subject 3. A missing round gives index -1, and the indexer then throws, which the
            // catch logs instead of propagating.
            try
            {
                var index = voteManager.voteManagerData.results.FindIndex(x =>
                    x[0].subject.id == newComment.idSubject &&
                    x[0].phase.remakeVotePhase == newComment.remakePhase);
                voteManager.voteManagerData.results[index].Find(x => x.idUser == newComment.idUser).comment =
                    newComment.comment;

                // Bubbles and the show-comment button are refreshed only when the updated round is
                // the one on screen, that is, when currentSubject and the stored phase both match.
                if (voteManager.votePanel.currentSubject.id == newComment.idSubject &&
                    voteManager.voteManagerData.phase.remakeVotePhase == newComment.remakePhase)
                {
                    voteManager.votePanel.userBubbleManager.ManageCommentIcon(newComment.idUser);
                    buttonManager.SetInteractShowCommentBtn(voteManager.votePanel.userBubbleManager
                        .FindLastHighlight()?.iconComment.activeSelf ?? false);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                UserLogManager.Instance.AddLog($"error : {e}");
            }
        }
    }

    /// <summary>
    /// Re-runs the same subject: votePhase stays and remakeVotePhase goes up by one (0 to 1 to 2).
    /// Subject text and currentSubject are left as they are, because the subject does not change.
    /// </summary>
    public void RestartVotePhase()
    {
        SetVoteTime(VoteTime.VOTING);
        voteManager.voteManagerData.SetPhase(voteManager.voteManagerData.phase.votePhase,
            voteManager.voteManagerData.phase.remakeVotePhase + 1);

        buttonManager.animationControllerShowComment.SetAnimationState(false);
        voteManager.votePanel.ToggleAdminButton(false);
        voteManager.votePanel.HideUserScroll();
        voteManager.votePanel.ResetVote(voteManager.voteManagerData.modelTypeSelected);
        // The previous round's votes are dropped from voteManagerData before the timer restarts.
        voteManager.voteManagerData.votes.Clear();
        voteManager.votePanel.StartTimer();

        voteManager.votePanel.commentManager.ResetAll();
        
        if (voteManager.voteManagerData.modelTypeSelected == VoteModelType.YN)
        {
            voteManager.votePanel.voteBool.SpawnSubjectBox(voteManager.votePanel.currentSubject.name);
            buttonManager.animationControllerVoting.SetAnimationState(false);
        }
        else
        {
            buttonManager.animationControllerVoting.SetAnimationState(true);
        }
    }

    /// <summary>
    /// True while a later subject exists. With 3 subjects, votePhase 0 and 1 give true and
    /// votePhase 2 gives false. An empty list makes the bound -1, so the result is false.
    /// </summary>
    public bool HasNextSubject()
    {
        return voteManager.voteManagerData.phase.votePhase < voteManager.voteManagerData.subjects.Count - 1;
    }

    /// <summary>
    /// Moves to the following subject with the remake count reset to 0. Unlike RestartVotePhase, it
    /// refreshes the subject text and currentSubject from the new index.
    /// </summary>
    public void NextVotePhase()
    {
        SetVoteTime(VoteTime.VOTING);
        voteManager.voteManagerData.SetPhase(voteManager.voteManagerData.phase.votePhase + 1, 0);
        
        buttonManager.animationControllerVoting.SetAnimationState(true);
        buttonManager.animationControllerShowComment.SetAnimationState(false);
        voteManager.votePanel.ToggleAdminButton(false);
        voteManager.votePanel.HideUserScroll();
        voteManager.votePanel.ResetVote(voteManager.voteManagerData.modelTypeSelected);

        voteManager.votePanel.SetSubjectText(voteManager.voteManagerData
            .subjects[voteManager.voteManagerData.phase.votePhase].name);
        voteManager.votePanel.currentSubject =
            voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase];

        voteManager.voteManagerData.votes.Clear();
        voteManager.votePanel.StartTimer();

        voteManager.votePanel.commentManager.ResetAll();
        
        if (voteManager.voteManagerData.modelTypeSelected == VoteModelType.YN)
        {
            voteManager.votePanel.voteBool.SpawnSubjectBox(voteManager.votePanel.currentSubject.name);
            buttonManager.animationControllerVoting.SetAnimationState(false);
        }
        else
        {
            buttonManager.animationControllerVoting.SetAnimationState(true);
        }
    }

    public void EndPhase()
    {
        SetVoteTime(VoteTime.END);
        buttonManager.animationControllerEnd.SetAnimationState(true);
        buttonManager.animationControllerShowComment.SetAnimationState(true);

        voteManager.votePanel.ToggleAdminButton(false);
        voteManager.votePanel.stillVotingTxt.SetActive(false);
        buttonManager.SetInteractShowCommentBtn(false);
        buttonManager.SetInteractAskCommentBtn(false);

        // Only users with userRole.vote get the ask-comment button.
        if (voteManager.gameManager.userRole.vote)
        {
            buttonManager.animationControllerAskComment.SetAnimationState(true);
        }

        votePanelObj.SetActive(true);

        voteManager.votePanel.commentManager.ResetAll();
        
        // Empty rounds are collected and removed after the loop, because changing a List while
        // foreach enumerates it throws InvalidOperationException. subjects keeps one name per
        // non-empty round in results order, so after the removal dropdown entry i matches
        // results[i].
        List<string> subjects = new List<string>();
        List<List<Vote>> resultRemove = new List<List<Vote>>();
        foreach (var result in voteManager.voteManagerData.results)
        {
            if (result.Count == 0) resultRemove.Add(result);
            else subjects.Add(result[0].subject.name);
        }

        foreach (var result in resultRemove)
        {
            voteManager.voteManagerData.results.Remove(result);
        }

        voteManager.votePanel.SetDropDown(subjects);
        voteManager.votePanel.ToggleDdSubject(true);
        voteManager.votePanel.SetSubjectText("");
        voteManager.votePanel.ResetVote(voteManager.voteManagerData.modelTypeSelected);
        // With no non-empty round, nothing is displayed. Otherwise the first round becomes the
        // shown one: its list becomes voteManagerData.votes, and currentSubject and the phase come
        // from its first vote. UpdateVoteComment's match against the shown round relies on this.
        if (voteManager.voteManagerData.results.Count > 0)
        {
            voteManager.votePanel.ShowResults(voteManager.voteManagerData.modelTypeSelected,
                voteManager.voteManagerData.participants,
                voteManager.voteManagerData.results[0]);
            voteManager.voteManagerData.votes = voteManager.voteManagerData.results[0];
            voteManager.votePanel.currentSubject = voteManager.voteManagerData.results[0][0].subject;

            voteManager.voteManagerData.SetPhase(voteManager.voteManagerData.results[0][0].phase.votePhase,
                voteManager.voteManagerData.results[0][0].phase.remakeVotePhase);
        }
    }
}
