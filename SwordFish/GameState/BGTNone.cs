/*
 * Background transition that adds nothing to BackgroundTransition's state handling and empty
 * processing hooks.
 */
namespace SwordFish.GameState
{
public class BGTNone : BackgroundTransition
{
	public BGTNone(Gamestate gamestate)
		: base (gamestate)
	{
	}
}

}
