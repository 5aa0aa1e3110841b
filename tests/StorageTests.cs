/*
 * Tests the gamer storage layer against real files in a per-session folder. Each test opens a
 * LiveSession for "Ann" on the shared GameFixture and signs her in on pad one, which selects her
 * storage device. Storage calls run inside the fixture's Run. The start callback stores into
 * _startedUnpaused whether the game was unpaused when sign-in finished, and the tests read it
 * either at once or after stepping frames. Device trouble is staged on disk, either by writing a
 * file where the session root folder should be or by deleting that folder.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using SwordFish.GameUtil;
using Xunit;

namespace SwordFish.Tests
{
    /// <summary>
    /// The "Game" collection shares one GameFixture with the other classes in it, and xUnit runs a
    /// collection's tests one at a time.
    /// </summary>
    [Collection("Game")]
    public class StorageTests
    {
        private readonly GameFixture _fixture;

        public StorageTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// The value round-tripped through the save and load calls, which are handed its type;
        /// Level is the only value compared after loading.
        /// </summary>
        public class SaveData
        {
            public int Level;
        }

        /// <summary>
        /// The cast turns a null or wrongly typed load result into an exception, so the test fails
        /// there rather than at the comparison.
        /// </summary>
        private static int LoadedLevel(object data)
        {
            return ((SaveData)data).Level;
        }

        /// <summary>
        /// Set by the start callback of SignIn: null until it runs, then whether the game was
        /// unpaused then.
        /// </summary>
        private bool? _startedUnpaused;

        /// <summary>
        /// Signs "Ann" in on pad one, which selects her storage device.
        /// </summary>
        private void SignIn(LiveSession session)
        {
            // The callback's index argument is not used. With a selectable device the callback
            // runs within this Run call, so a test may check _startedUnpaused straight after
            // SignIn.
            _fixture.Run(() => session.Gamer.SetGamepad(PlayerIndex.One, index =>
                _startedUnpaused = !session.Gamer.Paused && !session.Storage.Paused));
        }

        [Fact]
        public void GlobalAndGamerDataAreSavedAndLoadedThroughRealFiles()
        {
            using (LiveSession session = new LiveSession(_fixture, "Ann", true))
            {
                SignIn(session);
                // True only if the callback has run and neither the gamer nor the storage was
                // paused at that moment.
                Assert.True(_startedUnpaused);
                _fixture.Run(() =>
                {
                    StorageLIVE storage = session.Storage;
                    Assert.True(storage.SaveGlobalData(new SaveData { Level = 7 }, typeof(SaveData), "settings.xml", true));
                    Assert.True(storage.SavePlayerData(new SaveData { Level = 3 }, typeof(SaveData), "save.xml", true));
                    Assert.Equal(7, LoadedLevel(storage.LoadGlobalData(typeof(SaveData), "settings.xml", true)));
                    Assert.Equal(3, LoadedLevel(storage.LoadPlayerData(typeof(SaveData), "save.xml", true)));
                });
                // Global data goes to "Game" under the session root, and player data goes to
                // "Game-Ann", the folder name joined with the gamer's name.
                Assert.True(File.Exists(Path.Combine(session.Root, "Game", "settings.xml")));
                Assert.True(File.Exists(Path.Combine(session.Root, "Game-Ann", "save.xml")));
            }
        }

        [Fact]
        public void LoadingAMissingFileGivesNullOrThrowsWhenAsked()
        {
            using (LiveSession session = new LiveSession(_fixture, "Ann", true))
            {
                SignIn(session);
                _fixture.Run(() =>
                {
                    // With the last argument false a missing file gives null. With it true the
                    // same load raises FileNotFoundException.
                    Assert.Null(session.Storage.LoadPlayerData(typeof(SaveData), "missing.xml", false));
                    Assert.Throws<FileNotFoundException>(() => session.Storage.LoadPlayerData(typeof(SaveData), "missing.xml", true));
                });
            }
        }

        [Theory]
        [InlineData(StorageLIVE.EnumDeviceNotSelectedAction.None)]
        [InlineData(StorageLIVE.EnumDeviceNotSelectedAction.Warn)]
        public void NoneAndWarnGoOnWithoutADeviceWhenNoneCanBeSelected(StorageLIVE.EnumDeviceNotSelectedAction action)
        {
            using (LiveSession session = new LiveSession(_fixture, "Ann", true))
            {
                // A file where the device's folder should be: the selector finds no device.
                File.WriteAllText(session.Root, "");
                // Set before SignIn, because the device is selected during sign-in.
                _fixture.Run(() => session.Storage.DeviceNotSelectedAction = action);
                SignIn(session);
                // None goes on at once; Warn shows its box first.
                Assert.Equal(action == StorageLIVE.EnumDeviceNotSelectedAction.None, _startedUnpaused != null);
                // For None the condition already holds and no frames pass. For Warn the callback
                // runs only after some frames.
                session.FramesUntil(() => _startedUnpaused != null);
                Assert.True(_startedUnpaused);
                _fixture.Run(() =>
                {
                    // Without a device, saves return false and loads return null even with the
                    // last argument true, so nothing is thrown.
                    Assert.False(session.Storage.IsValid);
                    Assert.False(session.Storage.SaveGlobalData(new SaveData(), typeof(SaveData), "settings.xml", true));
                    Assert.Null(session.Storage.LoadGlobalData(typeof(SaveData), "settings.xml", true));
                });
            }
        }

        [Theory]
        [InlineData(StorageLIVE.EnumDeviceNotSelectedAction.Prompt)]
        [InlineData(StorageLIVE.EnumDeviceNotSelectedAction.Force)]
        public void PromptAndForceOpenTheSelectorAgainUntilADeviceIsSelected(StorageLIVE.EnumDeviceNotSelectedAction action)
        {
            using (LiveSession session = new LiveSession(_fixture, "Ann", true))
            {
                // The same blocking file as in the test above, so no device can be selected.
                File.WriteAllText(session.Root, "");
                _fixture.Run(() => session.Storage.DeviceNotSelectedAction = action);
                SignIn(session);
                // After 20 frames sign-in has still not finished and storage is still invalid, so
                // neither mode has gone on without a device.
                _fixture.Frames(20);
                Assert.Null(_startedUnpaused);
                Assert.False(_fixture.Run(() => session.Storage.IsValid));

                // Once the blocking file is gone the next selection succeeds, the callback runs
                // unpaused, and storage becomes valid.
                File.Delete(session.Root);
                session.FramesUntil(() => _startedUnpaused != null);
                Assert.True(_startedUnpaused);
                Assert.True(_fixture.Run(() => session.Storage.IsValid));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ARemovedDeviceFailsSavesAndIsSelectedAgainIfAsked(bool selectAgain)
        {
            using (LiveSession session = new LiveSession(_fixture, "Ann", true))
            {
                SignIn(session);
                // Set before the folder is removed, so the first failing save sees the chosen
                // behaviour.
                _fixture.Run(() => session.Storage.SelectStorageDeviceOnDeviceRemoved = selectAgain);
                Directory.Delete(session.Root, true);
                _fixture.Run(() =>
                {
                    StorageLIVE storage = session.Storage;
                    // The first save after removal fails either way. With selectAgain true the
                    // failure leads to a new selection, so IsValid is true and the second save
                    // writes the file. With false, storage stays invalid and the second save fails
                    // too.
                    Assert.False(storage.SaveGlobalData(new SaveData(), typeof(SaveData), "settings.xml", false));
                    Assert.Equal(selectAgain, storage.IsValid);
                    Assert.Equal(selectAgain, storage.SaveGlobalData(new SaveData(), typeof(SaveData), "settings.xml", false));
                });
                Assert.Equal(selectAgain, File.Exists(Path.Combine(session.Root, "Game", "settings.xml")));
            }
        }
    }
}
