using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The note's place on the board: the section it sits in, its depth, and its selection marks.
/// </summary>
public class NoteMovement : MonoBehaviour, IPointerClickHandler, IDragHandler, IEndDragHandler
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
        // A note outside every section goes back among the board's notes.
        var parent = actualSectionObject ? actualSectionObject.notesParentInSection : FindFirstObjectByType<NewNoteSystemManager>().notesParent.transform;
        if (isMoving || transform.parent == parent) return;
        transform.SetParent(parent);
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
        updator.newNoteSystemManager.ResetNote(false);
        updator.newNoteSystemManager.SetUpdateNote(gameObject, noteGestion);
        updator.cameraController.viewRotationManager.noteID = noteGestion.note.id;
        updator.noteText.text = noteGestion.note.text;
        // The preview holds the note's colour and shape, which the panel and a turn keep.
        updator.notePreview.color = FindFirstObjectByType<ColorConverter>().StringToColor(noteGestion.note.color);
        updator.changeShape.ChangeShapeOfNote(noteGestion.note.shapeIndex);
        updator.cameraController.viewRotationManager.shapeIndex = noteGestion.note.shapeIndex;
        updator.confirmBtn.interactable = true;
        updator.TogglePanelVisibility();
    }

    /// <summary>
    /// The note follows the pointer and the section under it, except while subjects are picked.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (isSelectableSubject) return;
        var cam = Camera.main;
        var move = cam.ScreenToWorldPoint(eventData.position) - cam.ScreenToWorldPoint(eventData.position - eventData.delta);
        transform.position += new Vector3(move.x, move.y, 0);
        CheckRaycastWithSectionObject(true);
    }

    /// <summary>
    /// Puts the note into the section it was dropped on, then sends its section and its place there.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (isSelectableSubject) return;
        var noteSystemManager = FindFirstObjectByType<NewNoteSystemManager>();
        var noteGestion = GetComponent<NoteGestion>();
        CheckRaycastWithSectionObject(false);
        var parentId = actualSectionObject ? actualSectionObject.sectionProperties.id : "";
        noteSystemManager.SetUpdateNote(gameObject, noteGestion);
        noteSystemManager.NewPosition(transform.localPosition, false);
        noteSystemManager.NewParent(parentId);
        // The undo entry takes the note as it stood; then the note holds its new section and place.
        noteSystemManager.ConfirmNote("update");
        noteGestion.note.parentId = parentId;
        noteGestion.note.position = transform.localPosition;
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
