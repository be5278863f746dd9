/*
 * One selectable member row: a toggle whose label shows the name, and a role dropdown. The caption
 * is localized by using the chosen option's text as a key in the GUI table.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MemberSelector : MonoBehaviour
{
    public Toggle toggle;
    public TMP_Dropdown dropdown;
    public int idMember;

    private void Start()
    {
        UpdateCaptionText();
    }

    public void SetText(string text)
    {
        toggle.GetComponentInChildren<TextMeshProUGUI>().text = text;
    }

    public void UpdateCaptionText()
    {
            var caption = new UnityEngine.Localization.LocalizedString("GUI", dropdown.options[dropdown.value].text);
            // The caption changes when the asynchronous lookup completes, not when this method
            // returns.
            caption.GetLocalizedStringAsync().Completed += handle =>
            {
                dropdown.captionText.text = handle.Result;
            };
    }
}
