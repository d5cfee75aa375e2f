/*
 * Extends an attackable, describable entity with what a creature acting on its own turns needs.
 * That covers directional and targeted movement with pathing, a turn cycle timed by NextTurn and
 * TurnTime, aggro and targeting, healing and mana, ability lists and casting, possession and
 * depossession, death and loot, and one read-only accessor per stat. Death, depossession and
 * damage are also raised as events for listeners.
 */
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Items;
using MidBoss.Combat;
using System;
using System.Collections.Generic;
using MidBoss.Environments;
using MidBoss.Graphics;
using MidBoss.Input;
using MidBoss.PC;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Masteries;

namespace MidBoss.Entities
{
    public interface IMobile : IAttackable, IMobileDescriptor
    {
        void StartMove(Direction dir);
        Boolean Move(Direction dir);
        void Moved();

        bool TryMoveTo(Point target);
        /// <summary>
        /// The one-argument TryMoveTo takes no flags; this overload lets the caller choose move
        /// validation and reachability checks explicitly.
        /// </summary>
        bool TryMoveTo(Point target, Boolean validateMove, Boolean checkReachable);
        bool PathToDestination(bool ignoreCutsceneTriggers = false);
        /// <summary>
        /// duration is nullable and defaults to null; Pause and Unpause both take a possessing flag
        /// defaulting to false.
        /// </summary>
        void Pause(TimeSpan? duration = null, Boolean possessing = false);
        void Unpause(Boolean possessing = false);

        /// <summary>
        /// NextTurn is a settable float, unlike the read-only BaseTurnTime and TurnTime;
        /// TurnTimeScalar is a separate settable Int32.
        /// </summary>
        float NextTurn { get; set; }
        /// <summary>
        /// StartTurn and TakeTurn take the game time, while ResetTurn and EndTurn do not; EndTurn's
        /// passed flag defaults to false.
        /// </summary>
        void StartTurn(TimeSpan gameTime);
        TurnState TakeTurn(TimeSpan gameTime);
        void ResetTurn();
        void EndTurn(Boolean passed = false);

        float BaseTurnTime { get; }
        float TurnTime { get; }

        void AggroTarget(IMobile mob);

        Int32 TurnTimeScalar { get; set; }

        Boolean TurnEnded { get; }
        void Pass();
        void Control();
        void Release();

        Boolean Attack(BaseAttack attack);
        Random Random { get; }
        /// <summary>
        /// isProc defaults to false and allSources to null, so single-source heals can omit both.
        /// </summary>
        Int32 Heal(Int32 amount, IMobile source, Boolean isProc = false, IEnumerable<IEntity> allSources = null);

        Int32 GainMana(Int32 amount);

        Boolean Aggro { get; }

        IMobile Target { get; set; }

        Int32 Reach { get; }

        Point? Destination { get; set; }
        Boolean HasPath { get; }
        void FollowPath();

        Boolean IsVisible { get; }

        Boolean IsMinion { get; set; }

		Boolean IsSummon { get; }

		Int32 SummonTime { get; set; }

        Boolean ShowMid { get; }

        Int32 Hazard { get; }

        List<Ability> Abilities { get; }
        Color TypeColor { get; }

        Ability AddAbility(Ability ability);
        void RemoveAbility(Ability ability);
        void ClearAbilities();

        /// <summary>
        /// One overload aims at an IAttackable, the other at a Point with an explicit set of
        /// affected points; both need the ability's owner.
        /// </summary>
        Boolean UseAbility(Ability ability, IAttackable target, IAbilityOwner abilityOwner);
        bool UseAbility(Ability ability, Point target, IEnumerable<Point> area, IAbilityOwner abilityOwner);

        /// <summary>
        /// Three enumerable attribute views: meta, modifiable and core; GetAttributeByName takes a
        /// string and returns a ModifiableAttribute.
        /// </summary>
        IEnumerable<ModifiableAttribute> MetaAttributes { get; }
        IEnumerable<ModifiableAttribute> Attributes { get; }
        IEnumerable<CoreAttribute> CoreAttributes { get; }

        /// <summary>
        /// Success comes back as the bool result and the resulting mobile through the out
        /// parameter; newForms and isRespawn have no defaults.
        /// </summary>
        bool Depossess(out IMobile newMobile, bool involuntary, List<Form> newForms, Boolean isRespawn);
        void ApplyPassives();
        bool CanCast(Ability ability);
        ModifiableAttribute GetAttributeByName(String name);

        bool MoveStarted { get; }
        
        int MovesLeft { get; }

        void Died();

        float DeathRotation { get; }

        LootTable LootTable { get; set; }

        bool AttackedTarget { get; set; }

        int GetRangeBonus(Ability ability);

        double GetCritBonus(IAttackable target, double baseCrit);

        IEnumerable<ItemMastery> Masteries { get; }

        double MeanderChance { get; }

        bool CanMeander { get; set; }

        bool FreeFirstAbility { get; }

        IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target);

        event DeathHandler OnDeath;

        event DepossessHandler OnDepossess;

        event DamageHandler OnDamage;

        Boolean Invulnerable { get; set; }

        String FormName { get; }

        Boolean IsGodChampion { get; }

        void CancelMove();

        void TryAggroOn(IMobile source);

        void ToggleEnded(string name);

        void ToggleOn(string name);

        Boolean CanDropLore { get; }

        Int32 MovesPerTurn { get; set; }
        EntitySize Size { get; }

        CharacterLevel Level { get; }

        /// <summary>
        /// Read-only typed stat accessors in four groups of four, seven, six and four members.
        /// </summary>
        Violence Violence { get; }
        Cruelty Cruelty { get; }
        Relentlessness Relentlessness { get; }
        Adamancy Adamancy { get; }

        Strength Strength { get; }
        Power Power { get; }
        Focus Focus { get; }
        Force Force { get; }
        Constitution Constitution { get; }
        Endurance Endurance { get; }
        Spirit Spirit { get; }

        Stamina Stamina { get; }
        Mana Mana { get; }
        Speed Speed { get; }
        Critical Critical { get; }
        Accuracy Accuracy { get; }
        Stealth Stealth { get; }

        MaxMeleeDamage MaxMeleeDamage { get; }
        MinMeleeDamage MinMeleeDamage { get; }
        MaxMagicDamage MaxMagicDamage { get; }
        MinMagicDamage MinMagicDamage { get; }
    }
}
