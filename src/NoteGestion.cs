using UnityEngine;

/// <summary>
/// The data of the note this object shows.
/// </summary>
public class NoteGestion : MonoBehaviour
{
    public NewNoteProperties note;
}
