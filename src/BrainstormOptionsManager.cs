using UnityEngine;

/// <summary>
/// The options menu of a session entry; its update and delete options follow the rights.
/// </summary>
public class BrainstormOptionsManager : MonoBehaviour
{
    public GameObject brainstormOptions;
    public GameObject updateOption;
    public GameObject deleteOption;
    public BrainstormInfo brainstormInfo;

    public void SetActiveOptions(bool show, bool canUpdate, bool canDelete)
    {
        brainstormOptions.SetActive(show);
        updateOption.SetActive(canUpdate);
        deleteOption.SetActive(canDelete);
    }

    public void SetBrainstormInfoRef(BrainstormInfo info)
    {
        brainstormInfo = info;
    }

    public void SetParent(Transform parent)
    {
        brainstormOptions.transform.SetParent(parent);
    }

    public void SetPositionOptions(Vector3 position)
    {
        brainstormOptions.transform.position = position;
    }
}
