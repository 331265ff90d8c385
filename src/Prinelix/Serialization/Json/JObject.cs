/*
 * A small JSON tree with builders, a writer and a parser. Nodes are filled by wrapping a native
 * value (SetValue), by AddField or Add, which turn a NULL node into an OBJECT or an ARRAY, or by
 * the nested Parser, which fills a target node in place by recursive descent. ToString walks the
 * tree through Write, WriteNumber and WriteString. Keys and values sit in parallel lists, so the
 * key at index i names the child at index i.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Prinelix.Serialization.Json
{
    /// <summary>
    /// The game's JSON value: a tagged value (Type, Data) with ordered children, keyed for objects.
    /// A JObject is true when it exists and is not of NULL type; GetField returns null for a
    /// missing key. Numbers keep the CLR type they were made from; parsed numbers are int, long or
    /// double. ToString prints compact JSON in the invariant culture.
    /// </summary>
    public class JObject
    {
        /// <summary>
        /// For an OBJECT, _keys and _children have equal counts. For an ARRAY, _keys stays empty.
        /// </summary>
        private readonly List<JObject> _children = new List<JObject>();
        private readonly List<string> _keys = new List<string>();

        public JType Type { get; private set; }

        /// <summary>The value of a NUMBER, STRING or BOOL; null for NULL, ARRAY and OBJECT.</summary>
        public object Data { get; private set; }

        /// <summary>Array elements or object values in order; empty for other types.</summary>
        public List<JObject> Children
        {
            get { return _children; }
        }

        public JObject()
        {
        }

        /// <summary>Builds an object: runs the init action on the new instance.</summary>
        public JObject(Action<JObject> init)
        {
            // Field initialisers have already run, so init can call AddField or Add at once.
            init(this);
        }

        /// <summary>Parses JSON text. Empty or blank text gives a NULL value; bad text throws JSerializerException.</summary>
        public JObject(string json)
        {
            // The trim includes the BOM, so text made only of a BOM and whitespace returns early.
            if (json == null || json.Trim(' ', '\t', '\r', '\n', '\uFEFF').Length == 0)
                return;

            Parser parser = new Parser(json);
            parser.SkipWhitespace();
            parser.ReadValue(this);
            parser.SkipWhitespace();
            // For "1 2", the 1 is read, and the error reports position 2.
            if (!parser.AtEnd)
                throw parser.Error("unexpected text after the value");
        }

        /// <summary>Wraps a native value: null, bool, string, char, enum (stored as its name) or a number.</summary>
        public JObject(object value)
        {
            SetValue(value);
        }

        public static implicit operator bool(JObject jo)
        {
            // A null reference and a NULL node are both false, so a single check covers a missing
            // field and a JSON null.
            return jo != null && jo.Type != JType.NULL;
        }

        public bool IsNull()
        {
            return Type == JType.NULL;
        }

        /// <summary>The value of the first field with this key, or null when there is none.</summary>
        public JObject GetField(string key)
        {
            // On a value that is not an object, this returns null rather than throwing.
            if (Type != JType.OBJECT)
                return null;

            // IndexOf finds the first match, so a duplicate key from parsed text is read from its
            // first occurrence.
            int index = _keys.IndexOf(key);
            return index < 0 ? null : _children[index];
        }

        /// <summary>Adds a keyed field; an existing field with the same key gets the new value in its place.</summary>
        public void AddField(string key, JObject value)
        {
            // A NULL node becomes an OBJECT; an ARRAY, STRING or other value throws.
            if (Type == JType.NULL)
                Type = JType.OBJECT;
            else if (Type != JType.OBJECT)
                throw new JSerializerException("JObject::AddField:: Cannot add field [" + key + "] to a value of type " + Type + ".");

            // A null value is stored as a fresh node, which Write prints as null.
            if (value == null)
                value = new JObject();

            int index = _keys.IndexOf(key);
            if (index >= 0)
            {
                // The replacement keeps the field's position, so the output order does not change.
                _children[index] = value;
                return;
            }

            _keys.Add(key);
            _children.Add(value);
        }

        public void AddField(string key, string value)
        {
            // The cast picks the wrapping constructor; without it, a string would go to the
            // constructor that parses JSON text.
            AddField(key, new JObject((object)value));
        }

        public void AddField(string key, float value)
        {
            AddField(key, new JObject((object)value));
        }

        public void AddField(string key, int value)
        {
            AddField(key, new JObject((object)value));
        }

        public void AddField(string key, bool value)
        {
            AddField(key, new JObject((object)value));
        }

        /// <summary>Appends an array element; a NULL value becomes an ARRAY first.</summary>
        public void Add(JObject value)
        {
            if (Type == JType.NULL)
                Type = JType.ARRAY;
            else if (Type != JType.ARRAY)
                throw new JSerializerException("JObject::Add:: Cannot add an element to a value of type " + Type + ".");

            // A null element is stored as a fresh node.
            _children.Add(value ?? new JObject());
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void SetValue(object value)
        {
            // Null leaves the node unchanged. Only fresh nodes are passed here, so they stay NULL.
            if (value == null)
                return;

            // This check must come before the switch. An enum's TypeCode is that of its underlying
            // integer and would make it a NUMBER, and Char has no case there. Quality_OFF_ON.OFF
            // is stored as "OFF".
            if (value is Enum || value is char)
            {
                Type = JType.STRING;
                Data = value.ToString();
                return;
            }

            // Types with no case here, such as DateTime or any class that is not IConvertible,
            // reach the default branch and throw.
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.Boolean:
                    Type = JType.BOOL;
                    break;
                case TypeCode.String:
                    Type = JType.STRING;
                    break;
                case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32:
                case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double:
                case TypeCode.Decimal:
                    Type = JType.NUMBER;
                    break;
                default:
                    throw new JSerializerException("JObject:: Cannot wrap a value of type [" + value.GetType().Name + "]; it is not a JSON native type.");
            }
            // Data keeps the original CLR object, so a float stays a float and a byte stays a
            // byte.
            Data = value;
        }

        private void Write(StringBuilder sb)
        {
            switch (Type)
            {
                case JType.NULL:
                    sb.Append("null");
                    break;
                case JType.BOOL:
                    sb.Append((bool)Data ? "true" : "false");
                    break;
                case JType.STRING:
                    WriteString(sb, (string)Data);
                    break;
                case JType.NUMBER:
                    WriteNumber(sb, Data);
                    break;
                case JType.ARRAY:
                    sb.Append('[');
                    // A comma goes before every element but the first, so an empty array prints as
                    // [].
                    for (int i = 0; i < _children.Count; i++)
                    {
                        if (i > 0)
                            sb.Append(',');
                        _children[i].Write(sb);
                    }
                    sb.Append(']');
                    break;
                case JType.OBJECT:
                    sb.Append('{');
                    for (int i = 0; i < _children.Count; i++)
                    {
                        if (i > 0)
                            sb.Append(',');
                        WriteString(sb, _keys[i]);
                        sb.Append(':');
                        _children[i].Write(sb);
                    }
                    sb.Append('}');
                    break;
            }
        }

        private static void WriteNumber(StringBuilder sb, object number)
        {
            // Floats print their shortest round-trip text. NaN and infinities are not JSON numbers,
            // so they are written as strings, which GetValue<float>/<double> parse back.
            bool real = number is float || number is double;
            // Only float and double use "R"; integers and decimals use the default format. A
            // double 1e20 prints as 1E+20, which JSON accepts.
            string text = ((IFormattable)number).ToString(real ? "R" : null, CultureInfo.InvariantCulture);
            if (real && !double.IsFinite(Convert.ToDouble(number)))
                WriteString(sb, text);
            else
                sb.Append(text);
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20)
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>A recursive-descent reader of one JSON text.</summary>
        private class Parser
        {
            private readonly string _text;
            /// <summary>
            /// _pos is the index of the next character to read; AtEnd is true once it reaches the
            /// length.
            /// </summary>
            private int _pos;

            public Parser(string text)
            {
                _text = text;
                // A BOM is skipped only at the very start; SkipWhitespace does not treat it as
                // whitespace.
                if (_text.Length > 0 && _text[0] == '\uFEFF')
                    _pos = 1;
            }

            public bool AtEnd
            {
                get { return _pos >= _text.Length; }
            }

            public JSerializerException Error(string message)
            {
                // The position is the index where reading stopped.
                return new JSerializerException("JObject::Parse:: Invalid JSON at position " + _pos + ": " + message + ".");
            }

            public void SkipWhitespace()
            {
                // Only the four JSON whitespace characters are skipped.
                while (_pos < _text.Length && (_text[_pos] == ' ' || _text[_pos] == '\t' || _text[_pos] == '\n' || _text[_pos] == '\r'))
                    _pos++;
            }

            public void ReadValue(JObject target)
            {
                if (AtEnd)
                    throw Error("unexpected end of text");

                char c = _text[_pos];
                // The caller has already made the target; its Type and children are filled in
                // place.
                if (c == '{')
                {
                    _pos++;
                    target.Type = JType.OBJECT;
                    SkipWhitespace();
                    if (TryConsume('}'))
                        return;
                    do
                    {
                        SkipWhitespace();
                        // Keys must be quoted strings, so {a:1} throws here.
                        if (AtEnd || _text[_pos] != '"')
                            throw Error("expected a field name");
                        string key = ReadString();
                        SkipWhitespace();
                        if (!TryConsume(':'))
                            throw Error("expected ':'");
                        SkipWhitespace();
                        JObject value = new JObject();
                        ReadValue(value);
                        // Keys are appended with no duplicate check, unlike AddField.
                        target._keys.Add(key);
                        target._children.Add(value);
                        SkipWhitespace();
                    }
                    while (TryConsume(','));
                    if (!TryConsume('}'))
                        throw Error("expected ',' or '}'");
                }
                else if (c == '[')
                {
                    _pos++;
                    target.Type = JType.ARRAY;
                    SkipWhitespace();
                    if (TryConsume(']'))
                        return;
                    do
                    {
                        SkipWhitespace();
                        JObject value = new JObject();
                        ReadValue(value);
                        target._children.Add(value);
                        SkipWhitespace();
                    }
                    while (TryConsume(','));
                    if (!TryConsume(']'))
                        throw Error("expected ',' or ']'");
                }
                else if (c == '"')
                {
                    target.SetValue(ReadString());
                }
                else if (c == '-' || (c >= '0' && c <= '9'))
                {
                    // This sets the fields directly, keeping the int, long or double that
                    // ReadNumber returns.
                    target.Type = JType.NUMBER;
                    target.Data = ReadNumber();
                }
                else if (TryConsumeWord("true"))
                {
                    target.SetValue(true);
                }
                else if (TryConsumeWord("false"))
                {
                    target.SetValue(false);
                }
                else if (!TryConsumeWord("null"))
                {
                    throw Error("unexpected character '" + c + "'");
                }
            }

            private bool TryConsume(char c)
            {
                if (AtEnd || _text[_pos] != c)
                    return false;
                _pos++;
                return true;
            }

            private bool TryConsumeWord(string word)
            {
                if (string.CompareOrdinal(_text, _pos, word, 0, word.Length) != 0)
                    return false;
                _pos += word.Length;
                return true;
            }

            private string ReadString()
            {
                // The caller has checked that the current character is '"'.
                _pos++; // opening quote
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    if (AtEnd)
                        throw Error("unterminated string");
                    char c = _text[_pos++];
                    if (c == '"')
                        return sb.ToString();
                    if (c != '\\')
                    {
                        // Raw control characters inside a string are accepted as they are.
                        sb.Append(c);
                        continue;
                    }
                    if (AtEnd)
                        throw Error("unterminated escape");
                    char e = _text[_pos++];
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case '/': sb.Append('/'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            int code;
                            // Exactly four hex digits are needed; "00e9" gives 233. A surrogate
                            // pair arrives as two escapes, and each is appended as one char.
                            if (_pos + 4 > _text.Length || !int.TryParse(_text.Substring(_pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                                throw Error("bad \\u escape");
                            sb.Append((char)code);
                            _pos += 4;
                            break;
                        default:
                            throw Error("unknown escape '\\" + e + "'");
                    }
                }
            }

            // Integers become int, or long when they do not fit; everything else becomes double.
            private object ReadNumber()
            {
                int start = _pos;
                bool integral = true;
                // The minus is optional, and at least one digit must follow. Leading zeros are
                // accepted, so "007" becomes 7.
                TryConsume('-');
                if (!ReadDigits())
                    throw Error("expected a digit");
                if (TryConsume('.'))
                {
                    integral = false;
                    if (!ReadDigits())
                        throw Error("expected a digit after '.'");
                }
                if (TryConsume('e') || TryConsume('E'))
                {
                    integral = false;
                    if (!TryConsume('+'))
                        TryConsume('-');
                    if (!ReadDigits())
                        throw Error("expected an exponent");
                }

                string s = _text.Substring(start, _pos - start);
                // "-0" skips the integer path, so it becomes the double -0.0 and keeps its sign.
                if (integral && s != "-0")
                {
                    int i;
                    // "42" becomes an int and "3000000000" a long. "1e3" becomes the double 1000,
                    // and a number past the long range, such as "99999999999999999999", also falls
                    // through to double.
                    if (int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
                        return i;
                    long l;
                    if (long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                        return l;
                }
                return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            private bool ReadDigits()
            {
                int start = _pos;
                while (!AtEnd && _text[_pos] >= '0' && _text[_pos] <= '9')
                    _pos++;
                // True when at least one digit was read.
                return _pos > start;
            }
        }
    }
}
