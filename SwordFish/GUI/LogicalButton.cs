using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SwordFish.GameUtil;

namespace SwordFish.GUI
{
    /// <summary>
    /// One virtual button fed by any number of physical inputs. It counts as pressed when any one
    /// of them is pressed, and it tracks edges and the delay and repeat timing.
    /// </summary>
    public class LogicalButton
    {
        /////////////////////////////////////////////////
        #region Protected enumertors

        enum EnumDelayRepeatState
        {
            WaitingForFirstPress,
            Delaying,
            Repeating
        }

        #endregion
        /////////////////////////////////////////////////

        //////////////////////////////////////////
        #region Protected fields

        private bool _wasPressed;

        private bool _isPressed;
        
        private float _elapsedTimeout;

        private float _targetTimeOut;

        private float _delayTimeout;

        private float _repeatTimeout;

        private EnumDelayRepeatState _delayRepeatState;

        private List<InputButton> _buttons = new List<InputButton>(2); // Most will contain atleast one 'primary' button and one 'secondary' button.

        #endregion
        //////////////////////////////////////////

        /////////////////////////////////////////
        #region Public properties

        public float DelayTimeOut
        {
            get { return _delayTimeout; }
            set { _delayTimeout = value; }
        }

        public float RepeatTimeOut
        {
            get { return _repeatTimeout; }
            set { _repeatTimeout = value; }
        }

        #endregion
        /////////////////////////////////////////

        /////////////////////////////////////////////////////
        #region Initialization and destruction functions

        public LogicalButton(float delayTimeOut, float repeatTimeOut)
        {
            _delayTimeout = delayTimeOut;
            _repeatTimeout = repeatTimeOut;
        }

        #endregion
        ///////////////////////////////////////////////////////////
        
        //////////////////////////////////////////////////////////
        #region Life cycle functions

        public void Tick(float dt)
        {
            // The timer runs even while idle. It is zeroed only when a consuming call moves to a
            // new state.
            _elapsedTimeout += dt;

            // The previous frame's state is kept before sampling, which is what makes WasPressed
            // and WasReleased one-frame edges.
            _wasPressed = _isPressed;
            _isPressed = false;
            
            for (int i = 0; i < _buttons.Count; ++i)
            {
                if (_buttons[i].IsPressed())
                {
                    _isPressed = true;
                    break;
                }
            }

            // Reset the delay and repeat mechanism to its inital state.
            if (!_isPressed)
            {
                // Releasing always restarts the cycle, so the next press fires at once again.
                _delayRepeatState = EnumDelayRepeatState.WaitingForFirstPress;
            }
        }

        #endregion
        ////////////////////////////////////////////////////////////

        ////////////////////////////////////////////////////////////
        #region Gamepad functions and methods

        /// <summary>
        /// This function only give literal values. It is not controlled by any delay nor repeat timer.
        /// </summary>
        public bool IsPressedLiteral()
        {
            return _isPressed;
        }

        /// <summary>
        /// Evaluates to true only once, regardless of the calling order. When the logical button was pressed.
        /// </summary>
        public bool WasPressed()
        {
            return (_isPressed && !_wasPressed);
        }

        /// <summary>
        /// Evaluates to true only once, regardless of the calling order. When the logical button was released.
        /// </summary>
        public bool WasReleased()
        {
            return (!_isPressed && _wasPressed);
        }

        /// <summary>
        /// This function is both a checker and setter, default DelayTimeOut value is 0.5 and the default
        /// RepeatTimeOut is 0.12, returns false if the button is not pressed.
        /// </summary>
        public bool IsPressedWithDelayRepeat(bool consume)
        {
            if (!_isPressed) return false; // If it is not pressed, it is not pressed with delay nor repeat.

            bool response;
            switch (_delayRepeatState)
            {
                case EnumDelayRepeatState.WaitingForFirstPress:
                    {
                        response = true;
                        if (consume)
                        {
                            _delayRepeatState = EnumDelayRepeatState.Delaying;
                            _targetTimeOut = _delayTimeout;
                            // The timer is zeroed when the first press is consumed, so the delay
                            // counts from that moment and not from the last tick.
                            _elapsedTimeout = 0.0f;
                        }
                    }
                    break;

                case EnumDelayRepeatState.Delaying:
                    {
                        response = (_elapsedTimeout >= _targetTimeOut);
                        if (response)
                        {
                            if (consume)
                            {
                                _delayRepeatState = EnumDelayRepeatState.Repeating;
                                _targetTimeOut = _repeatTimeout;
                                _elapsedTimeout = 0.0f;
                            }
                        }
                    }
                    break;

                case EnumDelayRepeatState.Repeating:
                    {
                        response = (_elapsedTimeout >= _targetTimeOut);
                        if (response)
                        {
                            if (consume)
                            {
                                _delayRepeatState = EnumDelayRepeatState.Repeating;
                                _targetTimeOut = _repeatTimeout;
                                _elapsedTimeout = 0.0f;
                            }
                        }
                    }
                    break;
                default:
                    {
                        response = false;
                    }
                    break;
            }

            return response;
        }

