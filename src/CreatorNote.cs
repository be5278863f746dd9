/*
 * TogglePanelVisibility opens or closes the panel, marks note creation in the view rotation
 * manager and blocks camera interaction while the panel is open. Confirm hands the text, colour
 * and anonymous state to newNoteSystemManager, then calls ConfirmNote("create"). After that it
 * closes the panel and resets the preview for the next note.
 */
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The note creation panel, the twin of UpdatorNote.
/// </summary>
public class CreatorNote : MonoBehaviour
{
    public Button confirmBtn;
    public NewNoteSystemManager newNoteSystemManager;
    public ChangeShape changeShape;
    public NoteEffect noteEffect;
    public SwitchManager switchAnonym;
    public ColorPickerExampleScript colorPicker;
    public CameraController cameraController;
    [SerializeField] public Image notePreview;
    [SerializeField] public TMP_InputField noteText;
    [SerializeField] public bool isVisible = false;

    public void TogglePanelVisibility()
    {
        isVisible = !isVisible;
        cameraController.viewRotationManager.isCreatingNote = isVisible;
        // Only the colour at the moment of toggling is copied.
        cameraController.viewRotationManager.noteColor = notePreview.color;
        gameObject.SetActive(isVisible);
        cameraController.SetCanInteract(!isVisible);
    }

    /// <summary>
    /// The anonymous switch, kept across a turn.
    /// </summary>
    public void ToggleAnonymous()
    {
        switchAnonym.AnimateSwitch();
        cameraController.viewRotationManager.SetNoteAnonymous(switchAnonym.isOn);
    }

    public void ClosePanel()
    {
        isVisible = false;
        cameraController.viewRotationManager.isCreatingNote = false;
        cameraController.SetCanInteract(true);
        gameObject.SetActive(false);
    }

    public void Confirm()
    {
        // All three values must reach newNoteSystemManager before ConfirmNote reads them.
        newNoteSystemManager.NewText(noteText.text);
        newNoteSystemManager.NewColor(notePreview);
        newNoteSystemManager.NewAnonymeState(switchAnonym);
        newNoteSystemManager.ConfirmNote("create");
        // The panel is open here, so the toggle hides it and gives back camera interaction.
        TogglePanelVisibility();
        cameraController.viewRotationManager.ResetInformation();
        colorPicker.CloseColorPicker();
        Reset();
    }

    public void Reset()
    {
        notePreview.color = Color.white;
        // Index 0 is the default shape the preview starts with.
        notePreview.sprite = newNoteSystemManager.noteShapes[0];
        noteText.text = "";
        switchAnonym.isOn = false;
    }
}
