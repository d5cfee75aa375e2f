using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.IO;

namespace Galsavel.Framework.Xna.Input
{
    /// <summary>
    /// A combination of keystrokes.
    /// </summary>
    public class CheatCode
    {
        /// <summary>
        /// The string of keys to enter this code.
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// The element that this code is associated with.
        /// </summary>
        public Enum Type { get; private set; }

        /// <summary>
        /// The index of the code that this cheatcode is currently checking.
        /// </summary>
        private int index = 0;

        /// <summary>
        /// Creates a new CheatCode.
        /// </summary>
        /// <param name="code">A string of keystrokes that will trigger this cheat code when correctly inserted into the stream of KeyboardTapped events.</param>
        public CheatCode(string code, Enum cheatType = null)
        {
            Code = code.ToUpper();
            Type = cheatType;
        }

        /// <summary>
        /// Tests whether the input is correct, not if the keystrokes are correct. I.E. correct pattern but held down.
        /// </summary>
        /// <param name="keyboard">The current keyboard state.</param>
        /// <param name="lastState">The last keybaord state.</param>
        /// <returns>Whether this cheatcode has been successfully inputted.</returns>
        public bool Check(KeyboardState keyboard, KeyboardState lastState)
        {
            if (index >= Code.Length)
            {
                index = 0;
            }
            string t = Code[index].ToString();
            Keys key;
            try
            {
                key = (Keys)Enum.Parse(typeof(Keys), t);
                if (Enum.IsDefined(typeof(Keys), key) | key.ToString().Contains(","))
                {
                    if (KeyPressed(key, keyboard, lastState))
                        index++;
                    else
                    {
                        foreach (Keys k in keysToCheck)
                        {
                            if (KeyPressed(k, keyboard, lastState))
                                index = 0;
                        }
                    }
                }
                else
                {
                    Dev.WriteLine(LogType.Warning, "{0} in code '{1}' is not an underlying value of the Keys enumeration.", t, Code);
                }
            }
            catch (ArgumentException)
            {
               Dev.WriteLine(LogType.Error, "'{0}' in code '{1}' is not a member of the Keys enumeration!", t, Code);
            }

            if (index == Code.Length)
                return true;
            return false;
        }

        #region Keys to check
        private static Keys[] keysToCheck = new Keys[] {Keys.A, Keys.B, Keys.C, Keys.D, Keys.E, Keys.F, Keys.G, Keys.H, Keys.I, Keys.J, Keys.K, Keys.L,
                Keys.M, Keys.N, Keys.O, Keys.P, Keys.Q, Keys.R, Keys.S, Keys.T, Keys.U, Keys.V, Keys.W, Keys.X, Keys.Y, Keys.Z};
        #endregion

        /// <summary>
        /// Tests whether the key has been pressed, but not the keystrokes are in the pattern.
        /// </summary>
        /// <param name="key">Specified key to check.</param>
        /// <param name="keyboard">The current keyboard state.</param>
        /// <param name="lastState">The last keyboard state.</param>
        /// <returns>Whether the specified key has been pressed.</returns>
        private bool KeyPressed(Keys key, KeyboardState keyboard, KeyboardState lastState)
        {
            return keyboard.IsKeyUp(key) && lastState.IsKeyDown(key);
        }

        /// <summary>
        /// The friendly name of the CheatCode. If there is no name, simply displays the typename.
        /// </summary>
        public override string ToString()
        {
            string s = GetType().Name;
            if (!String.IsNullOrEmpty(Code))
                s += ":" + Code;
            return s;
        }
    }
}
