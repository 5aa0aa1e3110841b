using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SwordFish.GameUtil;
using SwordFish.Graphics;

using RenveBex.Torque.Core;
using RenveBex.Torque.GFX;
using RenveBex.Torque.XNA;

namespace SwordFish.Text
{
   /// <summary>
   /// Draws TextValue in the font FontName into a new RenderTarget2D. The caller owns each target
   /// returned by RenderText and must dispose it.
   /// </summary>
   public class TextRenderer
   {
      #region Enums

      /// <summary>
      /// describes the horizontal allign of text
      /// </summary>
      public enum EnumHorizontalAlignment
      {
         Left,
         Right,
         Centered
      }

      /// <summary>
      /// describes allign of the text vertically
      /// </summary>
      public enum EnumVerticalAlignment
      {
         Top,
         Bottom,
         Centered
      }

      public enum EnumWidthMode
      {
         /// <summary>
         /// the result will be resized to the size of the text
         /// </summary>
         AutoResize,
         /// <summary>
         /// the resut will be not resized
         /// </summary>
         NoResize,
         /// <summary>
         /// the result will be resized if necessary (bounding texture smaller)
         /// </summary>
         SquashTextToFit,
         /// <summary>
         /// the result will be resized (text resized)
         /// </summary>
         ScaleTextToFit
      }

      public enum EnumHeightMode
      {
         /// <summary>
         /// the result will be resized to the size of the text
         /// </summary>
         AutoResize,
         /// <summary>
         /// the resut will be not resized
         /// </summary>
         NoResize,
         /// <summary>
         /// the result will be resized if necessary (bounding texture smaller)
         /// </summary>
         SquashTextToFit,
         /// <summary>
         /// the result will be resized (text resized)
         /// </summary>
         ScaleTextToFit
      }

      #endregion Enums

      #region private classes

      /// <summary>
      /// logical structure for storing information about a line of rendered text
      /// </summary>
      private class LineData
      {
         public float Width = 0;
         public float Height = 0;

         /// <summary>
         /// logical structure containing ordered render information about a given line of text. The text is already split into different textures
         /// </summary>
         public List<LogicalRenderTexture> Textures = new List<LogicalRenderTexture>();

         /// <summary>
         /// Adds a texture and updates width and height accordingly
         /// </summary>
         public void AddTexture(LogicalRenderTexture lrt)
         {
            if (lrt.Height > Height)
               Height = lrt.Height;

            this.Width += lrt.Width;
            this.Textures.Add(lrt);
         }

         /// <summary>
         /// removes a texture from the linedata and updates width and height accordingly.
         /// THIS METHOD DOES NOT DISPOSE THE REMOVED TEXTURE
         /// </summary>
         public void RemoveTexture(int indx)
         {
            this.Width -= Textures[indx].Width;
            this.Textures.RemoveAt(indx);
         }
      }

      #endregion

      #region Fields

      public EnumHorizontalAlignment HorizontalAlign = EnumHorizontalAlignment.Centered;
      public EnumVerticalAlignment VerticalAlign = EnumVerticalAlignment.Centered;
      public Color Colour = Color.White;
      public EnumWidthMode WidthMode = EnumWidthMode.NoResize;
      public EnumHeightMode HeightMode = EnumHeightMode.NoResize;

      public string TextValue;
      public string FontName;
      public float FontHeight;
      public bool Wrap = false;
      public float LineSpacingAdjustment = 0f;
      public SurfaceFormat SurfaceFormat = SurfaceFormat.Color;

      public Vector2 OriginalTextureSize = Vector2.Zero;

      private SpriteFont _spriteFont = null;

      #endregion Fields

      #region Public Methods

      public RenderTarget2D RenderText()
      {
         // The font is loaded again on every call, from the "data/fonts/" folder, using FontName
         // as the file name.
         _spriteFont = RenveBex.Torque.Core.ResourceManager.Instance.LoadFont("data/fonts/" + FontName).Instance;

         string[] words = GetWords();

         RenderTarget2D ret;

         // One word occurs when Wrap is off, because GetWords then returns the whole text. It also
         // occurs when wrapped text has no space. Either way the text is drawn as one unwrapped
         // string.
         if (words.Length == 1)
         {
            ret = RenderNonWrappingText(words[0]);
         }
         else
         {
            float largestWidth, totalHeight;
            List<LineData> lines = RenderWordsToLines(words, out totalHeight, out largestWidth);
            ret = RenderLines(lines, largestWidth, totalHeight);
         }

         // Fitting is skipped only when both axes are AutoResize. Otherwise the text is copied
         // into a target sized from OriginalTextureSize, and the intermediate target is disposed
         // once that copy exists.
         if (WidthMode != EnumWidthMode.AutoResize || HeightMode != EnumHeightMode.AutoResize)
         {
            RenderTarget2D inter = ret;
            ret = ApplyTextFitting(inter);
            inter.Dispose();
         }

         return ret;
      }

