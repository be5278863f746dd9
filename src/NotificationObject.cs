/*
 * Drives a notification widget in two modes. For anonymous notes, SetNotification queues the
 * parsed note and opens a collapsed pill, ChangeNotification animates the pill's width and closes
 * it five seconds later, and ShowAnonymousPanel passes the first queued note to the organiser
 * panel. For listed notifications, SetInformation fills the title, text, icon and colour from a
 * JSON payload and an options asset, and the accept or refuse handler reports the answer and
 * removes the entry.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Components;

public class NotificationObject : MonoBehaviour
{
    GameManager gameManager;
    OrganisatorManager organisatorManager;

    public RectTransform notifBkgd;
    public AnimationCurve openCurve;
    public TextMeshProUGUI notifNumber;
    public TextMeshProUGUI notifText;
    /// <summary>
    /// True from opening the pill until its auto-close starts; it stops a second open and tells
    /// ChangeNotification whether to schedule the close.
    /// </summary>
    bool canClose;

    [Header("Test")]
    public int id;
    public string data;

    public NotificationType type;

    NotificationManager notificationManager;

    public List<NewNoteProperties> waitingAnonymousNote = new List<NewNoteProperties>();
    /// <summary>
    /// Lets ShowAnonymousPanel open a note; it is cleared on showing one and set again once the
    /// confirm canvas is closed.
    /// </summary>
    public bool nextAnonymous = true;
    //Data

    public TextMeshProUGUI titleText;
    public Image icon;
    public Image colorLine;

    public LocalizeStringEvent localizeEvent;
    public void SetNotification(string notificationValue)
    {
        NewNoteProperties jsonValue = JsonUtility.FromJson<NewNoteProperties>(notificationValue);
        waitingAnonymousNote.Add(jsonValue);

        if (!gameManager)
        {
            gameManager = FindFirstObjectByType<GameManager>();
        }

        notifNumber.transform.parent.gameObject.SetActive(true);
        notifNumber.text = NotificationManager.Instance.notificationNumber.ToString();

        if (!canClose)
        {
            notifText.text = "new anonymous note";
            canClose = true;
            // A width of exactly 100 is the collapsed size, so the expand to 500 only starts from
            // a fully closed pill.
            if (notifBkgd.sizeDelta.x == 100f)
            {
                StartCoroutine(ChangeNotification(500f));
            }
        }
    }

    public IEnumerator ChangeNotification(float targetLength)
    {
        float duration = 0.5f;
        float startTime = Time.time;
        Vector2 initialSizeBkgd = notifBkgd.sizeDelta;
        float targetSize = targetLength; //close || open

        while (Time.time < startTime + duration)
        {
            // t runs from 0 to 1 over the half second; for example, 0.25 s in, t is 0.5, and if
            // the curve gives 0.5 the width is 300, halfway from 100 to 500.
            float t = (Time.time - startTime) / duration;
            float curveValue = openCurve.Evaluate(t);

            float newSize = Mathf.Lerp(initialSizeBkgd.x, targetSize, curveValue);

            notifBkgd.sizeDelta = new Vector2(newSize, initialSizeBkgd.y);

            yield return null;
        }

        // Snaps to the exact target because the loop ends before t reaches 1; the width == 100
        // checks depend on this.
        notifBkgd.sizeDelta = new Vector2(targetSize, initialSizeBkgd.y);

        if (canClose)
        {
            yield return new WaitForSeconds(5f);
            // The next line clears canClose before this collapse run checks it after its
            // animation, so that run ends in the queue check unless canClose is set again
            // meanwhile.
            StartCoroutine(ChangeNotification(100f));
            canClose = false;
            yield break;
        }

        // After a collapse, the widget is switched off only when no anonymous notes are waiting.
        if (waitingAnonymousNote.Count == 0)
        {
            gameObject.SetActive(false);
            yield break;
        }
    }

    public void ShowAnonymousPanel()
    {
        if(waitingAnonymousNote.Count > 0)
        {
            if (!organisatorManager)
            {
                organisatorManager = FindObjectOfType<OrganisatorManager>();
            }

            if (!organisatorManager.confirmAnonymousCanvas.activeSelf)
            {
                nextAnonymous = true;
            }

            if (nextAnonymous)
            {
                notifNumber.transform.parent.gameObject.SetActive(true);
                notifNumber.text = NotificationManager.Instance.notificationNumber.ToString();
                nextAnonymous = false;
                // The first queued note is shown but not removed from the queue here.
                organisatorManager.SetAnonymousCanvas(waitingAnonymousNote[0]);

            }  
        }
        else
        {
            notifText.text = "no more anonymous note";
            canClose = true;
            if (notifBkgd.sizeDelta.x == 100f)
            {
                StartCoroutine(ChangeNotification(500f));
            }
        }
    }

    public void SetInformation(int id, string data, NotificationOptions options, NotificationManager manager)
    {
        this.id = id;
        this.data = data;
        type = options.notificationType;

        notificationManager = manager;

        SetTitleText(options.titleTag);

        // data must parse as a JSON object; its text property is preferred, then name, and with
        // neither property notifText keeps its old text.
        JObject jsonObject = JObject.Parse(data);

        if (jsonObject.TryGetValue("text", out JToken textPropertyValue))
        {
            SetNotifText(textPropertyValue.ToString());
        }
        else if (jsonObject.TryGetValue("name", out JToken namePropertyValue))
        {
            SetNotifText(namePropertyValue.ToString());
        }

        SetImage(options.icon);
        SetColor(options.color);
    }

    public void SetTitleText(string title)
    {
        localizeEvent.StringReference.SetReference("GUI", title);
    }

    public void SetNotifText(string text)
    {
        notifText.text = text;
    }

    public void SetImage(Texture2D image)
    {
        icon.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
    }

    public void SetColor(Color color)
    {
        colorLine.color = color;
    }
    public void ValidNotification()
    {
        Debug.Log("id : " + id.ToString());
        // Reports acceptance with the notification's id, type and original data, then drops the
        // entry from the manager.
        notificationManager.MakeRequest(id, (int)type, data, true);
        notificationManager.RemoveNotification(id);
    }

    public void RefuseNotification()
    {
        notificationManager.MakeRequest(id, (int)type, data, false);
        notificationManager.RemoveNotification(id);
    }

}
