/*
 * Data handed to a gamestate's Load and to transition factories.
 */
namespace SwordFish.GameState
{
    public class GamestateParams
    {
        public string PreviousGamestate;
    }
}
