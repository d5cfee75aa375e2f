using System;
using System.Collections.Generic;
using System.Linq;

namespace MidBossClassic.Pc
{
    public class Player
    {
        public int Tracking = -1;

        public int Health;
        public int Str;
        public int Agi;
        public int Con;
        public int Mag;
        public int Wil;

        public int MasterHealth;
        public int MasterStr;
        public int MasterAgi;
        public int MasterCon;
        public int MasterMag;
        public int MasterWil;

        public int FormHealth;
        public int FormStr;
        public int FormAgi;
        public int FormCon;
        public int FormMag;
        public int FormWil;

        public int MaxSp = 1;
        public double Sp = 1.0;

        public int Exp = 0;
        public int ExpToLevel = 1;

        public int Level = 1;
        public int StatPoints = 0;

        public int Floor = 1;
        public int ExploredFloors = 1;

        public Dictionary<string, FormData> FormData;
        public List<Skills.Skill> Skills = null;
        public Mobs.Mobile Mobile = null;

        public Dictionary<string, object> SaveData;

        /// <summary>
        /// Create a new Player.
        /// </summary>
        public Player()
        {
            Reset();
        }

        /// <summary>
        /// Reset all of the player data.
        /// </summary>
        public void Reset()
        {
            Tracking = -1;

            Health = 0;
            Str = 0;
            Agi = 0;
            Con = 0;
            Mag = 0;
            Wil = 0;

            MasterHealth = 0;
            MasterStr = 0;
            MasterAgi = 0;
            MasterCon = 0;
            MasterMag = 0;
            MasterWil = 0;

            MaxSp = 1;
            Sp = 1.0;

            Exp = 0;
            ExpToLevel = 1;

            Level = 1;
            StatPoints = 0;

            Floor = 1;
            ExploredFloors = 1;

            FormData = new Dictionary<string, FormData>();
            Skills = new List<Skills.Skill>();
            // This has to come before the AddSkill calls, because AddSkill also pushes each skill
            // to Mobile.
            Mobile = new Mobs.Mobile(0, 0);
            AddSkill(new Skills.Possess());
            AddSkill(new Skills.Depossess());

            SaveData = new Dictionary<string, object> { { "version", 0 } };
        }

        /// <summary>
        /// Save the player.
        /// </summary>
        public void Save()
        {
            foreach (var item in this.__Dict__())
            {
                if (item.Value != null)
                {
                    // Only null values and primitive or string fields are copied. Collections and
                    // object fields are skipped and saved separately below.
                    if (!item.Value.IsInstance(new Type[] { typeof(bool), typeof(string), typeof(float), typeof(double), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(sbyte), typeof(ushort), typeof(uint), typeof(ulong) }))
                        continue;
                }
                SaveData[item.Key] = item.Value;
            }

            List<object> saveSkills = new List<object>();
            foreach (var s in Skills)
            {
                // Only the type name is stored. Load rebuilds each skill from it and needs a
                // parameterless constructor.
                saveSkills.Add(s.GetType().Name);
            }

            SaveData["saveSkills"] = saveSkills;

            SaveData["formData"] = new Dictionary<string, object>();
            foreach (var form in FormData.Values)
            {
                ((dynamic)SaveData["formData"])[form.Name] = new Dictionary<string, object>();
                foreach (var item in form.__Dict__())
                {
                    ((dynamic)SaveData["formData"])[form.Name][item.Key] = item.Value;
                }
            }
        }

