/*
 * A component that draws a nine-part framed box on a static sprite: four corners, four edges and a
 * center, each given as a material whose texture feeds one SkinnedBoxMaterial. Until the component
 * registers, the texture properties only store their values. Registration builds the material at
 * the sprite's size in texture space, copies all nine textures into it and installs it as the
 * sprite's material. After that, each property setter also pushes its new texture straight into
 * the live material, and unregistering disposes the material.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Materials;
using SwordFish.GameUtil;

namespace SwordFish.Graphics
{
    [TorqueXmlSchemaType]
    public class SkinnedBoxComponent : TorqueComponent
    {
        /// <summary>
        /// Owning sprite, set only when registration succeeds.
        /// </summary>
        protected T2DStaticSprite _sprite;

        /// <summary>
        /// Null until registration; the setters check it to decide whether to forward a texture now
        /// or leave that to _OnRegister.
        /// </summary>
        protected SkinnedBoxMaterial _material;

        private RenderMaterial _texLeft;

        private RenderMaterial _texRight;

        private RenderMaterial _texTop;

        private RenderMaterial _texBottom;

        private RenderMaterial _texCenter;

        private RenderMaterial _texTopLeft;

        private RenderMaterial _texTopRight;

        private RenderMaterial _texBottomLeft;

        private RenderMaterial _texBottomRight;

        public RenderMaterial TopTexture
        {
            get
            {
                return _texTop;
            }
            set
            {
                _texTop = value;
                // Once registered, each value must be a SimpleMaterial holding a Texture2D,
                // because the setter reads its texture straight through the cast; the other eight
                // setters follow the same pattern.
                if (_material != null) _material.TopTexture = (value as SimpleMaterial).Texture.Instance as Texture2D;
            }
        }

        public RenderMaterial BottomTexture
        {
            get
            {
                return _texBottom;
            }
            set
            {
                _texBottom = value;
                if (_material != null) _material.BottomTexture = (value as SimpleMaterial).Texture.Instance as Texture2D;
            }
        }

        public RenderMaterial LeftTexture
        {
            get
            {
                return _texLeft;
            }
            set
            {
                _texLeft = value;
                if (_material != null) _material.LeftTexture = (value as SimpleMaterial).Texture.Instance as Texture2D;
            }
        }

        public RenderMaterial RightTexture
        {
            get
            {
                return _texRight;
            }
            set
            {
                _texRight = value;
                if (_material != null) _material.RightTexture = (value as SimpleMaterial).Texture.Instance as Texture2D;
            }
        }

        public RenderMaterial CenterTexture
        {
            get
            {
                return _texCenter;
            }
            set
            {
                _texCenter = value;
                if (_material != null) _material.CenterTexture = (value as SimpleMaterial).Texture.Instance as Texture2D;
            }
        }

        public RenderMaterial TopLeftTexture
        {
            get
            {
                return _texTopLeft;
            }
            set
            {
                _texTopLeft = value;
                if (_material != null) _material.TopLeftTexture = (value as SimpleMaterial).Texture.Instance as Texture2D;
            }
        }

        public RenderMaterial TopRightTexture
        {
            get
            {
                return _texTopRight;
            }
            set
            {
                _texTopRight = value;
                if (_material != null) _material.TopRightTexture = (value as SimpleMaterial).Texture.Instance as Texture2D;
            }
        }

        public RenderMaterial BottomRightTexture
        {
            get
            {
                return _texBottomRight;
            }
            set
            {
                _texBottomRight = value;
                if (_material != null) _material.BottomRightTexture = (value as SimpleMaterial).Texture.Instance as Texture2D;
            }
        }

        public RenderMaterial BottomLeftTexture
        {
            get
            {
                return _texBottomLeft;
            }
            set
            {
                _texBottomLeft = value;
                if (_material != null) _material.BottomLeftTexture = (value as SimpleMaterial).Texture.Instance as Texture2D;
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            // Copies through the properties rather than the fields, so a target that is already
            // registered also gets its live material updated.
            base.CopyTo(obj);
            var skinnedBoxComponent = obj as SkinnedBoxComponent;
            skinnedBoxComponent.TopTexture = TopTexture;
            skinnedBoxComponent.BottomTexture = BottomTexture;
            skinnedBoxComponent.LeftTexture = LeftTexture;
            skinnedBoxComponent.RightTexture = RightTexture;
            skinnedBoxComponent.CenterTexture = CenterTexture;
            skinnedBoxComponent.TopLeftTexture = TopLeftTexture;
            skinnedBoxComponent.TopRightTexture = TopRightTexture;
            skinnedBoxComponent.BottomLeftTexture = BottomLeftTexture;
            skinnedBoxComponent.BottomRightTexture = BottomRightTexture;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;
            // Only a T2DStaticSprite owner is accepted; any other owner fails registration before
            // a material is made.
            if (!(owner is T2DStaticSprite))
                return false;
            _sprite = owner as T2DStaticSprite;
            // The material's pixel size comes from the sprite's scene-space size converted by
            // SceneToTexture, so it is fixed at registration; nothing in this component rebuilds
            // it if the sprite's size changes later.
            _material = new SkinnedBoxMaterial(CameraAndScreenDimensions.SceneToTexture(_sprite.Size), SurfaceFormat.Color);
            // All nine textures must be set before registration, since each one is read here
            // through its SimpleMaterial.
            _material.LeftTexture = (LeftTexture as SimpleMaterial).Texture.Instance as Texture2D;
            _material.RightTexture = (RightTexture as SimpleMaterial).Texture.Instance as Texture2D;
            _material.TopTexture = (TopTexture as SimpleMaterial).Texture.Instance as Texture2D;
            _material.BottomTexture = (BottomTexture as SimpleMaterial).Texture.Instance as Texture2D;
            _material.CenterTexture = (CenterTexture as SimpleMaterial).Texture.Instance as Texture2D;
            _material.TopLeftTexture = (TopLeftTexture as SimpleMaterial).Texture.Instance as Texture2D;
            _material.TopRightTexture = (TopRightTexture as SimpleMaterial).Texture.Instance as Texture2D;
            _material.BottomLeftTexture = (BottomLeftTexture as SimpleMaterial).Texture.Instance as Texture2D;
            _material.BottomRightTexture = (BottomRightTexture as SimpleMaterial).Texture.Instance as Texture2D;
            // The material is preloaded through MaterialManager before the sprite is pointed at
            // it.
            MaterialManager.PreloadMaterial(null, _material);
            _sprite.Material = _material;
            return true;
        }

        protected override void _OnUnregister()
        {
            // This component created the material, so it disposes it here, before the base
            // unregisters.
            _material.Dispose();
            base._OnUnregister();
        }
    }
}
