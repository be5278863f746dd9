/*
 * Tests of the vote flow against the server, with the board as organiser or member and simulated
 * peers sending messages. They cover a SWOT vote run through every phase, viewers kept for
 * finished votes, a member who is not a participant, and how the end phase prunes empty rounds.
 * Each test starts from JoinBoard. Until waits on messages that arrive asynchronously, while
 * Frames only advances time. Note, Bob and Vote build the peer traffic the tests share.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Votes and vote viewers.</summary>
    public class VoteTests : World
    {
        /// <summary>
        /// Expression-bodied, so each read goes through Find again rather than keeping a reference.
        /// </summary>
        VoteManager Votes => Find<VoteManager>();

        /// <summary>
        /// Sends a visible note as the given member id and waits until a note with that text exists
        /// locally. The `n &amp;&amp;` test skips destroyed note objects. Matching is by text only,
        /// so a text already on the board returns at once.
        /// </summary>
        void Note(Peer peer, string member, string text)
        {
            peer.Send("new note", new NewNoteProperties { id = member, text = text, isVisible = true, color = "#FFFFFFFF" });
            Until(() => Find<NewNoteSystemManager>().notesDictionary.Values.Any(n => n && n.GetComponent<NoteGestion>().note.text == text), "the note arrives");
        }

        /// <summary>
        /// Bob joins the same board code as the local member; callers dispose him with `using`.
        /// </summary>
        Peer Bob()
        {
            var bob = new Peer(server, "bob");
            bob.Send("brainstorm joined", new JObject { ["code"] = "KICKOFF" });
            return bob;
        }

        /// <summary>
        /// Builds a newVote payload. Subject 0 is named "A" and any other id "B", and the remake
        /// phase is always 0. For example, Vote("2", 0, 0, 3) is bob voting choice 3 on subject A
        /// in phase 0.
        /// </summary>
        static JObject Vote(string id, int subject, int votePhase, params int[] choices) => new JObject
        {
            ["idUser"] = id, ["nameUser"] = "Bob Durand", ["subject"] = new JObject { ["id"] = subject, ["name"] = subject == 0 ? "A" : "B" },
            ["phase"] = new JObject { ["votePhase"] = votePhase, ["remakeVotePhase"] = 0 }, ["voteData"] = new JArray(choices)
        };

        [Fact]
        public void AnOrganiserRunsASwotVoteThroughEveryPhase()
        {
            JoinBoard();
            using var bob = Bob();
            // Chloe joins the board but never the vote, so she shows what non-participants
            // receive.
            using var chloe = new Peer(server, "chloe");
            chloe.Send("brainstorm joined", new JObject { ["code"] = "KICKOFF" });
            Note(bob, "2", "A");
            Note(bob, "2", "B");
            Until(() => Votes.voteTool.openVoteToolBtn.interactable, "the vote tool opens once there are notes");
            Click("Canvas/OpenVoteTool");
            Frames(4);
            Click("VoteToolPanel/StartCancel");
            // Clicking every note makes both notes, A and B, subjects of the vote.
            foreach (var note in Find<NewNoteSystemManager>().notesDictionary.Values) Host.Commands.Click(note);
            Click("SubjectMenuBar/ConfirmSubjects");
            Frames(4);
            Click("ModelPicker/SWOT");
            Votes.modelPicker.titleInput.text = "Next step";
            Click("ModelPicker/Confirm");
            Until(() => Votes.voteTool.titleVote.text == "Next step", "the room is opened");
            // With bob added, the waiting room lists two: the organiser and bob.
            bob.Send("addVoteParticipant", new JObject { ["id"] = "2", ["name"] = "Bob Durand" });
            Until(() => Obj("WaitingRoom/Participants").transform.childCount == 2, "bob is listed in the waiting room");
            Click("WaitingRoom/Start");
            Until(() => Votes.voteTime == VoteTime.VOTING && Obj("Canvas/VotePanel"), "voting starts");
            Assert.Equal("A", Votes.votePanel.subjectText.text);
            // Validate stays disabled until a choice is made.
            Assert.False(Votes.votePanel.buttonManager.validateVoteBtn.interactable);

            // A comment written before validating goes with the vote.
            Click("SWOT/Strengths");
            Click("SWOT/Threats");
            Click("Voting/AddComment");
            Obj("CommentInput/Text").GetComponent<TMP_InputField>().text = "Mine";
            Click("CommentInput/Send");
            Click("Voting/Validate");
            bob.Send("newVote", Vote("2", 0, 0, 0));
            // "2 / 2" counts the organiser's validated vote and bob's.
            Until(() => Obj("VotePanel/StillVoting/Text")?.GetComponent<TextMeshProUGUI>().text == "2 / 2", "everyone has voted");
            // Chloe is not a participant, so she gets no "voter" message.
            Assert.DoesNotContain(chloe.Received, m => m.action == "voter");
            // Switches to the result state and waits until both counts shown match.
            void Results(string strengths, string threats)
            {
                Votes.votePhase.ChangeVoteState("result");
                Until(() => Votes.voteTime == VoteTime.RESULT && Obj("SWOT/Strengths/Count").GetComponent<TextMeshProUGUI>().text == strengths
                    && Obj("SWOT/Threats/Count").GetComponent<TextMeshProUGUI>().text == threats, "the round's results are shown");
            }
            Results("2", "1");
            Assert.Contains(Votes.voteManagerData.votes, v => v.comment == "Mine");
            // On the remake only bob votes, with choice 3. That gives "1 / 2" and results of 0
            // Strengths and 1 Threat.
            Click("AdminButtons/Remake");
            Until(() => Votes.voteTime == VoteTime.VOTING, "the subject is voted again");
            bob.Send("newVote", Vote("2", 0, 0, 3));
            Until(() => Obj("VotePanel/StillVoting/Text")?.GetComponent<TextMeshProUGUI>().text == "1 / 2", "bob's vote arrives");
            Results("0", "1");

            Click("AdminButtons/Next");
            Until(() => Votes.voteTime == VoteTime.VOTING && Votes.votePanel.subjectText.text == "B", "the next subject is voted");
            // Subject 1 is voted in vote phase 1.
            bob.Send("newVote", Vote("2", 1, 1, 3));
            Until(() => Obj("VotePanel/StillVoting/Text")?.GetComponent<TextMeshProUGUI>().text == "1 / 2", "bob's vote arrives");
            Results("0", "1");
            // On the last subject there is no Next button.
            Assert.Null(Obj("AdminButtons/Next"));
            Click("AdminButtons/ShowResults");
            Click("AdminButtons/End");
            Until(() => Votes.voteTime == VoteTime.END, "the vote ends");
            // The dropdown has one entry per round: A, its remake, then B.
            Assert.Equal(new[] { "A", "A", "B" }, Votes.votePanel.subjectDd.options.Select(o => o.text));
            // The first bubble belongs to the organiser, whose vote carried "Mine".
            Assert.True(Votes.votePanel.userBubbleManager.bubbles[0].iconComment.activeSelf);
            Host.Commands.Click(Votes.votePanel.userBubbleManager.bubbles[0].gameObject);
            Votes.votePanel.buttonManager.showCommentBtn.onClick.Invoke();
            Assert.Equal("Mine", Votes.votePanel.commentManager.commentShown.text);

            // Another round shown empties the comment box. A member with no vote in it cannot be asked about it.
            Votes.votePanel.subjectDd.value = 1;
            Assert.Empty(Votes.votePanel.commentManager.commentShown.text);
            Host.Commands.Click(Votes.votePanel.userBubbleManager.bubbles[0].gameObject);
            Assert.False(Votes.votePanel.buttonManager.askCommentBtn.interactable);
            // The organiser asks bob, who gave no comment, for one on the round shown.
            Votes.votePanel.subjectDd.value = 2;
            Host.Commands.Click(Votes.votePanel.userBubbleManager.bubbles[1].gameObject);
            Click("AskComment/AskComment");
            var ask = JObject.Parse(bob.WaitFor("askVoteComment"));
            // The ask names the shown round: subject 1, remake phase 0.
            Assert.Equal((1, 0), ((int)ask["idSubject"], (int)ask["remakePhase"]));
            bob.Send("voteComment", new JObject { ["idUser"] = "2", ["idSubject"] = 1, ["remakePhase"] = 0, ["comment"] = "Later" });
            Until(() => Votes.votePanel.userBubbleManager.bubbles[1].iconComment.activeSelf, "bob's comment is shown");
            // Waits until the collector holds exactly one viewer for this vote.
            Until(() => Find<VoteViewerCollector>().managerList.Count == 1, "the vote is kept on the board");
            // Asked about the first round while B is shown, a member answers on that round.
            bob.Send("askVoteComment", new JObject { ["idUser"] = "1", ["idSubject"] = 0, ["remakePhase"] = 0 });
            Until(() => Obj("CommentInput/Text"), "the member is asked");
            Obj("CommentInput/Text").GetComponent<TMP_InputField>().text = "On A";
            Click("CommentInput/Send");
            Until(() => Votes.voteManagerData.results[0].Find(v => v.idUser == "1").comment == "On A", "the answer joins the asked round");
            // An ask closed unanswered is dropped: the member's next comment goes to the round shown.
            bob.Send("askVoteComment", new JObject { ["idUser"] = "1", ["idSubject"] = 1, ["remakePhase"] = 0 });
            Until(() => Obj("CommentInput/Text"), "the member is asked again");
            Click("CommentInput/Close");
            Votes.votePanel.subjectDd.value = 0;
            Votes.votePanel.commentManager.ShowCommentInput();
            Obj("CommentInput/Text").GetComponent<TMP_InputField>().text = "Still A";
            Click("CommentInput/Send");
            Until(() => Votes.voteManagerData.results[0].Find(v => v.idUser == "1").comment == "Still A", "the comment joins the round shown");
            // The viewer's data, flattened over its rounds, holds bob's "Later".
            Assert.Contains(Find<VoteViewerCollector>().managerList[0].voteViewerDatas[0].results.SelectMany(round => round), v => v.comment == "Later");
            // The viewer keeps the comments given at the end.
            chloe.Send("brainstorm joined", new JObject { ["code"] = "KICKOFF" });
            var kept = chloe.WaitFor("voteViewers");
            Assert.True(kept.Contains("Later") && kept.Contains("Still A"));
            Click("End/CloseVote");
            Until(() => Votes.voteTool.mode == VoteTool.Mode.Start && !Obj("Canvas/VotePanel"), "the tool can start a new vote");
            // Closing the vote also reaches chloe as a changeVoteState with "close".
            Assert.Contains(chloe.Received, m => m.action == "changeVoteState" && m.properties.Contains("close"));
            // The replay shows a member's comment until it is opened again.
            var replayIcon = Find<VoteViewerCollector>().managerList[0].iconParent.GetChild(1).gameObject;
            var replay = Find<VoteViewer>().votePanel;
            Host.Commands.Click(replayIcon);
            Host.Commands.Click(replay.userBubbleManager.bubbles[0].gameObject);
            replay.buttonManager.showCommentBtn.onClick.Invoke();
            Assert.Equal("Still A", replay.commentManager.commentShown.text);
            Host.Commands.Click(replayIcon);
            Assert.Empty(replay.commentManager.commentShown.text);
        }

        /// <summary>
        /// Bob's messages alone run a vote from opening to end, so the board only watches.
        /// </summary>
        [Fact]
        public void FinishedVotesAreKeptReplayedMovedAndRemoved()
        {
            JoinBoard();
            using var bob = Bob();
            bob.Send("openVoteRoom", new JObject { ["voteType"] = "OBO", ["modelType"] = 3, ["subjects"] = new JArray(new JObject { ["id"] = 0, ["name"] = "Go?" }), ["timerMax"] = 60, ["idVoteViewer"] = -1, ["title"] = "Go" });
            bob.Send("changeVoteState", new JObject { ["stateVote"] = "voting" });
            // The vote's data is true, which the viewer panel later counts as one yes.
            bob.Send("newVote", new JObject { ["idUser"] = "2", ["nameUser"] = "Bob", ["subject"] = new JObject { ["id"] = 0, ["name"] = "Go?" }, ["phase"] = new JObject(), ["voteData"] = true });
            bob.Send("changeVoteState", new JObject { ["stateVote"] = "end" });
            var collector = Find<VoteViewerCollector>();
            Until(() => collector.managerList.Count == 1, "the finished vote gets a viewer");
            var viewer = collector.managerList[0];
            Assert.Equal("Go", viewer.titleText.text);
            Frames(2);
            // The viewer's new-vote icon does nothing while a vote runs, and starts one once it is closed.
            var newVote = viewer.iconParent.GetComponentInChildren<VoteViewerNewVote>().gameObject;
            Host.Commands.Click(newVote);
            // RunUntil returning false means no message containing "close" reached bob in that
            // window, so the icon did nothing while the vote was still open.
            Assert.False(Engine.RunUntil(() => bob.Received.Any(m => m.properties.Contains("close")), 20));
            bob.Send("changeVoteState", new JObject { ["stateVote"] = "close" });
            Until(() => Votes.voteTool.mode == VoteTool.Mode.Start, "the vote is closed");
            Host.Commands.Click(newVote);
            // The new vote is tied to the viewer it was started from.
            Assert.Equal(viewer.id, Votes.voteManagerData.idVoteViewer);
            Assert.True(Obj("SubjectMenuBar/ConfirmSubjects"));
            Host.Commands.Click(viewer.iconParent.GetChild(1).gameObject);
            Assert.True(Obj("Canvas/ViewerPanel"));
            Assert.Equal("1", Obj("ViewerPanel/YN/Result/YesCount").GetComponent<TextMeshProUGUI>().text);

            Host.Commands.Drag(viewer.voteViewerMovement.gameObject, new Vector2(30, 10));
            // The drag sends three moveVoteViewer messages: start, move and end. The last one
            // carries x 30, the drag's horizontal offset.
            Until(() => bob.Received.Count(m => m.action == "moveVoteViewer") == 3, "the drag's start, move and end are sent");
            Assert.Equal(30, (float)JObject.Parse(bob.Received.Last(m => m.action == "moveVoteViewer").properties)["position"]["x"]);
            // A move from another member with isMoving false sets the viewer's position.
            bob.Send("moveVoteViewer", new JObject { ["id"] = viewer.id, ["position"] = new JObject { ["x"] = 5, ["y"] = 6 }, ["isMoving"] = false });
            Until(() => viewer.position == new Vector2(5, 6), "another member's move is applied");
            collector.RequestRemoveVoteViewer(viewer.id);
            Until(() => collector.managerList.Count == 0, "the removed viewer goes");
        }

        /// <summary>
        /// Bob opens and runs the room. The local member, id "1", is only invited.
        /// </summary>
        [Fact]
        public void OnlyParticipantsFollowTheRoomButEveryoneSeesTheVote()
        {
            JoinBoard();
            using var bob = Bob();
            bob.Send("openVoteRoom", new JObject { ["voteType"] = "OBO", ["modelType"] = 2, ["subjects"] = new JArray(new JObject { ["id"] = 0, ["name"] = "Top?" }), ["timerMax"] = 60, ["idVoteViewer"] = -1, ["title"] = "Bob's vote" });
            Until(() => Votes.voteTool.mode == VoteTool.Mode.Cancel && Obj("Canvas/JoinVoteNotification"), "a member is invited to join");
            bob.Send("changeVoteState", new JObject { ["stateVote"] = "voting" });
            // Without joining, the local member ignores the voting state and is not listed as a
            // participant.
            Frames(20);
            Assert.NotEqual(VoteTime.VOTING, Votes.voteTime);
            Assert.DoesNotContain(Votes.voteManagerData.participants, p => p.id == "1");

            Click("JoinVoteNotification/Open");
            // Joining makes the member follow the room's current voting state.
            Votes.votePhase.JoinVote();
            Until(() => Votes.voteTime == VoteTime.VOTING, "a participant follows the room");
            Obj("POID_TOP/Middle").GetComponent<VoteChoice>().OnPointerClick(null);
            // The middle choice stores 1 as the vote's data.
            Assert.Equal(1, ((SingleVote)Votes.votePanel.myVote).voteData);
            bob.Send("changeVoteState", new JObject { ["stateVote"] = "result" });
            Until(() => Votes.voteTime == VoteTime.RESULT, "the results are shown");
            // Once results are shown, clicking a choice no longer marks it clicked.
            Obj("POID_TOP/Top").GetComponent<VoteChoice>().OnPointerClick(null);
            Assert.False(Obj("POID_TOP/Top").GetComponent<VoteChoice>().clicked);
        }

        /// <summary>The board, its vote on subjects A and B with that model.</summary>
        VoteManager_Data BoardVoteOnAAndB(VoteModelType model)
        {
            JoinBoard();
            var data = Votes.voteManagerData;
            // Sets up a vote on subjects A and B with ids 0 and 1. The returned data lets tests
            // set results directly.
            data.SetData("OBO", model, new List<Subject> { new Subject { id = 0, name = "A" }, new Subject { id = 1, name = "B" } }, -1);
            // Builds the panel for this model with the current participants.
            Votes.votePanel.InitializeVote(model, data.participants);
            return data;
        }

        [Fact]
        public void EndPhaseDropsEmptyRoundsAndShowsTheFirst()
        {
            var data = BoardVoteOnAAndB(VoteModelType.SWOT);
            // The only vote is on B, remake phase 1, choice 2. An empty round for A comes before
            // it.
            var round = new List<Vote> { new MultipleVote { idUser = "2", subject = data.subjects[1], phase = new Phase { votePhase = 1, remakeVotePhase = 1 }, voteData = { 2 } } };
            data.results = new List<List<Vote>> { new List<Vote>(), round };
            // EndPhase drops the empty round, so B's round becomes the only one and is shown
            // first.
            Votes.votePhase.EndPhase();
            Assert.Single(data.results);
            Assert.Equal(new[] { "B" }, Votes.votePanel.subjectDd.options.Select(o => o.text));
            Assert.Same(round, data.votes);
            // The phase is taken from the remaining round, so the remake phase is 1.
            Assert.Equal(1, data.phase.remakeVotePhase);
            // Choice 2 is Opportunities, so one vote shows as "1".
            Until(() => Obj("SWOT/Opportunities/Count").GetComponent<TextMeshProUGUI>().text == "1", "the first round is shown");
        }
    }
}