        /// <summary>
        /// Load the player. Generates the player skills.
        /// </summary>
        /// <param name="data">The data to load.</param>
        public void Load(Dictionary<string, object> data)
        {
            SaveData = data;

            foreach (var item in SaveData)
            {
                if (item.Value != null)
                {
                    if (!item.Value.IsInstance(new Type[] { typeof(bool), typeof(string), typeof(float), typeof(double), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(sbyte), typeof(ushort), typeof(uint), typeof(ulong) }))
                        continue;
                }
                // Only null values and primitive or string values are written back onto fields.
                // Skills and forms are rebuilt from their own keys below.
                this.__DictSet__(item.Key, item.Value);
            }

            // This expects the "saveSkills" and "formData" keys written by Save. Each form entry
            // needs all fifteen keys read below.
            foreach (dynamic str in (dynamic)SaveData["saveSkills"])
            {
                dynamic t = MidBossClassic.Skills.Skill.GetType(str);

                // Existing skills are kept. Duplicate names, such as the starting Possess and
                // Depossess, are dropped by AddSkill.
                AddSkill(Activator.CreateInstance(t));
            }

            foreach (dynamic formInfo in ((dynamic)SaveData["formData"]).Values)
            {
                FormData[formInfo["Name"]] = new FormData(formInfo["Name"], formInfo["Hazard"], formInfo["ExpToLevel"], formInfo["NextSkill"], formInfo["Exp"], formInfo["SkillExp"], formInfo["Level"], formInfo["Mastered"], formInfo["Health"], formInfo["Str"], formInfo["Agi"], formInfo["Con"], formInfo["Mag"], formInfo["Wil"], formInfo["StatPoints"]);
            }
        }

        /// <summary>
        /// Possess the target mob.
        /// </summary>
        /// <param name="mob">The mob to possess.</param>
        public void Possess(Mobs.Mobile mob)
        {
            Mobile = mob;
            // Tracking stays -1 after Reset and is only given a value here.
            Tracking = mob.ID;

            foreach (var item in Skills)
            {
                // All learned skills carry over to the new body.
                Mobile.AddSkill(item);
            }

            FormData data = GetFormData();
            if (data != null)
            {
                FormHealth = data.Health;
                FormStr = data.Str;
                FormAgi = data.Agi;
                FormCon = data.Con;
                FormMag = data.Mag;
                FormWil = data.Wil;
            }
        }

        /// <summary>
        /// Add a skill to the player.
        /// </summary>
        /// <param name="skill">The skill to be added.</param>
        public void AddSkill(Skills.Skill skill)
        {
            foreach (var item in Skills)
            {
                // Skills are matched by Name rather than by instance, so a loaded or re-added
                // skill of the same name is ignored.
                if (item.Name == skill.Name)
                    return;
            }

            Skills.Add(skill);
            // Mobile must already be set. Reset creates it before adding the starting skills.
            Mobile.AddSkill(skill);
        }

        /// <summary>
        /// Gain exp from a mobile kill. Also gains mobile form exp.
        /// </summary>
        /// <param name="mobile">The mobile to gain stats from.</param>
        /// <returns>The exp gained.</returns>
        public int GainExpFromMobile(Mobs.Mobile mobile)
        {
            int exp = GetHazardRating(mobile.GetName());

            // The player gets the hazard rating raised to 1.5 and the form gets the raw rating, so
            // hazard 4 gives the player round(8) = 8 and the form 4. The return value is the raw
            // rating.
            GainExp((int)Math.Round(Math.Pow(exp, 1.5), MidpointRounding.AwayFromZero));

            AddFormExp(exp);

            return exp;
        }

        /// <summary>
        /// Get the skill exp of the mob.
        /// </summary>
        /// <param name="name">The name of the mob.</param>
        /// <returns>The skill exp of the mobile.</returns>
        public int GetSkillExp(string name)
        {
            if (FormData.ContainsKey(name))
            {
                return FormData[name].SkillExp;
            }

            return 0;
        }

        /// <summary>
        /// Get the skill exp that the mobile needs to level.
        /// </summary>
        /// <returns>The skill exp the mobile is required to get.</returns>
        public int GetSkillExpToLevel()
        {
            string name = Mobile.GetName();
            if (FormData.ContainsKey(name))
            {
                return FormData[name].NextSkill;
            }
            else
            {
                // When no data exists yet, the hazard * 5 default is returned without creating an
                // entry.
                return GetHazardRating(name) * 5;
            }
        }

        /// <summary>
        /// Get the form exp of the mobile.
        /// </summary>
        /// <param name="name">The name of the mobile.</param>
        /// <returns>The form exp of the mobile.</returns>
        public int GetFormExp(string name)
        {
            if (FormData.ContainsKey(name))
            {
                return FormData[name].Exp;
            }

            return 0;
        }

