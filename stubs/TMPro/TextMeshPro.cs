// Stand-in for TextMeshPro: text components that keep their text and colour; SetText fills {0} / {0:N} placeholders.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        protected string m_text = "";
        protected Color m_fontColor = Color.white;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public virtual Color color { get => m_fontColor; set => m_fontColor = value; }

        public void SetText(string sourceText) => text = sourceText;

        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0);

        static string Format(string source, params float[] args) =>
            source == null ? "" : Regex.Replace(source, @"\{(\d)(?::(\d+))?\}", m =>
            {
                int i = m.Groups[1].Value[0] - '0';
                if (i >= args.Length) return m.Value;
                return m.Groups[2].Success ? args[i].ToString("F" + m.Groups[2].Value, CultureInfo.InvariantCulture)
                    : args[i].ToString(CultureInfo.InvariantCulture);
            });
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : MonoBehaviour
    {
        protected string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        /// <summary>
        /// Empty in this stub, unlike TextMesh Pro, where it ends editing of the field.
        /// </summary>
        public void DeactivateInputField() { }
    }
}
