/*
 * Decodes each server message and routes it by action name to the scene's note, section,
 * notification, guest, comment, vote and vote viewer components. Start first runs the base
 * client's start, then looks up those components once, and hands the guest manager this client.
 * ReceiveServerMessage reads each message as UTF-8 JSON holding an action name and a properties
 * string. Each case then parses the properties into the shape its handler expects. Vote state
 * changes go through ChangeVoteState, whose type argument is chosen from the selected vote model
 * so that votes and results deserialize into that model's vote class.
 */
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Socket client of every scene after the connection scene: hands each server action to the
/// method that handles it. Handlers missing from the current scene are skipped.
/// </summary>
public class WS_ViewBrainstorm : WS_Client
{
    /// <summary>
    /// Filled once in Start. A field stays null when the scene has no such component: the comment
    /// cases test for that, while the other cases call their component directly.
    /// </summary>
    NewNoteSystemManager noteSystemManager;
    BrainstormCommentsManager commentsManager;
    GuestManager guestManager;
    Administrator administrator;
    VotePhase votePhase;
    VotePanel votePanel;
    VoteViewerCollector voteViewerCollector;
    Undo_Redo undoRedo;

    protected override void Start()
    {
        base.Start();
        // FindObjectsInactive.Include also finds components on disabled objects, so panels hidden
        // when the scene starts still get their messages.
        noteSystemManager = FindFirstObjectByType<NewNoteSystemManager>(FindObjectsInactive.Include);
        commentsManager = FindFirstObjectByType<BrainstormCommentsManager>(FindObjectsInactive.Include);
        guestManager = FindFirstObjectByType<GuestManager>(FindObjectsInactive.Include);
        administrator = FindFirstObjectByType<Administrator>(FindObjectsInactive.Include);
        votePhase = FindFirstObjectByType<VotePhase>(FindObjectsInactive.Include);
        votePanel = FindFirstObjectByType<VotePanel>(FindObjectsInactive.Include);
        voteViewerCollector = FindFirstObjectByType<VoteViewerCollector>(FindObjectsInactive.Include);
        undoRedo = FindFirstObjectByType<Undo_Redo>(FindObjectsInactive.Include);
        // Gives the guest manager a reference to this client, but only in scenes that have one.
        if (guestManager) guestManager.ws = this;
    }

