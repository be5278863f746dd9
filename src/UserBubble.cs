/*
 * A participant's bubble in the vote results. Set fills it from a VoteParticipant, hides its
 * comment icon and highlight, and keeps the manager that later handles its clicks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A participant's bubble in the vote results.
/// </summary>
public class UserBubble : MonoBehaviour, IPointerClickHandler
{
    public string idUser;
    public string nameUser;
    public GameObject iconComment;
    public GameObject highlight;
    public TextMeshProUGUI nameText;
    UserBubbleManager manager;

    public void Set(VoteParticipant participant, UserBubbleManager bubbleManager)
    {
        idUser = participant.id;
        nameUser = participant.name;
        nameText.text = participant.name;
        manager = bubbleManager;
        iconComment.SetActive(false);
        highlight.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // This relies on Set having run first, since manager is only assigned there.
        manager.Highlight(this);
    }
}
