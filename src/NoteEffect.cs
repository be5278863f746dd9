using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The preview's sign point, placed on the corner of the chosen shape.
/// </summary>
public class NoteEffect : MonoBehaviour
{
    public RectTransform signPoint;
    public List<Vector2> signPointPositions = new List<Vector2>();

    public void ChangeSignPointPosition(int shapeIndex)
    {
        signPoint.anchoredPosition = signPointPositions[shapeIndex];
    }
}
