/*
 * Contract to generate bonuses from a hazard value plus unidentified and cursed flags, and to
 * collapse them.
 */
using MidBoss.Entities;
using System.Runtime.CompilerServices;

namespace MidBoss.Items
{
    public interface IBonusGenerator
    {
        void GenerateBonuses(int hazard, bool unidentified, bool cursed);
        void CollapseBonuses();
    }
}
