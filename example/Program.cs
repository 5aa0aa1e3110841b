using System;
using System.IO;
using SwordFish.GameState;
using SwordFish.GameUtil;

namespace SwordFish.Example
{
    /// <summary>
    /// The start: shows a Yes/No dialog from a scene file, prints the dialog's result and exits.
    /// </summary>
    public class ExampleGame : SwordFishGame
    {
        private const string DIALOG = "YesNoDialog";

        public ExampleGame()
        {
            IsMouseVisible = true;
        }

        protected override void BeginRun()
        {
            base.BeginRun();

            // The services the library needs, given once the engine is up. Components added here
            // are initialized as they are added; ones added inside Initialize would not be.
            GamestateManager = new GamestateManager(this);
            Mouse = new Mouse(this);
            AsyncSceneLoader = new AsyncSceneLoader(this);

            GamestateDialogSimpleTwoButton dialog = new GamestateDialogSimpleTwoButton();
            GamestateManager.Register(DIALOG, dialog);
            string scene = Path.Combine(AppContext.BaseDirectory, "Content", "data", "scenes", "Dialog.xml");
            dialog.Show(scene, "YesButton", "NoButton", "yes", "no", OnDialogEnded, null);
        }

        private void OnDialogEnded(IAsyncResult result)
        {
            Console.WriteLine(((AsyncDialogResult)result).Result);
            Exit();
        }

        public static void Main()
        {
            using (ExampleGame game = new ExampleGame())
            {
                game.Run();
            }
        }
    }
}
