using UnityEngine;

/// <summary>
/// One model choice of the picker.
/// </summary>
public class Model : MonoBehaviour
{
    public Sprite modelImage;
    public VoteModelType modelType;
    public GameObject selectedMark;

    public void SelectModel() => selectedMark.SetActive(true);

    public void UnselectModel() => selectedMark.SetActive(false);
}
