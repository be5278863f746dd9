/*
 * Serializable wrapper holding a brainstorm's comments in a list that starts empty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class BrainstormCommentsList
{
    public List<BrainstormCommentProperties> commentsList = new List<BrainstormCommentProperties>();
}
