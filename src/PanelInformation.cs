/*
 * Hides both note panels in Awake, so each scene starts with neither the create nor the edit panel
 * showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelInformation : MonoBehaviour
{
    public GameObject panelCreerNote;
    public GameObject panelModifierNote;

    void Awake()
    {
        panelCreerNote.SetActive(false);
        panelModifierNote.SetActive(false);
    }
}
