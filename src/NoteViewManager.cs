using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list view of the board's notes, with one note opened in full. Hidden notes stay listed for
/// those who keep them, marked as hidden.
/// </summary>
public class NoteViewManager : MonoBehaviour
{
    public List<NewNoteProperties> noteViewNotesList = new List<NewNoteProperties>();
    public FlexibleAnimationController flexibleAnimationController;
    public GameObject noteEntryPrefab;
    public Transform noteEntryParent;
    public TextMeshProUGUI openNoteText;
    public string openNoteId = "";

    /// <summary>
    /// Rebuilds the list, one entry per note in list order.
    /// </summary>
    public void UpdateNoteViewState()
    {
        // Whether the view is open is kept across a turn.
        FindFirstObjectByType<ViewRotationManager>().isNoteViewOpen = flexibleAnimationController.GetAnimationState();
        foreach (Transform entry in noteEntryParent) Destroy(entry.gameObject);
        foreach (var note in noteViewNotesList)
        {
            var entry = Instantiate(noteEntryPrefab, noteEntryParent);
            entry.name = note.id;
            entry.GetComponentInChildren<TextMeshProUGUI>(true).text = note.isVisible ? note.text : "(hidden) " + note.text;
            var shown = note;
            entry.GetComponent<Button>().onClick.AddListener(() => OpenNote(shown));
        }
    }

    public void OpenNote(NewNoteProperties note)
    {
        openNoteId = note.id;
        openNoteText.text = note.text;
    }

    public void UpdateNoteInList(NewNoteProperties note)
    {
        int index = noteViewNotesList.FindIndex(n => n.id == note.id);
        if (index >= 0) noteViewNotesList[index] = note;
    }

    public void RemoveNoteInList(NewNoteProperties note)
    {
        noteViewNotesList.RemoveAll(n => n.id == note.id);
        UpdateNoteViewState();
    }

    /// <summary>
    /// Refreshes the entry's options (shown or hidden) from the note.
    /// </summary>
    public void UpdateOptionsFromServer(NewNoteProperties note)
    {
        UpdateNoteInList(note);
        UpdateNoteViewState();
    }

    /// <summary>
    /// The member's reaction to the open note.
    /// </summary>
    public void ReactToOpenNote(Sprite reaction)
    {
        var noteSystemManager = FindFirstObjectByType<NewNoteSystemManager>();
        if (noteSystemManager.notesDictionary.TryGetValue(openNoteId, out var note))
            note.GetComponentInChildren<NoteReaction>().NewLocalReaction(reaction, new List<string> { noteSystemManager.gameManager.idMember }, false);
    }

    public void UpdateNoteInViewOpen(NewNoteProperties note)
    {
        if (openNoteId == note.id) openNoteText.text = note.text;
    }
}
