/*
 * Registers itself as Instance in Awake, then keeps a count of shown notifications and a map of
 * them by id. Anonymous-note notifications reuse one fixed object and raise the count, but never
 * enter the map. Because of that, RemoveNotification returns early for them and never lowers the
 * count.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Shows the server's notifications: anonymous notes go to the review pill, the others each get a
/// NotificationObject with the options of their type. Answers go back to the server.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    public static NotificationManager Instance;
    public int notificationNumber;
    public WS_Client ws;
    public NotificationObject anonymousNotification;
    public GameObject notificationPrefab;
    public Transform notificationParent;
    public List<NotificationOptions> notificationOptions = new List<NotificationOptions>();

    readonly Dictionary<int, NotificationObject> notifications = new Dictionary<int, NotificationObject>();

    void Awake()
    {
        Instance = this;
    }

    public void NewNotification(int id, int type, string data)
    {
        notificationNumber++;
        // For this type the data goes to the single anonymous object, so each new one replaces the
        // text of the last.
        if (type == (int)NotificationType.AnonymeNote)
        {
            anonymousNotification.gameObject.SetActive(true);
            anonymousNotification.SetNotification(data);
            return;
        }
        var notification = Instantiate(notificationPrefab, notificationParent).GetComponent<NotificationObject>();
        // Options are matched by type; Find gives null when no entry has that type.
        notification.SetInformation(id, data, notificationOptions.Find(o => (int)o.notificationType == type), this);
        notifications[id] = notification;
    }

    public void MakeRequest(int id, int type, string data, bool accept)
    {
        var answer = new JObject { ["id"] = id, ["type"] = type, ["data"] = data, ["accept"] = accept };
        ws.CreateRequest("notification answer", answer.ToString());
    }

    public void RemoveNotification(int id)
    {
        // Ids not in the map, anonymous ones included, leave the count unchanged.
        if (!notifications.TryGetValue(id, out var notification)) return;
        notifications.Remove(id);
        notificationNumber--;
        Destroy(notification.gameObject);
    }
}
