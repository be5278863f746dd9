/*
 * Answers whether a screen position lies over UI by running every GraphicRaycaster found at Awake
 * against one shared pointer event. Hits whose nearest Canvas carries the IgnoreRaycastUI tag are
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultiRaycasterCheck : MonoBehaviour
{
    private List<GraphicRaycaster> raycasters;
    private EventSystem eventSystem;

    void Awake()
    {
        // Collected once, so raycasters on canvases created or enabled after Awake are never
        // queried.
        raycasters = new List<GraphicRaycaster>(FindObjectsOfType<GraphicRaycaster>());
        eventSystem = EventSystem.current;
    }

    public bool IsPointerOverAnyUI(Vector2 screenPosition)
    {
        PointerEventData pointerData = new PointerEventData(eventSystem)
        {
            position = screenPosition
        };

        foreach (GraphicRaycaster raycaster in raycasters)
        {
            List<RaycastResult> results = new List<RaycastResult>();
            raycaster.Raycast(pointerData, results);

            if (results.Count > 0)
            {
                // The first hit outside an ignored canvas ends the search, so a ray that touches
                // only ignored canvases returns false.
                foreach (var result in results)
                {
                    // Check if the UI element is part of a Canvas tagged "IgnoreRaycastUI"
                    if (!IsUnderIgnoredCanvas(result.gameObject))
                    {
                        return true; // Only return true if it's not from an ignored canvas
                    }
                }
            }
        }

        return false; // No valid UI detected
    }

    private bool IsUnderIgnoredCanvas(GameObject go)
    {
        // Only the nearest Canvas up the hierarchy is tested, so an untagged canvas nested inside
        // a tagged one still counts as UI.
        Canvas canvas = go.GetComponentInParent<Canvas>();
        return canvas != null && canvas.CompareTag("IgnoreRaycastUI");
    }
}
