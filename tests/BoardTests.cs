/*
 * Exercises the board end to end through its own UI: each test joins a board on a fresh server
 * through World, clicks objects by their scene path, types into fields and runs frames until a
 * condition holds. A Peer on the same server plays another member: its Received queue shows what
 * the client sent to the room, and its Send injects messages as if that member had acted.
 * CreateNote and BoardWithBobAndANote are the shared setup, and notes are found by their text or
 * by their "number#number" keys in notesDictionary. Tests that take a peer dispose it themselves,
 * and the world's Dispose resets the engine and stops the server.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Host;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests
{
    /// <summary>The board: notes, sections, reviews, notifications, camera, turns and theme.</summary>
    public class BoardTests : World
    {
        /// <summary>
        /// Looked up on each use, so it gives the manager of the scene loaded now, which is
        /// replaced after a reset or a screen turn.
        /// </summary>
        NewNoteSystemManager Notes => Find<NewNoteSystemManager>();

        /// <summary>
        /// Makes a note the way a user does and returns its object only once the server has echoed
        /// it back into notesDictionary. The match is by text, so with two notes of the same text
        /// the first one in the dictionary is returned; entries whose object is destroyed or null
        /// fail Unity's bool test and are skipped.
        /// </summary>
        GameObject CreateNote(string text)
        {
            Click("Canvas/NewNote");
            Find<CreatorNote>().noteText.text = text;
            // Colour index 2 and shape index 1 are what the first test checks against
            // NoteColors[2] and noteShapes[1].
            Click("CreatorNote/Color2");
            Click("CreatorNote/Shape1");
            Click("CreatorNote/Confirm");
            Until(() => Notes.notesDictionary.Values.Any(n => n && n.GetComponent<NoteGestion>().note.text == text), "the note comes back from the server");
            return Notes.notesDictionary.Values.First(n => n && n.GetComponent<NoteGestion>().note.text == text);
        }

        (Peer, GameObject) BoardWithBobAndANote()
        {
            // Sets up a board with a second member and one note made by this client. The peer
            // joins the room first, and its "new note" proves the broadcast reached it; the caller
            // owns the returned peer and must dispose it.
            JoinBoard();
            var bob = new Peer(server, "bob");
            bob.Send("brainstorm joined", new JObject { ["code"] = "KICKOFF" });
            // Answered once the join is handled: bob is in the room before the note is made.
            bob.Send("get full json", "");
            bob.WaitFor("full json");
            var note = CreateNote("First idea");
            bob.WaitFor("new note");
            return (bob, note);
        }

        [Fact]
        public void ConfirmingTheCreatorMakesTheNoteObject()
        {
            JoinBoard();
            var note = CreateNote("Hello board");
            // The first note made on a fresh server gets the key "1#1"; child 2 holds the note's
            // text and child 1 its author's name.
            Assert.Equal("1#1", note.GetComponent<NoteGestion>().note.id);
            Assert.Equal("Hello board", note.transform.GetChild(2).GetComponent<TextMeshPro>().text);
            Assert.Equal("Alice Martin", note.transform.GetChild(1).GetComponent<TextMeshPro>().text);
            // Both colours go through ColorToString, so they are compared in the converter's
            // string form and not as float Color values.
            Assert.Equal(Find<ColorConverter>().ColorToString(Scenes.NoteColors[2]), Find<ColorConverter>().ColorToString(note.GetComponent<SpriteRenderer>().color));
            Assert.Equal(Color.white, note.transform.GetChild(2).GetComponent<TextMeshPro>().color);
            Assert.Equal(Notes.noteShapes[1], note.GetComponent<SpriteRenderer>().sprite);
            Assert.NotNull(note.GetComponent<PolygonCollider2D>());
            Assert.False(note.transform.GetChild(5).gameObject.activeSelf);
            Assert.InRange(note.transform.rotation.eulerAngles.z, -5, 4);
            // Confirming closes the creator panel.
            Assert.False(Find<CreatorNote>().gameObject.activeSelf);
        }

        [Fact]
        public void EditingANoteSendsOnlyWhatChanged()
        {
            var (bob, note) = BoardWithBobAndANote();
            using (bob)
            {
                // Open, close, then open again, which shows the panel reopens after its Close.
                Commands.Click(note);
                Click("UpdatorNote/Close");
                Commands.Click(note);
                Assert.True(Find<UpdatorNote>().gameObject.activeSelf);
                Find<UpdatorNote>().noteText.text = "Better idea";
                Click("UpdatorNote/Confirm");
                var update = JObject.Parse(bob.WaitFor("update note"));
                // Only the changed field travels: the message holds "id" and "text" and nothing of
                // colour, shape or position.
                Assert.Equal(new[] { "id", "text" }, update.Properties().Select(p => p.Name));
                Assert.Equal("Better idea", note.transform.GetChild(2).GetComponent<TextMeshPro>().text);
                Commands.Click(note);
                Click("UpdatorNote/Color0");
                Click("UpdatorNote/Confirm");
                // The second edit only changes the colour, picked as index 0.
                Until(() => bob.Received.Count(m => m.action == "update note") == 2, "a second edit is sent");
                Assert.Equal(Find<ColorConverter>().ColorToString(Scenes.NoteColors[0]), Find<ColorConverter>().ColorToString(note.GetComponent<SpriteRenderer>().color));
                Commands.Click(note);
                Click("UpdatorNote/Confirm");
                // Confirming with nothing changed sends nothing: within 30 frames no third update
                // arrives, so RunUntil returns false.
                Assert.False(Engine.RunUntil(() => bob.Received.Count(m => m.action == "update note") == 3, 30));

                // A drag of 108 screen pixels to the right; the move message carries id, position,
                // isPicked and parentId only, and x is checked to be 1 to one decimal place.
                Commands.Drag(note, new Vector2(108, 0));
                Until(() => bob.Received.Count(m => m.action == "update note") == 3, "the move is sent");
                update = JObject.Parse(bob.Received.Last().properties);
                Assert.Equal(new[] { "id", "position", "isPicked", "parentId" }, update.Properties().Select(p => p.Name));
                Assert.Equal(1, (float)update["position"]["x"], 1);
                // An anonymous note switched back to named sends the change.
                note.GetComponent<NoteGestion>().note.isAnonymous = true;
                // Drives the manager directly instead of the panel: the note is selected for
                // update, the toggle's state is applied and the edit is confirmed as an update.
                Notes.SetUpdateNote(note, note.GetComponent<NoteGestion>());
                Notes.NewAnonymeState(Find<CreatorNote>().switchAnonym);
                Notes.ConfirmNote("update");
                Until(() => bob.Received.Count(m => m.action == "update note") == 4, "the anonymity change is sent");
                Assert.False((bool)JObject.Parse(bob.Received.Last().properties)["isAnonymous"]);

                // A note the peer sends with id "2" is keyed "2#2" in notesDictionary.
                bob.Send("new note", new NewNoteProperties { id = "2", text = "Bob's own", isVisible = true, color = "#FFFFFFFF" });
                // Another member's edit names the full key and may set several fields at once;
                // "#FF0000FF" arrives as pure red.
                bob.Send("update note", new JObject { ["id"] = "1#1", ["text"] = "Bob's edit", ["color"] = "#FF0000FF" });
                Until(() => note.transform.GetChild(2).GetComponent<TextMeshPro>().text == "Bob's edit", "another member's edit is applied");
                Assert.Equal(new Color(1, 0, 0), note.GetComponent<SpriteRenderer>().color);
                Assert.Equal("Bob's own", Notes.notesDictionary["2#2"].GetComponent<NoteGestion>().note.text);
            }
        }

        [Theory]
        [InlineData("alice", true)]
        [InlineData("bob", false)]
        public void AHiddenNoteStaysListedOnlyForItsCreatorAndTheOrganiser(string login, bool kept)
        {
            server = new Server();
            // Name and login are both the theory's login; with the first login the hidden note
            // stays in the note view list, with the second it does not.
            JoinBoard(Settings(login, login));
            // A third member makes the note and hides it.
            using var other = new Peer(server, "chloe");
            other.Send("brainstorm joined", new JObject { ["code"] = "KICKOFF" });
            other.Send("new note", new NewNoteProperties { id = "3", text = "Chloe's", isVisible = true, color = "#FFFFFFFF" });
            // That member's note sent with id "3" is keyed "3#1".
            Until(() => Notes.notesDictionary.ContainsKey("3#1"), "the note arrives");
            other.Send("hide note", new JObject { ["id"] = "3#1", ["isVisible"] = false });
            // Hiding removes the object from the board whatever the login; only the list entry
            // depends on it.
            Until(() => !Notes.notesDictionary.ContainsKey("3#1"), "the hidden note's object goes");
            Assert.Equal(kept, Notes.noteViewManager.noteViewNotesList.Any(n => n.id == "3#1"));

            // Two notes of this client: one to hide, and one to check the panel still opens
            // afterwards.
            var mine = CreateNote("Mine");
            var kept2 = CreateNote("Kept");
            Commands.Click(mine);
            Click("UpdatorNote/Hide");
            Assert.Contains("\"isVisible\": false", other.WaitFor("hide note"));
            // The creator's own hidden note stays listed, marked not visible.
            Assert.Contains(Notes.noteViewManager.noteViewNotesList, n => n.text == "Mine" && !n.isVisible);
            // One frame passes before the next click; the other note then opens the updator as
            // before the hide.
            Frames(1);
            Commands.Click(kept2);
            Assert.True(Find<UpdatorNote>().gameObject.activeSelf);

            // A reset and a rejoin with the same settings reach the same server and prefs folder,
            // so the list is rebuilt from the board the server keeps.
            Engine.Reset();
            JoinBoard(Settings(login, login));
            Until(() => Notes.noteViewManager.noteViewNotesList.Any(n => n.text == "Mine"), "the creator's hidden note is listed again");
            // The third member's hidden note comes back in the list, marked not visible, only for
            // the login that kept it before.
            Assert.Equal(kept, Notes.noteViewManager.noteViewNotesList.Any(n => n.id == "3#1" && !n.isVisible));
        }

        [Fact]
        public void NoteReactionsFromTheUserAndFromTheServer()
        {
            var (bob, note) = BoardWithBobAndANote();
            using (bob)
            {
                // Taken before the clicks; the rows under this object are the reactions shown on
                // the note.
                var reactions = note.GetComponentInChildren<NoteReaction>();
                Click("Canvas/NoteViewButton");
                // The note view lists each note under its key, so the path names "1#1".
                Click("NoteView/Notes/1#1");
                Click("NoteView/ReactLove");
                // ReactLove sends reactionIndex 1, and the note then shows one row with the count
                // "1".
                Assert.Equal(1, (int)JObject.Parse(bob.WaitFor("update note"))["reactionListWrapper"]["reactionList"][0]["reactionIndex"]);
                Assert.Equal("1", reactions.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text);
                // Calling NewLocalReaction with the same reaction, the user list ["1"] and false
                // leaves no row once a frame has passed.
                reactions.NewLocalReaction(Notes.noteReactions[1], new List<string> { "1" }, false);
                Frames(1);
                Assert.Equal(0, reactions.transform.childCount);

                var reacted = new NewNoteProperties { id = "2", text = "Liked", isVisible = true, color = "#FFFFFFFF" };
                // A note that arrives with one reaction by two users shows one row, with the count
                // "2" and the sprite of reaction 2.
                reacted.reactionListWrapper.reactionList.Add(new ReactionProperties { reactionIndex = 2, usersId = new List<string> { "1", "2" } });
                bob.Send("new note", reacted);
                Until(() => Notes.notesDictionary.ContainsKey("2#2"), "the note with reactions arrives");
                var row = Notes.notesDictionary["2#2"].GetComponentInChildren<NoteReaction>().transform.GetChild(0);
                Assert.Equal("2", row.GetComponentInChildren<TextMeshProUGUI>().text);
                Assert.Equal(Notes.noteReactions[2], row.GetComponent<UnityEngine.UI.Image>().sprite);
                // A second entry is added to the same wrapper and sent as an edit of "1#1", and
                // that note shows two rows without any click.
                reacted.reactionListWrapper.reactionList.Add(new ReactionProperties { reactionIndex = 0, usersId = new List<string> { "2" } });
                bob.Send("update note", new JObject { ["id"] = "1#1", ["reactionListWrapper"] = JObject.FromObject(reacted.reactionListWrapper) });
                Until(() => reactions.transform.childCount == 2, "another member's reactions are shown at once");
            }
        }

        [Fact]
        public void TheMembersCreationEditAndHideAreUndoneAndRedone()
        {
            var (bob, note) = BoardWithBobAndANote();
            using (bob)
            {
                // After the first note, a second note is created, the first edited and the second
                // hidden, so undos go back through the hide, the edit, then the creation.
                var other = CreateNote("Second idea");
                Commands.Click(note);
                Find<UpdatorNote>().noteText.text = "Edited idea";
                Click("UpdatorNote/Confirm");
                Commands.Click(other);
                Click("UpdatorNote/Hide");
                bob.WaitFor("hide note");
                // Waits 8 frames so the click falls outside the 0.3 s after the last one, clicks
                // Undo or Redo, then waits until the peer has count messages of that action.
                void Step(bool undo, string action, int count)
                {
                    Frames(8);
                    Click(undo ? "Canvas/Undo" : "Canvas/Redo");
                    Until(() => bob.Received.Count(m => m.action == action) == count, action + " is sent");
                }
                // Undoing the hide sends "create note" for the second note.
                Step(true, "create note", 1);
                Assert.Contains("Second idea", bob.Received.Last().properties);
                // Bob reacts on the edited note: the restored note stays as it is, and the undone edit keeps the reaction.
                var reaction = new ReactionWrapper { reactionList = { new ReactionProperties { reactionIndex = 2, usersId = new List<string> { "2" } } } };
                bob.Send("update note", new JObject { ["id"] = "1#1", ["reactionListWrapper"] = JObject.FromObject(reaction) });
                Until(() => note.GetComponentInChildren<NoteReaction>().transform.childCount == 1, "bob's reaction is shown");
                // The note brought back by the undo is in notesDictionary under "1#2".
                Assert.Equal("1#2", Notes.notesDictionary["1#2"].GetComponent<NoteGestion>().note.id);
                // Undoing the edit is the second "update note", and the text goes back to "First
                // idea".
                Step(true, "update note", 2);
                Assert.Equal("First idea", note.GetComponent<NoteGestion>().note.text);
                Assert.Single(JObject.Parse(bob.Received.Last().properties)["reactionListWrapper"]["reactionList"]);
                // A Redo clicked in the Undo's 0.3 s is dropped.
                Frames(8);
                Click("Canvas/Undo");
                Click("Canvas/Redo");
                // The Undo reaches the second note's creation, sent as a second "hide note", and
                // its object leaves notesDictionary; two frames later the dropped Redo has still
                // sent no "create note".
                Until(() => bob.Received.Count(m => m.action == "hide note") == 2, "hide note is sent");
                Assert.DoesNotContain(Notes.notesDictionary.Values, n => n && n.GetComponent<NoteGestion>().note.text == "Second idea");
                Frames(2);
                Assert.Single(bob.Received, m => m.action == "create note");
                // A Redo clicked after the wait recreates the second note.
                Step(false, "create note", 2);
                Assert.Contains("Second idea", bob.Received.Last().properties);
                // An undone move puts the note back at its place outside the section.
                var place = note.transform.position;
                // A drag of 1296 pixels moves the note into the section; that drag is "update
                // note" 3 and its undo is 4, after the edit and the undone edit.
                Commands.Drag(note, new Vector2(1296, 0));
                Step(true, "update note", 4);
                Assert.Equal((Notes.notesParent.transform, place), (note.transform.parent, note.transform.position));
                // A note created after the undo carries nothing of the undone one.
                Assert.Empty(CreateNote("Fresh").GetComponent<NoteGestion>().note.reactionListWrapper.reactionList);
            }
        }

        [Fact]
        public void NotesJoinTheirSectionWhichIsRenamedAndRecoloured()
        {
            var (bob, _) = BoardWithBobAndANote();
            using (bob)
            {
                // Sent with parentId "section-1" and position (1, 1, 0), the note sits under the
                // section's notesParentInSection at world position (13, 1, 0).
                bob.Send("new note", new NewNoteProperties { id = "2", text = "In section", isVisible = true, color = "#FFFFFFFF", parentId = "section-1", position = new Vector3(1, 1, 0) });
                Until(() => Notes.notesDictionary.ContainsKey("2#2"), "the note arrives");
                var section = Find<SectionObject>();
                Assert.Equal(section.notesParentInSection, Notes.notesDictionary["2#2"].transform.parent);
                Assert.Equal(new Vector3(13, 1, 0), Notes.notesDictionary["2#2"].transform.position);
                // The section records the note's key in iDList, and GetSectionByID for that key
                // returns the section and leaves iDList empty.
                Assert.Contains("2#2", section.sectionProperties.childrenInformation.iDList);
                Assert.Equal(section, Find<SectionManager>().GetSectionByID("section-1", "2#2"));
                Assert.Empty(section.sectionProperties.childrenInformation.iDList);

                // A drag of 1296 pixels takes a new note of this client, keyed "1#3", into the
                // section.
                Commands.Drag(CreateNote("Dragged"), new Vector2(1296, 0));
                Assert.Equal(section.notesParentInSection, Notes.notesDictionary["1#3"].transform.parent);
                // The server keeps the note's section and its place there, for who joins later.
                bob.WaitFor("update note");
                // The second "full json" answer is the board as the server keeps it now; the
                // dragged note is in it with parentId "section-1" and x 0.
                bob.Send("get full json", "");
                Until(() => bob.Received.Count(m => m.action == "full json") == 2, "the board is sent");
                var dragged = JArray.Parse(bob.Received.Last(m => m.action == "full json").properties).Single(n => (string)n["id"] == "1#3");
                Assert.Equal(("section-1", 0f), ((string)dragged["parentId"], (float)dragged["position"]["x"]));
                // Another member's move into the section reparents the note here too.
                bob.Send("update note", new JObject { ["id"] = "1#1", ["position"] = new JObject { ["x"] = 0, ["y"] = 1, ["z"] = 0 }, ["parentId"] = "section-1" });
                Until(() => Notes.notesDictionary["1#1"].transform.parent == section.notesParentInSection, "another member's move into the section is shown");

                bob.Send("update section", new JObject { ["id"] = "section-1", ["name"] = "Bob's ideas" });
                Until(() => section.sectionName.text == "Bob's ideas", "another member's rename is shown");
                // The edit panel opens with the current name, including one set by another member.
                Click("Canvas/EditSection");
                Assert.Equal("Bob's ideas", Find<SectionManager>().sectionTextPanel.text);
                Find<SectionManager>().sectionTextPanel.text = "Best ideas";
                Click("ModifySection/Rename");
                Click("ModifySection/Color0");
                // The new name and colour show on the section at once, before anything comes back
                // from the server.
                Click("ModifySection/ApplyColor");
                Assert.Equal("Best ideas", section.sectionName.text);
                Assert.Equal(Find<ColorConverter>().ColorToString(Scenes.NoteColors[0]), section.sectionProperties.color);
                // Rename and recolour go out as two "update section" messages.
                Until(() => bob.Received.Count(m => m.action == "update section") == 2, "the rename and recolour are sent");
                // A second join by the peer makes the client send a third one, with the latest
                // name.
                bob.Send("brainstorm joined", new JObject { ["code"] = "KICKOFF" });
                Until(() => bob.Received.Count(m => m.action == "update section") == 3, "who joins gets the section");
                Assert.Contains("Best ideas", bob.Received.Last(m => m.action == "update section").properties);
                Click("ModifySection/Close");
                // Closing the panel ends ViewRotationManager's section-editing state.
                Assert.False(Find<ViewRotationManager>().isUpdatingSection);
            }
        }

        [Fact]
        public void AnOrganiserPublishesAnAnonymousNoteAfterReview()
        {
            JoinBoard();
            Click("Canvas/NewNote");
            Find<CreatorNote>().noteText.text = "Secret idea";
            // Toggled before confirming, so the note goes for review and not onto the board.
            Click("CreatorNote/ToggleAnonymous");
            Click("CreatorNote/Confirm");
            var pill = Find<NotificationManager>().anonymousNotification;
            // The organiser's pill counts the waiting note, and no note object exists yet.
            Until(() => pill.waitingAnonymousNote.Count == 1, "the organiser is told");
            Assert.Equal("1", pill.notifNumber.text);
            Assert.Empty(Notes.notesDictionary);
            // The review shows the note's text, and Accept publishes it.
            Click("AnonymousNotification/Open");
            Assert.Equal("Secret idea", Obj("AnonymousReview/Layout/Note/Text").GetComponent<TextMeshProUGUI>().text);
            Click("AnonymousReview/Accept");
            Until(() => Notes.notesDictionary.Count == 1, "the accepted note is published");
            // The published note's author line reads "Anonymous".
            Assert.Equal("Anonymous", Notes.notesDictionary.Values.First().transform.GetChild(1).GetComponent<TextMeshPro>().text);
            Assert.Empty(pill.waitingAnonymousNote);
            // The pill's queue is empty and the review panel is gone, so Obj finds nothing.
            Assert.False(Obj("AnonymousReview"));
        }

        [Fact]
        public void AJoinRequestIsShownAndAnswered()
        {
            JoinBoard();
            // A peer with an empty login plays the guest; its first message gives its id.
            using var guest = new Peer(server, "");
            var guestId = guest.WaitFor("new id");
            // The notification title is read from the "JoinRequest" entry of the "GUI" table, set
            // here so it can be checked.
            UnityEngine.Localization.Settings.LocalizationSettings.StringTables["GUI"] = new Dictionary<string, string> { ["JoinRequest"] = "Demande" };
            // Type 1 with its data as a JSON string inside properties, naming the guest's id, its
            // name and the room code.
            guest.Send("new notification", new JObject { ["type"] = 1, ["data"] = new JObject { ["guestID"] = guestId, ["name"] = "Gina", ["code"] = "KICKOFF" }.ToString() });
            Until(() => Obj("Notifications/Notification(Clone)"), "the request is shown");
            Assert.Equal("Gina", Obj("Notifications/Notification(Clone)/Text").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Demande", Obj("Notifications/Notification(Clone)/Title").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(1, NotificationManager.Instance.notificationNumber);
            // Accepting sends the guest a status containing "accept"; the notification object is
            // gone after one frame.
            Click("Notifications/Notification(Clone)/Accept");
            Assert.Contains("accept", guest.WaitFor("guest status"));
            Frames(1);
            Assert.Null(Obj("Notifications/Notification(Clone)"));
        }

        /// <summary>
        /// Sets the last input that the InputSourceWin library reports, so the test can feed the
        /// camera touchpad gestures.
        /// </summary>
        [DllImport("InputSourceWin")]
        static extern void SetLastInput(InputSourceWin.DeviceKind device, InputSourceWin.GestureKind gesture, float deltaX, float deltaY, float zoomDelta);

        [Fact]
        public void TouchAndTouchpadMoveAndZoomTheCameraWithinLimits()
        {
            JoinBoard();
            var camera = Camera.main;
            // Starts at the origin so the move is measured from x 0.
            camera.transform.position = Vector3.zero;
            // Finger at (100, 100), contact pressed, finger moved to (50, 100): dragging left
            // moves the camera right, and ViewRotationManager records the same position.
            var finger = InputAction.Enabled("Zoom/PrimaryFingerPosition").Single();
            finger.SetValue(new Vector2(100, 100));
            InputAction.Enabled("Move/PrimaryTouchContact").Single().Press(true);
            finger.SetValue(new Vector2(50, 100));
            Frames(2);
            Assert.True(camera.transform.position.x > 0);
            Assert.Equal(camera.transform.position, Find<ViewRotationManager>().cameraPosition);
            InputAction.Enabled("Move/PrimaryTouchContact").Single().Press(false);

            // A pinch with zoom delta 100 clamps the size at minZoom.
            SetLastInput(InputSourceWin.DeviceKind.Touchpad, InputSourceWin.GestureKind.Pinch, 0, 0, 100);
            Frames(1);
            Assert.Equal(Find<CameraController>().minZoom, camera.orthographicSize);
            // A pan of -100000 clamps the camera so the view's left edge is at x -100:
            // orthographicSize is half the view's height, times width over height half its width,
            // so at 1920 by 1080 with size s the camera's x is -100 + 1.78 s.
            SetLastInput(InputSourceWin.DeviceKind.Touchpad, InputSourceWin.GestureKind.Pan, -100000, 0, 0);
            Frames(1);
            Assert.Equal(-100 + camera.orthographicSize * Screen.width / Screen.height, camera.transform.position.x, 3);
            // Resets the last input to no device and no gesture before the UI part.
            SetLastInput(InputSourceWin.DeviceKind.Unknown, InputSourceWin.GestureKind.None, 0, 0, 0);

            // With the settings panel open the camera can't move and the screen centre counts as
            // over UI; four frames let the panel open.
            Click("Canvas/Settings");
            Frames(4);
            Assert.False(Find<CameraController>().GetCanMove());
            Assert.True(Find<MultiRaycasterCheck>().IsPointerOverAnyUI(new Vector2(Screen.width / 2f, Screen.height / 2f)));
        }

        [Fact]
        public void TurningTheScreenRestoresTheBoardInTheOtherScene()
        {
            JoinBoard();
            // Builds state the turn must carry: a saved note, a half-written anonymous note in the
            // creator with colour 1 and shape 3, and a section renamed and given colour 0 with its
            // panel still open.
            CreateNote("Kept");
            Click("Canvas/NewNote");
            Find<CreatorNote>().noteText.text = "Half written";
            Click("CreatorNote/Color1");
            Click("CreatorNote/Shape3");
            Click("CreatorNote/ToggleAnonymous");
            Click("Canvas/EditSection");
            var sectionName = Obj("ModifySection/SectionName").GetComponent<TMP_InputField>();
            sectionName.text = "Renamed";
            // Setting text does not raise onEndEdit, so it is invoked here to pass the name on as
            // finishing an edit would.
            sectionName.onEndEdit.Invoke(sectionName.text);
            Click("ModifySection/Color0");
            // Sets the screen size and waits for the scene of that orientation with no rotation in
            // progress; exactly one ViewRotationManager must remain.
            void Turn(int width, int height, string scene)
            {
                Screen.width = width; Screen.height = height;
                Until(() => Scene == scene && !Find<ViewRotationManager>().rotationStarted, "the board is restored after the turn");
                Assert.Single(Object.FindObjectsOfType<ViewRotationManager>());
            }
            // Portrait 1080 by 1920 loads the mobile scene, whose camera size is 15.
            Turn(1080, 1920, "Brainstorm-View - Mobile");
            Assert.Equal(15, Camera.main.orthographicSize);
            Assert.Contains(Notes.notesDictionary.Values, n => n && n.GetComponent<NoteGestion>().note.text == "Kept");
            var creator = Find<CreatorNote>();
            Assert.True(creator.gameObject.activeSelf);
            Assert.Equal("Half written", creator.noteText.text);
            Assert.Equal((Scenes.NoteColors[1], Notes.noteShapes[3], true), (creator.notePreview.color, creator.notePreview.sprite, creator.switchAnonym.isOn));
            Assert.Equal(("Renamed", Find<ColorConverter>().ColorToString(Scenes.NoteColors[0])), (Find<SectionObject>().sectionName.text, Find<SectionObject>().sectionProperties.color));

            // What is done after a turn is kept by the next one.
            Click("CreatorNote/Close");
            Click("ModifySection/Close");
            // Both panels closed, the camera moved to x 3 and a zero touchpad move sent to the
            // controller; after turning back the panels stay closed and x stays 3.
            Camera.main.transform.position = new Vector3(3, 0, 0);
            Find<CameraController>().OnTouchpadMove(Vector2.zero);
            Turn(1920, 1080, "Brainstorm-View");
            Assert.False(Find<CreatorNote>().gameObject.activeSelf || Find<SectionManager>().modifySectionPanel.activeSelf);
            Assert.Equal(3, Camera.main.transform.position.x);
            var colors = Find<ColorConverter>();
            // The section's background carries the kept colour.
            Assert.Equal(("Renamed", colors.ColorToString(Scenes.NoteColors[0])), (Find<SectionObject>().sectionName.text, colors.ColorToString(Find<SectionObject>().background.color)));
            var kept = Notes.notesDictionary.Values.First(n => n && n.GetComponent<NoteGestion>().note.text == "Kept");
            // A reaction set after the turn shows as one row on the note.
            Click("Canvas/NoteViewButton");
            Click("NoteView/Notes/" + kept.GetComponent<NoteGestion>().note.id);
            Click("NoteView/ReactLove");
            Assert.Equal(1, kept.GetComponentInChildren<NoteReaction>().transform.childCount);
            Click("Canvas/NoteViewButton");

            // A note picked for a vote stays picked across a turn, and is the subject of the vote being created after another.
            Click("Canvas/OpenVoteTool");
            // Frames let the vote panel open before StartCancel.
            Frames(4);
            Click("VoteToolPanel/StartCancel");
            // The first live note is picked as a subject, then the screen turns before the pick is
            // confirmed in the mobile scene.
            Commands.Click(Notes.notesDictionary.Values.First(n => n));
            Turn(1080, 1920, "Brainstorm-View - Mobile");
            Click("SubjectMenuBar/ConfirmSubjects");
            Frames(4);
            Turn(1920, 1080, "Brainstorm-View");
            // After turning back the vote has exactly the picked note "Kept" as its subject.
            Assert.Equal(new[] { "Kept" }, Find<VoteManager>().voteManagerData.subjects.Select(s => s.name));
        }

        [Theory]
        [InlineData("Adwaita:dark", 1)]
        [InlineData("Adwaita", 0)]
        public void TheThemeFollowsTheSavedModeSeededFromTheSystem(string gtkTheme, int mode)
        {
            // The system's mode, as GTK_THEME tells it.
            var theme = System.Environment.GetEnvironmentVariable("GTK_THEME");
            // Set only around the join, so the first start seeds Mode from it, and put back at
            // once for later tests.
            System.Environment.SetEnvironmentVariable("GTK_THEME", gtkTheme);
            JoinBoard();
            System.Environment.SetEnvironmentVariable("GTK_THEME", theme);
            // ":dark" gives Mode 1, the plain theme name 0.
            Assert.Equal(mode, PlayerPrefs.GetInt("Mode"));
            var dark = new Color(0.1f, 0.1f, 0.12f);
            Assert.Equal(mode == 1 ? dark : Color.white, Camera.main.backgroundColor);
            // Mode is set to 0 first, so the first toggle goes to dark whatever the theory's mode
            // was, and the second back to white.
            PlayerPrefs.SetInt("Mode", 0);
            Click("Canvas/ToggleTheme");
            Assert.Equal(dark, Camera.main.backgroundColor);
            Click("Canvas/ToggleTheme");
            Assert.Equal(Color.white, Camera.main.backgroundColor);
        }
    }
}
