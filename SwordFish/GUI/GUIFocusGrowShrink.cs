using RenveBex.Torque.Core;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;

namespace SwordFish.GUI
{
    /// <summary>
    /// Causes an object to grow and shrink whenever the GUIComponent is focused/unfocused
    /// </summary>
    [TorqueXmlSchemaType]
    public class GUIFocusGrowShrink : TorqueComponent, ITickObject, IFocusHandler
    {

        #region Member variables

        /// <summary>
        /// Scene object for modifying its size
        /// </summary>
        protected T2DSceneObject _sceneObject;

        private Vector2 _originalSize;

        private float _currentScaleFactor;

        private bool _isTicking;

        private bool _gainedFocus;
        #endregion

        #region Properties
        /// <summary>
        /// How much of a duration to spend scaling, this 
        /// </summary>
        private float _animDuration;
        /// <summary>
        /// Seconds to go from scale 1 to full focused scale, or back again.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "0.12")]
        public float AnimationDuration
        {
            get { return _animDuration; }
            set
            {
                _animDuration = value;

                // Rate = (focused - 1) / duration, e.g. (1.5 - 1) / 0.12 ≈ 4.17 per second. A
                // duration of 0 gives a rate of 1 per second instead of dividing by zero.
                if (_animDuration != 0f)
                    _scaleFactorStepPerSecond = (_scaleFactorWhenFocused - 1f) / _animDuration;
                else
                    _scaleFactorStepPerSecond = 1f;
            }
        }

        /// <summary>
        /// Amount the object should scale itself when focused. This is a factor, e.g. for a factor
        /// of 1.5, the object will become 50% larger in size.
        /// </summary>
        private float _scaleFactorWhenFocused;
        [TorqueXmlSchemaType(DefaultValue = "1.5")]
        public float ScaleFactorWhenFocused
        {
            get { return _scaleFactorWhenFocused; }
            set
            {
                _scaleFactorWhenFocused = value;

                // Recomputed here as well because the rate depends on both properties, whatever
                // order the XML loader sets them in.
                if (_animDuration != 0f)
                    _scaleFactorStepPerSecond = (_scaleFactorWhenFocused - 1f) / _animDuration;
                else
                    _scaleFactorStepPerSecond = 1f;
            }
        }

        /// <summary>
        /// Cached mult value of (scale factor / animduration)
        /// </summary>
        private float _scaleFactorStepPerSecond;
        #endregion
        #region Torque overridden
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) {
                return false;
            }
            // Abort on invalid owner
            if (!(owner is T2DSceneObject)) return false;

            // Cache a reference to our owner
            _sceneObject = (T2DSceneObject)owner;

            // Add for ticking
            ProcessList.Instance.AddTickCallback(owner, this);

            // Cache original size
            _originalSize = _sceneObject.Size;

            // Cache original scale factor
            _currentScaleFactor = 1f;

            return true;
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);

            // Register ourselves for the focus interface
            base.Owner.RegisterCachedInterface(GUIComponent.EnumCoreInterface.Focus.ToString(), string.Empty, this, new TorqueInterfaceWrap<IFocusHandler>());
        }
        #endregion

        #region IFocusHandler Support
        public void OnFocusGained()
        {
            _gainedFocus = true;
            // The focus handlers only choose a direction and restart ticking. Reversing partway
            // through continues from the current scale.
            _isTicking = true;
        }

        public void OnFocusLost()
        {
            _gainedFocus = false;
            _isTicking = true;
        }
        #endregion
        #region ITickObject
        public void ProcessTick(Move move, float dt)
        {
            // Skipped while idle, so Size is not rewritten every tick.
            if (!_isTicking) return;

            // Adjust scale based on if we gained focus or lost focus
            if (_gainedFocus)
            {
                _currentScaleFactor += _scaleFactorStepPerSecond * dt;
                // Clamped at the target, and ticking stops there.
                if (_currentScaleFactor > _scaleFactorWhenFocused)
                {
                    _currentScaleFactor = _scaleFactorWhenFocused;
                    _isTicking = false;
                }
            }
            else
            {
                _currentScaleFactor -= _scaleFactorStepPerSecond * dt;
                // Shrinking stops at exactly 1, so the original size comes back with no drift.
                if (_currentScaleFactor < 1f)
                {
                    _currentScaleFactor = 1f;
                    _isTicking = false;
                }
            }

            // Set object size
            _sceneObject.Size = new Vector2(_originalSize.X * _currentScaleFactor,
                _originalSize.Y * _currentScaleFactor);
        }

        public void InterpolateTick(float k)
        {
            // No-op, we do not interpolate because not
            // doing so nicely in a bindwidth engine like TGE X
            // is too expensive for such a trivial scaling effect
        }
        #endregion
    }
}
