// Music follows the volume the options set through its fades, and interruptable sounds stop when
// their shooter or the options window stops them.
using Game;
using Sound;
using UnityEngine;
using Xunit;

public class SoundTests
{
	[Fact]
	public void MusicVolumeAndInterruptableSoundsFollowTheirCallers()
	{
		Isolated.Run(typeof(SoundTests), nameof(MusicAndShots));
	}

	private static void MusicAndShots()
	{
		SoundMgr mgr = SoundMgr.Instance;
		mgr.init();
		SoundObj clip = new SoundObj { snd_ = new AudioClip { samples_ = 44100 } };

		// The options set a level's volume and later read it back to find the level to step from;
		// music fading in (over 2 s) takes a new volume at once, at its fade.
		mgr.setMusicVolume(SoundLevel.MID.getSoundMultiplier());
		SoundId music = mgr.playMusic(clip);
		AudioSource musicSource = LastSource();
		Step(mgr, 1);
		Assert.Equal(0.67f * 0.5f, musicSource.volume, 4);
		mgr.setMusicVolume(SoundLevel.HIGH.getSoundMultiplier());
		Assert.Equal(0.5f, musicSource.volume, 4);
		Assert.Same(SoundLevel.HIGH, SoundLevel.GetClosestLevel(mgr.getMusicVolume()));
		mgr.setMusicVolume(SoundLevel.HIGH.getNextLevel().getSoundMultiplier());
		Assert.Equal(0f, musicSource.volume);
		mgr.setMusicVolume(SoundLevel.LOW.getSoundMultiplier());
		Step(mgr, 2);
		Assert.Equal(0.33f, musicSource.volume, 4);

		// A shooter loops a sound per shot and stops it by its id when the shot dies.
		mgr.setSfxVolume(SoundLevel.LOW.getSoundMultiplier());
		mgr.playInterruptableSound(clip);
		AudioSource otherSource = LastSource();
		SoundId shot = mgr.playInterruptableSound(clip);
		AudioSource shotSource = LastSource();
		Step(mgr, 2.5f);
		Assert.True(shotSource.isPlaying);
		Assert.Equal(0.33f, shotSource.volume, 4);
		mgr.stopInterruptableSound(shot);
		Assert.False(shotSource.isPlaying);
		// Freeing the shooter stops its ids again, which leaves the other sound alone.
		mgr.stopInterruptableSound(shot);
		Assert.True(otherSource.isPlaying);

		// Opening the options window stops every interruptable sound, and not the music.
		mgr.stopAllInterruptableSounds();
		Assert.False(otherSource.isPlaying);
		Assert.True(musicSource.isPlaying);

		// Stopped music fades out over MUSIC_FADE_OUT_TIME, then stops.
		mgr.stopMusic(music);
		Step(mgr, SoundMgr.MUSIC_FADE_OUT_TIME / 2);
		Assert.Equal(0.33f * 0.5f, musicSource.volume, 4);
		Step(mgr, SoundMgr.MUSIC_FADE_OUT_TIME / 2);
		Assert.False(musicSource.isPlaying);
	}

	private static void Step(SoundMgr mgr, float time)
	{
		Host.RunFrame(time);
		mgr.update(time);
	}

	private static AudioSource LastSource()
	{
		return Host.SceneObjects().FindLast(go => go.GetComponent<AudioSource>() != null).GetComponent<AudioSource>();
	}
}
