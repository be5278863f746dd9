/*
 * Gives other components access to one Image, reactionImage, through a public field.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommentReactionUIObject : MonoBehaviour
{
    public Image reactionImage;
}
