/*
 * Base for tutorial messages that are due once per content revision. Each subclass supplies a
 * trigger condition, script lines and an experience level. This class decides whether the message
 * is still pending by comparing lastSeen with the modified timestamp. Seen moves lastSeen up to
 * modified, so the message stays quiet until a subclass raises its modified date. Equality and
 * hashing go by runtime type alone. Serialization stores only the type and lastSeen, and an
 * instance is rebuilt from its assembly-qualified name.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.Input;
using System.Xml.Linq;

namespace MidBoss.GUI
{
	public abstract class TutorialMessage : IXSerializable<TutorialMessage>, IEquatable<TutorialMessage>
	{
		private int type;
		private DateTime lastSeen;
		private DateTime modified;
		private bool instant = false;

		public abstract bool CheckState();

		public abstract IEnumerable<string> Script { get; }

		public abstract TutorialMessages.ExperienceLevel Experience { get; }

		public TutorialMessage() { }

		public TutorialMessage(TutorialMsgType type, DateTime? modified = null) : this((int)type, modified) { }
		public TutorialMessage(int type, DateTime? modified = null)
		{
			if (modified == null)
			{
				// The default modified date is one day after MinValue, which is later than a
				// default lastSeen of MinValue, so an undated message is still due once.
				modified = DateTime.MinValue + TimeSpan.FromDays(1);
			}
			this.modified = modified.Value;
			// Unspecified timestamps are labelled UTC without shifting them, keeping them
			// consistent with the UTC lastSeen written by ToXml and read by FromXml.
			if (this.modified.Kind == DateTimeKind.Unspecified)
			{
				this.modified = DateTime.SpecifyKind(this.modified, DateTimeKind.Utc);
			}
			if (this.lastSeen.Kind == DateTimeKind.Unspecified)
			{
				this.lastSeen = DateTime.SpecifyKind(this.lastSeen, DateTimeKind.Utc);
			}
			this.type = type;
		}

		public bool Check()
		{
			// Uses >= because Seen sets lastSeen equal to modified, and equality must count as
			// already seen.
			if (this.lastSeen >= this.modified)
			{
				return false;
			}
			return CheckState();
		}

		public virtual void Seen()
		{
			// Seen never moves lastSeen backwards, for example when a loaded lastSeen is already
			// later than modified.
			if (this.lastSeen > this.modified)
			{
				return;
			}
			this.lastSeen = this.modified;
		}

		public virtual void Loaded() { }

		/// <summary>
		/// Gets a string of key bindings, allowing you to specify whether you want the main or alt binding.
		/// </summary>
		/// <returns>The bind string.</returns>
		/// <param name="inputType">Input type.</param>
		/// <param name="main">If set to <c>true</c> main.</param>
		/// <param name="alt">If set to <c>true</c> alt.</param>
		protected string GetBindString(InputTypes inputType, bool main = true, bool alt = true, string sep = null)
		{
			sep = sep ?? ", ";
			string str = "";
			// The counter i only advances on non-empty bindings, so 0 is the first bound key
			// (main) and 1 is the second (alt); any further bindings are ignored. With keys A and
			// B and both flags set, the result is "A, B", while main only gives "A".
			int i = 0;
			foreach (ButtonOrKey key in Options.GetBindings(inputType))
			{
				if (!key.IsEmpty)
				{
					if ((main && i == 0) || (alt && i == 1))
					{
						str += (str == "" ? "" : sep) + key.ToString(true, true);
					}
					i++;
				}
			}
			if (str.IsNullOrEmpty())
			{
				str = "";
			}
			return str;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			TutorialMessage item = obj as TutorialMessage;
			if ((object)item == null)
			{
				return false;
			}
			// Two messages are equal whenever they are the same subclass, whatever their
			// timestamps, which matches GetHashCode and the == operator.
			return item.GetType() == GetType();
		}

		public bool Equals(TutorialMessage msg)
		{
			if ((object)msg == null)
			{
				return false;
			}
			return msg.GetType() == GetType();
		}

		public static bool operator ==(TutorialMessage a, TutorialMessage b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if ((object)a == null || (object)b == null)
			{
				return false;
			}
			return a.GetType() == b.GetType();
		}

		public static bool operator !=(TutorialMessage a, TutorialMessage b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode();
		}

		public TutorialMessage FromXml(XElement xml)
		{
			try
			{
				// The subclass is created from its stored name, so its type and modified date come
				// from its own constructor, not from the XML; only lastSeen is restored.
				TutorialMessage tm = TypeHelper.CreateInstance<TutorialMessage>(xml.AttributeToString("assemblyQualifiedName"));
				tm.lastSeen = xml.ElementByName("lastSeen").ToDateTime(new DateTime(0, DateTimeKind.Utc)).ToUniversalTime();
				return tm;
			}
			catch (Exception ex)
			{
				// Any failure, such as an unknown type name, is logged and yields null instead of
				// throwing.
				Log.WriteException(LogType.Error, ex, false);
				return null;
			}
		}

		public object FillFromXml(XElement xml)
		{
			return FromXml(xml);
		}

		public XElement ToXml(string name = null)
		{
			XElement xml = new XElement("TutorialMessage");

			xml.Add(Type.ToString().ToXml("type"));
			// Unspecified values are relabelled as UTC without conversion, while Local values are
			// converted, so the saved lastSeen is always written in UTC.
			if (lastSeen.Kind == DateTimeKind.Unspecified)
			{
				lastSeen = DateTime.SpecifyKind(lastSeen, DateTimeKind.Utc);
			}
			else if (lastSeen.Kind == DateTimeKind.Local)
			{
				lastSeen = lastSeen.ToUniversalTime();
			}
			xml.Add(lastSeen.ToXml("lastSeen"));

			xml.AddNameTo(name);
			xml.Add(new XAttribute("assemblyQualifiedName", GetType().GetAssemblyQualifiedName()));
			return xml;
		}

		public DateTime LastSeen { get { return lastSeen; } set { lastSeen = value; } }
		public DateTime Modified { get { return modified; } }
		/// <summary>
		/// A stored int that is not a defined TutorialMsgType value maps to Unknown.
		/// </summary>
		public TutorialMsgType Type { get { return Enum.IsDefined(typeof(TutorialMsgType), type) ? (TutorialMsgType)type : TutorialMsgType.Unknown; } }
		public bool Instant
		{get{return this.instant;}
			protected set{ instant = value; }
		}

	}
}
