/*
 * Builds the vote part of the board scene. One VoteManager is created and linked both ways to the
 * phase, tool, subject selector, model picker, waiting room and live vote panel. A VotePhase holds
 * the model picker, waiting room, panel and button set that it switches between. Most buttons are
 * wired as persistent listeners by method name, many of them to VotePhase.ChangeVoteState with a
 * state word such as voting, result, next or close. VotePanelUi builds a complete panel twice:
 * once for the live vote and once for replaying finished votes through a VoteViewer. Each panel's
 * button set has to exist before the panel that takes it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The board's vote: tool, subject selection, model picker, waiting room, panel, phases and viewers.</summary>
        static void BuildVote(Transform canvas, Transform prefabs, WS_ViewBrainstorm client, CameraController cameraController, ToolBarManager toolBar)
        {
            // The camera's view rotation manager receives the vote title typed in the model
            // picker.
            var rotation = cameraController.viewRotationManager;
            var voteManager = Go("VoteManager").Add<VoteManager>();
            voteManager.wsClient = client;
            voteManager.cameraController = cameraController;
            // The vote data lives on its own object. The live panel reads it, while the replay
            // panel reads the VoteViewer instead.
            voteManager.voteManagerData = Go("VoteData").Add<VoteManager_Data>();
            voteManager.animationControllerBackground = Animation("VoteBackgroundAnimation", Ui("VoteBackground", canvas, false), null);
            var phase = Go("VotePhase").Add<VotePhase>();
            voteManager.votePhase = phase;
            // The manager and the phase hold references to each other.
            phase.voteManager = voteManager;

            // The tool: start (subject selection) or cancel.
            var tool = Ui("VoteTool", canvas).Add<VoteTool>();
            // The toolbar and the manager share the same tool instance.
            voteManager.voteTool = toolBar.voteTool = tool;
            tool.voteManager = voteManager;
            tool.cameraController = cameraController;
            var toolPanel = Ui("VoteToolPanel", tool.transform, false);
            tool.animationController = Animation("VoteToolAnimation", toolPanel, null);
            // In the panel that only a member with the vote right opens.
            tool.startCancelBtn = Button("StartCancel", toolPanel.transform, tool, nameof(VoteTool.OnClick));
            tool.titleVote = Text("Title", tool.transform);
            tool.menuDesactiveButton = Ui("MenuDesactive", canvas, false);
            tool.openVoteToolBtn = Button("OpenVoteTool", canvas, tool, nameof(VoteTool.ToggleVisibleVoteTool));
            // The open button toggles the tool but starts out not interactable, so a typed click
            // on it fails as not interactable until something enables it.
            tool.openVoteToolBtn.interactable = false;
            // The paywall button gets no listener here.
            tool.pwOpenVoteToolBtn = Button("PayWallVoteTool", canvas);
            var menuBar = Ui("SubjectMenuBar", canvas, false);
            tool.animationControllerMenuBar = Animation("MenuBarAnimation", menuBar, null);
            tool.animationControllerMask = Animation("MaskAnimation", Ui("Mask", canvas, false), null);
            voteManager.subjectSelector = Go("SubjectSelector").Add<SubjectSelector>();
            voteManager.subjectSelector.voteManager = voteManager;
            // Subjects are confirmed from the menu bar, which has its own animation.
            Button("ConfirmSubjects", menuBar.transform, voteManager.subjectSelector, nameof(SubjectSelector.ConfirmSelection));

            // The model picker opens the room.
            // On the vote background; its animation, once played, takes it away.
            phase.modelSelectionObj = Ui("ModelPicker", voteManager.animationControllerBackground.panel.transform);
            var picker = phase.modelSelectionObj.Add<ModelPicker>();
            voteManager.modelPicker = picker;
            picker.voteManager = voteManager;
            picker.animationController = Animation("ModelPickerAnimation", phase.modelSelectionObj, null);
            // Of the animations built here, only this one and the waiting room's hide animation
            // set hidesPanel.
            picker.animationController.hidesPanel = true;
            // Each edit of the title goes to the rotation manager's SetVoteTitle.
            picker.titleInput = Input("Title", phase.modelSelectionObj.transform, rotation, nameof(ViewRotationManager.SetVoteTitle));
            picker.modelPreview = Image("ModelPreview", phase.modelSelectionObj.transform);
            // Timer options by index are 60 s at 0 and 120 s at 1, so choosing index 1 picks 120
            // s. Type options are OBO at 0 and ALL at 1.
            picker.TimerDd = Dropdown("Timer", phase.modelSelectionObj.transform, "60 s", "120 s");
            picker.TypeDd = Dropdown("Type", phase.modelSelectionObj.transform, "OBO", "ALL");
            picker.TimerDd.onValueChanged.AddPersistentListener(picker, nameof(ModelPicker.ChangeTimer));
            picker.TypeDd.onValueChanged.AddPersistentListener(picker, nameof(ModelPicker.ChangeType));
            // The models list as ViewRotationManager indexes it; YN stands in POID_TOP's slot, which has no model.
            foreach (var type in new[] { VoteModelType.KANO, VoteModelType.SWOT, VoteModelType.YN })
            {
                // Each model is a button named after its type, so KANO, SWOT and YN can be clicked
                // by name.
                var button = Button(type.ToString(), phase.modelSelectionObj.transform);
                var model = button.gameObject.Add<Model>();
                model.modelType = type;
                model.modelImage = Sprite(type.ToString());
                model.selectedMark = Ui("Selected", button.transform, false);
                // Three listeners are added in this order: mark the model selected, pass its image
                // and type to the picker, then call UnselectButtons with this button's object.
                button.onClick.AddPersistentListener(model, nameof(Model.SelectModel));
                button.onClick.AddPersistentListener(picker, nameof(ModelPicker.ChangeModel), model.modelImage, type);
                button.onClick.AddPersistentListener(picker, nameof(ModelPicker.UnselectButtons), button.gameObject);
                // picker.models keeps the loop order: KANO at 0, SWOT at 1 and YN at 2.
                picker.models.Add(button.gameObject);
            }
            Button("Confirm", phase.modelSelectionObj.transform, picker, nameof(ModelPicker.Confirm));

            // The waiting room.
            phase.waitRoomObj = Ui("WaitingRoom", canvas, false);
            var room = phase.waitRoomObj.Add<WaitingRoom>();
            voteManager.waitingRoom = room;
            room.voteManager = voteManager;
            // Show and hide are two separate animations on the same object, and only the hide one
            // has hidesPanel set.
            room.animationControllerShow = Animation("WaitingRoomShow", phase.waitRoomObj, null);
            room.animationControllerHide = Animation("WaitingRoomHide", phase.waitRoomObj, null);
            room.animationControllerHide.hidesPanel = true;
            room.participantParent = Ui("Participants", phase.waitRoomObj.transform).transform;
            // The participant template lives under prefabs and carries a Name text.
            room.participantPrefab = Ui("Participant", prefabs);
            Text("Name", room.participantPrefab.transform);
            room.joinBtn = Button("Join", phase.waitRoomObj.transform, phase, nameof(VotePhase.JoinVote)).gameObject;
            room.leaveBtn = Button("Leave", phase.waitRoomObj.transform, phase, nameof(VotePhase.LeaveVote)).gameObject;
            // Start and Close send the state words voting and close to ChangeVoteState.
            room.startBtn = Button("Start", phase.waitRoomObj.transform, phase, nameof(VotePhase.ChangeVoteState), "voting").gameObject;
            room.closeBtn = Button("Close", phase.waitRoomObj.transform, phase, nameof(VotePhase.ChangeVoteState), "close").gameObject;
            phase.notifJoinObj = Ui("JoinVoteNotification", canvas, false);
            // The notification's Open button shows the waiting room.
            Button("Open", phase.notifJoinObj.transform, phase, nameof(VotePhase.ShowWaitingRoom));

            // The panel, its buttons and the phase changes.
            phase.buttonManager = VoteButtons("VoteButtons", canvas, phase);
            voteManager.votePanel = VotePanelUi("VotePanel", canvas, prefabs, voteManager, voteManager.voteManagerData, phase.buttonManager);
            phase.votePanelObj = voteManager.votePanel.gameObject;
            // After this, CloseVote carries the close state and UnshowAllPanel listeners from
            // VoteButtons, then this one, which sets the live panel's animation state to false.
            phase.buttonManager.closeVoteBtn.onClick.AddPersistentListener(voteManager.votePanel.animationController, nameof(FlexibleAnimationController.SetAnimationState), false);
            var admin = voteManager.votePanel.adminButtons.transform;
            Button("ShowResults", admin, phase, nameof(VotePhase.ChangeVoteState), "result");
            Button("Remake", admin, phase, nameof(VotePhase.ChangeVoteState), "remake");
            // This replaces the nextVoteBtn that VoteButtons stored from the result group. That
            // Next button still exists and keeps its own listener.
            phase.buttonManager.nextVoteBtn = Button("Next", admin, phase, nameof(VotePhase.ChangeVoteState), "next");
            Button("End", admin, phase, nameof(VotePhase.ChangeVoteState), "end");
            var comments = voteManager.votePanel.commentManager;
            var buttons = phase.buttonManager;
            // These wirings need the panel's comment manager, which VotePanelUi creates, so they
            // come after it.
            buttons.validateVoteBtn.onClick.AddPersistentListener(voteManager.votePanel, nameof(VotePanel.ValidVote));
            buttons.validateCommentBtn.onClick.AddPersistentListener(comments, nameof(VoteCommentManager.SendComment));
            buttons.addCommentBtn.onClick.AddPersistentListener(comments, nameof(VoteCommentManager.ShowCommentInput));
            buttons.closeCommentBtn.onClick.AddPersistentListener(comments, nameof(VoteCommentManager.HideCommentInput));
            buttons.askCommentBtn.onClick.AddPersistentListener(comments, nameof(VoteCommentManager.AskComment));
            buttons.showCommentBtn.onClick.AddPersistentListener(comments, nameof(VoteCommentManager.ShowHighlightedComment));

            // Finished votes kept on the board, and their replay.
            var collector = Go("VoteViewerCollector").Add<VoteViewerCollector>();
            collector.voteManager = voteManager;
            collector.wsClient = client;
            collector.parentVoteViewer = Ui("VoteViewers", canvas).transform;
            // The widget template for finished votes is built under prefabs.
            collector.prefabVoteViewerManager = VoteViewerPrefab(prefabs);
            var viewer = Go("VoteViewer").Add<VoteViewer>();
            // The VoteViewer is passed where the panel takes its vote data. The replay gets its
            // own button set, tied to the same phase.
            viewer.votePanel = VotePanelUi("ViewerPanel", canvas, prefabs, voteManager, viewer, VoteButtons("ViewerButtons", canvas, phase));
            // A replay shows the comment of the member highlighted.
            viewer.votePanel.buttonManager.animationControllerShowComment.panel.SetActive(true);
            // Only this show-comment button of the replay's set is wired here; its other buttons
            // keep just what VoteButtons gave them.
            viewer.votePanel.buttonManager.showCommentBtn.onClick.AddPersistentListener(viewer.votePanel.commentManager, nameof(VoteCommentManager.ShowHighlightedComment));
            // Closing deactivates the whole replay panel's object.
            Button("CloseViewer", viewer.votePanel.transform, viewer.votePanel.gameObject, nameof(GameObject.SetActive), false);
        }

        /// <summary>
        /// Builds six groups, each an object under the set with its own animation, to hold the
        /// buttons. Voting holds Validate and AddComment, SendComment holds SendComment and
        /// CloseComment, AskComment and ShowComment hold one button each, Result holds Remake and
        /// Next, and End holds CloseVote.
        /// </summary>
        static ButtonsVoteManager VoteButtons(string name, Transform canvas, VotePhase phase)
        {
            var buttons = Ui(name, canvas).Add<ButtonsVoteManager>();
            // For example, Group("Voting") makes a Voting object under the set and a
            // VotingAnimation for it, and In returns that object's transform.
            FlexibleAnimationController Group(string group) => Animation(group + "Animation", Ui(group, buttons.transform, false), null);
            buttons.animationControllerVoting = Group("Voting");
            buttons.animationControllerSendComment = Group("SendComment");
            buttons.animationControllerAskComment = Group("AskComment");
            buttons.animationControllerShowComment = Group("ShowComment");
            buttons.animationControllerResult = Group("Result");
            buttons.animationControllerEnd = Group("End");
            Transform In(FlexibleAnimationController group) => group.panel.transform;
            buttons.validateVoteBtn = Button("Validate", In(buttons.animationControllerVoting));
            buttons.addCommentBtn = Button("AddComment", In(buttons.animationControllerVoting));
            buttons.validateCommentBtn = Button("SendComment", In(buttons.animationControllerSendComment));
            buttons.closeCommentBtn = Button("CloseComment", In(buttons.animationControllerSendComment));
            buttons.askCommentBtn = Button("AskComment", In(buttons.animationControllerAskComment));
            buttons.showCommentBtn = Button("ShowComment", In(buttons.animationControllerShowComment));
            // Only the result and end buttons get state listeners here; the caller wires the
            // others.
            buttons.remakeVoteBtn = Button("Remake", In(buttons.animationControllerResult), phase, nameof(VotePhase.ChangeVoteState), "remake");
            buttons.nextVoteBtn = Button("Next", In(buttons.animationControllerResult), phase, nameof(VotePhase.ChangeVoteState), "next");
            buttons.closeVoteBtn = Button("CloseVote", In(buttons.animationControllerEnd), phase, nameof(VotePhase.ChangeVoteState), "close");
            // CloseVote also calls UnshowAllPanel, after its close state listener.
            buttons.closeVoteBtn.onClick.AddPersistentListener(phase, nameof(VotePhase.UnshowAllPanel));
            return buttons;
        }

        /// <summary>A vote panel with the four models' views, the members' bubbles and the comment part.</summary>
        static VotePanel VotePanelUi(string name, Transform canvas, Transform prefabs, VoteManager voteManager, VoteManager_Data data, ButtonsVoteManager buttons)
        {
            // One 800 by 600 panel carries every model's view as a child: YN, SWOT, POID_TOP and
            // KANO.
            var panelObject = Ui(name, canvas, false, 800, 600);
            var panel = panelObject.Add<VotePanel>();
            panel.voteManager = voteManager;
            panel.voteManagerData = data;
            panel.buttonManager = buttons;
            panel.animationController = Animation(name + "Animation", panelObject, null);
            panel.subjectText = Text("Subject", panelObject.transform);
            panel.subjectDd = Dropdown("Subjects", panelObject.transform);
            // The subject dropdown is built but switched off.
            panel.subjectDd.gameObject.SetActive(false);
            panel.timerText = Text("Timer", panelObject.transform);
            panel.stillVotingTxt = Ui("StillVoting", panelObject.transform, false);
            Text("Text", panel.stillVotingTxt.transform);
            panel.adminButtons = Ui("AdminButtons", panelObject.transform, false);
            panel.userScroll = Ui("Users", panelObject.transform, false);
            panel.touchDetector = Ui("TouchDetector", panelObject.transform, false);
            // The username and bubble templates go under prefabs, not under the panel.
            panel.prefabUsernameBubble = Ui("UsernameBubble", prefabs);
            Text("Name", panel.prefabUsernameBubble.transform);

            panel.userBubbleManager = panel.userScroll.Add<UserBubbleManager>();
            panel.userBubbleManager.votePanel = panel;
            // bubbleParent is the users area itself, the same object the manager sits on.
            panel.userBubbleManager.bubbleParent = panel.userScroll.transform;
            var bubble = Ui("UserBubble", prefabs).Add<UserBubble>();
            bubble.nameText = Text("Name", bubble.transform);
            bubble.iconComment = Ui("CommentIcon", bubble.transform, false);
            bubble.highlight = Ui("Highlight", bubble.transform, false);
            panel.userBubbleManager.bubblePrefab = bubble.gameObject;

            var comment = Ui("Comment", panelObject.transform).Add<VoteCommentManager>();
            panel.commentManager = comment;
            comment.voteManager = voteManager;
            comment.commentInputPanel = Ui("CommentInput", comment.transform, false);
            comment.commentInput = Input("Text", comment.commentInputPanel.transform);
            Button("Send", comment.commentInputPanel.transform, comment, nameof(VoteCommentManager.SendComment));
            Button("Close", comment.commentInputPanel.transform, comment, nameof(VoteCommentManager.HideCommentInput));
            comment.commentShown = Text("Shown", comment.transform);

            // YN: a card to swipe, or the yes and no buttons.
            panel.voteBool = Ui("YN", panelObject.transform, false).Add<VoteBool>();
            // The swipe card template is 300 by 200, with an Image and a BoolVoteBehavior holding
            // its subject text.
            var card = Ui("SubjectCard", prefabs, true, 300, 200);
            card.Add<Image>();
            var behavior = card.Add<BoolVoteBehavior>();
            behavior.subjectTxt = Text("Subject", card.transform);
            panel.voteBool.prefabSubjectBox = card;
            panel.voteBool.parentSpawn = Ui("Cards", panel.voteBool.transform).transform;
            // No and Yes both call MakeVote, with false and true respectively.
            Set(panel.voteBool, "noBtn", Button("No", panel.voteBool.transform, panel.voteBool, nameof(VoteBool.MakeVote), false).gameObject);
            Set(panel.voteBool, "yesBtn", Button("Yes", panel.voteBool.transform, panel.voteBool, nameof(VoteBool.MakeVote), true).gameObject);
            panel.voteBool.resultPanel = Ui("Result", panel.voteBool.transform, false);
            // Both counts start at 0.
            panel.voteBool.yesTxt = Text("YesCount", panel.voteBool.resultPanel.transform, "0");
            panel.voteBool.noTxt = Text("NoCount", panel.voteBool.resultPanel.transform, "0");

            // SWOT gets four choices and POID_TOP three, in label order. The where clause means
            // VoteMultipleChoice is a VoteOneChoice.
            panel.voteMultipleChoice = Choices<VoteMultipleChoice>("SWOT", panelObject.transform, voteManager, "Strengths", "Weaknesses", "Opportunities", "Threats");
            panel.voteOneChoice = Choices<VoteOneChoice>("POID_TOP", panelObject.transform, voteManager, "Top", "Middle", "Flop");
            // KANO is a 400 by 400 board whose pointParent is its Points child, with a 10 by 10
            // Image point template under prefabs.
            var board = Ui("KANO", panelObject.transform, false, 400, 400);
            panel.votePositionBoard = board.Add<VotePositionBoard>();
            panel.votePositionBoard.voteManager = voteManager;
            panel.votePositionBoard.pointParent = Ui("Points", board.transform).transform;
            panel.votePositionBoard.pointPrefab = Ui("Point", prefabs, true, 10, 10);
            panel.votePositionBoard.pointPrefab.Add<Image>();
            return panel;
        }

        /// <summary>
        /// Each label becomes a 150 by 150 choice with an Image, a VoteChoice, a count text
        /// starting at 0, and the RectTransforms of both itself and the view. Choices are added to
        /// the list in label order.
        /// </summary>
        static T Choices<T>(string name, Transform parent, VoteManager voteManager, params string[] labels) where T : VoteOneChoice
        {
            var view = Ui(name, parent, false, 400, 300);
            var choices = view.Add<T>();
            choices.voteManager = voteManager;
            foreach (var label in labels)
            {
                var choiceObject = Ui(label, view.transform, true, 150, 150);
                choiceObject.Add<Image>();
                var choice = choiceObject.Add<VoteChoice>();
                choice.nbVoteTxt = Text("Count", choiceObject.transform, "0");
                choice.rtParent = (RectTransform)view.transform;
                choice.rt = (RectTransform)choiceObject.transform;
                choices.choices.Add(choiceObject);
            }
            return choices;
        }

        /// <summary>A board widget of finished votes: icons, title, delete, and a "new vote" icon.</summary>
        static GameObject VoteViewerPrefab(Transform prefabs)
        {
            var root = Ui("VoteViewerManager", prefabs, true, 300, 150);
            var manager = root.Add<VoteViewerManager>();
            var body = Ui("Body", root.transform, true, 300, 150);
            // The body, not the root, carries the BoxCollider2D and the movement component. That
            // component points back to the root's RectTransform and to the manager.
            body.Add<BoxCollider2D>();
            manager.voteViewerMovement = body.Add<VoteViewerMovement>();
            manager.voteViewerMovement.parentRectTransform = (RectTransform)root.transform;
            manager.voteViewerMovement.voteViewerManager = manager;
            manager.iconParent = Ui("Icons", root.transform).transform;
            // A NewVote icon sits under Icons from the start.
            Ui("NewVote", manager.iconParent).Add<VoteViewerNewVote>();
            // The icon template is a button under prefabs, not under the widget.
            manager.iconPrefab = Button("Icon", prefabs).gameObject;
            manager.titleText = Text("Title", root.transform);
            // Delete gets no listener here.
            manager.deleteBtn = Button("Delete", root.transform);
            return root;
        }
    }
}
