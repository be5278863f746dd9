using UnityEngine;

/// <summary>
/// The note panel of the board; the note manager only keeps a reference to it.
/// </summary>
public class NotePanel : MonoBehaviour
{
}
