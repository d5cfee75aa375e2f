/*
 * FormData holds one form's progress and stats as plain fields. Only name, hazard, expToLevel and
 * nextSkill are required; the rest default to level 1, not mastered, and zero for experience,
 * health, stats and stat points.
 */
namespace MidBossClassic.Pc
{
	public class FormData
	{
		public string Name;

		public int Exp;
		public int ExpToLevel;
		public int SkillExp;
		public int NextSkill;
		public int Level;
		public int Hazard;

		public bool Mastered;

		public int StatPoints;

		public int Health;

		public int Str;
		public int Agi;
		public int Con;
		public int Mag;
		public int Wil;

		public FormData(string name, int hazard, int expToLevel, int nextSkill, int exp=0, int skillExp=0, int level=1, bool mastered=false, int health=0, int strength=0, int agi=0, int con=0, int mag=0, int wil=0, int statPoints=0)
		{
			this.Name = name;
			this.Exp = exp;
			this.ExpToLevel = expToLevel;
			this.SkillExp = skillExp;
			this.NextSkill = nextSkill;
			this.Level = level;
			this.Hazard = hazard;
			this.Mastered = mastered;
			this.StatPoints = statPoints;
			this.Health = health;
			// The strength parameter is stored in Str.
			this.Str = strength;
			this.Agi = agi;
			this.Con = con;
			this.Mag = mag;
			this.Wil = wil;
		}
	}
}
