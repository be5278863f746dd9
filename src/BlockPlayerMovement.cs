/*
 * Freezes all camera movement while this component is enabled and restores it when disabled;
 * enabling also switches on the close-UI collider.
 */
using UnityEngine;

public class BlockPlayerMovement : MonoBehaviour
{
    public CameraController cameraController;
    public BoxCollider2D closeUICollider;

    private void OnEnable()
    {
        if (!closeUICollider.enabled)
        {
            closeUICollider.enabled = true;
        }

        cameraController.SetAllMovement(false);
    }

    private void OnDisable()
    {
        cameraController.SetAllMovement(true);
    }

}
