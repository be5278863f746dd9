/*
 * Undoes and redoes note actions using two stacks of recorded entries. UndoRedo pops the top entry
 * of one list, performs its action on the note through NewNoteSystemManager and pushes the inverse
 * onto the other list; for example, a create note entry recreates the note and leaves a destroy
 * note entry behind. Calls within 0.3 seconds of the last one are ignored. Recreated notes are new
 * objects, so matching entries in both lists are repointed to them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.WSA;

using static UnityEngine.JsonUtility;

[System.Serializable]
public class UndoRedoProperties
{
    /// <summary>
    /// One of "create note", "update note" or "destroy note"; it is the action performed when the
    /// entry is popped.
    /// </summary>
    public string action;
    public GameObject gameObject;
    public NewNoteProperties noteProperties;
}

public class Undo_Redo : MonoBehaviour
{
    [Header("Undo Lists")]
    [SerializeField] List<UndoRedoProperties> undoList;

    [Header("Redo Lists")]
    [SerializeField] List<UndoRedoProperties> redoList;
    List<UndoRedoProperties> actualList;

    bool undoRedoPerformed;

    [Header("note manager")]
    [SerializeField] NewNoteSystemManager noteSystemManager;

    NoteGestion tempNoteGestion;

    public void SetUndoList(UndoRedoProperties objet)
    {
        if (undoList.Count == 0)
        {
            // An empty list is replaced by a fresh one before the add.
            undoList = new List<UndoRedoProperties>();
        }

        undoList.Add(objet);
    }

    public void SetRedoList(UndoRedoProperties objet)
    {
        if (redoList.Count == 0)
        {
            redoList = new List<UndoRedoProperties>();
        }

        redoList.Add(objet);
    }

    public void UndoRedo(bool fromUndo)
    {
        // The flag is set below and cleared by SetUndoRedoBool 0.3 s later, so even a call on an
        // empty list blocks further calls for that time.
        if (undoRedoPerformed) { return; }

        noteSystemManager.ResetNote(false);
        actualList = fromUndo ? undoList : redoList;

        undoRedoPerformed = true;


        if (actualList.Count > 0)
        {
            UndoRedoProperties inverseProperties = new();
            // When the entry has no object, tempNoteGestion keeps the note from an earlier call.
            if (actualList[actualList.Count - 1].gameObject)
            {
                tempNoteGestion = actualList[actualList.Count - 1].gameObject.GetComponent<NoteGestion>();
            }

            switch (actualList[actualList.Count - 1].action)
            {
                case "create note":
                    // For example, if undo pops create note, the note is recreated and destroy
                    // note goes to redo; redo then hides the note and puts create note back on the
                    // undo list.
                    inverseProperties.action = "destroy note";
                    noteSystemManager.SetNewNoteProperties(actualList[actualList.Count - 1].noteProperties, true);
                    noteSystemManager.CreateNote(true);
                    // The note comes back as a new object: the entries of the hidden one, its inverse's too, point at it.
                    var hidden = actualList[actualList.Count - 1].gameObject;
                    foreach (var entry in undoList.Concat(redoList).Where(entry => ReferenceEquals(entry.gameObject, hidden)))
                        entry.gameObject = noteSystemManager.notesDictionary[actualList[actualList.Count - 1].noteProperties.id];
                    tempNoteGestion = actualList[actualList.Count - 1].gameObject.GetComponent<NoteGestion>();
                    noteSystemManager.ResetNote(true);

                    noteSystemManager.SendNote("create note", ToJson(actualList[actualList.Count - 1].noteProperties));
                    break;
                case "update note":
                    inverseProperties.action = "update note";

                    // The note's state before this change becomes the inverse, so the opposite
                    // command restores it.
                    inverseProperties.noteProperties = noteSystemManager.GetNewNoteProperties(tempNoteGestion.note);
                    // The note keeps the reactions it has now.
                    actualList[actualList.Count - 1].noteProperties.reactionListWrapper = tempNoteGestion.note.reactionListWrapper;
                    noteSystemManager.SetUpdateNote(actualList[actualList.Count - 1].gameObject, tempNoteGestion);
                    noteSystemManager.SetNotePropertiesFromUpdate(ToJson(actualList[actualList.Count - 1].noteProperties), false);
                    noteSystemManager.SendNote("update note", ToJson(actualList[actualList.Count - 1].noteProperties));

                    break;
                case "destroy note":
                    inverseProperties.action = "create note";
                    noteSystemManager.SetUpdateNote(actualList[actualList.Count - 1].gameObject, tempNoteGestion);
                    // The note is hidden; undoing this later brings it back as a new object
                    // through the create path.
                    noteSystemManager.HideNote(false);

                    break;
                default:
                    Debug.Log("action  " + actualList[actualList.Count - 1].action + " not found");
                    UserLogManager.Instance.AddLog("Action not recognized : " + actualList[actualList.Count - 1].action);
                    break;
            }
            // The local slot is left reset, as it was found.
            noteSystemManager.ResetNote(false);

            // For a create, this is already the new object set by the repointing above.
            inverseProperties.gameObject = actualList[actualList.Count - 1].gameObject;

            if (inverseProperties.action != "update note" && inverseProperties.action != "")
            {
                // For create and destroy, the inverse carries the note's current data, taken from
                // tempNoteGestion.
                inverseProperties.noteProperties = tempNoteGestion.note;
            }

            if (inverseProperties.action != "")
            {
                if (fromUndo)
                {
                    SetRedoList(inverseProperties);
                }
                else
                {
                    SetUndoList(inverseProperties);
                }
            }

            // The popped entry is removed only after its inverse has been pushed.
            actualList.Remove(actualList[actualList.Count - 1]);
        }

        StartCoroutine(SetUndoRedoBool());

    }

    System.Collections.IEnumerator SetUndoRedoBool()
    {
        yield return new WaitForSeconds(0.3f);
        undoRedoPerformed = false;
    }
}
