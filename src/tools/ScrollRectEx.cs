using UnityEngine.UI;

namespace tools
{
    /// <summary>
    /// The comments' scroll view, which hovered comments pass their scrolling to.
    /// </summary>
    public class ScrollRectEx : ScrollRect
    {
    }
}
