/*
 * Panel for editing an existing note. Toggling it flips isVisible and copies that state into the
 * view rotation manager and the camera interaction lock. Confirm sends the preview colour to
 * NewNoteSystemManager, confirms the note as an "update", closes the panel and resets the preview.
 * Hide records an undo entry for the note before hiding it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class UpdatorNote : MonoBehaviour
{
    public Button confirmBtn;
    public NewNoteSystemManager newNoteSystemManager;
    public ChangeShape changeShape;
    public ColorPickerExampleScript colorPicker;
    public CameraController cameraController;
    [SerializeField] public Image notePreview;
    [SerializeField] public TMP_InputField noteText;
    [SerializeField] public bool isVisible = false;

    public void TogglePanelVisibility()
    {
        Debug.Log(isVisible);
        isVisible = !isVisible; // Bascule l'état
        Debug.Log("CreatorNote : isCreatingNote = " + isVisible);
        // While the panel is visible the view manager is told a note is being updated and camera
        // interaction is turned off.
        cameraController.viewRotationManager.isUpdatingNote = isVisible;
        // The preview colour is copied on every toggle, when opening and when closing.
        cameraController.viewRotationManager.noteColor = notePreview.color;
        gameObject.SetActive(isVisible);
        cameraController.SetCanInteract(!isVisible);
    }

    public void ClosePanel()
    {
        isVisible = false;
        cameraController.viewRotationManager.isUpdatingNote = false;
        cameraController.SetCanInteract(true);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the note being edited, kept for undo, then closes.
    /// </summary>
    public void Hide()
    {
        // The undo entry uses the action name "create note" and a properties copy taken before
        // HideNote runs.
        FindFirstObjectByType<Undo_Redo>().SetUndoList(new UndoRedoProperties { action = "create note", gameObject = newNoteSystemManager.localNoteToUpdate, noteProperties = newNoteSystemManager.GetNewNoteProperties(newNoteSystemManager.localNoteProperties) });
        newNoteSystemManager.HideNote(false);
        TogglePanelVisibility();
    }

    public void Confirm()
    {
        // The confirm button is disabled here; nothing in this class enables it again.
        confirmBtn.interactable = false;
        // The colour is passed to the manager before ConfirmNote runs.
        newNoteSystemManager.NewColor(notePreview);
        newNoteSystemManager.ConfirmNote("update");
        cameraController.SetAllInteraction(true);
        // Confirm expects the panel to be open: the toggle flips isVisible, so it closes the panel
        // only if it was visible.
        TogglePanelVisibility();
        cameraController.viewRotationManager.ResetInformation();
        colorPicker.CloseColorPicker();
        Reset();
    }

    public void Reset()
    {
        notePreview.color = Color.white;
        notePreview.sprite = newNoteSystemManager.noteShapes[0];
        // Restores the default text box size of 150 by 147.54 and centres it in the preview.
        noteText.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(150.0f, 147.54f);
        noteText.gameObject.GetComponent<RectTransform>().transform.localPosition = new Vector3(0f, 0f, 0f);

        noteText.text = "";
    }
}
