namespace SwordFish.GameState
{
  /// <summary>
  /// Data object that creates a TransOn_SlideLeft transition.
  /// </summary>
  public class TransOn_SlideLeft_Data : TransitionData
  {
    /// <summary>
    /// Calls the parameterless base constructor, then sets Duration, which each created transition
    /// receives.
    /// </summary>
    public TransOn_SlideLeft_Data(float duration) : base()
    {
      Duration = duration;
    }
    
    public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param)
    {
      // Each call makes a new transition bound to the given gamestate and parameters.
      return new TransOn_SlideLeft(Duration, this, gamestate, param);
    }
  }
}
