/*
 * Groups the scene references for one displayed comment: a plain layout, a reply layout that also
 * shows the quoted text, the reaction row, and the comment's data with a menu anchor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BrainstormCommentObject : MonoBehaviour
{
    [Header("Classic components")]
    public GameObject classicComment;
    public TextMeshProUGUI classicName;
    public TextMeshProUGUI classicCommentText;
    
    [Header("Answer components")]
    public GameObject answerComment;
    public TextMeshProUGUI answerName;
    public TextMeshProUGUI answerCommentText;
    public TextMeshProUGUI textToAnswer;

    [Header("Reaction components")]
    public BrainstormCommentReaction commentReaction;
    
    [Header("Other comments components")]
    public BrainstormCommentProperties properties;
    public RectTransform menuAnchor;
}
