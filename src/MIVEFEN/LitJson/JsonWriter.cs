/*
 * Builds JSON text in a StringBuilder one token at a time, adding commas and, when PrettyPrint is
 * on, line breaks with four-space indents. A stack holds one flag per open object or array telling
 * whether it is still empty. BeforeValue uses that flag to put a comma before every element but
 * the first, and afterName lets a value follow its property name without one. Callers must balance
 * each start with an end and write exactly one value after each property name.
 */
using System.Collections.Generic;
using System.Text;

namespace MIVEFEN.LitJson
{
    public class JsonWriter
    {
        private readonly StringBuilder builder;
        /// <summary>
        /// True while the container at that depth has no element yet. The stack depth also sets the
        /// indent.
        /// </summary>
        private readonly Stack<bool> emptyContainers = new Stack<bool>();
        /// <summary>
        /// Set by WritePropertyName so that the next value is not taken as a new element.
        /// </summary>
        private bool afterName;

        public bool PrettyPrint { get; set; }

        public JsonWriter() : this(new StringBuilder())
        {
        }

        public JsonWriter(StringBuilder builder)
        {
            this.builder = builder;
        }

        public void WriteObjectStart()
        {
            Open('{');
        }

        public void WriteObjectEnd()
        {
            Close('}');
        }

        public void WriteArrayStart()
        {
            Open('[');
        }

        public void WriteArrayEnd()
        {
            Close(']');
        }

        public void WritePropertyName(string name)
        {
            BeforeValue();
            WriteQuoted(name);
            builder.Append(PrettyPrint ? ": " : ":");
            afterName = true;
        }

        public void Write(string value)
        {
            BeforeValue();
            if (value == null)
                builder.Append("null");
            else
                WriteQuoted(value);
        }

        public void Write(bool value)
        {
            WriteRaw(value ? "true" : "false");
        }

        /// <summary>
        /// The text is appended unchecked, so callers must pass valid JSON.
        /// </summary>
        public void WriteRaw(string json)
        {
            BeforeValue();
            builder.Append(json);
        }

        public override string ToString()
        {
            return builder.ToString();
        }

        private void Open(char c)
        {
            BeforeValue();
            builder.Append(c);
            emptyContainers.Push(true);
        }

        private void Close(char c)
        {
            // A container that got elements closes on its own line at the outer indent, since the
            // pop has already lowered the depth. An empty one closes right after it opened, as in
            // {}.
            if (!emptyContainers.Pop())
                NewLine();
            builder.Append(c);
        }

        private void BeforeValue()
        {
            if (afterName)
            {
                afterName = false;
                return;
            }
            // At top level there is no container, so there is no comma or newline.
            if (emptyContainers.Count == 0)
                return;
            // Pops the current flag and pushes false to mark the container non-empty. The comma
            // goes only before the second and later elements.
            if (!emptyContainers.Pop())
                builder.Append(',');
            emptyContainers.Push(false);
            NewLine();
        }

        private void NewLine()
        {
            // Indent is four spaces per open container; a property in an object inside an array
            // gets 8.
            if (PrettyPrint)
                builder.Append('\n').Append(' ', emptyContainers.Count * 4);
        }

        private void WriteQuoted(string s)
        {
            builder.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            builder.Append(c);
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
