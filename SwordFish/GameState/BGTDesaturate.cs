/*
 * Fades a gamestate's scene views to grayscale and back through one desaturation post-process
 * material. Setup starts the material at zero and attaches a single PostProcessor to every scene
 * view. Transition progress then drives the amount, and each completion callback sets the exact
 * endpoint value. TearDown detaches the views before disposing the material, so it relies on Setup
 * having run.
 */
using Microsoft.Xna.Framework;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Materials;
using System.Collections.Generic;
using SwordFish.Graphics;

namespace SwordFish.GameState
{
  /// <summary>
  /// Transitions to a black and white view of the background.
  /// </summary>
  public class BGTDesaturate : BackgroundTransition
  {
    protected DesaturatePostProcessMaterial _material;
    protected List<GUISceneview> _sceneViews;

    public BGTDesaturate(Gamestate gamestate) : base(gamestate)
    {
    }

    public override void Setup()
    {
      base.Setup();

      // load the material
      _material = new DesaturatePostProcessMaterial();
      _material.DesaturationAmount = 0.0f;

      // create the postprocess
      PostProcessor pp = new PostProcessor();
      pp.Material = _material;

      // get the gamestate's sceneviews and update their postprocessor
      _sceneViews = _gamestate.GetSceneviews();
      // Every view shares the same PostProcessor, so changing the one material value changes all
      // views together.
      for (int i = 0; i < _sceneViews.Count; i++)
      {
        _sceneViews[i].PostProcessor = pp;
      }
    }

    protected override void Process_ToBackground(float dt, float progression)
    {
      base.Process_ToBackground(dt, progression);
      // Progression 0.25 gives a desaturation of 0.25.
      _material.DesaturationAmount = MathHelper.Lerp(0.0f, 1.0f, progression);
    }

    public override void OnCompletedToBackground()
    {
      base.OnCompletedToBackground();
      _material.DesaturationAmount = 1.0f;
    }

    protected override void Process_FromBackground(float dt, float progression)
    {
      base.Process_ToBackground(dt, progression);
      // Runs the same ramp in reverse: progression 0.25 gives 0.75.
      _material.DesaturationAmount = MathHelper.Lerp(1.0f, 0.0f, progression);
    }

    public override void OnCompletedFromBackground()
    {
      base.OnCompletedFromBackground();
      _material.DesaturationAmount = 0.0f;
    }

    public override void TearDown()
    {
      // Views are detached first so none renders with the material after it is disposed.
      for (int i = 0; i < _sceneViews.Count; i++)
      {
        _sceneViews[i].PostProcessor = null;
      }
      _material.Dispose();
      _material = null;
      base.TearDown();
    }
  }
}