    public override void ReceiveServerMessage(byte[] bytes)
    {
        // An empty frame holds no JSON, so it is dropped before parsing.
        if (bytes.Length == 0) return;
        // JsonUtility fills only the envelope; properties stays a JSON string that each case
        // parses again in its own shape.
        DataEmit data = JsonUtility.FromJson<DataEmit>(Encoding.UTF8.GetString(bytes));
        string properties = data.properties;

        switch (data.action)
        {
            case "new note":
            case "create note":
                var note = JsonUtility.FromJson<NewNoteProperties>(properties);
                noteSystemManager.SetNewNoteProperties(note, true);
                // CreateNote must run before the undo check below, which looks up the new note in
                // notesDictionary by its full id. For an id "12#5", the part before '#' ("12")
                // must equal the member's id.
                noteSystemManager.CreateNote(true);
                // The member's own new note, back from the server, can be undone.
                if (data.action == "new note" && note.id.Split('#')[0] == gameManager.idMember && noteSystemManager.notesDictionary.TryGetValue(note.id, out var created))
                    undoRedo.SetUndoList(new UndoRedoProperties { action = "destroy note", gameObject = created });
                noteSystemManager.ResetNote(true);
                break;
            case "update note":
                // Update and hide both pass the raw properties to CheckIfNoteExists before they
                // act on the note.
                noteSystemManager.CheckIfNoteExists(properties);
                noteSystemManager.SetNotePropertiesFromUpdate(properties, true);
                // A moved note joins the section under it, as it did on its mover's board.
                noteSystemManager.receivedNoteToUpdate.GetComponent<NoteMovement>().CheckRaycastWithSectionObject(false);
                noteSystemManager.ResetNote(true);
                break;
            case "hide note":
                noteSystemManager.CheckIfNoteExists(properties);
                noteSystemManager.HideNote(true);
                noteSystemManager.ResetNote(true);
                break;
            case "update section":
                noteSystemManager.sectionManager.SectionUpdated(properties);
                break;
            case "new notification":
                // Parsed with JObject so that id and type are read as ints and data is passed on
                // as its JSON text.
                var notification = JObject.Parse(properties);
                NotificationManager.Instance.NewNotification((int)notification["id"], (int)notification["type"], notification["data"].ToString());
                break;
            case "guest id":
                guestManager.SendGuestNotification(properties);
                break;
            case "guest status":
                guestManager.CheckAcceptDecline(properties);
                break;
            case "full json":
                administrator.SaveBrainstormInfo(properties);
                break;
            case "new brainstorm comment":
                // The three comment cases, and the reaction case below, do nothing in a scene
                // without a comment manager.
                if (commentsManager) commentsManager.CheckNewCommentReceived(JsonUtility.FromJson<BrainstormCommentProperties>(properties));
                break;
            case "update brainstorm comment":
                if (commentsManager) commentsManager.CheckUpdateCommentReceived(JsonUtility.FromJson<BrainstormCommentProperties>(properties));
                break;
            case "delete brainstorm comment":
                if (commentsManager) commentsManager.CheckCommentToDelete(properties);
                break;
            case "new comment reaction":
                if (!commentsManager) break;
                // For example, rows {id_react 2, id_mb 7}, {id_react 2, id_mb 9} and {id_react 2,
                // id_mb 7} become one entry with reactionIndex 1 and usersId ["7","9"]. id_react
                // counts from 1 while the index counts from 0, and Distinct drops a member listed
                // twice.
                var reaction = JObject.Parse(properties);
                // One row per member and reaction, folded by id_react as CommentsReceived does.
                var wrapper = new ReactionWrapper
                {
                    reactionList = reaction["reaction"].GroupBy(row => (int)row["id_react"]).Select(rows => new ReactionProperties
                    {
                        reactionIndex = rows.Key - 1,
                        usersId = rows.Select(row => row["id_mb"]?.ToString()).Distinct().ToList()
                    }).ToList()
                };
                // Only the comment id and the session code are filled in here; the reactions
                // travel separately in the wrapper.
                commentsManager.CheckNewReactionReceived(new BrainstormCommentProperties
                {
                    idComment = reaction["idComment"]?.ToString(),
                    brainstormCode = reaction["brainstormCode"]?.ToString()
                }, wrapper);
                break;
            case "delete brainstorm":
                if (lobbyManager) lobbyManager.DeleteBrainstormWidget(JObject.Parse(properties));
                break;
            case "roomVoteData":
                // The model type is read from the raw JSON first, so the whole payload can then be
                // deserialized with Newtonsoft into the RoomVoteData of that model's vote class,
                // for example KANO into PositionVote. A model type outside these four cases is
                // ignored.
                switch ((VoteModelType)(int)JObject.Parse(properties)["modelType"])
                {
                    case VoteModelType.KANO: votePhase.ManageRoomVoteData(JsonConvert.DeserializeObject<RoomVoteData<PositionVote>>(properties)); break;
                    case VoteModelType.SWOT: votePhase.ManageRoomVoteData(JsonConvert.DeserializeObject<RoomVoteData<MultipleVote>>(properties)); break;
                    case VoteModelType.YN: votePhase.ManageRoomVoteData(JsonConvert.DeserializeObject<RoomVoteData<BoolVote>>(properties)); break;
                    case VoteModelType.POID_TOP: votePhase.ManageRoomVoteData(JsonConvert.DeserializeObject<RoomVoteData<SingleVote>>(properties)); break;
                }
                break;
            case "addVoteParticipant":
            case "removeVoteParticipant":
                // Both actions carry the full participant list, so the waiting room is rebuilt
                // from it rather than changed by a single entry.
                votePhase.voteManager.waitingRoom.SetParticipants(JsonUtility.FromJson<ParticipantWrapper>(properties).participants);
                break;
            case "changeVoteState":
                // Unlike roomVoteData, this case takes the model from the locally selected one.
                // That model must already be set for the votes or results to deserialize into the
                // right class.
                switch (votePhase.voteManager.voteManagerData.modelTypeSelected)
                {
                    case VoteModelType.KANO: ChangeVoteState<PositionVote>(properties); break;
                    case VoteModelType.SWOT: ChangeVoteState<MultipleVote>(properties); break;
                    case VoteModelType.YN: ChangeVoteState<BoolVote>(properties); break;
                    case VoteModelType.POID_TOP: ChangeVoteState<SingleVote>(properties); break;
                }
                break;
            case "voter":
                votePanel.SetStillVotingText(JsonUtility.FromJson<Voter>(properties).nbVoted);
                break;
            case "voteComment":
                votePhase.UpdateVoteComment(JsonUtility.FromJson<AskingComment>(properties));
                break;
            case "askVoteComment":
                votePanel.commentManager.AskedForComment(JsonUtility.FromJson<AskingComment>(properties));
                break;
            case "voteViewers":
                voteViewerCollector.GetVoteViewers(properties);
                break;
            case "newVoteViewer":
                voteViewerCollector.NewVoteViewer(properties);
                break;
            case "moveVoteViewer":
                voteViewerCollector.MoveVoteViewer(properties);
                break;
            case "removeVoteViewer":
                voteViewerCollector.RemoveVoteViewer(properties);
                break;
            case "voteViewerTitle":
                voteViewerCollector.SetNewTitle(properties);
                break;
            default:
                // An unknown action is only logged; nothing else changes.
                UserLogManager.Instance.AddLog("Action not recognized : " + data.action);
                break;
        }
    }

