/*
 * Holds three render materials for a GUI view, one each for the focused, unfocused and disabled
 * states; the properties only store and return them, and nothing here chooses which one is drawn.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.MathUtil;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Materials;
using RenveBex.Torque.Core;

namespace SwordFish.GUI
{
	[TorqueXmlSchemaType()]
	public class GUITexturedView : GUIMaterialViewBase
	{
		public RenderMaterial FocusedMaterial
		{
			get {
				return _focusedMaterial;
			}

			set {
				_focusedMaterial = value;
			}
		}

		public RenderMaterial UnfocusedMaterial
		{
			get {
				return _unfocusedMaterial;
			}

			set {
				_unfocusedMaterial = value;
			}
		}

		public RenderMaterial DisabledMaterial
		{
			get {
				return _disabledMaterial;
			}

			set {
				_disabledMaterial = value;
			}
		}
	}
}
