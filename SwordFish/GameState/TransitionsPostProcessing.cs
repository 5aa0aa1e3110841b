/*
 * Two fade transitions drive the alpha of the gamestate's root scene view through a post-process
 * material: one ramps it from 0 to 1 as a gamestate comes on, the other from 1 to 0 as it goes
 * off. Each builds its material and PostProcessor in Setup, so Setup has to run before any tick.
 * After that, every ProcessTick overwrites the alpha from the progression value, and OnCompleted
 * pins the end value. The two data classes hold only a duration and act as factories that build a
 * fresh transition for a given gamestate.
 */
using Microsoft.Xna.Framework;
using RenveBex.Torque.Materials;
using SwordFish.Graphics;
using RenveBex.Torque.GUI;

namespace SwordFish.GameState
{
    public class TransOn_FadeFromTransparent : TransitionOn
    {
        protected AlphaLevelPostProcessMaterial _material;

        public TransOn_FadeFromTransparent(float duration, TransitionData data, Gamestate gamestate, GamestateParams param) : base(duration, data, gamestate, param) { }

        public override void Setup()
        {
            base.Setup();
            _material = new AlphaLevelPostProcessMaterial();
            // Starts at 0, the beginning of the fade-in, so the view begins from the transparent
            // end.
            _material.AlphaLevel = 0;

            // Attach post processing material to root scene view.
            PostProcessor post = new PostProcessor();
            post.Material = _material;
            _gamestate.RootSceneView.PostProcessor = post;
        }

        public override void OnStarted()
        {
            base.OnStarted();
            // The gamestate is put on the canvas only when the transition starts, after Setup has
            // already attached the post-process at alpha 0.
            _gamestate.AddToCanvas();
        }

        protected override void ProcessTick(float dt, float progression)
        {
            base.ProcessTick(dt, progression);
            // Lerp(0, 1, p) is just p, so a tick at progression 0.25 sets alpha 0.25.
            _material.AlphaLevel =  MathHelper.Lerp(0, 1, progression);
        }

        public override void OnCompleted()
        {
            base.OnCompleted();
            // Pins the end value, whatever progression the last tick received.
            _material.AlphaLevel = 1;
        }
    }

    public class TransOff_FadeToTransparent : TransitionOff
    {
        protected AlphaLevelPostProcessMaterial _material;

        public TransOff_FadeToTransparent(float duration, TransitionData data, Gamestate gamestate, GamestateParams param) : base(duration, data, gamestate, param) { }

        public override void Setup()
        {
            base.Setup();
            _material = new AlphaLevelPostProcessMaterial();
            _material.AlphaLevel = 1;

            // Attach post processing material to root scene view.
            PostProcessor post = new PostProcessor();
            post.Material = _material;
            _gamestate.RootSceneView.PostProcessor = post;
        }

        public override void OnStarted()
        {
            base.OnStarted();

            _gamestate.RootSceneView.Folder = RenveBex.Torque.GUI.GUICanvas.Instance;
        }

        protected override void ProcessTick(float dt, float progression)
        {
            base.ProcessTick(dt, progression);
            // Mirror of the fade-in: progression 0.25 gives alpha 0.75.
            _material.AlphaLevel = 1 - progression;
        }

        public override void OnCompleted()
        {
            base.OnCompleted();
            // Pins the end value, whatever progression the last tick received.
            _material.AlphaLevel = 0;
        }
    }

    public class TransOn_FadeFromTransparent_Data : TransitionData
    {
        public TransOn_FadeFromTransparent_Data(float duration)
        {
            Duration = duration;
        }

        public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param)
        {
            // Passes itself along so each transition instance can reach the data it was made from.
            return new TransOn_FadeFromTransparent(Duration, this, gamestate, param);
        }
    }

    public class TransOff_FadeToTransparent_Data : TransitionData
    {
        public TransOff_FadeToTransparent_Data(float duration)
        {
            Duration = duration;
        }

        public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param)
        {
            return new TransOff_FadeToTransparent(Duration, this, gamestate, param);
        }
    }

    /// <summary>
    /// Names one on-transition and several off-transitions. Delays holds the delay of the
    /// on-transition, then of each off-transition.
    /// </summary>
    public class TransitionInfo
    {
        public string TransitionOn;
        public string[] TransitionsOff;
        public float[] Delays;

        /// <summary>
        /// The arrays are kept by reference, not copied, so later changes made by the caller show
        /// through here.
        /// </summary>
        public TransitionInfo(string transitionOn, string[] transitionsOff, float[] delays)
        {
            TransitionOn = transitionOn;
            TransitionsOff = transitionsOff;
            Delays = delays;
        }
    }
}
