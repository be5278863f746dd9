// Stand-in for TextMesh Pro: texts with parsed <link> tags laid on one line, input fields and dropdowns.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : Object { }

    public struct TMP_LinkInfo
    {
        internal string id;
        public int linkTextfirstCharacterIndex, linkTextLength;
        public string GetLinkID() => id;
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public class TMP_Text : MaskableGraphic
    {
        static readonly Regex Tag = new Regex("<[^>]*>");
        static readonly Regex Link = new Regex("<link=\"?([^\">]*)\"?>(.*?)</link>", RegexOptions.Singleline);
        string value = "";
        public TMP_FontAsset font;
        public float fontSize = 36;
        public Vector4 margin;
        public TMP_TextInfo textInfo { get; private set; } = new TMP_TextInfo();

        public virtual string text
        {
            get => value;
            set { this.value = value ?? ""; Parse(); }
        }

        void Parse()
        {
            var links = new List<TMP_LinkInfo>();
            foreach (Match m in Link.Matches(value))
                links.Add(new TMP_LinkInfo
                {
                    id = m.Groups[1].Value,
                    linkTextfirstCharacterIndex = Tag.Replace(value.Substring(0, m.Index), "").Length,
                    linkTextLength = Tag.Replace(m.Groups[2].Value, "").Length
                });
            textInfo = new TMP_TextInfo { linkInfo = links.ToArray() };
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public static class TMP_TextUtilities
    {
        // One unit a visible character from the text's position, on one line: the link holding the character under the point, or -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            // A text on a (screen space overlay) canvas is hit at the screen point.
            var point = camera != null && text.GetComponentInParent<Canvas>() == null ? camera.ScreenToWorldPoint(position) : position;
            var origin = text.transform.position;
            if (point.y < origin.y - 0.5f || point.y > origin.y + 0.5f) return -1;
            // Each visible character counts as one world unit wide, so a point 3.4 units right of
            // the text's position hits character index 3; TextMesh Pro measures the real glyph
            // bounds instead.
            int index = (int)System.Math.Floor(point.x - origin.x);
            var links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
                if (index >= links[i].linkTextfirstCharacterIndex && index < links[i].linkTextfirstCharacterIndex + links[i].linkTextLength) return i;
            return -1;
        }
    }

    public class TMP_InputField : Selectable
    {
        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        [System.Serializable]
        public class SubmitEvent : UnityEvent<string> { }
        string value = "";
        public TMP_Text textComponent;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        public string text
        {
            get => value;
            set
            {
                if (this.value == (value ?? "")) return;
                this.value = value ?? "";
                if (textComponent != null) textComponent.text = this.value;
                onValueChanged.Invoke(this.value);
            }
        }

        /// <summary>
        /// This does nothing here, where TextMesh Pro's call gives the field input focus.
        /// </summary>
        public void ActivateInputField() { }
    }

    public class TMP_Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        [System.Serializable]
        public class DropdownEvent : UnityEvent<int> { }
        int selected;
        public List<OptionData> options = new List<OptionData>();
        public TMP_Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get => selected;
            set { if (selected == value) return; SetValueWithoutNotify(value); onValueChanged.Invoke(selected); }
        }

        public void SetValueWithoutNotify(int input)
        {
            selected = Mathf.Clamp(input, 0, System.Math.Max(0, options.Count - 1));
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null && selected < options.Count) captionText.text = options[selected].text;
        }

        public void AddOptions(List<string> texts) => options.AddRange(texts.Select(t => new OptionData(t)));
    }
}
