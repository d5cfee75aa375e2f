/*
 * Drives one attack from a source against a target as a game action, from the hit roll through
 * sounds, animation, damage, side effects and log text. Start calls Resolve, which rolls the hit
 * once and then returns early while a lead-in sound or source animation is still running. Update,
 * or Finish, calls Resolve again, and the attack's effects run once. Damage is built in stages:
 * GetDamageMultiplier sums buff, mastery and unique-item bonuses, subclasses compute a raw number,
 * and ApplyDamageReduction applies the target's reductions and hooks. The static helpers can also
 * be called without an attack instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.Items.Unique;
using TextureFontLib;

namespace MidBoss.Combat
{
    /// <summary>
    /// Subclasses supply the hit roll, damage numbers, damage type and sound asset names. The
    /// shared sequencing lives here.
    /// </summary>
    public abstract class BaseAttack : GameAction, ITargetedAction
    {
        protected abstract string PreSoundAsset { get; }
        protected abstract string HitSoundAsset { get; }
        protected abstract string MissSoundAsset { get; }
        protected abstract string CriticalSoundAsset { get; }

        public IAttackable Target { get { return target; } }
        public double AccuracyBonus { get { return accuracyBonus; } set { accuracyBonus = value; } }
        public int CritBonus { get { return critBonus; } set { critBonus = value; } }
        public bool InflictDamage { get { return inflictDamage; } set { inflictDamage = value; } }
        public bool CanCrit { get { return canCrit; } set { canCrit = value; } }
        public bool CriticalHit { get { return criticalHit; } set { criticalHit = value; } }
        public Sound PreSound { get { return Resources.GetSound(PreSoundAsset); } }
        public Sound HitSound { get { return Resources.GetSound(HitSoundAsset); } }
        public Sound MissSound { get { return Resources.GetSound(MissSoundAsset); } }
        public Sound CriticalSound { get { return Resources.GetSound(CriticalSoundAsset); } }

        /// <summary>
        /// The action counts as ended once it has nothing left to play or resolve, or has no valid
        /// participants.
        /// </summary>
        public override bool Ended
        {
            get
            {
                if (base.Ended)
                    return true;

                // && binds tighter than ||, so a dead source ends the action only when
                // ResolveWhenDead is off. A null source always ends it.
                if (Source == null ||
                    Source.IsDead && !resolveWhenDead)
                    return true;

                // Set by Resolve when its first call finds an invalid target, so an attack on a
                // dead target ends at once.
                if (targetWasDead)
                    return true;

                // Without animation, the action waits until it has started, both sounds have
                // stopped and the attack has resolved. A dying target also holds it open, so the
                // death plays out before the next action.
                if (!Animated)
                    return started && (preSound == null || preSound.Instance.State == Microsoft.Xna.Framework.Audio.SoundState.Stopped) &&
                        (sound == null || sound.Instance.State == Microsoft.Xna.Framework.Audio.SoundState.Stopped) &&
                        resolved && !Target.IsDying;
                else
                    return animation.Ended && (Target == null || !Target.IsDying);
            }
        }

        public override bool Pauses { get { return true; } }

        public string Verb { get { return verb.IsNullOrEmpty() ? "attacked" : verb; } set { verb = value; } }
        public bool ShowMessage { get { return showMessage; } set { showMessage = value; } }
        /// <summary>
        /// Needs an animation and the Engine.OtherAnimations setting. Area attacks also need
        /// AoEAnimated.
        /// </summary>
        public bool Animated { get { return animation != null && Engine.OtherAnimations && (!IsAoE || AoEAnimated); } }
        public bool IsAoE { get; set; }
        public bool AoEAnimated { get; set; }
        public Graphics.Animation Animation { get { return animation; } set { animation = value; } }
        /// <summary>
        /// Reading this before any hit roll has been made throws, because it reads Value on an
        /// empty nullable.
        /// </summary>
        public bool WasHit { get { return wasHit.Value; } }
        public bool Piercing { get { return piercing; } set { piercing = value; } }
        public bool ResolveWhenDead { get { return resolveWhenDead; } set { resolveWhenDead = value; } }
        public HitstopStyle HitstopStyle { get; set; }
        public bool AlwaysPlayHitSounds { get; set; }
        public bool IsRanged { get; set; }

        /// <summary>
        /// Set once Resolve gets past its first-call target check. Start and Resolve use it to skip
        /// that check and the initial call later.
        /// </summary>
        private bool resolveCalled;
        /// <summary>
        /// True once ResolveAttack has run, which guards against applying damage twice across
        /// repeated Resolve calls.
        /// </summary>
        protected bool resolved;
        /// <summary>
        /// Cached hit roll. Null until CheckToHit or ForceToHitCheck runs, and never rerolled
        /// afterwards.
        /// </summary>
        protected bool? wasHit;
        private bool inflictDamage = true;
        private double accuracyBonus;
        private int critBonus;
        private bool canCrit;
        /// <summary>
        /// Set in ResolveAttack just before CalculateDamage, so subclasses read the current summed
        /// multiplier there.
        /// </summary>
        protected double damageMultiplier = 1d;
        private bool criticalHit;
        private bool piercing;
        private bool resolveWhenDead;
        private bool showMessage = true;
        private IAttackable target;
        /// <summary>
        /// Lead-in sound instance. Once non-null, Resolve stops taking the lead-in branch.
        /// </summary>
        protected SFXInstance preSound;
        protected SFXInstance sound;
        public bool RemoveOnTargetDeath { get; set; }
        public bool IsProc { get; set; }

        /// <summary>
        /// HitstopStyle and RemoveOnTargetDeath start from their defaults. Every other flag is left
        /// for the caller to set.
        /// </summary>
        public BaseAttack(IMobile source, IAttackable target) : base(source)
        {
            this.target = target;

            HitstopStyle = HitstopStyle.Default;
            RemoveOnTargetDeath = true;
        }

        protected abstract bool CheckToHit();
        protected abstract int CalculateDamage();
        /// <summary>
        /// Receives the value from GetMaxDamage. DamageTarget calls GetMaxDamage first for this
        /// reason.
        /// </summary>
        protected abstract int GetMinDamage(int maxDmg);
        protected abstract int GetMaxDamage();
        protected abstract DamageType DamageType { get; }

        private string verb;
        private Graphics.Animation animation;
        private bool targetWasDead;
        /// <summary>
        /// Extra damage types this attack also counts as. Only the fire and poison unique-item
        /// checks in GetDamageMultiplier read them.
        /// </summary>
        protected virtual IEnumerable<DamageType> CountsAsDamage { get { return Enumerable.Empty<DamageType>(); } }

        protected virtual bool CheckInvalidTarget()
        {
            return Target == null || Target.IsDead;
        }

        /// <summary>
        /// Staged driver, called from Start, Update and Finish. Each call advances one step:
        /// lead-in sound, then animation start, then the attack's effects. Every call returns the
        /// cached hit result, except the rejected first call.
        /// </summary>
        public virtual bool Resolve()
        {
            // The target check runs only before the first successful call, so a target that dies
            // mid-animation does not cancel an attack already under way.
            if (!resolveCalled)
            {
                if (CheckInvalidTarget())
                {
                    targetWasDead = true;
                    // resolveCalled stays false here, so a later Resolve call repeats the target
                    // check.
                    return false;
                }
            }

            resolveCalled = true;

            if (!wasHit.HasValue)
                wasHit = CheckToHit();

            Source.Pause();

            // First stage: the animation is started together with the lead-in sound, and the call
            // returns. Update calls Resolve again when the sound has stopped. Area attacks skip
            // the lead-in sound.
            if (!PreSoundAsset.IsNullOrEmpty() && !IsAoE && preSound == null)
            {
                if (Animated && !animation.Started)
                {
                    Source.Animation = animation;
                    animation.Start();
                }

                preSound = PreSound.Play();
                return wasHit.Value;
            }

            // Second stage, reached when there is no lead-in sound. Only the animation is started,
            // and resolution waits for a later call.
            if (Animated && !animation.Started)
            {
                Source.Animation = animation;
                animation.Start();

                return wasHit.Value;
            }

            // Final stage, run once. The resolved flag is set before ResolveAttack so re-entry
            // cannot apply the effects twice.
            if (!resolved)
            {
                resolved = true;
                ResolveAttack();
                
                // Update engagement stats (attacks missed/dodged)
                if (Engine.Player != null && Engine.Player.Stats != null)
                {
                    // Only misses are recorded here: as the player's missed attack when the player
                    // is the source, or as a dodge when the player is the target.
                    if (wasHit.HasValue && !wasHit.Value)
                    {
                        if (Source != null && Source.IsPlayer)
                            Engine.Player.Stats.IncrementAttacksMissed(1);
                        
                        if (Target != null && Target.IsPlayer)
                            Engine.Player.Stats.IncrementAttacksDodged(1);
                    }
                }
            }

            return wasHit.Value;
        }

        /// <summary>
        /// Applies the cached hit result. On a hit, damage and its effects go through DamageTarget.
        /// On a miss, only the miss sound and message follow. criticalHit is used as it already
        /// stands, from CheckCrit or the CriticalHit setter.
        /// </summary>
        protected virtual void ResolveAttack()
        {
            if (wasHit.Value)
            {
                Sound hitSound = null;

                // The critical sound is used only when one is defined. Otherwise the normal hit
                // sound plays.
                if (criticalHit)
                    hitSound = CriticalSound;

                if (hitSound == null)
                    hitSound = HitSound;
                
                damageMultiplier = GetDamageMultiplier(Source, Target, DamageType, CountsAsDamage, CriticalHit, IsProc, IsAoE, IsRanged);

                int dam = 0;
                // With InflictDamage off, DamageTarget still runs with zero damage, so on-hit
                // effects and the "and hit!" message still happen.
                if (InflictDamage)
                    dam = CalculateDamage();

                DamageTarget(dam, criticalHit);

                sound = null;

                // Sounds play only while the source is paused, or when AlwaysPlayHitSounds forces
                // them. The stored instance is what Ended waits on.
                if (hitSound != null && (Source.Paused || AlwaysPlayHitSounds))
                {
                    // On a killing blow against a creature with hitstop enabled, an extra copy of
                    // the hit sound plays with different parameters, next to the normal one.
                    if (Target is IMobile && Target.IsDead && Engine.Hitstop)
                        hitSound.Play(0.6f, 0f, -0.9f);

                    sound = hitSound.Play();
                }
            }
            else
            {
                sound = null;

                if (MissSound != null)
                    if (Source.Paused || AlwaysPlayHitSounds)
                        sound = MissSound.Play();

                if (ShowMessage)
                    GameLog.Write(Engine.Colors.GetLogColor(false, Source, Target), GetMissMessage());
            }
        }

        /// <summary>
        /// Flat reduction taken from the target's gear fields. The NarrativeBuffs setting adds 0.1
        /// for physical and magical damage, and gives 0.2 to every other type, which otherwise gets
        /// none.
        /// </summary>
        public static double GetGearDamageReduction(IAttackable target, DamageType type)
        {
            switch (type)
            {
                case DamageType.Physical:
                    return target.PhysDmgReduction + (Engine.Settings.NarrativeBuffs ? 0.1 : 0d);

                case DamageType.Magical:
                    return target.MagDmgReduction + (Engine.Settings.NarrativeBuffs ? 0.1 : 0d);

                default:
                    return Engine.Settings.NarrativeBuffs ? 0.2d : 0;
            }
        }

        /// <summary>
        /// Rolls uniformly from baseMinDmg to baseMaxDmg inclusive (hence +1). It scales the roll,
        /// subtracts defense, and then scales by the remaining fraction after reduction. Example:
        /// roll 6, multiplier 1.5, defense 2, reduction 0.25 gives (9 − 2) × 0.75 = 5.25 before
        /// Calc.Round. A reduction of 1 or more, or defense above the scaled roll, still yields 1.
        /// baseMinDmg greater than baseMaxDmg + 1 makes Random.Next throw.
        /// </summary>
        public static int CalculateDamage(Random random, int baseMinDmg, int baseMaxDmg, double damageMultiplier, double damageReduction, int baseDefense)
        {
            return Math.Max(1, Calc.Round(((random.Next(baseMinDmg, baseMaxDmg + 1) * damageMultiplier) - baseDefense) * Math.Max(0d, (1f - damageReduction))));
        }

        /// <summary>
        /// Starts at 1.0, and every bonus is added, not multiplied. Example: a +0.2 buff and a 0.5
        /// FlameAegis bonus on fire damage give 1.7. A null countsAsDamage is treated as empty.
        /// </summary>
        public static double GetDamageMultiplier(IMobile source, IAttackable target, DamageType damageType, IEnumerable<DamageType> countsAsDamage = null, bool critical = false, bool proc = false, bool isAoE = false, bool isRanged = false)
        {
            double damagePower = 1.0;

            if (countsAsDamage == null)
                countsAsDamage = Enumerable.Empty<DamageType>();

            // Buff and mastery bonuses need both sides, because their hooks take the target.
            if (source != null && target != null)
            {
                foreach (var buff in source.Buffs)
                    damagePower += buff.GetDamageMultiplier(target, damageType, critical, proc, isRanged);

                foreach (var mastery in source.Masteries)
                {
                    // A mastery can roll several times, and each successful roll adds its own
                    // bonus. The flag passed on is whether that roll came with its own mastery.
                    foreach (var reroller in ItemMastery.GetRolls(source, mastery))
                    {
                        if (reroller.Roll(source, mastery))
                        {
                            double dmgMul = mastery.Effect.GetDamageMultiplier(source, target, damageType, critical, proc, reroller.Mastery != null, isAoE, isRanged);

                            if (dmgMul != 0d)
                                damagePower += dmgMul;
                        }
                    }
                }
            }

            // Unique-item bonuses apply only to player sources and are looked up on Engine.Player.
            // Each check is separate, so one creature with several type flags can gain several
            // bonuses.
            if (source != null)
            {
                if (damageType == DamageType.Fire || countsAsDamage.Contains(DamageType.Fire))
                {
                    if (source.IsPlayer)
                    {
                        EquipmentUniqueBonus bonus = Engine.Player.GetUniqueBonus(UniqueBonusType.FlameAegis);
                        if (bonus is FlameAegis.UniqueBonus)
                            damagePower += ((FlameAegis.UniqueBonus)bonus).Multiplier;
                    }
                }

                if (damageType == DamageType.Poison || countsAsDamage.Contains(DamageType.Poison))
                {
                    if (source.IsPlayer)
                    {
                        EquipmentUniqueBonus bonus = Engine.Player.GetUniqueBonus(UniqueBonusType.PoisonersSatchel);
                        if (bonus is PoisonersSatchel.UniqueBonus)
                            damagePower += ((PoisonersSatchel.UniqueBonus)bonus).Multiplier;
                    }
                }

                if (target != null)
                {
                    if (source.IsPlayer && target is IMobile && ((IMobile)target).Type.HasFlag(CreatureType.Undead))
                    {
                        EquipmentUniqueBonus bonus = Engine.Player.GetUniqueBonus(UniqueBonusType.TemplarLongsword);
                        if (bonus is TemplarLongsword.UniqueBonus)
                            damagePower += ((TemplarLongsword.UniqueBonus)bonus).Multiplier;
                    }
                    
                    if (source.IsPlayer && target is IMobile && ((IMobile)target).Type.HasFlag(CreatureType.Beast))
                    {
                        EquipmentUniqueBonus bonus = Engine.Player.GetUniqueBonus(UniqueBonusType.PorkPoker);
                        if (bonus is PorkPoker.UniqueBonus)
                            damagePower += ((PorkPoker.UniqueBonus)bonus).Multiplier;
                    }

                    if (source.IsPlayer && target is IMobile && ((IMobile)target).Type.HasFlag(CreatureType.Magical))
                    {
                        EquipmentUniqueBonus bonus = Engine.Player.GetUniqueBonus(UniqueBonusType.ColdIronCleaver);
                        if (bonus is ColdIronCleaver.UniqueBonus)
                            damagePower += ((ColdIronCleaver.UniqueBonus)bonus).Multiplier;
                    }
                    
                    if (source.IsPlayer && target is IMobile && ((IMobile)target).Type.HasFlag(CreatureType.Mechanical))
                    {
                        EquipmentUniqueBonus bonus = Engine.Player.GetUniqueBonus(UniqueBonusType.RodOfDecay);
                        if (bonus is RodOfDecay.UniqueBonus)
                            damagePower += ((RodOfDecay.UniqueBonus)bonus).Multiplier;
                    }
                }
            }
            
            return damagePower;
        }

        /// <summary>
        /// Only creatures reduce damage, so other targets get the value back unchanged. Reductions
        /// from buffs and rolled masteries are summed, the sum is capped at 1, and then the
        /// target's OnTakeDamage hooks may rewrite the result by ref: masteries first, then buffs.
        /// </summary>
        public static int ApplyDamageReduction(IMobile source, IAttackable target, int dam, DamageType damageType, bool critical = false, bool proc = false, bool isAoE = false, bool isRanged = false)
        {
            if (!(target is IMobile))
                return dam;

            IMobile mobile = (IMobile)target;
            double damageReduction = 0d;

            foreach (var buff in mobile.Buffs)
                damageReduction += buff.GetDamageReduction(source, damageType, critical, proc);

            foreach (var mastery in mobile.Masteries)
            {
                foreach (var reroller in ItemMastery.GetRolls(mobile, mastery))
                {
                    if (reroller.Roll(mobile, mastery))
                    {
                        double dmgReduction = mastery.Effect.GetDamageReduction(mobile, source, damageType, critical, proc, reroller.Mastery != null, isAoE, isRanged);

                        if (dmgReduction != 0d)
                            damageReduction += dmgReduction;
                    }
                }
            }

            // Only the top is capped. A negative total raises damage, and then the multiplier
            // exceeds 1.
            damageReduction = Math.Min(1d, damageReduction);

            double multiplier = 1d - damageReduction;
            // Reduced damage rounds up, so 10 damage at 0.25 reduction becomes ceiling(7.5) = 8.
            // Increased damage uses Calc.Round instead.
            if (multiplier > 1d)
                dam = Calc.Round(dam * (1d - damageReduction));
            else
                dam = Calc.Ceiling(dam * (1d - damageReduction));

            // These mastery rolls are made again and are independent of the rolls in the reduction
            // loop above.
            foreach (var mastery in mobile.Masteries)
            {
                foreach (var reroller in ItemMastery.GetRolls(mobile, mastery))
                {
                    if (reroller.Roll(mobile, mastery))
                        mastery.Effect.OnTakeDamage(mobile, source, damageType, ref dam, critical, proc, reroller.Mastery != null, isAoE, isRanged);
                }
            }

            foreach (var buff in mobile.Buffs)
                buff.OnTakeDamage(source, damageType, critical, proc, ref dam);

            return dam;
        }

        /// <summary>
        /// Null tells DamageTarget to fall back to the player's equipped attack procs.
        /// </summary>
        protected virtual IEnumerable<EquipmentAttackProcBonus.ProcInfo> CustomAttackProcs() 
        {
            return null;
        }

        /// <summary>
        /// Runs the full hit sequence in a fixed order. First come the attacker's on-hit hooks,
        /// then the defender's on-attacked and on-damaged hooks. Then the damage is reduced, logged
        /// and dealt. After that come the attacker's OnDealDamage, weapon procs, camera shake and
        /// hitstop. Procs and effects can read the target's state after the damage.
        /// </summary>
        protected virtual void DamageTarget(int dam, bool criticalHit)
        {
            IMobile mobile = Target as IMobile;

            foreach (var buff in Source.Buffs)
                buff.OnHitEffects(Target, DamageType, criticalHit, IsProc);

            foreach (var mastery in Source.Masteries)
            {
                foreach (var reroller in ItemMastery.GetRolls(Source, mastery))
                {
                    if (reroller.Roll(Source, mastery))
                        mastery.Effect.OnHit(Source, Target, DamageType, criticalHit, IsProc, reroller.Mastery != null, IsAoE, IsRanged);
                }
            }

            if (mobile != null)
            {
                foreach (var buff in mobile.Buffs)
                    buff.OnAttacked(Source, DamageType, criticalHit, IsProc);

                foreach (var mastery in mobile.Masteries)
                {
                    foreach (var reroller in ItemMastery.GetRolls(mobile, mastery))
                    {
                        if (reroller.Roll(mobile, mastery))
                            mastery.Effect.OnAttacked(mobile, Source, DamageType, criticalHit, IsProc, reroller.Mastery != null, IsAoE, IsRanged);
                    }
                }

                foreach (var buff in mobile.Buffs)
                    buff.OnDamagedEffects(Source, DamageType, criticalHit, IsProc);
            }

            // The reduction comes after all the on-hit hooks, so effects those hooks apply to the
            // defender are counted in it.
            dam = ApplyDamageReduction(Source, Target, dam, DamageType, criticalHit, IsProc, IsAoE, IsRanged);

            // Unit direction from source to target, passed to TakeDamage. Attacker and target on
            // the same tile give a zero vector, which is left as is because normalising it would
            // produce NaN.
            Vector2 damageForce = Target.Position.ToVector2() - Source.Position.ToVector2();
            if (damageForce != Vector2.Zero)
                damageForce.Normalize();


            if (ShowMessage)
                GameLog.Write(Engine.Colors.GetLogColor(false, Source, Target), GetHitMessage(dam));

            Target.TakeDamage(dam, criticalHit, IsProc, DamageType, damageForce, Source);

            // Bounds are fetched only for OnDealDamage. GetMinDamage depends on the max, so the
            // order matters.
            int maxDmg = GetMaxDamage();
            int minDmg = GetMinDamage(maxDmg);

            foreach (var buff in Source.Buffs)
                buff.OnDealDamage(Target, DamageType, criticalHit, IsProc, minDmg, maxDmg, dam, IsRanged);

            // Weapon procs trigger only for player attacks on targets that survive the hit. An
            // attack's CustomAttackProcs list replaces the player's list entirely.
            if (Source.IsPlayer &&
                !Target.IsDead)
            {
                // Trigger procs from weapons if present
                foreach (var proc in CustomAttackProcs() ?? Engine.Player.AttackProcs)
                {
                    if (proc.Roll(Source))
                    {
                        StatusEffect buff = proc.Create(Source);

                        // The log line and floating text appear only when the status was actually
                        // added.
                        if (Target.Buffs != null &&
                            Target.Buffs.Add(buff))
                        {
                            GameLog.Write(Engine.Colors.BeneficialLog, "Your weapon {0} {1}.", proc.Verb, Entity.FormatName(Target, true, Source, false));
                            Engine.DamageParticles.AddStatus(proc.OnscreenText, Target);
                        }
                    }
                }
            }

            if (Target is IMobile)
            {
                // The screen shakes only when the player is hit. A fatal hit gives a full shake,
                // shorter when the player is an Imp, and a critical hit gives a light one.
                if (Target.IsPlayer)
                {
                    if (Target.IsDead)
                    {
                        if (Target is Imp)
                        {
                            Engine.Camera.Shake(1f, false, null, TimeSpan.FromSeconds(0.025), true);
                        }
                        else
                        {
                            Engine.Camera.Shake(1f, false, null, null, true);
                        }
                    }
                    else if (CriticalHit)
                    {
                        Engine.Camera.Shake(0.2f, TimeSpan.FromSeconds(0.2), false, null, false, TimeSpan.FromSeconds(0.033), true);
                    }
                }

                if (Target.IsDead)
                {
                    // A kill uses the kill hitstop. A critical kill uses the longer of the
                    // critical and kill values, so a style with OnCritical 4 and OnKill 6 stops
                    // for 6. Values of 0 or less skip hitstop.
                    int val = CriticalHit ? Math.Max(HitstopStyle.OnCritical, HitstopStyle.OnKill) : HitstopStyle.OnKill;

                    if (val > 0)
                        Hitstop.Stop(val);
                }
                else if (CriticalHit)
                {
                    if (HitstopStyle.OnCritical > 0)
                        Hitstop.Stop(HitstopStyle.OnCritical);
                }
                else
                {
                    if (HitstopStyle.OnDamage > 0)
                        Hitstop.Stop(HitstopStyle.OnDamage);
                }
            }
            else
            {
                // Non-creature targets always stop with OnInanimate, whatever value it has.
                Hitstop.Stop(HitstopStyle.OnInanimate);
            }
        }

        /// <summary>
        /// Lets a caller roll the hit before Start. Resolve then keeps this result.
        /// </summary>
        public void ForceToHitCheck()
        {
            if (!wasHit.HasValue)
                wasHit = CheckToHit();
        }

        /// <summary>
        /// Zero damage gives two wordings. "dealt no damage" means a damaging attack was fully
        /// reduced, and "and hit!" is for attacks built with InflictDamage off.
        /// </summary>
        protected virtual string GetHitMessage(int damage, IMobile messageSource = null)
        {
            if (messageSource == null)
                messageSource = Source;

            if (damage > 0)
            {
                if (criticalHit)
                    return "{0} {1} {2} and crit for {3} damage!".FormatString(Entity.FormatName(messageSource, false, null, false), Verb, Entity.FormatName(Target, true, messageSource, false), damage);
                else
                    return "{0} {1} {2} for {3} damage!".FormatString(Entity.FormatName(messageSource, false, null, false), Verb, Entity.FormatName(Target, true, messageSource, false), damage);
            }
            else
            {
                if (InflictDamage)
                    return "{0} {1} {2}, but dealt no damage.".FormatString(Entity.FormatName(messageSource, false, null, false), Verb, Entity.FormatName(Target, true, messageSource, false));
                else
                    return "{0} {1} {2}, and hit!".FormatString(Entity.FormatName(messageSource, false, null, false), Verb, Entity.FormatName(Target, true, messageSource, false));
            }
        }

        protected virtual string GetMissMessage(IMobile messageSource = null)
        {
            if (messageSource == null)
                messageSource = Source;

            return "{0} {1} {2}, but missed.".FormatString(Entity.FormatName(messageSource, false, null, false), Verb, Entity.FormatName(Target, true, messageSource, false));
        }

        /// <summary>
        /// Piercing hooks run first and always, even when the attack cannot crit. When canCrit is
        /// off, the method returns false and leaves criticalHit unchanged.
        /// </summary>
        protected virtual bool CheckCrit()
        {
            IMobile mobile = Target as IMobile;

            foreach (StatusEffect effect in Source.Buffs)
                effect.OnCheckPiercing(Source, Target, DamageType, ref piercing);

            foreach (var mastery in Source.Masteries)
            {
                foreach (var reroller in ItemMastery.GetRolls(Source, mastery))
                {
                    if (reroller.Roll(Source, mastery))
                        mastery.Effect.OnHitCheckPiercing(Source, Target, DamageType, ref piercing, IsProc, reroller.Mastery != null, IsAoE, IsRanged);
                }
            }

            // Each group of hooks edits the shared flag by ref in this order: attacker buffs,
            // attacker masteries, defender buffs, defender masteries. A later hook can overturn an
            // earlier one.
            foreach (StatusEffect effect in Target.Buffs)
                effect.OnCheckPiercing(Source, Target, DamageType, ref piercing);

            if (mobile != null)
            {
                foreach (var mastery in mobile.Masteries)
                {
                    foreach (var reroller in ItemMastery.GetRolls(mobile, mastery))
                    {
                        if (reroller.Roll(mobile, mastery))
                            mastery.Effect.OnAttackedCheckPiercing(mobile, Source, DamageType, ref piercing, IsProc, reroller.Mastery != null, IsAoE, IsRanged);
                    }
                }
            }

            if (!canCrit)
                return false;

            // NextDouble is below 1, so any chance of 1 or more always crits, and a chance of 0
            // crits only when NextDouble returns exactly 0. The same hook order as for piercing
            // can then override the roll.
            criticalHit = Source.Random.NextDouble() <= GetCritChance();
            foreach (StatusEffect effect in Source.Buffs)
                effect.OnCheckCritical(Source, Target, DamageType, ref criticalHit);

            foreach (var mastery in Source.Masteries)
            {
                foreach (var reroller in ItemMastery.GetRolls(Source, mastery))
                {
                    if (reroller.Roll(Source, mastery))
                        mastery.Effect.OnHitCheckCritical(Source, Target, DamageType, ref criticalHit, IsProc, reroller.Mastery != null, IsAoE, IsRanged);
                }
            }

            foreach (StatusEffect effect in Target.Buffs)
                effect.OnCheckCritical(Source, Target, DamageType, ref criticalHit);

            if (mobile != null)
            {
                foreach (var mastery in mobile.Masteries)
                {
                    foreach (var reroller in ItemMastery.GetRolls(mobile, mastery))
                    {
                        if (reroller.Roll(mobile, mastery))
                            mastery.Effect.OnAttackedCheckCritical(mobile, Source, DamageType, ref criticalHit, IsProc, reroller.Mastery != null, IsAoE, IsRanged);
                    }
                }
            }

            // Update engagement stats (critical hits)
            if (criticalHit && Source != null && Source.IsPlayer && Engine.Player != null && Engine.Player.Stats != null)
            {
                Engine.Player.Stats.IncrementCriticalHits(1);
            }

            return criticalHit;
        }

        /// <summary>
        /// Source.Critical is read as a whole percentage and added to CritBonus: Critical 5 with
        /// CritBonus 10 gives 0.15. The source's situational bonus is then added on top, based on
        /// that base chance.
        /// </summary>
        public virtual double GetCritChance()
        {
            if (!canCrit)
                return 0;

            double critChance = ((int)Source.Critical + critBonus) / 100.0;

            if (Source != null)
                critChance += Source.GetCritBonus(Target, critChance);

            return critChance;
        }

        /// <summary>
        /// Nothing runs before Start or after the end. Animated attacks advance their animation
        /// here. Non-animated ones poll the lead-in sound, and Resolve finishes the attack once it
        /// stops.
        /// </summary>
        public override void Update(TimeSpan totalGameTime)
        {
            if (Ended || !started)
                return;

            if (Animated)
            {
                animation.Update(totalGameTime);
            }
            else
            {
                if (preSound != null &&
                    preSound.Instance.State == Microsoft.Xna.Framework.Audio.SoundState.Stopped &&
                    !resolved)
                {
                    Resolve();
                }
            }
        }

        /// <summary>
        /// If the first Resolve found the target invalid, resolveCalled is still false and Resolve
        /// is not called again here. Ended already reports true by then.
        /// </summary>
        public override void Start()
        {
            base.Start();

            if (!resolveCalled)
                Resolve();
        }

        /// <summary>
        /// Colored output wraps the name between a colour control code and a
        /// ControlCode.FromColor() with no colour. Types without a case fall back to their
        /// invariant enum name.
        /// </summary>
        public static string DamageTypeToString(DamageType dmgType, bool colored = true)
        {
            switch (dmgType)
            {
                case DamageType.Magical: return colored ? ControlCode.FromColor(Engine.Colors.MagicDamage) + "Magic" + ControlCode.FromColor() : "Magic";
                case DamageType.Physical: return colored ? ControlCode.FromColor(Engine.Colors.PhysicalDamage) + "Phys" + ControlCode.FromColor() : "Phys";
                case DamageType.Fire: return colored ? ControlCode.FromColor(Engine.Colors.FireDamage) + "Fire" + ControlCode.FromColor() : "Fire";
                case DamageType.Poison: return colored ? ControlCode.FromColor(Engine.Colors.PoisonDamage) + "Poison" + ControlCode.FromColor() : "Poison";
                default: return dmgType.ToStringInvariant();
            }
        }

        /// <summary>
        /// Static pre-check for callers: both sides must exist and be alive. Unlike Resolve, it
        /// does not check IsDying.
        /// </summary>
        public static bool IsValidTarget(IAttackable target, IMobile source) 
        {
            if (source == null || 
                source.IsDead)
                return false;
            
            if (target == null || 
                target.IsDead) 
                return false;

            return true;
        }

        /// <summary>
        /// Forces any pending resolution before the base finishes, so an attack cut short still
        /// applies its outcome. An unfinished animation is then cancelled.
        /// </summary>
        public override void Finish()
        {
            if (!resolved)
                Resolve();

            base.Finish();

            if (animation != null && !animation.Ended)
                animation.Cancel();
        }
    }
}
