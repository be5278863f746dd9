using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tabs of the dashboard's right panel.
/// </summary>
public class RightPanelManager : MonoBehaviour
{
    public Button ongletParticipant;
    public Button ongletComment;
}
