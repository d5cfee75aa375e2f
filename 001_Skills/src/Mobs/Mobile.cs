using System;
using System.Collections.Generic;
using System.Linq;
using MidBossClassic.Ai;
using MidBossClassic.Maps;
using MidBossClassic.Skills;

namespace MidBossClassic.Mobs
{
    /// <summary>
    /// A creature on a level: the base of every monster, and the body the player possesses.
    /// </summary>
    public class Mobile
    {
        public static int CurID = 0;

        public int ID;
        public int X;
        public int Y;

        public int Health;
        public int MaxHealth;
        public int Str;
        public int Agi;
        public int Con;
        public int Mag;
        public int Wil;

        // the most each stat can be raised to in this form
        public int FormHealth;
        public int FormStr;
        public int FormAgi;
        public int FormCon;
        public int FormMag;
        public int FormWil;

        public int Hazard;
        public bool Dead;
        public IImage Img;
        public AI AI;
        public MasteryBonus MasterBonus;
        public Level World;

        public List<Skill> Skills = new List<Skill>();
        public List<Skill> BaseSkills = new List<Skill>();
        public List<string> Conditions = new List<string>();

        public int PoisonStrength;
        public int PoisonedTime;
        public int PoisonDuration;
        public Mobile PoisonSource;

        public int FearStrength;
        public int FearTime;
        public int FearDuration;

        public Dictionary<string, object> SaveData = new Dictionary<string, object>();

        /// <summary>
        /// The six stats come in the order of MasteryBonus and FormData: health, strength, agility,
        /// constitution, magic, will (the monster tables fit that order: the mages have the highest fifth value).
        /// </summary>
        public Mobile(int x, int y, int? id = null, int damage = 0, int def = 0, int speed = 0, int rate = 0, int str = 0, int wil = 0)
        {
            X = x;
            Y = y;
            if (id.HasValue)
            {
                ID = id.Value;
                CurID = Math.Max(CurID, ID + 1);
            }
            else
                ID = CurID++;

            Health = MaxHealth = FormHealth = damage;
            Str = FormStr = def;
            Agi = FormAgi = speed;
            Con = FormCon = rate;
            Mag = FormMag = str;
            Wil = FormWil = wil;
        }

        public static Mobile SpawnByName(string name, int x, int y, int? id = null)
        {
            Type type = typeof(Mobile).Assembly.GetType(typeof(Mobile).Namespace + "." + name);
            if (type == null || !typeof(Mobile).IsAssignableFrom(type))
                throw new ArgumentException("No mobile named " + name, "name");
            return (Mobile)Activator.CreateInstance(type, x, y, id);
        }

        public string GetName()
        {
            return GetType().Name;
        }

        public POINT Position
        {
            get { return new POINT(X, Y); }
        }

        /// <summary>
        /// Whether this mobile and the player see each other.
        /// </summary>
        public bool HasLos
        {
            get
            {
                var player = Engine.Player.Mobile;
                return World != null && player != null && player.World == World && World.CheckLos(Position, player.Position);
            }
        }

        public void AddSkill(Skill skill, bool isBase = false)
        {
            if (isBase && !BaseSkills.Any(s => s.Name == skill.Name))
                BaseSkills.Add(skill);
            if (!Skills.Any(s => s.Name == skill.Name))
                Skills.Add(skill);
        }

        public Skill GetSkill(string name)
        {
            return Skills.FirstOrDefault(s => s.Name == name);
        }

        public bool HasCondition(string condition)
        {
            return Conditions.Contains(condition);
        }

        public void AddCondition(string condition)
        {
            if (!Conditions.Contains(condition))
                Conditions.Add(condition);
        }

        public void SetFearStrength(int strength)
        {
            FearStrength = Math.Max(strength, 1);
        }

        /// <summary>
        /// A stat as it counts in combat: fear lowers every stat.
        /// </summary>
        public int Effective(int stat)
        {
            if (HasCondition("Fear"))
                stat -= FearStrength;
            return Math.Max(stat, 1);
        }

