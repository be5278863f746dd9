/*
 * Carries the brainstorm board and any half-finished editing state across a screen turn. Before
 * the turn, OnOrientationChanged gathers the notes, vote viewers and section properties, parks
 * notes and viewers on objects kept with DontDestroyOnLoad, then hands over to the base class.
 * Afterwards Init must run: SetScripts finds the new scene's managers, RestoreBoard hands the kept
 * objects to them, and the state flags replay the open panel from the values the setters stored.
 * ResetInformation clears the note and section values between uses.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ViewRotationManager : RotationManager
{
    /// <summary>
    /// Each flag replays one panel in Init; several can be set at once, and they replay in Init's
    /// fixed order.
    /// </summary>
    [Header("Brainstorm State")]
    public bool isCreatingNote;
    public bool isUpdatingNote;
    public bool isSelectingVoteSubjects;
    public bool isCreatingVote;
    public bool isUpdatingSection;
    public bool isNoteViewOpen;

    [Header("Selected Note")]
    public string currentSelectedNoteId = "";

    [Header("Selected Section")]
    public string currentSelectedSectionId = "";

    /// <summary>
    /// A cameraSize of 0 means no size was kept, and Init then picks a default from the scene name.
    /// </summary>
    [Header("Camera State")]
    public float cameraSize;
    public Vector3 cameraPosition;

    public Camera camera;
    private CreatorNote _creatorNote;
    private UpdatorNote _updatorNote;
    private ViewManager _viewManager;
    public VoteManager voteManager;
    private SectionManager _sectionManager;
    private ColorConverter _colorConverter;
    private NewNoteSystemManager _newNoteSystemManager;

    [Header("Note Panel")]
    public NoteGestion updateNoteGestion;
    public string noteID;
    public string noteText;
    public Color noteColor;
    public int shapeIndex;
    public bool isAnonymous;

    [Header("section Panel")]
    public SectionProperties sectionProperties;
    public string sectionID;
    public string sectionName;
    public Color sectionColor;

    [Header("Vote panel")]
    public int voteDuration = 60;
    public string voteTitle = "No title";
    public List<string> subjectSelected;
    public VoteType voteType;
    public VoteModelType voteModelType;

    /// <summary>
    /// keptNotes, keptNoteList and keptVoteViewers are the old scene's own collections taken by
    /// reference, not copies; RestoreBoard hands them to the new scene's managers.
    /// </summary>
    [Header("Board kept across a turn")]
    public GameObject keptNotesParent;
    public Dictionary<string, GameObject> keptNotes = new Dictionary<string, GameObject>();
    public List<NewNoteProperties> keptNoteList = new List<NewNoteProperties>();
    public List<VoteViewerManager> keptVoteViewers = new List<VoteViewerManager>();
    public List<SectionProperties> keptSections = new List<SectionProperties>();

    /// <summary>
    /// Must run before RestoreBoard and any replay method, since they use the references found
    /// here; the CreatorNote search includes inactive objects so a hidden panel is still found, and
    /// UpdatorNote is looked up later, in UpdatingNote.
    /// </summary>
    public void SetScripts()
    {
        camera = FindFirstObjectByType<Camera>();
        _viewManager = FindFirstObjectByType<ViewManager>();
        voteManager = FindAnyObjectByType<VoteManager>();
        _sectionManager = FindFirstObjectByType<SectionManager>();
        _colorConverter = FindFirstObjectByType<ColorConverter>();
        _newNoteSystemManager = FindFirstObjectByType<NewNoteSystemManager>();
        _creatorNote = FindFirstObjectByType<CreatorNote>(FindObjectsInactive.Include);
    }

    /// <summary>
    /// The board's notes (taken out of their sections), vote viewers and sections' names and colours
    /// are kept across the turn.
    /// </summary>
    protected override void OnOrientationChanged(ScreenOrientation orientation)
    {
        var noteSystem = FindFirstObjectByType<NewNoteSystemManager>();
        keptNotesParent = noteSystem.notesParent;
        keptNotes = noteSystem.notesDictionary;
        keptNoteList = noteSystem.noteViewManager.noteViewNotesList;
        keptVoteViewers = FindFirstObjectByType<VoteViewerCollector>().managerList;
        // Only section properties are kept, not the SectionObjects; RestoreBoard reapplies names
        // and colours to the sections the new scene has.
        keptSections = FindObjectsByType<SectionObject>(FindObjectsSortMode.None).Select(section => section.sectionProperties).ToList();
        // Notes are moved under notesParent before it is marked, so DontDestroyOnLoad carries them
        // along with it; destroyed or null entries are skipped.
        if (keptNotesParent)
        {
            foreach (var note in keptNotes.Values) if (note) note.transform.SetParent(keptNotesParent.transform);
            DontDestroyOnLoad(keptNotesParent);
        }
        // Each viewer is moved to the scene root first, because DontDestroyOnLoad works on root
        // objects.
        foreach (var viewer in keptVoteViewers)
        {
            viewer.transform.SetParent(null);
            DontDestroyOnLoad(viewer.gameObject);
        }
        // The base call comes last, after everything to be kept is detached and marked.
        base.OnOrientationChanged(orientation);
    }

    /// <summary>
    /// The kept board goes into the new scene, its notes back into the sections under them, and
    /// each section takes its kept name and colour.
    /// </summary>
    void RestoreBoard()
    {
        // Each kept section is replayed as a JSON change holding id and name; a colour is added
        // only when it is non-empty, so an empty colour is never sent.
        foreach (var section in keptSections)
        {
            var changes = new JObject { ["id"] = section.id, ["name"] = section.name };
            if (!string.IsNullOrEmpty(section.color)) changes["color"] = section.color;
            _sectionManager.SectionUpdated(changes.ToString());
        }
        // The manager takes over the kept parent, dictionary and list, so later lookups by note id
        // in UpdatingNote and the vote methods find the kept notes.
        _newNoteSystemManager.notesParent = keptNotesParent;
        _newNoteSystemManager.notesDictionary = keptNotes;
        _newNoteSystemManager.noteViewManager.noteViewNotesList = keptNoteList;
        _newNoteSystemManager.noteViewManager.UpdateNoteViewState();
        // Each note rechecks which section lies under it; destroyed or null entries are skipped.
        foreach (var note in keptNotes.Values) if (note) note.GetComponent<NoteMovement>().CheckRaycastWithSectionObject(false);
        var collector = FindFirstObjectByType<VoteViewerCollector>();
        collector.managerList = keptVoteViewers;
        // Viewers go under the new collector's parent and get the new collector, replacing
        // references to the old scene's one.
        foreach (var viewer in keptVoteViewers)
        {
            viewer.transform.SetParent(collector.parentVoteViewer);
            viewer.SetVoteViewerCollector(collector);
        }
    }

    /// <summary>
    /// Order matters: scripts first, then the board, so the replay steps below can look notes up in
    /// the restored dictionary.
    /// </summary>
    public void Init()
    {
        SetScripts();
        RestoreBoard();

        _creatorNote.cameraController.closeUIView.CloseUI();

        // With more than one ViewRotationManager, only the first whose original flag is false is
        // destroyed, and none if all are original; Destroy takes effect at the end of the frame,
        // so the rest of Init still runs even when that is this object.
        ViewRotationManager[] rotManager = FindObjectsByType<ViewRotationManager>(FindObjectsSortMode.None);
        if (rotManager.Length > 1)
        {
            for (int i = 0; i < rotManager.Length; i++)
            {
                if (!rotManager[i].original)
                {
                    Destroy(rotManager[i].gameObject);
                    break;
                }
            }
        }

        // Default size: 20 in the Brainstorm-View scene, 15 anywhere else.
        if (cameraSize == 0)
        {
            camera.orthographicSize = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Brainstorm-View" ? 20 : 15;
        }
        else
        {
            camera.orthographicSize = cameraSize;
        }
        camera.transform.position = cameraPosition;

        // Replays run in this order: note creation, note update, section update, subject
        // selection, vote creation, then the note view.
        if (isCreatingNote)
        {
            CreatingNote();
        }

        if (isUpdatingNote)
        {
            UpdatingNote();
        }

        if (isUpdatingSection)
        {
            UpdatingSection();
        }

        if (isSelectingVoteSubjects)
        {
            SelectingVoteSubjects();
        }

        if (isCreatingVote)
        {
            CreatingVote();
        }

        if (isNoteViewOpen)
        {
            OpenNoteView();
        }
    }

    public void SetNoteText(string text)
    {
        noteText = text;
    }

    public void SetNoteColor(Color color)
    {
        noteColor = color;
    }

    public void SetNoteAnonymous(bool anonymousState)
    {
        isAnonymous = anonymousState;
    }

    /// <summary>
    /// The text is read once, at call time; later edits in the field are not followed.
    /// </summary>
    public void SetSectionName(TMPro.TMP_InputField sectionText)
    {
        sectionName = sectionText.text;
    }

    public void SetSectionColor(UnityEngine.UI.Image colorImg)
    {
        sectionColor = colorImg.color;
    }

    public void SetVoteTitle(string title)
    {
        voteTitle = title;
    }

    public void SetVoteDuration(int duration)
    {
        voteDuration = duration;
    }

    public void SetVoteType(VoteType type)
    {
        voteType = type;
    }

    public void SetVoteModelType(VoteModelType modelType)
    {
        voteModelType = modelType;
    }

    /// <summary>
    /// Refills the creation panel from the kept values; the same shapeIndex drives both the note
    /// shape and its sign point.
    /// </summary>
    private void CreatingNote()
    {
        _creatorNote.noteText.text = noteText;
        _creatorNote.notePreview.color = noteColor;
        _creatorNote.changeShape.ChangeShapeOfNote(shapeIndex);
        _creatorNote.noteEffect.ChangeSignPointPosition(shapeIndex);
        _creatorNote.switchAnonym.isOn = isAnonymous;
        _creatorNote.TogglePanelVisibility();
    }

    /// <summary>
    /// If noteID isn't in the restored dictionary, a NoteGestion already held in updateNoteGestion
    /// is used instead; with none, nothing is reopened.
    /// </summary>
    private void UpdatingNote()
    {
        if (_newNoteSystemManager.notesDictionary.TryGetValue(noteID, out var noteObject))
        {
            updateNoteGestion = noteObject.GetComponent<NoteGestion>();
            _newNoteSystemManager.ResetNote(false);
            _newNoteSystemManager.SetUpdateNote(noteObject, updateNoteGestion);
        }

        if (!updateNoteGestion) return;
        _updatorNote = FindFirstObjectByType<UpdatorNote>(FindObjectsInactive.Include);
        _updatorNote.noteText.text = noteText;
        _updatorNote.notePreview.color = noteColor;
        _updatorNote.changeShape.ChangeShapeOfNote(shapeIndex);
        _updatorNote.TogglePanelVisibility();

        // Only values that differ from the note's stored ones are applied, and colour is compared
        // as the string ColorConverter makes; e.g. a kept shapeIndex 2 against a stored 0 calls
        // NewShape(2).
        if (updateNoteGestion.note.text != noteText)
        {
            _newNoteSystemManager.NewText(noteText);
        }
        if (updateNoteGestion.note.color != _colorConverter.ColorToString(noteColor))
        {
            _newNoteSystemManager.NewColor(_updatorNote.notePreview);
        }
        if (updateNoteGestion.note.shapeIndex != shapeIndex)
        {
            _newNoteSystemManager.NewShape(shapeIndex);
        }
    }

    /// <summary>
    /// The panel name and colour are written and applied even when no section matches
    /// sectionProperties.id; _sectionManager.instance then keeps whatever object it held before.
    /// </summary>
    private void UpdatingSection()
    {
        // Recherche du SectionObject ayant le sectionProperties.id passé voir la method SetUpdateSection
        var sectionObjects = FindObjectsByType<SectionObject>(FindObjectsSortMode.None);
        foreach (var section in sectionObjects)
        {
            if (section.sectionProperties.id == sectionProperties.id)
            {
                // Assigner l'objet trouvé à `_sectionManager.instance`
                _sectionManager.instance = section.gameObject;

                //Lancé les events necessaire pour correctement changée le Nom et la Couleur de la section voulue
                _sectionManager.ActiveSectionVariable();
                _sectionManager.modifySectionPanel.SetActive(true);
                break;
            }
        }

        _sectionManager.sectionTextPanel.text = sectionName;
        _sectionManager.NewName(_sectionManager.sectionTextPanel.textComponent.GetComponent<TMPro.TextMeshProUGUI>());
        _sectionManager.sectionImagePanel.color = sectionColor;
        _sectionManager.NewColor(_sectionManager.sectionImagePanel);
    }

    /// <summary>
    /// Camera interaction stays off while subjects are picked.
    /// </summary>
    private void SelectingVoteSubjects()
    {
        _creatorNote.cameraController.SetCanInteract(false);

        // The reset clears the list this turn restores from.
        var subjects = new List<string>(subjectSelected);
        voteManager.Reset();

        voteManager.subjectSelector.ToggleSelectSubject(true);

        voteManager.voteTool.isVisible = true;
        voteManager.voteTool.ToggleVisibleVoteTool();
        voteManager.voteTool.SetStateAnimationMenuBar(true);

        // Ids missing from the dictionary are skipped; each found note is marked selected with a
        // half-transparent border and added to the selector.
        foreach (string note in subjects)
        {
            if (_newNoteSystemManager.notesDictionary.TryGetValue(note, out var objectNote)) 
            {
                NoteMovement noteMovement = objectNote.GetComponent<NoteMovement>();
                noteMovement.SetSelectSubject(true);
                noteMovement.SetAlphaBorder(0.5f);
                voteManager.subjectSelector.AddNoteSelected(objectNote.GetComponent<NoteGestion>());
            }
        }     
    }

    /// <summary>
    /// Replays the subjects as SelectingVoteSubjects does but with an invisible border, turns the
    /// selection into subjects, then refills the model picker from the kept settings.
    /// </summary>
    private void CreatingVote()
    {
        var subjects = new List<string>(subjectSelected);
        voteManager.Reset();

        foreach (string note in subjects)
        {
            if (_newNoteSystemManager.notesDictionary.TryGetValue(note, out var objectNote))
            {
                NoteMovement noteMovement = objectNote.GetComponent<NoteMovement>();
                noteMovement.SetSelectSubject(true);
                noteMovement.SetAlphaBorder(0f);
                voteManager.subjectSelector.AddNoteSelected(objectNote.GetComponent<NoteGestion>());
            }
        }

        voteManager.subjectSelector.SetSubjectsFromSelection();

        voteManager.modelPicker.titleInput.text = voteTitle;
        // YN has no model object of its own in this lookup and uses the POID_TOP entry, while
        // ChangeModel still receives YN itself.
        GameObject modelObj = voteManager.modelPicker.models[voteModelType == VoteModelType.YN ? (int) VoteModelType.POID_TOP : (int) voteModelType];
        var currentModel = modelObj.GetComponent<Model>();
        currentModel.SelectModel();
        voteManager.modelPicker.ChangeModel(currentModel.modelImage, voteModelType);
        voteManager.modelPicker.UnselectButtons(modelObj);
        // Only 60 maps to option 0; any other duration, say 120, selects option 1.
        // SetValueWithoutNotify keeps the dropdown's change listeners from firing.
        voteManager.modelPicker.TimerDd.SetValueWithoutNotify(voteDuration == 60 ? 0 : 1);
        voteManager.modelPicker.TimerDd.RefreshShownValue();
        // OBO selects option 0, and every other type selects option 1.
        voteManager.modelPicker.TypeDd.SetValueWithoutNotify(voteType == VoteType.OBO ? 0 : 1);
        voteManager.modelPicker.TypeDd.RefreshShownValue();

        voteManager.votePhase.ShowModelPicker();

        voteManager.voteManagerData.SetIdVoteViewer(-1);
    }

    private void OpenNoteView()
    {
       _newNoteSystemManager.noteViewManager.flexibleAnimationController.ToggleAnimation();
       _newNoteSystemManager.noteViewManager.UpdateNoteViewState();
    }

    /// <summary>
    /// Clears only the note and section values; noteID, the state flags, the camera state and the
    /// vote settings keep theirs.
    /// </summary>
    public void ResetInformation()
    {
        currentSelectedNoteId = "";
        noteText = "";
        noteColor = Color.white;
        shapeIndex = 0;
        isAnonymous = false;

        currentSelectedSectionId = "";
        sectionName = "";
        sectionColor = Color.white;
    }

    /// <summary>
    /// Calls the base handler directly, skipping the board keeping that OnOrientationChanged does.
    /// </summary>
    public void CallOnOrientationChanged(ScreenOrientation orientation)
    {
        base.OnOrientationChanged(orientation);
    }
}
