/*
 * Serves as the base for gods and as their registry: a static constructor finds and instantiates
 * every concrete subclass once, puts them in the shared Gods set, and spaces their RotationOffset
 * values evenly around a full circle. Subclasses supply the curse, bless, minor and major boon
 * effects, the icon, the particle settings and the hatred rules. SpawnChampion picks a
 * level-appropriate mobile that is not of the god's hated creature type, tags it as the god's
 * champion, and scales its stats by how far its hazard sits below the target. It then applies the
 * god's minor boon, and for major champions the major boon as well.
 */
using Galsavel.Framework.Xna;
using MidBoss.Entities;
using MidBoss.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.GUI;
using Galsavel.Framework.Random;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galsavel.Framework;
using System.Text;
using Galsavel.Framework.IO;

namespace MidBoss.Environments.Gods
{
    public abstract class God
    {
        public string Name;
        public Color Color;
        public Tuple<string, string> Sobriquets;
        public CreatureType Type;
        public CreatureType HatedType;
        public List<Type> PreferredItems;
        /// <summary>
        /// Shared by all callers. It is filled once, by the static constructor, before any static
        /// member is first used.
        /// </summary>
        public static HashSet<God> Gods = new HashSet<God>();

        public God(string name, Tuple<string, string> sobriquets, CreatureType type, Color color, CreatureType hatedType, params Type[] preferredItems)
        {
            this.Name = name;
            this.Color = color;
            this.Sobriquets = sobriquets;
            this.Type = type;
            this.HatedType = hatedType;
            // A null argument yields an empty list, so PreferredItems is never null after
            // construction.
            this.PreferredItems = preferredItems != null ? preferredItems.ToList() : new List<Type>();
        }