        /// <summary>
        /// What keeps this mobile off the tile, or null.
        /// </summary>
        public object CheckCanMove(Tile tile)
        {
            return tile.Walkable ? null : tile;
        }

        /// <summary>
        /// Move to x, y; returns what is in the way (a tile or a mobile), or null once moved.
        /// </summary>
        public object MoveTo(int x, int y)
        {
            object obstacle = CheckCanMove(World.GetTile(x, y));
            if (obstacle != null)
                return obstacle;
            obstacle = World.CheckCanMove(x, y);
            if (obstacle != null && obstacle != this)
                return obstacle;
            X = x;
            Y = y;
            return null;
        }

        public void Aggro()
        {
            if (AI != null)
                AI.Aggro = true;
        }

        public void Heal(int amount, bool log)
        {
            int healed = Math.Max(0, Math.Min(amount, MaxHealth - Health));
            Health += healed;
            if (log && healed > 0)
                Engine.Log(string.Format("{0} recovered {1} HP.", Engine.GetName(this), healed));
        }

        /// <summary>
        /// Lose health; at none left, die. Returns the health lost (none for the player in god mode).
        /// </summary>
        public int TakeDamage(int amount, Mobile source)
        {
            if (Game.GodMode && this == Engine.Player.Mobile)
                amount = 0;
            Health -= amount;
            if (Health <= 0)
                SetDead(source);
            return amount;
        }

        public void SetDead(Mobile source)
        {
            if (Dead)
                return;
            var reanimate = GetSkill("Reanimate");
            if (reanimate != null && reanimate.Resolve(this, source).Success)
                return;
            Dead = true;
            if (World != null)
                World.MobileDied(this, source);
            // a death handler may keep the body (a vessel waiting to be possessed)
            if (Dead)
                CleanUp();
        }

        /// <summary>
        /// This mobile's turn: what its AI does, or null for the player's body.
        /// </summary>
        public Activity Update()
        {
            if (Dead || AI == null)
                return null;
            return AI.Tick();
        }

        /// <summary>
        /// Run poison, fear and passive regeneration for one turn.
        /// </summary>
        public void UpdateStatus()
        {
            if (Dead)
                return;
            if (HasCondition("Poison"))
            {
                PoisonedTime++;
                TakeDamage(PoisonStrength, PoisonSource);
                if (PoisonedTime >= PoisonDuration)
                {
                    Conditions.Remove("Poison");
                    PoisonSource = null;
                }
                if (Dead)
                    return;
            }
            if (HasCondition("Fear"))
            {
                FearTime++;
                if (FearTime >= FearDuration)
                {
                    Conditions.Remove("Fear");
                    FearStrength = 0;
                }
            }
            var regeneration = GetSkill("Regeneration");
            if (regeneration != null && regeneration.Passive)
                regeneration.Resolve(this, this);
        }

        /// <summary>
        /// Put this mobile's state in SaveData: its plain fields (an AI of null included, which marks
        /// the player's body), its name and its conditions.
        /// </summary>
        public void Save()
        {
            SaveData = new Dictionary<string, object>();
            foreach (var item in this.__Dict__())
            {
                if (item.Value != null && !item.Value.IsInstance(new Type[] { typeof(bool), typeof(string), typeof(double), typeof(int) }))
                    continue;
                SaveData[item.Key] = item.Value;
            }
            SaveData["MobileName"] = GetName();
            SaveData["ConditionList"] = Conditions.Cast<object>().ToList();
            SaveData["PoisonSourceID"] = PoisonSource != null ? PoisonSource.ID : -1;
        }

        public void Load(Dictionary<string, object> data)
        {
            foreach (var item in data)
                this.__DictSet__(item.Key, item.Value);
            Conditions = ((List<object>)data["ConditionList"]).Cast<string>().ToList();
            SaveData = data;
        }

        /// <summary>
        /// Leave the level.
        /// </summary>
        public void CleanUp()
        {
            if (World != null)
                World.RemoveMobile(this);
        }
    }
}
