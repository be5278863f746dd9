using System;
using System.Collections.Generic;

/// <summary>
/// One reaction kind: its index in the reaction sprites, and the members who gave it.
/// </summary>
[Serializable]
public class ReactionProperties
{
    public int reactionIndex;
    public List<string> usersId = new List<string>();
}
