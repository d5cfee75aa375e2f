/*
 * Builds a death-card theme from one directory: TryLoad reads theme.xml for the name, victory
 * flag, unlock text and share hashtags, and the constructor loads the four card textures. Each
 * texture that the theme folder lacks falls back to the matching shared texture on Card. Unlock
 * text may embed {{Type.Property}} tokens, which are replaced with the current value of that
 * static property, read through reflection.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Events;
using System.Collections.Generic;
using System.IO;
using XmlExtensions = Galsavel.Framework.Xml.XmlExtensions;

namespace MidBoss.Graphics.DeathCard
{
    public class CardTheme
    {
        /// <summary>
        /// Path relative to the content root once the constructor has trimmed it.
        /// </summary>
        public readonly string Directory;

        public readonly Texture2D Base;
        public readonly Texture2D Background;
        public readonly Texture2D Overlay;
        public readonly Texture2D Top;

        public string Name { get; set; }

        public bool Locked { get; set; }

        public int Priority { get; set; }

        public bool Victory { get; set; }

        public string UnlockMethod { get; set; }

        public SpecialEvent AssociatedEvent { get; set; }

        public List<string> ShareHashtags { get; set; }

        public CardTheme(ContentManagerEx content, string name, string directory)
        {
            // LoadXnbOrPng prepends RootDirectory again, so a rooted path is trimmed first; with
            // root "Content", "Content/Themes/Gold" becomes "Themes/Gold". Either separator is
            // accepted.
            if (directory.StartsWith(content.RootDirectory + "/") || directory.StartsWith(content.RootDirectory + "\\"))
                directory = directory.Substring(content.RootDirectory.Length + 1);

            Name = name;
            Directory = directory;
            Base = LoadXnbOrPng(content, Path.Combine(directory, "card_base")) ?? Card.TexCardBase;
            Background = LoadXnbOrPng(content, Path.Combine(directory, "card_border_color")) ?? Card.TexCardBorderColor;
            Overlay = LoadXnbOrPng(content, Path.Combine(directory, "card_border_overlay")) ?? Card.TexCardBorderOverlay;
            Top = LoadXnbOrPng(content, Path.Combine(directory, "card_border_top")) ?? Card.TexCardBorderTop;
        }

        /// <summary>
        /// Returns null when neither file exists, letting the constructor substitute the Card
        /// default.
        /// </summary>
        private Texture2D LoadXnbOrPng(ContentManagerEx content, string pathWithoutExt)
        {
            string rootPath = Path.Combine(content.RootDirectory, pathWithoutExt);

            string path;
            // A loose .png wins over an .xnb of the same name; it is read straight from disk
            // rather than through the content manager, while the .xnb goes through Load using the
            // extensionless relative path.
            if (File.Exists(rootPath + ".png"))
            {
                path = rootPath + ".png";
                using (FileStream source = File.OpenRead(path))
                    return Texture2D.FromStream(content.GetGraphicsDevice(), source);
            }
            if (File.Exists(rootPath + ".xnb"))
                return content.Load<Texture2D>(pathWithoutExt);
            return null;
        }

        public static CardTheme TryLoad(ContentManagerEx content, string path)
        {
            var xml = XmlFile.LoadFromFile(Path.Combine(path, "theme.xml"), false);
            var themeEl = xml.Element("Theme");
            if (themeEl != null)
            {
                string name = themeEl.ElementByName("name").ToInvariantString();
                // A file without a Theme element or a name yields null instead of a theme.
                if (name != null)
                {
                    var theme = new CardTheme(content, name, path);
                    theme.Victory = themeEl.ElementByName("victory").ToBool(false);
                    string unlockMethod = themeEl.ElementByName("unlockMethod").ToInvariantString(null);
                    if (unlockMethod != null)
                    {
                        // Group 2 takes everything up to the last dot as the type name, allowing
                        // backticks, plus signs, brackets and dots for nested or generic types,
                        // and group 3 is the property. For "{{ MidBoss.Stats.Kills }}", type is
                        // "MidBoss.Stats" and property "Kills".
                        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"{{\s*(([\w`+\[\].]+)\.(\w+))\s*}}");
                        System.Text.RegularExpressions.Match match;
                        // Each pass rescans from the start; Replace removes every copy of the
                        // matched token, so the loop ends once no token is left.
                        while ((match = regex.Match(unlockMethod)).Success)
                        {
                            string typeString = match.Groups[2].Value;
                            string propName = match.Groups[3].Value;

                            try
                            {
                                var type = System.Type.GetType(typeString);
                                var prop = type.GetProperty(propName);

                                // Invoked with no target, so only static properties work; an
                                // unknown type or property throws and lands in the catch below.
                                object result = prop.GetGetMethod().Invoke(null, new object[] { });
                                string replacement;
                                if (Equals(result, null))
                                    replacement = "";
                                else if (result is string)
                                    replacement = (string) result;
                                else
                                    replacement = result.ToStringInvariant();

                                unlockMethod = unlockMethod.Replace(match.Value, replacement);
                            }
                            catch (Exception e)
                            {
                                Log.WriteLine(LogType.Warning, "An exception occurred while parsing theme property access for theme '" + theme.Name + "' on token '" + match.Groups[1].Value + "'.");
                                Log.WriteException(LogType.Warning, e, true);
                                // Stopping here leaves this token and any later ones in the text
                                // unexpanded.
                                break;
                            }
                        }
                    }
                    theme.UnlockMethod = unlockMethod;
                    try
                    {
                        // Any failure while reading hashtags is ignored, leaving ShareHashtags
                        // unset.
                        theme.ShareHashtags = (List<string>) new List<string>().FromXml(themeEl.ElementByName("hashtags"));
                    }
                    catch { }
                    return theme;
                }
            }
            return null;
        }
    }
}
