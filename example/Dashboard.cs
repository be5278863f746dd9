using System.Collections.Generic;
using Base;
using Michsky.UI.ModernUIPack;
using tools;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The lobby: the member's sessions, the right panel with participants and comments, invitations, options, plans.</summary>
        static void BuildDashboard()
        {
            EventSystemAndCanvas(out var canvas);
            var prefabs = Prefabs();
            var client = Go("Client").Add<WS_ViewBrainstorm>();
            Go("PermissionManager").Add<PermissionManager>();
            Go("UnsplashExplorer").Add<UnsplashExplorer>().photoUrl = settings.server + "/photos/";
            Go("UnsplashManager").Add<UnsplashManager>();
            var lobby = Go("LobbyManager").Add<LobbyManager>();
            lobby.wsClient = client;
            client.lobbyManager = lobby;
            lobby.brainstormRoles = Roles;

            var sceneLoader = Go("SceneLoader").Add<SceneLoader>();
            sceneLoader.loadingScreen = Ui("LoadingScreen", canvas, false);
            lobby.sceneLoader = sceneLoader;

            // Sessions: grid 0 the member's sessions, grid 1 the pending invitations.
            lobby.brainstormGrids = new List<GameObject> { Ui("Sessions", canvas), Ui("Invitations", canvas) };

            // Right panel: child 1 is the tab content.
            lobby.rightPanel = Ui("RightPanel", canvas, false);
            lobby.rightPanelTitle = Text("Title", lobby.rightPanel.transform);
            var tabs = Ui("Tabs", lobby.rightPanel.transform, false);
            lobby.rightPanelManager = Go("RightPanelManager").Add<RightPanelManager>();
            lobby.rightPanelManager.ongletParticipant = Button("ParticipantsTab", tabs.transform, lobby, nameof(LobbyManager.GetParticipant));
            lobby.rightPanelManager.ongletComment = Button("CommentsTab", tabs.transform, lobby, nameof(LobbyManager.GetComment));
            lobby.participantsTab = Ui("Participants", tabs.transform, false);
            lobby.participantParent = lobby.participantsTab.transform;
            lobby.participantPrefab = Ui("Participant", prefabs);
            Text("Name", lobby.participantPrefab.transform);
            lobby.commentsTab = Ui("Comments", tabs.transform, false);

            // Comments of the selected session.
            var comments = Go("CommentsManager").Add<BrainstormCommentsManager>();
            lobby.brainstormCommentsManager = comments;
            comments.ws = client;
            comments.brainstormGrid = lobby.brainstormGrids[0];
            comments.commentParent = Ui("CommentList", lobby.commentsTab.transform);
            comments.scrollRect = lobby.commentsTab.Add<ScrollRectEx>();
            comments.commentsInputField = Input("CommentInput", lobby.commentsTab.transform);
            Button("Send", lobby.commentsTab.transform, comments, nameof(BrainstormCommentsManager.CommentInteraction));
            comments.moreOptionPanel = Ui("MoreOptions", lobby.commentsTab.transform, false);
            comments.commentReactionSprites = new List<Sprite> { Sprite("Like"), Sprite("Love"), Sprite("Idea") };

            var menu = Ui("CommentMenu", lobby.commentsTab.transform).Add<SetCommentMenu>();
            comments.commentAction = menu;
            menu.commentManager = comments;
            menu.modifyBtn = Button("Modify", menu.transform, menu, nameof(SetCommentMenu.CommentMenuModificationInteraction)).gameObject;
            menu.answerBtn = Button("Answer", menu.transform, menu, nameof(SetCommentMenu.CommentMenuAnswerInteraction)).gameObject;
            foreach (var sprite in comments.commentReactionSprites)
            {
                var reactionButton = Button("React" + sprite.name, menu.transform);
                reactionButton.GetComponent<Image>().sprite = sprite;
                reactionButton.onClick.AddPersistentListener(menu, nameof(SetCommentMenu.CommentMenuReactionInteraction), reactionButton.gameObject);
            }
            Button("More", menu.transform, comments.moreOptionPanel, nameof(GameObject.SetActive), true);
            menu.modifyOption = Button("ModifyOption", comments.moreOptionPanel.transform, menu, nameof(SetCommentMenu.CommentMenuModificationInteraction)).gameObject;
            menu.answerOption = Button("AnswerOption", comments.moreOptionPanel.transform, menu, nameof(SetCommentMenu.CommentMenuAnswerInteraction)).gameObject;
            menu.copyOption = Button("CopyOption", comments.moreOptionPanel.transform).gameObject;
            menu.copyOption.Add<EventTrigger>();
            menu.deleteOption = Button("DeleteOption", comments.moreOptionPanel.transform, comments, nameof(BrainstormCommentsManager.TryDeleteCommentOnBdd)).gameObject;

            comments.commentPrefab = CommentPrefab(prefabs, comments.commentReactionSprites);
            Button("ShowSessions", canvas, comments, nameof(BrainstormCommentsManager.SwitchBrainstormGrid), 0);
            Button("ShowInvitations", canvas, comments, nameof(BrainstormCommentsManager.SwitchBrainstormGrid), 1);

            // Invitations, with their confirmation panel.
            var invitations = Go("InvitationManager").Add<InvitationManager>();
            lobby.brainstormInvitationManager = invitations;
            invitations.lobbyManager = lobby;
            invitations.btnsObject = Ui("InvitationButtons", lobby.rightPanel.transform, false);
            Button("Accept", invitations.btnsObject.transform, invitations, nameof(InvitationManager.AcceptInvitation));
            Button("Decline", invitations.btnsObject.transform, invitations, nameof(InvitationManager.AskDeclineInvitation));
            invitations.btnJoin = Button("Join", lobby.rightPanel.transform, lobby, nameof(LobbyManager.JoinBrainstorm)).gameObject;
            var confirm = Go("DeleteManager").Add<DeleteManager>();
            confirm.panel = Ui("ConfirmPanel", canvas, false);
            invitations.deleteManager = confirm;
            lobby.deleteManager = confirm;
            Button("Confirm", confirm.panel.transform, confirm, nameof(DeleteManager.Confirm));
            Button("Cancel", confirm.panel.transform, confirm, nameof(DeleteManager.Cancel));

            // Selection, options and the dashboard's turn.
            lobby.widgetSelectFeedBack = Go("SelectFeedBack").Add<WidgetSelectFeedBack>();
            lobby.widgetSelectFeedBack.selectMark = Ui("SelectMark", canvas, false);
            var options = Go("BrainstormOptions").Add<BrainstormOptionsManager>();
            options.brainstormOptions = Ui("Options", canvas, false);
            options.updateOption = Button("Update", options.brainstormOptions.transform, lobby, nameof(LobbyManager.OpenBrainstormForm), true).gameObject;
            options.deleteOption = Button("Delete", options.brainstormOptions.transform, lobby, nameof(LobbyManager.AskDeleteBrainstorm)).gameObject;
            lobby.brainstormOptionsManager = options;
            lobby.dashboardRotationManager = Go("DashboardRotationManager").Add<DashboardRotationManager>();
            lobby.dashboardRotationManager.landscapeScene = "Dashboard";
            lobby.dashboardRotationManager.portraitScene = "Dashboard - Mobile";

            // The session form: name, background, members with their roles.
            lobby.brainstormForm = Ui("BrainstormForm", canvas, false);
            var form = lobby.brainstormForm.transform;
            lobby.brainstormNameInput = Input("Name", form);
            Button("NewBrainstorm", canvas, lobby, nameof(LobbyManager.OpenBrainstormForm), false);
            Button("Confirm", form, lobby, nameof(LobbyManager.ConfirmBrainstormForm));
            Button("Cancel", form, lobby.brainstormForm, nameof(GameObject.SetActive), false);
            var members = Ui("MemberSelector", form).Add<MemberSelectorManager>();
            lobby.memberSelectorManager = members;
            members.prefabMember = Ui("Member", prefabs);
            var memberSelector = members.prefabMember.Add<MemberSelector>();
            memberSelector.toggle = Ui("Toggle", members.prefabMember.transform).Add<Toggle>();
            Text("Label", memberSelector.toggle.transform);
            memberSelector.dropdown = Dropdown("Role", members.prefabMember.transform, "Observer", "Participant");
            memberSelector.dropdown.onValueChanged.AddPersistentListener(memberSelector, nameof(MemberSelector.UpdateCaptionText));

            var background = Go("BackgroundChooser").Add<ChooseBrainstormBkgd>();
            lobby.brainstormBackground = background;
            background.backgrounds = new List<string> { "Plain", "Grid", "Dots" };
            background.bkgdTitle = Text("BackgroundTitle", form, "Plain");
            Button("PreviousBackground", form, background, nameof(ChooseBrainstormBkgd.ChangeBackground), -1);
            Button("NextBackground", form, background, nameof(ChooseBrainstormBkgd.ChangeBackground), 1);

            var payWall = Go("PayWall").Add<PayWallManager>();
            var plans = Ui("Plans", canvas);
            payWall.infoObjects = new List<InfoObject>();
            foreach (var label in new[] { "memberValue", "use_vote" })
            {
                var info = Ui(label, plans.transform).Add<InfoObject>();
                info.infoValue = new InfoProperties { infoLabel = label };
                info.yes = Ui("Yes", info.transform, false);
                info.no = Ui("No", info.transform, false);
                info.infinity = Ui("Infinity", info.transform, false);
                info.intValue = Text("Value", info.transform, "", false);
                payWall.infoObjects.Add(info);
            }
            payWall.planObjects = new List<PlanObject>();
            foreach (var plan in new[] { new PlanProperties { title = "Free", memberValue = "5" }, new PlanProperties { title = "Pro", memberValue = "unlimited", use_vote = true } })
            {
                var planObject = Button(plan.title, plans.transform).gameObject.Add<PlanObject>();
                planObject.GetComponent<Button>().onClick.AddPersistentListener(payWall, nameof(PayWallManager.SwitchPlanObjects), planObject);
                planObject.planValue = plan;
                planObject.circleStroke = Ui("CircleStroke", planObject.transform, false);
                planObject.border = Ui("Border", planObject.transform, false);
                payWall.planObjects.Add(planObject);
            }

            lobby.brainstormPrefab = SessionPrefab(prefabs);
        }

        /// <summary>One session entry of the lobby.</summary>
        static GameObject SessionPrefab(Transform prefabs)
        {
            var entry = Ui("Brainstorm", prefabs, true, 300, 120);
            entry.Add<Image>();
            entry.Add<Button>();
            var info = entry.Add<BrainstormInfo>();
            info.brainstormImage = Ui("Image", entry.transform).Add<RawImage>();
            info.brainstormName = Text("Name", entry.transform);
            info.dateText = Text("Date", entry.transform);
            info.hourText = Text("Hour", entry.transform);
            info.organisatorName = Text("Organiser", entry.transform);
            info.wait = Ui("Wait", entry.transform, false);
            info.paused = Ui("Paused", entry.transform, false);
            info.started = Ui("Started", entry.transform, false);
            info.cancel = Ui("Cancel", entry.transform, false);
            info.tool = Button("Tool", entry.transform, info, nameof(BrainstormInfo.ShowOptions)).gameObject;
            info.tool.SetActive(false);
            info.pin = Ui("Pin", entry.transform).transform;
            // On mobile the selected entry shows its Join, or its invitation buttons.
            info.joinBrainstormMobile = Button("JoinMobile", entry.transform);
            info.joinBrainstormMobile.gameObject.SetActive(false);
            info.ongletParticipant = Button("ParticipantsTab", entry.transform);
            info.ongletCommentBtn = Button("CommentsTab", entry.transform);
            info.sendCommentBtn = Button("SendComment", entry.transform);
            info.participantParent = Ui("Participants", entry.transform).transform;
            info.commentParent = Ui("Comments", entry.transform).transform;
            Set(info, "participantsTab", info.participantParent.gameObject);
            Set(info, "commentsTab", info.commentParent.gameObject);
            info.moreOptionPanel = Ui("MoreOptions", entry.transform, false);
            info.deleteEventTrigger = Ui("DeleteReaction", entry.transform).Add<EventTrigger>();
            info.btnsObject = Ui("InvitationButtons", entry.transform, false);
            Button("Accept", info.btnsObject.transform, info, nameof(BrainstormInfo.AcceptInvMobile));
            Button("Refuse", info.btnsObject.transform, info, nameof(BrainstormInfo.RefuseInvMobile));
            info.btnJoin = info.joinBrainstormMobile.gameObject;
            return entry;
        }

        /// <summary>One comment: the classic and the reply layouts, its reaction row and the hover trigger.</summary>
        static GameObject CommentPrefab(Transform prefabs, List<Sprite> sprites)
        {
            var comment = Ui("Comment", prefabs, true, 400, 80);
            var view = comment.Add<BrainstormCommentObject>();
            comment.Add<EventTrigger>().triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter });
            comment.Add<TMPSizeFitter>();
            comment.Add<HoverPassTrough>();
            view.classicComment = Ui("Classic", comment.transform);
            view.classicName = Text("Name", view.classicComment.transform);
            view.classicCommentText = Text("Text", view.classicComment.transform);
            view.answerComment = Ui("Answer", comment.transform, false);
            view.answerName = Text("Name", view.answerComment.transform);
            view.answerCommentText = Text("Text", view.answerComment.transform);
            view.textToAnswer = Text("Answered", view.answerComment.transform);
            view.menuAnchor = (RectTransform)Ui("MenuAnchor", comment.transform).transform;
            var reactions = Ui("Reactions", comment.transform).Add<BrainstormCommentReaction>();
            view.commentReaction = reactions;
            Set(reactions, "commentObject", view);
            reactions.reactionPrefab = Button("Reaction", prefabs).gameObject;
            reactions.reactionPrefab.Add<CommentReactionUIObject>().reactionImage = reactions.reactionPrefab.GetComponent<Image>();
            return comment;
        }
    }
}
