/*
 * Names two notification kinds with implicit values, AnonymeNote at 0 and JoinBrainstorm at 1.
 */
using UnityEngine;
public enum NotificationType
{
    AnonymeNote,
    JoinBrainstorm
}
