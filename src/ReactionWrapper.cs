/*
 * Serializable wrapper holding a list of ReactionProperties, empty by default.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ReactionWrapper
{
    public List<ReactionProperties> reactionList = new List<ReactionProperties>();
}
