using UnityEngine;

namespace tools
{
    /// <summary>
    /// Sizes a comment: a reply is laid narrower than a comment.
    /// </summary>
    public class TMPSizeFitter : MonoBehaviour
    {
        public bool isAnswer;
        public float commentWidth = 400;
        public float answerWidth = 340;

        void Update()
        {
            var rect = (RectTransform)transform;
            rect.sizeDelta = new Vector2(isAnswer ? answerWidth : commentWidth, rect.sizeDelta.y);
        }
    }
}
