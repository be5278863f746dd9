/*
 * Drives the lobby end to end through the shared World base. Each test starts the program, either
 * as the default member or as another one through Settings. It then clicks scene objects by path
 * and polls with Until until the lobby's UI shows the answer. A Peer on the same test server plays
 * a second member: WaitFor checks what the lobby emitted, and Send pushes socket messages the
 * lobby must apply. The helpers find a listed session by name, send a whole reaction set for the
 * first comment, and open the comments tab in a known state for the comment and reaction tests.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The lobby.</summary>
    public class LobbyTests : World
    {
        /// <summary>
        /// Searches every BrainstormInfo in the scene for the one whose properties carry that name.
        /// First throws when none matches, so a test that looks an entry up before the list is
        /// built fails at this call.
        /// </summary>
        BrainstormInfo Entry(string name) => Object.FindObjectsOfType<BrainstormInfo>().First(b => b.properties.name == name);

        /// <summary>Bob sends the first comment's whole reaction set: (id_react, id_mb) rows.</summary>
        static void SendReactions(Peer bob, params (int react, int member)[] rows) => bob.Send("new comment reaction", new JObject
        {
            ["idComment"] = "1", ["brainstormCode"] = "KICKOFF",
            ["reaction"] = new JArray(rows.Select(r => new JObject { ["id_react"] = r.react, ["id_mb"] = r.member }))
        });

        /// <summary>The first session's comments tab, then its options open (they join the session grid) and the tab reloaded.</summary>
        BrainstormCommentsManager OpenComments()
        {
            // Starts as the default member, whose first listed session is expected to hold two
            // top-level comments.
            StartProgram();
            var comments = Find<BrainstormCommentsManager>();
            Click("Sessions/Brainstorm(Clone)");
            Click("Canvas/RightPanel/Tabs/CommentsTab");
            // Waiting for exactly two children also pins the child indices 0 and 1 that later
            // tests use to reach the two comments.
            Until(() => comments.commentParent.transform.childCount == 2, "the comments are listed");
            Click("Sessions/Brainstorm(Clone)/Tool");
            // Letting a frame pass means the second wait checks the reloaded list rather than
            // succeeding at once on the children already counted.
            Frames(1);
            Until(() => comments.commentParent.transform.childCount == 2, "the comments are listed again");
            return comments;
        }

        [Fact]
        public void SessionListShowsTheMembersSessionsWithTheirToolsAndPhoto()
        {
            // Logs in as bob, so the entries are seen from his side: Kick-off is organised by
            // Alice, while Roadmap 2027 is his own.
            StartProgram(Settings("bob", "Bob Durand"));
            var kickoff = Entry("Kick-off");
            // The date is shown as month/day/year and the hour in 24-hour form.
            Assert.Equal("12/20/2026", kickoff.dateText.text);
            Assert.Equal("10:00", kickoff.hourText.text);
            Assert.Equal("Alice Martin", kickoff.organisatorName.text);
            // Bob is a participant with MAN_BR only: the options, not the delete tool.
            Assert.True(kickoff.tool.activeSelf);
            Assert.Equal("Bob Durand", Entry("Roadmap 2027").organisatorName.text);
            // The photo arrives after the list, so its texture is polled for before its width of
            // 64 is checked.
            Until(() => kickoff.brainstormImage.texture != null, "the background photo is loaded");
            Assert.Equal(64, kickoff.brainstormImage.texture.width);
        }

        [Fact]
        public void PermissionInvokerChecksTheAttributeAndFallsBack()
        {
            // Chloe starts with the tool hidden on Kick-off, and each call below is judged by
            // whether the tool is shown or hidden afterwards.
            StartProgram(Settings("chloe", "Chloe Petit"));
            var entry = Entry("Kick-off");
            Assert.False(entry.tool.activeSelf);
            entry.tool.SetActive(true);
            // Each call names a method on the entry and an entity id. Under entity "11"
            // ActiveOptions leaves the tool hidden, even though it was just shown.
            PermissionInvoker.InvokeIfPermitted(entry, "ActiveOptions", null, "11");
            Assert.False(entry.tool.activeSelf);
            // Under entity "10", before D_ALL_BR is granted, ShowTool does not reveal the tool.
            PermissionInvoker.InvokeIfPermitted(entry, "ShowTool", null, "10");
            Assert.False(entry.tool.activeSelf);
            entry.tool.SetActive(true);
            PermissionInvoker.InvokeIfPermitted(entry, "DeactivateOptions", null, "10");
            Assert.False(entry.tool.activeSelf);
            // Once entity "10" has D_ALL_BR, ShowTool runs and shows the tool, and the invoker
            // returns null for it.
            PermissionManager.Instance.SetEntityPermissions("10", new Dictionary<string, bool> { ["D_ALL_BR"] = true });
            Assert.Null(PermissionInvoker.InvokeIfPermitted(entry, "ShowTool", null, "10"));
            Assert.True(entry.tool.activeSelf);
            // Without MAN_BR the fallback drops the update right and keeps the tool for the delete.
            PermissionInvoker.InvokeIfPermitted(entry, "ActiveOptions", null, "10");
            Assert.True(entry.tool.activeSelf);
            // A method name the entry lacks also yields null instead of throwing.
            Assert.Null(PermissionInvoker.InvokeIfPermitted(entry, "NoSuchMethod", null, "10"));
        }

        [Fact]
        public void SelectingASessionOpensTheRightPanelOnItsParticipants()
        {
            StartProgram();
            Click("Sessions/Brainstorm(Clone)");
            Assert.True(Obj("Canvas/RightPanel/Tabs").activeSelf);
            // The ?. covers the frames before the participants container exists; the session is
            // expected to list three participants.
            Until(() => Obj("RightPanel/Tabs/Participants")?.transform.childCount == 3, "the participants are loaded");
            // Selecting a session also puts the dashboard rotation manager into its participants
            // panel.
            Assert.True(Find<LobbyManager>().dashboardRotationManager.isInParticipantsPanel);
            Click("Canvas/RightPanel/Tabs/CommentsTab");
            Until(() => Find<BrainstormCommentsManager>().commentParent.transform.childCount == 2, "the comments are listed");
            // For the default member the session's options show both the update and the delete
            // option.
            Click("Sessions/Brainstorm(Clone)/Tool");
            var options = Find<BrainstormOptionsManager>();
            Assert.True(options.brainstormOptions.activeSelf && options.updateOption.activeSelf && options.deleteOption.activeSelf);
            Frames(1);
            // The comments tab is the open one, so after the options open it must be listed again
            // with the same two comments.
            Until(() => Find<BrainstormCommentsManager>().commentParent.transform.childCount == 2, "the open tab, comments, is reloaded");
        }

        [Fact]
        public void OnMobileTheEntrysOwnTabsFillTheRightPanel()
        {
            // A portrait 1080x1920 screen gives the mobile layout, which is where the entries
            // carry their own tabs and JoinMobile buttons.
            Screen.width = 1080; Screen.height = 1920;
            StartProgram();
            // An entry's Comments tab tapped before any session is selected.
            Click("Sessions/Brainstorm(Clone)/CommentsTab");
            // RunUntil returning false after 40 steps means no error pop-up started animating, so
            // tapping a tab before any selection raises no error.
            Assert.False(Engine.RunUntil(() => UserLogManager.errorPopUp.Any(popUp => popUp.GetAnimationState()), 40));
            Click("Sessions/Brainstorm(Clone)");
            Assert.True(Obj("Canvas/RightPanel/Tabs").activeSelf);
            Assert.Equal("Kick-off", Find<LobbyManager>().actualBrainstormProperties.name);
            Assert.True(Obj("Sessions/Brainstorm(Clone)/JoinMobile").activeSelf);
            Click("Invitations/Brainstorm(Clone)");
            // Only the selected entry carries JoinMobile, so selecting the invitation removes the
            // session's one.
            Assert.Null(Obj("Sessions/Brainstorm(Clone)/JoinMobile"));
            Click("Invitations/Brainstorm(Clone)/InvitationButtons/Accept");
            // After acceptance the invitation entry itself shows a join button.
            Until(() => Obj("Invitations/Brainstorm(Clone)/JoinMobile"), "the accepted entry shows its join");
            Click("Sessions/Brainstorm(Clone)");
            Click("Sessions/Brainstorm(Clone)/CommentsTab");
            Until(() => Find<BrainstormCommentsManager>().commentParent.transform.childCount == 2, "the comments are loaded");
            // Tapping the entry's own Comments tab puts the rotation manager into its comments
            // panel.
            Assert.True(Find<LobbyManager>().dashboardRotationManager.isInCommentsPanel);
        }

        [Fact]
        public void CommentsAreListedSentEditedAndDeleted()
        {
            var comments = OpenComments();
            using var bob = new Peer(server, "bob");
            // Reactions are folded by kind: the first kind lists members 1 and 3, and the second
            // lists member 1.
            var folded = Entry("Kick-off").commentsList[0].reactionListWrapper.reactionList;
            Assert.Equal(new[] { "1", "3" }, folded[0].usersId);
            Assert.Equal(new[] { "1" }, folded[1].usersId);
            // The second listed comment is an answer; its quote shows the author's names run
            // together, then a shortened text in quotes.
            Assert.Equal("BobDurand \"Looking forward ...\"", comments.commentParent.transform.GetChild(1).GetComponent<BrainstormCommentObject>().textToAnswer.text);

            // The first call runs with the input still empty. The list must still grow by exactly
            // one comment once the text is typed and sent.
            comments.CommentInteraction();
            comments.commentsInputField.text = "A new idea";
            comments.CommentInteraction();
            Assert.Contains("A new idea", bob.WaitFor("new brainstorm comment"));
            Until(() => comments.commentParent.transform.childCount == 3, "the sent comment is shown once");

            var mine = comments.commentParent.transform.GetChild(2).GetComponent<BrainstormCommentObject>();
            // Checking the member's own comment shows its modify button, which opens the edit
            // below.
            comments.commentAction.CheckCommentAccessibility(mine);
            Assert.True(comments.commentAction.modifyBtn.activeSelf);
            comments.commentAction.CommentMenuModificationInteraction();
            // Another member's edit arriving meanwhile goes to the comment it names, not to the one being edited.
            bob.Send("update brainstorm comment", new JObject { ["idComment"] = "1", ["brainstormCode"] = "KICKOFF", ["comment"] = "Edited by Bob" });
            var first = comments.commentParent.transform.GetChild(0).GetComponent<BrainstormCommentObject>();
            Until(() => first.classicCommentText.text == "Edited by Bob", "bob's edit is shown");
            Assert.Equal("Edited by Bob", first.properties.comment);
            comments.commentsInputField.text = "A better idea";
            comments.CommentInteraction();
            Assert.Contains("A better idea", bob.WaitFor("update brainstorm comment"));
            // The edit changes both the shown text and the stored comment of the member's own
            // comment, while Bob's edit stays on the first one.
            Assert.Equal(("A better idea", "A better idea"), (mine.classicCommentText.text, mine.properties.comment));
            Assert.Equal("Edited by Bob", first.classicCommentText.text);

            // Hovering through the comment's EventTrigger brings up the comment menu, whose More
            // and Delete buttons are clicked next.
            mine.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerEnter(null);
            Click("Comments/CommentMenu/More");
            Click("Comments/MoreOptions/DeleteOption");
            bob.WaitFor("delete brainstorm comment");
            Frames(1);
            // One frame after the delete, both the shown list and the entry's stored list are back
            // to the two seeded comments.
            Assert.Equal(2, comments.commentParent.transform.childCount);
            Assert.Equal(2, Entry("Kick-off").commentsList.Count);
        }

        [Fact]
        public void CommentsFromTheSocketAreAddedChangedAndRemoved()
        {
            var comments = OpenComments();
            using var bob = new Peer(server, "bob");
            // The first comment's trigger is kept so it can be hovered again later in the test.
            var first = comments.commentParent.transform.GetChild(0).GetComponent<UnityEngine.EventSystems.EventTrigger>();
            first.OnPointerEnter(null);
            Click("Comments/CommentMenu/Answer");
            // Another member's reply arriving meanwhile leaves the member's reply a reply.
            var comment = new JObject { ["idMember"] = "2", ["idComment"] = "40", ["firstname"] = "Bob", ["lastname"] = "Durand", ["brainstormCode"] = "KICKOFF", ["comment"] = "From Bob", ["idParentComment"] = "2" };
            bob.Send("new brainstorm comment", comment);
            Until(() => comments.commentParent.transform.childCount == 3, "the new comment is shown");
            comments.commentsInputField.text = "My answer";
            comments.CommentInteraction();
            // The member's answer still names comment 1, the one whose Answer button was clicked,
            // as its parent.
            Assert.Equal("1", (string)JObject.Parse(bob.WaitFor("new brainstorm comment"))["idParentComment"]);
            Until(() => comments.commentParent.transform.childCount == 4, "the answer is shown");
            comment["comment"] = "Edited by Bob";
            bob.Send("update brainstorm comment", comment);
            // Bob's comment is the third child, and as an answer its text is shown in
            // answerCommentText.
            Until(() => comments.commentParent.transform.GetChild(2).GetComponent<BrainstormCommentObject>().answerCommentText.text == "Edited by Bob", "the edit is shown");
            // The comment last hovered stays listed when another one is deleted.
            first.OnPointerEnter(null);
            // The deletion carries its ids as a JSON string of objects inside the message, not as
            // a JSON array.
            bob.Send("delete brainstorm comment", new JObject { ["brainstormCode"] = "KICKOFF", ["comments"] = "[{\"idComment\":40}]" });
            Until(() => comments.commentParent.transform.childCount == 3, "the deleted comment goes");
            // Comments 1 and 2 stay first, in that order, and the member's own answer makes the
            // third.
            Assert.Equal(new[] { "1", "2" }, Entry("Kick-off").commentsList.Take(2).Select(c => c.idComment));
            Assert.Equal(3, Entry("Kick-off").commentsList.Count);
            // A deletion in a session whose comments are not open only updates its list.
            Click("Invitations/Brainstorm(Clone)");
            bob.Send("delete brainstorm comment", new JObject { ["brainstormCode"] = "KICKOFF", ["comments"] = "[{\"idComment\":1}]" });
            Until(() => Entry("Kick-off").commentsList.Count == 2, "the closed session's list drops the comment");
        }

        [Fact]
        public void ReactingToACommentSendsTheWholeReactionSet()
        {
            var comments = OpenComments();
            using var bob = new Peer(server, "bob");
            var first = comments.commentParent.transform.GetChild(0).GetComponent<BrainstormCommentObject>();
            first.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerEnter(null);
            Click("Comments/CommentMenu/ReactIdea");
            var sent = JObject.Parse(bob.WaitFor("new comment reaction"));
            // Four rows are sent: the seeded three (members 1 and 3 on the first kind, member 1 on
            // the second) plus the new idea. Locally, the idea adds a third kind and a third row.
            Assert.Equal(4, ((JArray)sent["reaction"]).Count);
            Assert.Equal(3, first.properties.reactionListWrapper.reactionList.Count);
            Assert.Equal(3, first.commentReaction.transform.childCount);
            // Each received count is kept, so a reaction taken back after it lowers the count.
            var count = first.commentReaction.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>();
            // Bob's edit of this comment arrives before the reaction sets, and the reaction counts
            // must still follow those sets.
            bob.Send("update brainstorm comment", new JObject { ["idComment"] = first.properties.idComment, ["brainstormCode"] = "KICKOFF", ["comment"] = "Edited by Bob" });
            // Kind 1 now lists members 1, 3 and 2, so the first row reads 3. The next set drops
            // member 2, and the row falls back to 2.
            SendReactions(bob, (1, 1), (1, 3), (1, 2), (2, 1), (3, 1));
            Until(() => count.text == "3", "bob's reaction is counted");
            SendReactions(bob, (1, 1), (1, 3), (2, 1), (3, 1));
            Until(() => count.text == "2", "bob's reaction is taken back");
        }

        [Fact]
        public void ServerReactionsAddUpdateAndRemoveRows()
        {
            var comments = OpenComments();
            using var bob = new Peer(server, "bob");
            // Exceptions logged during the test are collected so the end can show that none was
            // thrown, including for the invalid state.
            var exceptions = new List<string>();
            Application.LogCallback record = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
            Application.logMessageReceived += record;
            var row = comments.commentParent.transform.GetChild(0).GetComponent<BrainstormCommentObject>().commentReaction.transform;
            // Adding member 2 to kind 1 updates that row's count to 3 in place.
            SendReactions(bob, (1, 1), (1, 3), (1, 2), (2, 1));
            Until(() => row.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text == "3", "an update changes the count");
            // Kind 3 is new, so it gets a third row, and its image is the sprite at index 2 of
            // commentReactionSprites.
            SendReactions(bob, (1, 1), (1, 3), (1, 2), (2, 1), (3, 2));
            Until(() => row.childCount == 3, "an added kind gets a row");
            var idea = row.GetChild(2).GetComponent<CommentReactionUIObject>();
            Assert.Equal(comments.commentReactionSprites[2], idea.reactionImage.sprite);
            SendReactions(bob, (1, 1));
            Until(() => row.childCount == 2, "a removed kind loses its row");
            row.parent.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerEnter(null);
            // Clicking the kept idea row sends a new reaction set to Bob, and the row's count
            // reads 2 afterwards.
            Commands.Click(idea.gameObject);
            bob.WaitFor("new comment reaction");
            Assert.Equal("2", idea.GetComponentInChildren<TextMeshProUGUI>().text);
            var reaction = row.parent.GetComponentInChildren<BrainstormCommentReaction>();
            // Modification state 5 is reported to the log file as invalid, without throwing.
            reaction.NewServerReaction(5, new ReactionWrapper());
            Application.logMessageReceived -= record;
            Assert.Contains("Invalid modification state : 5", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "LogFile.txt")));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void InvitationsAreAcceptedOrDeclinedAfterConfirmation()
        {
            StartProgram();
            Click("Invitations/Brainstorm(Clone)");
            Assert.True(Obj("RightPanel/InvitationButtons").activeSelf);
            Click("RightPanel/InvitationButtons/Accept");
            // Until is passed the looked-up object and succeeds once that object exists.
            Until(() => Obj("RightPanel/Join"), "join is shown once accepted");
            Click("Sessions/Brainstorm(Clone)");
            Click("Invitations/Brainstorm(Clone)");
            // Selecting the accepted invitation again shows Join and no longer the invitation
            // buttons.
            Assert.True(Obj("RightPanel/Join") && !Obj("RightPanel/InvitationButtons"));

            // Resetting the engine lets a second program start in the same test, this time as
            // Chloe.
            Engine.Reset();
            StartProgram(Settings("chloe", "Chloe Petit"));
            Click("Invitations/Brainstorm(Clone)");
            Click("RightPanel/InvitationButtons/Decline");
            // Declining first opens the confirm panel; only after Confirm does the invitation
            // leave the list.
            Assert.True(Obj("Canvas/ConfirmPanel").activeSelf);
            Click("ConfirmPanel/Confirm");
            Until(() => Obj("Invitations").transform.childCount == 0, "the declined session leaves the lobby");
        }

        [Fact]
        public void TheSessionFormMakesChangesAndDeletesASessionWithItsMembers()
        {
            StartProgram();
            var members = Find<MemberSelectorManager>();
            Click("Canvas/NewBrainstorm");
            Until(() => members.memberSelectors.Count == 2, "the entity's other members are listed");
            // Members 2 and 3 are listed; member 1, the default member creating the session, is
            // left out.
            Assert.Equal(new[] { 2, 3 }, members.memberSelectors.Select(m => m.idMember));
            Assert.Equal("Bob Durand", members.memberSelectors[0].toggle.GetComponentInChildren<TextMeshProUGUI>().text);
            Obj("BrainstormForm/Name").GetComponent<TMP_InputField>().text = "Design sprint";
            Click("BrainstormForm/NextBackground");
            Click("BrainstormForm/MemberSelector/Member(Clone)/Toggle");
            // Bob is ticked and given the role at dropdown index 1.
            members.memberSelectors[0].dropdown.value = 1;
            Click("BrainstormForm/Confirm");
            Until(() => Object.FindObjectsOfType<BrainstormInfo>().Any(b => b.properties.name == "Design sprint"), "the new session joins the list");
            Frames(1);
            var entry = Entry("Design sprint");
            // The creator is stored with role 1, and Bob's dropdown index 1 is stored as role 2.
            Assert.Equal(new[] { (1, 1), (2, 2) }, entry.properties.participants.Select(p => (p.idMember, p.idBrainstormRole)));

            // Waits for a different first selector object, so the form's members are known to be
            // rebuilt rather than left from the previous opening.
            void OpenUpdate()
            {
                var before = members.memberSelectors[0];
                Click("Options/Update");
                Until(() => members.memberSelectors.Count == 2 && members.memberSelectors[0] != before, "the members are listed again");
            }
            Commands.Click(entry.gameObject);
            Commands.Click(entry.tool);
            OpenUpdate();
            Assert.True(members.memberSelectors[0].toggle.isOn);
            // One NextBackground step at creation is what makes the update form show Grid.
            Assert.Equal("Grid", Obj("BrainstormForm/BackgroundTitle").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(1, members.memberSelectors[0].dropdown.value);
            // With nothing changed, the updated participants come out as an empty JSON array.
            Assert.Equal("[]", members.GetUpdatedParticipants(entry.properties.participants.ToList()));
            // Dropdown index 0 makes Bob an Observateur, as the participants tab then lists.
            members.memberSelectors[0].dropdown.value = 0;
            Click("BrainstormForm/Confirm");
            Until(() => Obj("RightPanel/Tabs/Participants")?.GetComponentsInChildren<TextMeshProUGUI>().Any(t => t.text == "Bob Durand - Observateur") == true, "the changed role is listed");
            OpenUpdate();
            // Unticking Bob removes him, leaving the creator as the only participant.
            Commands.Click(members.memberSelectors[0].toggle.gameObject);
            Click("BrainstormForm/Confirm");
            Until(() => Obj("RightPanel/Tabs/Participants")?.transform.childCount == 1, "the removed member leaves the list");
            // Members spawned before the selector's Start are kept.
            var early = new GameObject("Early").AddComponent<MemberSelectorManager>();
            early.prefabMember = members.prefabMember;
            // SpawnMember is given the member JSON before the object's Start has run; one frame
            // later, the spawned member is still its one child.
            early.SpawnMember("[{\"idMember\":2,\"firstname\":\"Bob\",\"lastname\":\"Durand\"}]");
            Frames(1);
            Assert.Equal(1, early.transform.childCount);

            using var bob = new Peer(server, "bob");
            Commands.Click(entry.tool);
            Click("Options/Delete");
            Click("ConfirmPanel/Confirm");
            // The delete request that reaches Bob names the session's id.
            Assert.Contains(entry.properties.idBrainstorm.ToString(), bob.WaitFor("delete brainstorm"));
            // Unity's bool conversion is false for a destroyed object, so the entry has left the
            // scene.
            Assert.False(entry);
        }

        [Fact]
        public void JoiningWithoutARoleGivesNone()
        {
            StartProgram();
            // Joining without a role picked leaves userRole null.
            Find<LobbyManager>().JoinBrainstorm();
            Assert.Null(Find<GameManager>().userRole);
        }

        [Fact]
        public void JoiningOpensTheBoardWithItsNotes()
        {
            // A fresh server is made before the program starts, so Bob can open the board and post
            // a note before the member joins.
            server = new Server();
            using var bob = new Peer(server, "bob");
            bob.Send("brainstorm joined", new JObject { ["code"] = "KICKOFF" });
            bob.Send("new note", new NewNoteProperties { id = "2", text = "Bob's note", isVisible = true, color = "#FFFFFFFF" });
            bob.WaitFor("new note");
            JoinBoard();
            // The note sent before joining is listed under key "2#1", and the later note with the
            // same id is listed under "2#2".
            Until(() => Find<NewNoteSystemManager>().notesDictionary.ContainsKey("2#1"), "the board's notes are sent back");
            Assert.Equal(Scenes.Roles[0], Find<GameManager>().userRole);
            // The lobby's comments reach the board too, which has no comments to update.
            bob.Send("new brainstorm comment", new JObject { ["brainstormCode"] = "KICKOFF", ["idComment"] = "9", ["comment"] = "Hi" });
            bob.Send("new comment reaction", new JObject { ["brainstormCode"] = "KICKOFF", ["idComment"] = "1", ["reaction"] = new JArray() });
            bob.Send("new note", new NewNoteProperties { id = "2", text = "After", isVisible = true, color = "#FFFFFFFF" });
            Until(() => Find<NewNoteSystemManager>().notesDictionary.ContainsKey("2#2"), "the messages are handled");
            // No error pop-up started animating while the comment and reaction messages were
            // handled on the board.
            Assert.DoesNotContain(UserLogManager.errorPopUp, popUp => popUp.GetAnimationState());
        }

        [Fact]
        public void BackgroundsWrapAndPlansFillTheirRows()
        {
            StartProgram();
            Click("Canvas/NewBrainstorm");
            // Previous from the first background wraps to the last, Dots, and Next wraps back to
            // Plain.
            Click("BrainstormForm/PreviousBackground");
            Assert.Equal("Dots", Obj("BrainstormForm/BackgroundTitle").GetComponent<TextMeshProUGUI>().text);
            Click("BrainstormForm/NextBackground");
            Assert.Equal("Plain", Obj("BrainstormForm/BackgroundTitle").GetComponent<TextMeshProUGUI>().text);
            // The Pro plan shows the infinity member value, a yes for use_vote and its own border.
            // Free then shows 5 members and removes Pro's border.
            Click("Plans/Pro");
            Assert.True(Obj("Plans/memberValue/Infinity").activeSelf);
            Assert.True(Obj("Plans/use_vote/Yes").activeSelf);
            Assert.True(Obj("Plans/Pro/Border").activeSelf);
            Click("Plans/Free");
            Assert.Equal("5", Obj("Plans/memberValue/Value").GetComponent<TextMeshProUGUI>().text);
            Assert.Null(Obj("Plans/Pro/Border"));
        }
    }
}
