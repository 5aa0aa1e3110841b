/*
 * Checks SoundManagerComponent by reading what it asks the sound system to play. Requests holds
 * category:cue pairs recorded by SoundManager.Instance, and the Music category's StopCount counts
 * stops. RequestsSince shows only the entries added after a remembered count, so earlier tests'
 * requests do not matter. The tests cover throttling of registered effects by their gap, playing
 * immediately, unregistering, and music that restarts only on a change of track or after a stop.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RenveBex.Torque.GameUtil;
using RenveBex.Torque.SFX;
using RenveBex.Torque.XNA;
using SwordFish.GameUtil;
using Xunit;

namespace SwordFish.Tests
{
    [Collection("Game")]
    public class SoundTests
    {
        private readonly GameFixture _fixture;

        public SoundTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        private static List<KeyValuePair<string, string>> Requests
        {
            get { return SoundManager.Instance.Requests; }
        }

        private static SFXCategory Music
        {
            get { return TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music"); }
        }

        private static string RequestsSince(int count)
        {
            return string.Join(" ", Requests.Skip(count).Select(r => r.Key + ":" + r.Value));
        }

        [Fact]
        public void SoundManagerThrottlesARegisteredEffectAndSwitchesMusic()
        {
            SoundManagerComponent sounds = null;
            int requests = 0, stops = 0;
            _fixture.Run(() =>
            {
                sounds = new SoundManagerComponent(_fixture.Game);
                _fixture.Game.Components.Add(sounds);
                sounds.RegisterSFX("hit", new Sfx("HitCue", "Effects", 0.01f));
                requests = Requests.Count;
                stops = Music.StopCount;
                // Two plays within one update give one request and an unknown name gives none.
                // Playing the track already playing neither stops nor requests it again, while
                // switching tracks stops the music once.
                sounds.PlaySFX("hit");
                sounds.PlaySFX("hit");
                sounds.PlaySFX("unknown");
            });
            try
            {
                _fixture.Frames(1);
                _fixture.Run(() =>
                {
                    sounds.PlayMusic("Title");
                    sounds.PlayMusic("Title");
                    Assert.Equal(stops, Music.StopCount);
                    sounds.PlayMusic("Level");
                    Assert.Equal(stops + 1, Music.StopCount);
                    Assert.Equal("Effects:HitCue Music:Title Music:Level", RequestsSince(requests));
                });
            }
            finally
            {
                _fixture.Run(() =>
                {
                    sounds.StopMusic();
                    _fixture.Game.Components.Remove(sounds);
                });
            }
        }

        [Fact]
        public void AnEffectPlaysAtOnceThenAgainOnlyAfterItsGapUnlessPlayedImmediately()
        {
            _fixture.Run(() =>
            {
                // Ticked by hand, one game dt (1/60 s) an update, against a gap of 0.03 s; the
                // first play comes in the first update.
                SoundManagerComponent sounds = new SoundManagerComponent(_fixture.Game);
                sounds.RegisterSFX("step", new Sfx("StepCue", "Effects", 0.03f));
                GameTime time = new GameTime();

                int requests = Requests.Count;
                List<bool> played = new List<bool>();
                // The steps pile up as 0, 1/60 and 2/60 s after the first play. The update at 1/60
                // is inside the 0.03 gap and plays nothing, the one at 2/60 (0.033) is past it and
                // plays, and the next is inside the new gap again.
                for (int i = 0; i < 4; i++)
                {
                    int before = Requests.Count;
                    sounds.PlaySFX("step");
                    sounds.Update(time);
                    played.Add(Requests.Count > before);
                }
                Assert.Equal(new[] { true, false, true, false }, played);

                // Playing immediately skips the gap, bringing the total to three requests.
                sounds.PlaySFXImmediately("step");
                Assert.Equal(requests + 3, Requests.Count);

                // Once unregistered, none of the three ways of playing the effect adds a request.
                sounds.UnregisterSFX("step");
                sounds.PlaySFX("step");
                sounds.PlaySFXImmediately("step");
                sounds.Update(time);
                Assert.Equal(requests + 3, Requests.Count);
            });
        }

        [Fact]
        public void StoppedMusicCanStartTheSameTrackAgain()
        {
            _fixture.Run(() =>
            {
                SoundManagerComponent sounds = new SoundManagerComponent(_fixture.Game);
                int requests = Requests.Count, stops = Music.StopCount;
                // Stopping with no music playing counts no stop. After each stop, the same track
                // plays again and is requested again.
                sounds.StopMusic();
                Assert.Equal(stops, Music.StopCount);

                sounds.PlayMusic("Title");
                sounds.StopMusic();
                sounds.PlayMusic("Title");
                sounds.StopMusic();
                Assert.Equal(stops + 2, Music.StopCount);
                Assert.Equal("Music:Title Music:Title", RequestsSince(requests));
            });
        }
    }
}
