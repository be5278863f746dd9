using System;
using UnityEngine;

/// <summary>
/// One note as exchanged with the server. id is "member#version".
/// </summary>
[Serializable]
public class NewNoteProperties
{
    public string id;
    public Vector3 position;
    public string color;
    public string text;
    public string textColor;
    public string creatorName;
    public string creatorNameColor;
    public int shapeIndex;
    public bool isPicked;
    public bool isAnonymous;
    public bool isVisible;
    public ReactionWrapper reactionListWrapper = new ReactionWrapper();
    /// <summary>
    /// Id of the section holding the note; empty outside any section.
    /// </summary>
    public string parentId = string.Empty;
}
