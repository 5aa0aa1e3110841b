/*
 * Picks the active gamepad. Once enabled, each tick it checks all four pads for Start or Back,
 * then the keyboard for Enter, and records the first press it finds. It is a component on a 2D
 * scene object. On registration it adds itself to the tick list and sets the owner's visibility
 * from HideOnLoad. A found pad goes to SwordFishGame.PrimaryGamer through SetGamepad along with
 * the start callback, or the callback is called directly when there is no primary gamer. After
 * that the scan stops, unless the handoff throws; clearing the flag then makes the next tick scan
 * again.
 */
using System;

using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Core;
using RenveBex.Torque.GUI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.SceneGraph;

using SwordFish.GameUtil;
using Microsoft.Xna.Framework.GamerServices;



namespace SwordFish
{
    [TorqueXmlSchemaType]
    public class ActiveGamepadDetector : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Defaults to false from the schema, so nothing is scanned until something sets Enabled.
        /// </summary>
        private bool _enabled;
        private bool _hideOnLoad;
        private StartButtonPressedDelegate _onStartButtonPressed;

        private PlayerIndex _gamepadIndex;
        /// <summary>
        /// Once true, ProcessTick returns at once; it is cleared only when the handoff below
        /// throws.
        /// </summary>
        private bool _gamepadDetected;

        #region Properties 
        [TorqueXmlSchemaType(DefaultValue = "0")]
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
        [TorqueXmlSchemaType(DefaultValue = "1")]
        public bool HideOnLoad
        {
            get { return _hideOnLoad; }
            set { _hideOnLoad = value; }
        }
        public StartButtonPressedDelegate OnStartButtonPressed
        {
            get { return _onStartButtonPressed; }
            set { _onStartButtonPressed = value; }
        }

        public PlayerIndex GamepadIndex
        {
            get { return _gamepadIndex; }
        }
        #endregion

        #region ITickObject Members

        public virtual void ProcessTick(Move move, float dt)
        {
            if (!_enabled)
                return;

            // While the Guide shows, input is left for it and looked for again once it has gone.
            if (_gamepadDetected || Guide.IsVisible)
                return;

            // look for gamepad 
            for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player += 1)
            {
                // Pads are polled from One to Four and the loop breaks on the first match. If pads
                // Two and Three both hold Start, Two is chosen.
                GamePadState g = GamePad.GetState(player);
                if (g.IsButtonDown(Buttons.Start) || g.IsButtonDown(Buttons.Back))
                {
                    _gamepadIndex = player;
                    _gamepadDetected = true;
                    break;
                }
            }
            // if no gamepad look for keyboard
            if (!_gamepadDetected)
            {
                // Only reached when no pad pressed Start or Back this tick, so a pad press wins
                // over Enter in the same tick.
                KeyboardState k = Keyboard.GetState();
                if (k.IsKeyDown(Keys.Enter))
                {
                    // Enter on the keyboard is recorded as pad One.
                    _gamepadIndex = PlayerIndex.One;
                    _gamepadDetected = true;
                }
            }

            // if no gamepad or keyboard then dont worry about handling the gamer, however 
            // if one has been detected, then do your thing
            if (_gamepadDetected && !Guide.IsVisible)
            {
                try
                {
                    if (SwordFishGame.PrimaryGamer != null)
                        SwordFishGame.PrimaryGamer.SetGamepad(_gamepadIndex, _onStartButtonPressed);
                    else if (_onStartButtonPressed != null)
                        _onStartButtonPressed(_gamepadIndex);
                }
                // fails if gamepad reconnect
                catch(Exception)
                {
                    // Resetting the flag makes the next tick, outside the Guide, scan all pads and
                    // the keyboard again.
                    _gamepadDetected = false;
                }
            }
        }

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        #region TorqueObject Hooks 

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // Owners that are not T2DSceneObject fail registration, so no tick callback is added
            // and visibility is left alone.
            if (!(owner is T2DSceneObject))
                return false;

            ProcessList.Instance.AddTickCallback(owner, this);
            (owner as T2DSceneObject).Visible = !_hideOnLoad;
            return true;
        }

        #endregion
    }
}
