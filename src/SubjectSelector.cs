using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Picks the notes that become the vote's subjects.
/// </summary>
public class SubjectSelector : MonoBehaviour
{
    public VoteManager voteManager;
    public List<NoteGestion> selectedNotes = new List<NoteGestion>();

    /// <summary>
    /// While selecting, every note on the board can be picked.
    /// </summary>
    public void ToggleSelectSubject(bool state)
    {
        foreach (var note in FindObjectsByType<NoteMovement>(FindObjectsSortMode.None)) note.SetSelectSubject(state);
    }

    public void AddNoteSelected(NoteGestion note)
    {
        if (selectedNotes.Contains(note)) return;
        selectedNotes.Add(note);
        var rotation = voteManager.cameraController.viewRotationManager;
        if (!rotation.subjectSelected.Contains(note.note.id)) rotation.subjectSelected.Add(note.note.id);
    }

    public void ClearSelection()
    {
        selectedNotes.Clear();
        voteManager.cameraController.viewRotationManager.subjectSelected.Clear();
    }

    /// <summary>
    /// The selected notes become the subjects, in the order they were picked.
    /// </summary>
    public void SetSubjectsFromSelection()
    {
        voteManager.voteManagerData.subjects = selectedNotes.Select((note, i) => new Subject { id = i, name = note.note.text }).ToList();
    }

    /// <summary>
    /// Ends the selection and goes on to the model picker.
    /// </summary>
    public void ConfirmSelection()
    {
        if (selectedNotes.Count == 0) return;
        SetSubjectsFromSelection();
        ToggleSelectSubject(false);
        foreach (var note in selectedNotes) note.GetComponent<NoteMovement>().SetAlphaBorder(0f);
        voteManager.voteTool.ToggleVisibleVoteTool();
        voteManager.voteTool.SetStateAnimationMenuBar(false);
        voteManager.cameraController.viewRotationManager.isSelectingVoteSubjects = false;
        voteManager.votePhase.ShowModelPicker();
    }
}
