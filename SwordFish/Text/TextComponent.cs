/*
 * Renders a string onto a T2DStaticSprite by giving the sprite a TextMaterial that draws the text
 * into a texture. Each text property lives in a private field and, once the material exists, is
 * also pushed straight into it. Values set before registration are therefore stored and applied in
 * one pass by InitializeMaterial. Registration creates the material at the sprite's size in
 * texture units, initializes and preloads it, then makes it the sprite's material. When the
 * material reports an update and either axis auto-resizes, the sprite is resized to the texture.
 */
using System;
using RenveBex.Torque.Core;
using RenveBex.Torque.Materials;
using RenveBex.Torque.T2D;
using RenveBex.Torque.SceneGraph;
using SwordFish.Text;
using SwordFish.GameUtil;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SwordFish.Text
{
    [TorqueXmlSchemaType]
    public class TextComponent : TorqueComponent
    {
        /// <summary>
        /// The owning sprite, set during registration; it receives the material, and its Size is
        /// rewritten on auto-resize.
        /// </summary>
        protected T2DStaticSprite _sprite;
        /// <summary>
        /// Null until registration, so every property setter checks it; on an unregistered
        /// component, setting a property only stores the value.
        /// </summary>
        protected TextMaterial _material;

        #region Properties

        private String _text;
        /// <summary>
        /// Like every property here, writes the field first and forwards to the material only when
        /// one exists.
        /// </summary>
        public String TextValue
        {
            get { return _text; }
            set 
            {
                _text = value;
                if (_material != null)
                {
                    _material.TextValue = value;
                }
            }
        }

        private string _fontName;
        public string SpriteFontName
        {
            get { return _fontName; }
            set 
            { 
                _fontName = value;
                if (_material != null)
                {
                    _material.SpriteFontName = value;
                }
            }
        }

        private float _fontHeight;
        public float FontHeight
        {
            get { return _fontHeight; }
            set 
            { 
                _fontHeight = value;
                if (_material != null)
                {
                    _material.FontHeight = value;
                }
            }
        }

        private float _lineSpacingAdjustment;
        public float LineSpacingAdjustment
        {
            get { return _lineSpacingAdjustment; }
            set 
            { 
                _lineSpacingAdjustment = value;
                if (_material != null)
                {
                    _material.LineSpacingAdjustment = value;
                }
            }
        }

        private bool _wrap;
        /// <summary>
        /// Defaults to off in the XML schema.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue="0")]
        public bool Wrap
        {
            get { return _wrap; }
            set 
            { 
                _wrap = value;
                if (_material != null)
                {
                    _material.Wrap = value;
                }
            }
        }

        private Vector4 _rgba;
        /// <summary>
        /// Components are red, green, blue and alpha; the default 1 1 1 1 is opaque white. Each set
        /// converts the value to an XNA Color for the material.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "1 1 1 1")]
        public Vector4 ColourRGBA
        {
            get { return _rgba; }
            set 
            { 
                _rgba = value;
                if (_material != null)
                {
                    _material.Colour = new Color(value);
                }
            }
        }

        private TextRenderer.EnumHorizontalAlignment _horizontalAlign;
        [TorqueXmlSchemaType(DefaultValue = "Centered")]
        public TextRenderer.EnumHorizontalAlignment HorizontalAlign
        {
            get { return _horizontalAlign; }
            set 
            { 
                _horizontalAlign = value;
                if (_material != null)
                {
                    _material.HorizontalAlign = value;
                }
            }
        }

        private TextRenderer.EnumVerticalAlignment _verticalAlign;
        [TorqueXmlSchemaType(DefaultValue = "Centered")]
        public TextRenderer.EnumVerticalAlignment VerticalAlign
        {
            get { return _verticalAlign; }
            set
            {
                _verticalAlign = value;
                if (_material != null)
                {
                    _material.VerticalAlign = value;
                }
            }
        }

        private TextRenderer.EnumWidthMode _widthMode;
        /// <summary>
        /// WidthMode and HeightMode both default to AutoResize, which lets OnMaterialUpdated resize
        /// the sprite.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "AutoResize")]
        public TextRenderer.EnumWidthMode WidthMode
        {
            get { return _widthMode; }
            set
            {
                _widthMode = value;
                if (_material != null)
                {
                    _material.WidthMode = value;
                }
            }
        }

        private TextRenderer.EnumHeightMode _heightMode;
        [TorqueXmlSchemaType(DefaultValue = "AutoResize")]
        public TextRenderer.EnumHeightMode HeightMode
        {
            get { return _heightMode; }
            set
            {
                _heightMode = value;
                if (_material != null)
                {
                    _material.HeightMode = value;
                }
            }
        }
        #endregion

        #region TorqueObject Overrides

        /// <summary>
        /// Used by TorqueObject. Copies the property values to a passed instance of TextComponent.
        /// </summary>
        /// <param name="obj"></param>
        public override void CopyTo(TorqueComponent obj)
        {
            // Copies go through the target's public setters, so a target that is already
            // registered also gets its material updated.
            base.CopyTo(obj);
            TextComponent textComponent = obj as TextComponent;
            textComponent.TextValue = TextValue;
            textComponent.SpriteFontName = SpriteFontName;
            textComponent.FontHeight = FontHeight;
            textComponent.LineSpacingAdjustment = LineSpacingAdjustment;
            textComponent.Wrap = Wrap;
            textComponent.ColourRGBA = ColourRGBA;
            textComponent.HorizontalAlign = HorizontalAlign;
            textComponent.VerticalAlign = VerticalAlign;
            textComponent.WidthMode = WidthMode;
            textComponent.HeightMode = HeightMode;
        }

        #endregion

        #region TorqueComponent Overrides

        // Called when this component is being registered as a component 
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registration is refused unless the base accepts it and the owner is a
            // T2DStaticSprite; on refusal no material is created.
            if (!base._OnRegister(owner) || !(owner is T2DStaticSprite))
            {
                return false;
            }

            _sprite = owner as T2DStaticSprite;

            // Get the sprites size and create the matching text material.
            _material = CreateMaterial(
                CameraAndScreenDimensions.SceneToTexture(_sprite.Size),
                SurfaceFormat.Color);
            // Runs while _sprite.Material still holds the sprite's original material, so overrides
            // can read it before the assignment below replaces it.
            InitializeMaterial(_material);
            MaterialManager.PreloadMaterial(null, _material);
            // From here the sprite draws the text material instead of its previous one.
            _sprite.Material = _material;

            return true;
        }

        /// <summary>
        /// Factory hook: the returned material becomes _material and is then passed to
        /// InitializeMaterial.
        /// </summary>
        protected virtual TextMaterial CreateMaterial(Vector2 size, SurfaceFormat format)
        {
            return new TextMaterial(size, format);
        }

        /// <summary>
        /// Copies every stored property into the material and subscribes to OnUpdated. Calling it
        /// twice on the same material would attach the handler twice, while unregistering removes
        /// only one.
        /// </summary>
        protected virtual void InitializeMaterial(TextMaterial material)
        {
            // Initialize the material.
            material.TextValue = _text;
            material.SpriteFontName = _fontName;
            material.FontHeight = _fontHeight;
            material.LineSpacingAdjustment = _lineSpacingAdjustment;
            material.Wrap = _wrap;
            material.Colour = new Color(_rgba);
            material.HorizontalAlign = _horizontalAlign;
            material.VerticalAlign = _verticalAlign;
            material.WidthMode = _widthMode;
            material.HeightMode = _heightMode;
            material.OnUpdated += OnMaterialUpdated;            
        }

        protected override void _OnUnregister()
        {
            // Unsubscribes before disposing, so the disposed material no longer holds a delegate
            // back to this component.
            _material.OnUpdated -= OnMaterialUpdated;
            _material.Dispose();
            base._OnUnregister();
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// If either axis auto-resizes, both sprite dimensions are set from the texture, so a fixed
        /// axis is overwritten as well. For example, a 256 by 64 pixel texture becomes
        /// TextureToScene(256, 64).
        /// </summary>
        private void OnMaterialUpdated()
        {
            // Only interested in this function if automatic size.
            if (WidthMode == TextRenderer.EnumWidthMode.AutoResize ||
                HeightMode == TextRenderer.EnumHeightMode.AutoResize)
            {
                // Get the right size to match that of the material's texture.
                Texture2D texture = _material.Texture.Instance as Texture2D;
                // Converts back the opposite way from the SceneToTexture call used to size the
                // material at registration.
                _sprite.Size = CameraAndScreenDimensions.TextureToScene(
                    new Vector2((float)texture.Width, (float)texture.Height));
            }
        }

        #endregion

    }
}
