using TMPro;
using UnityEngine;

/// <summary>
/// A section of the board and the notes and sections placed in it.
/// </summary>
public class SectionObject : MonoBehaviour
{
    public SectionProperties sectionProperties = new SectionProperties();
    public Transform notesParentInSection;
    public bool inSection;
    public float actualZAxis;
    public TextMeshPro sectionName;
    public SpriteRenderer background;

    /// <summary>
    /// Whether a board point lies in the section's rectangle, centred on its position.
    /// </summary>
    public bool Contains(Vector3 point)
    {
        var center = transform.position;
        var size = sectionProperties.size;
        return Mathf.Abs(point.x - center.x) <= size.x / 2 && Mathf.Abs(point.y - center.y) <= size.y / 2;
    }

    /// <summary>
    /// Rebuilds the children lists from what sits in the section. Nothing is stored while a note
    /// is still picked.
    /// </summary>
    public void CheckAddOrRemoveObject(bool isPicked)
    {
        if (isPicked) return;
        var children = sectionProperties.childrenInformation;
        children.iDList.Clear();
        children.positionList.Clear();
        foreach (Transform child in notesParentInSection)
        {
            var note = child.GetComponent<NoteGestion>();
            var section = child.GetComponent<SectionObject>();
            string id = note ? note.note.id : section ? section.sectionProperties.id : null;
            if (id == null) continue;
            children.iDList.Add(id);
            children.positionList.Add(child.localPosition);
        }
    }
}
