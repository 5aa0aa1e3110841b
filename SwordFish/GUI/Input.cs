using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.XNA;
using SwordFish.GameUtil;

namespace SwordFish.GUI
{
    /// <summary>
    /// Holds up to 32 virtual buttons, indexed by button number. Each is created lazily the first
    /// time something is mapped to it. Button numbers outside 0 to 31 throw in every method.
    /// </summary>
    public class Input
    {
        //////////////////////////////////////
        #region Public constants

        public const float DEFAULT_DELAY_TIMEOUT = 0.5f;
        /// <summary>
        /// Seconds between repeats once repeating has started.
        /// </summary>
        public const float DEFAULT_REPEAT_TIMEOUT = 0.12f;

        #endregion
        //////////////////////////////////////

        private LogicalButton[] _buttons = new LogicalButton[SFGUI.MAX_LOGICAL_BUTTONS];

        private float _delayTimeOut = DEFAULT_DELAY_TIMEOUT;

        /// <summary>
        /// Setting this pushes the value to every existing button. Buttons created later also pick
        /// up the current value.
        /// </summary>
        public float DelayTimeOut
        {
            get { return _delayTimeOut; }
            set
            {
                _delayTimeOut = value;
                for (int i = 0; i < SFGUI.MAX_LOGICAL_BUTTONS; ++i)
                {
                    if (_buttons[i] != null)
                    {
                        _buttons[i].DelayTimeOut = _delayTimeOut;
                    }
                }
            }
        }

        private float _repeatTimeOut = DEFAULT_REPEAT_TIMEOUT;

        public float RepeatTimeOut
        {
            get { return _repeatTimeOut; }
            set
            {
                _repeatTimeOut = value;
                for (int i = 0; i < SFGUI.MAX_LOGICAL_BUTTONS; ++i)
                {
                    if (_buttons[i] != null)
                    {
                        _buttons[i].RepeatTimeOut = _repeatTimeOut;
                    }
                }
            }
        }

        /// <summary>
        /// New mappings are bound to this pad index. Changing it only affects existing mappings
        /// through SetGamepadToUse.
        /// </summary>
        private PlayerIndex _gamepadIndex;

        /////////////////////////////////////////////////////////////
        #region Initialization and destruction.

        public Input()
        {
            // This Input object will use a gamepad depending on the singleton
            // static SwordFishGame.PrimaryGamer value at the time of the constructor execution.
            if (SwordFishGame.PrimaryGamer != null) _gamepadIndex = SwordFishGame.PrimaryGamer.GamepadIndex;
            else _gamepadIndex = PlayerIndex.One;
        }

        public virtual void Initialize()
        {
            // One short tick primes each button's current state, so the first real tick does not
            // report a false press edge.
            Tick(0.01f);
        }

        #endregion
        ////////////////////////////////////////////////////////////

        //////////////////////////////////////
        #region Component overrides.

        public void Tick(float dt)
        {
            for (int i = 0; i < SFGUI.MAX_LOGICAL_BUTTONS; ++i)
            {
                if (_buttons[i] != null)
                {
                    _buttons[i].Tick(dt);
                }
            }
        }

        #endregion
        //////////////////////////////////////

        /////////////////////////////////////////////////////////
        #region Gamepad functions

        /// <summary>
        /// This function will return true as long as the button is pressed.
        /// It is not controlled by any delay nor repeat timer.
        /// </summary>
        public bool IsPressedLiteral(int button)
        {
            if (_buttons[button] == null) return false;
            return _buttons[button].IsPressedLiteral();
        }

        /// <summary>
        /// This function will only return true the moment that the button is pressed,
        /// can only be true on one execution of this method.
        /// </summary>
        public bool WasPressed(int button)
        {
            if (_buttons[button] == null) return false;
            return _buttons[button].WasPressed();
        }

        /// <summary>
        /// This function will only return true on one execution of this method,
        /// the moment that the button is released.
        /// </summary>
        public bool WasReleased(int button)
        {
            if (_buttons[button] == null) return false;
            return _buttons[button].WasReleased();
        }

        /// <summary>
        /// This function is both a checker and setter, default DelayTimeOut value is 0.5 and the default
        /// RepeatTimeOut is 0.12, returns false if there are no mappings for the button.
        /// </summary>
        public bool IsPressedWithDelayRepeat(int button, bool consume)
        {
            if (_buttons[button] == null) return false;
            return _buttons[button].IsPressedWithDelayRepeat(consume);
        }