    /// <summary>
    /// A live change of the running vote, for its participants ("close" for everyone on the board):
    /// the round's votes come with "result", every round with "end".
    /// </summary>
    void ChangeVoteState<T>(string properties) where T : Vote
    {
        var voteManager = votePhase.voteManager;
        // A state name not listed below is ignored. Votes and results are read again from the same
        // properties with Newtonsoft, as type T.
        switch (JsonUtility.FromJson<VoteState>(properties).stateVote)
        {
            case "voting":
                // Out of the waiting room: the first round, with the model's vote view.
                voteManager.voteManagerData.SetPhase(0, 0);
                voteManager.votePanel.InitializeVote(voteManager.voteManagerData.modelTypeSelected, voteManager.voteManagerData.participants);
                voteManager.animationControllerBackground.SetAnimationState(true, voteManager.SetStatePlayerMovement);
                voteManager.modelPicker.animationController.SetAnimationState(true);
                votePhase.StartVotePhase();
                break;
            case "remake":
                votePhase.RestartVotePhase();
                break;
            case "next":
                votePhase.NextVotePhase();
                break;
            case "result":
                // The round's votes are stored before StartResultVotePhase runs, so the result
                // phase can find them in voteManagerData.
                voteManager.voteManagerData.SetVotes(JsonConvert.DeserializeObject<VoteWrapper<T>>(properties).votes);
                votePhase.StartResultVotePhase();
                break;
            case "end":
                // Every round's results are stored before EndPhase runs, as in the "result" case.
                voteManager.voteManagerData.SetResults(JsonConvert.DeserializeObject<ResultVote<T>>(properties).results);
                votePhase.EndPhase();
                break;
            case "close":
                // Hides the waiting room and the vote panel, resets the buttons and puts the vote
                // tool back in Start mode. VoteViewerNewVote needs Start mode before it will begin
                // another vote.
                votePhase.CloseWaitingVoteRoom();
                voteManager.waitingRoom.animationControllerHide.SetAnimationState(true);
                voteManager.votePanel.animationController.SetAnimationState(false);
                votePhase.buttonManager.ResetAnimation();
                voteManager.voteTool.ChangeMode(VoteTool.Mode.Start, "");
                break;
        }
    }
}
