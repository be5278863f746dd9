/*
 * Serializable data for one comment: author, text, date, brainstorm code, reply linkage and a
 * reaction wrapper that starts empty rather than null.
 */
using System;
using UnityEngine;

[Serializable]
public class BrainstormCommentProperties
{
    public string idMember;
    public string idComment;
    public string lastname;
    public string firstname;
    public string brainstormCode;
    public string comment;
    public string dateComment;

    public bool answerComment;
    public string commentToAnswer;
    public string idParentComment;
    public ReactionWrapper reactionListWrapper = new ReactionWrapper();
}
