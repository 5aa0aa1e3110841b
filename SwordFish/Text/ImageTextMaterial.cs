/*
 * A text material that can put a background image behind its rendered text. Changing the
 * background or the vertical offset raises the inherited _invalidated flag. UpdateTexture first
 * lets the base render the text; when a background is set, it then composites background and text
 * into a new render target of the same size, which replaces the old one.
 */
using RenveBex.Torque.Materials;
using RenveBex.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SwordFish.GameUtil;
using RenveBex.Torque.XNA;
using RenveBex.Torque.Core;

namespace SwordFish.Text
{
    public class ImageTextMaterial : TextMaterial
    {
        //////////////////////////////////////////
        #region Private fields

        private Texture2D _bgTexture;

        /// <summary>
        /// Pixel shift applied to the text when it is drawn over the background; positive values
        /// move it down.
        /// </summary>
        private int _verticalOffset;

        #endregion
        //////////////////////////////////////////


        /////////////////////////////////////////
        #region Public properties

        public Texture2D BackgroundTexture
        {
            get
            {
                return _bgTexture;
            }

            set
            {
                // Only a real change sets _invalidated, so reassigning the same texture sets no
                // flag.
                if (_bgTexture != value)
                {
                    _invalidated = true;
                    _bgTexture = value;
                }
            }
        }

        public int VerticalOffset
        {
            get
            {
                return _verticalOffset;
            }

            set
            {
                if (_verticalOffset != value)
                {
                    _invalidated = true;
                    _verticalOffset = value;
                }
            }
        }

        #endregion
        /////////////////////////////////////////

        /////////////////////////////////////////////////////////////
        #region Initialization and destruction functions

        public ImageTextMaterial(Vector2 size, SurfaceFormat format) :
            base(size, format)
        {
            // Init.
            _bgTexture = null;
        }

        #endregion
        //////////////////////////////////////////////////////////////////

        //////////////////////////////////////////
        #region Protected / live methods

        protected override void UpdateTexture()
        {
            base.UpdateTexture();
                        
            // With no background, the base result is kept as it is.
            if (_bgTexture != null)
            {
                // The base output is kept as the texture to draw from, and the new target matches
                // its size. Example: with a 128x32 target and offset 4, the text lands on rows 4
                // to 36, so its bottom 4 rows fall off the target.
                Texture2D prevRenderTexture = _renderTarget;
                RenderTarget2D newRenderTarget = new RenderTarget2D(SwordFishGame.Instance.GraphicsDevice, prevRenderTexture.Width,
                    prevRenderTexture.Height, false, SurfaceFormat, DepthFormat.None);

                TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(newRenderTarget);
                TorqueEngineComponent.Instance.Game.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 0, 0);

                SwordFishGame.SpriteBatch.Begin();

                //Draw background.
                SwordFishGame.SpriteBatch.Draw(_bgTexture, new Rectangle(0, 0, prevRenderTexture.Width, prevRenderTexture.Height), Color.White);

                //Draw text on top.
                SwordFishGame.SpriteBatch.Draw(prevRenderTexture, new Rectangle(0, _verticalOffset, prevRenderTexture.Width,
                    prevRenderTexture.Height), Color.White);

                SwordFishGame.SpriteBatch.End();

                // Restores the default target so the new one can be used as a texture.
                TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(null);

                // The old target is disposed only after SpriteBatch.End, because sprite drawing is
                // deferred until End and reads it until then.
                _renderTarget.Dispose();
                _renderTarget = newRenderTarget;
            }
        }

        #endregion
        //////////////////////////////////////////
    }
}
