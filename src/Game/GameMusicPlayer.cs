using System;
using System.Collections.Generic;

using Loading;
using Math;
using Sound;

namespace Game
{
	/// <summary>
	/// Singleton music picker; each song's name keys indexSinceLastPlayed_, so song names must be
	/// unique across the menu, map and game lists or they share one replay history.
	/// </summary>
	public class GameMusicPlayer : LoadableDataObject
	{
		internal static readonly float MUSIC_FADE_OUT_TIME = 5; //The time we have to fade out the current song before a new one starts

		private static readonly float NO_QUEUED_SONG_TIME = -1;
		private static readonly float QUEUED_SONG_DELAY = 2.5f; //The amount of time to wait before starting the next song after fading out the current song
		
		public static readonly GameMusicPlayer Instance = new GameMusicPlayer();
		
		private int minimumSongsBeforeReplay_; //The minimum amount of songs to play before allowing a previous song to replay
		private List<GameMusic> menuMusics_;
		private List<GameMusic> mapMusics_;
		private List<GameMusic> gameMusics_;
		
		private float timeUntilNextSong_ = NO_QUEUED_SONG_TIME; //The amount of time until playing the next song
		private float timeUntilStopSong_ = NO_QUEUED_SONG_TIME; //The amount of time until stopping the next song
		
		private int nextIndex_; //The index of the song to play next
		private Dictionary<string, int> indexSinceLastPlayed_ = new Dictionary<string, int>(); //Remembers the highest index when playing each song
		
		private GameMusic currMusic_;
		
		private GameMusicPlayer()
		{
		}
		
		
		private static List<Loadable> GetLoadables()
		{
			List<Loadable> loadables = new List<Loadable>();
			// SongsBeforeReplay is listed first so the setters below already see its value when
			// they seed each song's last-played index.
			loadables.Add(LoadableInt.CreateInstance("SongsBeforeReplay", 5, SetMinimumSongsBeforeReplay));
			loadables.Add(LoadableList.CreateInstance<GameMusic>("MenuMusics", null, SetMenuMusics));
			loadables.Add(LoadableList.CreateInstance<GameMusic>("MapMusics", null, SetMapMusics));
			loadables.Add(LoadableList.CreateInstance<GameMusic>("GameMusics", null, SetGameMusics));
			return loadables;
		}
		
		private static void SetMinimumSongsBeforeReplay(object target, int val)
		{
			Instance.minimumSongsBeforeReplay_ = val;
		}
		
		private static void SetMenuMusics(object target, List<GameMusic> val)
		{
			Instance.menuMusics_ = val;
			foreach(GameMusic menuMusic in val)
				Instance.indexSinceLastPlayed_[menuMusic.getName()] = -Instance.minimumSongsBeforeReplay_;
		}
		
		private static void SetMapMusics(object target, List<GameMusic> val)
		{
			Instance.mapMusics_ = val;
			foreach(GameMusic mapMusic in val)
				Instance.indexSinceLastPlayed_[mapMusic.getName()] = -Instance.minimumSongsBeforeReplay_;
		}
		
		private static void SetGameMusics(object target, List<GameMusic> val)
		{
			Instance.gameMusics_ = val;
			foreach(GameMusic gameMusic in val)
				Instance.indexSinceLastPlayed_[gameMusic.getName()] = -Instance.minimumSongsBeforeReplay_;
		}

		
		public void playMenuMusic()
		{
			GameMusic music = SelectNextMusic(menuMusics_);
			playMusic(music);
		}
		
		public void playMapMusic()
		{
			GameMusic music = SelectNextMusic(mapMusics_);
			playMusic(music);
		}
		
		public void playGameMusic()
		{
			GameMusic music = SelectNextMusic(gameMusics_);
			playMusic(music);
		}
		
		public void playSurvivalMusic()
		{
			GameMusic music = SelectNextMusic(gameMusics_);
			playMusicOnce(music);
		}
		
