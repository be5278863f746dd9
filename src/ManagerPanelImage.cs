/*
 * Hides the GameObject it is attached to when HidePanel is called.
 */
using UnityEngine;

public class ManagerPanelImage : MonoBehaviour
{
    public void HidePanel()
    {
        gameObject.SetActive(false);
    }
}
