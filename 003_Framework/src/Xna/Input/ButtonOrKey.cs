using System;
using System.Xml.Linq;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;

namespace Galsavel.Framework.Xna.Input
{
    /// <summary>
    /// Provides a representation of either a MouseButton, or a Key of the Microsoft.XNA.Framework.Input.Keys enumeration.
    /// This structure is read-only.
    /// </summary>
    public struct ButtonOrKey : IEquatable<ButtonOrKey>, IXSerializable<ButtonOrKey>, IXSerializable
    {
        private MouseButton? button;
        private Microsoft.Xna.Framework.Input.Keys? key;

        /// <summary>
        /// Gets a read-only holder of no button nor key.
        /// </summary>
        public static ButtonOrKey Empty = new ButtonOrKey();

        /// <summary>
        /// Constructs a ButtonOrKey from a MouseButton.
        /// </summary>
        /// <param name="button">The MouseButton to hold within this structure.</param>
        public ButtonOrKey(MouseButton button)
        {
            key = null;
            this.button = button;
        }
        /// <summary>
        /// Constructs a ButtonOrKey from a Microsoft.XNA.Framework.Input.Keys value.
        /// </summary>
        /// <param name="key">The value within the enumeration to hold within this structure.</param>
        public ButtonOrKey(Microsoft.Xna.Framework.Input.Keys key)
        {
            this.key = key;
            button = null;
        }

