/*
 * Groups four input actions under Move and Zoom. Enable and Disable switch all four at once
 * through All, so callers never handle them one by one.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The actions of the "CameraControls" input asset, as the Input System generates them.
/// </summary>
public class CameraControls
{
    public class MoveActions
    {
        public InputAction PrimaryTouchContact = new InputAction("Move/PrimaryTouchContact");
    }

    public class ZoomActions
    {
        public InputAction SecondaryTouchContact = new InputAction("Zoom/SecondaryTouchContact");
        public InputAction PrimaryFingerPosition = new InputAction("Zoom/PrimaryFingerPosition");
        public InputAction SecondaryFingerPosition = new InputAction("Zoom/SecondaryFingerPosition");
    }

    public MoveActions Move = new MoveActions();
    public ZoomActions Zoom = new ZoomActions();

    /// <summary>
    /// Built anew on each call, so it reflects whatever the fields hold at that moment.
    /// </summary>
    InputAction[] All => new[] { Move.PrimaryTouchContact, Zoom.SecondaryTouchContact, Zoom.PrimaryFingerPosition, Zoom.SecondaryFingerPosition };

    public void Enable() { foreach (var action in All) action.Enable(); }
    public void Disable() { foreach (var action in All) action.Disable(); }
}
