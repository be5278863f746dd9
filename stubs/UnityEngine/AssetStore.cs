// Stand-in for the asset-store packages: Modern UI Pack's SwitchManager and True Shadow's TrueShadow.
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    public class SwitchManager : MonoBehaviour
    {
        public bool isOn;

        public void AnimateSwitch() => isOn = !isOn;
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