      #endregion Public Methods

      #region helper methods

      /// <summary>
      /// Draws the text in a single pass, with no line breaking. The target size is clamped to the
      /// backbuffer, so text wider than the screen gets cut off rather than shrunk.
      /// </summary>
      private RenderTarget2D RenderNonWrappingText(string text)
      {
         Vector3 size = GetTextSize(text);

         // ensure that dimensions do not exceed backbuffer limitations
         if (size.X > GFXDevice.Instance.CurrentVideoMode.BackbufferWidth)
            size.X = GFXDevice.Instance.CurrentVideoMode.BackbufferWidth;

         if (size.Y > GFXDevice.Instance.CurrentVideoMode.BackbufferHeight)
            size.Y = GFXDevice.Instance.CurrentVideoMode.BackbufferHeight;

         RenderTarget2D textTexture = new RenderTarget2D(SwordFishGame.Instance.GraphicsDevice, (int)size.X, (int)size.Y, false, SurfaceFormat, DepthFormat.None);

         // ... and render the text
         TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(textTexture);
         TorqueEngineComponent.Instance.Game.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 0, 0);

         SwordFishGame.SpriteBatch.Begin();
         // size.Z holds the scale that makes the font match FontHeight.
         SwordFishGame.SpriteBatch.DrawString(_spriteFont, text, Vector2.Zero, Colour, 0, Vector2.Zero, size.Z, SpriteEffects.None, 0);
         SwordFishGame.SpriteBatch.End();

         TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(null);

         return textTexture;
      }

      /// <summary>
      /// Draws the rendered text into a target of the requested size, stretched and placed
      /// according to the width/height modes and the alignment.
      /// </summary>
      private RenderTarget2D ApplyTextFitting(Texture2D texture)
      {
         // create the target texture...
         int width = (int)OriginalTextureSize.X;
         int height = (int)OriginalTextureSize.Y;

         if (WidthMode == EnumWidthMode.AutoResize)
            width = texture.Width;

         else if (HeightMode == EnumHeightMode.AutoResize)
            height = texture.Height;

         // A zero size (for example, OriginalTextureSize never set) becomes 1, because a render
         // target needs positive dimensions.
         if (width == 0)
            width = 1;

         if (height == 0)
            height = 1;

         RenderTarget2D result = new RenderTarget2D( SwordFishGame.Instance.GraphicsDevice, width, height, false, SurfaceFormat, DepthFormat.None);

         // ... and render the text to it
         Vector2 leftRight = CalcLeftRightExtents(width, texture);
         Vector2 topBottom = CalcTopBottomExtents(height, texture);

         TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(result);
         TorqueEngineComponent.Instance.Game.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 0, 0);

         SwordFishGame.SpriteBatch.Begin();
         // The rectangle is (x offset, y offset, drawn width, drawn height). A negative offset or
         // a size larger than the target simply clips.
         SwordFishGame.SpriteBatch.Draw(texture, new Rectangle((int)leftRight.X, (int)topBottom.X, (int)leftRight.Y, (int)topBottom.Y), Color.White);
         SwordFishGame.SpriteBatch.End();

         TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(null);

