/*
 * Charge lets the user close up to three tiles and strike in one move. It scans the 3x3 block
 * centred on the target, the target's own tile included, for tiles that both the source's move
 * check and the level's move check pass, where a null result means passable. It picks the
 * candidate nearest the source, makes a physical attack at 1.5 times damage, and only then moves
 * the source there. If no tile qualifies, it returns failure and logs only when the player used
 * it.
 */
using System;
using System.Collections.Generic;

using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class Charge : Skill {
        public Charge() : base("Charge") {
            HitSound = "bump";
            SwingSound = "charge";
            IsAttack = true;
            DmgScalar = 1.5;
            Magical = false;
            Desc = "Charge your enemy across a distance";
            Cost = 5;
            Range = 3;
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            Maps.Level level = source.World;
            // Find a spot closest to the user that can attack your enemy
            List<POINT> moveOptions = new List<POINT>();
            // The scan runs row by row from the top-left neighbour, so with equal distances the
            // earliest tile in that order stays as closest.
            for (int j = -1; j < 2; j++) {
                for (int k = -1; k < 2; k++) {
                    if (source.CheckCanMove(level.GetTile(target.X + k, target.Y + j)) == null &&
                        level.CheckCanMove(target.X + k, target.Y + j) == null) {
                        moveOptions.Add(new POINT(target.X + k, target.Y + j));
                    }
                }
            }
            // Fail if no valid spot
            if (moveOptions.Count == 0) {
                if (source == Engine.Player.Mobile) {
                    Engine.Log("Charge failed!");
                }
                return GetResult(false, null);
            }
            // Determine best option
            POINT closest = moveOptions[0];
            // The comparison is strictly less than, so a tie never replaces the current choice.
            foreach (POINT option in moveOptions) {
                if (Engine.Dist(option.X, option.Y, source.X, source.Y) < Engine.Dist(closest.X, closest.Y, source.X, source.Y)) {
                    closest = option;
                }
            }
            // Attack and move to closest option
            Combat.ResolvePhysicalAttack(source, target, DmgScalar);
            source.MoveTo(closest.X, closest.Y);
            return base.Resolve(source, target);
        }
    }
}
