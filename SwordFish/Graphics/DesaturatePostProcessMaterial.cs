/*
 * A post-process material that runs the Desaturate technique from the DesaturateEffect file. It
 * passes the shader a desaturation amount and the virtual display resolution. Parameter handles
 * are fetched in _LoadParameters, filled every frame in _SetupGlobalParameters and dropped in
 * _ClearParameters. A new DesaturationAmount therefore reaches the shader on the next frame it is
 * drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RenveBex.Torque.Materials;
using RenveBex.Torque.SceneGraph;

using RenveBex.Torque.MathUtil;
using RenveBex.Torque.GFX;
using RenveBex.Torque.RenderManager;

using RenveBex.Torque.Core;
using RenveBex.Torque.Core.Xml;

using RenveBex.Torque.T2D;
using RenveBex.Torque.MBP2D;

using SwordFish.GameUtil;

namespace SwordFish.Graphics
{
    public class DesaturatePostProcessMaterial : PostProcessMaterial
    {
        public DesaturatePostProcessMaterial()
            : base()
        {
            // specify the file
            EffectFilename = "Content/Effects/DesaturateEffect";
        }



        #region Actual PostProcessMaterial overrides 
        /// <summary>
        /// Returns the same technique name on every call; nothing in the scene state changes the
        /// choice.
        /// </summary>
        protected override string _SetupEffect(SceneRenderState srs, MaterialInstanceData materialData)
        {
            // pick shader
            return "Desaturate";
        }
        #endregion

        #region PostEffect overrides 
        protected EffectParameter _desaturationAmountParameter;
        protected EffectParameter _displayResolutionParameter;

        /// <summary>
        /// Starts at 0 and is passed to the shader as set, with no clamping.
        /// </summary>
        protected float _desaturationAmount = 0;
        public float DesaturationAmount
        {
            get { return _desaturationAmount; }
            set { _desaturationAmount = value; }
        }
        /// <summary>
        /// called once per frame, when the effect is selected for use.
        /// </summary>
        protected override void _SetupGlobalParameters(SceneRenderState srs, MaterialInstanceData materialData)
        {
            base._SetupGlobalParameters(srs, materialData);
            EffectManager.SetParameter(_desaturationAmountParameter, _desaturationAmount);
            // Virtual width and height are read from the current video mode each frame, so a mode
            // change shows up without reloading the effect.
            EffectManager.SetParameter(_displayResolutionParameter, new Vector2(GFXDevice.Instance.CurrentVideoMode.VirtualWidth, GFXDevice.Instance.CurrentVideoMode.VirtualHeight));
        }
        /// <summary>
        /// Load effect parameters.
        /// </summary>
        protected override void _LoadParameters()
        {
            base._LoadParameters();
            // The strings must match parameter names in the effect file for these handles to be
            // found.
            _desaturationAmountParameter = EffectManager.GetParameter(Effect, "desaturationAmount");
            _displayResolutionParameter = EffectManager.GetParameter(Effect, "displayResolution");
        }
        /// <summary>
        /// Detatches effect paramters.
        /// </summary>
        protected override void _ClearParameters()
        {
            base._ClearParameters();
            // Nulling the handles means _SetupGlobalParameters will not reach a released effect
            // until _LoadParameters has run again.
            _desaturationAmountParameter = null;
            _displayResolutionParameter = null;
        }
        #endregion

    }
}
