namespace SwordFish.GameState
{
  /// <summary>
  /// Data object that creates a TransOff_SlideLeft transition.
  /// </summary>
  public class TransOff_SlideLeft_Data : TransitionData
  {
    /// <summary>
    /// Duration is set after the base constructor and passed to every transition this creates.
    /// </summary>
    public TransOff_SlideLeft_Data(float duration) : base()
    {
      Duration = duration;
    }
    
    public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param)
    {
      // A fresh transition is made on each call; this data object is passed in as its source.
      return new TransOff_SlideLeft(Duration, this, gamestate, param);
    }
  }
}
