/*
 * Applies the colour set on this component to the note preview image when SetColor is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectClassicColor : MonoBehaviour
{
    public Color color;
    public Image notePreview;

    public void SetColor()
    {
        notePreview.color = color;
    }

}
