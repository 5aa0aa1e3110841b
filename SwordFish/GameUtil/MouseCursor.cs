/*
 * Turns its T2DSceneObject owner into the game mouse's cursor at registration and passes on
 * HotspotOffset. The offset is copied only then, so it must be set beforehand. If there is no
 * mouse, the owner is hidden.
 */
using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;

namespace SwordFish.GameUtil
{
    [TorqueXmlSchemaType]
    public class MouseCursor : TorqueComponent
    {
        private Vector2 _hotspotOffset;
        public Vector2 HotspotOffset { get { return _hotspotOffset; } set { _hotspotOffset = value; } }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;
            if (!(owner is T2DSceneObject))
                return false;

            if (SwordFishGame.Mouse != null)
            {
                SwordFishGame.Mouse.Cursor = owner as T2DSceneObject;
                SwordFishGame.Mouse.CursorHotspotOffset = _hotspotOffset;
            }
            else
                (owner as T2DSceneObject).Visible = false;
            return true;
        }
    }
}
