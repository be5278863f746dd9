using System.Linq;
using UnityEngine;

/// <summary>
/// The dashboard's state kept across a screen turn: the selected session and the open tab.
/// </summary>
public class DashboardRotationManager : RotationManager
{
    public bool isInParticipantsPanel;
    public bool isInCommentsPanel;
    public string selectedBrainstormCode = "";

    public void SetSelectedBrainstorm(BrainstormInfo brainstormInfo, bool selected)
    {
        selectedBrainstormCode = selected ? brainstormInfo.properties.code : "";
    }

    /// <summary>
    /// Drops the scene's own copy of this manager and selects the session again.
    /// </summary>
    public void Init()
    {
        foreach (var other in FindObjectsByType<DashboardRotationManager>(FindObjectsSortMode.None).Where(r => r != this && !r.original))
            Destroy(other.gameObject);
        var lobbyManager = FindFirstObjectByType<LobbyManager>();
        lobbyManager.dashboardRotationManager = this;
        var selected = FindObjectsByType<BrainstormInfo>(FindObjectsSortMode.None).FirstOrDefault(b => b.properties.code == selectedBrainstormCode);
        if (selected) selected.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }
}
