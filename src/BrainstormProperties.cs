/*
 * Serializable data for one brainstorm: code, name, image, date text, status, the current user's
 * role, background, organiser, participants and comments, which start as an empty list.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

[Serializable]
public class BrainstormProperties
{
    public string code;
    public string name;
    public string imageID;
    public int idBrainstorm;
    /// <summary>
    /// BrainstormInfo parses this with DateTime.Parse, so it must be a format the current culture
    /// accepts.
    /// </summary>
    public string brainstormDate;
    public int idBrainstormStatus;
    public string libBrainstormStatus;
    /// <summary>
    /// BrainstormInfo gives role 1 update and delete rights without a permission check.
    /// </summary>
    public int idBrainstormRole;
    public string libBrainstormRole;
    public int idBrainstormBackground;
    public string libBrainstormBackground;
    public string organisatorName;
    public string nbrParticipants;
    public BrainstormParticipantsProperties[] participants;
    public BrainstormCommentsList comments = new BrainstormCommentsList();
    public string jsonDocument;
    
    //Only for invitation panel
    public int idInvState;
    public string libInvState;
}
