using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board's view: its role assets (the organiser's first), the tool bar and the anonymous
/// review canvas.
/// </summary>
public class ViewManager : MonoBehaviour
{
    public GameObject anonymousCanvas;
    public ViewRotationManager viewRotationManager;
    public List<BrainstormActions> brainstormRoles = new List<BrainstormActions>();
    public ToolBarManager toolBarManager;

    void Awake()
    {
        var gameManager = FindFirstObjectByType<GameManager>();
        if (gameManager) gameManager.viewBrainstormManager = this;
    }
}
