/*
 * Delegate signatures for input event handlers; every one takes the total game time first, then
 * the input that fired and, for some, extra info.
 */
using System;

namespace Galsavel.Framework.Xna.Input
{
    public delegate void AnyKeyCallback(TimeSpan totalGameTime, ButtonOrKey input);
    public delegate void CheatCallback(TimeSpan totalGameTime, CheatCode cheat);
    public delegate void InputCallback(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType);
    public delegate void KeyboardCallback(TimeSpan totalGameTime, KeyCombination keyboard);
    public delegate void MouseCallback(TimeSpan totalGameTime, MouseCombination mouse, MouseInfo info);
}
