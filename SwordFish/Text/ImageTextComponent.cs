/*
 * Extends the text component so that its material is an ImageTextMaterial, which draws the text
 * with a background texture and a vertical offset. The background comes from BackgroundImage when
 * it is set. Otherwise it comes from the owning sprite's own material, which is read during
 * registration before the text material replaces it. Setters forward changes only once the
 * material exists; before that, InitializeMaterial applies the stored values.
 */
using System;
using System.Xml.Serialization;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Materials;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SwordFish.Text
{
    [TorqueXmlSchemaType]
    public class ImageTextComponent : TextComponent
    {
        /// <summary>
        /// Expected to hold a SimpleMaterial; only its texture instance, taken as a Texture2D, is
        /// handed to the text material.
        /// </summary>
        private RenderMaterial _bgTextureSource;
        public RenderMaterial BackgroundImage
        {
            get { return _bgTextureSource; }
            set
            {
                // The stored value is kept even before registration, so InitializeMaterial can
                // pick it up later instead of the sprite's material.
                _bgTextureSource = value;

                // Update the material.
                if (_material != null)
                {
                    (_material as ImageTextMaterial).BackgroundTexture =
                        (((value as SimpleMaterial).Texture.Instance) as Texture2D);
                }
            }
        }

        private int _verticalOffset;
        /// <summary>
        /// Passed unchanged to the material; before registration it is only stored.
        /// </summary>
        public int VerticalOffset
        {
            get { return _verticalOffset; }
            set
            {
                _verticalOffset = value;

                // Update the material.
                if (_material != null)
                {
                    (_material as ImageTextMaterial).VerticalOffset = value;
                }
            }
        }

        #region TorqueObject Overrides

        /// <summary>
        /// Used by TorqueObject. Copies the property values to a passed instance of ImageTextComponent.
        /// </summary>
        /// <param name="obj"></param>
        public override void CopyTo(TorqueComponent obj)
        {
            // The base copies the shared text properties first; the two extra values then go
            // through the target's setters, so a registered target updates its material too.
            base.CopyTo(obj);
            ImageTextComponent imageTextComponent = obj as ImageTextComponent;
            imageTextComponent.BackgroundImage = BackgroundImage;
            imageTextComponent.VerticalOffset = VerticalOffset;
        }

        #endregion

        #region TextComponent Overrides

        /// <summary>
        /// The base registration calls this factory, so every ImageTextComponent renders through an
        /// ImageTextMaterial.
        /// </summary>
        protected override TextMaterial CreateMaterial(Vector2 size, SurfaceFormat format)
        {
            return new ImageTextMaterial(size, format);
        }

        /// <summary>
        /// Writes through _material rather than the parameter; this works because registration
        /// assigns _material before calling this. It also runs while _sprite.Material is still the
        /// sprite's original material, which serves as the fallback background.
        /// </summary>
        protected override void InitializeMaterial(TextMaterial material)
        {
            // Do the base.
            base.InitializeMaterial(material);

            // Configure the source texture. If none was given, use the sprite material.
            if (_bgTextureSource == null)
            {
                (_material as ImageTextMaterial).BackgroundTexture =
                    (((_sprite.Material as SimpleMaterial).Texture.Instance) as Texture2D);
            }
            else
            {
                (_material as ImageTextMaterial).BackgroundTexture =
                    (((_bgTextureSource as SimpleMaterial).Texture.Instance) as Texture2D);
            }

            (_material as ImageTextMaterial).VerticalOffset = _verticalOffset;
        }

        #endregion

    }
}
