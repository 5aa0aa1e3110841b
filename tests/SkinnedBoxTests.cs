/*
 * Checks that SkinnedBoxComponent builds a sprite's texture from nine single-coloured pieces. Box
 * generates a PNG and a SimpleMaterial for each piece, and names each one in the component's
 * texture slots. Expected works out the colour every pixel should have from the piece sizes. Both
 * tests render a frame and compare the sprite's texture pixel by pixel, first as built and then
 * after the centre piece or the size is changed.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.Materials;
using SwordFish.Graphics;
using Xunit;

namespace SwordFish.Tests
{
    [Collection("Game")]
    public class SkinnedBoxTests
    {
        private readonly GameFixture _fixture;

        // The nine pieces by row and column, each one colour. The left column is 4 pixels wide
        // and the right 5, the top row 3 high and the bottom 2; the corners and the centre are
        // 1 x 1 images stretched to their place.
        private static readonly string[,] Pieces =
        {
            { "TopLeft", "Top", "TopRight" },
            { "Left", "Center", "Right" },
            { "BottomLeft", "Bottom", "BottomRight" },
        };
        private static readonly Color[,] Colours =
        {
            { Color.Red, Color.Lime, Color.Blue },
            { Color.Yellow, Color.White, Color.Cyan },
            { Color.Magenta, new Color(255, 128, 0), new Color(128, 0, 255) },
        };
        /// <summary>
        /// Piece sizes by column and by row. The top piece is therefore a 1 x 3 image and the right
        /// piece a 5 x 1 image, each stretched along the box.
        /// </summary>
        private static readonly int[] Columns = { 4, 1, 5 };
        private static readonly int[] Rows = { 3, 1, 2 };

        public SkinnedBoxTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        private string Box()
        {
            string materials = "", textures = "";
            for (int row = 0; row < 3; row++)
            {
                for (int column = 0; column < 3; column++)
                {
                    string name = Pieces[row, column];
                    Color colour = Colours[row, column];
                    // Only the centre has both indices equal to 1; it is not a corner but still
                    // comes out 1 x 1 because Columns[1] and Rows[1] are 1.
                    bool corner = row != 1 && column != 1;
                    int w = corner ? 1 : Columns[column], h = corner ? 1 : Rows[row];
                    string png = _fixture.Run(() => ShownScene.Png(colour, w, h));
                    materials += "<SimpleMaterial name='" + name + "'><TextureFilename>" + png + "</TextureFilename></SimpleMaterial>";
                    textures += "<" + name + "Texture>" + name + "</" + name + "Texture>";
                }
            }
            return materials + "<T2DStaticSprite name='Box'><Size>40 30</Size><Components><SkinnedBoxComponent>" +
                textures + "</SkinnedBoxComponent></Components></T2DStaticSprite>";
        }

        /// <summary>
        /// The colour each pixel of a w x h box (40 x 30 as the file makes it) should have, with
        /// the given centre.
        /// </summary>
        private static Color[] Expected(Color center, int w = 40, int h = 30)
        {
            return Enumerable.Range(0, w * h).Select(i =>
            {
                int x = i % w, y = i / w;
                // For 40 x 30, pixels x 0 to 3 take the left column, x 35 to 39 the right, y 0 to
                // 2 the top row and y 28 to 29 the bottom row. For 24 x 12, the right column
                // starts at x 19 and the bottom row at y 10.
                int column = x < 4 ? 0 : x >= w - 5 ? 2 : 1;
                int row = y < 3 ? 0 : y >= h - 2 ? 2 : 1;
                return row == 1 && column == 1 ? center : Colours[row, column];
            }).ToArray();
        }

        [Fact]
        public void SkinnedBoxComposesTheNinePiecesWhereTheyBelong()
        {
            Color[] pixels = ShownScene.Frame(_fixture, Box(), scene =>
            {
                Texture2D texture = scene.Texture("Box");
                Assert.Equal(new Point(40, 30), new Point(texture.Width, texture.Height));
                return ShownScene.Pixels(texture);
            });

            Assert.Equal(Expected(Color.White), pixels);
        }

        [Fact]
        public void ChangingAPieceOrTheSizeComposesTheBoxAgain()
        {
            string xml = Box();
            string green = _fixture.Run(() => ShownScene.Png(Color.Green, 1, 1));
            ShownScene scene = _fixture.Run(() => new ShownScene(xml));
            try
            {
                _fixture.Frames(1);
                _fixture.Run(() =>
                {
                    SimpleMaterial center = new SimpleMaterial();
                    center.TextureFilename = green;
                    // Replacing one piece must rebuild the box on the next frame. Only the centre
                    // colour changes, and the edges stay as they were.
                    scene.Sprite("Box").Components.FindComponent<SkinnedBoxComponent>().CenterTexture = center;
                });
                _fixture.Frames(1);

                Assert.Equal(Expected(Color.Green), _fixture.Run(() => ShownScene.Pixels(scene.Texture("Box"))));

                // Resizing the material rebuilds the box at 24 x 12 with the same fixed border
                // widths.
                _fixture.Run(() => ((SkinnedBoxMaterial)scene.Sprite("Box").Material).Size = new Vector2(24, 12));
                _fixture.Frames(1);
                Assert.Equal(Expected(Color.Green, 24, 12), _fixture.Run(() => ShownScene.Pixels(scene.Texture("Box"))));
            }
            finally
            {
                // Disposed in the finally, inside _fixture.Run, so a failed assertion does not
                // leave the scene loaded for later tests.
                _fixture.Run(scene.Dispose);
            }
        }
    }
}