        /// <summary>
        /// Get the form exp to level of the mobile
        /// </summary>
        /// <returns>The form exp the mobile needs to level</returns>
        public int GetFormExpToLevel()
        {
            string name = Mobile.GetName();

            if (FormData.ContainsKey(name))
            {
                return FormData[name].ExpToLevel;
            }

            return GetHazardRating(name) * 5;
        }

        /// <summary>
        /// Get the hazard rating of the mobile name.
        /// </summary>
        /// <param name="name">The name of the mobile.</param>
        /// <returns>The hazard rating of the mobile name.</returns>
        public int GetHazardRating(string name)
        {
            int hazard = 0;

            // Imp bypasses the rating table with a fixed rating of 1.
            if (name == "Imp")
            {
                hazard = 1;
            }
            else
            {
                hazard = Mobs.HazardRating.Get(name);
            }

            return hazard;
        }

        /// <summary>
        /// Gets the form data corresponding name. If it does not exist, create the data.
        /// </summary>
        /// <param name="name">The name of the mobs form data. If <c>null</c>, use the Mobiles name.</param>
        /// <returns>The corresponding mobile form data.</returns>
        public FormData GetFormData(string name = null)
        {
            if (name == null)
            {
                name = Mobile.GetName();
            }

            // This is read before the entry exists, so a new current form falls back to hazard * 5
            // and uses that value for both remaining constructor arguments.
            int exp = GetFormExpToLevel();
            if (!FormData.ContainsKey(name))
            {
                FormData[name] = new FormData(name, GetHazardRating(name), exp, exp);
            }

            // Imp is forced to mastered every time its data is fetched, so it cannot be left
            // unmastered.
            if (name == "Imp")
            {
                FormData[name].Mastered = true;
            }

            // Because a missing entry is always created above, this never returns null.
            return FormData[name];
        }

        /// <summary>
        /// Check if the form is mastered.
        /// </summary>
        /// <returns><c>true</c> if the form is mastered; otherwise, <c>false</c>.</returns>
        public bool IsFormMaster()
        {
            FormData data = GetFormData();
            if (data == null)
            {
                return false;
            }

            return data.Mastered;
        }

        /// <summary>
        /// Get the form stat points of the current form.
        /// </summary>
        /// <returns>The form stat points.</returns>
        public int GetFormPoints()
        {
            FormData data = GetFormData();
            if (data == null)
            {
                return 0;
            }

            return data.StatPoints;
        }

        /// <summary>
        /// Add form experience.
        /// </summary>
        /// <param name="exp">The experience to add.</param>
        public void AddFormExp(int exp)
        {
            FormData data = GetFormData();
            if (data == null)
            {
                return;
            }

            // Form Exp only builds up on a mastered form, while SkillExp builds up either way.
            if (data.Mastered)
            {
                data.Exp += exp;
            }

            data.SkillExp += exp;

            // Each full NextSkill of SkillExp tries one new ability. NextSkill is not changed
            // here, so it must be positive or this loop never ends. Once no skills are left to
            // learn, the loop still drains SkillExp.
            while (data.SkillExp >= data.NextSkill)
            {
                LearnNewAbility();
                data.SkillExp -= data.NextSkill;
            }

            int levelsGained = 0;
            // Unlike the player total, form Exp is spent on each level. The step grows by
            // round(Level^1.5) after the increment, so reaching Level 2 adds 3 and reaching Level
            // 4 adds 8.
            while (data.Exp >= data.ExpToLevel)
            {
                data.Exp -= data.ExpToLevel;
                data.Level += 1;
                levelsGained += 1;
                data.ExpToLevel += (int)Math.Round(Math.Pow(data.Level, 1.5), MidpointRounding.AwayFromZero);

                data.StatPoints += 3;
            }

            if (levelsGained > 0)
            {
                if (levelsGained > 1)
                {
                    Engine.Log($"Your form has leveled up! Gained {levelsGained} levels!");
                }
                else
                {
                    Engine.Log("Your form has leveled up!");
                }
            }
        }

        /// <summary>
        /// Get all the unlearned skills of the current form.
        /// </summary>
        /// <returns>All the unlearned skills of the current form.</returns>
        public List<Skills.Skill> GetUnlearnedSkills()
        {
            List<Skills.Skill> skills = Mobile.BaseSkills;
            List<Skills.Skill> unlearned = new List<Skills.Skill>();

            foreach (var item in skills)
            {
                bool found = false;
                foreach (var item2 in Skills)
                {
                    if (item2.Name == item.Name)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    unlearned.Add(item);
                }
            }

            return unlearned;
        }

