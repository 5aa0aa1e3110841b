using RenveBex.Torque.T2D;
using RenveBex.Torque.Core;
using RenveBex.Torque.GFX;
using Microsoft.Xna.Framework;

namespace SwordFish.GameUtil
{
    public class CameraAndScreenDimensions
    {
        private static Vector2 _windowToSceneRatio = Vector2.One;
        private static Vector2 _textureToSceneRatio = Vector2.One;

        private static T2DSceneCamera _camera;
        public static T2DSceneCamera Camera
        {
            set
            {
                // Ratios are recomputed only when a new, non-null camera is assigned. Clearing to
                // null keeps the old ratios.
                if(_camera != value && value != null)
                {
                    _camera = value;
                    UpdateRatios();
                }
                else
                {
                    _camera = value;
                }
            }
        }

        private static void UpdateRatios()
        {
            float virtualWidth = GFXDevice.Instance.CurrentVideoMode.VirtualWidth;
            float virtualHeight = GFXDevice.Instance.CurrentVideoMode.VirtualHeight;
            Vector2 sceneMin = _camera.SceneMin;
            Vector2 sceneMax = _camera.SceneMax;

            // Find differences
            float sceneWidth = sceneMax.X - sceneMin.X;
            float sceneHeight = sceneMax.Y - sceneMin.Y;
            
            // Check for wide screen!
            if (GFXDevice.IsWideScreen(GFXDevice.Instance.CurrentVideoMode.BackbufferWidth, GFXDevice.Instance.CurrentVideoMode.BackbufferHeight))
            {
                // Compute proper standard-definition height
                float stdBackbufferRatio = (float)GFXDevice.Instance.CurrentVideoMode.BackbufferWidth / 
                                           (float)GFXDevice.Instance.CurrentVideoMode.BackbufferHeight;
                float stdBackbufferHeight = GFXDevice.Instance.CurrentVideoMode.VirtualWidth / stdBackbufferRatio;

                // Calc ratios
                _windowToSceneRatio = new Vector2(sceneWidth / virtualWidth, sceneHeight / stdBackbufferHeight);
                
            }
            else
            {
                // Calc ratios
                _windowToSceneRatio = new Vector2(sceneWidth / virtualWidth, sceneHeight / virtualHeight);
            }

            // Compute the texture-to-scene ratio; this is used for content loading, so size
            // is scaled to intended on-screen pixel size.
            float textureWidth = GFXDevice.Instance.CurrentVideoMode.BackbufferWidth;
            float textureHeight = GFXDevice.Instance.CurrentVideoMode.BackbufferHeight;
            // Backbuffer pixels are used here rather than virtual size, e.g. a 100-unit-wide scene
            // on 1280 pixels gives 0.078 units per pixel.
            _textureToSceneRatio = new Vector2(sceneWidth / textureWidth, sceneHeight / textureHeight);
        }

        /// <summary>
        /// The camera is found lazily. If none is found, the ratios stay at one, or at whatever was
        /// last computed.
        /// </summary>
        public static Vector2 SceneToWindow(Vector2 sceneVector)
        {
            // See if the _camera ptr is NULL
            if (_camera == null)
            {
                Camera = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>();
            }

            // Find corresponding screen location
            return sceneVector / _windowToSceneRatio;
        }

        public static Vector2 SceneToTexture(Vector2 sceneVector)
        {
            // See if the _camera ptr is NULL
            if (_camera == null)
            {
                Camera = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>();
            }

            // Find corresponding screen location
            return sceneVector / _textureToSceneRatio;
        }

        public static Vector2 WindowToScene(Vector2 windowVector)
        {
            // See if the _camera ptr is NULL
            if (_camera == null)
            {
                Camera = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>();
            }

            // Find corresponding scene location
            return windowVector * _windowToSceneRatio;
        }

        public static Vector2 TextureToScene(Vector2 textureVector)
        {
            // See if the _camera ptr is NULL
            if (_camera == null)
            {
                Camera = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>();
            }

            // Find corresponding scene location
            return textureVector * _textureToSceneRatio;
        }
    }
}
