/*
 * Provides a permanent buff that, when its bearer is attacked, has a 10% chance to queue an
 * animation followed by a rot maggot spawn. SpawnMaggots is the shared builder, and Infested also
 * calls it. It finds free walkable tiles around a location and returns a chain of animation
 * actions linked through Next, or null when nothing can spawn. Spawned runs when each maggot
 * appears: it aims the maggot at a target and turns it into a friendly minion when the spawner was
 * the player or a minion.
 */
namespace MidBoss.Entities.StatusEffects
{
	using System;
	using System.Linq;
	using Combat;
	using Graphics;
	using Galsavel.Framework;
	using Galsavel.Framework.IO;
	using Galsavel.Framework.Xna;
	using Microsoft.Xna.Framework;
	
	public class BroodMother : StatusEffect
	{
		const string name = "Brood Mother";
		const StatusStackType stacking = StatusStackType.None;
		
		
		public static string BuffName
		{
			get { return name; }
		}
		
		public static string BuffDesc
		{
			get
			{
				// With ProcChance at 0.1, the text reads as a ten percent chance.
				return ProcChance.ToPercentage() + " chance to spawn a rot maggot when damaged.";
			}
		}
		
		
		public static double ProcChance
		{
			get { return 0.1; }
		}
		
		
		/// <summary>
		/// There is no source, the duration is zero and stacking is None.
		/// </summary>
		public BroodMother()
			: base(null, name, "status_broodmother", stacking, TimeSpan.Zero, true, true)
		{
		}
		
		
		protected override string GetDesc()
		{
			return BuffDesc;
		}
		
		
		/// <summary>
		/// The random roll uses the bearer's own Random. The animation is queued only when
		/// SpawnMaggots returned a chain, so a bearer with no free neighbouring tile, or with
		/// RotMaggot not registered, gets no animation either.
		/// </summary>
		public override void OnAttacked(IMobile attacker, DamageType damageType, bool critical, bool isProc)
		{
			if (this.Target == null || this.Target.IsDead)
				return;
			
			AnimationAction a = null;
			BroodMotherAnimation anim = null;
			
			try
			{
				// NextDouble returns a value in [0, 1), so a value below 0.1 happens about once in
				// ten attacks.
				if (this.Target.Random.NextDouble() < ProcChance)
				{
					anim = new BroodMotherAnimation(this.Target);
					a = new AnimationAction(this.Target, anim);
					// The bearer is both the location and the spawn source, and the attacker
					// becomes the maggot's aggro target.
					a.Next = SpawnMaggots(this.Target, this.Target, attacker);
					
					if (a != null && a.Next != null)
						ActiveActions.AddToQueue(a);
				}
			}
			catch (Exception ex)
			{
				Log.WriteLine("That brood mother crash bug taliv reported is here! Information");
				// Each diagnostic value is written separately. A second failure while writing them
				// is logged on its own, and the original exception is still logged afterwards.
				try
				{
					Log.WriteLine("  Target = " + this.ToStringOrNull(Target));
					
					if (Target != null)
					{
						Log.WriteLine("  Target.IsDead = " + Target.IsDead);
						Log.WriteLine("  Target.Random = " + this.ToStringOrNull(Target.Random));
					}
					
					Log.WriteLine("  attacker = " + this.ToStringOrNull(attacker));
					Log.WriteLine("  anim = " + this.ToStringOrNull(anim));
					Log.WriteLine("  action = " + this.ToStringOrNull(a));
					
					if (a != null)
						Log.WriteLine("  action.Next = " + this.ToStringOrNull(a.Next));
				}
				catch (Exception ex2)
				{
					Log.WriteLine("  An exception happened while outputting information wtf");
					Log.WriteException(LogType.Error, ex2, true);
				}
				
				Log.WriteException(LogType.Error, ex, true);
			}
		}
		
