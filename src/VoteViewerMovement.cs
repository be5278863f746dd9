/*
 * Lets the user drag a vote viewer's panel and reports every step of the drag. The begin, each
 * drag step and the end all go through Send. Send copies the panel's anchored position and a
 * moving flag into the VoteViewerManager. It then serializes the id, position and flag and passes
 * them to the collector's socket client under "moveVoteViewer".
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a vote viewer on the board; each move is sent as "moveVoteViewer".
/// </summary>
public class VoteViewerMovement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public class VoteViewerMovementData
    {
        public int id;
        public Vector2 position;
        public bool isMoving;
    }

    public RectTransform parentRectTransform;
    public VoteViewerManager voteViewerManager;

    public void OnBeginDrag(PointerEventData eventData) => Send(true);

    public void OnDrag(PointerEventData eventData)
    {
        parentRectTransform.anchoredPosition += eventData.delta;
        Send(true);
    }

    public void OnEndDrag(PointerEventData eventData) => Send(false);

    void Send(bool moving)
    {
        voteViewerManager.position = parentRectTransform.anchoredPosition;
        // Begin and each step send true and the end sends false, so the last message of a drag
        // tells the others that it has stopped.
        voteViewerManager.isMoving = moving;
        var data = new VoteViewerMovementData { id = voteViewerManager.id, position = voteViewerManager.position, isMoving = moving };
        FindFirstObjectByType<VoteViewerCollector>().wsClient.CreateRequest("moveVoteViewer",
            JsonConvert.SerializeObject(data, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
    }
}
