/*
 * Game component whose update can be paused in nested fashion: each Pause needs a matching
 * Unpause, and extra Unpause calls stop at zero. While paused, Update skips ProcessUpdate, the
 * base update and ProcessPostUpdate.
 */
using Microsoft.Xna.Framework;

namespace SwordFish.GameUtil
{
	public abstract class SwordFishXNAComponent : GameComponent
	{
		private int _pausedCount = 0;
		public bool Paused
		{
			get { return _pausedCount > 0; }
		}

		public SwordFishXNAComponent(Game game)
			: base(game)
		{

		}

		public void Pause()
		{
			++_pausedCount;
		}

		public void Unpause()
		{
			--_pausedCount;
			if (_pausedCount < 0)
				_pausedCount = 0;
		}

		public override void Update(GameTime gameTime)
		{
			if (Paused)
				return;

			ProcessUpdate(gameTime);
			base.Update(gameTime);
			ProcessPostUpdate(gameTime);
		}

		protected virtual void ProcessUpdate(GameTime gameTime)
		{
		}

		protected virtual void ProcessPostUpdate(GameTime gameTime)
		{
		}
	}
}