		/// <summary>
		/// Wraps non-null values in double quotes so that an empty string is told apart from a real
		/// null in the log.
		/// </summary>
		string ToStringOrNull(object o)
		{
			if (o == null)
				return "null";
			
			var ostr = o.ToStringInvariant();
			return "\"" + ostr + "\"";
		}
		
		
		/// <summary>
		/// The spawn source's Random and World are used when it is present; otherwise those of the
		/// location source are used. Offsets are relative, from -1 to 1 on each axis, and the
		/// centre tile is skipped, so there are at most eight candidates.
		/// </summary>
		public static GameAction SpawnMaggots(IMobile locationSource, IMobile spawnSource, IMobile aggroTarget, int count = 1)
		{
			var r = (spawnSource ?? locationSource).Random;
			var level = (spawnSource ?? locationSource).World;
			var list = new System.Collections.Generic.List<Microsoft.Xna.Framework.Point>();
			
			for (var y = -1; y <= 1; y++)
			{
				for (var x = -1; x <= 1; x++)
				{
					if (x == 0 && y == 0)
						continue;
					
					var tile = level[locationSource.X + x, locationSource.Y + y];
					// A tile is a candidate only if it holds no entities and is walkable.
					if (tile.Entities.Count() == 0 && tile.IsWalkable)
						list.Add(new Microsoft.Xna.Framework.Point(x, y));
				}
			}
			
			GameAction first = null;
			// The spawn count is capped by 8, by the requested count and by the free tiles. For
			// example, a request of 3 with only two free tiles gives 2, and zero free tiles gives
			// 0 and a null result.
			var amt = Calc.Min(new int[] { 8, count, list.Count });
			
			for (var i = 0; i < amt; i++)
			{
				// Each pick removes its tile from the list, so two maggots never share a tile.
				var index = r.Next(list.Count);
				var pnt = list[index];
				
				list.RemoveAt(index);
				
				SpawnableEntity se;
				
				if (Spawner.SpawnableEntities.TryGetValue(typeof(RotMaggot), out se))
				{
					var isPlayer = spawnSource != null ? spawnSource.IsPlayer : false;
					var isMinion = spawnSource != null ? spawnSource.IsMinion : false;
					// pnt holds the relative offset, not an absolute position. The isPlayer and
					// isMinion values are captured at build time, so Spawned sees the spawner's
					// status from when the chain was made.
					var action = new SpawnAction(locationSource, spawnSource, pnt.X, pnt.Y, true, se);
					action.OnSpawn += (IEntity e, IMobile by) => Spawned(e, by, isPlayer, isMinion, aggroTarget);
					var anim = new AnimationAction(spawnSource ?? locationSource, new SpawnMaggotAnimation(locationSource, action));
					
					if (first == null)
						first = anim;
					else
					{
						// Each new animation is appended to the end of the chain, so the maggots
						// appear one after another in the order they were picked.
						var a = first;
						while (a.Next != null)
							a = a.Next;
						
						a.Next = anim;
					}
				}
			}
			
			return first;
		}
		
		
		/// <summary>
		/// Non-mobile entities are ignored. A dead or null aggro target leaves the maggot's target
		/// unchanged.
		/// </summary>
		static void Spawned(IEntity entity, IMobile spawnSource, bool spawnedByPlayer, bool spawnedByMinion, IMobile aggroTarget)
		{
			var mobile = entity as IMobile;
			
			if (mobile == null)
				return;
			
			if (aggroTarget != null && !aggroTarget.IsDead)
				mobile.Target = aggroTarget;
			
			// Player-made and minion-made maggots become friendly minions with a recoloured
			// palette, and they are added to the player's minion count when the player's stats
			// exist.
			if (spawnedByPlayer || spawnedByMinion)
			{
				mobile.IsMinion = true;
				mobile.Color = Engine.Palette.GetPaletteColor(new Color(255, 0, 0).Mix(Color.Orange, 0.10f), new Color(0, 255, 0).Mix(Color.Orange, 0.33f), new Color(0, 0, 255).Mix(Color.Orange, 0.33f));
				mobile.AggroType = AggressionType.Friendly;
				
				if (Engine.Player != null && Engine.Player.Stats != null)
					Engine.Player.Stats.IncrementMinionCount(1);
			}
		}
	}
}