        /// <summary>
        /// Learn a new random ability.
        /// </summary>
        public void LearnNewAbility()
        {
            List<Skills.Skill> unlearned = GetUnlearnedSkills();
            if (unlearned.Count == 0)
            {
                return;
            }

            Skills.Skill skill = unlearned[Rng.RandInt(0, unlearned.Count - 1)];
            // This adds to Skills directly instead of going through AddSkill, so the current
            // Mobile is not given the skill here. GetUnlearnedSkills already excludes names that
            // are already held.
            Skills.Add(skill);
            Engine.Log($"You have learned the ability {skill.Name}!");
        }

        /// <summary>
        /// Check for mastery of the form.
        /// </summary>
        public void CheckMastery()
        {
            FormData data = GetFormData();

            if (data == null)
            {
                return;
            }

            if (data.Mastered)
            {
                // This early return stops the mastery bonus from being applied twice.
                return;
            }

            // Every one of the six stats must reach the form's requirement before mastery is
            // granted.
            if ((Health >= Mobile.FormHealth) && (Str >= Mobile.FormStr) && (Agi >= Mobile.FormAgi) && (Con >= Mobile.FormCon) && (Mag >= Mobile.FormMag) && (Wil >= Mobile.FormWil))
            {
                data.Mastered = true;

                // MasterBonus is indexed as Health, Str, Agi, Con, Mag, Wil. The bonus goes both
                // to the permanent Master totals and to the current body.
                MasterHealth += Mobile.MasterBonus[0];
                MasterStr += Mobile.MasterBonus[1];
                MasterAgi += Mobile.MasterBonus[2];
                MasterCon += Mobile.MasterBonus[3];
                MasterMag += Mobile.MasterBonus[4];
                MasterWil += Mobile.MasterBonus[5];

                Mobile.Health += Mobile.MasterBonus[0];
                // Max health is raised along with current health, so the gain is not lost to a
                // cap.
                Mobile.MaxHealth += Mobile.MasterBonus[0];

                Mobile.Str += Mobile.MasterBonus[1];
                Mobile.Agi += Mobile.MasterBonus[2];
                Mobile.Con += Mobile.MasterBonus[3];
                Mobile.Mag += Mobile.MasterBonus[4];
                Mobile.Wil += Mobile.MasterBonus[5];
            }
        }

        /// <summary>
        /// Regen sp for the player.
        /// </summary>
        public void RegenSp()
        {
            // At Level 4 this is 0.1 per call, so ten calls restore one point. The total is capped
            // at MaxSp.
            Sp += Level * 0.025;
            if (Sp > MaxSp)
            {
                Sp = MaxSp;
            }
        }

        /// <summary>
        /// Gain player experience.
        /// </summary>
        /// <param name="exp">The experience to gain.</param>
        /// <returns>The number of levels gained.</returns>
        public int GainExp(int exp)
        {
            Exp += exp;
            int levelsGained = 0;

            // Exp is a running total and is never reduced here, so ExpToLevel is a cumulative
            // threshold. From Level 1 and ExpToLevel 1, gaining 1 exp moves to Level 2 and adds
            // round(2^2.1) = 4, giving 5; reaching Level 3 adds round(3^2.1) = 10, giving 15.
            while (Exp >= ExpToLevel)
            {
                levelsGained += 1;
                Level += 1;
                MaxSp += 1;
                // Sp and MaxSp rise together, so Sp does not pass MaxSp here if it did not
                // already.
                Sp += 1;
                StatPoints += 3;

                ExpToLevel += (int)Math.Round(Math.Pow(Level, 2.1), MidpointRounding.AwayFromZero);
            }

            if (levelsGained > 0)
            {
                if (levelsGained > 1)
                {
                    Engine.Log($"Level up! You have gained {levelsGained} levels!");
                }
                else
                {
                    Engine.Log("Level up!");
                }
            }

            return levelsGained;
        }
    }
}
