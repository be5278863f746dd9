using UnityEngine;

/// <summary>
/// The colour picker opened from the note panels.
/// </summary>
public class ColorPickerExampleScript : MonoBehaviour
{
    public GameObject colorPicker;

    public void CloseColorPicker()
    {
        colorPicker.SetActive(false);
    }
}
