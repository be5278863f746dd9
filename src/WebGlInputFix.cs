/*
 * Caches the TMP input field in Awake, then removes itself in Start, so the component lives only
 * until its first frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class WebGlInputFix : MonoBehaviour, IPointerDownHandler
{
    private TMP_InputField inputField;

    void Awake()
    {
        inputField = GetComponent<TMP_InputField>();
    }

    void Start()
    {
        Destroy(this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
