using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the selected notes together; collidingObjects are the notes the moved group touches.
/// </summary>
public class MultipleNoteMovementManager : MonoBehaviour
{
    public List<GameObject> collidingObjects = new List<GameObject>();
}