        /// <summary>
        /// Converts the value of this ButtonOrKey structure to its equivalent string representation.
        /// </summary>
        /// <param name="friendlyName">Whether the string returned should be formatted for display.</param>
        /// <param name="shortened">Whether to shorten the string returned for display purposes.</param>
        public string ToString(bool friendlyName, bool shortened = false)
        {
            if (key != null)
            {
                if (friendlyName)
                {
                    switch (key)
                    {
                        case Microsoft.Xna.Framework.Input.Keys.D0:
                        case Microsoft.Xna.Framework.Input.Keys.D1:
                        case Microsoft.Xna.Framework.Input.Keys.D2:
                        case Microsoft.Xna.Framework.Input.Keys.D3:
                        case Microsoft.Xna.Framework.Input.Keys.D4:
                        case Microsoft.Xna.Framework.Input.Keys.D5:
                        case Microsoft.Xna.Framework.Input.Keys.D6:
                        case Microsoft.Xna.Framework.Input.Keys.D7:
                        case Microsoft.Xna.Framework.Input.Keys.D8:
                        case Microsoft.Xna.Framework.Input.Keys.D9:
                            return key.Value.ToStringInvariant().Substring(1);
                        case Microsoft.Xna.Framework.Input.Keys.Add:
                            if (shortened)
                                return "+";
                            return "NumPad +";
                        case Microsoft.Xna.Framework.Input.Keys.Back:
                            if (shortened)
                                return "Back";
                            return "Backspace";
                        case Microsoft.Xna.Framework.Input.Keys.OemPlus:
                            return "=";
                        case Microsoft.Xna.Framework.Input.Keys.Subtract:
                            if (shortened)
                                return "-";
                            return "NumPad -";
                        case Microsoft.Xna.Framework.Input.Keys.OemMinus:
                            return "-";
                        case Microsoft.Xna.Framework.Input.Keys.OemPeriod:
                            return ".";
                        case Microsoft.Xna.Framework.Input.Keys.Decimal:
                            if (shortened)
                                return ".";
                            return "NumPad .";
                        case Microsoft.Xna.Framework.Input.Keys.Divide:
                            if (shortened)
                                return "/";
                            return "NumPad /";
                        case Microsoft.Xna.Framework.Input.Keys.Escape:
                            if (shortened)
                                return "Esc";
                            return "Escape";
                        case Microsoft.Xna.Framework.Input.Keys.Insert:
                            if (shortened)
                                return "Ins";
                            return "Insert";
                        case Microsoft.Xna.Framework.Input.Keys.LeftAlt:
                            if (shortened)
                                return "LAlt";
                            return "Left Alt";
                        case Microsoft.Xna.Framework.Input.Keys.RightAlt:
                            if (shortened)
                                return "RAlt";
                            return "Right Alt";
                        case Microsoft.Xna.Framework.Input.Keys.LeftControl:
                            if (shortened)
                                return "LCtrl";
                            return "Left Control";
                        case Microsoft.Xna.Framework.Input.Keys.RightControl:
                            if (shortened)
                                return "RCtrl";
                            return "Right Control";
                        case Microsoft.Xna.Framework.Input.Keys.LeftShift:
                            if (shortened)
                                return "LShift";
                            return "Left Shift";
                        case Microsoft.Xna.Framework.Input.Keys.RightShift:
                            if (shortened)
                                return "RShift";
                            return "Right Shift";
                        case Microsoft.Xna.Framework.Input.Keys.Multiply:
                            if (shortened)
                                return "*";
                            return "NumPad *";
                        case Microsoft.Xna.Framework.Input.Keys.None:
                            if (shortened)
                                return "";
                            return "None";
                        case Microsoft.Xna.Framework.Input.Keys.NumPad0:
                            if (shortened)
                                return "N0";
                            return "NumPad 0";
                        case Microsoft.Xna.Framework.Input.Keys.NumPad1:
                            if (shortened)
                                return "N1";
                            return "NumPad 1";
                        case Microsoft.Xna.Framework.Input.Keys.NumPad2:
                            if (shortened)
                                return "N2";
                            return "NumPad 2";
                        case Microsoft.Xna.Framework.Input.Keys.NumPad3:
                            if (shortened)
                                return "N3";
                            return "NumPad 3";
                        case Microsoft.Xna.Framework.Input.Keys.NumPad4:
                            if (shortened)
                                return "N4";
                            return "NumPad 4";
                        case Microsoft.Xna.Framework.Input.Keys.NumPad5:
                            if (shortened)
                                return "N5";
                            return "NumPad 5";
                        case Microsoft.Xna.Framework.Input.Keys.NumPad6:
                            if (shortened)
                                return "N6";
                            return "NumPad 6";
                        case Microsoft.Xna.Framework.Input.Keys.NumPad7:
                            if (shortened)
                                return "N7";
                            return "NumPad 7";
                        case Microsoft.Xna.Framework.Input.Keys.NumPad8:
                            if (shortened)
                                return "N8";
                            return "NumPad 8";
                        case Microsoft.Xna.Framework.Input.Keys.NumPad9:
                            if (shortened)
                                return "N9";
                            return "NumPad 9";
                        case Microsoft.Xna.Framework.Input.Keys.OemBackslash:
                            return "\\";
                        case Microsoft.Xna.Framework.Input.Keys.OemCloseBrackets:
                            return "]";
                        case Microsoft.Xna.Framework.Input.Keys.OemOpenBrackets:
                            return "[";
                        case Microsoft.Xna.Framework.Input.Keys.OemComma:
                            return ",";
                        case Microsoft.Xna.Framework.Input.Keys.OemPipe:
                            return "\\";
                        case Microsoft.Xna.Framework.Input.Keys.OemQuestion:
                            return "/";
                        case Microsoft.Xna.Framework.Input.Keys.OemQuotes:
                            return "'";
                        case Microsoft.Xna.Framework.Input.Keys.OemSemicolon:
                            return ";";
                        case Microsoft.Xna.Framework.Input.Keys.OemTilde:
                            return "~";
                        case Microsoft.Xna.Framework.Input.Keys.PageDown:
                            if (shortened)
                                return "PgDn";
                            return "Page Down";
                        case Microsoft.Xna.Framework.Input.Keys.PageUp:
                            if (shortened)
                                return "PgUp";
                            return "Page Up";
                        case Microsoft.Xna.Framework.Input.Keys.PrintScreen:
                            if (shortened)
                                return "PrtSc";
                            return "Print Screen";
                        case Microsoft.Xna.Framework.Input.Keys.Delete:
                            if (shortened)
                                return "Del";
                            return "Delete";
                    }
                }
                if (friendlyName && shortened)
                    return key.Value.ToStringInvariant().Substring(0, Math.Min(5, key.Value.ToStringInvariant().Length));
                return key.Value.ToStringInvariant();
            }
            else if (button != null)
            {
                return button.Value.ToStringInvariant();
            }
            else
            {
                if (friendlyName && shortened)
                    return "";
                return "None";
            }
        }
        /// <see cref="ToString(Boolean, Boolean)" />
        public override string ToString()
        {
            return ToString(false);
        }
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        public override bool Equals(object obj)
        {
            return obj is ButtonOrKey && Equals((ButtonOrKey)obj);
        }
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="p">The object to compare with the current object.</param>
        public bool Equals(ButtonOrKey p)
        {
            if (key != null && p.key != null)
                return key.Value == p.key.Value;
            if (button != null && p.button != null)
            {
                return button.Value == p.button.Value;
            }
            if (IsEmpty && p.IsEmpty)
                return true;
            return false;
        }

