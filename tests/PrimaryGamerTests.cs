/*
 * Tests a primary gamer that signs in through LIVE, using the LiveSession helper. LiveSession
 * points the gamertag and storage environment variables at a chosen profile and a fresh temp
 * folder, then installs a new PrimaryGamerLIVE, and a StorageLIVE if asked for, on SwordFishGame.
 * Dispose clears all of this so the next test in the shared "Game" collection starts signed out.
 * The tests cover sign-in from the start detector, a missing sign-in handled as a guest or by
 * asking again, sign-out notification, and pausing when a pad disconnects. FramesUntil runs frames
 * until a callback has fired, since sign-in completes over several frames.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using SwordFish.GameUtil;
using Xunit;

namespace SwordFish.Tests
{
    /// <summary>
    /// A PrimaryGamerLIVE (and a StorageLIVE if asked) given to the game, with the sign-in profile
    /// and the storage folder (a new temp folder) set in the environment. Dispose kills the tasks
    /// they left, signs everyone out, removes them and puts the environment back.
    /// </summary>
    internal sealed class LiveSession : IDisposable
    {
        private readonly GameFixture _fixture;
        /// <summary>
        /// Both old values are read when the session is created and written back at the end of
        /// Dispose, including null when a variable was unset.
        /// </summary>
        private readonly string _oldGamertag = Environment.GetEnvironmentVariable("SWORDFISH_GAMERTAG");
        private readonly string _oldStorage = Environment.GetEnvironmentVariable("SWORDFISH_STORAGE");
        /// <summary>
        /// A new folder name for each session, so a test never sees save data left by an earlier
        /// one.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "t3-storage-" + Guid.NewGuid().ToString("N"));
        public PrimaryGamerLIVE Gamer;
        public StorageLIVE Storage;

        public LiveSession(GameFixture fixture, string gamertag, bool withStorage)
        {
            _fixture = fixture;
            // Set before the gamer and storage are created inside _fixture.Run.
            // ForceAsksAgainUntilAGamerSignsIn later changes the gamertag variable mid-test to let
            // a sign-in succeed.
            Environment.SetEnvironmentVariable("SWORDFISH_GAMERTAG", gamertag);
            Environment.SetEnvironmentVariable("SWORDFISH_STORAGE", Root);
            fixture.Run(() =>
            {
                Gamer = new PrimaryGamerLIVE(fixture.Game);
                SwordFishGame.PrimaryGamer = Gamer;
                if (withStorage)
                {
                    Storage = new StorageLIVE(fixture.Game);
                    Storage.GlobalDataPath = "Game";
                    SwordFishGame.Storage = Storage;
                }
            });
        }

        /// <summary>
        /// Lets frames run until the condition holds (at most 5 s of frames).
        /// </summary>
        public void FramesUntil(Func<bool> condition)
        {
            // At most 300 single frames. The assertion re-evaluates the condition, so a condition
            // that became true and then false again still fails.
            for (int i = 0; i < 300 && !_fixture.Run(condition); i++)
                _fixture.Frames(1);
            Assert.True(_fixture.Run(condition));
        }

        public void Dispose()
        {
            _fixture.Run(() =>
            {
                // Stops any tasks the gamer or storage left queued, so none of them runs during a
                // later test.
                SwordFishGame.AsyncTasks.KillAllTasks(AsyncTaskManager.DEFAULT_TASKLIST, true);
                SwordFishGame.PrimaryGamer = null;
                SwordFishGame.Storage = null;
                foreach (SignedInGamer gamer in Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.ToArray())
                    gamer.SignOut();
                if (Storage != null)
                    Storage.SelectStorageDeviceOnDeviceRemoved = false;
            });
            // Waits outside _fixture.Run, for at most about 100 x 10 ms, for any Guide box to
            // close before the folder is removed.
            for (int i = 0; i < 100 && Guide.IsVisible; i++)
                System.Threading.Thread.Sleep(10);
            // Root is checked both as a file and as a folder, and whichever exists is removed
            // along with its contents.
            if (File.Exists(Root))
                File.Delete(Root);
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            // The storage sees its device go now, so it never acts on a later test's device change.
            if (Storage != null)
                _fixture.Run(() => Storage.IsValid);
            // Restoring last means the variables still point at this session while its gamer and
            // storage are torn down.
            Environment.SetEnvironmentVariable("SWORDFISH_GAMERTAG", _oldGamertag);
            Environment.SetEnvironmentVariable("SWORDFISH_STORAGE", _oldStorage);
        }
    }

    [Collection("Game")]
    public class PrimaryGamerTests
    {
        private readonly GameFixture _fixture;

        public PrimaryGamerTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void EnterOnTheDetectorSignsInThePrimaryGamerThenStarts()
        {
            string file = Path.Combine(Path.GetTempPath(), "t3-detector-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<Scene><T2DSceneObject name='t3Start'><Components>" +
                "<ActiveGamepadDetector><Enabled>1</Enabled></ActiveGamepadDetector></Components></T2DSceneObject></Scene>");
            int starts = 0;
            // Starts at Four, so reading One afterwards shows that the callback itself set it.
            PlayerIndex started = PlayerIndex.Four;
            using (LiveSession session = new LiveSession(_fixture, "Ann", false))
            {
                _fixture.Run(() =>
                {
                    _fixture.Game.SceneLoader.Load(file);
                    T2DSceneObject owner = TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("t3Start");
                    Assert.False(owner.Visible);
                    owner.Components.FindComponent<ActiveGamepadDetector>().OnStartButtonPressed = index =>
                    {
                        starts++;
                        started = index;
                    };
                });
                try
                {
                    RealInput.Key(_fixture, Keys.Enter, true);
                    // Enter seen while the Guide shows a box is left for when the box has gone.
                    _fixture.Run(() =>
                    {
                        // The detector is ticked by hand with a 1/60 s step while the box is up.
                        // starts stays 0 here, and FramesUntil then waits for the box to go and
                        // the held Enter to be handled.
                        Guide.BeginShowMessageBox("t3", "", new[] { "OK" }, 0, MessageBoxIcon.Warning, null, null);
                        TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("t3Start").Components
                            .FindComponent<ActiveGamepadDetector>().ProcessTick(null, 1f / 60);
                        Assert.True(Guide.IsVisible);
                    });
                    Assert.Equal(0, starts);
                    session.FramesUntil(() => starts > 0);
                    _fixture.Frames(3);
                }
                finally
                {
                    RealInput.Key(_fixture, Keys.Enter, false);
                    _fixture.Run(() => _fixture.Game.SceneLoader.Unload(file));
                    File.Delete(file);
                }
                Assert.Equal(1, starts);
                // Enter is reported as PlayerIndex.One, and the gamer signs in as the gamertag set
                // in the environment.
                Assert.Equal(PlayerIndex.One, started);
                Assert.Equal("Ann", _fixture.Run(() => session.Gamer.GamerTag));
            }
        }

        [Theory]
        [InlineData(PrimaryGamerLIVE.EnumGamerNotSignedInAction.None)]
        [InlineData(PrimaryGamerLIVE.EnumGamerNotSignedInAction.Warn)]
        public void NoneAndWarnLetPlayGoOnAsAGuestWhenNobodySignsIn(PrimaryGamerLIVE.EnumGamerNotSignedInAction action)
        {
            // A null gamertag means nobody can sign in. Both None and Warn still call back with
            // the pad given, unpaused, with an anonymous Guest that cannot access storage.
            using (LiveSession session = new LiveSession(_fixture, null, false))
            {
                PlayerIndex? started = null;
                bool pausedAtStart = true;
                _fixture.Run(() =>
                {
                    session.Gamer.GamerNotSignedInAction = action;
                    session.Gamer.SetGamepad(PlayerIndex.Two, index =>
                    {
                        started = index;
                        pausedAtStart = session.Gamer.Paused;
                    });
                });
                session.FramesUntil(() => started != null);
                Assert.Equal(PlayerIndex.Two, started);
                Assert.False(pausedAtStart);
                _fixture.Run(() =>
                {
                    Assert.True(session.Gamer.IsAnonymous);
                    Assert.Equal("Guest", session.Gamer.GamerTag);
                    Assert.False(session.Gamer.CanAccessStorage);
                });
            }
        }

        [Fact]
        public void ForceAsksAgainUntilAGamerSignsIn()
        {
            using (LiveSession session = new LiveSession(_fixture, null, false))
            {
                bool? pausedAtStart = null;
                // GamerNotSignedInAction is left as constructed. Twenty frames with nobody signed
                // in give no callback and leave the gamer paused, and setting the gamertag lets
                // the next attempt succeed.
                _fixture.Run(() => session.Gamer.SetGamepad(PlayerIndex.One, index => pausedAtStart = session.Gamer.Paused));
                _fixture.Frames(20);
                Assert.Null(pausedAtStart);
                Assert.True(_fixture.Run(() => session.Gamer.Paused));

                Environment.SetEnvironmentVariable("SWORDFISH_GAMERTAG", "Ann");
                session.FramesUntil(() => pausedAtStart != null);
                Assert.False(pausedAtStart);
                Assert.Equal("Ann", _fixture.Run(() => session.Gamer.GamerTag));
            }
        }

        [Fact]
        public void SigningOutThePrimaryGamerTellsTheGame()
        {
            // A tag of its own: gamers of earlier tests' components still hear every sign-out.
            string gamertag = "t3-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (LiveSession session = new LiveSession(_fixture, gamertag, false))
            {
                _fixture.Run(() =>
                {
                    session.Gamer.SetGamepad(PlayerIndex.One, null);
                    // The counter is compared before and after one SignOut, so exactly one
                    // notification must reach the game.
                    int signOuts = _fixture.Game.PrimaryGamerSignOuts;
                    session.Gamer.Gamer.SignOut();
                    Assert.Equal(signOuts + 1, _fixture.Game.PrimaryGamerSignOuts);
                });
            }
        }

        [Fact]
        public void APadDisconnectPausesOnlyTheGamer()
        {
            // Storage is included only to show that the storage component itself stays unpaused
            // while the gamer pauses.
            using (LiveSession session = new LiveSession(_fixture, "Ann", true))
            {
                bool started = false;
                // The assertion straight after shows the start callback runs within SetGamepad
                // when the gamer can sign in, without waiting for a frame.
                _fixture.Run(() => session.Gamer.SetGamepad(PlayerIndex.One, index => started = true));
                Assert.True(started);
                Assert.False(_fixture.Run(() => session.Gamer.Paused));

                // No pad is connected here, so the first update finds the primary gamer's pad gone.
                _fixture.Frames(1);
                _fixture.Run(() =>
                {
                    Assert.True(session.Gamer.Paused);
                    Assert.False(session.Storage.Paused);
                });
            }
        }
    }
}
