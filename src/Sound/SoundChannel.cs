/*
 * Wraps a single AudioSource on its own GameObject, created only when
 * EditorUtilWrapper.IN_GAME_MODE is true. The public constructor configures the source and starts
 * it immediately, and the other members read or change that source. free destroys the GameObject.
 */
using Util;
using UnityEngine;

namespace Sound
{
	public class SoundChannel : IFreeable
	{
		protected AudioSource source_;
		private GameObject gameObj_;

		protected SoundChannel()
		{
			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				gameObj_ = new GameObject("SoundChannel", typeof(AudioSource));
				source_ = gameObj_.GetComponent<AudioSource>();
				source_.rolloffMode = AudioRolloffMode.Linear;
				source_.maxDistance = float.MaxValue;
			}
		}

		public SoundChannel(AudioClip sound, float volume, bool loop, int priority, float position)
		{
			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				gameObj_ = new GameObject("SoundChannel", typeof(AudioSource));
				source_ = gameObj_.GetComponent<AudioSource>();
				source_.clip = sound;
				source_.volume = volume;
				source_.loop = loop;
				source_.priority = priority;
	
				// start playing it now
				source_.time = position;
				// Seeking time to position first means playback starts partway into the clip,
				// scheduled for the current DSP time.
				source_.PlayScheduled(AudioSettings.dspTime);
				source_.rolloffMode = AudioRolloffMode.Linear;
				source_.maxDistance = float.MaxValue;
				// Keeps playing while the AudioListener is paused.
				source_.ignoreListenerPause = true;
			}
		}

		public AudioClip getAudioClip()
		{
			return source_.clip;
		}

		public virtual float getVolume()
		{
			return source_.volume;
		}

		public virtual void setVolume(float volume)
		{
			source_.volume = volume;
		}

		public virtual bool isPlayingClip(AudioClip clip)
		{
			return clip == source_.clip;
		}

		public virtual void stop()
		{
			source_.Stop();
		}

		public virtual float getTime()
		{
			return source_.time;
		}
		public virtual float getLength()
		{
			return source_.clip.length;
		}
		public virtual bool isPlaying()
		{
			return source_.isPlaying;
		}

		public virtual void free()
		{
			GameObject.Destroy(gameObj_);
			gameObj_ = null;
		}
	}
}
