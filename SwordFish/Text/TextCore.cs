/*
 * Declares a delegate type for callbacks that take no arguments and return nothing.
 */
using RenveBex.Torque.Core;
using RenveBex.Torque.Materials.LBR;
using RenveBex.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SwordFish.Text {
    public delegate void TextMaterialUpdatedDelegate();
}
