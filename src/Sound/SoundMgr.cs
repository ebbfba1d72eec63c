// Plays sound effects, interruptable (looping) sounds and music on SoundChannels, keeps the music
// and effects volumes that the options set, and fades music in and out in update.
using System.Collections.Generic;
using UnityEngine;

namespace Sound
{
	public class SoundMgr
	{
		public static readonly SoundMgr Instance = new SoundMgr();

		public static readonly float MUSIC_FADE_OUT_TIME = 2.0f;
		private static readonly float MUSIC_FADE_IN_TIME = 2.0f;

		// Effects, interruptable sounds and music together stay within Unity's 32 real voices.
		private static readonly int MAX_SFX_CHANNELS = 16;
		private static readonly int MAX_INTERRUPTABLE_SOUNDS = 8;

		// AudioSource priorities (0 is the highest), so music is never the voice Unity drops.
		private static readonly int MUSIC_SOURCE_PRIORITY = 0;
		private static readonly int SFX_SOURCE_PRIORITY = 128;

		private class PlayingSound
		{
			internal SoundId id_;
			internal SoundChannel channel_;
			internal int priority_;
			internal float fade_ = 1.0f;
			internal float fadeRate_;
		}

		// Each list is kept oldest first.
		private List<PlayingSound> sfx_;
		private List<PlayingSound> interruptables_;
		private List<PlayingSound> music_;
		private float musicVolume_;
		private float sfxVolume_;

		private SoundMgr()
		{
		}

		public void init()
		{
			sfx_ = new List<PlayingSound>();
			interruptables_ = new List<PlayingSound>();
			music_ = new List<PlayingSound>();
			musicVolume_ = 1.0f;
			sfxVolume_ = 1.0f;
		}

		public void update(float elapsedTime)
		{
			removeFinished(sfx_);
			removeFinished(interruptables_);
			removeFinished(music_);

			for (int i = music_.Count - 1; i >= 0; --i)
			{
				PlayingSound music = music_[i];
				music.fade_ = Mathf.Clamp01(music.fade_ + music.fadeRate_ * elapsedTime);
				if (music.fadeRate_ < 0.0f && music.fade_ <= 0.0f)
				{
					stopAt(music_, i);
				}
				else
				{
					music.channel_.setVolume(musicVolume_ * music.fade_);
				}
			}
		}

		public void playSound(SoundObj snd)
		{
			playSound(snd, (int)ChannelPriority.MIN);
		}

		public void playSound(SoundObj snd, ChannelPriority priority)
		{
			playSound(snd, (int)priority);
		}

		/// <summary>
		/// With every effect channel busy, the sound takes the channel of the lowest-priority (then
		/// oldest) effect if its own priority is at least as high; otherwise it is not played.
		/// </summary>
		public void playSound(SoundObj snd, int priority)
		{
			if (snd == null || snd.snd_ == null)
			{
				return;
			}

			removeFinished(sfx_);
			if (sfx_.Count >= MAX_SFX_CHANNELS)
			{
				int lowest = 0;
				for (int i = 1; i < sfx_.Count; ++i)
				{
					if (sfx_[i].priority_ < sfx_[lowest].priority_)
					{
						lowest = i;
					}
				}
				if (sfx_[lowest].priority_ > priority)
				{
					return;
				}
				stopAt(sfx_, lowest);
			}

			PlayingSound sound = new PlayingSound();
			sound.priority_ = priority;
			sound.channel_ = new SoundChannel(snd.snd_, sfxVolume_, false, SFX_SOURCE_PRIORITY, 0.0f);
			sfx_.Add(sound);
		}

		/// <summary>
		/// Loops the sound until it is stopped. At most MAX_INTERRUPTABLE_SOUNDS play; a new one
		/// interrupts the oldest. Without a clip nothing plays, and stopping the id does nothing.
		/// </summary>
		public SoundId playInterruptableSound(SoundObj snd)
		{
			SoundId id = new SoundId();
			if (snd != null && snd.snd_ != null)
			{
				if (interruptables_.Count >= MAX_INTERRUPTABLE_SOUNDS)
				{
					stopAt(interruptables_, 0);
				}

				PlayingSound sound = new PlayingSound();
				sound.id_ = id;
				sound.channel_ = new SoundChannel(snd.snd_, sfxVolume_, true, SFX_SOURCE_PRIORITY, 0.0f);
				interruptables_.Add(sound);
			}
			return id;
		}

