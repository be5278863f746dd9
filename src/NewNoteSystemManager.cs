/*
 * Keeps the sticky notes of a brainstorm board in step between this user and the server. Local
 * edits are gathered in localNoteProperties and the change flags, then ConfirmNote builds the note
 * data and sends it through ws.CreateRequest, with an undo snapshot for updates. Notes from the
 * server go through receivedNoteProperties and receivedNoteToUpdate: SetNewNoteProperties then
 * CreateNote(true) builds one, and CheckIfNoteExists then SetNotePropertiesFromUpdate or HideNote
 * changes or removes one. noteText and noteName are shared references that TMPDistribution points
 * at one note's text objects, so it must run on a note before its text or colours are written.
 * ResetNote clears the local or received side after each operation.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Michsky.UI.ModernUIPack;
using TMPro;
using System.Collections.Generic;
using System.Collections;

public class NewNoteSystemManager : MonoBehaviour
{
    //////////////////////////////////////////////////////

    [SerializeField] private WS_ViewBrainstorm ws;
    public GameManager gameManager;
    public NoteReaction noteReaction;
    [SerializeField] private ColorConverter colorConverter;
    public List<Sprite> noteShapes = new();
    public List<Sprite> noteReactions = new();
    /// <summary>
    /// localNoteProperties is the note this user is creating or editing, and receivedNoteProperties
    /// is the one arriving from the server. ResetNote clears each side on its own.
    /// </summary>
    public NewNoteProperties localNoteProperties, receivedNoteProperties;
    [SerializeField] private MultipleNoteSelectionManager multipleNoteSelectionManager;
    [SerializeField] private MultipleNoteMovementManager multipleNoteMovementManager;
    public NoteViewManager noteViewManager;
    /// <summary>
    /// Maps a note id to its object. CreateNote(true) adds entries only for visible notes, and
    /// HideNote removes them, so a hidden note has no entry.
    /// </summary>
    public Dictionary<string, GameObject> notesDictionary = new();
    public SectionManager sectionManager;
    private Camera cam;
    [SerializeField] private GameObject notePrefab;
    /// <summary>
    /// notesParent is created on demand in CreateNote. localNoteToUpdate is set by SetUpdateNote,
    /// and receivedNoteToUpdate is set by CheckIfNoteExists.
    /// </summary>
    public GameObject notesParent,localNoteToUpdate, receivedNoteToUpdate;
    /// <summary>
    /// The New* setters and UpdateShapeBool raise these flags. ConfirmNote reads them to decide on
    /// an undo entry and a send, and UpdateNote reads them to choose the keys it writes.
    /// ResetNote(false) clears them.
    /// </summary>
    private bool textChanged, colorChanged, shapeChanged, positionChanged, isAnonymeChanged;
    /// <summary>
    /// The shader property id is looked up once, so each SetColor call on a note material skips the
    /// name lookup.
    /// </summary>
    private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");

    //////////////////////////////////////////////////////

    [Header("Panel")]
    [SerializeField] public NotePanel notePanel;

    public ViewManager viewManager;

    //////////////////////////////////////////////////////

    [Header("NOTE TMP")]
    public TextMeshPro noteText;
    /// <summary>
    /// noteName and noteText point at the text objects of whichever note TMPDistribution last
    /// scanned, not at a fixed note.
    /// </summary>
    public TextMeshPro noteName;
    TextMeshPro[] listTextNote;

    //////////////////////////////////////////////////////

    void Start()
    {
        // Called before anything else so that localNoteProperties is a fresh object and every
        // change flag is false before any input arrives.
        ResetNote(false);
        // The camera is cached for CreateNote, which places a new local note at the camera's x and
        // y.
        cam = Camera.main;
        gameManager = FindFirstObjectByType<GameManager>();
        sectionManager = FindFirstObjectByType<SectionManager>();
        StartCoroutine(IsThereANote());

    }

    //////////////////////////////////////////////////////

    IEnumerator IsThereANote()
    {
        // Checks once per frame, after rendering, until the first note object is registered. It
        // then enables the vote tool button from the user's role and stops. If no note ever
        // arrives, it keeps checking.
        bool noteFound = false;

        while(!noteFound)
        {
            yield return new WaitForEndOfFrame();
            if(notesDictionary.Count > 0)
            {
                viewManager.toolBarManager.SetInteractOpenVoteToolBtn(gameManager.userRole.vote);
                noteFound = true;
            }
        }
    }


    //////////////////////////////////////////////////////
    
    // Modifie la position local de la nouvelle 
    public void NewPosition(Vector3 position, bool notePicked)
    {
        //Enleve tous les charactères apres 2 chiffres après la virgule
        Vector3 newPosition = new Vector3((float)System.Math.Round(position.x, 2), (float)System.Math.Round(position.y, 2), position.z);
        // x and y are kept to two decimals, so 3.14159 becomes 3.14, while z is kept as given.
        localNoteProperties.position = newPosition;
        localNoteProperties.isPicked = notePicked;
        // This flag sends UpdateNote down its early-return position branch, which skips text,
        // colour, shape and anonymity.
        positionChanged = true;
    }

    // The section a moved note is sent with, next to its position in that section
    public void NewParent(string parentId)
    {
        // No change flag is raised here, so a new parent alone triggers no send. The parent only
        // goes out through the position branch of UpdateNote.
        localNoteProperties.parentId = parentId;
    }

    // Modifie le texte de la nouvelle 
    public void NewText(string text)
    {
        // Setting the same text again returns before the flag, so it causes no update message.
        if(localNoteProperties.text == text) return;
        localNoteProperties.text = text;
        textChanged = true;

    }

    // Modifie la couleur de la nouvelle 
    public void NewColor(Image imageColor)
    {
        // Colours are compared in their string form. A matching colour returns before the text and
        // name colours are derived, and those two are always recomputed from the background colour
        // together with it.
        if(localNoteProperties.color == colorConverter.ColorToString(imageColor.color)) return;
        localNoteProperties.color = colorConverter.ColorToString(imageColor.color);
        localNoteProperties.textColor = colorConverter.ColorToString(colorConverter.ChangeTextColor(imageColor.color));
        localNoteProperties.creatorNameColor = colorConverter.ColorToString(colorConverter.ChangeNameColor(imageColor.color));
        colorChanged = true;
    }

        // Modifie l'etat anonyme de la nouvelle 
    public void NewAnonymeState(SwitchManager anonymeToggle)
    {
        // The flag is set when the switch differs from the note, to anonymous or back to named.
        isAnonymeChanged = localNoteProperties.isAnonymous != anonymeToggle.isOn;
        // The flag is recomputed from the last stored value on every call, so it reflects only the
        // most recent call.
        localNoteProperties.isAnonymous = anonymeToggle.isOn;
    }

    /// <summary>
    /// Stores the index for the note and for the rotation manager, but raises no flag.
    /// UpdateShapeBool is the path that marks a shape change.
    /// </summary>
    public void NewShape(int shapeIndex)
    {
        localNoteProperties.shapeIndex = shapeIndex;
        viewManager.viewRotationManager.shapeIndex = shapeIndex;
    }

    public void UpdateShapeBool(bool shapeUpdated, int shapeIndex)
    {
        shapeChanged = shapeUpdated;
        // When shapeUpdated is false, neither the note's index nor the rotation manager's index
        // changes.
        if(shapeChanged) NewShape(shapeIndex);
    }

    // Cette fonction confirme la note soit la creation ou la mise a jour de la note
    public void ConfirmNote(string state)
    {
        // state peux etre create, update
        switch (state)
        {
            case "create":
                // With false, CreateNote only fills in the id, the spawn position, the creator
                // name and visibility. No object is instantiated on this path.
                CreateNote(false);
                // A named note is sent as "new note" with the full properties JSON. An anonymous
                // note is wrapped in a notification object whose type is AnonymeNote.
                if(!localNoteProperties.isAnonymous) SendNote("new note" ,JsonUtility.ToJson(localNoteProperties));
                else
                {
                    JObject jsonObject = new();
                    jsonObject["type"] = (int)NotificationType.AnonymeNote;
                    // The properties JSON is stored as a string value, so it ends up encoded twice
                    // inside the outer object.
                    jsonObject["data"] = JsonUtility.ToJson(localNoteProperties);
                    SendNote("new notification", jsonObject.ToString());
                }
                break;

            case "update":
                // The note as it was is kept for undo.
                if(textChanged || colorChanged || shapeChanged || positionChanged || isAnonymeChanged)
                    FindFirstObjectByType<Undo_Redo>().SetUndoList(new UndoRedoProperties { action = "update note", gameObject = localNoteToUpdate, noteProperties = GetNewNoteProperties(localNoteToUpdate.GetComponent<NoteGestion>().note) });
                // This runs after the undo snapshot because UpdateNote replaces the note's
                // NoteGestion.note with localNoteProperties. It runs even when no flag is set,
                // which still refreshes the list and resets the rotation manager.
                string properties = UpdateNote();
                // Only sent when a flag is raised; with no change, the built JSON holding just the
                // id is discarded.
                if(textChanged || colorChanged || shapeChanged || positionChanged || isAnonymeChanged)
                    SendNote("update note", properties);
                break;
            
            default:
                // An unknown state is only logged, and the reset below still clears the local
                // edit.
                Debug.Log("cant confirm the note state :" + state);
                UserLogManager.Instance.AddLog("State not recognized : " + state);
                break;
        }

        // Runs for every state, clearing the local properties, the target note and all five flags.
        ResetNote(false);
    }

    // Cette fonction Créer et Instancie la note en fonction des informations reçu
    public void CreateNote(bool receiveNote)
    {
        if(!receiveNote)
        {
            // CreateNote(true) and HideNote(true) compare the part of a note id before '#' with
            // idMember, so this ties the note to its creator.
            localNoteProperties.id = gameManager.idMember;
            // A camera at (4.567, -1.234, -10) gives the spawn position (4.57, -1.23, 0).
            localNoteProperties.position = new Vector3((float)System.Math.Round(cam.transform.position.x, 2), (float)System.Math.Round(cam.transform.position.y, 2), 0f);
            // An anonymous note keeps whatever creatorName it already had; the received path later
            // replaces it with "Anonymous".
            if(!localNoteProperties.isAnonymous) localNoteProperties.creatorName = gameManager.userName;
            localNoteProperties.isVisible = true;
        }

        else
        {
            if(!notesParent) notesParent = new GameObject("--- NOTES ---");

            bool isNew = true;
            // A linear scan that only decides whether this id is already listed in the note view.
            foreach (var note in noteViewManager.noteViewNotesList)
            {
                if (note.id == receivedNoteProperties.id)
                {
                    isNew = false;
                    break;
                }
            }

            // Creer un array qui separe l'id en 2, par le #. Le premier element est l'id, le deuxieme la version.
            string[] separatedId = receivedNoteProperties.id.Split('#');

            // A note is listed when it is visible. A hidden note is listed only when it is new and
            // this user is its creator or holds the first brainstorm role. For example, hidden
            // "abc#2" arriving at member "abc" is listed but gets no object.
            if(receivedNoteProperties.isVisible || (isNew && (separatedId[0] == gameManager.idMember || gameManager.userRole == gameManager.viewBrainstormManager.brainstormRoles[0])))
                noteViewManager.noteViewNotesList.Add(receivedNoteProperties);

            // Hidden notes stop here, with no object and no dictionary entry.
            if(!receivedNoteProperties.isVisible) return;

            GameObject newNote = Instantiate(notePrefab, notesParent.transform);
            // The note holds the receivedNoteProperties object itself. ResetNote(true) later
            // assigns a new object to the field rather than changing this one, so the note keeps
            // its data.
            newNote.GetComponent<NoteGestion>().note = receivedNoteProperties;
            noteViewManager.UpdateNoteViewState();
            // The indexer overwrites an existing entry for the same id instead of throwing.
            notesDictionary[receivedNoteProperties.id] = newNote;
            // The first notes parent also becomes the default parent for multiple selection.
            if(!multipleNoteSelectionManager.defaultNoteParent) multipleNoteSelectionManager.defaultNoteParent = notesParent;
            newNote.transform.localPosition = receivedNoteProperties.position;
            // The int overload of Random.Range excludes its maximum, so the tilt is a whole number
            // from -5 to 4 degrees.
            newNote.transform.Rotate(0, 0, Random.Range(-5, 5));
            // Must come before the noteText and noteName writes below, so they land on this note's
            // text objects.
            TMPDistribution(newNote); 
            newNote.GetComponent<SpriteRenderer>().color = colorConverter.StringToColor(receivedNoteProperties.color);
            newNote.GetComponent<SpriteRenderer>().material.color = colorConverter.StringToColor(receivedNoteProperties.color);
            // The colour is set on the renderer, on its material and as the emission colour.
            newNote.GetComponent<SpriteRenderer>().material.SetColor(EmissionColor, colorConverter.StringToColor(receivedNoteProperties.color));
            ChangeNoteShape(newNote, receivedNoteProperties.shapeIndex);
            noteText.text = receivedNoteProperties.text;
            if(!receivedNoteProperties.isAnonymous) noteName.text = receivedNoteProperties.creatorName;
            else
            {
                // The stored properties are overwritten too, so the note list shows "Anonymous"
                // rather than an empty name.
                receivedNoteProperties.creatorName = "Anonymous";
                noteName.text = "Anonymous";
            }
            noteText.color = colorConverter.StringToColor(receivedNoteProperties.textColor);
            noteName.color = colorConverter.StringToColor(receivedNoteProperties.creatorNameColor);

            // A note with a parent id is moved into that section. Otherwise NoteMovement raycasts
            // for a section under the note and updates the membership of the current and switching
            // sections.
            if(receivedNoteProperties.parentId != string.Empty) CheckIfParentExists(newNote, receivedNoteProperties.parentId);
            else
            {
                NoteMovement noteMovement = newNote.GetComponent<NoteMovement>();
                noteMovement.CheckRaycastWithSectionObject(false);
                if(noteMovement.actualSectionObject) noteMovement.actualSectionObject.CheckAddOrRemoveObject(false);
                if(noteMovement.switchingSectionObject) 
                {
                    noteMovement.switchingSectionObject.CheckAddOrRemoveObject(false);
                    noteMovement.switchingSectionObject = null;
                }
            }

            // The collider is added after the shape sprite is set, so Unity builds its outline
            // from the current sprite. isTrigger makes it report overlaps without blocking other
            // colliders.
            newNote.AddComponent<PolygonCollider2D>();
            newNote.GetComponent<PolygonCollider2D>().isTrigger = true;

            // Child 5 of the prefab is deactivated on every received note.
            if(newNote.transform.GetChild(5).gameObject.activeSelf) newNote.transform.GetChild(5).gameObject.SetActive(false);

            if(receivedNoteProperties.reactionListWrapper.reactionList.Count > 0)
            {
                // Reactions are rebuilt only when the list has entries. If the note has no
                // NoteReaction child, the loop returns and ends CreateNote.
                noteReaction = newNote.GetComponentInChildren<NoteReaction>();

                for (int i = 0; i < receivedNoteProperties.reactionListWrapper.reactionList.Count; i++)
                {
                    if(noteReaction == null) return;
                    // reactionIndex selects a sprite from noteReactions, so an index outside that
                    // list throws.
                    noteReaction.NewLocalReaction(noteReactions[receivedNoteProperties.reactionListWrapper.reactionList[i].reactionIndex], receivedNoteProperties.reactionListWrapper.reactionList[i].usersId, true);
                }
            } 
        }
    }

    // Cette fonction met à jour la note existante en fonction des nouvelles informations
    public string UpdateNote()
    {
        JObject jsonObject = new();
        jsonObject["id"] = localNoteProperties.id;

        // Points noteText and noteName at the edited note before any branch writes to them.
        TMPDistribution(localNoteToUpdate);  
        
        
        // A position change returns here with only id, position, isPicked and parentId. Text, colour, shape
        // and anonymity branches, the list refresh and the rotation-manager reset do not run on
        // this path.
        if(positionChanged)
        {
            // The position is taken from the transform, not from localNoteProperties. x and y are
            // rounded to two decimals and z is kept as is.
            jsonObject["position"] = new JObject
            {
                ["x"] = (float)System.Math.Round(localNoteToUpdate.transform.localPosition.x, 2),
                ["y"] = (float)System.Math.Round(localNoteToUpdate.transform.localPosition.y, 2),
                ["z"] = localNoteToUpdate.transform.localPosition.z
            };
            // The unrounded transform position replaces the stored value.
            localNoteProperties.position = localNoteToUpdate.transform.localPosition;
            jsonObject["isPicked"] = localNoteProperties.isPicked;
            jsonObject["parentId"] = localNoteProperties.parentId;

            return jsonObject.ToString();
        }

        // Text goes both into the JSON and onto the note's text object, so the local view changes
        // without waiting for the server.
        if (textChanged)
        {
            jsonObject["text"] = localNoteProperties.text;
            noteText.text = localNoteProperties.text;
        }

        // All three colours are sent together, because NewColor derives the text and name colours
        // from the background colour.
        if (colorChanged)
        {
            jsonObject["color"] = localNoteProperties.color;
            jsonObject["textColor"] = localNoteProperties.textColor;
            jsonObject["creatorNameColor"] = localNoteProperties.creatorNameColor;
            localNoteToUpdate.GetComponent<SpriteRenderer>().color = colorConverter.StringToColor(localNoteProperties.color);
            localNoteToUpdate.GetComponent<SpriteRenderer>().material.color = colorConverter.StringToColor(localNoteProperties.color);

            localNoteToUpdate.GetComponent<SpriteRenderer>().material.SetColor(EmissionColor, colorConverter.StringToColor(localNoteProperties.color));
            noteText.color = colorConverter.StringToColor(localNoteProperties.textColor);
            noteName.color = colorConverter.StringToColor(localNoteProperties.creatorNameColor);
        }
        if (shapeChanged)
        {
            jsonObject["shapeIndex"] = localNoteProperties.shapeIndex;
            ChangeNoteShape(localNoteToUpdate, localNoteProperties.shapeIndex);          
        }

        if(isAnonymeChanged)
        {
            // Only the flag is sent; the shown creator name is not changed here.
            jsonObject["isAnonymous"] = localNoteProperties.isAnonymous;
        }

        // Met à jour la liste des notes et la vue des notes
        noteViewManager.UpdateNoteInList(localNoteProperties);
        // The list is refreshed from localNoteProperties before that object is handed to the note
        // below.
        noteViewManager.UpdateNoteViewState();
        // The note now holds localNoteProperties itself. ResetNote(false) then assigns a new
        // object, so the note keeps these values.
        localNoteToUpdate.GetComponent<NoteGestion>().note = localNoteProperties;
        
        viewManager.viewRotationManager.isUpdatingNote = false;
        // Runs only on the non-position path, since the position branch returns earlier.
        viewManager.viewRotationManager.ResetInformation();

        // The JSON holds the id plus the changed keys. A colour-only change gives id, color,
        // textColor and creatorNameColor.
        return jsonObject.ToString();
    }

    // Cette fonction minimise (cache) la note en fonction des nouvelles informations
    public void HideNote(bool receiveNote)
    {
        // Si on cache une note local, supprime la note du dictionnaire, met a false visible et crée un jsonObject pour l'envoyer au serveur
        if(!receiveNote)
        {
            // For a note inside a section, the section manager is given the section's id and the
            // note's id before the note goes.
            if(localNoteProperties.parentId != string.Empty) sectionManager.GetSectionByID(localNoteProperties.parentId, localNoteProperties.id);
            JObject jsonObject = new();
            jsonObject["id"] = localNoteProperties.id;
            jsonObject["isVisible"] = false;
            // The note is marked hidden before both list calls, so they see it as hidden.
            localNoteProperties.isVisible = false;
            noteViewManager.UpdateOptionsFromServer(localNoteProperties);
            noteViewManager.UpdateNoteInList(localNoteProperties);

            // Removing the entry means later updates for this id no longer find an object.
            notesDictionary.Remove(localNoteProperties.id);

            // A multi-selected note is taken out of the selection and collision lists before
            // Destroy, so those lists hold no destroyed object.
            if(localNoteToUpdate.GetComponent<NoteMovement>().noteMultiSelected)
            {
                multipleNoteSelectionManager.RemoveNoteFromSelectedList(localNoteToUpdate);
                multipleNoteSelectionManager.CheckListCount();

                if(multipleNoteMovementManager.collidingObjects.Contains(localNoteToUpdate))
                    multipleNoteMovementManager.collidingObjects.Remove(localNoteToUpdate);

            }

            // The hide message carries only the id and isVisible set to false.
            SendNote("hide note", jsonObject.ToString());
            Destroy(localNoteToUpdate);
        }

        else
        {
            // Relies on CheckIfNoteExists having set receivedNoteToUpdate for this id.
            NoteGestion noteGestion = receivedNoteToUpdate.GetComponent<NoteGestion>();
            string[] separatedId = noteGestion.note.id.Split("#");

            noteGestion.note.isVisible = false;

            // Other members without the first role drop the note from their list. The creator and
            // that role keep it listed as hidden and refresh its options.
            if(gameManager.idMember != separatedId[0] && gameManager.userRole != gameManager.viewBrainstormManager.brainstormRoles[0]) noteViewManager.RemoveNoteInList(noteGestion.note);
            else noteViewManager.UpdateOptionsFromServer(noteGestion.note);

            if(receivedNoteToUpdate.GetComponent<NoteMovement>().noteMultiSelected)
            {
                multipleNoteSelectionManager.RemoveNoteFromSelectedList(receivedNoteToUpdate);
                multipleNoteSelectionManager.CheckListCount();

                if(multipleNoteMovementManager.collidingObjects.Contains(receivedNoteToUpdate))
                    multipleNoteMovementManager.collidingObjects.Remove(receivedNoteToUpdate);

            }

            notesDictionary.Remove(noteGestion.note.id);
            Destroy(receivedNoteToUpdate);
        }
    }


    //////////////////////////////////////////////////////

    // Verifie si la note existe deja
    public void CheckIfNoteExists(string noteProperties)
    {   
        // The whole JSON is parsed, but only the id is used. When no object has that id,
        // receivedNoteToUpdate keeps its previous value.
        NewNoteProperties newNoteProperties = JsonUtility.FromJson<NewNoteProperties>(noteProperties);
        if(notesDictionary.TryGetValue(newNoteProperties.id, out GameObject note))
        {
            receivedNoteToUpdate = note;
            TMPDistribution(receivedNoteToUpdate);
        }
    }


    /// <summary>
    /// Applies a partial update: only the keys present in the JSON are written, to both the
    /// properties object and the note's NoteGestion.note. With false it edits localNoteToUpdate,
    /// and with true it edits receivedNoteToUpdate.
    /// </summary>
    public void SetNotePropertiesFromUpdate(string updateProperties, bool receivedNote)
    {
        // JObject.Parse throws on text that is not a JSON object.
        JObject newProperties = JObject.Parse(updateProperties);
        if(!receivedNote)
        {
            NoteGestion noteGestion = localNoteToUpdate.GetComponent<NoteGestion>();
            NoteMovement noteMovement = localNoteToUpdate.GetComponent<NoteMovement>();
            // Must precede the text and colour keys below, which write through noteText and
            // noteName.
            TMPDistribution(localNoteToUpdate);

            if(newProperties.TryGetValue("id", out var id))
            {
                localNoteProperties.id = id.ToString();
                noteGestion.note.id = localNoteProperties.id;
            }

            if(newProperties.TryGetValue("position", out var position))
            {
                localNoteProperties.position = new Vector3(
                    position.Value<float>("x"),
                    position.Value<float>("y"),
                    position.Value<float>("z")
                );
                localNoteToUpdate.transform.localPosition = localNoteProperties.position;
                noteGestion.note.position = localNoteProperties.position;
                // NoteMovement is given the new z as well, alongside the transform and stored
                // position.
                noteMovement.actualZAxis = localNoteProperties.position.z;
            }

            if(newProperties.TryGetValue("color", out var color))
            {
                localNoteProperties.color = color.ToString();
                localNoteToUpdate.GetComponent<SpriteRenderer>().color = colorConverter.StringToColor(localNoteProperties.color);
                localNoteToUpdate.GetComponent<SpriteRenderer>().material.color = colorConverter.StringToColor(localNoteProperties.color);
                localNoteToUpdate.GetComponent<SpriteRenderer>().material.SetColor(EmissionColor, colorConverter.StringToColor(localNoteProperties.color));
                noteGestion.note.color = localNoteProperties.color;
            }

            if(newProperties.TryGetValue("text", out var text))
            {
                localNoteProperties.text = text.ToString();
                noteText.text = localNoteProperties.text;
                noteGestion.note.text = localNoteProperties.text;
            }

            if(newProperties.TryGetValue("shapeIndex", out var shapeIndex))
            {
                localNoteProperties.shapeIndex = shapeIndex.ToObject<int>();
                noteGestion.note.shapeIndex = shapeIndex.ToObject<int>();
                ChangeNoteShape(localNoteToUpdate, localNoteProperties.shapeIndex);
            }

            if(newProperties.TryGetValue("textColor", out var textColor))
            {
                localNoteProperties.textColor = textColor.ToString();
                noteText.color = colorConverter.StringToColor(localNoteProperties.textColor);
                noteGestion.note.textColor = localNoteProperties.textColor;
            }

            if(newProperties.TryGetValue("creatorNameColor", out var creatorNameColor))
            {
                localNoteProperties.creatorNameColor = creatorNameColor.ToString();
                noteName.color = colorConverter.StringToColor(localNoteProperties.creatorNameColor);
                noteGestion.note.creatorNameColor = localNoteProperties.creatorNameColor;
            }

            if(newProperties.TryGetValue("isPicked", out var isPicked))
            {
                localNoteProperties.isPicked = isPicked.ToObject<bool>();
                noteGestion.note.isPicked = localNoteProperties.isPicked;
            }

            if (newProperties.TryGetValue("isAnonymous", out var isAnonymous))
            {
                localNoteProperties.isAnonymous = isAnonymous.ToObject<bool>();
                noteGestion.note.isAnonymous = localNoteProperties.isAnonymous;
            }

            if(newProperties.TryGetValue("parentId", out var parentId))
            {
                localNoteProperties.parentId = parentId.ToString();
                noteGestion.note.parentId = localNoteProperties.parentId;
                // An empty parentId means the note is not in a section. SetParent with false keeps
                // the local position values, which are now relative to notesParent.
                noteMovement.noteInSection = parentId.ToString() != string.Empty;
                if(noteMovement.noteInSection) CheckIfParentExists(localNoteToUpdate, localNoteProperties.parentId);
                else localNoteToUpdate.transform.SetParent(notesParent.transform, false);
            }

            if(newProperties.TryGetValue("reactionListWrapper", out var reactionList))
            {
                // On the local side, the reaction list replaces only localNoteProperties' list.
                // The note's own data and its reaction row are left as they are.
                localNoteProperties.reactionListWrapper = JsonUtility.FromJson<ReactionWrapper>(reactionList.ToString());
            }
        }

        else
        {
            NoteGestion noteGestion = receivedNoteToUpdate.GetComponent<NoteGestion>();
            NoteMovement noteMovement = receivedNoteToUpdate.GetComponent<NoteMovement>();
            TMPDistribution(receivedNoteToUpdate);

            if(newProperties.TryGetValue("id", out var id))
            {
                receivedNoteProperties.id = id.ToString();
                noteGestion.note.id = receivedNoteProperties.id;
            }

            if(newProperties.TryGetValue("position", out var position))
            {
                receivedNoteProperties.position = new Vector3(
                    position.Value<float>("x"),
                    position.Value<float>("y"),
                    position.Value<float>("z")
                );
                receivedNoteToUpdate.transform.localPosition = receivedNoteProperties.position;
                Debug.Log("position en 2 : " + receivedNoteToUpdate.transform.localPosition);
                Debug.Log("position en 3: " + receivedNoteToUpdate.transform.position);
                noteGestion.note.position = receivedNoteProperties.position;
                // NoteMovement's z is read straight from the JSON, matching the stored position.
                noteMovement.actualZAxis = position.Value<float>("z");
            }

            if(newProperties.TryGetValue("color", out var color))
            {
                receivedNoteProperties.color = color.ToString();
                receivedNoteToUpdate.GetComponent<SpriteRenderer>().color = colorConverter.StringToColor(receivedNoteProperties.color);
                receivedNoteToUpdate.GetComponent<SpriteRenderer>().material.color = colorConverter.StringToColor(receivedNoteProperties.color);
                receivedNoteToUpdate.GetComponent<SpriteRenderer>().material.SetColor(EmissionColor, colorConverter.StringToColor(receivedNoteProperties.color));
                noteGestion.note.color = receivedNoteProperties.color;
            }

            if(newProperties.TryGetValue("text", out var text))
            {
                receivedNoteProperties.text = text.ToString();
                noteText.text = receivedNoteProperties.text;
                noteGestion.note.text = receivedNoteProperties.text;
            }

            if(newProperties.TryGetValue("textColor", out var textColor))
            {
                receivedNoteProperties.textColor = textColor.ToString();
                noteText.color = colorConverter.StringToColor(receivedNoteProperties.textColor);
                noteGestion.note.textColor = receivedNoteProperties.textColor;
            }

            if(newProperties.TryGetValue("creatorNameColor", out var creatorNameColor))
            {
                receivedNoteProperties.creatorNameColor = creatorNameColor.ToString();
                noteName.color = colorConverter.StringToColor(receivedNoteProperties.creatorNameColor);
                noteGestion.note.creatorNameColor = receivedNoteProperties.creatorNameColor;
            }

            if(newProperties.TryGetValue("shapeIndex", out var shape))
            {
                receivedNoteProperties.shapeIndex = shape.ToObject<int>();
                noteGestion.note.shapeIndex = shape.ToObject<int>();
                ChangeNoteShape(receivedNoteToUpdate, receivedNoteProperties.shapeIndex);
            }

            if(newProperties.TryGetValue("isPicked", out var isPicked))
            {
                receivedNoteProperties.isPicked = isPicked.ToObject<bool>();
                noteGestion.note.isPicked = receivedNoteProperties.isPicked;
            }

            // parent id
            if(newProperties.TryGetValue("parentId", out var parentId))
            {
                receivedNoteProperties.parentId = parentId.ToString();
                noteGestion.note.parentId = receivedNoteProperties.parentId;
                noteMovement.noteInSection = parentId.ToString() != string.Empty;
                // The note goes into its section, or back among the board's notes, at its place there.
                if(noteMovement.noteInSection) CheckIfParentExists(receivedNoteToUpdate, receivedNoteProperties.parentId);
                else receivedNoteToUpdate.transform.SetParent(notesParent.transform, false);
            }

            if (newProperties.TryGetValue("isAnonymous", out var isAnonymous))
            {
                receivedNoteProperties.isAnonymous = isAnonymous.ToObject<bool>();
                noteGestion.note.isAnonymous = receivedNoteProperties.isAnonymous;
            }

            // Another member's reactions rebuild the note's reaction row.
            if(newProperties.TryGetValue("reactionListWrapper", out var reactionList))
            {
                noteGestion.note.reactionListWrapper = JsonUtility.FromJson<ReactionWrapper>(reactionList.ToString());
                noteReaction = receivedNoteToUpdate.GetComponentInChildren<NoteReaction>();
                // Every existing reaction row is destroyed before the list is rebuilt. Destroy
                // takes effect at the end of the frame, so old rows remain until then.
                foreach (Transform row in noteReaction.transform) Destroy(row.gameObject);
                foreach (var reaction in noteGestion.note.reactionListWrapper.reactionList)
                    noteReaction.NewLocalReaction(noteReactions[reaction.reactionIndex], reaction.usersId, true);
            }

            // Only the received side refreshes the note list and the open note view after applying
            // the keys.
            noteViewManager.UpdateNoteInList(noteGestion.note);
            noteViewManager.UpdateNoteInViewOpen(noteGestion.note);
        }
    }
    
    //////////////////////////////////////////////////////

    // Cette fonction associe les informations d'une instance par rapport a la note local
    public void SetNewNoteProperties(NewNoteProperties noteProperties, bool receiveNote)
    {
        if(receiveNote)
        {
            // Received data is stored as given, with its reactions intact.
            receivedNoteProperties = noteProperties;
            return;
        } 

        // A local note's reaction list is replaced with an empty one, so any reactions on the
        // passed object are dropped before it is stored.
        noteProperties.reactionListWrapper = new ()
        {
            reactionList = new ()
        };

        localNoteProperties = noteProperties;
    }

    public void SetUpdateNote(GameObject note, NoteGestion noteGestion)
    {
        localNoteToUpdate = note;
        // A field-by-field copy, so edits to its top-level fields leave NoteGestion.note alone
        // until UpdateNote assigns the result.
        localNoteProperties = GetNewNoteProperties(noteGestion.note);
    }

    public void ResetNote(bool receiveNote)
    {
        // The received side only resets its two fields. The change flags belong to the local side.
        if(receiveNote)
        {
            receivedNoteProperties = new();
            receivedNoteToUpdate = null;
            return;
        }
        localNoteProperties = new ();
        localNoteToUpdate = null;
        textChanged = false;
        colorChanged = false;
        shapeChanged = false;
        positionChanged = false;
        isAnonymeChanged = false;
    }

    public void SendNote(string action, string properties)
    {
        // The action name and the JSON text are passed to the websocket view as they are.
        ws.CreateRequest(action, properties);
    }

    /// <summary>
    /// Relies on the prefab's child order: children 0 and 3 take the shape sprite, child 1 is the
    /// author text and child 2 is the note text. An index outside noteShapes throws. An index in
    /// range but not handled by the switch gets the sprite and keeps the previous layout.
    /// </summary>
    private void ChangeNoteShape(GameObject note, int shapeIndex)
    {
        note.GetComponent<SpriteRenderer>().sprite = noteShapes[shapeIndex];
        note.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = noteShapes[shapeIndex];
        note.transform.GetChild(3).GetComponent<SpriteRenderer>().sprite = noteShapes[shapeIndex];

        Transform authorTF = note.transform.GetChild(1);
        Transform noteTF = note.transform.GetChild(2);

        // TextMeshPro margins are ordered left, top, right, bottom.
        switch (shapeIndex)
        {
            //square
            case 0:
                // The square uses the full 1 by 1 area for text, with a 0.2 bottom margin leaving
                // room for a 0.2-high author strip centred at y -0.4.
                noteTF.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f, -1f);
                noteTF.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 1f);
                authorTF.GetComponent<RectTransform>().localPosition = new Vector3(0f, -0.4f, -1f);
                authorTF.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.2f);
                noteTF.GetComponent<TextMeshPro>().margin = new Vector4(0f, 0f, 0f, 0.2f);
                authorTF.GetComponent<TextMeshPro>().margin = new Vector4(0f, 0f, 0f, 0f);
                break;
            //rectangle
            case 1:
                // The rectangle's text is raised by 0.1 and shortened to 0.8, with the author
                // placed at the upper left.
                noteTF.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0.1f, -1f);
                noteTF.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.8f);
                authorTF.GetComponent<RectTransform>().localPosition = new Vector3(-0.351f, 0.4f, -1f);
                authorTF.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.2f);
                noteTF.GetComponent<TextMeshPro>().margin = new Vector4(0.1627434f,0.1749238f,0.1664369f,0.103412f);
                authorTF.GetComponent<TextMeshPro>().margin = new Vector4(0.3662098f,0.01917809f,0.2766615f,0.05545372f);
                break;
            //parallelogram
            case 2:
                noteTF.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0.02794999f, -1f);
                noteTF.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.9441f);
                authorTF.GetComponent<RectTransform>().localPosition = new Vector3(0.565f, 0.371f, -1f);
                authorTF.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.1429f);
                noteTF.GetComponent<TextMeshPro>().margin = new Vector4(0.09936422f,0.1465623f,0.01490515f,0f);
                authorTF.GetComponent<TextMeshPro>().margin = new Vector4(-0.01242065f,0f,-0.01242065f,0f);
                break;
            //trapezium
            case 3:
                noteTF.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0.02794999f, -1f);
                noteTF.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.9441f);
                authorTF.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0.208f, -1f);
                authorTF.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.1429f);
                noteTF.GetComponent<TextMeshPro>().margin = new Vector4(0.08976626f,0.3529186f,0.08688992f,-0.09118074f);
                authorTF.GetComponent<TextMeshPro>().margin = new Vector4(0.2119315f,0f,0.2050605f,0f);
                break;
            //circle
            case 4:
                noteTF.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0.02794999f, -1f);
                noteTF.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.9441f);
                authorTF.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0.42855f, -1f);
                authorTF.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.1429f);
                noteTF.GetComponent<TextMeshPro>().margin = new Vector4(0.08976626f,0.140389f,0.08688992f,0.2643237f);
                authorTF.GetComponent<TextMeshPro>().margin = new Vector4(0.2119315f,0f,0.2050605f,0f);
                break;
        }
    }
    
    /// <summary>
    /// Builds a new properties object field by field. reactionListWrapper is assigned as it is
    /// rather than rebuilt.
    /// </summary>
    public NewNoteProperties GetNewNoteProperties(NewNoteProperties propertiesToSet)
    {
        NewNoteProperties newNoteProperties = new()
        {
            id = propertiesToSet.id,
            position = propertiesToSet.position,
            color = propertiesToSet.color,
            text = propertiesToSet.text,
            textColor = propertiesToSet.textColor,
            creatorName = propertiesToSet.creatorName,
            creatorNameColor = propertiesToSet.creatorNameColor,
            shapeIndex = propertiesToSet.shapeIndex,
            isPicked = propertiesToSet.isPicked,
            isAnonymous = propertiesToSet.isAnonymous,
            isVisible = propertiesToSet.isVisible,
            reactionListWrapper = propertiesToSet.reactionListWrapper,
            parentId = propertiesToSet.parentId
        };
        return newNoteProperties;
    }

    public void TMPDistribution(GameObject instance)
    {
        // Matches children by object name. If a note has no "NameTMP" or "NoteTMP" child, the
        // previous reference stays and later writes go to the earlier note.
        listTextNote = instance.GetComponentsInChildren<TextMeshPro>();
    
        foreach (TextMeshPro tmp in listTextNote)
        {
            if(tmp.gameObject.name == "NameTMP")
            {
                noteName = tmp;
            }
            else if(tmp.gameObject.name == "NoteTMP")
            {
                noteText = tmp;
            }
        }
    }

    public void CheckIfParentExists(GameObject children, string parentID)
    {
        // Searches every SectionObject in the scene for the id. When none matches, the child stays
        // under its current parent.
        SectionObject sectionObject = FindObjectsByType<SectionObject>(FindObjectsSortMode.None).FirstOrDefault(item => item.sectionProperties.id == parentID);
        if(!sectionObject) return;
        
        // A child already under this section is left alone, so its id is not added a second time.
        if(children.transform.parent != sectionObject.notesParentInSection)
        {
            children.transform.SetParent(sectionObject.notesParentInSection);
            // Sections can nest: a section clone is marked as inside, given a fixed z of -0.001
            // and placed at its stored position in the parent's space.
            if(children.transform.name == "Section(Clone)")
            {
                SectionObject otherSection = children.GetComponent<SectionObject>();
                otherSection.inSection = true;
                otherSection.actualZAxis = -0.001f;
                children.transform.localPosition = otherSection.sectionProperties.position;
                sectionObject.sectionProperties.childrenInformation.iDList.Add(otherSection.sectionProperties.id);
                // iDList and positionList grow together, so the same index refers to the same
                // child in both.
                sectionObject.sectionProperties.childrenInformation.positionList.Add(otherSection.sectionProperties.position);
            }
            else
            {
                children.GetComponent<NoteMovement>().noteInSection = true;
                children.GetComponent<NoteMovement>().actualSectionObject = sectionObject;
                // SetParent keeps the world position, so this z is the note's depth relative to
                // the section, read before the stored position is applied.
                children.GetComponent<NoteMovement>().actualZAxis = children.transform.localPosition.z;
                NoteGestion noteGestion = children.GetComponent<NoteGestion>();
                // The stored note position is then used as the local position inside the section.
                children.transform.localPosition = noteGestion.note.position;
                sectionObject.sectionProperties.childrenInformation.iDList.Add(noteGestion.note.id);
                sectionObject.sectionProperties.childrenInformation.positionList.Add(noteGestion.note.position);
            }
        }
    }
}
