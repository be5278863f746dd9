/*
 * Declares a value type pairing an integer id and name with a scene GameObject, plus a four-state
 * status enum.
 */
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public struct BrainstormSearchInfo
{
    public int brainstormId;
    public string brainstormName;
    public GameObject brainstormObject;
}

public enum BrainstormStatus
{
    /// <summary>
    /// As the first member, wait has value 0, so a default BrainstormStatus equals wait.
    /// </summary>
    wait,
    paused,
    started,
    cancel
}
