using Sound;
using Loading;
using System.Collections.Generic;
using Util;

namespace Game
{
    /*! 
    \brief Generic container class for music sounds.
    */
    public abstract class GameMusic
    {
        /*! Abstract play time getter. */
        internal abstract float getPlayTime();

        /*! Abstract Play method. */
        internal abstract void play();

        /*! Abstract PlayOnce method. */
        internal abstract void playOnce();

        /*! Abstract Stop method. */
        internal abstract void stop(float fadeOutTime);

        /*! Abstract Music Active check. */
        internal abstract bool isPlaying();

        /*!  Gets the name of the song. */
        internal abstract string getName();
    }

    /*!
    \brief Generic container class for looping music.
    */
    public class GameMusicLoop : GameMusic
    {
        /*! Returns the loadables for this class. Uses reflection to call. */
        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadableList = new List<Loadable>();
            loadableList.Add(LoadableSoundObj.CreateInstance("Music", null, SetLoop));

            return loadableList;
        }

        /*! 
        \brief Called as a callback by Loadable when the music is ready. Set the music.
        */
        private static void SetLoop(object target, SoundObj val)
        {
            // Downcast to our target type.
            GameMusicLoop data = target as GameMusicLoop;
            // The loadable target is assumed to be a GameMusicLoop; any other type makes the
            // downcast null, and the assignment then throws.
            data.music_ = val;
        }

        internal override float getPlayTime()
        {
            return music_.getPlayTime();
        }

        /*! 
        \brief Plays the object.
        */
        internal override void play()
        {
            id_ = SoundMgr.Instance.playMusic(music_);
        }

        /*!
        \brief Plays the object once, without looping.
        */
        internal override void playOnce()
        {
            // Compared with play, the extra arguments turn off looping for a single playthrough.
            id_ = SoundMgr.Instance.playMusic(music_, false, 0.0f, false);
        }

        /*! 
        \brief Stops the object playing music.
        */
        internal override void stop(float fadeOutTime)
        {
            SoundMgr.Instance.stopMusic(id_, fadeOutTime);
            // Clearing the id is what makes isPlaying report false. It does not track whether the
            // sound ended on its own.
            id_ = null;
        }

        /*! 
        \brief Returns true if this music object is playing.
        */
        internal override bool isPlaying()
        {
            return id_ != null;
        }

        /*! 
        \brief Returns the name of the Sound assocaited with this object.
        */
        internal override string getName()
        {
            return music_.getName();
        }

        /* Private Members. */
        private SoundObj music_;
        private SoundId id_;
    }

    /*!
    \brief Generic container class for music where we play an intro
    */
    public class GameMusicIntroAndLoop : GameMusic
    {
        /*! Returns the loadables for this class. Uses reflection to call. */
        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadableList = new List<Loadable>();
            loadableList.Add(LoadableSoundObj.CreateInstance("Intro Music", null, SetIntro));
            loadableList.Add(LoadableSoundObj.CreateInstance("Loop Music", null, SetLoop));

            return loadableList;
        }

        /*! 
        \brief Called as a callback by Loadable when the music is ready. Set the intro.
        */
        private static void SetIntro(object target, SoundObj val)
        {
            // Downcast to our target type.
            GameMusicIntroAndLoop data = target as GameMusicIntroAndLoop;
            data.intro_ = val;
        }

        /*! 
        \brief Called as a callback by Loadable when the music is ready. Set the loop.
        */
        private static void SetLoop(object target, SoundObj val)
        {
            // Downcast to our target type.
            GameMusicIntroAndLoop data = target as GameMusicIntroAndLoop;
            data.loop_ = val;
        }

        internal override float getPlayTime()
        {
            // This is the intro plus one pass of the loop, not the length of endless playback.
            return intro_.getPlayTime() + loop_.getPlayTime();
        }

        /*! 
        \brief Plays the object.
        */
        internal override void play()
        {
            id_ = SoundMgr.Instance.playMusic(intro_, loop_);
        }

        /*!
        \brief Plays the object once, without looping.
        */
        internal override void playOnce()
        {
            id_ = SoundMgr.Instance.playMusic(intro_, loop_, false, 0.0f, false);
        }

        /*! 
        \brief Stops the object playing music.
        */
        internal override void stop(float fadeOutTime)
        {
            SoundMgr.Instance.stopMusic(id_, fadeOutTime);
            id_ = null;
        }

        /*! 
        \brief Returns true if this music object is playing.
        */
        internal override bool isPlaying()
        {
            return id_ != null;
        }

        /*! 
        \brief Returns the name of the Sound assocaited with this object.
        */
        internal override string getName()
        {
            // The two names are joined with "~", so a name containing "~" cannot be split back
            // apart unambiguously.
            return intro_.getName() + LOOP_SEPERATOR + loop_.getName();
        }

        // Local Memebrs.
        private static readonly string LOOP_SEPERATOR = "~";
        private SoundObj intro_;
        private SoundObj loop_;
        private SoundId id_;
    }
}
