using UnityEngine;


/// <summary>
/// Serializable, so Unity can serialize both public fields, pairing an image ID with its brainstorm
/// info.
/// </summary>
[System.Serializable]
public class BrainstormAndimageID
{
    public string imageID;
    public BrainstormInfo brainstormInfo;
}
