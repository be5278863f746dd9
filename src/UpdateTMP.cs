/*
 * Swaps the font of every TextMeshProUGUI in the loaded scenes, inactive ones included, and can
 * give each one a Mask component.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UpdateTMP : MonoBehaviour
{
    public TMP_FontAsset newFont;
    public bool addMask = true;

    public void UpdateAllTextMeshProFonts()
    {
        // With no font chosen nothing changes, not even masks.
        if (newFont == null) return;

        TextMeshProUGUI[] tmpTexts = FindObjectsOfType<TextMeshProUGUI>(true);

        foreach (TextMeshProUGUI tmpText in tmpTexts)
        {
            tmpText.font = newFont;
            if (addMask && tmpText.GetComponent<Mask>() == null)
            {
                tmpText.gameObject.AddComponent<Mask>();
            }
        }
    }
}
