/*
 * Contract a component fills in for the main player: gamer tag, picture, gamepad index, storage
 * access and pad connection. SetGamepad assigns the pad together with a handler for its start
 * button.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using RenveBex.Torque.Core;
using RenveBex.Torque.Util;
using RenveBex.Torque.GUI;
using RenveBex.Torque.MathUtil;

namespace SwordFish.GameUtil
{
    public abstract class PrimaryGamerComponent : SwordFishXNAComponent
    {
        public abstract string GamerTag
        {
            get; 
        }

        public abstract Texture2D GamerPic
        {
            get;
        }

        public abstract PlayerIndex GamepadIndex
        {
            get;
        }

        public abstract bool CanAccessStorage
        {
            get;
        }

        public abstract bool IsGamePadConnected
        {
            get;
        }


        public PrimaryGamerComponent(Game game)
            : base(game)
        {
        }

        public abstract void SetGamepad(PlayerIndex gamepadIndex, StartButtonPressedDelegate onStartButtonPressed);
    }
}
