/*
 * Models a buff or debuff held by one target mobile, with a set of source entities, a stack count
 * and a Duration whose lapse raises OnExpire. Its holder calls Start once, Update as time passes
 * to advance the clock and prune lapsed aura sources, Tick each turn to charge stamina or mana,
 * and End on removal. TryStack merges a same-named incoming effect into this one. Auras use two
 * linked effects: an aura source with a positive range hands aura effects from GetAuraEffect to
 * entities in range and line of sight, and the static ProcessAuras methods add and remove these as
 * entities move. Equality and hashing use only the name, and ToXml/FromXml round-trip the runtime
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Time;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities.Abilities;
using MidBoss.Environments;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
    /// <summary>
    /// Subclasses supply the description and override only the hooks they need; the base hooks do
    /// nothing or return 0, and each readonly setting is fixed at construction.
    /// </summary>
    public abstract class StatusEffect : IXSerializable<StatusEffect>, IEquatable<StatusEffect>
    {
        /// <summary>
        /// Each entity that contributed this effect; for an aura effect each entry is one aura
        /// source, and an empty set makes Update expire the effect.
        /// </summary>
        private HashSet<EntityReference> sources;
        private EntityReference target;

        private readonly StatusStackType stacking;
        private readonly string name;
        private readonly string image;
        private int intensity;
        private readonly int maxIntensity;
        /// <summary>
        /// A zero length never advances or ends; a positive length counts up in Update; End sets it
        /// to -1.
        /// </summary>
        private Duration duration;
        private readonly bool clearOnPossess;
        /// <summary>
        /// A positive value makes this an aura source reaching that far, as passed to
        /// Entity.InRange; see IsAuraSource.
        /// </summary>
        private readonly int auraRange;
        private readonly bool stacksFromSingleSource;
        private readonly bool auraEffectsSelf;
        /// <summary>
        /// Non-null marks this as an effect handed out by an aura; it names the source buff's type
        /// so the source entity can be checked for that buff.
        /// </summary>
        private readonly Type auraSourceType;
        private readonly bool hidden;
        private readonly bool beneficial;

        protected Color? entityColor;
        private readonly bool palettized;
        private readonly Color imageColor;
        /// <summary>
        /// Deducted from the target's stamina and mana on each Tick; running a pool dry expires the
        /// effect.
        /// </summary>
        private readonly int staCostPerTurn;
        private readonly int manaCostPerTurn;
        /// <summary>
        /// When set, the player's per-ability stats record Tick costs under this key.
        /// </summary>
        private readonly string toggleSource;

        public bool AuraEnding;
        private StatusEffectExpireHandler expireHandler;

        protected abstract string GetDesc();

        /// <summary>
        /// Add and remove retry Interlocked.CompareExchange until the handler field is swapped with
        /// no other thread changing it in between, so concurrent subscriptions are not lost.
        /// </summary>
        public event StatusEffectExpireHandler OnExpire
        {
            add
            {
                StatusEffectExpireHandler previous;
                StatusEffectExpireHandler current = this.expireHandler;
                do
                {
                    previous = current;
                    StatusEffectExpireHandler combined = (StatusEffectExpireHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange<StatusEffectExpireHandler>(ref this.expireHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            remove
            {
                StatusEffectExpireHandler previous;
                StatusEffectExpireHandler current = this.expireHandler;
                do
                {
                    previous = current;
                    StatusEffectExpireHandler reduced = (StatusEffectExpireHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange<StatusEffectExpireHandler>(ref this.expireHandler, reduced, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Blank effect with no sources, no target and one stack; the full constructor chains here
        /// so sources and intensity are set before its own fields.
        /// </summary>
        public StatusEffect()
        {
            sources = new HashSet<EntityReference>();
            Target = null;
            intensity = 1;
        }

        /// <summary>
        /// A null source leaves the source set empty; imageColor falls back to the palette default
        /// for palettized images and to white otherwise.
        /// </summary>
        public StatusEffect(IEntity source, string name, string image, StatusStackType stacking,
                            TimeSpan length, bool beneficial, bool clearOnPossess = true, int maxIntensity = 0,
                            int auraRange = 0, bool stacksFromSingleSource = true, bool auraEffectsSelf = false,
                            Type auraSourceType = null, bool hidden = false, bool palettized = false, Color? imageColor = null, int staCostPerTurn = 0, int manaCostPerTurn = 0, string toggleSource = null)
            : this()
        {
            if (source != null)
                sources.Add(new EntityReference(source));

            this.stacking = stacking;
            this.name = name;
            this.image = image;
            this.clearOnPossess = clearOnPossess;
            this.maxIntensity = maxIntensity;
            this.auraRange = auraRange;
            this.stacksFromSingleSource = stacksFromSingleSource;
            this.auraEffectsSelf = auraEffectsSelf;
            this.auraSourceType = auraSourceType;
            this.hidden = hidden;
            this.beneficial = beneficial;
            this.palettized = palettized;
            this.imageColor = imageColor ?? (palettized ? Engine.Palette.DefaultColor : Color.White);
            this.staCostPerTurn = staCostPerTurn;
            this.manaCostPerTurn = manaCostPerTurn;
            this.toggleSource = toggleSource;

            // DurationEnded is registered as the Duration's callback so the lapse of a positive
            // length becomes an OnExpire event.
            this.duration = new Duration(length, null, null, null, DurationEnded);
        }

        public virtual void ReloadGraphics()
        {
        }

        /// <summary>
        /// Only a positive length raises OnExpire here; a zero length, or the -1 that End sets,
        /// does not.
        /// </summary>
        private void DurationEnded(Duration dur)
        {
            if (duration.Length > TimeSpan.Zero)
            {
                if (expireHandler != null)
                    expireHandler(this);
            }
        }

        /// <summary>
        /// Calls ApplyEffects; TryStack later brackets each merge with RemoveEffects and
        /// ApplyEffects, so applied effects follow the current Intensity.
        /// </summary>
        public virtual void Start()
        {
            ApplyEffects();
        }

        /// <summary>
        /// A pool greater than the cost pays it in full; otherwise what is left is spent, the pool
        /// drops to 0 and the effect expires. With stamina 5 and a cost of 5 the else branch runs:
        /// 5 is recorded as spent, stamina becomes 0 and OnExpire fires.
        /// </summary>
        public virtual void Tick()
        {
            bool die = false;

            if (StaCostPerTurn > 0 && Target != null && Target.Stamina != null)
            {
                int staSpent;
                if (Target.Stamina.Current > StaCostPerTurn)
                {
                    Target.Stamina.Current -= StaCostPerTurn;
                    staSpent = StaCostPerTurn;
                }
                else
                {
                    // Floor gives the whole amount recorded in stats: stamina 3.5 against a cost
                    // of 5 records 3.
                    staSpent = Target.Stamina.Current.Floor();
                    Target.Stamina.Current = 0;
                    die = true;
                }

                // Stats are kept only for the player and only when a stats object exists;
                // toggleSource also credits the cost to that ability.
                if (Target.IsPlayer && Engine.Player != null && Engine.Player.Stats != null)
                {
                    Engine.Player.Stats.IncrementStaminaSpent(staSpent);
                    if (!toggleSource.IsNullOrEmpty())
                        Engine.Player.Stats.IncrementAbilityStaUsed(toggleSource, staSpent);
                }
                    
            }

            if (ManaCostPerTurn > 0 && Target != null && Target.Mana != null)
            {
                int manaSpent;
                if (Target.Mana.Current > ManaCostPerTurn)
                {
                    Target.Mana.Current -= ManaCostPerTurn;
                    manaSpent = ManaCostPerTurn;
                }
                else
                {
                    manaSpent = Target.Mana.Current.Floor();
                    Target.Mana.Current = 0;
                    die = true;
                }

                if (Target.IsPlayer && Engine.Player != null && Engine.Player.Stats != null)
                {
                    Engine.Player.Stats.IncrementManaSpent(manaSpent);
                    if (!toggleSource.IsNullOrEmpty())
                        Engine.Player.Stats.IncrementAbilityManaUsed(toggleSource, manaSpent);
                }
                    
            }

            // Expiry is raised after both pools are charged, so a turn that drains both still
            // fires OnExpire once.
            if (die)
            {
                if (expireHandler != null)
                    expireHandler(this);
            }
        }

        /// <summary>
        /// Returns false and keeps the effect when the target is being possessed and the effect
        /// survives possession. Otherwise it undoes the effects and sets length and elapsed to -1,
        /// which makes Ended true: Length is non-zero and Remaining is 0.
        /// </summary>
        public virtual bool End(bool possessing)
        {
            if (possessing && !clearOnPossess)
                return false;
            RemoveEffects();
            duration.SetLength(TimeSpan.FromSeconds(-1));
            duration.SetElapsed(duration.Length);
            return true;
        }

        protected virtual void ApplyEffects()
        {}

        protected virtual void RemoveEffects()
        {}

        #region Combat events/modifications

        /// <summary>
        /// The base combat hooks do nothing and leave ref values unchanged, so a subclass overrides
        /// only the events it reacts to.
        /// </summary>
        public virtual void OnCheckCritical(IMobile attacker, IAttackable victim, DamageType damageType,
                                            ref bool critical)
        {
        }

        public virtual void OnCheckPiercing(IMobile attacker, IAttackable victim, DamageType damageType,
                                            ref bool piercing)
        {
        }

        public virtual void OnDamagedEffects(IMobile attacker, DamageType damageType, bool critical, bool isProc)
        {}

        public virtual void OnHitEffects(IAttackable victim, DamageType damageType, bool critical, bool isProc)
        {}

        public virtual void OnAttacked(IMobile attacker, DamageType damageType, bool critical, bool isProc)
        {}

        public virtual void OnDealDamage(IAttackable victim, DamageType damageType, bool critical, bool isProc,
                                         int baseMinDamage, int baseMaxDamage, int finalDamage, bool isRanged,
                                         IEnumerable<IEntity> allSources = null)
        {}

        public virtual void OnTakeDamage(IMobile source, DamageType damageType, bool critical, bool isProc,
                                         ref int damage)
        {}

        public virtual void OnTookDamage(IMobile source, DamageType damageType, bool critical, bool isProc, int damage,
                                         IEnumerable<IEntity> allSources = null)
        {}

        public virtual void OnHeal(IMobile source, bool isProc, ref int healing,
                                   IEnumerable<IEntity> allSources = null)
        {}

        public virtual void OnDyingEffects(ref bool cancelDeath, IMobile source, IEnumerable<IEntity> allSources = null)
        {}

        public virtual void OnDeathEffects(IMobile source, ref bool cancelDeathAnim, IEnumerable<IEntity> allSources = null)
        {}

        public virtual void OnUseAbility(Ability ability)
        {}

        /// <summary>
        /// Base returns false; overrides decide what they report.
        /// </summary>
        public virtual bool OnEndTurn(IMobile source)
        {
            return false;
        }

        /// <summary>
        /// Builds the effect this aura gives movingEntity. ProcessAuras uses the result both to add
        /// to a target and as a template to find the copy it already holds, so null means this buff
        /// hands nothing out.
        /// </summary>
        protected virtual StatusEffect GetAuraEffect(IAttackable movingEntity)
        {
            return null;
        }

        /// <summary>
        /// Base contributes nothing: both outputs are 0.
        /// </summary>
        public virtual void GetRangeBonus(Ability ability, out double multiplier, out int bonus)
        {
            multiplier = 0;
            bonus = 0;
        }

        /// <summary>
        /// These modifier getters return 0 in the base class, for effects that add no modifier.
        /// </summary>
        public virtual double GetManaRegenMultiplier()
        {
            return 0;
        }

        public virtual double GetStaminaRegenMultiplier()
        {
            return 0;
        }

        public virtual double GetCritBonus(IAttackable target, double baseCrit)
        {
            return 0;
        }

        public virtual double GetDamageReduction(IMobile attacker, DamageType damageType, bool critical, bool isProc)
        {
            return 0;
        }

        public virtual double GetDamageMultiplier(IAttackable victim, DamageType damageType, bool critical,
                                                  bool isProc = false, bool isRanged = false)
        {
            return 0;
        }

        public virtual void OnDepossess()
        {}

        public virtual void OnExitGame()
        {}

        /// <summary>
        /// Passes removeOnly, so the entity withdraws its auras from its neighbours and theirs from
        /// itself, with nothing reapplied. The query area is 15 by 15 with its corner 7 back on
        /// each axis, centring it on the entity: at (10, 10) it starts at (3, 3).
        /// </summary>
        public static void RemoveAuras(IAttackable entity, Level world = null)
        {
            if (entity == null)
                return;
            if (world == null)
                world = entity.World;

            if (world != null)
            {
                foreach (IEntity e in world.GetEntitiesAround(entity.X - 7, entity.Y - 7, 15, 15))
                {
                    IAttackable n = e as IAttackable;
                    if (n != null)
                        ProcessAuras(entity, n, true);
                }
            }
        }

        /// <summary>
        /// Same neighbourhood and world fallback as RemoveAuras, but without removeOnly, so auras
        /// are dropped where out of reach and applied where in reach, both ways.
        /// </summary>
        public static void ProcessAuras(IAttackable entity, Level world = null)
        {
            if (entity == null)
                return;
            if (world == null)
                world = entity.World;

            if (world != null)
            {
                foreach (IEntity e in world.GetEntitiesAround(entity.X - 7, entity.Y - 7, 15, 15))
                {
                    IAttackable n = e as IAttackable;
                    if (n != null)
                        ProcessAuras(entity, n, false);
                }
            }
        }

        /// <summary>
        /// Scratch list shared by every ProcessAuras call: sources to drop are gathered here while
        /// sources is walked, then removed after the loop, because changing a HashSet during its
        /// enumeration throws. It is cleared after each effect.
        /// </summary>
        private static readonly List<EntityReference> auraSourceRemovalList = new List<EntityReference>();

        /// <summary>
        /// Processes the auras between two entities.
        /// Auras owned by either entity are removed from the other when it is out of range
        /// (or always when removeOnly is set), and applied to the other when it is in range.
        /// </summary>
        /// <param name="movingEntity"></param>
        /// <param name="entity"></param>
        public static void ProcessAuras(IAttackable movingEntity, IAttackable entity, bool removeOnly = false)
        {
            //Remove the effects of auras owned by entity from movingEntity
            foreach (StatusEffect ourOwnAura in entity.Buffs)
            {
                // Only buffs with a positive aura range can have handed anything out, so other
                // buffs are skipped in the removal passes.
                if (ourOwnAura.IsAuraSource)
                {
                    if (removeOnly || !ourOwnAura.CheckAura(movingEntity))
                    {
                        StatusEffect auraEffect = ourOwnAura.GetAuraEffect(movingEntity);
                        if (auraEffect != null)
                        {
                            // GetAuraEffect returns a fresh instance, so it is swapped for the one
                            // movingEntity already holds; RemoveSource then drops entity as a
                            // source along with one stack.
                            auraEffect = movingEntity.Buffs.GetBuff(auraEffect);
                            if (auraEffect != null)
                            {
                                auraEffect.RemoveSource(entity, 1);
                            }
                        }
                    }
                }
            }

            //Apply the effects of auras owned by entity to movingEntity
            if (!removeOnly)
            {
                foreach (StatusEffect possibleAuraSource in entity.Buffs)
                {
                    // CheckAura rejects non-aura buffs itself, so no IsAuraSource test is needed
                    // here.
                    if (possibleAuraSource.CheckAura(movingEntity))
                    {
                        StatusEffect auraEffect = possibleAuraSource.GetAuraEffect(movingEntity);
                        if (auraEffect != null)
                        {
                            movingEntity.Buffs.Add(auraEffect);
                        }
                    }
                }
            }

            //Remove the effects of auras owned by movingEntity from entity
            foreach (StatusEffect movingEntityOwnedAura in movingEntity.Buffs)
            {
                if (movingEntityOwnedAura.IsAuraSource)
                {
                    if (removeOnly || !movingEntityOwnedAura.CheckAura(entity))
                    {
                        // Mirror of the first pass with roles swapped: movingEntity's auras lose
                        // it as a source on entity.
                        StatusEffect toggledSpeedUpAuraEffect = movingEntityOwnedAura.GetAuraEffect(entity);
                        if (toggledSpeedUpAuraEffect != null)
                        {
                            toggledSpeedUpAuraEffect = entity.Buffs.GetBuff(toggledSpeedUpAuraEffect);
                            if (toggledSpeedUpAuraEffect != null)
                                toggledSpeedUpAuraEffect.RemoveSource(movingEntity, 1);
                        }
                    }
                }
            }

            //Apply the effects of auras owned by movingEntity to entity
            if (!removeOnly)
            {
                foreach (StatusEffect movingEntityBuff in movingEntity.Buffs)
                {
                    if (movingEntityBuff.CheckAura(entity))
                    {
                        StatusEffect movingEntityFromEntityAura = movingEntityBuff.GetAuraEffect(entity);
                        if (movingEntityFromEntityAura != null)
                        {
                            entity.Buffs.Add(movingEntityFromEntityAura);
                        }
                    }
                }
            }

            //Update the aura sources
            foreach (StatusEffect auraEffect in entity.Buffs)
            {
                // Runs on entity only: for each aura effect it holds, a source that is gone, dead
                // or no longer holds a buff of AuraSourceType is collected, then dropped with one
                // stack.
                if (auraEffect.IsAuraEffect)
                {
                    foreach (EntityReference source in auraEffect.sources)
                    {
                        //Verify the source actually has the relevant buff.
                        bool isDead = false;
                        StatusEffect matchingAura = null;

                        IAttackable sourceEntity = source.Entity as IAttackable;
                        if (sourceEntity != null)
                        {
                            isDead = sourceEntity.IsDead;

                            matchingAura = (sourceEntity.Buffs != null)
                                               ? sourceEntity.Buffs.GetBuff(auraEffect.AuraSourceType)
                                               : null;
                        }

                        if (source.Entity == null || isDead == true || matchingAura == null)
                        {
                            auraSourceRemovalList.Add(source);
                        }
                    }

                    //Removed applied sources
                    foreach (EntityReference source in auraSourceRemovalList)
                    {
                        auraEffect.RemoveSource(source, 1);
                    }
                    auraSourceRemovalList.Clear();
                }
            }
        }

        /// <summary>
        /// Checks if movingEntity is within reach of this aura.
        /// </summary>
        /// <param name="movingEntity"></param>
        /// <returns></returns>
        protected bool CheckAura(IAttackable movingEntity)
        {
            // A buff without a positive range reaches no one.
            if (!IsAuraSource)
                return false;

            // Holder and candidate must both be alive and in the same non-null world.
            if (movingEntity == null || movingEntity.World == null || Target == null || Target.World == null ||
                movingEntity.IsDead || Target.IsDead || Target.World != movingEntity.World)
                return false;
            Level world = Target.World;

            // For the holder itself only AuraEffectsSelf decides; range and line of sight apply to
            // others.
            if (movingEntity != Target)
            {
                //Check range
                if (!Entity.InRange(Target.Position, movingEntity.Position, AuraRange))
                    return false;

                //Check line of sight
                if (!world.LineOfSight(movingEntity.Position, Target.Position, false, true))
                    return false;
            }
            else
                return AuraEffectsSelf;

            return true;
        }
        #endregion

        #region Buff Management

        /// <summary>
        /// Wraps the entity in a reference so it can be matched against sources.
        /// </summary>
        public void RemoveSource(IEntity entity, int intensity = 1)
        {
            EntityReference reference = new EntityReference(entity);
            RemoveSource(reference, intensity);
        }

        /// <summary>
        /// Does nothing unless the reference is a current source. The parameter intensity is the
        /// number of stacks to drop and shadows the field, hence this.intensity below. An aura
        /// effect left with stacks but no sources expires here; if RemoveStacks already took the
        /// count to 0 it has fired OnExpire, and the this.intensity test stops a second call. With
        /// 1 stack and one source, RemoveStacks reaches 0 and expires, and this condition then
        /// fails.
        /// </summary>
        public void RemoveSource(EntityReference reference, int intensity = 1)
        {
            if (sources.Contains(reference))
            {
                sources.Remove(reference);
                RemoveStacks(intensity);

                //If we're an aura and we lose our last source, we should expire.
                if (stacking == StatusStackType.Intensity && this.intensity > 0 && sources.Count == 0 && 
                    IsAuraEffect && expireHandler != null)
                    expireHandler(this);
            }
        }

        /// <summary>
        /// Aura effects are checked first: with no sources they log and expire; otherwise any
        /// source that is gone, dead, missing the buff or now out of reach by CheckAura is removed,
        /// catching removals that ProcessAuras missed. Time then advances only for a positive
        /// length.
        /// </summary>
        public void Update(TimeSpan elapsed)
        {
            if (IsAuraEffect)
            {
                string debugLogMessage;

                //The entities that own the aura effect have been removed but the effect remains without owners
                if (sources.Count == 0)
                {
                    StatusEffectExpireHandler handler;
                    debugLogMessage = string.Format("Aura " + AuraSourceType.Name + " effect " + GetType().Name + " was not removed properly. ({0})",
                                    "target: " + Target + ", cause: no sources");
                    
                    if (Engine.Debug)
                    {
                        GameLog.Write("Warning: " + debugLogMessage);
                    }
                    
                    Log.Write(LogType.Debug, debugLogMessage);
                    handler = expireHandler;
                    if (handler != null)
                        handler(this);
                }
                else
                {
                    // RemoveSource changes sources inside this loop, so it walks them through
                    // SafeEnumerate rather than the set directly.
                    foreach (EntityReference source in sources.SafeEnumerate())
                    {
                        //Verify the source actually has the relevant buff
                        //that's also an AuraSource and is within range.
                        bool isDead = false;
                        StatusEffect matchingAura = null;

                        IAttackable sourceEntity = source.Entity as IAttackable;
                        if (sourceEntity != null)
                        {
                            isDead = sourceEntity.IsDead;

                            matchingAura = (sourceEntity.Buffs != null)
                                               ? sourceEntity.Buffs.GetBuff(AuraSourceType)
                                               : null;
                        }

                        if (source.Entity == null || isDead || matchingAura == null || !matchingAura.CheckAura(Target))
                        {
                            // The reason is picked in the same order as the test, and falls back
                            // to the aura check when the first three causes are ruled out.
                            string reason = "aura check failed";
                            if (source.Entity == null)
                                reason = "source entity was null";
                            else if (isDead)
                                reason = "source entity was dead";
                            else if (matchingAura == null)
                                reason = "source buff not found";

                            debugLogMessage = string.Format("Aura " + AuraSourceType.Name + " effect " + GetType().Name + " was not removed properly. ({0})", 
                                            (matchingAura != null ? "source: " + matchingAura.Target + ", target: " + Target : "target: " + Target) + ", cause: " + reason);

                            if (Engine.Debug)
                            {
                                GameLog.Write("Warning: " + debugLogMessage);
                            }

                            Log.Write(LogType.Debug, debugLogMessage);
                            //This is a time-based method of removal, for sources whose
                            //removal was missed when the entities moved.
                            RemoveSource(source);
                        }
                     }
                }
            }

            if (duration.Length > TimeSpan.Zero)
            {
                duration.AddTime(elapsed);
            }
        }

        /// <summary>
        /// Stack kinds None, Replace and Duration only undo the effects and raise no expiry.
        /// Otherwise up to number stacks are taken one at a time, and OnExpire fires at most once,
        /// when a removal reports the effect used up: with 3 stacks and number 5, expiry fires on
        /// the third and the loop stops.
        /// </summary>
        public void RemoveStacks(int number)
        {
            if (stacking == StatusStackType.None || stacking == StatusStackType.Replace || stacking == StatusStackType.Duration)
            {
                RemoveEffects();
                return;
            }

            for (int i = 0; i < number; i++)
            {
                if (RemoveStack())
                {
                    if (expireHandler != null)
                        expireHandler(this);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true when no stacks remain. Only Intensity counts down; every other kind reports
        /// done after one call. Lowering is not clamped, so 1 becomes 0 and returns true.
        /// </summary>
        protected virtual bool RemoveStack()
        {
            if (Stacking == StatusStackType.Intensity)
            {
                Intensity -= 1;
                return Intensity <= 0;
            }

            return true;
        }

        /// <summary>
        /// Merges an incoming effect that is equal by name. Returns false when names differ or
        /// stacking is None, so the caller treats it as separate; otherwise returns true even when
        /// nothing was merged.
        /// </summary>
        public virtual bool TryStack(StatusEffect effect)
        {
            if (this != effect)
                return false;
            if (stacking == StatusStackType.None)
                return false;

            if (stacking == StatusStackType.Replace)
            {
                // Replace copies the incoming timing, stacks and sources and restarts; the source
                // set is the incoming object's own set, not a copy.
                Log.WriteLine(LogType.Debug, "Hit StatusEffect.TryStack with a StatusStackType.Replace, we should not get here.");
                RemoveEffects();

                duration.SetLength(effect.duration.Length);
                duration.SetElapsed(effect.duration.Elapsed);
                Intensity = effect.Intensity;
                sources = effect.sources;
                Start();
            }
            else
            {
                // An aura effect never counts as single-source, so it grows only when the Except
                // test finds an incoming source not already listed.
                bool canStack = StacksFromSingleSource ||
                                effect.sources.Except(sources).FirstOrDefault().ID != 0;
                if (canStack)
                {
                    if (stacking == StatusStackType.Intensity)
                    {
                        RemoveEffects();
                        // Effects are removed before and reapplied after the count changes, so
                        // what is applied matches the new intensity. The setter clamps: 4 stacks
                        // plus 3 with a maximum of 5 gives 5.
                        Intensity += effect.Intensity;
                        foreach (EntityReference source in effect.sources)
                            sources.Add(source);

                        if (RefreshDurationOnStack)
                            duration.SetElapsed(TimeSpan.Zero);

                        ApplyEffects();
                    }
                    else if (stacking == StatusStackType.Duration)
                    {
                        RemoveEffects();
                        // Duration stacking extends the total while keeping elapsed: 10 seconds
                        // plus an incoming 5 gives 15.
                        duration.SetLength(duration.Length + effect.Length);
                        foreach (EntityReference source in effect.sources)
                            sources.Add(source);
                        ApplyEffects();
                    }
                }
            }

            return true;
        }

        #endregion

        #region Serialize

        /// <summary>
        /// Saves runtime state only: the concrete type, an optional name, sources, target, stack
        /// count, length and elapsed. The readonly settings are not written.
        /// </summary>
        public virtual XElement ToXml(string name = null)
        {
            XElement e = new XElement("StatusEffect");
            e.Add(new XAttribute("assemblyQualifiedName", GetType().GetAssemblyQualifiedName()));
            if (!name.IsNullOrEmpty())
                e.Add(new XAttribute("name", name));

            XElement s = new XElement("Sources");
            foreach (EntityReference source in sources)
                s.Add(source.ToXml());
            e.Add(s);

            e.Add(target.ToXml("target"));
            e.Add(intensity.ToXml("intensity"));
            e.Add(Length.ToXml("length"));
            e.Add(Elapsed.ToXml("elapsed"));
            return e;
        }

        /// <summary>
        /// Ignores this instance and creates a new one of the saved type, so the fixed settings
        /// come from that type's construction. Missing length and elapsed default to 1 second and
        /// 0, intensity passes through the clamping setter, and the Duration is rebuilt with the
        /// new object's DurationEnded so expiry reaches its own handlers.
        /// </summary>
        public virtual StatusEffect FromXml(XElement xml)
        {
            StatusEffect effect =
                (StatusEffect)
                TypeHelper.CreateInstance(xml.AttributeToString("assemblyQualifiedName"));

            XElement s = xml.Element("Sources");
            foreach (XElement element in s.Elements())
            {
                effect.sources.Add(new EntityReference().FromXml(element));
            }

            effect.target = new EntityReference().FromXml(xml.ElementByName("target"));
            effect.Intensity = xml.ElementByName("intensity").ToInt();
            TimeSpan length = xml.ElementByName("length").ToTimeSpan(TimeSpan.FromSeconds(1));
            TimeSpan elapsed = xml.ElementByName("elapsed").ToTimeSpan(TimeSpan.Zero);
            effect.duration = new Duration(length, null, elapsed, null, effect.DurationEnded);
            return effect;
        }

        /// <summary>
        /// Returns the new effect that FromXml builds.
        /// </summary>
        public object FillFromXml(XElement xml)
        {
            return FromXml(xml);
        }

        #endregion

        #region Operator Overloading

        /// <summary>
        /// Compares names only, matching GetHashCode, so instances with different sources, stacks
        /// or timing still count as equal; TryStack relies on this.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            StatusEffect other = obj as StatusEffect;
            if ((object)other == null)
                return false;

            return other.name == name;
        }

        public bool Equals(StatusEffect effect)
        {
            if ((object)effect == null)
                return false;

            return effect.name == name;
        }

        /// <summary>
        /// Reference check first so two nulls compare equal; the object casts keep the null tests
        /// from calling this operator again.
        /// </summary>
        public static bool operator ==(StatusEffect a, StatusEffect b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((object)a == null || (object)b == null)
                return false;

            return a.name == b.name;
        }

        public static bool operator !=(StatusEffect a, StatusEffect b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        public override string ToString()
        {
            return GetDesc();
        }

        #endregion

        #region Properties/Accessors

        /// <summary>
        /// A positive maximum caps the stack count; zero means no cap.
        /// </summary>
        public int Intensity
        {
            get { return intensity; }
            set
            {
                if (maxIntensity > 0)
                    intensity = Math.Min(maxIntensity, value);
                else
                    intensity = value;
            }
        }

        public int MaxIntensity
        {
            get { return maxIntensity; }
        }

        public TimeSpan Length
        {
            get { return duration.Length; }
        }

        public TimeSpan Elapsed
        {
            get { return duration.Elapsed; }
        }

        public TimeSpan Remaining
        {
            get { return Length - Elapsed; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Image
        {
            get { return image; }
        }

        public string Desc
        {
            get { return GetDesc(); }
        }

        public StatusStackType Stacking
        {
            get { return stacking; }
        }

        public IEnumerable<IEntity> Sources
        {
            get
            {
                foreach (EntityReference source in sources)
                {
                    yield return source.Entity;
                }
            }
        }

        /// <summary>
        /// Reads and writes through the stored reference; the getter casts the entity to IMobile.
        /// </summary>
        public IMobile Target
        {
            get { return (IMobile)target.Entity; }
            set { target.Entity = value; }
        }

        public bool ClearOnPossess
        {
            get { return clearOnPossess; }
        }

        /// <summary>
        /// A zero length never ends; any other length has ended once elapsed reaches it, which End
        /// forces by setting both to -1.
        /// </summary>
        public bool Ended
        {
            get { return Length != TimeSpan.Zero && Remaining <= TimeSpan.Zero; }
        }

        public bool IsAuraSource
        {
            get { return auraRange > 0; }
        }

        public int AuraRange
        {
            get { return auraRange; }
        }

        /// <summary>
        /// Aura effects always report false, so in TryStack they stack only when a new source
        /// arrives.
        /// </summary>
        public bool StacksFromSingleSource
        {
            get { return !IsAuraEffect && stacksFromSingleSource; }
        }

        public bool AuraEffectsSelf
        {
            get { return auraEffectsSelf; }
        }

        public bool IsAuraEffect
        {
            get { return auraSourceType != null; }
        }

        public Type AuraSourceType
        {
            get { return auraSourceType; }
        }

        public bool Hidden
        {
            get { return hidden; }
        }

        public bool Beneficial
        {
            get { return beneficial; }
        }

        public virtual Color? EntityColor
        {
            get { return entityColor; }
        }

        public bool ResolveLast { get; set; }

        public virtual bool RefreshDurationOnStack
        {
            get { return false; }
        }

        public bool Palettized
        {
            get { return palettized; }
        }

        public Color ImageColor
        {
            get { return imageColor; }
        }

        public int StaCostPerTurn
        {
            get { return staCostPerTurn; }
        }

        public int ManaCostPerTurn
        {
            get { return manaCostPerTurn; }
        }

        #endregion

        /// <summary>
        /// True when a minion's aura meets the player, the player's meets a minion, or one minion's
        /// meets another; a null on either side gives false.
        /// </summary>
        public static bool IsMinionAura(IMobile source, IAttackable target) {
            if (source == null || target == null)
                return false;
            if (source.IsMinion && target.IsPlayer)
                return true;
            if (source.IsPlayer && target is IMobile && ((IMobile)target).IsMinion)
                return true;
            if (source.IsMinion && target is IMobile && ((IMobile)target).IsMinion)
                return true;
            return false;
        }
    }
}
