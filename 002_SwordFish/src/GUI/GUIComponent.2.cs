using RenveBex.Torque.Core;
using RenveBex.Torque.Graphic;
using RenveBex.Torque.Materials;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.Sim;
using RenveBex.Torque.Util;
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SwordFish.GameUtil;

namespace SwordFish.GUI {
	/// <summary>
	/// A subclass of <see cref="SwordFishComponent"/> that allows custom handling of a
    /// <see cref="T2DSceneObject"/>.
	/// </summary>
	[TorqueXmlSchemaType]
	public abstract class GUIComponent : SwordFishComponent {

        #region Constants

        #region Interfaces/Components

        /// <summary>
        /// The names of these values are used as interface registration keys via ToString, so
        /// renaming a value changes the lookup key. Dragable and Draggable are distinct keys.
        /// </summary>
        public enum EnumCoreInterface {
            Clickable,
            Dragable,
            Draggable,
            Popup,
            Resizeable,
            Textbox,
            Theme,
            Tooltip,
            Updater,
        }

        /// <summary>
        /// Also converted to string keys; PrimaryAction is the key the clickable action registers
        /// under.
        /// </summary>
        public enum EnumExtraInterface {
            PrimaryAction,
            SecondaryAction,
            Enable,
        }
        #endregion
        #endregion
	}
}
