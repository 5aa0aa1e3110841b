/*
 * Composites nine textures into one render target of a set size: four corners, four edges and a
 * center. Corners keep fixed sizes, the edges stretch along one axis and the center stretches both
 * ways. Changing the size or any texture flags the result as stale, and so does a graphics device
 * reset. The next _SetupEffect call then rebuilds the render target and makes it the material's
 * texture, so compositing happens during rendering, not in the setters. Dispose releases the
 * texture and the render target and stops listening for device resets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.Core;
using RenveBex.Torque.GFX;
using RenveBex.Torque.Materials;
using RenveBex.Torque.SceneGraph;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.XNA;
using SwordFish.GameUtil;
using System;


namespace SwordFish.Graphics
{
  /// <summary>
  /// Provides a scaleable material made of 9 images.
  /// </summary>
  public class SkinnedBoxMaterial : SimpleMaterial
  {
    /// <summary>
    /// Owned by this material and replaced on every rebuild.
    /// </summary>
    protected RenderTarget2D _renderTarget;

    /// <summary>
    /// Keeps track whether the RenderTarget needs to be updated.
    /// </summary>
    protected bool _invalidated;

    /// <summary>
    /// Surface format of the current rendertarget
    /// </summary>
    protected SurfaceFormat _surfaceFormat;
    public SurfaceFormat SurfaceFormat { get { return _surfaceFormat; } }

    /// <summary>
    /// Size of the gump.
    /// </summary>
    protected Vector2 _size;
    /// <summary>
    /// The rebuild is flagged only when the value actually changes, so setting an equal size costs
    /// nothing.
    /// </summary>
    public Vector2 Size { get { return _size; } set { if (_size != value) _invalidated = true; _size = value; } }

    /// <summary>
    /// Textures of the edges and the center.
    /// </summary>
    private Texture2D _texLeft,      _texRight,       _texTop, _texBottom,       _texCenter,
                      /*     Buffer texture map:
                               | Top Left     | Top    | Top Right     |
                               | Left (fits)  | Center | Right (fits)  |
                               | Bottom Left  | Bottom | Bottom Right  |
                      */      _texTopLeft, _texTopRight, _texBottomLeft, _texBottomRight;

    /// <summary>
    /// Each texture setter follows the same rule and flags a rebuild only on a change.
    /// </summary>
    public Texture2D TopTexture { get { return _texTop; } set { if (_texTop != value) _invalidated = true; _texTop = value; } }
    public Texture2D BottomTexture { get { return _texBottom; } set { if (_texBottom != value) _invalidated = true; _texBottom = value; } }
    public Texture2D LeftTexture { get { return _texLeft; } set { if (_texLeft != value) _invalidated = true; _texLeft = value; } }
    public Texture2D RightTexture { get { return _texRight; } set { if (_texRight != value) _invalidated = true; _texRight = value; } }
    public Texture2D CenterTexture { get { return _texCenter; } set { if (_texCenter != value) _invalidated = true; _texCenter = value; } }

    public Texture2D TopLeftTexture { get { return _texTopLeft; } set { if (_texTopLeft != value) _invalidated = true; _texTopLeft = value; } }
    public Texture2D TopRightTexture { get { return _texTopRight; } set { if (_texTopRight != value) _invalidated = true; _texTopRight = value; } }
    public Texture2D BottomRightTexture { get { return _texBottomRight; } set { if (_texBottomRight != value) _invalidated = true; _texBottomRight = value; } }
    public Texture2D BottomLeftTexture { get { return _texBottomLeft; } set { if (_texBottomLeft != value) _invalidated = true; _texBottomLeft = value; } }

    public SkinnedBoxMaterial(Vector2 size, SurfaceFormat format)
    {
      // Starting invalidated makes the first _SetupEffect build the render target.
      _invalidated = true;
      _surfaceFormat = format;
      _size = size;
      // we need to actually create the renderTarget
      TextureFilename = null;

      // XNA4 better clean up after itself.
      TorqueEventManager.ListenEvents<bool>(GFXDevice.Instance.DeviceReset, OnDeviceReset);
    }

    public void OnDeviceReset(string eventName, bool blah)
    {
      // After a reset the render target's contents are redrawn on the next effect setup.
      _invalidated = true;
    }

    public override void  Dispose()
    {
      if (!Texture.IsNull)
        Texture.Instance.Dispose();

      if (_renderTarget != null)
        _renderTarget.Dispose();
      
      // Unsubscribing stops reset events from reaching this material after it is disposed.
      TorqueEventManager.SilenceEvents<bool>(GFXDevice.Instance.DeviceReset, OnDeviceReset);

      base.Dispose();
    }

    protected override string _SetupEffect(SceneRenderState srs, MaterialInstanceData materialData)
    {
      if (_invalidated)
      {
        // The flag is cleared first, so one rebuild serves every later setup until something
        // changes again.
        _invalidated = false;
        UpdateTexture();
        SetTexture(_renderTarget);
      }
      
      return base._SetupEffect(srs, materialData);
    }

    /// <summary>
    /// Combines the textures into one.
    /// </summary>
    protected virtual void UpdateTexture()
    {
      // The previous target is disposed before its replacement is created, so only one is held at
      // a time.
      if (_renderTarget != null)
        _renderTarget.Dispose();
      // The size is truncated to whole pixels: a width of 100.7 gives 100.
      _renderTarget = new RenderTarget2D(SwordFishGame.Instance.GraphicsDevice,
                                                (int)_size.X,
                                                (int)_size.Y,
                                                false,
                                                _surfaceFormat,
                                                DepthFormat.None);

      TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(_renderTarget);
      // Clearing to transparent keeps any pixels the nine draws do not cover see-through.
      TorqueEngineComponent.Instance.Game.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 0, 0);

      // calculate sizes for the center stretching
      int centerWidth  = (int)(_size.X - _texLeft.Width - _texRight.Width);
      // The edge textures set the border thickness. With a size of 200x120, left and right widths
      // of 16 and top and bottom heights of 8, the center is 168x104. The corners also take their
      // widths from the left and right textures and their heights from the top and bottom
      // textures. All nine textures must be assigned before the first render, because their
      // dimensions are read here.
      int centerHeight = (int)(_size.Y - _texTop.Height - _texBottom.Height);

      // draw center
      SwordFishGame.SpriteBatch.Begin();
      
      // center
      SwordFishGame.SpriteBatch.Draw(_texCenter, new Rectangle(_texLeft.Width, _texTop.Height, centerWidth, centerHeight), Color.White);
      
      // left
      SwordFishGame.SpriteBatch.Draw(_texLeft, new Rectangle(0, _texTop.Height, _texLeft.Width, centerHeight), Color.White);
      
      // right
      SwordFishGame.SpriteBatch.Draw(_texRight, new Rectangle((int)(_size.X - _texRight.Width), _texTop.Height, _texRight.Width, centerHeight), Color.White);
      
      // top
      SwordFishGame.SpriteBatch.Draw(_texTop, new Rectangle(_texLeft.Width, 0, centerWidth, _texTop.Height), Color.White);
      
      // bottom
      SwordFishGame.SpriteBatch.Draw(_texBottom, new Rectangle(_texLeft.Width, (int)(_size.Y - _texBottom.Height), centerWidth, _texBottom.Height), Color.White);
      
      // top left
      SwordFishGame.SpriteBatch.Draw(_texTopLeft, new Rectangle(0, 0, _texLeft.Width, _texTop.Height), Color.White);
      
      // top right
      SwordFishGame.SpriteBatch.Draw(_texTopRight, new Rectangle((int)(_size.X - _texRight.Width), 0, _texRight.Width, _texTop.Height), Color.White);
      
      // bottom left
      SwordFishGame.SpriteBatch.Draw(_texBottomLeft, new Rectangle(0, (int)(_size.Y - _texBottom.Height), _texLeft.Width, _texBottom.Height), Color.White);
      
      // bottom right
      SwordFishGame.SpriteBatch.Draw(_texBottomRight, new Rectangle((int)(_size.X - _texRight.Width),
                                                                   (int)(_size.Y - _texBottom.Height),
                                                                   _texRight.Width,
                                                                   _texBottom.Height), Color.White);
      // Ending the batch flushes the draws into the render target before the device switches away
      // from it.
      SwordFishGame.SpriteBatch.End();

      // Setting null returns drawing to the back buffer for the rest of the frame.
      TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(null);
    }   
  }
}
