using System.Collections.Generic;
using RenveBex.Torque.Core;
using RenveBex.Torque.GameUtil;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using RenveBex.Torque.XNA;

namespace SwordFish.GameUtil
{
/// <summary>
/// Queues sound-effect requests and plays them once per update, so several requests in one frame
/// count against the same throttle clock.
/// </summary>
public class SoundManagerComponent : SwordFishXNAComponent
{
	public SoundManagerComponent(Game game)
		: base (game)
	{

	}

	protected override void ProcessUpdate(GameTime gameTime)
	{
		base.ProcessUpdate(gameTime);

		// The throttle clock advances by the game's dt, not by gameTime.
		_totalElapsedTime += SwordFishGame.Instance.dt;

		// process requests
		for (int i = 0; i < _sfxRequests.Count; i++) {
			// this call is safe even if the sfx was paused because it's not playing in the first place
			_sfxRequests[i].Play(_totalElapsedTime);
		}
		_sfxRequests.Clear();
	}

	#region SFX 
	/// <summary>
	/// Each sfx that can be played, needs to be registered. Otherwise, attempts to 
	/// play the sfx are ignored. The only information that needs to be registered
	/// for each sfx is the XACT cue name.
	/// </summary>
	public virtual void RegisterSFX(string sfxName, Sfx sfx)
	{
		// Dictionary.Add throws on a duplicate name.
		_registeredSfx.Add(sfxName, sfx);
	}

	public virtual void UnregisterSFX(string sfxName)
	{
		_registeredSfx.Remove(sfxName);
	}

	public virtual string GetXACTCueNameForSFX(string sfxName)
	{
		Sfx sfx;
		if (_registeredSfx.TryGetValue(sfxName, out sfx)) {
			return sfx.CueName;
		}
		return null;
	}

	public virtual void PlayMusic(string trackName)
	{
		// Asking for the track already playing does nothing; a different track stops the whole
		// Music category first.
		if (_playingMusic && trackName != _currentMusicTrack) {
			StopMusic();
		}
		if (!_playingMusic) {
			_playingMusic = true;
			_currentMusicTrack = trackName;
			SoundManager.Instance.PlaySound("Music", trackName);
		}
	}

	public virtual void StopMusic()
	{
		if (_playingMusic) {
			_playingMusic = false;
			_currentMusicTrack = null;
			// Stops everything in the Music category at once, not only the tracked cue.
			TorqueEngineComponent.Instance.SFXDevice
				.GetCategory("Music").Stop(AudioStopOptions.Immediate);
		}
	}

	/// <summary>
	/// Plays sounds according their minTimeBetweenPlay parameter.
	/// </summary>
	public virtual void PlaySFX(string sfxName)
	{
		Sfx sfx;
		if (_registeredSfx.TryGetValue(sfxName, out sfx)) {
			// Unregistered names are silently ignored; actual playback waits for the next
			// ProcessUpdate.
			_sfxRequests.Add(sfx);
		}
	}

	/// <summary>
	/// This method plays a sound immediately, wonder of wonders. Only use for absolutely
	/// critical sound effects.
	/// </summary>
	public virtual void PlaySFXImmediately(string sfxName)
	{
		Sfx sfx;
		if (_registeredSfx.TryGetValue(sfxName, out sfx)) {
			// Skips both the queue and the minTimeBetweenPlaying throttle, and does not update the
			// throttle time.
			sfx.PlayImmediately();
		}
	}

	/// <summary>
	/// Pause indivitual sounds, e.g. when entering a menu where sound effects need to pause.
	/// </summary>
	public virtual void PauseSFX(string sfxName)
	{
		Sfx sfx;
		if (_registeredSfx.TryGetValue(sfxName, out sfx)) {
			sfx.Pause();
		}
	}

	public virtual void ResumeSFX(string sfxName)
	{
		Sfx sfx;
		if (_registeredSfx.TryGetValue(sfxName, out sfx)) {
			sfx.Resume();
		}
	}

	public virtual void StopSFX(string sfxName)
	{
		Sfx sfx;
		if (_registeredSfx.TryGetValue(sfxName, out sfx)) {
			sfx.Stop();
		}
	}

	public virtual void StopAllSFX()
	{
		foreach (var sfx in _registeredSfx) {
			sfx.Value.Stop();
		}
	}

	#endregion

	#region Members

	protected Dictionary<string, Sfx> _registeredSfx = new Dictionary<string, Sfx>();

	#endregion


	#region Private members
	private List<Sfx> _sfxRequests = new List<Sfx>();
    private float _totalElapsedTime = 0.0f;
	private bool _playingMusic = false;
	private string _currentMusicTrack = null;
	#endregion

} // class

} // namespace