		private GameMusic SelectNextMusic(List<GameMusic> potentialSelections)
		{
			// The list must hold at least one song; an empty list throws here.
			GameMusic bestMusic = potentialSelections[0];
			
			//Construct lists of the valid and replaceable potential music
			List<GameMusic> canReplaceMusics = new List<GameMusic>();
			List<GameMusic> replaceableMusics = new List<GameMusic>();
			foreach(GameMusic music in potentialSelections)
			{
				int lastPlayedIndex = indexSinceLastPlayed_[music.getName()];
				int indexDifference = nextIndex_ - lastPlayedIndex;
				// Songs played at least minimumSongsBeforeReplay_ indices ago are eligible; the
				// rest only compete when nothing is eligible.
				if(indexDifference >= minimumSongsBeforeReplay_)
					replaceableMusics.Add(music);
				else
					canReplaceMusics.Add(music);
			}
			
			//Determine if no music was replaceable
			if(replaceableMusics.Count == 0)
			{
				//Find the song that's been waiting the longest out of all the choices
				bestMusic = canReplaceMusics[0];
				// Fallback picks the song waiting longest, breaking ties at random.
				int bestIndex = nextIndex_ - indexSinceLastPlayed_[bestMusic.getName()];
				int songCount = canReplaceMusics.Count;
				
				List<GameMusic> bestOptions = new List<GameMusic>();
				bestOptions.Add(bestMusic);
				for(int i = 1; i < songCount; ++i)
				{
					GameMusic cmpMusic = canReplaceMusics[i];
					int cmpLastPlayedIndex = indexSinceLastPlayed_[cmpMusic.getName()];
					int cmpIndexDifference = nextIndex_ - cmpLastPlayedIndex;
					
					if(cmpIndexDifference > bestIndex) //New longest index
					{
						bestIndex = cmpIndexDifference;
						bestMusic = cmpMusic;
						bestOptions.Clear();
						bestOptions.Add(bestMusic);
					}
					else if(cmpIndexDifference == bestIndex) //Tied with another potential
						bestOptions.Add(cmpMusic);
				}
				
				//Randomly select from the best options
				bestMusic = bestOptions[RandomMgr.Instance.randIntUpto(bestOptions.Count)];
			}
			else
			{
				//Determine the combined weight of all the potential music
				int totalMusicWeight = 0;
				foreach(GameMusic music in replaceableMusics)
				{
					int lastPlayedIndex = indexSinceLastPlayed_[music.getName()];
					int indexDifference = nextIndex_ - lastPlayedIndex;
					// Weight is the squared wait, so a song waiting 6 indices is four times as
					// likely as one waiting 3 (36 vs 9).
					totalMusicWeight += MathUtil.Square(indexDifference);
				}
				
				//Determine which music to replay this round based on the weighted probability of all potential music
				int randWeight = RandomMgr.Instance.randIntUpto(totalMusicWeight);
				foreach(GameMusic music in replaceableMusics)
				{
					int lastPlayedIndex = indexSinceLastPlayed_[music.getName()];
					int indexDifference = nextIndex_ - lastPlayedIndex;
					randWeight -= MathUtil.Square(indexDifference);
					// Stops at the first song whose cumulative weight passes the draw; bestMusic
					// stays the list's first song if none does.
					if(randWeight < 0)
					{
						bestMusic = music;
						break;
					}
				}
			}
			
			return bestMusic;
		}
		
		private void playMusic(GameMusic music)
		{
			//Update the music that is currently being played
			clearCurrentMusic();
			// Must run before currMusic_ is replaced; it also stamps the chosen song with the
			// current index.
			ageOtherMusic(music);
			
			//Play the newly selected music
			music.play();
			
			currMusic_ = music;
		}
		
		private void playMusicOnce(GameMusic music)
		{
			//Update the music that is currently being played
			clearCurrentMusic();
			ageOtherMusic(music);
			
			//Play the newly selected music
			music.playOnce();
			
			//Mark the time to stop this music
			timeUntilStopSong_ = music.getPlayTime() - MUSIC_FADE_OUT_TIME;
			
			currMusic_ = music;
		}
		
		private void clearCurrentMusic()
		{
			//Fade out the current song
			if(currMusic_ != null)
				currMusic_.stop(SoundMgr.MUSIC_FADE_OUT_TIME);
			
			//If a song has been queued to follow, clear it
			timeUntilNextSong_ = NO_QUEUED_SONG_TIME;
			// Any new song cancels a pending stop or queued follow-up from a survival song.
			timeUntilStopSong_ = NO_QUEUED_SONG_TIME;
		}
		
		private void ageOtherMusic(GameMusic music)
		{
			//Update the index that last playing this music
			int lastPlayedIndex = indexSinceLastPlayed_[music.getName()];
			indexSinceLastPlayed_[music.getName()] = nextIndex_;
			
			//Update the next index only if enough indices have passed for the music prior
			//This allows us to explicitly prevent the same song from playing more than once
			int indexDifference = nextIndex_ - lastPlayedIndex;
			// nextIndex_ only advances for a song that was eligible, so replaying a song from the
			// fallback path does not age the others.
			if(indexDifference >= minimumSongsBeforeReplay_)
				++nextIndex_;
		}
		
		public void update(float elapsedTime)
		{
			//Queue up a new song to play while the current one fades out
			if(timeUntilNextSong_ > 0)
			{
				timeUntilNextSong_ -= elapsedTime;
				// A queued follow-up always uses the game list via playSurvivalMusic, so survival
				// music keeps chaining.
				if(timeUntilNextSong_ <= 0) //New song is coming up fast!
				{
					timeUntilNextSong_ = NO_QUEUED_SONG_TIME;
					playSurvivalMusic();
				}
			}
			
			// Timers count down only while positive; NO_QUEUED_SONG_TIME (-1) marks them idle.
			if(timeUntilStopSong_ > 0)
			{
				timeUntilStopSong_ -= elapsedTime;
				if(timeUntilStopSong_ <= 0)
				{
					timeUntilStopSong_ = NO_QUEUED_SONG_TIME;
					
					//Fade out current music (since the game has over we have to do this manually)
					if(currMusic_ != null)
					{
						currMusic_.stop(MUSIC_FADE_OUT_TIME);
						
						//Trigger a playtime to play after a brief delay
						timeUntilNextSong_ = QUEUED_SONG_DELAY + MUSIC_FADE_OUT_TIME;
					}
				}
			}
		}
	}
}
