/*
 * Checks that a component in the shared game's Components is updated once per frame and reads the
 * frame time from SwordFishGame.Instance.dt. The component is added and removed on the game thread
 * through Run, and the fixture's game only updates inside Frames, so the counts cover just the six
 * frames asked for.
 */
using Microsoft.Xna.Framework;
using SwordFish.GameUtil;
using Xunit;

namespace SwordFish.Tests
{
    [Collection("Game")]
    public class GameLoopTests
    {
        private readonly GameFixture _fixture;

        public GameLoopTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        private class CountingComponent : SwordFishXNAComponent
        {
            public int Updates;
            public float Seconds;

            public CountingComponent(Game game) : base(game)
            {
            }

            protected override void ProcessUpdate(GameTime gameTime)
            {
                base.ProcessUpdate(gameTime);
                Updates++;
                Seconds += SwordFishGame.Instance.dt;
            }
        }

        [Fact]
        public void GameTicksItsComponentsWithDt()
        {
            CountingComponent component = _fixture.Run(() =>
            {
                CountingComponent c = new CountingComponent(_fixture.Game);
                _fixture.Game.Components.Add(c);
                return c;
            });
            _fixture.Frames(6);
            _fixture.Run(() => _fixture.Game.Components.Remove(component));

            Assert.Equal(6, component.Updates);
            // Six frames of 1/60 s each sum to 0.1 s, compared here to three decimal places.
            Assert.Equal(0.1f, component.Seconds, 3);
        }
    }
}
