/*
 * Each tick the passive AI calls Meander, turns an empty Path into null, then returns whatever
 * activity the base AI's Tick yields.
 */
namespace MidBossClassic.Ai
{
    public class Passive : AI
    {

        public Passive(Mobs.Mobile parent) : base(parent)
        {
        }

        public override Activity Tick()
        {
            Meander();

            if (Path != null && Path.Count == 0)
            {
                Path = null;
            }

            return base.Tick();
        }
    }
}