        /// <summary>
        /// Rebinds every existing mapping to the new pad and also becomes the index used for later
        /// mappings.
        /// </summary>
        public void SetGamepadToUse(PlayerIndex gamepadIndex)
        {
            // Set the gamepad to use for this class.
            _gamepadIndex = gamepadIndex;

            // Set the gamepad to use for every button.
            for (int i = 0; i < SFGUI.MAX_LOGICAL_BUTTONS; ++i)
            {
                if (_buttons[i] != null)
                {
                    _buttons[i].SetGamepadToUse(gamepadIndex);
                }
            }
        }

        #endregion
        /////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////
        #region Button mapping functions and methods

        /// <summary>
        /// Maps a real keyboard key to a virtual button.
        /// </summary>
        public void MapKeyboardKeyAsButton(int button, Keys key)
        {
            AddButtonIfNotExisting(button);
            _buttons[button].AddKeyboardKey(_gamepadIndex, key);
        }

        /// <summary>
        /// Chatpad keys are tied to the current pad index, like gamepad mappings.
        /// </summary>
        public void MapChatpadKeyAsButton(int button, Keys key)
        {
            AddButtonIfNotExisting(button);
            _buttons[button].AddChatpadKey(_gamepadIndex, key);
        }

        /// <summary>
        /// Maps a real gamepad button to a virtual button.
        /// </summary>
        public void MapGamepadButtonAsButton(int button, Buttons gamepadButton)
        {
            AddButtonIfNotExisting(button);
            _buttons[button].AddGamepadButton(_gamepadIndex, gamepadButton);
        }

        /// <summary>
        /// Maps a real gamepad stick to a virtual button.
        /// </summary>
        public void MapGamepadStickAsButton(int button, Buttons stick, float minDistance)
        {
            AddButtonIfNotExisting(button);
            _buttons[button].AddGamepadStick(_gamepadIndex, stick, minDistance);
        }

        /// <summary>
        /// Maps a sector of a real gamepad stick to a virtual button.
        /// </summary>
        public void MapGamepadStickAsButton(int button, float startAngle, float sweepAngle, float minDistance)
        {
            AddButtonIfNotExisting(button);
            _buttons[button].AddGamepadStickSector(_gamepadIndex, startAngle, sweepAngle, minDistance);
        }

        /// <summary>
        /// Unmaps the keyboard key with the given button.
        /// </summary>
        public bool UnMapKeyboardKeyFromButton(int button, Keys key)
        {
            if (_buttons[button] == null) return false;
            return _buttons[button].RemoveKeyboardKey(_gamepadIndex, key);
        }

        public bool UnMapChatpadKeyFromButton(int button, Keys key)
        {
            if (_buttons[button] == null) return false;
            return _buttons[button].RemoveChatpadKey(_gamepadIndex, key);
        }

        /// <summary>
        /// Unmaps the gamepad button with the given button.
        /// </summary>
        public bool UnMapGamepadButtonFromButton(int button, Buttons gamepadButton)
        {
            if (_buttons[button] == null) return false;
            return _buttons[button].RemoveGamepadButton(_gamepadIndex, gamepadButton);
        }

        /// <summary>
        /// Unmaps the gamepad stick with the given button.
        /// </summary>
        public bool UnMapGamepadStickFromButton(int button, Buttons stick)
        {
            if (_buttons[button] == null) return false;
            return _buttons[button].RemoveGamepadStick(_gamepadIndex, stick);
        }

        /// <summary>
        /// Unmaps the gamepad stick sector with the given button.
        /// </summary>
        public bool UnMapGamepadStickSectorFromButton(int button, float startAngle)
        {
            if (_buttons[button] == null) return false;
            return _buttons[button].RemoveGamepadStickSector(_gamepadIndex, startAngle);
        }

        /// <summary>
        /// Removes all buttons set with this input class, then destroys them.
        /// </summary>
        public void RemoveAllButtons()
        {
            for (int i = 0; i < SFGUI.MAX_LOGICAL_BUTTONS; ++i)
            {
                if (_buttons[i] != null)
                {
                    _buttons[i].RemoveAll();
                    _buttons[i] = null;
                }
            }
        }

        private void AddButtonIfNotExisting(int button)
        {
            if (_buttons[button] == null)
                _buttons[button] = new LogicalButton(_delayTimeOut, _repeatTimeOut);
        }

        #endregion
        /////////////////////////////////////////////////////
    }
}
