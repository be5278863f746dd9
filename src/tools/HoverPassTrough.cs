using UnityEngine;

namespace tools
{
    /// <summary>
    /// Keeps the scroll view that scrolling over this object is passed to.
    /// </summary>
    public class HoverPassTrough : MonoBehaviour
    {
        public ScrollRectEx scrollRect;

        public void SetScrollRect(ScrollRectEx scroll)
        {
            scrollRect = scroll;
        }
    }
}