        public void SetGamepadToUse(PlayerIndex gamepadIndex)
        {
            for (int i = 0; i < _buttons.Count; ++i)
            {
                _buttons[i].SetGamepadToUse(gamepadIndex);
            }
        }

        #endregion
        ////////////////////////////////////////////////////////////

        //////////////////////////////////////
        #region Button mapping functions

        /// <summary>
        /// Maps a real keyboard key to this button with the given gamepad index.
        /// </summary>
        public void AddKeyboardKey(PlayerIndex gamepadIndex, Keys key)
        {
            _buttons.Add(new InputButtonKeyboardKey(gamepadIndex, key));
        }

        public void AddChatpadKey(PlayerIndex gamepadIndex, Keys key)
        {
            _buttons.Add(new InputButtonChatPadKey(gamepadIndex, key));
        }

        /// <summary>
        /// Maps a real gamepad button to this button with the given gamepad index.
        /// </summary>
        public void AddGamepadButton(PlayerIndex gamepadIndex, Buttons gamepadButton)
        {
            _buttons.Add(new InputButtonGamepadButton(gamepadIndex, gamepadButton));
        }

        /// <summary>
        /// Maps a gamepad stick to this button with the given gamepad index.
        /// </summary>
        public void AddGamepadStick(PlayerIndex gamepadIndex, Buttons stick, float minDistance)
        {
            _buttons.Add(new InputButtonGamepadStick(gamepadIndex, stick, minDistance));
        }

        /// <summary>
        /// Maps a sector of a gamepad stick to this button with the given gamepad index.
        /// </summary>
        public void AddGamepadStickSector(PlayerIndex gamepadIndex, float startAngle, float sweepAngle, float minDistance)
        {
            _buttons.Add(new InputButtonGamepadStickSector(gamepadIndex, startAngle, sweepAngle, minDistance));
        }

        /// <summary>
        /// Removes a given mapping of a keyboard key.
        /// </summary>
        public bool RemoveKeyboardKey(PlayerIndex gamepadIndex, Keys key)
        {
            for (int i = 0; i < _buttons.Count; ++i)
            {
                // Unlike the other removers, this one ignores gamepadIndex and removes the first
                // mapping of the key on any pad.
                InputButtonKeyboardKey button = (_buttons[i] as InputButtonKeyboardKey);
                if (button != null)
                {
                    if (button.Key == key)
                    {
                        _buttons.RemoveAt(i);
                        return true;
                    }
                }
            }

            return false;
        }

        public bool RemoveChatpadKey(PlayerIndex gamepadIndex, Keys key)
        {
            for (int i = 0; i < _buttons.Count; ++i)
            {
                InputButtonChatPadKey button = (_buttons[i] as InputButtonChatPadKey);
                if (button != null)
                {
                    if (button.Key == key && button.GamepadIndex == gamepadIndex)
                    {
                        _buttons.RemoveAt(i);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes a given mapping of a gamepad button for the given gamepad index.
        /// </summary>
        public bool RemoveGamepadButton(PlayerIndex gamepadIndex, Buttons gamepadButton)
        {
            for (int i = 0; i < _buttons.Count; ++i)
            {
                InputButtonGamepadButton button = (_buttons[i] as InputButtonGamepadButton);
                if (button != null)
                {
                    if (button.Button == gamepadButton && button.GamepadIndex == gamepadIndex)
                    {
                        _buttons.RemoveAt(i);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes a given mapping of a gamepad stick for the given gamepad index.
        /// </summary>
        public bool RemoveGamepadStick(PlayerIndex gamepadIndex, Buttons stick)
        {
            for (int i = 0; i < _buttons.Count; ++i)
            {
                InputButtonGamepadStick button = (_buttons[i] as InputButtonGamepadStick);
                if (button != null)
                {
                    if (button.Stick == stick && button.GamepadIndex == gamepadIndex)
                    {
                        _buttons.RemoveAt(i);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes a given mapping of a gamepad stick sector for the given gamepad index.
        /// </summary>
        public bool RemoveGamepadStickSector(PlayerIndex gamepadIndex, float startAngle)
        {
            // The sector stored a negative start angle plus 360.
            if (startAngle < 0)
                startAngle += 360.0f;
            for (int i = 0; i < _buttons.Count; ++i)
            {
                InputButtonGamepadStickSector button = (_buttons[i] as InputButtonGamepadStickSector);
                if (button != null)
                {
                    if (button.StartAngle == startAngle && button.GamepadIndex == gamepadIndex)
                    {
                        _buttons.RemoveAt(i);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes all mappings and buttons and clears the lists of these.
        /// </summary>
        public void RemoveAll()
        {
            _buttons.Clear();
        }
        
        #endregion
        //////////////////////////////////////
    }
}
