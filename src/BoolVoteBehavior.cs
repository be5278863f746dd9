using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Swipe card for a yes/no vote. Dragging right means yes and dragging left means no, and the
/// answer is handed to the parent VoteBool once the card has faded.
/// </summary>
public class BoolVoteBehavior : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Header("Movement")]
    public RectTransform rectTransform;
    public float rotationMultiplier = 0.1f;
    private Vector2 originalPosition; // Position initiale du drag
    private Quaternion originalRotation; // Rotation initiale avant le drag
    private bool voted;

    [Header("Manager")]
    private VoteBool voteBool;

    [Header("Subject")]
    public TextMeshProUGUI subjectTxt;

    void Start()
    {
        // Assigner la RectTransform à partir de l'objet actuel si elle n'est pas déjà définie
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
        originalPosition = rectTransform.anchoredPosition;
        originalRotation = rectTransform.rotation;
        voteBool = GetComponentInParent<VoteBool>();
    }

    public void SetSubjectText(string subject)
    {
        subjectTxt.text = subject;
    }

    /// <summary>
    /// The rest pose is re-captured at each drag start, so a card that was snapped back returns to
    /// where that drag began.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Capture la position initiale du drag (avant le drag)
        originalPosition = rectTransform.anchoredPosition;
        originalRotation = rectTransform.rotation;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Calcul de la différence de mouvement
        Vector2 dragDirection = eventData.position - eventData.pressPosition;

        // Limiter le déplacement horizontal entre -250px (gauche) et 250px (droite)
        rectTransform.anchoredPosition = new Vector2(
            Mathf.Clamp(originalPosition.x + dragDirection.x, -250, 250),
            0
        );

        // Tilt updates only while the card is off its clamp, so it freezes at the edge. With a
        // multiplier of 0.1, a 200px drag to the right gives -20°.
        if (rectTransform.anchoredPosition.x != -250 && rectTransform.anchoredPosition.x != 250)
        {
            // Rotation du gameObject en fonction du mouvement horizontal
            float rotationAngle = -dragDirection.x * rotationMultiplier;
            rectTransform.rotation = Quaternion.Euler(0, 0, rotationAngle);
        }

    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Vérifier la direction du mouvement en fonction de la position au centre
        if (Vector2.Distance(originalPosition, rectTransform.anchoredPosition) > 100f)
        {
            // Concluant
            Vote(originalPosition.x < rectTransform.anchoredPosition.x);

        } else
        {
            // Non concluant
            // Retour à la position et rotation initiales
            rectTransform.anchoredPosition = originalPosition;
            rectTransform.rotation = originalRotation;
        }
    }

    /// <summary>
    /// The voted flag makes repeated button presses and swipes start only one exit.
    /// </summary>
    public void Vote(bool isTrue)
    {
        if (voted) return;
        voted = true;
        StartCoroutine(Disappear(isTrue));
    }

    public IEnumerator Disappear(bool goRight)
    {
        Vector2 finalPosition = goRight ? new Vector2(2000, 0) : new Vector2(-2000, 0);
        Image image = GetComponent<Image>();

        // Alpha drops 0.08 per step, so a fully opaque card needs 13 steps to reach 0 or below.
        // The answer is only reported after that.
        while (image.color.a > 0)
        {
            rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, finalPosition, 0.02f);
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - 0.08f);
            subjectTxt.color = new Color(subjectTxt.color.r, subjectTxt.color.g, subjectTxt.color.b, subjectTxt.color.a - 0.08f);
            yield return new WaitForSeconds(0.01f);
        }

        voteBool.ValidVote(goRight);
    }
}
