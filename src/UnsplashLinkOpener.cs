/*
 * Opens the link the user clicks inside this object's TextMeshPro text, using the link tag's ID as
 * the address.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class UnsplashLinkOpener : MonoBehaviour, IPointerClickHandler
{
    TextMeshProUGUI textMeshPro;

    void Start()
    {
        textMeshPro = GetComponent<TextMeshProUGUI>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // -1 means the pointer hit no link span in the text.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, eventData.position, Camera.main);
        if (linkIndex != -1)
        { // was a link clicked?
            TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
