/*
 * Touchpad input arrives through OnTouchpadMove and OnTouchpadZoom. Each checks the flags, moves
 * or resizes the camera, clamps it to the board, records the result in viewRotationManager and
 * then refits the close-UI area. canInteract gates both movement and zoom on top of their own
 * flags, so SetCanInteract(false) blocks input while leaving the move and zoom settings as they
 * were.
 */
using UnityEngine;

/// <summary>
/// Moves and zooms the board camera within the board, and switches movement, zoom and interaction.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Camera cam;
    public ViewRotationManager viewRotationManager;
    public CloseUIView closeUIView;
    [Header("Limits")]
    public Rect board = new Rect(-100, -100, 200, 200);
    public float minZoom = 2;
    public float maxZoom = 40;
    public float touchpadSpeed = 0.01f;

    bool canMove = true, canZoom = true, canInteract = true;

    public void SetAllMovement(bool state)
    {
        canMove = state;
        canZoom = state;
    }

    public void SetCanInteract(bool state) { canInteract = state; }

    public void SetAllInteraction(bool state)
    {
        SetCanInteract(state);
        SetAllMovement(state);
    }

    public bool GetCanMove() => canMove && canInteract;
    public bool GetCanZoom() => canZoom && canInteract;

    /// <summary>
    /// The nearest position at which the camera's view stays inside the board.
    /// </summary>
    public Vector3 ClampCamera(Vector3 target)
    {
        float halfHeight = cam.orthographicSize;
        // Half the visible width follows from the screen aspect: size 10 on 1920x1080 gives 10 *
        // 1920 / 1080 ≈ 17.78.
        float halfWidth = halfHeight * Screen.width / Screen.height;
        return new Vector3(Clamp(target.x, board.x + halfWidth, board.x + board.width - halfWidth),
            Clamp(target.y, board.y + halfHeight, board.y + board.height - halfHeight), target.z);
    }

    /// <summary>
    /// When the view is wider than the board the bounds cross, and the camera is centred: board x
    /// -100, width 200, half-width 120 gives min 20 and max -20, so the result is 0.
    /// </summary>
    static float Clamp(float value, float min, float max) => min > max ? (min + max) / 2 : Mathf.Clamp(value, min, max);

    /// <summary>
    /// Keeps the close-UI area over the whole view after the camera moved or zoomed.
    /// </summary>
    public void UpdatePanels()
    {
        if (!closeUIView) return;
        var position = cam.transform.position;
        closeUIView.transform.position = new Vector3(position.x, position.y, closeUIView.transform.position.z);
        var area = closeUIView.GetComponent<BoxCollider2D>();
        // Twice the half-sizes, so the collider covers exactly the visible area.
        if (area) area.size = new Vector2(2 * cam.orthographicSize * Screen.width / Screen.height, 2 * cam.orthographicSize);
    }

    public void OnTouchpadMove(Vector2 delta)
    {
        if (!GetCanMove()) return;
        // Panning is scaled by the zoom, so one swipe covers more board when zoomed out: delta
        // (10,0), speed 0.01, size 20 moves 2 units.
        cam.transform.position = ClampCamera(cam.transform.position + (Vector3)(delta * touchpadSpeed * cam.orthographicSize));
        viewRotationManager.cameraPosition = cam.transform.position;
        UpdatePanels();
    }

    public void OnTouchpadZoom(float delta)
    {
        if (!GetCanZoom()) return;
        // A positive delta shrinks the size and zooms in.
        cam.orthographicSize = Mathf.Clamp(cam.orthographicSize - delta, minZoom, maxZoom);
        // Clamped again because zooming out widens the view and can show past the board's edge.
        cam.transform.position = ClampCamera(cam.transform.position);
        viewRotationManager.cameraSize = cam.orthographicSize;
        viewRotationManager.cameraPosition = cam.transform.position;
        UpdatePanels();
    }
}
