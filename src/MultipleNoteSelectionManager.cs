using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Notes selected together. A note leaving the selection goes back under the default note parent.
/// </summary>
public class MultipleNoteSelectionManager : MonoBehaviour
{
    public GameObject defaultNoteParent;
    public List<GameObject> selectedNotes = new List<GameObject>();
    public GameObject selectionTools;

    public void RemoveNoteFromSelectedList(GameObject note)
    {
        selectedNotes.Remove(note);
        note.GetComponent<NoteMovement>().noteMultiSelected = false;
        if (defaultNoteParent) note.transform.SetParent(defaultNoteParent.transform);
    }

    /// <summary>
    /// The selection tools stay only while notes are selected.
    /// </summary>
    public void CheckListCount()
    {
        if (selectedNotes.Count == 0) selectionTools.SetActive(false);
    }
}
