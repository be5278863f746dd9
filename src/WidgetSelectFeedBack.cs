using UnityEngine;

/// <summary>
/// The mark on the selected session entry.
/// </summary>
public class WidgetSelectFeedBack : MonoBehaviour
{
    public GameObject selectMark;

    public void SetSelectFeedBack(Transform brainstorm)
    {
        selectMark.transform.SetParent(brainstorm);
        selectMark.transform.localPosition = Vector3.zero;
        selectMark.SetActive(true);
    }
}
