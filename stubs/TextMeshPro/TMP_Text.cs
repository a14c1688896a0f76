// Stand-in for TextMeshPro's text components (TMPro): text, colour and a plain line layout for bounds and line count.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int lineCount;
    }

    public class TMP_Text : MonoBehaviour
    {
        const float EmSize = 3.6f;
        string label = string.Empty;

        public virtual string text { get { return label; } set { label = value ?? string.Empty; } }
        public Color color { get; set; } = Color.white;
        public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

        /// <summary>
        /// Splits only at newlines after stripping tags, with no word wrap or font metrics, so line
        /// count and bounds only roughly follow TextMeshPro.
        /// </summary>
        static string[] Lines(string s)
        {
            s = Regex.Replace(s ?? string.Empty, "<[^>]*>", string.Empty);
            return s.Length == 0 ? new string[0] : s.Split('\n');
        }

        public TMP_TextInfo GetTextInfo(string text)
        {
            return new TMP_TextInfo { lineCount = Lines(text).Length };
        }

        public Bounds bounds
        {
            get
            {
                string[] lines = Lines(label);
                int width = 0;
                foreach (string l in lines) width = Math.Max(width, l.Length);
                return new Bounds(Vector3.zero, new Vector3(width * EmSize * 0.5f, lines.Length * EmSize * 1.2f, 0f));
            }
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
