/*
 * Pans and pinch-zooms the main orthographic camera from touch input through the
 * CameraController's limits. Start subscribes the primary touch to start and stop a pan coroutine
 * and the secondary touch to start and stop a zoom coroutine; starting a zoom stops any pan. Each
 * frame both coroutines clamp the camera through the controller, copy position (and size for zoom)
 * into viewRotationManager, then call UpdatePanels. The input actions are enabled and disabled
 * with this component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class PinchDetection : MonoBehaviour
{
    private CameraControls controls;

    private Coroutine moveCoroutine;
    private Coroutine zoomCoroutine;

    private Camera mainCamera;
    
    public CameraController cameraController;

    private Vector3 dragOrigin;

    public MultiRaycasterCheck raycasterCheck;

    
    private void Awake()
    {
        // Created in Awake so OnEnable, which runs after it, can enable the actions.
        controls = new CameraControls();

        mainCamera = Camera.main;
    }

    private void OnEnable()
    {
        controls.Enable();
    }

    private void OnDisable()
    {
        controls.Disable();
    }

    private void Start()
    {
        // These lambdas are subscribed once and never removed.
        controls.Move.PrimaryTouchContact.started += _ => MoveStart();
        controls.Move.PrimaryTouchContact.canceled += _ => MoveEnd();

        controls.Zoom.SecondaryTouchContact.started += _ => ZoomStart();
        controls.Zoom.SecondaryTouchContact.canceled += _ => ZoomEnd();
    }
    
    private void MoveStart()
    {
        if(!cameraController.GetCanMove())
            return;

        //Pour que le camera move ne se fasse pas sur un panel. 

        var screenPosition = controls.Zoom.PrimaryFingerPosition.ReadValue<Vector2>();
        // A touch that begins over any UI raycaster does not pan the camera.
        if (raycasterCheck.IsPointerOverAnyUI(screenPosition))
            return;


        // dragOrigin is the world point under the finger when the touch starts.
        dragOrigin = mainCamera.ScreenToWorldPoint(controls.Zoom.PrimaryFingerPosition.ReadValue<Vector2>());
        moveCoroutine = StartCoroutine(MoveDetection());
    }

    private void MoveEnd()
    {
        if(moveCoroutine != null)
            StopCoroutine(moveCoroutine);
    }

    IEnumerator MoveDetection()
    {
        // Stops when the controller disallows moving, or when MoveEnd or ZoomStart stop the
        // coroutine.
        while (cameraController.GetCanMove())
        {
            // Moving the camera by origin minus current point keeps the grabbed point under the
            // finger: dragging right makes the finger map to x=6 from x=5, so the camera shifts by
            // -1 and x=5 is under the finger again.
            var difference = dragOrigin - mainCamera.ScreenToWorldPoint(controls.Zoom.PrimaryFingerPosition.ReadValue<Vector2>());
            
            mainCamera.transform.position = cameraController.ClampCamera(mainCamera.transform.position + difference);
            cameraController.viewRotationManager.cameraPosition = mainCamera.transform.position;
            cameraController.UpdatePanels();
            yield return null;
        }
    }

    private void ZoomStart()
    {
        if (!cameraController.GetCanZoom())
            return;

        if (moveCoroutine != null)
            StopCoroutine(moveCoroutine);
        zoomCoroutine = StartCoroutine(ZoomDetection());
    }

    private void ZoomEnd()
    {
        if (zoomCoroutine != null)
            StopCoroutine(zoomCoroutine);
    }

    IEnumerator ZoomDetection()
    {
        var primaryPosition = controls.Zoom.PrimaryFingerPosition.ReadValue<Vector2>();
        var secondaryPosition = controls.Zoom.SecondaryFingerPosition.ReadValue<Vector2>();
        
        // The starting distance and size stay fixed, so each frame's zoom is relative to the pinch
        // start, not to the last frame.
        float initialPinchDistance = Vector2.Distance(primaryPosition, secondaryPosition);
        float initialZoom = mainCamera.orthographicSize;
        
        // Runs until ZoomEnd stops the coroutine when the second finger lifts.
        while (true)
        {
            var primaryPos = controls.Zoom.PrimaryFingerPosition.ReadValue<Vector2>();
            var secondaryPos = controls.Zoom.SecondaryFingerPosition.ReadValue<Vector2>();
            var currentPinchDistance = Vector2.Distance(primaryPos, secondaryPos);

            // Two fingers starting on the same point would divide by zero below, so the zoom ends
            // instead.
            if (Mathf.Approximately(initialPinchDistance, 0))
            {
                yield break;
            }

            var pinchRatio = currentPinchDistance / initialPinchDistance;
            // Example: size 10 with fingers moving from 200 to 400 pixels apart gives ratio 2 and
            // size 5, a zoom in, then clamped to the controller's min and max.
            var desiredZoom = initialZoom / pinchRatio;

            mainCamera.orthographicSize = Mathf.Clamp(desiredZoom, cameraController.minZoom, cameraController.maxZoom);
            // The position is clamped again after the size change so it stays within what
            // ClampCamera allows at the new size.
            mainCamera.transform.position = cameraController.ClampCamera(mainCamera.transform.position);

            cameraController.viewRotationManager.cameraSize = mainCamera.orthographicSize;
            cameraController.viewRotationManager.cameraPosition = mainCamera.transform.position;
            cameraController.UpdatePanels();

            yield return null;
        }
    }
    
}
