/*
 * Fills and opens the confirm panel for anonymous notes. Start takes the panel from ViewManager
 * and caches its image and text, so SetAnonymousCanvas needs Start to have run; it colours the
 * image, sets the text and records the note on the panel's AnonymousManager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OrganisatorManager : MonoBehaviour
{
    public GameObject confirmAnonymousCanvas;
    ViewManager viewBrainstormManager;
    ColorConverter colorConverter;

    [SerializeField] Image canvasImage;

    [SerializeField] TextMeshProUGUI canvasText;

    private void Start()
    {
        viewBrainstormManager = FindObjectOfType<ViewManager>();
        colorConverter = FindObjectOfType<ColorConverter>();

        confirmAnonymousCanvas = viewBrainstormManager.anonymousCanvas;

        GetCanvasObject();
    }

    void GetCanvasObject()
    {
        // The image is the first Image under the panel's first VerticalLayoutGroup, and the text
        // is the first TextMeshPro text under that image.
        canvasImage = confirmAnonymousCanvas.GetComponentInChildren<VerticalLayoutGroup>().GetComponentInChildren<Image>();
        canvasText = canvasImage.GetComponentInChildren<TextMeshProUGUI>();
    }

    public void SetAnonymousCanvas(NewNoteProperties noteProperties)
    {
        canvasImage.color = colorConverter.StringToColor(noteProperties.color);
        canvasText.text = noteProperties.text;

        confirmAnonymousCanvas.SetActive(true);
        confirmAnonymousCanvas.GetComponent<AnonymousManager>().actualNoteInPanel = noteProperties;
    }
}
