namespace SwordFish.GameState
{
    /// <summary>
    /// Base for game-state parts. Per-frame work belongs in ProcessTick, which runs only while the
    /// part is not paused.
    /// </summary>
    public abstract class GamestateComponent
    {
        protected bool _paused = false;
        bool _isDisposed = false;
        #region Properties
        public bool Paused
        {
            get { return _paused; }
            // Setting Paused does not call OnGamestatePaused. That hook must be raised separately.
            set { _paused = value; }
        }

        public bool IsDisposed
        {
            get { return _isDisposed; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// While Paused is true, ProcessTick is not called and the dt for those frames is dropped,
        /// not added up.
        /// </summary>
        public virtual void Tick(float dt)
        {
            if (Paused)
                return;

            ProcessTick(dt);
        }

        protected virtual void ProcessTick(float dt)
        {

        }

        /// <summary>
        /// Safe to call more than once; only the first call marks the part as disposed. Overrides
        /// should check IsDisposed before releasing their own resources.
        /// </summary>
        public virtual void Dispose()
        {
            if (IsDisposed)
                return;

            _isDisposed = true;
        }
        #endregion Methods

        #region Event handlers
        /// <summary>
        /// Initializes of the GamestateComponent, happens once at GamestateComponent creation
        /// </summary>
        public virtual void Initialize()
        {

        }

        /// <summary>
        /// called when the Gamestate is started
        /// </summary>
        public virtual void OnGamestateStarted()
        {

        }

        /// <summary>
        /// called when the Gamestate is paused/unpaused
        /// </summary>
        public virtual void OnGamestatePaused(bool paused)
        {

        }

        /// <summary>
        /// called when the Gamestate is stopped
        /// </summary>
        public virtual void OnGamestateStopped()
        {

        }

        /// <summary>
        /// called when the gamestate is transitioning on
        /// </summary>
        public virtual void OnGamestateTransitioningOn(float dt, float progression)
        {
        }

        /// <summary>
        /// called when the gamestate is transitioning off
        /// </summary>
        public virtual void OnGamestateTransitioningOff(float dt, float progression)
        {
        }

        #endregion Event handlers
    }
}
