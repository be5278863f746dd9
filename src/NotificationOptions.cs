/*
 * Asset holding the type, accent colour, icon and localized title key that SetInformation applies
 * to a notification.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NotificationOptions", menuName = "ScriptableObjects/NotificationOptions", order = 2)]
public class NotificationOptions : ScriptableObject
{
    public NotificationType notificationType;
    public Color color;
    public Texture2D icon;
    public string titleTag;
}