        static God()
        {
            // find all instantiable classes that derive from this one and add them to gods hashset
            var assem = Assembly.GetExecutingAssembly();
            foreach (var type in assem.GetTypes())
            {
                // Any concrete God subclass in the executing assembly is instantiated through its
                // parameterless constructor. A type that throws on construction is logged as a
                // warning and left out, rather than stopping the other gods from loading.
                if (typeof(God).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    try
                    {
                        object item = Activator.CreateInstance(type);
                        God god = item as God;
                        if (god != null)
                        {
                            Gods.Add(god);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteLine(LogType.Warning, "Could not add god of type " + type.Name + ": " + ex.Message);
                    }
                }
            }

            // Spreads the offsets evenly in enumeration order. With four gods the increment is
            // π/2, giving offsets 0, π/2, π and 3π/2. With no gods the loop body never runs.
            float currentOffset = 0;
            float offsetIncrement = MathHelper.TwoPi / Gods.Count;
            foreach (var god in Gods)
            {
                god.RotationOffset = currentOffset;
                currentOffset += offsetIncrement;
            }
        }

        public static God FromName(string name)
        {
            if (name == null) return null;

            foreach (var god in Gods)
            {
                // Case-insensitive match on Name. A null name, or no match, returns null.
                if (god.Name.ToLowerInvariant() == name.ToLowerInvariant())
                {
                    return god;
                }
            }

            return null;
        }

        public static God Random(System.Random random)
        {
            // Picks by position in the set's enumeration order, so results are reproducible only
            // if the set's order and the Random sequence are the same.
            return Gods.ElementAt(random.Next(Gods.Count));
        }

        public abstract string ParticleResource { get; }

        public virtual Color ChampionColor => Color;
        public virtual BlendState ParticleBlend => BlendState.Additive;
        public float RotationOffset { get; set; } = 0;

        /// Curses a mobile.
        public abstract void Curse(IMobile mobile);

        /// Blesses a mobile.
        public abstract void Bless(IMobile mobile);

        /// Applies a minor boon to a mobile.
        public abstract void Minor(IMobile mobile);

        /// Applies a major boon to a mobile.
        public abstract void Major(IMobile mobile);

        /// Creates an icon of this god.
        public abstract IItem CreateIcon(bool minor);

        /// Returns whether this god despises the given god.
        public abstract bool HatesGod(string god);
        /// <summary>
        /// Delegates to the string overload using the other god's Name.
        /// </summary>
        public bool HatesGod(God god) => HatesGod(god.Name);

        /// Gets the level-appropriate random champion.
        public static IMobile SpawnChampion(God god, Level level, int x, int y, int seed, bool minor)
        {
            try
            {
                // The hazard window is three wide. With BaseHazard 5, a minor champion draws from
                // hazard 3 to 5 and a major one from 6 to 8.
                int maxHazard = minor ? level.BaseHazard : level.BaseHazard + 3;
                int minHazard = maxHazard - 2;

                // Candidates must be non-special or a variety, implement IMobile, and be outside
                // the window's bounds check only as listed. The hated-type test builds an instance
                // of each entry just to read its creature Type.
                var spawnableChampions = Spawner.SpawnableEntities.Values.Where(s => s.Special == false || s.Variety == true)
                    .Where(s => s.Hazard <= maxHazard && s.Hazard >= minHazard && (typeof(IMobile)).IsAssignableFrom(s.Type))
                    .Where(s => (!(((IMobile)Spawner.InstanceEntity(s)).Type).HasFlag(god.HatedType))).ToList();

                // First fallback: the lower bound is dropped and only the highest hazard at or
                // below the maximum is kept. The hated type is still excluded.
                if (spawnableChampions.Count == 0)
                {
                    // populate default which excludes hatedType:
                    spawnableChampions = Spawner.SpawnableEntities.Values
                        .Where(s => s.Special == false || s.Variety == true)
                        .Where(s => s.Hazard <= maxHazard && (typeof(IMobile)).IsAssignableFrom(s.Type) &&
                            (!(((IMobile)Spawner.InstanceEntity(s)).Type).HasFlag(god.HatedType))).ToList();

                    if (spawnableChampions.Count > 0)
                    {
                        // Get the highest hazard less than max

                        int highest = spawnableChampions.OrderByDescending(s => s.Hazard).Select(s => s.Hazard).First();

                        spawnableChampions = spawnableChampions.Where(s => s.Hazard == highest).ToList(); // So if drow stops spawning we default to the differential dark elf
                    }
                }

                // Last fallback: any non-special mobile of hazard 2 or less, with no hated-type
                // filter. If even this is empty, no champion is made.
                if (spawnableChampions.Count == 0)
                {
                    // default to anything low level:
                    spawnableChampions = Spawner.SpawnableEntities.Values
                        .Where(s => !s.Special && s.Hazard <= 2 && (typeof(IMobile)).IsAssignableFrom(s.Type)).ToList();

                    if (spawnableChampions.Count == 0) return null; // at this point you're being really God damn petty!
                }

                // Sorting by descending hazard makes index 0 the hardest candidate. The seeded
                // MersenneTwister makes the same seed and candidate list always pick the same
                // champion.
                spawnableChampions = spawnableChampions.OrderByDescending(s => s.Hazard).ToList();

                var rand = new MersenneTwister(seed);
                IMobile mobile = (IMobile)Spawner.SpawnEntity(spawnableChampions[(int)(rand.Weighted(2, true) * spawnableChampions.Count)], x, y);
                // Drawn from the same generator after the pick, so the champion's own seed also
                // follows from the spawn seed.
                mobile.Seed = rand.Next();
                mobile.Meta["godChampion"] = god.Name;
                mobile.Color = Engine.Palette.GetPaletteColor(god.ChampionColor, god.ChampionColor, god.ChampionColor);
                mobile.AggroType = AggressionType.Hostile;
                mobile.CustomName = god.Name + "'s champion";
                mobile.DoNotLowerCaseName = true;

                // The stat bonus grows with how far the champion's hazard falls below the target.
                // Minor: BaseHazard 5 with a hazard 4 champion gives levelmod 2 and subtotal 4.
                // Major: BaseHazard 5 with hazard 7 gives levelmod 1 and subtotal 4. Candidates
                // from the first two lists give a minor levelmod of at least 1 and a major one of
                // at least 0.
                double percent = minor ? 0.025 : 0.05;
                int subtotal;
                if (minor)
                {
                    int levelmod = level.BaseHazard - mobile.Hazard + 1;
                    subtotal = levelmod * 16 / 8;
                }
                else
                {
                    int levelmod = level.BaseHazard + 3 - mobile.Hazard;
                    subtotal = levelmod * 16 / (4);
                }

                foreach (var attr in mobile.MetaAttributes)
                {
                    attr.AddModifier(Entities.Attributes.Modifiers.GodChampionModifier.Create(subtotal, percent));
                }

                // Health, mana and stamina each get a separate modifier, with half the base
                // multiplier for minor champions.
                mobile.Health.AddModifier(new Entities.Attributes.Modifiers.GodChampionModifier() { BaseMultiplier = minor ? 0.5 : 1 });
                mobile.Mana.AddModifier(new Entities.Attributes.Modifiers.GodChampionModifier() { BaseMultiplier = minor ? 0.5 : 1 });
                mobile.Stamina.AddModifier(new Entities.Attributes.Modifiers.GodChampionModifier() { BaseMultiplier = minor ? 0.5 : 1 });

                mobile.Meta["godChampionMagDR"] = minor ? 7 : 15;
                mobile.Meta["godChampionPhysDR"] = minor ? 7 : 15;

                mobile.Meta["godChampionLootTable"] = minor ? "MinorChampionTable" : "MajorChampionTable";

                // apply boons:
                god.Minor(mobile);
                // The champion is freshly spawned, so Minor adds its buff rather than falling
                // through to Bless. Major champions then receive the major buff as well.
                if (!minor)
                {
                    god.Major(mobile);
                }

                return mobile;
            }
            catch (Exception ex)
            {
                // In debug builds the exception propagates. Otherwise the spawn arguments are
                // collected inside their own try, so building the message cannot throw, then the
                // error is logged and null is returned. Callers must therefore handle a null
                // champion.
                if (Engine.Debug) throw ex;
                else
                {
                    StringBuilder sb = new StringBuilder();
                    try
                    {
                        sb.AppendFormat(" god=" + (god != null ? god.Name : "null"));
                        sb.AppendFormat(", level=" + (level != null ? level.Floor.ToStringInvariant() : "null"));
                        sb.AppendFormat(", x=" + x + "", x);
                        sb.AppendFormat(", y=" + y + "", y);
                        sb.AppendFormat(", seed=" + seed + "", seed);
                        sb.AppendFormat(", minor=" + minor + "", minor);
                    }
                    catch { }

                    Log.WriteLine(LogType.Error, "Something went wrong in God.SpawnChampion!" + sb.ToString());
                    Log.WriteException(LogType.Error, ex);
                    return null;
                }
            }
        }
    }
}
