using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edits the section in instance through the modify panel, and finds sections by id.
/// </summary>
public class SectionManager : MonoBehaviour
{
    public GameObject instance;
    public GameObject modifySectionPanel;
    public TMP_InputField sectionTextPanel;
    public Image sectionImagePanel;
    public WS_Client ws;
    public ColorConverter colorConverter;
    public ViewRotationManager viewRotationManager;

    SectionObject section;

    /// <summary>
    /// Opens the modify panel on that section.
    /// </summary>
    public void EditSection(GameObject sectionObject)
    {
        instance = sectionObject;
        ActiveSectionVariable();
        // What a turn restores, until the member changes it.
        viewRotationManager.SetSectionName(sectionTextPanel);
        viewRotationManager.SetSectionColor(sectionImagePanel);
        modifySectionPanel.SetActive(true);
    }

    /// <summary>
    /// Closes the modify panel, which a turn then leaves closed.
    /// </summary>
    public void ClosePanel()
    {
        viewRotationManager.isUpdatingSection = false;
        modifySectionPanel.SetActive(false);
    }

    /// <summary>
    /// Makes instance the section being edited and fills the panel with its name and colour.
    /// </summary>
    public void ActiveSectionVariable()
    {
        section = instance.GetComponent<SectionObject>();
        viewRotationManager.isUpdatingSection = true;
        viewRotationManager.sectionProperties = section.sectionProperties;
        viewRotationManager.currentSelectedSectionId = section.sectionProperties.id;
        sectionTextPanel.text = section.sectionProperties.name;
        if (!string.IsNullOrEmpty(section.sectionProperties.color))
            sectionImagePanel.color = colorConverter.StringToColor(section.sectionProperties.color);
    }

    public void NewName(TextMeshProUGUI sectionText)
    {
        section.sectionProperties.name = sectionText.text;
        section.sectionName.text = sectionText.text;
        SendSection(new JObject { ["name"] = sectionText.text });
    }

    public void NewColor(Image colorImage)
    {
        section.sectionProperties.color = colorConverter.ColorToString(colorImage.color);
        section.background.color = colorImage.color;
        SendSection(new JObject { ["color"] = section.sectionProperties.color });
    }

    void SendSection(JObject changes)
    {
        changes["id"] = section.sectionProperties.id;
        ws.CreateRequest("update section", changes.ToString());
    }

    /// <summary>
    /// Another member's rename or recolour of a section.
    /// </summary>
    public void SectionUpdated(string update)
    {
        var changes = JObject.Parse(update);
        var updated = FindObjectsByType<SectionObject>(FindObjectsSortMode.None).FirstOrDefault(s => s.sectionProperties.id == (string)changes["id"]);
        if (!updated) return;
        if (changes["name"] != null) updated.sectionName.text = updated.sectionProperties.name = (string)changes["name"];
        if (changes["color"] == null) return;
        updated.sectionProperties.color = (string)changes["color"];
        updated.background.color = colorConverter.StringToColor(updated.sectionProperties.color);
    }

    /// <summary>
    /// Takes the child out of the children lists of the section with that id.
    /// </summary>
    public SectionObject GetSectionByID(string sectionId, string childId)
    {
        var found = FindObjectsByType<SectionObject>(FindObjectsSortMode.None).FirstOrDefault(s => s.sectionProperties.id == sectionId);
        if (!found) return null;
        var children = found.sectionProperties.childrenInformation;
        int index = children.iDList.IndexOf(childId);
        if (index >= 0)
        {
            children.iDList.RemoveAt(index);
            children.positionList.RemoveAt(index);
        }
        return found;
    }
}
