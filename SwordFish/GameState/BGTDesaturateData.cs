/*
 * Holds a duration and creates a BGTDesaturate for the gamestate held by its base class; the
 * duration goes only to the base constructor.
 */
namespace SwordFish.GameState
{
  /// <summary>
  /// Data object that creates a BGTDesaturate transition.
  /// </summary>
  public class BGTDesaturateData : TransitionToBackgroundData
  {
    public BGTDesaturateData(float duration) : base(duration)
    {
    }

    //---------------------------------------------------------------
    // Overrides

    public override BackgroundTransition CreateBackgroundTransitionInstance()
    {
      return new BGTDesaturate(_gamestate);
    }
    //---------------------------------------------------------------

  }
}
