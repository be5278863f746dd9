using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the chosen note shape on the panel's preview.
/// </summary>
public class ChangeShape : MonoBehaviour
{
    public Image notePreview;
    public NewNoteSystemManager newNoteSystemManager;

    public void ChangeShapeOfNote(int shapeIndex)
    {
        notePreview.sprite = newNoteSystemManager.noteShapes[shapeIndex];
    }
}
