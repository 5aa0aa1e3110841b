/*
 * Tests text rendering on sprites by showing real scene XML on the canvas and reading back the
 * rendered textures. ShownScene.Frame writes the objects to a temporary scene file and loads it on
 * the game thread. It attaches them to a scene graph and to a camera sized to the back buffer,
 * advances one frame so the text components draw, runs a read callback on the game thread, and
 * then disposes everything. Ink reduces a texture to the bounding box of pixels that pass a colour
 * test. The tests compare these boxes, together with texture and sprite sizes, against the font
 * heights, alignments and fitting modes set in the XML.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.Core;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Materials;
using RenveBex.Torque.T2D;
using SwordFish.GameUtil;
using SwordFish.Text;
using Xunit;

namespace SwordFish.Tests
{
    /// <summary>
    /// A scene file's objects in a scene view of their own on the canvas, its camera showing the
    /// back buffer's pixels one to one, so sizes in the file are texture pixels. Made and disposed
    /// on the game thread.
    /// </summary>
    internal sealed class ShownScene : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form gives each scene its own temporary file, so scenes never load one
        /// another's files. Dispose deletes it.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "t4-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// Holds the scene graph and sits under the object database's root folder. Dispose marks it
        /// for delete.
        /// </summary>
        private readonly TorqueFolder _folder = new TorqueFolder();
        private readonly GUISceneview _view = new GUISceneview();
        private readonly TorqueSceneData _data;

        public ShownScene(string objectsXml)
        {
            PresentationParameters pp = SwordFishGame.Instance.GraphicsDevice.PresentationParameters;
            T2DSceneGraph graph = new T2DSceneGraph();
            graph.Folder = _folder;
            _folder.Folder = TorqueObjectDatabase.Instance.RootFolder;
            T2DSceneCamera camera = new T2DSceneCamera();
            // An extent equal to the back buffer's size maps one world unit to one pixel.
            camera.Extent = new Vector2(pp.BackBufferWidth, pp.BackBufferHeight);
            camera.SceneGraph = graph;
            // A static value shared by every ShownScene. It is set here and cleared in Dispose.
            CameraAndScreenDimensions.Camera = camera;

            // The caller's objects are wrapped in a Scene root element so the loader gets one
            // document.
            File.WriteAllText(_file, "<Scene>" + objectsXml + "</Scene>");
            _data = SwordFishGame.Instance.SceneLoader.Load(_file);
            // Only T2DSceneObjects are put on the graph. Other loaded objects are not attached.
            foreach (T2DSceneObject obj in _data.Objects.OfType<T2DSceneObject>())
                obj.SceneGraph = graph;
            _view.Camera = camera;
            // Placing the view in the canvas is what gets it drawn on the next frame.
            _view.Folder = GUICanvas.Instance;
        }

        public T2DStaticSprite Sprite(string name)
        {
            // First throws InvalidOperationException if no static sprite has that name.
            return _data.Objects.OfType<T2DStaticSprite>().First(s => s.Name == name);
        }

        public Texture2D Texture(string name)
        {
            // Reads the texture through the sprite's material taken as a SimpleMaterial. A
            // material of another type makes the cast give null, and the Texture access then
            // throws NullReferenceException.
            return (Sprite(name).Material as SimpleMaterial).Texture.Instance as Texture2D;
        }

        public void Dispose()
        {
            SwordFishGame.Instance.SceneLoader.Unload(_file);
            _view.MarkForDelete = true;
            _folder.MarkForDelete = true;
            CameraAndScreenDimensions.Camera = null;
            File.Delete(_file);
        }

        /// <summary>
        /// Shows the objects for one frame, then reads what the test needs.
        /// </summary>
        public static T Frame<T>(GameFixture fixture, string objectsXml, Func<ShownScene, T> read)
        {
            // Construction, reading and disposal each run inside fixture.Run. The finally block
            // disposes the scene even when the read callback or an assertion inside it throws.
            ShownScene scene = fixture.Run(() => new ShownScene(objectsXml));
            try
            {
                fixture.Frames(1);
                return fixture.Run(() => read(scene));
            }
            finally
            {
                fixture.Run(scene.Dispose);
            }
        }

        /// <summary>
        /// Writes a w x h image of one colour (once per run) and gives its path.
        /// </summary>
        public static string Png(Color colour, int w, int h)
        {
            // CreateDirectory returns the existing folder when it is already there.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "swordfish-t4")).FullName;
            // The name is built from the colour's packed value as eight hex digits plus the size,
            // so the same colour and size always map to the same path.
            string path = Path.Combine(dir, colour.PackedValue.ToString("X8") + "-" + w + "x" + h + ".png");
            using (Texture2D texture = new Texture2D(SwordFishGame.Instance.GraphicsDevice, w, h))
            using (FileStream stream = File.Create(path))
            {
                // The image is filled with w * h copies of the one colour.
                texture.SetData(Enumerable.Repeat(colour, w * h).ToArray());
                texture.SaveAsPng(stream, w, h);
            }
            return path;
        }

        public static Color[] Pixels(Texture2D texture)
        {
            // Width * Height is exactly the element count GetData needs for the whole texture.
            Color[] pixels = new Color[texture.Width * texture.Height];
            texture.GetData(pixels);
            return pixels;
        }

        /// <summary>
        /// The box around the pixels that pass the test, in the rows from top to bottom (exclusive).
        /// </summary>
        public static Rectangle Ink(Texture2D texture, Func<Color, bool> isInk, int top = 0, int bottom = int.MaxValue)
        {
            Color[] pixels = Pixels(texture);
            // The sentinels stay as they are when no pixel passes. The check on right below relies
            // on this.
            int left = int.MaxValue, right = -1, first = int.MaxValue, last = -1;
            // Rows are clamped to the texture's height, so the default bottom of int.MaxValue
            // means down to the last row.
            for (int y = top; y < Math.Min(bottom, texture.Height); y++)
            {
                for (int x = 0; x < texture.Width; x++)
                {
                    if (!isInk(pixels[y * texture.Width + x]))
                        continue;
                    left = Math.Min(left, x);
                    // Right and last are exclusive. For example, ink at x 3 to 5 in row 2 alone
                    // gives left 3, right 6, first 2 and last 3, which is Rectangle(3, 2, 3, 1).
                    right = Math.Max(right, x + 1);
                    first = Math.Min(first, y);
                    last = Math.Max(last, y + 1);
                }
            }
            // No ink gives Rectangle.Empty, whose size is zero.
            return right < 0 ? Rectangle.Empty : new Rectangle(left, first, right - left, last - first);
        }
    }

    [Collection("Game")]
    public class TextTests
    {
        private readonly GameFixture _fixture;

        public TextTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        private static bool Opaque(Color c)
        {
            // Only pixels more than half opaque count, so faint anti-aliased edges do not widen
            // the ink box.
            return c.A > 128;
        }

        /// <summary>
        /// Builds XML for a static sprite named "Label" with one text component holding the text,
        /// the DejaVuSans font and extra settings XML. The size is the sprite's starting size.
        /// </summary>
        private static string Label(string size, string text, string settings, string component = "TextComponent")
        {
            return "<T2DStaticSprite name='Label'><Size>" + size + "</Size>" +
                "<Components><" + component + "><TextValue>" + text + "</TextValue>" +
                "<SpriteFontName>DejaVuSans</SpriteFontName>" + settings + "</" + component + "></Components>" +
                "</T2DStaticSprite>";
        }

        [Fact]
        public void TextComponentRendersItsTextAndSizesItsSpriteToIt()
        {
            // The starting size of 10 x 10 is smaller than the text. The assertions show that the
            // sprite takes the texture's size instead.
            string xml = Label("10 10", "Hello", "<FontHeight>40</FontHeight>");
            var seen = ShownScene.Frame(_fixture, xml, scene =>
            {
                Texture2D texture = scene.Texture("Label");
                return new
                {
                    Texture = new Vector2(texture.Width, texture.Height),
                    Sprite = scene.Sprite("Label").Size,
                    Ink = ShownScene.Ink(texture, c => c.R > 200 && c.G > 200 && c.B > 200 && c.A > 200),
                };
            });

            // The texture is exactly the 40-pixel font height tall. Its width for "Hello" lies
            // between 60 and 140.
            Assert.Equal(40, seen.Texture.Y);
            Assert.InRange(seen.Texture.X, 60, 140);
            Assert.Equal(seen.Texture, seen.Sprite);
            // The near-white ink fills the texture's width to within 10 pixels and 20 to 40 of its
            // rows.
            Assert.InRange(seen.Ink.Width, seen.Texture.X - 10, seen.Texture.X);
            Assert.InRange(seen.Ink.Height, 20, 40);
        }

        [Fact]
        public void WrappingBreaksLinesToTheSpriteWidthAndAlignsEachLine()
        {
            // Lines of 20 pixels with 4 between them; each line is right-aligned within 120. The
            // second text is drawn into the render targets the pool got back from the first.
            string settings = "<FontHeight>20</FontHeight><LineSpacingAdjustment>4</LineSpacingAdjustment>" +
                "<Wrap>1</Wrap><WidthMode>NoResize</WidthMode><HorizontalAlign>Right</HorizontalAlign>";
            foreach (string text in new[] { "one two three four five six", "seventeen eighteen" })
            {
                var seen = ShownScene.Frame(_fixture, Label("120 20", text, settings), scene =>
                {
                    Texture2D texture = scene.Texture("Label");
                    // A text of n lines is 24n - 4 pixels tall, so adding 4 and dividing by 24
                    // gives n. For example, 3 lines make a height of 68, and (68 + 4) / 24 = 3.
                    int lines = (texture.Height + 4) / 24;
                    return new
                    {
                        Size = new Vector2(texture.Width, texture.Height),
                        Sprite = scene.Sprite("Label").Size,
                        Lines = lines,
                        Ink = Enumerable.Range(0, lines).Select(i => ShownScene.Ink(texture, Opaque, i * 24, i * 24 + 20)).ToArray(),
                    };
                });

                // NoResize keeps the width at 120, while the height follows the number of lines.
                Assert.Equal(new Vector2(120, seen.Lines * 24 - 4), seen.Size);
                Assert.Equal(seen.Size, seen.Sprite);
                Assert.InRange(seen.Lines, 2, 5);
                for (int i = 0; i < seen.Lines; i++)
                {
                    // Every line has a tall letter, whose top is 3 pixels into the line.
                    Assert.InRange(seen.Ink[i].Top - i * 24, 2, 5);
                    // Right alignment puts the end of every line's ink within 5 pixels of the
                    // 120-pixel edge.
                    Assert.InRange(seen.Ink[i].Right, 115, 120);
                }
            }
        }

        [Theory]
        [InlineData(TextRenderer.EnumHorizontalAlignment.Left, TextRenderer.EnumVerticalAlignment.Top)]
        [InlineData(TextRenderer.EnumHorizontalAlignment.Centered, TextRenderer.EnumVerticalAlignment.Centered)]
        [InlineData(TextRenderer.EnumHorizontalAlignment.Right, TextRenderer.EnumVerticalAlignment.Bottom)]
        public void TextIsPlacedByItsAlignmentInAFixedSizeSprite(TextRenderer.EnumHorizontalAlignment h, TextRenderer.EnumVerticalAlignment v)
        {
            string settings = "<FontHeight>20</FontHeight><WidthMode>NoResize</WidthMode><HeightMode>NoResize</HeightMode>" +
                "<HorizontalAlign>" + h + "</HorizontalAlign><VerticalAlign>" + v + "</VerticalAlign>";
            var seen = ShownScene.Frame(_fixture, Label("200 60", "Hi", settings), scene =>
            {
                Texture2D texture = scene.Texture("Label");
                return new { Size = new Vector2(texture.Width, texture.Height), Ink = ShownScene.Ink(texture, Opaque) };
            });

            // The 20-pixel line sits in the top, middle or bottom third; "Hi" is about 20 wide.
            int lineTop = v == TextRenderer.EnumVerticalAlignment.Top ? 0 : v == TextRenderer.EnumVerticalAlignment.Bottom ? 40 : 20;
            // Both NoResize modes keep the texture at the sprite's 200 x 60.
            Assert.Equal(new Vector2(200, 60), seen.Size);
            Assert.InRange(seen.Ink.Top - lineTop, 0, 8);
            Assert.InRange(seen.Ink.Bottom - lineTop, 12, 20);
            // Left expects 0. Right expects 200 minus the ink width. Centered expects 100 minus
            // half of it, so an ink width of 20 gives 90.
            int expectedLeft = h == TextRenderer.EnumHorizontalAlignment.Left ? 0
                : h == TextRenderer.EnumHorizontalAlignment.Right ? 200 - seen.Ink.Width : 100 - seen.Ink.Width / 2;
            Assert.InRange(seen.Ink.Left - expectedLeft, -3, 3);
        }

        [Theory]
        [InlineData("NoResize", "Hi", 20, false)]
        [InlineData("SquashTextToFit", "Hi", 20, false)]
        [InlineData("SquashTextToFit", "Hello", 100, true)]
        [InlineData("ScaleTextToFit", "Hi", 20, true)]
        public void FittingModesShrinkOrStretchTheTextToTheSprite(string mode, string text, int fontHeight, bool fills)
        {
            // The same mode is applied to both the width and the height.
            string settings = "<FontHeight>" + fontHeight + "</FontHeight><WidthMode>" + mode + "</WidthMode><HeightMode>" + mode + "</HeightMode>";
            var seen = ShownScene.Frame(_fixture, Label("200 60", text, settings), scene =>
            {
                Texture2D texture = scene.Texture("Label");
                return new { Size = new Vector2(texture.Width, texture.Height), Ink = ShownScene.Ink(texture, Opaque) };
            });

            Assert.Equal(new Vector2(200, 60), seen.Size);
            // The filling cases are "Hello" at 100 pixels squashed into 60 rows and "Hi" at 20
            // pixels scaled up. The other cases leave "Hi" at its natural size.
            if (fills)
            {
                // All of the text is seen, stretched across the sprite: a clipped text would touch
                // the right, top and bottom edges.
                Assert.InRange(seen.Ink.Right, 160, 199);
                Assert.InRange(seen.Ink.Top, 2, 20);
                Assert.InRange(seen.Ink.Bottom, 35, 56);
            }
            else
            {
                // Unchanged text keeps the ink of a 20-pixel "Hi": 10 to 30 wide and 10 to 20
                // tall.
                Assert.InRange(seen.Ink.Width, 10, 30);
                Assert.InRange(seen.Ink.Height, 10, 20);
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void TextHasItsColour(int wrap)
        {
            // ColourRGBA has four parts from 0 to 1. Here 0, 0.5, 1 and 1 are expected to become
            // the bytes 0, about 128 (0.5 * 255 is 127.5), 255 and 255.
            string settings = "<FontHeight>40</FontHeight><ColourRGBA>0 0.5 1 1</ColourRGBA><Wrap>" + wrap + "</Wrap>" +
                "<WidthMode>NoResize</WidthMode>";
            Color brightest = ShownScene.Frame(_fixture, Label("300 40", "Hi there", settings), scene =>
                ShownScene.Pixels(scene.Texture("Label")).OrderByDescending(c => c.A).First());

            Assert.Equal(0, brightest.R);
            Assert.InRange(brightest.G, 124, 131);
            Assert.Equal(255, brightest.B);
            Assert.Equal(255, brightest.A);
        }

        [Theory]
        [InlineData(0, "")]
        [InlineData(1, "   ")]
        public void EmptyTextAndWrappedBlankTextRenderAnEmptyTexture(int wrap, string text)
        {
            string settings = "<FontHeight>20</FontHeight><Wrap>" + wrap + "</Wrap><WidthMode>NoResize</WidthMode>";
            // The scene starts with "Hi" so the label has a texture. The text is then replaced
            // with the empty or blank value.
            ShownScene scene = _fixture.Run(() => new ShownScene(Label("40 20", "Hi", settings)));
            try
            {
                _fixture.Run(() => scene.Sprite("Label").Components.FindComponent<TextComponent>().TextValue = text);
                _fixture.Frames(1);
                Color[] pixels = _fixture.Run(() => ShownScene.Pixels(scene.Texture("Label")));
                // The texture must still have pixels after the change, and every one of them must
                // be fully transparent.
                Assert.NotEmpty(pixels);
                Assert.All(pixels, c => Assert.Equal(0, c.A));
            }
            finally
            {
                _fixture.Run(scene.Dispose);
            }
        }

        [Fact]
        public void ImageTextDrawsTheTextOverTheSpriteImageLoweredByTheOffset()
        {
            string background = _fixture.Run(() => ShownScene.Png(Color.Blue, 4, 4));
            Func<int, string> xml = offset => Label("100 40", "Hi",
                "<FontHeight>20</FontHeight><ColourRGBA>1 0 0 1</ColourRGBA><WidthMode>NoResize</WidthMode>" +
                "<HeightMode>NoResize</HeightMode><VerticalOffset>" + offset + "</VerticalOffset>", "ImageTextComponent")
                .Replace("<Components>", "<Material><SimpleMaterial><TextureFilename>" + background +
                    "</TextureFilename></SimpleMaterial></Material><Components>");
            Func<ShownScene, Tuple<Color, Rectangle>> read = scene =>
            {
                Texture2D texture = scene.Texture("Label");
                // Pixel 0 is the top-left corner. The second value is the box of strongly red
                // pixels, which is the text.
                return Tuple.Create(ShownScene.Pixels(texture)[0], ShownScene.Ink(texture, c => c.R > 200 && c.B < 50));
            };

            var plain = ShownScene.Frame(_fixture, xml(0), read);
            var lowered = ShownScene.Frame(_fixture, xml(10), read);

            // The top-left corner stays the background blue. An offset of 10 moves the red ink
            // down by exactly 10 pixels and does not move it sideways.
            Assert.Equal(Color.Blue, plain.Item1);
            Assert.InRange(plain.Item2.Height, 10, 20);
            Assert.Equal(plain.Item2.Top + 10, lowered.Item2.Top);
            Assert.Equal(plain.Item2.Left, lowered.Item2.Left);
        }

        [Fact]
        public void ChangedTextIsRenderedAgainUntilTheSpriteIsDeleted()
        {
            ShownScene scene = _fixture.Run(() => new ShownScene(Label("10 10", "Hi", "<FontHeight>20</FontHeight>")));
            try
            {
                _fixture.Frames(1);
                TextComponent text = _fixture.Run(() => scene.Sprite("Label").Components.FindComponent<TextComponent>());
                float before = _fixture.Run(() => scene.Sprite("Label").Size.X);
                _fixture.Run(() => text.TextValue = "Hi Hi Hi");
                _fixture.Frames(1);
                float after = _fixture.Run(() => scene.Sprite("Label").Size.X);
                // "Hi Hi Hi" holds three copies of "Hi" plus two spaces, so the sprite's width
                // grows by between 2.5 and 4 times.
                Assert.InRange(after, 2.5f * before, 4 * before);

                // The sprite is marked for delete and its text is changed within the same call.
                // After the next frame the material's texture is null rather than holding "Gone".
                TextMaterial material = _fixture.Run(() =>
                {
                    TextMaterial m = scene.Sprite("Label").Material as TextMaterial;
                    scene.Sprite("Label").MarkForDelete = true;
                    m.TextValue = "Gone";
                    return m;
                });
                _fixture.Frames(1);
                Assert.True(_fixture.Run(() => material.Texture.IsNull));
            }
            finally
            {
                _fixture.Run(scene.Dispose);
            }
        }
    }
}
