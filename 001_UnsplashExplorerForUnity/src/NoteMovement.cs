using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The note's place on the board: the section it sits in, its depth, and its selection marks.
/// </summary>
public class NoteMovement : MonoBehaviour, IPointerClickHandler
{
    public bool noteMultiSelected;
    public bool noteInSection;
    public float actualZAxis;
    public bool isSelectableSubject;
    public SectionObject actualSectionObject;
    /// <summary>
    /// The section the note has just left, until that section is refreshed.
    /// </summary>
    public SectionObject switchingSectionObject;
    public SpriteRenderer border;

    /// <summary>
    /// Finds the section under the note. A note that is not being moved is put into it.
    /// </summary>
    public void CheckRaycastWithSectionObject(bool isMoving)
    {
        var sectionUnder = FindObjectsByType<SectionObject>(FindObjectsSortMode.None)
            .FirstOrDefault(section => section.Contains(transform.position));
        if (sectionUnder != actualSectionObject)
        {
            switchingSectionObject = actualSectionObject;
            actualSectionObject = sectionUnder;
        }
        noteInSection = actualSectionObject;
        if (isMoving || !actualSectionObject || transform.parent == actualSectionObject.notesParentInSection) return;
        transform.SetParent(actualSectionObject.notesParentInSection);
        actualZAxis = transform.localPosition.z;
    }

    /// <summary>
    /// While vote subjects are picked a click selects the note; otherwise it opens the note for
    /// editing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        var noteGestion = GetComponent<NoteGestion>();
        if (isSelectableSubject)
        {
            FindFirstObjectByType<VoteManager>().subjectSelector.AddNoteSelected(noteGestion);
            SetAlphaBorder(0.5f);
            return;
        }
        var updator = FindFirstObjectByType<UpdatorNote>(FindObjectsInactive.Include);
        if (updator.isVisible) return;
        updator.newNoteSystemManager.SetUpdateNote(gameObject, noteGestion);
        updator.cameraController.viewRotationManager.noteID = noteGestion.note.id;
        updator.noteText.text = noteGestion.note.text;
        updator.TogglePanelVisibility();
    }

    public void SetSelectSubject(bool selectable)
    {
        isSelectableSubject = selectable;
    }

    public void SetAlphaBorder(float alpha)
    {
        var color = border.color;
        border.color = new Color(color.r, color.g, color.b, alpha);
    }
}
