using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The area behind the board's panels: closing it closes every open panel.
/// </summary>
public class CloseUIView : MonoBehaviour
{
    public List<GameObject> panels = new List<GameObject>();

    public void CloseUI()
    {
        foreach (var panel in panels) panel.SetActive(false);
        var area = GetComponent<BoxCollider2D>();
        if (area) area.enabled = false;
    }
}
