using System;
using ClassicKeys = MidBossClassic.Cfg.Keys;
using XnaKeys = Microsoft.Xna.Framework.Input.Keys;
using MidBossClassic;

namespace MidBoss.MBClassic
{
    /// <summary>
    /// The classic game's keys are MonoGame's, as MBClassicContainer sends them in MBClassicEvent.Key.
    /// </summary>
    public class MBCInput : IInputProvider
    {
        public int GetKey(ClassicKeys key)
        {
            if (key == ClassicKeys.Backspace)
                return (int)XnaKeys.Back;
            return (int)Enum.Parse<XnaKeys>(key.ToString());
        }
    }
}
