/*
 * Draws text over a background image for a GUI element, using three ImageTextMaterial instances
 * for the focused, unfocused and disabled states. Until registration, the property setters only
 * store their values. _OnRegister then creates the three materials at the sprite's pixel size and
 * copies in every stored value: background textures, text, font, height, colours and vertical
 * offset. Once the materials exist, the setters push changes straight to them. An update event
 * from the focused material resizes the sprite when the text layout auto-resizes. Unregistering
 * unsubscribes from that event and disposes all three materials.
 */
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Materials;

using SwordFish.GameUtil;
using SwordFish.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SwordFish.GUI
{
    [TorqueXmlSchemaType]
    public class GUIImageTextView : GUIMaterialViewBase
    {
        #region Background

        /// <summary>
        /// Sources for the three background images; only the texture of each, read through a
        /// SimpleMaterial cast, is used.
        /// </summary>
        protected RenderMaterial _focusedTextureSource;
        protected RenderMaterial _unfocusedTextureSource;
        protected RenderMaterial _disabledTextureSource;

        /// <summary>
        /// Background setters only forward to a material once registration has created them; before
        /// that the value is stored and applied in _OnRegister. Either way a texture not loaded yet
        /// is preloaded first. A non-null value must be a SimpleMaterial.
        /// </summary>
        public RenderMaterial FocusedBackground
        {
            get { return _focusedTextureSource; }
            set 
            { 
                _focusedTextureSource = value;
                if (FocusedMaterial != null)
                {
                    if ((_focusedTextureSource as SimpleMaterial).Texture.IsNull)
                        MaterialManager.PreloadMaterial(null, _focusedTextureSource);
                    FocusedMaterial.BackgroundTexture = (_focusedTextureSource as SimpleMaterial).Texture.Instance as Texture2D;
                }
            }
        }
        public RenderMaterial UnfocusedBackground
        {
            get { return _unfocusedTextureSource; }
            set 
            { 
                _unfocusedTextureSource = value;
                if (UnfocusedMaterial != null)
                {
                    if ((_unfocusedTextureSource as SimpleMaterial).Texture.IsNull)
                        MaterialManager.PreloadMaterial(null, _unfocusedTextureSource);
                    UnfocusedMaterial.BackgroundTexture = (_unfocusedTextureSource as SimpleMaterial).Texture.Instance as Texture2D;
                }
            }
        }
        public RenderMaterial DisabledBackground
        {
            get { return _disabledTextureSource; }
            set 
            { 
                _disabledTextureSource = value;
                if (DisabledMaterial != null)
                {
                    if ((_disabledTextureSource as SimpleMaterial).Texture.IsNull)
                        MaterialManager.PreloadMaterial(null, _disabledTextureSource);
                    DisabledMaterial.BackgroundTexture = (_disabledTextureSource as SimpleMaterial).Texture.Instance as Texture2D;
                }
            }
        }

        #endregion

        #region Text

        /// <summary>
        /// These values are kept here so they can be applied in _OnRegister when they are set
        /// before the materials exist.
        /// </summary>
        protected string _text;
        protected string _fontName;
        protected float _fontHeight;
        protected Vector4 _focusedColour;
        protected Vector4 _unfocusedColour;
        protected Vector4 _disabledColour;

        protected int _verticalOffset = 0;

        /// <summary>
        /// Only FocusedMaterial is tested because _OnRegister creates all three materials together;
        /// the other two are then written without their own null checks.
        /// </summary>
        public string TextValue
        {
            get { return _text; }
            set 
            { 
                _text = value;
                if (FocusedMaterial != null)
                {
                    FocusedMaterial.TextValue = _text;
                    UnfocusedMaterial.TextValue = _text;
                    DisabledMaterial.TextValue = _text;
                }
            }
        }
        public string SpriteFontName
        {
            get { return _fontName; }
            set 
            { 
                _fontName = value;
                if (FocusedMaterial != null)
                {
                    FocusedMaterial.SpriteFontName = _fontName;
                    UnfocusedMaterial.SpriteFontName = _fontName;
                    DisabledMaterial.SpriteFontName = _fontName;
                }
            }
        }
        public float FontHeight
        {
            get { return _fontHeight; }
            set 
            { 
                _fontHeight = value;
                if (FocusedMaterial != null)
                {
                    FocusedMaterial.FontHeight = _fontHeight;
                    UnfocusedMaterial.FontHeight = _fontHeight;
                    DisabledMaterial.FontHeight = _fontHeight;
                }
            }
        }
        /// <summary>
        /// The Vector4 holds red, green, blue and alpha in the 0 to 1 range, as XNA's
        /// Color(Vector4) expects. The default "1 1 1 1" is opaque white, and (1,0,0,1) would be
        /// opaque red.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "1 1 1 1")]
        public Vector4 FocusedColourRGBA
        {
            get { return _focusedColour; }
            set 
            { 
                _focusedColour = value;
                // Unlike the text setters, each colour setter checks and updates only its own
                // state's material.
                if (FocusedMaterial != null)
                {
                    FocusedMaterial.Colour = new Color(_focusedColour);
                }
            }
        }
        [TorqueXmlSchemaType(DefaultValue = "1 1 1 1")]
        public Vector4 UnfocusedColourRGBA
        {
            get { return _unfocusedColour; }
            set 
            { 
                _unfocusedColour = value;
                if (UnfocusedMaterial != null)
                {
                    UnfocusedMaterial.Colour = new Color(_unfocusedColour);
                }
            }
        }
        [TorqueXmlSchemaType(DefaultValue = "1 1 1 1")]
        public Vector4 DisabledColourRGBA
        {
            get { return _disabledColour; }
            set 
            { 
                _disabledColour = value;
                if (DisabledMaterial != null)
                {
                    DisabledMaterial.Colour = new Color(_disabledColour);
                }
            }
        }

        /// <summary>
        /// An integer applied to all three materials, default 0.
        /// </summary>
        public int VerticalOffset
        {
            get { return _verticalOffset; }
            set
            {
                _verticalOffset = value;
                if (FocusedMaterial != null)
                {
                    FocusedMaterial.VerticalOffset = _verticalOffset;
                    UnfocusedMaterial.VerticalOffset = _verticalOffset;
                    DisabledMaterial.VerticalOffset = _verticalOffset;
                }
            }
        }

        #endregion

        /// <summary>
        /// The base registers first, then the owner must be a T2DStaticSprite. All three materials
        /// get the same texture size, converted from the sprite's scene size by
        /// CameraAndScreenDimensions.SceneToTexture.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(owner is T2DStaticSprite))
                return false;

            _focusedMaterial = new ImageTextMaterial(CameraAndScreenDimensions.SceneToTexture(_sprite.Size), SurfaceFormat.Color);
            _unfocusedMaterial = new ImageTextMaterial(CameraAndScreenDimensions.SceneToTexture(_sprite.Size), SurfaceFormat.Color);
            _disabledMaterial = new ImageTextMaterial(CameraAndScreenDimensions.SceneToTexture(_sprite.Size), SurfaceFormat.Color);

            // A background left null leaves that material without a background texture. Otherwise
            // the source is preloaded when its texture is not loaded yet, so that Texture.Instance
            // can be read.
            if (_focusedTextureSource != null)
            {
                SimpleMaterial focusedBackTexture = _focusedTextureSource as SimpleMaterial;

                if (focusedBackTexture.Texture.IsNull)
                {
                    MaterialManager.PreloadMaterial(null, focusedBackTexture);
                }
                FocusedMaterial.BackgroundTexture = (_focusedTextureSource as SimpleMaterial).Texture.Instance as Texture2D;
            }

            if (_unfocusedTextureSource != null)
            {
                SimpleMaterial unfocusedBackTexture = _unfocusedTextureSource as SimpleMaterial;

                if (unfocusedBackTexture.Texture.IsNull)
                {
                    MaterialManager.PreloadMaterial(null, unfocusedBackTexture);
                }
                UnfocusedMaterial.BackgroundTexture = (_unfocusedTextureSource as SimpleMaterial).Texture.Instance as Texture2D;
            }

            if (_disabledTextureSource != null)
            {
                SimpleMaterial disabledBackTexture = _disabledTextureSource as SimpleMaterial;

                if (disabledBackTexture.Texture.IsNull)
                {
                    MaterialManager.PreloadMaterial(null, disabledBackTexture);
                }
                DisabledMaterial.BackgroundTexture = (_disabledTextureSource as SimpleMaterial).Texture.Instance as Texture2D;
            }

            // Copies the stored settings into all three materials, so values set before
            // registration take effect here.
            FocusedMaterial.TextValue = _text;
            UnfocusedMaterial.TextValue = _text;
            DisabledMaterial.TextValue = _text;

            FocusedMaterial.SpriteFontName = _fontName;
            UnfocusedMaterial.SpriteFontName = _fontName;
            DisabledMaterial.SpriteFontName = _fontName;

            FocusedMaterial.FontHeight = _fontHeight;
            UnfocusedMaterial.FontHeight = _fontHeight;
            DisabledMaterial.FontHeight = _fontHeight;

            // Each state gets its own tint, converted from the stored RGBA vector.
            FocusedMaterial.Colour = new Color(_focusedColour);
            UnfocusedMaterial.Colour = new Color(_unfocusedColour);
            DisabledMaterial.Colour = new Color(_disabledColour);

            FocusedMaterial.VerticalOffset = _verticalOffset;
            UnfocusedMaterial.VerticalOffset = _verticalOffset;
            DisabledMaterial.VerticalOffset = _verticalOffset;

            // Only the focused material is watched; its texture size is taken to stand for all
            // three when resizing the sprite.
            FocusedMaterial.OnUpdated += OnMaterialUpdated;

            // The three materials are preloaded only after every stored setting has been applied.
            MaterialManager.PreloadMaterial(null,FocusedMaterial);
            MaterialManager.PreloadMaterial(null, UnfocusedMaterial);
            MaterialManager.PreloadMaterial(null, DisabledMaterial);

            return true;
        }

        /// <summary>
        /// The handler is removed before the focused material is disposed, so the disposed material
        /// keeps no reference to this component.
        /// </summary>
        protected override void _OnUnregister()
        {
            FocusedMaterial.OnUpdated -= OnMaterialUpdated;

            FocusedMaterial.Dispose();
            UnfocusedMaterial.Dispose();
            DisabledMaterial.Dispose();

            base._OnUnregister();
        }

        /// <summary>
        /// Runs when the focused material reports an update. If either the width or the height mode
        /// is AutoResize, the sprite's scene size is set from that material's texture pixel size.
        /// For example, a 128 by 32 texture sets the size to TextureToScene(128, 32). With neither
        /// mode auto-resizing, the sprite keeps its size.
        /// </summary>
        private void OnMaterialUpdated()
        {
            if (FocusedMaterial.WidthMode == TextRenderer.EnumWidthMode.AutoResize ||
                FocusedMaterial.HeightMode == TextRenderer.EnumHeightMode.AutoResize)
            {
                Texture2D tex = FocusedMaterial.Texture.Instance as Texture2D;
                _sprite.Size = CameraAndScreenDimensions.TextureToScene(new Vector2((float)tex.Width, (float)tex.Height));
            }
        }

        /// <summary>
        /// Typed views of the base class's material fields; each returns null before registration
        /// or when the field holds another material type.
        /// </summary>
        protected ImageTextMaterial FocusedMaterial { get { return _focusedMaterial as ImageTextMaterial; } }
        protected ImageTextMaterial UnfocusedMaterial { get { return _unfocusedMaterial as ImageTextMaterial; } }
        protected ImageTextMaterial DisabledMaterial { get { return _disabledMaterial as ImageTextMaterial; } }
    }
}
