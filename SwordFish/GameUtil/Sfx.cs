/*
 * Wraps one sound cue played through SoundManager, with a minimum time between plays; only the
 * most recent cue is kept, so Pause, Resume and Stop act on that one.
 */
using RenveBex.Torque.GameUtil;
using Microsoft.Xna.Framework.Audio;

namespace SwordFish.GameUtil
{
public class Sfx
{
	public string CueName
	{
		get { return _sfxName; }
	}

	#region Constructors

	/// <param name="minTimeBetweenPlaying">After a play, it takes at least minTimeBetweenPlaying
	/// betfore it's possible to play again.</param>
	public Sfx(string name, string categoryName, float minTimeBetweenPlaying)
	{
		_sfxName = name;
		_categoryName = categoryName;
		_minTimeBetweenPlaying = minTimeBetweenPlaying;
	}

	#endregion

	#region Virtual Methods

	public virtual void Play(float totalElapsedTime)
	{
		// Times come from the caller's clock, and _timeOfPrevPlay starts at negative infinity so
		// the first call always plays: with a minimum of 0.25, calls at 1.0, 1.1 and 1.3 play only
		// at 1.0 and 1.3.
		if ((totalElapsedTime - _timeOfPrevPlay) >= _minTimeBetweenPlaying) {
			// if paused, stop immediately
			if ((_cue != null)	&& (_cue.IsPaused)) {
				Stop();
			}
			_timeOfPrevPlay = totalElapsedTime;
            _cue = SoundManager.Instance.PlaySound(_categoryName, _sfxName);
		}
	}

	/// <summary>
	/// Skips the throttle and leaves _timeOfPrevPlay unchanged, so it does not delay the next Play.
	/// </summary>
	public virtual void PlayImmediately()
	{
		if ((_cue != null)	&& (_cue.IsPaused)) {
			Stop();
		}
		_cue = SoundManager.Instance.PlaySound(_categoryName, _sfxName);
	}

	public virtual void Pause()
	{
		if ((_cue != null) && _cue.IsPlaying) {
			_cue.Pause();
		}
	}

	public virtual void Resume()
	{
		if ((_cue != null) && _cue.IsPaused) {
			_cue.Resume();
		}
	}

	public virtual void Stop()
	{
		if ((_cue != null) && (_cue.IsPlaying || _cue.IsPaused)) {
			_cue.Stop(AudioStopOptions.Immediate);
			_cue = null;
		}
	}

	#endregion

	#region Members

	protected string _sfxName;
	protected string _categoryName;
	protected float _minTimeBetweenPlaying;
	protected float _timeOfPrevPlay = float.NegativeInfinity;
	protected Cue _cue = null;

	#endregion

}

}
