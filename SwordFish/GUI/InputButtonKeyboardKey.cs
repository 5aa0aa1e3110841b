namespace SwordFish.GUI {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    /// <summary>
    /// A subclass of <see cref="InputButton"/> specialized for keyboard keys.
    /// </summary>
    public class InputButtonKeyboardKey : InputButton {

        private Keys _key;

        /// <summary>
        /// The keyboard key.
        /// </summary>
        public Keys Key {
            get {
                return _key;
            }
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="gamepadIndex">The gamepad index of the player assigned that holds this gamepad button.</param>
        /// <param name="key">The Xbox 360 Keyboard key mapped to this button.</param>
        public InputButtonKeyboardKey(PlayerIndex gamepadIndex, Keys key) : base(gamepadIndex) {
            // The key is fixed for the lifetime of the instance; there is no setter, so rebinding
            // means creating a new button.
            _key = key;
        }

        /// <summary>
        /// Queries whether or not this button is pressed.
        /// </summary>
        /// <returns>True if the button is pressed. False if the button is not pressed.</returns>
        public override bool IsPressed() {
            // Reads the live keyboard state on every call, so the result reflects the key at this
            // instant rather than a state sampled once per frame; the gamepad index passed to the
            // base has no effect on which keyboard is read.
            return (Keyboard.GetState().IsKeyDown(_key));
        }
    }
}
