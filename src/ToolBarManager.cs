using UnityEngine;

/// <summary>
/// The board's tool bar.
/// </summary>
public class ToolBarManager : MonoBehaviour
{
    public VoteTool voteTool;

    public void SetInteractOpenVoteToolBtn(bool state)
    {
        voteTool.SetInteractableOpenVoteToolButton(state);
    }
}
