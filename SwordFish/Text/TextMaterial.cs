/*
 * Material whose texture is text drawn by a TextRenderer into a render target. Each property
 * setter forwards to the renderer and marks the material invalidated, but only when the value
 * actually changes. The constructor registers with PreDrawManager, so PreDraw runs once per
 * manager call. Whenever the material is invalidated, PreDraw preloads the material, renders a new
 * target, sets it as the texture and calls OnUpdated. A device reset also invalidates the
 * material, so the text is drawn again. Dispose unregisters the material and stops listening for
 * resets.
 */
using RenveBex.Torque.Core;
using RenveBex.Torque.GFX;
using RenveBex.Torque.Materials;
using RenveBex.Torque.SceneGraph;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using System.Xml.Serialization;

namespace SwordFish.Text
{
    public class TextMaterial : SimpleMaterial, IPreDraw
    {
        /// <summary>
        /// Holds every text setting. The properties below only forward to it and track changes.
        /// </summary>
        private TextRenderer _textRenderer = new TextRenderer();

        public string TextValue
        {
            get { return _textRenderer.TextValue; }
            set
            {
                if (_textRenderer.TextValue != value)
                {
                    _invalidated = true;
                    _textRenderer.TextValue = value;
                }
                // Null is replaced by a single space after the change check, so setting null still
                // invalidates once when the old text differed.
                if (_textRenderer.TextValue == null) _textRenderer.TextValue = " ";// a space, so that it isn't skipped
            }

        }
        public string SpriteFontName
        {
            get { return _textRenderer.FontName; }
            set
            {
                if (_textRenderer.FontName != value)
                {
                    _invalidated = true;
                    _textRenderer.FontName = value;
                }
            }
        }
        public float FontHeight
        {
            get { return _textRenderer.FontHeight; }
            set
            {
                if (_textRenderer.FontHeight != value)
                {
                    _invalidated = true;
                    _textRenderer.FontHeight = value;
                }
            }
        }
        public TextRenderer.EnumHorizontalAlignment HorizontalAlign
        {
            get { return _textRenderer.HorizontalAlign; }
            set
            {
                if (_textRenderer.HorizontalAlign != value)
                {
                    _invalidated = true;
                    _textRenderer.HorizontalAlign = value;
                }
            }
        }
        public TextRenderer.EnumVerticalAlignment VerticalAlign
        {
            get { return _textRenderer.VerticalAlign; }
            set
            {
                if (_textRenderer.VerticalAlign != value)
                {
                    _invalidated = true;
                    _textRenderer.VerticalAlign = value;
                }
            }
        }

        public bool Wrap
        {
            get
            {
                return _textRenderer.Wrap;
            }
            set
            {
                if (_textRenderer.Wrap != value)
                {
                    _invalidated = true;
                    _textRenderer.Wrap = value;
                }
            }
        }
        public Color Colour
        {
            get { return _textRenderer.Colour; }
            set
            {
                if (_textRenderer.Colour != value)
                {
                    _invalidated = true;
                    _textRenderer.Colour = value;
                }
            }
        }
        public float LineSpacingAdjustment
        {
            get { return _textRenderer.LineSpacingAdjustment; }
            set
            {
                if (_textRenderer.LineSpacingAdjustment != value)
                {
                    _invalidated = true;
                    _textRenderer.LineSpacingAdjustment = value;
                }
            }
        }
        public TextRenderer.EnumWidthMode WidthMode
        {
            get { return _textRenderer.WidthMode; }
            set
            {
                if (_textRenderer.WidthMode != value)
                {
                    _invalidated = true;
                    _textRenderer.WidthMode = value;
                }
            }
        }
        public TextRenderer.EnumHeightMode HeightMode
        {
            get { return _textRenderer.HeightMode; }
            set
            {
                if (_textRenderer.HeightMode != value)
                {
                    _invalidated = true;
                    _textRenderer.HeightMode = value;
                }
            }
        }

        /// <summary>
        /// The target from the last render. It is disposed before each new render and on Dispose.
        /// </summary>
        protected RenderTarget2D _renderTarget;
        /// <summary>
        /// Set by property changes, the constructor and device resets, and cleared by PreDraw.
        /// </summary>
        protected bool _invalidated;

        private TextMaterialUpdatedDelegate _onUpdatedDelegate;

        /// <summary>
        /// Kept out of XML serialization, since a delegate cannot be written as XML.
        /// </summary>
        [XmlIgnore()]
        public TextMaterialUpdatedDelegate OnUpdated
        {
            get { return _onUpdatedDelegate; }
            set { _onUpdatedDelegate = value; }
        }

        public SurfaceFormat SurfaceFormat
        {
            get
            {
                return _textRenderer.SurfaceFormat;
            }
        }

        /// <summary>
        /// The renderer gets its size and format here. A space is set as the text and the flag is
        /// raised, so the first PreDraw renders even if no text is ever assigned. The texture file
        /// name is cleared because the texture comes from the render target.
        /// </summary>
        public TextMaterial(Vector2 size, SurfaceFormat format)
        {
            _textRenderer.OriginalTextureSize = size;
            _textRenderer.SurfaceFormat = format;
            _textRenderer.TextValue = " "; // make sure something is being rendered
            _invalidated = true;
            TextureFilename = null;

            TorqueEventManager.ListenEvents<bool>(GFXDevice.Instance.DeviceReset, OnDeviceReset);
            PreDrawManager.Instance.Register(this);
        }

        /// <summary>
        /// The bool argument is not used. Invalidating is enough, because the next PreDraw renders
        /// a new target.
        /// </summary>
        public void OnDeviceReset(string eventName, bool blah)
        {
            _invalidated = true;
        }

        /// <summary>
        /// Unregisters first, so PreDrawManager can no longer call PreDraw while the GPU resources
        /// are being released.
        /// </summary>
        public override void Dispose()
        {
            PreDrawManager.Instance.UnRegister(this);
            if (!Texture.IsNull) Texture.Instance.Dispose();
            if (_renderTarget != null) _renderTarget.Dispose();
            TorqueEventManager.SilenceEvents<bool>(GFXDevice.Instance.DeviceReset, OnDeviceReset);
            base.Dispose();
        }
        
        /// <summary>
        /// Virtual, so a subclass can render differently. The previous target is disposed before it
        /// is replaced.
        /// </summary>
        protected virtual void UpdateTexture()
        {
            if (_renderTarget != null)
                _renderTarget.Dispose();
            _renderTarget = _textRenderer.RenderText();
        }

        public void PreDraw(float dt)
        {
            if (_invalidated)
            {
                // The flag is cleared before rendering, so a property changed inside OnUpdated
                // raises it again and causes another render on the next PreDraw.
                _invalidated = false;
                
                // preload the material - this ensures that it exists, and will work properly (i.e. has loaded its effect)
                MaterialManager.PreloadMaterial(null, this);

                UpdateTexture();
                // The texture is set before OnUpdated runs, so the callback sees the new text.
                SetTexture(_renderTarget);

                if (_onUpdatedDelegate != null)
                {
                    _onUpdatedDelegate();
                }
            }
        }
    }
}
