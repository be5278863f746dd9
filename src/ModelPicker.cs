/*
 * Pushes each model or dropdown change at once to the ViewRotationManager reached through
 * voteManager. Confirm then reads the chosen model and the dropdowns again and sends them, with
 * the subjects and viewer id from voteManager.voteManagerData, as one openVoteRoom websocket
 * request before showing the waiting room.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chooses the vote's model, title, duration and type, then opens the vote room.
/// </summary>
public class ModelPicker : MonoBehaviour
{
    public VoteManager voteManager;
    public TMP_InputField titleInput;
    public List<GameObject> models = new List<GameObject>();
    public TMP_Dropdown TimerDd;
    public TMP_Dropdown TypeDd;
    /// <summary>
    /// Indexed by the timer dropdown's option, so entry i must match option i: option 1 gives 120.
    /// </summary>
    public List<int> timerDurations = new List<int> { 60, 120 };
    public FlexibleAnimationController animationController;
    public Image modelPreview;
    public VoteModelType modelType;

    public void ChangeModel(Sprite modelImage, VoteModelType type)
    {
        modelPreview.sprite = modelImage;
        modelType = type;
        voteManager.cameraController.viewRotationManager.SetVoteModelType(type);
    }

    /// <summary>
    /// The timer and type dropdowns' choices, kept across a turn.
    /// </summary>
    public void ChangeTimer(int option) => voteManager.cameraController.viewRotationManager.SetVoteDuration(timerDurations[option]);

    /// <summary>
    /// The option is cast straight to VoteType, so the dropdown's order must follow the enum's
    /// order.
    /// </summary>
    public void ChangeType(int option) => voteManager.cameraController.viewRotationManager.SetVoteType((VoteType)option);

    public void UnselectButtons(GameObject selectedModel)
    {
        // Only the other models' marks are cleared; the selected model's mark is not touched here.
        foreach (var model in models)
            if (model != selectedModel) model.GetComponent<Model>().UnselectModel();
    }

    /// <summary>
    /// Opens the vote room with what was chosen.
    /// </summary>
    public void Confirm()
    {
        var data = voteManager.voteManagerData;
        var room = new OpenRoomProperties
        {
            voteType = ((VoteType)TypeDd.value).ToString(),
            modelType = modelType,
            subjects = data.subjects,
            timerMax = timerDurations[TimerDd.value],
            idVoteViewer = data.idVoteViewer,
            title = titleInput.text
        };
        voteManager.wsClient.CreateRequest("openVoteRoom", JsonUtility.ToJson(room));
        // The flag is cleared only after the request is sent.
        voteManager.cameraController.viewRotationManager.isCreatingVote = false;
        voteManager.votePhase.ShowWaitingRoom();
    }
}