        /// <summary>
        /// Gets the hash code for this object.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)Key
                ^ (int)Button;
        }

        /// <summary>
        /// Compares two ButtonOrKeys for equality.
        /// </summary>
        /// <param name="lhs">The ButtonOrKey on the left of the equals sign.</param>
        /// <param name="rhs">The ButtonOrKey on the right of the equals sign.</param>
        public static bool operator ==(ButtonOrKey lhs, ButtonOrKey rhs)
        {
            return lhs.Equals(rhs);
        }
        /// <summary>
        /// Compares two ButtonOrKeys for inequality.
        /// </summary>
        /// <param name="lhs">The ButtonOrKey on the left of the non-equals sign.</param>
        /// <param name="rhs">The ButtonOrKey on the right of the non-equals sign.</param>
        public static bool operator !=(ButtonOrKey lhs, ButtonOrKey rhs)
        {
            return !lhs.Equals(rhs);
        }

        /// <summary>
        /// Implicitly converts a MouseButton to a ButtonOrKey.
        /// </summary>
        /// <param name="b">The MouseButton to convert.</param>
        public static implicit operator ButtonOrKey(MouseButton b)
        {
            return new ButtonOrKey(b);
        }

        /// <summary>
        /// Implicitly converts an enumeration value from Microsoft.XNA.Framework.Input.Keys to an underlying structure interptreted as ButtonOrKey.
        /// </summary>
        /// <param name="k">The value to convert to a ButtonOrKey.</param>
        public static implicit operator ButtonOrKey(Microsoft.Xna.Framework.Input.Keys k)
        {
            return new ButtonOrKey(k);
        }

        /// <summary>
        /// Creates an XML represenation of this ButtonOrKey.
        /// </summary>
        /// <param name="name">The name to give this xml element.</param>
        /// <returns>An XML represenation of this ButtonOrKey.</returns>
        public XElement ToXml(string name = null)
        {
            XElement xml = new XElement("ButtonOrKey");
            if (button.HasValue)
                xml.Add(new XAttribute("button", button.Value.ToString()));
            if (key.HasValue)
                xml.Add(new XAttribute("key", key.Value.ToString()));
            if (!String.IsNullOrEmpty(name))
                xml.Add(new XAttribute("name", name));
            return xml;
        }

        /// <summary>
        /// Sets the ButtonOrKey values of this ButtonOrKey based on the XML.
        /// </summary>
        /// <param name="xml">The XML representation of the ButtonOrKey.</param>
        /// <returns>This ButtonOrKey with the values read from the XML.</returns>
        public ButtonOrKey FromXml(XElement xml)
        {
            MouseButton b;
            if (xml.Attribute("button") != null && Enum.TryParse(xml.Attribute("button").Value, true, out b))
            {
                button = b;
            }
            Microsoft.Xna.Framework.Input.Keys k;
            if (xml.Attribute("key") != null && Enum.TryParse(xml.Attribute("key").Value, true, out k))
            {
                key = k;
            }
            return this;
        }

        /// <summary>
        /// Fills the ButtonOrKey from an XML representaion of itself.
        /// </summary>
        /// <param name="xml">The XML represntaiton of this ButtonOrKey.</param>
        public object FillFromXml(System.Xml.Linq.XElement xml)
        {
            return FromXml(xml);
        }

        /// <summary>
        /// Gets the MouseButton contained in this ButtonOrKey.
        /// </summary>
        public MouseButton Button
        {
            get
            {
                if (button != null)
                    return button.Value;
                return MouseButton.None;
            }
        }
        /// <summary>
        /// Gets the key contained in this ButtonOrKey.
        /// </summary>
        public Microsoft.Xna.Framework.Input.Keys Key
        {
            get
            {
                if (key != null)
                    return key.Value;
                return Microsoft.Xna.Framework.Input.Keys.None;
            }
        }

        /// <summary>
        /// Gets whether this ButtonOrKey is empty (Key = None, Button =  None).
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return key == null && button == null;
            }
        }
    }
}
