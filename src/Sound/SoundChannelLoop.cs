using Util;
using UnityEngine;

namespace Sound
{
	/// <summary>
	/// Plays an intro clip once through the base channel, then plays a second clip on its own
	/// source, scheduled on the DSP clock to begin as the intro ends. The overrides apply volume
	/// and stop to both sources. Time and length are summed over both clips, and the channel counts
	/// as playing while either source plays.
	/// </summary>
	public class SoundChannelLoop : SoundChannel
	{
		private GameObject loopGameObj_;
		private AudioSource loopSource_;

		public SoundChannelLoop(
			AudioClip start, AudioClip loop, float volume, int priority, float position, bool loopMoreThanOnce)
			: base(start, volume, false, priority, position)
		{
			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				loopGameObj_ = new GameObject("SoundChannel", typeof(AudioSource));
				loopSource_ = loopGameObj_.GetComponent<AudioSource>();
				loopSource_.clip = loop;
				loopSource_.volume = volume;
				// loopMoreThanOnce decides whether the second clip repeats or plays once.
				loopSource_.loop = loopMoreThanOnce;
				loopSource_.priority = priority;

				// schedule the loop to start when the start clip ends
				double totalTimeToFirst = start.samples;
				totalTimeToFirst /= start.frequency;
				// Intro length in seconds is samples divided by frequency, minus the start offset.
				// For example, 88200 samples at 44100 Hz with position 0.5 and dspTime 10 gives
				// 11.5.
				totalTimeToFirst += AudioSettings.dspTime - position;

				loopSource_.PlayScheduled(totalTimeToFirst);
				loopSource_.rolloffMode = AudioRolloffMode.Linear;
				loopSource_.maxDistance = float.MaxValue;
			}
		}

		public override void setVolume(float volume)
		{
			base.setVolume(volume);
			loopSource_.volume = volume;
		}

		public override bool isPlayingClip(AudioClip clip)
		{
			return (clip == loopSource_.clip || base.isPlayingClip(clip));
		}

		public override void stop()
		{
			base.stop();
			loopSource_.Stop();
		}

		public override float getTime()
		{
			return loopSource_.time + base.getTime();
		}
		public override float getLength()
		{
			return loopSource_.clip.length + base.getLength();
		}
		public override bool isPlaying()
		{
			return loopSource_.isPlaying || base.isPlaying();
		}
		
		public override void free()
		{
			base.free();
			GameObject.Destroy(loopGameObj_);
			loopGameObj_ = null;
		}
	}
}
