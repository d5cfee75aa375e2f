using System.Collections.Generic;
using Galsavel.Framework.Integration;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework.Input;

namespace Galsavel.Framework.Xna {
    public static class MouseStateExtensions {

        /// <summary>
        /// Creates a copy of the mouse state, with the position Set to the specified value.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static MouseState SetPosition(this MouseState state, int x, int y) {
            // Only X and Y change; the scroll value and all buttons are copied from state.
            return new MouseState(x, y, state.ScrollWheelValue, state.LeftButton, state.MiddleButton, state.RightButton, state.XButton1, state.XButton2);
        }

        /// <summary>
        /// Depending on the values applied, generates a new MouseState flipping the input mouse buttons. This method uses MouseHandler.LeftHandedMode and MouseHandler.FlipMouseButtons.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static MouseState Flip(this MouseState state) {
            // The two settings cancel out: with both on, the buttons stay unflipped.
            return Flip(state, new[]{MouseHandler.LeftHandedMode, MouseHandler.FlipMouseButtons});
        }

        /// <summary>
        /// Depending on the values of the Flipped parameter, generates a new MouseState flipping the input mouse buttons.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="flipped"></param>
        /// <returns></returns>
        public static MouseState Flip(this MouseState state, IEnumerable<bool> flipped) {
            bool actualFlipped = false;
            // Each true toggles the result, so an odd number of trues flips; an empty sequence or
            // {true, true, false} leaves it unflipped.
            foreach(bool b in flipped) {
                if(b) actualFlipped = !actualFlipped;
            }
            return Flip(state, actualFlipped);
        }

        /// <summary>
        /// Depending on the values of the Flipped parameter, generates a new MouseState flipping the input mouse buttons.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="flipped"></param>
        /// <returns></returns>
        public static MouseState Flip(this MouseState state, bool flipped) {
            if(!flipped) return state;
            // Only left and right swap; middle, X buttons, position and scroll keep their values.
            return new MouseState(
                state.X, 
                state.Y, 
                state.ScrollWheelValue, 
                state.RightButton, 
                state.MiddleButton, 
                state.LeftButton, 
                state.XButton1, 
                state.XButton2
            );
        }
        
    }
}