         return result;
      }

      /// <summary>
      /// Returns (top offset, drawn height). Example: availableHeight 100 and drawn height 40 give
      /// (30, 40) when Centered, (60, 40) for Bottom and (0, 40) for Top.
      /// </summary>
      private Vector2 CalcTopBottomExtents(float availableHeight, Texture2D texture)
      {
         // get height

         float height;

         switch (HeightMode)
         {
            case EnumHeightMode.NoResize:
               height = texture.Height;
               break;

            // This mode only shrinks. A 30-pixel texture in 100 pixels stays 30, while a 150-pixel
            // texture is squashed to 100.
            case EnumHeightMode.SquashTextToFit:
               if (texture.Height > availableHeight)
               {
                  height = availableHeight;
               }
               else
               {
                  height = texture.Height;
               }
               break;

            case EnumHeightMode.ScaleTextToFit:
               height = availableHeight;
               break;

            case EnumHeightMode.AutoResize:
               height = texture.Height;
               break;

            default:
               height = availableHeight;
               break;
         }

         switch (VerticalAlign)
         {
            case EnumVerticalAlignment.Top:
               return new Vector2(0, height);
               
            case EnumVerticalAlignment.Bottom:
               return new Vector2(availableHeight - height, height);

            case EnumVerticalAlignment.Centered:
               return new Vector2(0.5f * (availableHeight - height), height);

            default:
               return Vector2.Zero;
         }
      }

      /// <summary>
      /// Returns (left offset, drawn width), worked out the same way as CalcTopBottomExtents but
      /// along the horizontal axis.
      /// </summary>
      private Vector2 CalcLeftRightExtents(float availableWidth, Texture2D texture)
      {
         // get width

         float width;

         switch (WidthMode)
         {
            case EnumWidthMode.NoResize:
               width = texture.Width;
               break;

            case EnumWidthMode.SquashTextToFit:
               if (texture.Width > availableWidth)
               {
                  width = availableWidth;
               }
               else
               {
                  width = texture.Width;
               }
               break;

            case EnumWidthMode.ScaleTextToFit:
               width = availableWidth;
               break;

            case EnumWidthMode.AutoResize:
               width = texture.Width;
               break;

            default:
               width = availableWidth;
               break;
         }

         switch (HorizontalAlign)
         {
            case EnumHorizontalAlignment.Left:
               return new Vector2(0, width);

            case EnumHorizontalAlignment.Right:
               return new Vector2(availableWidth - width, width);

            case EnumHorizontalAlignment.Centered:
               return new Vector2(0.5f * (availableWidth - width), width);

            default:
               return Vector2.Zero;
         }
      }

      /// <summary>
      /// Combines the word textures into one target, line by line. Each pooled texture is released
      /// right after it is drawn, so the lines cannot be drawn a second time.
      /// </summary>
      private RenderTarget2D RenderLines(List<LineData> lines, float largestWidth, float totalHeight)
      {

         if (largestWidth > GFXDevice.Instance.CurrentVideoMode.BackbufferWidth)
            largestWidth = GFXDevice.Instance.CurrentVideoMode.BackbufferWidth;

         if (totalHeight > GFXDevice.Instance.CurrentVideoMode.BackbufferHeight)
            totalHeight = GFXDevice.Instance.CurrentVideoMode.BackbufferHeight;

         // Kept at least 1 pixel each way, as in GetTextSize, for wrapped text with no words.
         if (largestWidth < 1)
            largestWidth = 1;

         if (totalHeight < 1)
            totalHeight = 1;

         RenderTarget2D combinedTexture = new RenderTarget2D(SwordFishGame.Instance.GraphicsDevice, (int)largestWidth, (int)totalHeight, false, SurfaceFormat, DepthFormat.None);

         TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(combinedTexture);
         TorqueEngineComponent.Instance.Game.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 0, 0);

         SwordFishGame.SpriteBatch.Begin();
         float yPos = 0;
         for (int i = 0; i < lines.Count; i++)
         {
            LineData line = lines[i];
            float xPos = CalcHorizontalStartPos(line.Width, largestWidth);

            for (int j = 0; j < line.Textures.Count; j++)
            {
               LogicalRenderTexture lrt = line.Textures[j];

               // Centres shorter pieces vertically within their line. For a line height of 20 and
               // a piece height of 16, the piece is drawn 2 pixels lower.
               float adjustedYPos = yPos + (line.Height - lrt.Height) * 0.5f;

               SwordFishGame.SpriteBatch.Draw(lrt.Texture, new Vector2(xPos, adjustedYPos), lrt.Region, Color.White);
               xPos += lrt.Width;

               LRTPool.Instance.ReleaseLRT(lrt);
            }

            // The spacing is added after every line, including the last one. totalHeight leaves it
            // out after the last line, so nothing beyond the last line is drawn outside the
            // target.
            yPos += (line.Height + LineSpacingAdjustment);
         }
         SwordFishGame.SpriteBatch.End();

         TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(null);

         return combinedTexture;
      }

      /// <summary>
      /// calculates the startigng position in the "lineWidth" using horizontal alignment and the largest width of all lines
      /// </summary>
      private float CalcHorizontalStartPos(float lineWidth, float largestWidth)
      {
         switch (HorizontalAlign)
         {
            case EnumHorizontalAlignment.Left:
               return 0;

            case EnumHorizontalAlignment.Right:
               return largestWidth - lineWidth;

            case EnumHorizontalAlignment.Centered:
               return .5f * (largestWidth - lineWidth);

            default:
               return 0;
         }
      }

      /// <summary>
      /// the determined words are sorted to lines. The size of the largest line (width) and the height of all lines (totalHeight) are returned with distinct lines
      /// </summary>
      private List<LineData> RenderWordsToLines(string[] words, out float totalHeight, out float largestWidth)
      {
         largestWidth = 0;
         totalHeight = 0;

         float maxTextureAllowedWidth = 0;

         // The line-break width is the target width unless the width auto-resizes. In either case
         // it never exceeds the backbuffer width.
         if (WidthMode != EnumWidthMode.AutoResize)
         {
            maxTextureAllowedWidth = OriginalTextureSize.X;
         }
         else
         {
            maxTextureAllowedWidth = GFXDevice.Instance.CurrentVideoMode.BackbufferWidth;
         }

         if (maxTextureAllowedWidth > GFXDevice.Instance.CurrentVideoMode.BackbufferWidth)
            maxTextureAllowedWidth = GFXDevice.Instance.CurrentVideoMode.BackbufferWidth;

         List<LineData> lines = new List<LineData>();

         LineData curLine = new LineData();

         for (int i = 0; i < words.Length; i++)
         {
            string word = words[i];

            // Consecutive spaces in the input produce empty entries, which are skipped so they do
            // not create extra space textures.
            if (word.Length == 0)
               continue;

            LogicalRenderTexture lrt = RenderNormalText(word);

            if (lrt != null)
            {
               if (curLine.Width + lrt.Width > maxTextureAllowedWidth && curLine.Textures.Count > 0)
               {
                  // remove the trailing space of the line...
                  LRTPool.Instance.ReleaseLRT(curLine.Textures[curLine.Textures.Count - 1]);
                  curLine.RemoveTexture(curLine.Textures.Count - 1);

                  // ... and put the finished line to the list...
                  lines.Add(curLine);

                  // ... add the line height to the total height...
                  totalHeight += (curLine.Height + LineSpacingAdjustment);

                  // and create a new line
                  curLine = new LineData();
               }

               curLine.AddTexture(lrt);

               // This is measured before the trailing space is added, so the space never counts
               // toward largestWidth.
               if (curLine.Width > largestWidth)
                  largestWidth = curLine.Width;

               // add space to the line
               curLine.AddTexture(RenderNormalText(" "));
            }
         }

         // put the last line to the list if necessary...
         if (curLine.Textures.Count > 0)
         {
            LRTPool.Instance.ReleaseLRT(curLine.Textures[curLine.Textures.Count - 1]);
            curLine.RemoveTexture(curLine.Textures.Count - 1);

            lines.Add(curLine);

            totalHeight += curLine.Height;

            if (curLine.Width > largestWidth)
               largestWidth = curLine.Width;
         }

         return lines;
      }

      private string[] GetWords()
      {
         string[] words;

         if (Wrap)
         {
            // Splitting happens only on ' '. "&nbsp" is replaced afterwards, so it shows as a
            // space but stays inside its word and never causes a break.
            words = TextValue.Split(' ');

            for (int i = 0; i < words.Length; i++)
            {
               words[i] = words[i].Replace("&nbsp", " ");
            }
         }
         else
         {
            words = new string[] { TextValue };
         }

         return words;
      }

      /// <summary>
      /// Returns (width, height, scale), where the scale brings the measured font height to
      /// FontHeight. Example: text measured at 40x20 with FontHeight 30 gives a scale of 1.5 and a
      /// size of 60x30. Both sides are kept at least 1 pixel so a render target can be created,
      /// including for empty text.
      /// </summary>
      private Vector3 GetTextSize(string text)
      {
         Vector2 size = _spriteFont.MeasureString(text);

         float scale = size.Y > 0 ? FontHeight / size.Y : 1;

         float width = size.X * scale;
         float height = size.Y * scale;

         if (width < 1)
            width = 1;

         if (height < 1)
            height = 1;

         return new Vector3(width, height, scale);
      }

      private LogicalRenderTexture RenderNormalText(string text)
      {
         Vector3 size = GetTextSize(text);

         // The texture comes from LRTPool and must later go back through ReleaseLRT. RenderLines
         // and RenderWordsToLines do that release.
         LogicalRenderTexture ret = LRTPool.Instance.AcquireLRT((int)size.X, (int)size.Y);

         TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(ret.RenderTarget);
         TorqueEngineComponent.Instance.Game.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 0, 0);

         SwordFishGame.SpriteBatch.Begin();
         SwordFishGame.SpriteBatch.DrawString(_spriteFont, text, Vector2.Zero, Colour, 0, Vector2.Zero, size.Z, SpriteEffects.None, 0);
         SwordFishGame.SpriteBatch.End();

         TorqueEngineComponent.Instance.Game.GraphicsDevice.SetRenderTarget(null);

         // Resolved only after the target has been unbound, so the drawn contents can be read.
         ret.ResolveTexture();

         return ret;
      }

      #endregion
   }
}
