/*
 * Serializable record of one brainstorm participant: member id, names, invitation state and role,
 * each kept as id and label.
 */
using System;

[Serializable]
public class BrainstormParticipantsProperties
{
    public int idMember;
    public string lastName;
    public string firstName;
    public int idInvitationState;
    public string libInvitationState;
    public int idBrainstormRole;
    public string libBrainstormRole;
}
