using System.Collections.Generic;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        public static readonly Color[] NoteColors = { new Color(1, 0.92f, 0.4f), new Color(0.55f, 0.8f, 1), new Color(0.2f, 0.25f, 0.35f) };

        /// <summary>A themed object: white in light mode and near black in dark, or the other way round.</summary>
        static LightDarkObjectState Theme(GameObject target, LightDarkObject.Type type, bool inverted = false)
        {
            var theme = target.Add<LightDarkObjectState>();
            theme.objectType = type;
            var dark = new Color(0.1f, 0.1f, 0.12f);
            theme.LightColor = inverted ? dark : Color.white;
            theme.darkColor = inverted ? Color.white : dark;
            return theme;
        }

        /// <summary>The board: camera, notes and their panels, sections, notifications, theme, votes.</summary>
        static void BuildBoard()
        {
            // Started before the review canvas hides itself, so that it finds the canvas' layout.
            var organisator = Go("OrganisatorManager");
            // Seeds the saved mode before any themed object reads it.
            var lightDark = Go("LightDarkModeManager").Add<LightDarkModeManager>();
            EventSystemAndCanvas(out var canvas);
            // Unity's prefabs are assets that outlive the scene: a note or vote viewer kept across a turn instantiates from them.
            var prefabs = Prefabs();
            Object.DontDestroyOnLoad(prefabs);
            var cameraObject = Go("Main Camera");
            cameraObject.tag = "MainCamera";
            var camera = cameraObject.Add<Camera>();
            Theme(cameraObject, LightDarkObject.Type.Camera);
            var themeIcon = Theme(Button("ToggleTheme", canvas, lightDark, nameof(LightDarkModeManager.ToggleMode)).gameObject, LightDarkObject.Type.Icon);
            themeIcon.lightIcon = Sprite("Sun");
            themeIcon.darkIcon = Sprite("Moon");

            var client = Go("Client").Add<WS_ViewBrainstorm>();
            var colorConverter = Go("ColorConverter").Add<ColorConverter>();
            var rotation = Go("ViewRotationManager").Add<ViewRotationManager>();
            rotation.landscapeScene = "Brainstorm-View";
            rotation.portraitScene = "Brainstorm-View - Mobile";

            // Camera and input.
            var closeUI = Go("CloseUIView");
            closeUI.Add<BoxCollider2D>();
            var closeUIView = closeUI.Add<CloseUIView>();
            var cameraController = Go("CameraController").Add<CameraController>();
            cameraController.cam = camera;
            cameraController.viewRotationManager = rotation;
            cameraController.closeUIView = closeUIView;
            var raycaster = Go("RaycasterCheck").Add<MultiRaycasterCheck>();
            var pinch = Go("PinchDetection").Add<PinchDetection>();
            pinch.cameraController = cameraController;
            pinch.raycasterCheck = raycaster;
            Go("InputSourceWin").Add<InputSourceWin>();

            // Settings panel: camera blocked while it is open.
            var settingsPanel = Ui("SettingsPanel", canvas, false);
            var block = settingsPanel.Add<BlockPlayerMovement>();
            block.cameraController = cameraController;
            block.closeUICollider = closeUI.GetComponent<BoxCollider2D>();
            var settingBtn = Go("SettingBtn").Add<SettingBtn>();
            settingBtn.animationController = Animation("SettingsAnimation", settingsPanel, null);
            settingBtn.closeUiView = closeUI.GetComponent<BoxCollider2D>();
            Button("Settings", canvas, settingBtn, nameof(SettingBtn.TogglePanel));

            // Notes.
            var noteSystem = Go("NoteSystem").Add<NewNoteSystemManager>();
            var viewManager = Go("ViewManager").Add<ViewManager>();
            viewManager.viewRotationManager = rotation;
            viewManager.brainstormRoles = Roles;
            var selection = Go("MultipleNoteSelection").Add<MultipleNoteSelectionManager>();
            selection.selectionTools = Ui("SelectionTools", canvas, false);
            var movement = Go("MultipleNoteMovement").Add<MultipleNoteMovementManager>();
            Set(noteSystem, "ws", client);
            Set(noteSystem, "colorConverter", colorConverter);
            Set(noteSystem, "multipleNoteSelectionManager", selection);
            Set(noteSystem, "multipleNoteMovementManager", movement);
            noteSystem.viewManager = viewManager;
            noteSystem.notePanel = Go("NotePanel").Add<NotePanel>();
            noteSystem.noteShapes = new List<Sprite> { Sprite("Square"), Sprite("Rectangle"), Sprite("Parallelogram"), Sprite("Trapezium"), Sprite("Circle") };
            noteSystem.noteReactions = new List<Sprite> { Sprite("Like"), Sprite("Love"), Sprite("Idea") };
            Set(noteSystem, "notePrefab", NotePrefab(prefabs));

            var noteViewPanel = Ui("NoteView", canvas, false);
            var noteView = Go("NoteViewManager").Add<NoteViewManager>();
            noteSystem.noteViewManager = noteView;
            noteView.flexibleAnimationController = Animation("NoteViewAnimation", noteViewPanel, null);
            noteView.noteEntryParent = Ui("Notes", noteViewPanel.transform).transform;
            noteView.openNoteText = Text("OpenNote", noteViewPanel.transform);
            noteView.noteEntryPrefab = Button("NoteEntry", prefabs).gameObject;
            foreach (var reaction in noteSystem.noteReactions) Button("React" + reaction.name, noteViewPanel.transform, noteView, nameof(NoteViewManager.ReactToOpenNote), reaction);
            var noteViewButton = Button("NoteViewButton", canvas, noteView.flexibleAnimationController, nameof(FlexibleAnimationController.ToggleAnimation));
            noteViewButton.onClick.AddPersistentListener(noteView, nameof(NoteViewManager.UpdateNoteViewState));
            var noteViewImage = Theme(noteViewButton.gameObject, LightDarkObject.Type.ComplexImage);
            noteViewImage.complexImageLight = Sprite("NotesLight");
            noteViewImage.complexImageDark = Sprite("NotesDark");

            var colorPicker = Go("ColorPicker").Add<ColorPickerExampleScript>();
            colorPicker.colorPicker = Ui("ColorPickerPanel", canvas, false);
            var creator = NotePanelObject<CreatorNote>("CreatorNote", canvas, noteSystem, cameraController, colorPicker, rotation);
            var updator = NotePanelObject<UpdatorNote>("UpdatorNote", canvas, noteSystem, cameraController, colorPicker, rotation);
            var information = Go("PanelInformation").Add<PanelInformation>();
            information.panelCreerNote = creator.gameObject;
            information.panelModifierNote = updator.gameObject;
            Button("NewNote", canvas, creator, nameof(CreatorNote.TogglePanelVisibility));

            var undo = Go("UndoRedo").Add<Undo_Redo>();
            Set(undo, "noteSystemManager", noteSystem);
            Button("Undo", canvas, undo, nameof(Undo_Redo.UndoRedo), true);
            Button("Redo", canvas, undo, nameof(Undo_Redo.UndoRedo), false);

            // One section, with its modify panel.
            var sections = Go("SectionManager").Add<SectionManager>();
            noteSystem.sectionManager = sections;
            sections.ws = client;
            sections.colorConverter = colorConverter;
            sections.viewRotationManager = rotation;
            sections.modifySectionPanel = Ui("ModifySection", canvas, false);
            sections.sectionTextPanel = Input("SectionName", sections.modifySectionPanel.transform);
            sections.sectionTextPanel.onEndEdit.AddPersistentListener(rotation, nameof(ViewRotationManager.SetSectionName), sections.sectionTextPanel);
            sections.sectionImagePanel = Image("SectionColor", sections.modifySectionPanel.transform);
            Button("Rename", sections.modifySectionPanel.transform, sections, nameof(SectionManager.NewName), sections.sectionTextPanel.textComponent);
            ColorButtons(sections.modifySectionPanel.transform, sections.sectionImagePanel, rotation, nameof(ViewRotationManager.SetSectionColor));
            Button("ApplyColor", sections.modifySectionPanel.transform, sections, nameof(SectionManager.NewColor), sections.sectionImagePanel);
            Button("Close", sections.modifySectionPanel.transform, sections, nameof(SectionManager.ClosePanel));
            var section = Go("Section").Add<SectionObject>();
            section.sectionProperties = new SectionProperties { id = "section-1", name = "Ideas", position = new Vector3(12, 0, 0), size = new Vector2(10, 8) };
            section.transform.position = section.sectionProperties.position;
            section.notesParentInSection = Go("Notes", section.transform).transform;
            section.sectionName = Go("Name", section.transform).Add<TextMeshPro>();
            section.sectionName.text = "Ideas";
            section.background = section.gameObject.Add<SpriteRenderer>();
            Theme(section.sectionName.gameObject, LightDarkObject.Type.Text3D, true);
            // The background takes the section's own colour; the themed sprite is its frame.
            var frame = Go("Frame", section.transform);
            frame.Add<SpriteRenderer>();
            Theme(frame, LightDarkObject.Type.Sprite);
            Button("EditSection", canvas, sections, nameof(SectionManager.EditSection), section.gameObject);

            // Notifications, and the organiser's review of anonymous notes.
            var notifications = Go("NotificationManager").Add<NotificationManager>();
            notifications.ws = client;
            notifications.notificationParent = Ui("Notifications", canvas).transform;
            notifications.anonymousNotification = NotificationObjectUi("AnonymousNotification", canvas, false);
            Button("Open", notifications.anonymousNotification.transform, notifications.anonymousNotification, nameof(NotificationObject.ShowAnonymousPanel));
            var request = NotificationObjectUi("Notification", prefabs, true);
            Button("Accept", request.transform, request, nameof(NotificationObject.ValidNotification));
            Button("Refuse", request.transform, request, nameof(NotificationObject.RefuseNotification));
            notifications.notificationPrefab = request.gameObject;
            notifications.notificationOptions = new List<NotificationOptions> { Options(NotificationType.AnonymeNote, "AnonymousNote"), Options(NotificationType.JoinBrainstorm, "JoinRequest") };

            viewManager.anonymousCanvas = Ui("AnonymousReview", canvas);
            var review = viewManager.anonymousCanvas.Add<AnonymousManager>();
            review.anonymousNotification = notifications.anonymousNotification;
            review.ws = client;
            var layout = Ui("Layout", viewManager.anonymousCanvas.transform);
            layout.Add<VerticalLayoutGroup>();
            Text("Text", Image("Note", layout.transform).transform);
            Button("Accept", viewManager.anonymousCanvas.transform, review, nameof(AnonymousManager.AcceptNote));
            Button("Refuse", viewManager.anonymousCanvas.transform, review, nameof(AnonymousManager.RefuseNote));
            organisator.Add<OrganisatorManager>();

            // Export, share link, credits, fonts.
            var administrator = Go("Administrator").Add<Administrator>();
            administrator.saveBtn = Button("SaveBoard", canvas, administrator, nameof(Administrator.GetFullBrainstormInfo)).gameObject;
            administrator.saveBtn.SetActive(false);
            Button("BeAdministrator", canvas, administrator, nameof(Administrator.BeAdministrator));
            var share = Ui("Share", canvas);
            var qrCode = Ui("QrCode", share.transform);
            Set(share.Add<QrCodeGenerator>(), "_rawImageReceiver", qrCode.Add<RawImage>());
            Theme(qrCode, LightDarkObject.Type.RawImage);
            share.Add<Image>();
            share.Add<Outline>();
            share.Add<LeTai.TrueShadow.TrueShadow>().Inset = true;
            Theme(share, LightDarkObject.Type.Image);
            Theme(share, LightDarkObject.Type.Outline, true);
            Theme(share, LightDarkObject.Type.Shadow, true);
            var credits = Text("Credits", canvas, "Photo by <link=\"https://unsplash.com\">Unsplash</link>");
            Theme(credits.gameObject, LightDarkObject.Type.Text, true);
            credits.gameObject.Add<UnsplashLinkOpener>();
            var fonts = Go("UpdateTMP").Add<UpdateTMP>();
            fonts.newFont = new TMP_FontAsset { name = "Roboto" };
            Button("UpdateFonts", canvas, fonts, nameof(UpdateTMP.UpdateAllTextMeshProFonts));

            var toolBar = Go("ToolBar").Add<ToolBarManager>();
            viewManager.toolBarManager = toolBar;
            BuildVote(canvas, prefabs, client, cameraController, toolBar);
        }

        /// <summary>The note prefab, in the child order NewNoteSystemManager relies on.</summary>
        static GameObject NotePrefab(Transform prefabs)
        {
            var note = Go("Note", prefabs);
            note.Add<SpriteRenderer>();
            note.Add<NoteGestion>();
            var movement = note.Add<NoteMovement>();
            Go("Shape", note.transform).Add<SpriteRenderer>();
            Ui("NameTMP", note.transform, true, 1, 0.2f).Add<TextMeshPro>();
            Ui("NoteTMP", note.transform, true, 1, 1).Add<TextMeshPro>();
            movement.border = Go("Border", note.transform).Add<SpriteRenderer>();
            var reactions = Go("Reactions", note.transform).Add<NoteReaction>();
            reactions.reactionPrefab = Ui("Reaction", prefabs);
            reactions.reactionPrefab.Add<Image>();
            Text("Count", reactions.reactionPrefab.transform);
            Go("Marker", note.transform);
            return note;
        }

        /// <summary>The creation or update panel of a note: text, preview, shapes, colours, confirm.</summary>
        static T NotePanelObject<T>(string name, Transform canvas, NewNoteSystemManager noteSystem, CameraController cameraController, ColorPickerExampleScript colorPicker, ViewRotationManager rotation) where T : MonoBehaviour
        {
            var panel = Ui(name, canvas, false);
            var preview = Image("Preview", panel.transform);
            var changeShape = Go("ChangeShape", panel.transform).Add<ChangeShape>();
            changeShape.notePreview = preview;
            changeShape.newNoteSystemManager = noteSystem;
            var script = panel.Add<T>();
            Set(script, "newNoteSystemManager", noteSystem);
            Set(script, "changeShape", changeShape);
            Set(script, "colorPicker", colorPicker);
            Set(script, "cameraController", cameraController);
            Set(script, "notePreview", preview);
            var text = Input("Text", panel.transform, rotation, nameof(ViewRotationManager.SetNoteText));
            Set(script, "noteText", text);
            Set(script, "confirmBtn", Button("Confirm", panel.transform, script, "Confirm"));
            Button("Close", panel.transform, script, "ClosePanel");
            ColorButtons(panel.transform, preview, rotation, nameof(ViewRotationManager.SetNoteColor));
            var creator = script as CreatorNote;
            if (creator)
            {
                creator.noteEffect = Go("NoteEffect", panel.transform).Add<NoteEffect>();
                creator.noteEffect.signPoint = (RectTransform)Ui("SignPoint", panel.transform).transform;
                creator.noteEffect.signPointPositions = new List<Vector2> { new Vector2(40, 40), new Vector2(45, 30), new Vector2(50, 40), new Vector2(35, 40), new Vector2(30, 30) };
            }
            for (int i = 0; i < noteSystem.noteShapes.Count; i++)
            {
                var shape = Button("Shape" + i, panel.transform, changeShape, nameof(ChangeShape.ChangeShapeOfNote), i);
                if (creator)
                {
                    shape.onClick.AddPersistentListener(noteSystem, nameof(NewNoteSystemManager.NewShape), i);
                    shape.onClick.AddPersistentListener(creator.noteEffect, nameof(NoteEffect.ChangeSignPointPosition), i);
                }
                else shape.onClick.AddPersistentListener(noteSystem, nameof(NewNoteSystemManager.UpdateShapeBool), true, i);
            }
            if (creator)
            {
                creator.switchAnonym = Ui("Anonymous", panel.transform).Add<SwitchManager>();
                Button("ToggleAnonymous", panel.transform, creator, nameof(CreatorNote.ToggleAnonymous));
            }
            else
            {
                text.onValueChanged.AddPersistentListener(noteSystem, nameof(NewNoteSystemManager.NewText));
                Button("Hide", panel.transform, script, nameof(UpdatorNote.Hide));
            }
            return (T)script;
        }

        /// <summary>The swatches, each recorded for a turn by the setter (SetNoteColor takes the colour, SetSectionColor the preview).</summary>
        static void ColorButtons(Transform parent, Image preview, ViewRotationManager rotation, string setter)
        {
            for (int i = 0; i < NoteColors.Length; i++)
            {
                var swatch = Button("Color" + i, parent).gameObject.Add<SelectClassicColor>();
                swatch.color = NoteColors[i];
                swatch.notePreview = preview;
                swatch.GetComponent<Button>().onClick.AddPersistentListener(swatch, nameof(SelectClassicColor.SetColor));
                swatch.GetComponent<Button>().onClick.AddPersistentListener(rotation, setter, setter == nameof(ViewRotationManager.SetNoteColor) ? (object)NoteColors[i] : preview);
            }
        }

        static NotificationObject NotificationObjectUi(string name, Transform parent, bool active)
        {
            var notification = Ui(name, parent, active, 100, 50).Add<NotificationObject>();
            notification.notifBkgd = (RectTransform)notification.transform;
            notification.openCurve = AnimationCurve.Linear(0, 0, 1, 1);
            notification.notifNumber = Text("Number", Ui("Counter", notification.transform, false).transform);
            notification.notifText = Text("Text", notification.transform);
            notification.titleText = Text("Title", notification.transform);
            notification.localizeEvent = notification.titleText.gameObject.Add<LocalizeStringEvent>();
            notification.icon = Image("Icon", notification.transform);
            notification.colorLine = Image("ColorLine", notification.transform);
            return notification;
        }

        static NotificationOptions Options(NotificationType type, string title)
        {
            var options = ScriptableObject.CreateInstance<NotificationOptions>();
            options.notificationType = type;
            options.titleTag = title;
            options.icon = new Texture2D(4, 4);
            options.color = type == NotificationType.AnonymeNote ? new Color(0.6f, 0.4f, 1) : new Color(0.2f, 0.8f, 0.4f);
            return options;
        }
    }
}
