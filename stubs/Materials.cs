// Stand-in for the engine's materials (RenveBex.Torque.Materials, SceneGraph, GFX): a material is a
// texture plus setup hooks that the stand-in renderer calls before it draws. There are no shaders:
// effect files are missing art, so no effect is ever loaded and EffectManager sets nothing.
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.Core;
using RenveBex.Torque.GFX;
using RenveBex.Torque.SceneGraph;
using RenveBex.Torque.XNA;

namespace RenveBex.Torque.SceneGraph
{
    public class SceneRenderState
    {
    }

    public interface ISceneContainerObject
    {
    }
}

namespace RenveBex.Torque.Materials
{
    public class MaterialInstanceData
    {
    }

    public abstract class RenderMaterial
    {
        /// <summary>
        /// Runs before every draw of the material; returns the technique name.
        /// </summary>
        protected virtual string _SetupEffect(SceneRenderState srs, MaterialInstanceData materialData)
        {
            return string.Empty;
        }

        public virtual void Dispose()
        {
        }

        internal virtual void Preload()
        {
        }

        internal string SetupEffect(SceneRenderState srs)
        {
            return _SetupEffect(srs, null);
        }
    }

    public class SimpleMaterial : RenderMaterial
    {
        private Texture _texture;
        private bool _ownsTexture;

        /// <summary>
        /// An image file loaded by PreloadMaterial; null means no file texture.
        /// </summary>
        public string TextureFilename { get; set; }

        /// <summary>
        /// Loads TextureFilename on first use too: components read the textures of scene-file
        /// materials without preloading them (SkinnedBoxComponent, ImageTextComponent).
        /// </summary>
        public Resource<Texture> Texture
        {
            get
            {
                Preload();
                return new Resource<Texture>(_texture);
            }
        }

        protected void SetTexture(Texture texture)
        {
            _texture = texture;
            _ownsTexture = false;
        }

        /// <summary>
        /// Loads TextureFilename once; a missing file gives a blank white texture.
        /// </summary>
        internal override void Preload()
        {
            if (_texture != null || TextureFilename == null)
                return;
            GraphicsDevice device = TorqueEngineComponent.Instance.Game.GraphicsDevice;
            if (File.Exists(TextureFilename))
            {
                _texture = Texture2D.FromFile(device, TextureFilename);
            }
            else
            {
                Texture2D blank = new Texture2D(device, 1, 1);
                blank.SetData(new[] { Color.White });
                _texture = blank;
            }
            _ownsTexture = true;
        }

        public override void Dispose()
        {
            if (_ownsTexture && _texture != null)
                _texture.Dispose();
            _texture = null;
            base.Dispose();
        }
    }

    public class PostProcessMaterial : RenderMaterial
    {
        private bool _parametersLoaded;

        public string EffectFilename { get; set; }

        /// <summary>
        /// Always null here: no effect file is loaded.
        /// </summary>
        public Effect Effect
        {
            get { return null; }
        }

        protected virtual void _SetupGlobalParameters(SceneRenderState srs, MaterialInstanceData materialData)
        {
        }

        protected virtual void _LoadParameters()
        {
        }

        protected virtual void _ClearParameters()
        {
        }

        /// <summary>
        /// Loads the parameters the first time, then sets up the effect and its global parameters.
        /// </summary>
        internal void SetupPostProcess(SceneRenderState srs)
        {
            if (!_parametersLoaded)
            {
                _parametersLoaded = true;
                _LoadParameters();
            }
            SetupEffect(srs);
            _SetupGlobalParameters(srs, null);
        }

        public override void Dispose()
        {
            if (_parametersLoaded)
            {
                _parametersLoaded = false;
                _ClearParameters();
            }
            base.Dispose();
        }
    }

    public static class MaterialManager
    {
        public static void PreloadMaterial(object unused, RenderMaterial material)
        {
            material.Preload();
        }
    }
}

namespace RenveBex.Torque.GFX
{
    public static class EffectManager
    {
        public static EffectParameter GetParameter(Effect effect, string name)
        {
            return effect == null ? null : effect.Parameters[name];
        }

        public static void SetParameter(EffectParameter parameter, float value)
        {
            if (parameter != null)
                parameter.SetValue(value);
        }

        public static void SetParameter(EffectParameter parameter, Vector2 value)
        {
            if (parameter != null)
                parameter.SetValue(value);
        }
    }

    /// <summary>
    /// The back buffer's size; the virtual size is the same.
    /// </summary>
    public class GFXVideoMode
    {
        private readonly GraphicsDevice _device;

        internal GFXVideoMode(GraphicsDevice device)
        {
            _device = device;
        }

        public int BackbufferWidth
        {
            get { return _device.PresentationParameters.BackBufferWidth; }
        }

        public int BackbufferHeight
        {
            get { return _device.PresentationParameters.BackBufferHeight; }
        }

        public int VirtualWidth
        {
            get { return BackbufferWidth; }
        }

        public int VirtualHeight
        {
            get { return BackbufferHeight; }
        }
    }

    public class GFXDevice
    {
        private readonly GFXVideoMode _videoMode;
        private readonly TorqueEvent<bool> _deviceReset = new TorqueEvent<bool>("DeviceReset");

        public static GFXDevice Instance { get; internal set; }

        internal GFXDevice(GraphicsDevice device)
        {
            _videoMode = new GFXVideoMode(device);
            device.DeviceReset += (sender, args) => _deviceReset.Raise(true);
        }

        public GFXVideoMode CurrentVideoMode
        {
            get { return _videoMode; }
        }

        /// <summary>
        /// Raised after the graphics device has been reset.
        /// </summary>
        public TorqueEvent<bool> DeviceReset
        {
            get { return _deviceReset; }
        }

        /// <summary>
        /// Wider than 4:3.
        /// </summary>
        public static bool IsWideScreen(int width, int height)
        {
            return width * 3 > height * 4;
        }
    }
}