		public void stopInterruptableSound(SoundId id)
		{
			int index = indexOf(interruptables_, id);
			if (index >= 0)
			{
				stopAt(interruptables_, index);
			}
		}

		public void stopAllInterruptableSounds()
		{
			for (int i = interruptables_.Count - 1; i >= 0; --i)
			{
				stopAt(interruptables_, i);
			}
		}

		public SoundId playMusic(SoundObj music)
		{
			return playMusic(music, true, 0.0f, true);
		}

		/// <summary>
		/// Starts at position (seconds); fadeIn raises the volume from silence over
		/// MUSIC_FADE_IN_TIME. Music already playing goes on until stopMusic.
		/// </summary>
		public SoundId playMusic(SoundObj music, bool fadeIn, float position, bool loop)
		{
			SoundId id = new SoundId();
			if (music != null && music.snd_ != null)
			{
				addMusic(id, new SoundChannel(music.snd_, 0.0f, loop, MUSIC_SOURCE_PRIORITY, position), fadeIn);
			}
			return id;
		}

		public SoundId playMusic(SoundObj intro, SoundObj loop)
		{
			return playMusic(intro, loop, true, 0.0f, true);
		}

		/// <summary>
		/// Plays intro once, then loop (once more, or endlessly with loopMoreThanOnce).
		/// </summary>
		public SoundId playMusic(SoundObj intro, SoundObj loop, bool fadeIn, float position, bool loopMoreThanOnce)
		{
			SoundId id = new SoundId();
			if (intro != null && intro.snd_ != null && loop != null && loop.snd_ != null)
			{
				addMusic(id, new SoundChannelLoop(intro.snd_, loop.snd_, 0.0f, MUSIC_SOURCE_PRIORITY, position,
				                                  loopMoreThanOnce), fadeIn);
			}
			return id;
		}

		public void stopMusic(SoundId id)
		{
			stopMusic(id, MUSIC_FADE_OUT_TIME);
		}

		/// <summary>
		/// Fades the music out at the rate that takes full volume to silence in fadeOutTime, then
		/// stops it; 0 stops it at once. Unknown or null ids are ignored.
		/// </summary>
		public void stopMusic(SoundId id, float fadeOutTime)
		{
			int index = indexOf(music_, id);
			if (index < 0)
			{
				return;
			}

			if (fadeOutTime <= 0.0f)
			{
				stopAt(music_, index);
			}
			else
			{
				music_[index].fadeRate_ = -1.0f / fadeOutTime;
			}
		}

		public float getMusicVolume()
		{
			return musicVolume_;
		}

		public void setMusicVolume(float volume)
		{
			musicVolume_ = volume;
			foreach (PlayingSound music in music_)
			{
				music.channel_.setVolume(musicVolume_ * music.fade_);
			}
		}

		public float getSfxVolume()
		{
			return sfxVolume_;
		}

		public void setSfxVolume(float volume)
		{
			sfxVolume_ = volume;
			foreach (PlayingSound sound in sfx_)
			{
				sound.channel_.setVolume(sfxVolume_);
			}
			foreach (PlayingSound sound in interruptables_)
			{
				sound.channel_.setVolume(sfxVolume_);
			}
		}

		private void addMusic(SoundId id, SoundChannel channel, bool fadeIn)
		{
			PlayingSound music = new PlayingSound();
			music.id_ = id;
			music.channel_ = channel;
			if (fadeIn)
			{
				music.fade_ = 0.0f;
				music.fadeRate_ = 1.0f / MUSIC_FADE_IN_TIME;
			}
			channel.setVolume(musicVolume_ * music.fade_);
			music_.Add(music);
		}

		private static int indexOf(List<PlayingSound> sounds, SoundId id)
		{
			if (id != null)
			{
				for (int i = 0; i < sounds.Count; ++i)
				{
					// Clones of an id keep its number, so ids compare by number.
					if (sounds[i].id_.id_ == id.id_)
					{
						return i;
					}
				}
			}
			return -1;
		}

		private static void stopAt(List<PlayingSound> sounds, int index)
		{
			SoundChannel channel = sounds[index].channel_;
			channel.stop();
			channel.free();
			sounds.RemoveAt(index);
		}

		private static void removeFinished(List<PlayingSound> sounds)
		{
			for (int i = sounds.Count - 1; i >= 0; --i)
			{
				if (!sounds[i].channel_.isPlaying())
				{
					sounds[i].channel_.free();
					sounds.RemoveAt(i);
				}
			}
		}
	}
}
