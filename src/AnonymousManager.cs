using UnityEngine;

/// <summary>
/// The organiser's review of an anonymous note: accepting publishes it, refusing drops it.
/// </summary>
public class AnonymousManager : MonoBehaviour
{
    public NewNoteProperties actualNoteInPanel;
    public NotificationObject anonymousNotification;
    public WS_Client ws;

    /// <summary>
    /// The review panel stays closed until a note is shown.
    /// </summary>
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void AcceptNote()
    {
        ws.CreateRequest("new note", JsonUtility.ToJson(actualNoteInPanel));
        CloseReview();
    }

    public void RefuseNote()
    {
        CloseReview();
    }

    void CloseReview()
    {
        anonymousNotification.waitingAnonymousNote.Remove(actualNoteInPanel);
        anonymousNotification.nextAnonymous = true;
        NotificationManager.Instance.notificationNumber--;
        anonymousNotification.notifNumber.text = NotificationManager.Instance.notificationNumber.ToString();
        actualNoteInPanel = null;
        gameObject.SetActive(false);
    }
}
