/*
 * Tests the simple two-button and notification dialogs on top of a "Base" gamestate. Show loads
 * Base, registers the dialog and writes a scene from Buttons. It shows the dialog with a callback
 * that counts calls and keeps the result, then checks that the dialog is on top of the manager's
 * stack. The tests press real keys and check the result text, the callback count and the returned
 * AsyncState.
 */
using System;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using SwordFish.GameState;
using Xunit;

namespace SwordFish.Tests
{
    [Collection("Game")]
    public class DialogTests : GamestateTestBase
    {
        // Yes: focused by default, answers the Okay button (Enter). No: always active, answers Right.
        private const string Buttons =
            "<T2DSceneObject name='t1Yes'><Components><GUIComponent><IsDefaultFocus>1</IsDefaultFocus></GUIComponent>"
            + "<GUISingleButtonAction><Button>Okay</Button></GUISingleButtonAction></Components></T2DSceneObject>"
            + "<T2DSceneObject name='t1No'><Components><GUIComponent><AlwaysActive>1</AlwaysActive><Focusable>0</Focusable>"
            + "</GUIComponent><GUISingleButtonAction><Button>Right</Button></GUISingleButtonAction></Components></T2DSceneObject>";

        /// <summary>
        /// Counts callback runs; the tests require exactly one per dialog, even after more presses.
        /// </summary>
        private int _calls;
        private IAsyncResult _seen;

        public DialogTests(GameFixture fixture) : base(fixture)
        {
        }

        private AsyncDialogResult Show(GamestateDialog dialog)
        {
            State("Base", false);
            _fixture.Run(() =>
            {
                _manager.Register("Dialog", dialog);
                _manager.Load("Base", null);
            });
            // One frame passes between loading Base and showing the dialog over it.
            _fixture.Frames(1);
            string file = Scene(Buttons);
            AsyncCallback callback = r => { _calls++; _seen = r; };
            // The notification overload takes a single button, so only t1Yes is passed to it.
            AsyncDialogResult result = _fixture.Run(() => dialog is GamestateDialogSimpleTwoButton
                ? ((GamestateDialogSimpleTwoButton)dialog).Show(file, "t1Yes", "t1No", "yes", "no", callback, "token")
                : ((GamestateDialogSimpleNotification)dialog).Show(file, "t1Yes", callback, "token"));
            _fixture.Frames(2);
            Assert.Equal(new[] { "Base", "Dialog" }, _manager.Stack);
            return result;
        }

        [Fact]
        public void ATwoButtonDialogReturnsTheChosenResultOnce()
        {
            AsyncDialogResult result = Show(new GamestateDialogSimpleTwoButton());
            Assert.False(result.IsCompleted);
            RealInput.Press(_fixture, 2, Keys.Enter);
            Assert.True(result.IsCompleted);
            Assert.Equal("yes", result.Result);
            Assert.Equal(1, _calls);
            Assert.Same(result, _seen);
            Assert.Equal("token", result.AsyncState);

            // Once answered, the dialog ignores Escape: the result stays "yes" and no second
            // callback runs.
            RealInput.Press(_fixture, 2, Keys.Escape);
            Assert.Equal("yes", result.Result);
            Assert.Equal(1, _calls);

            // Unloading the overlay pops the dialog and also removes its scene objects, so t1Yes
            // can no longer be found.
            _fixture.Run(() => _manager.UnloadTopmostOverlay(null));
            _fixture.Frames(1);
            Assert.Equal(new[] { "Base" }, _manager.Stack);
            Assert.Null(_fixture.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("t1Yes")));
        }

        [Theory]
        [InlineData(true, Keys.Right, "no")]
        [InlineData(true, Keys.Escape, "cancelled")]
        [InlineData(false, Keys.Enter, "okay")]
        [InlineData(false, Keys.Escape, "cancelled")]
        public void EachButtonGivesItsResult(bool twoButtons, Keys key, string expected)
        {
            AsyncDialogResult result = Show(twoButtons ? new GamestateDialogSimpleTwoButton() : new GamestateDialogSimpleNotification());
            RealInput.Press(_fixture, 2, key);
            // Show passes only "yes" and "no", so "okay" and "cancelled" are results the dialogs
            // supply themselves for Enter and Escape.
            Assert.Equal(expected, result.Result);
            Assert.Equal(1, _calls);
        }
    }
}
