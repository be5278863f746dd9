using TMPro;
using UnityEngine.Localization.Tables;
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

    /// <summary>
    /// Option texts are keys in the GUI localization table. The caption is replaced only once the
    /// async lookup completes.
    /// </summary>
    public void UpdateCaptionText()
    {
            var tmp = new UnityEngine.Localization.LocalizedString((TableReference)"GUI", (TableEntryReference)dropdown.options[dropdown.value].text);
            tmp.GetLocalizedStringAsync().Completed += handle =>
            {
                var newValue = handle.Result;
                dropdown.captionText.text = newValue;
            };
    }
}
