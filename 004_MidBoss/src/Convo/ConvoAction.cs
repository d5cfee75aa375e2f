using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.GameModes;
using MidBoss.GUI;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MidBoss.Convo
{
    /// <summary>
    /// Base class for conversation actions.
    /// </summary>
    public class ConvoAction : IConvoAction
    {
        /// <summary>
        /// Cache of public instance properties for each concrete action type, keyed by lowercase
        /// name and shared by all instances.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, PropertyInfo>> properties;
        private Character character;
        private IEntity entity;
        protected bool ended;

        /// <summary>
        /// Instantiate the action.
        /// </summary>
        public ConvoAction()
        {
        }

        /// <summary>
        /// Start the action.
        /// </summary>
        public virtual void Start()
        {
            this.Started = true;
        }

        /// <summary>
        /// Sets the properties of this action.
        /// </summary>
        /// <param name="values">
        /// The key / value pairs to read properties from.
        /// </param>
        public virtual void SetProperties(Dictionary<string, string> values, MainGame game)
        {
            if (properties == null) properties = new Dictionary<Type, Dictionary<string, PropertyInfo>>();
            var type = GetType();
            Dictionary<string, PropertyInfo> props;
            if (!properties.TryGetValue(type, out props))
            {
                props = new Dictionary<string, PropertyInfo>();
                properties[type] = props;
                // Built once per type. Keys are lowercased, so "Time" and "time" both match, and
                // properties differing only in case keep the last one found.
                foreach (var prop in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    props[prop.Name.ToLowerInvariant()] = prop;
                }
            }
            
            // Only the exact key "character" is handled here. It is removed from the caller's
            // dictionary, and it also sets Entity. Other casings fall through to the generic path,
            // which sets only Character.
            if (values.ContainsKey("character"))
            {
                string charname = values["character"];
                values.Remove("character");
                this.Character = Characters.FromString(charname);
                // With no game, or no matching character, Entity is null.
                this.Entity = this.Character == null ? null : game?.FindCharacterEntity(this.Character);
            }

            foreach (var pair in values)
            {
                PropertyInfo prop;
                // Keys that match no property are ignored without logging.
                if (props.TryGetValue(pair.Key.ToLowerInvariant(), out prop))
                {
                    object converted;
                    // A value that fails to convert is logged and skipped, and the remaining pairs
                    // are still applied.
                    try
                    {
                        converted = this.ConvertTo(prop.PropertyType, pair.Value);
                    }
                    catch 
                    {
                        string error = "ConvoAction property value '" + pair.Value + "' for property " + prop.Name + " could not be converted to type " + prop.PropertyType.Name + ".";
                        GameLog.Write(error);
                        Log.WriteLine(error);
                        continue;
                    }

                    // Setter failures, such as a property without a public setter, are logged as
                    // warnings rather than thrown.
                    try
                    {
                        prop.SetValue(this, converted, null);
                    }
                    catch (Exception ex)
                    {
                        GameLog.Write("Could not set ConvoAction property " + prop.Name + " to value '" + converted + "': " + ex.Message);
                        Log.WriteLine("Could not set ConvoAction property " + prop.Name + " to value '" + converted + "':");
                        Log.WriteException(Galsavel.Framework.IO.LogType.Warning, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Attempts to convert a given value to the specified type.
        /// </summary>
        /// <param name="type">
        /// The type to convert the given value to.
        /// </param>
        /// <param name="value">
        /// The value to convert to the specified type.
        /// </param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public virtual object ConvertTo(Type type, string value)
        {
            // Enum names parse case-insensitively. A TimeSpan is read as seconds in invariant
            // culture, so "1.5" gives 1.5 s. Anything else uses Convert.ChangeType, where "2.5"
            // fails for an int.
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (typeof(TimeSpan).IsAssignableFrom(type))
            {
                return TimeSpan.FromSeconds(double.Parse(value, CultureInfo.InvariantCulture));
            }
            if (typeof(Character).IsAssignableFrom(type))
            {
                return Characters.FromString(value);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Cancel the action.
        /// </summary>
        public virtual void Cancel()
        {
            // A cancelled action reports Ended even if it never started.
            this.Cancelled = true;
        }

        /// <summary>
        /// Gets whether the action is cancelled.
        /// </summary>
        public bool Cancelled { get; protected set; }

        /// <summary>
        /// Gets whether the action has begun.
        /// </summary>
        public bool Started { get; protected set; }

        /// <summary>
        /// Gets whether the action has ended.
        /// </summary>
        public virtual bool Ended { get { return this.Cancelled || (this.Started && ended); } }

        /// <summary>
        /// Gets or sets the character with whom this action is associated.
        /// </summary>
        public Character Character { get { return this.character; } set { this.character = value; } }

        /// <summary>
        /// Gets or sets the in-game entity this action pertains to.
        /// </summary>
        public IEntity Entity { get { return this.entity;  } set { this.entity = value; } }

        /// <summary>
        /// Gets or sets the conversation to which this action belongs.
        /// </summary>
        public Conversation Conversation { get; set; }
    }
}
