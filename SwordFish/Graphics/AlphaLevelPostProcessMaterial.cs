/*
 * Post-process material that draws with the AlphaLevel technique of its effect file.
 * _LoadParameters fetches the alphaLevel and displayResolution parameter handles by name, and
 * _ClearParameters drops them. Every global setup pass writes the current AlphaLevel value and the
 * current virtual display size into them, so changes to either take effect on the next draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.GFX;
using RenveBex.Torque.Materials;
using RenveBex.Torque.SceneGraph;

namespace SwordFish.Graphics
{
    public class AlphaLevelPostProcessMaterial : PostProcessMaterial
    {
        protected EffectParameter _alphaLevelAmountParameter;
        protected EffectParameter _displayResolutionParameter;

        protected float _alphaLevel;

        /// <summary>
        /// The effect file name has to be set here, before the base class loads the effect and
        /// calls _LoadParameters.
        /// </summary>
        public AlphaLevelPostProcessMaterial(): base()
        {
            EffectFilename = "Content/Effects/AlphaLevelEffect";
        }

        public float AlphaLevel
        {
            get { return _alphaLevel; }
            set { _alphaLevel = value; }
        }

        /// <summary>
        /// The technique is the same whatever the render state.
        /// </summary>
        protected override string _SetupEffect(SceneRenderState srs, MaterialInstanceData materialData)
        {
            return "AlphaLevel";
        }

        protected override void _SetupGlobalParameters(SceneRenderState srs, MaterialInstanceData materialData)
        {
            base._SetupGlobalParameters(srs, materialData);

            EffectManager.SetParameter(_alphaLevelAmountParameter, _alphaLevel);
            // Read fresh on every setup, so the shader sees the new size after a video mode
            // change.
            EffectManager.SetParameter(_displayResolutionParameter, new Vector2(GFXDevice.Instance.CurrentVideoMode.VirtualWidth, GFXDevice.Instance.CurrentVideoMode.VirtualHeight));
        }

        protected override void _LoadParameters()
        {
            base._LoadParameters();

            _alphaLevelAmountParameter = EffectManager.GetParameter(Effect, "alphaLevel");
            _displayResolutionParameter = EffectManager.GetParameter(Effect, "displayResolution");
        }

        protected override void _ClearParameters()
        {
            base._ClearParameters();
            _alphaLevelAmountParameter = null;
            _displayResolutionParameter = null;
        }
    }
}
