using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Networking;
using Galsavel.Framework.Xml;
using MidBoss.Entities;
using MidBoss.PC;

namespace MidBoss.Environments
{
    /// <summary>
    /// Builds one save root that Save updates in place. After Load, that root is the loaded XML.
    /// </summary>
    public class SaveHeader : ISavable
    {
        private XElement saveRoot;
        private Player player;
        public SaveHeader(Player player, bool newGamePlus = false)
        {
            this.player = player;
            NewGamePlus = newGamePlus;
            // Save calls Remove on the Version, Settings, Potions and Player elements and sets the
            // seed and lastID attributes, so all of them must exist here first.
            saveRoot = new XElement("Save");
            // Version

            saveRoot.Add(new XElement("Version")); //place holder element to be replaced
            // RNG seed
            saveRoot.Add(new XAttribute("seed", Engine.Seed));
            // generator version
            saveRoot.Add(new XAttribute("generatorVersion", Engine.GeneratorVersion));
            if (Engine.TextSeed != null) saveRoot.Add(new XAttribute("textSeed", Engine.TextSeed));
            if (NewGamePlus)
            {
                saveRoot.Add(new XAttribute("newGamePlus", true));
                saveRoot.Add(new XAttribute("ngPlusBoost", Engine.NGPlusBoost));
            }
            // Last ID
            saveRoot.Add(new XAttribute("lastID", -1));

            // Settings (you probably should not change these while in-game anyway...)
            saveRoot.Add(new XElement("Settings"));

            // Potion Colors and Labels
            saveRoot.Add(new XElement("Potions"));

            // Player
            saveRoot.Add(new XElement("Player"));

            // Collected killedMobs flags
            var killedMobs = new XElement("KilledMobs");
            // Save and Load find this element by its name attribute, not by its element name.
            killedMobs.Add(new XAttribute("name", "killedMobs"));
            saveRoot.Add(killedMobs);
        }
        /// <summary>
        /// Save Header.
        /// </summary>
        public XElement Save()
        {
            // Version
            saveRoot.Element("Version").Remove(); //remove old element
            // Add appends, so each Save moves the rebuilt elements to the end of the root. Readers
            // look them up by name, not by position.
            saveRoot.Add(Engine.Version.ToXml()); //add new element

            // RNG Seed
            saveRoot.Attribute("seed").SetValue(Engine.Seed);
            // Older roots passed to Load may not have this attribute, so it is added here rather
            // than set.
            if (!saveRoot.HasAttribute("generatorVersion")) saveRoot.Add(new XAttribute("generatorVersion", Engine.GeneratorVersion));
            else saveRoot.Attribute("generatorVersion").SetValue(Engine.GeneratorVersion);

            // Last ID
            saveRoot.Attribute("lastID").SetValue(Spawner.GetCurrentID());

            // Finished – Save Settings
            saveRoot.Element("Settings").Remove(); //remove old element
            saveRoot.Add(Engine.Settings.ToXml()); //add new element

            // Save Potions
            saveRoot.Element("Potions").Remove(); //remove old element
            {
                var potionElement = new XElement("Potions");
                potionElement.Add(Engine.PotionColors.ToXml("potionColors"));
                potionElement.Add(Engine.PotionLabels.ToXml("potionLabels"));
                potionElement.Add(Engine.KnownPotions.ToXml("knownPotions"));
                saveRoot.Add(potionElement);
            }

            // Player
            saveRoot.Element("Player").Remove(); //remove old element
            saveRoot.Add(player.ToXml()); //add new element

            // The null check allows for a loaded save that has no killedMobs element.
            saveRoot.ElementByName("killedMobs")?.Remove();
            saveRoot.Add(Engine.KilledMobs.ToXml("killedMobs"));
            return saveRoot;
        }
        /// <summary>
        /// Load Header.
        /// </summary>
        public void Load(XElement xml)
        {
            // A null root means the XML could not be read, so it is reported as corruption instead
            // of failing later.
            if (xml == null) throw new SaveCorruptionException("Save file root was null, xml may be malformed.");
            this.saveRoot = xml;
            // Version
            VersionInfo saveVersion = VersionInfo.Zero;
            // When there is no Version element, VersionInfo.Zero is compared against the minimum
            // instead.
            if (saveRoot.Element("Version") != null)
                saveVersion = new VersionInfo().FromXml(saveRoot.Element("Version")); //hard-coded in order to correctly detect different versions as well.
            // Only saves older than the minimum are refused. Saves from newer versions still load.
            if (saveVersion < Engine.MinimumSupportedSaveVersion)
                throw new SaveCorruptionException("Save game is unsupported, minimum supported save version is " +
                                                  Engine.MinimumSupportedSaveVersion + ", was " + saveVersion);
            //You can always load from a new save game version. The minimum version is the lowest supported then.

            // RNG Seed
            int i = saveRoot.AttributeToInt("seed", 0);
            Engine.Seed = i;
            string firstVersion = saveRoot.AttributeToString("generatorVersion", "");
            // A missing or unreadable generator version falls back to 1.0.0.
            Engine.GeneratorVersion = VersionInfo.TryParse(firstVersion, out var version) ? version : new VersionInfo(1, 0, 0);
            // Stays null when the attribute is absent, the same case where the constructor skips
            // writing it.
            string seedStr = saveRoot.AttributeToString("textSeed", null);
            Engine.TextSeed = seedStr;
            NewGamePlus = saveRoot.AttributeToBool("newGamePlus", false); //I've moved this into the header to save unnecessary loading
            Engine.NGPlusBoost = saveRoot.AttributeToInt("ngPlusBoost", 0);

            // Last ID
            long j = saveRoot.AttributeToLong("lastID", -1L);
            // The default of -1 is the same value a fresh header writes before its first Save.
            Spawner.ResetIDs(j);

            // Settings
            Engine.Settings = Engine.Settings.FromXml(saveRoot.Element("Settings"));

            // Load Potions and Colors
            XElement potionElement = saveRoot.Element("Potions");
            // Each potion table is optional. A missing one leaves the current Engine value in
            // place.
            if (potionElement != null)
            {
                var potionColors = potionElement.ElementByName("potionColors");
                if (potionColors != null) Engine.PotionColors = Engine.PotionColors.FromXml(potionColors);
                var potionLabels = potionElement.ElementByName("potionLabels");
                if (potionLabels != null) Engine.PotionLabels = Engine.PotionLabels.FromXml(potionLabels);
                var knownPotions = potionElement.ElementByName("knownPotions");
                if (knownPotions != null) Engine.KnownPotions = Engine.KnownPotions.FromXml(knownPotions);
            }

            //Load Player
            XElement playerElement = saveRoot.Element("Player");
            player.FromXml(playerElement);

            var killedMobs = saveRoot.ElementByName("killedMobs");
            if (killedMobs != null) {
                Engine.KilledMobs = (List<string>)new List<string>().FromXml(killedMobs);
            }
        }

        #region Other Methods

        public string GetSaveFilename()
        {
            return "header";
        }

        #endregion

        #region Fields/Properties

        public Player Player => player;
        public bool NewGamePlus { get; protected set; }

        #endregion
    }


}
