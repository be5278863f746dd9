// Stand-in for the asset-store packages: Modern UI Pack's SwitchManager and True Shadow's TrueShadow.
using UnityEngine;
using UnityEngine.Events;

namespace Michsky.UI.ModernUIPack
{
    public class SwitchManager : MonoBehaviour
    {
        public bool isOn;
        public UnityEvent OnEvents = new UnityEvent(), OffEvents = new UnityEvent();

        public void AnimateSwitch()
        {
            isOn = !isOn;
            (isOn ? OnEvents : OffEvents).Invoke();
        }
    }
}

namespace LeTai.TrueShadow
{
    public class TrueShadow : MonoBehaviour
    {
        public bool Inset { get; set; }
        public Color Color { get; set; } = new Color(0, 0, 0, 0.5f);
    }
}
