/*
 * Drives the creature side of a map. It advances every wave's spawn schedule, releases delayed
 * spawns when their timers run out, updates live creatures and frees dead ones, and finishes its
 * action once nothing is left to spawn or alive. Waves call back into the createCreature overloads
 * to add creatures, and the nav grid reports added or removed goal layers so waiting spawns keep
 * valid layer indices. It also derives a final-wave warning time from the latest wave start, can
 * jump ahead to just before the next wave, and answers area and kill queries over its creature
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game {

    public class SpawningMgr : Util.ActionDrivenObject, Loading.LoadableDataObject,
        Nav.INavGridGoalListener {

        /// <summary>
        /// Seconds before the last wave's start at which the final-wave warning fires.
        /// </summary>
        internal static readonly float INCOMING_WARNING_TIME = 15f;
        internal static readonly float WARNING_DURATION = 7f;

        /// <summary>
        /// Filled by the loader through GetLoadables, which sets these fields by name.
        /// </summary>
        internal static Sound.SoundObj WaveStartSnd;
        internal static Sound.SoundObj FinalWaveSnd;

        private GameMap mapRef_;
        private CombatEngine combatEngRef_;

        /// <summary>
        /// Spawn points come from the map; one no-wall nav object is created per point and freed in
        /// free.
        /// </summary>
        private List<UnityEngine.Vector2> spawnPoints_;
        private List<Nav.NavGridNoWallObject> spawnNoWallObjs_ = new List<Nav.NavGridNoWallObject>();
        private List<Creature> creatures_ = new List<Creature>();

        /// <summary>
        /// Seconds since the manager started, advanced only while its action state is STARTED.
        /// </summary>
        private float currTime_;
        private float finalWaveTime_;
        private float finalWaveStartTime_;
        private List<WaveInfo> waveInfos_;

        /// <summary>
        /// Creatures queued by createDelayedCreature, each with its own countdown and nav layer.
        /// </summary>
        private List<SpawningInfo> delayedSpawns_ = new List<SpawningInfo>();

        /// <summary>
        /// Called with the number of seconds that skipToNextWave jumped ahead.
        /// </summary>
        private System.Action<float> onSkippedTime_;

        public SpawningMgr(GameMap mapRef, CombatEngine combatEngRef,
            System.Action<float> onSkippedTime) {
            mapRef_ = mapRef;
            combatEngRef_ = combatEngRef;
            onSkippedTime_ = onSkippedTime;

            Nav.NavGrid navGrid = mapRef_.getGridRef();
            spawnPoints_ = mapRef.getSpawnPoints();
            int spawnPointCount = spawnPoints_.Count;
            for (int i = 0; i < spawnPointCount; ++i) {
                UnityEngine.Vector2 pos = spawnPoints_[i];
                Nav.NavGridNoWallObject noWallObj = navGrid.createNoWallObject(pos);
                spawnNoWallObjs_.Add(noWallObj);
            }

            waveInfos_ = mapRef.getWaveInfos();
            finalWaveStartTime_ = 0f;
            // Finds the latest wave start time, with 0 as the floor when the list is empty.
            int waveInfoCount = waveInfos_.Count;
            for (int i = 0; i < waveInfoCount; ++i) {
                WaveInfo waveInfo = waveInfos_[i];
                if (finalWaveStartTime_ < waveInfo.startTime_) {
                    finalWaveStartTime_ = waveInfo.startTime_;
                }
            }
            // With a latest start of 120, the warning fires at 105 and getFinalWaveStartTime
            // reports 112.
            finalWaveTime_ = finalWaveStartTime_ - INCOMING_WARNING_TIME;
            finalWaveStartTime_ = finalWaveTime_ + WARNING_DURATION;
            currTime_ = 0f;

            // Registered for goal add and remove callbacks; free removes the registration.
            navGrid.addGoalListener(this);
        }

        static List<Loading.Loadable> GetLoadables() {
            List<Loading.Loadable> list = new List<Loading.Loadable>();

            // The name strings passed to the callbacks must match the static field names above,
            // since the callback assigns by name.
            list.Add(Sound.LoadableSoundObj.CreateInstance(
                "SpawnSound",
                null,
                Loading.LoadableUtil.SetVarByNameCallback<SpawningMgr, Sound.SoundObj>("WaveStartSnd")));
            list.Add(Sound.LoadableSoundObj.CreateInstance(
                "FinalWaveSnd", null,
                Loading.LoadableUtil.SetVarByNameCallback<SpawningMgr, Sound.SoundObj>("FinalWaveSnd")));

            return list;
        }

        static Loading.LoadBehavior GetLoadBehavior() {
            return Loading.LoadBehavior.LOAD_IN_BACKGROUND;
        }

        public float getFinalWaveStartTime() {
            return finalWaveStartTime_;
        }

        public void update(float elapsedTime) {
            // Nothing advances unless the action is STARTED, so waves, delayed spawns and
            // creatures all freeze together.
            if (getState() == Util.ActionState.STARTED) {
                currTime_ += elapsedTime;
            } else {
                // don't continue to simulate
                return;
            }

            // Setting the threshold to float.MaxValue makes the warning fire only once.
            if (currTime_ > finalWaveTime_) {
                finalWaveTime_ = float.MaxValue;

                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.displayLogMsg("Final wave detected", MsgType.WARNING);
                Sound.SoundMgr.Instance.playSound(FinalWaveSnd, 1000);
            }

            // spawn request
            int delayedSpawnsCount = delayedSpawns_.Count;
            // Removal swaps the last entry into slot i, so i stays put and the swapped entry is
            // checked in the same pass.
            for (int i = 0; i < delayedSpawnsCount; ) {
                SpawningInfo delayedSpawn = delayedSpawns_[i];
                delayedSpawn.delay_ -= elapsedTime;
                if (delayedSpawn.delay_ <= 0) {
                    int numOfLayers = mapRef_.getGridRef().getNumberOfGoalLayers();
                    // Clamps to the highest existing goal layer; for example, a stored layer 5
                    // with 3 layers spawns on layer 2.
                    int navLayer = Mathf.Min(numOfLayers - 1, delayedSpawn.navLayer_);

                    createCreature(null, delayedSpawn.type_, delayedSpawn.hp_, delayedSpawn.def_,
                        false, delayedSpawn.pos_, navLayer);
                    NavPathUtil.RemoveAtWithLastSwap(delayedSpawns_, i);
                    delayedSpawn.free();
                    --delayedSpawnsCount;
                } else {
                    ++i;
                }
            }

            // update waves
            bool allWavesSpawnFinished = true;
            bool soundPlayed = false;
            int waveCount = waveInfos_.Count;
            for (int i = 0; i < waveCount; ++i) {
                WaveInfo wave = waveInfos_[i];
                // Waves that have already finished are skipped, so the end event fires only on the
                // frame a wave's last creature spawns.
                bool finished = wave.finishedSpawning();
                if (!finished) {
                    bool wasStarted = wave.startedSpawning();
                    wave.update(elapsedTime, this);

                    bool started = wave.startedSpawning();
                    if (started && !wasStarted) {
                        EventWaveStart waveStartEvent = new EventWaveStart(i);
                        Game game = GameMgr.Instance.getGame();
                        game.broadcastEvent(waveStartEvent);
                        // Several waves can start in the same frame; each gets its own start
                        // event, but the sound plays only once.
                        if (!soundPlayed) {
                            soundPlayed = true;
                            Sound.SoundMgr.Instance.playSound(WaveStartSnd, 1000);
                        }
                    }

                    finished = wave.finishedSpawning();
                    if (finished) {
                        EventWaveEnd waveEndEvent = new EventWaveEnd(i);
                        Game game = GameMgr.Instance.getGame();
                        game.broadcastEvent(waveEndEvent);
                    } else {
                        allWavesSpawnFinished = false;
                    }
                }
            }

            // update creatures
            int creatureCount = creatures_.Count;
            // Dead creatures are freed and dropped here with the same swap removal, so list order
            // is not kept.
            for (int i = 0; i < creatureCount; ) {
                Creature creature = creatures_[i];
                if (creature.isDead()) {
                    creature.free();
                    NavPathUtil.RemoveAtWithLastSwap(creatures_, i);
                    --creatureCount;
                } else {
                    creature.update(elapsedTime);
                    ++i;
                }
            }

            // Finishes only when no creature is alive, no delayed spawn is waiting and every wave
            // has spawned its full quantity.
            if (creatures_.Count == 0 && delayedSpawns_.Count == 0 && allWavesSpawnFinished) {
                finish();
            }
        }

        /// <summary>
        /// Marks the base type of every wave as seen, whether or not the wave has spawned.
        /// </summary>
        public void updateSeenCreatures() {
            int count = waveInfos_.Count;
            for (int i = 0; i < count; ++i) {
                WaveInfo waveInfo = waveInfos_[i];
                PlayerStats.Instance.seenCreature(waveInfo.type_);
            }
        }

        /// <summary>
        /// Returns the consecutive waves that share the start time of the first wave after
        /// lastDisplayedWave, or of the first wave overall when lastDisplayedWave is not in the
        /// list. For example, with starts 0, 0, 30, 30, 60 and the second wave given, it returns
        /// the two waves at 30; with the last wave given, it returns an empty list.
        /// </summary>
        public List<WaveInfo> getNextWaveInfoRefs(WaveInfo lastDisplayedWave) {
            List<WaveInfo> infos = new List<WaveInfo>();
            int index = waveInfos_.IndexOf(lastDisplayedWave);
            if (index >= 0) {
                float nextWaveTime = -1f;
                int count = waveInfos_.Count;
                for (int i = index + 1; i < count; ++i) {
                    WaveInfo info = waveInfos_[i];
                    if (nextWaveTime < 0f) {
                        infos.Add(info);
                        nextWaveTime = info.startTime_;
                    } else if (info.startTime_ == nextWaveTime) {
                        infos.Add(info);
                    } else {
                        break;
                    }
                }
            } else {
                WaveInfo info = waveInfos_[0];
                infos.Add(info);
                float nextWaveTime = info.startTime_;
                int count = waveInfos_.Count;
                for (int i = 1; i < count; ++i) {
                    info = waveInfos_[i];
                    if (info.startTime_ == nextWaveTime) {
                        infos.Add(info);
                    } else {
                        break;
                    }
                }
            }
            return infos;
        }

        /// <summary>
        /// Jumps to just before the first wave whose start lies ahead; for example, at 10 with the
        /// next start at 30 it advances 19.999999 seconds. Gaps under 0.000002 are halved instead,
        /// so the jump never reaches the start. Waves from that one on are advanced by the same
        /// amount, then onSkippedTime_ is told, and 0 is returned when no wave lies ahead.
        /// </summary>
        public float skipToNextWave() {
            bool nextWaveFound = false;
            float nextWaveTime = -1f;

            int count = waveInfos_.Count;
            int i = 0;
            for (; i < count; ++i) {
                WaveInfo info = waveInfos_[i];
                if (currTime_ < info.startTime_) {
                    nextWaveFound = true;
                    nextWaveTime = info.startTime_;
                    break;
                }
            }

            if (nextWaveFound) {
                // go right before wave release
                float elapsedTime = nextWaveTime - currTime_;
                if (elapsedTime < 0.000002f) {
                    elapsedTime *= 0.5f;
                } else {
                    elapsedTime -= 0.000001f;
                }
                currTime_ += elapsedTime;

                for (; i < count; ++i) {
                    WaveInfo info = waveInfos_[i];
                    info.update(elapsedTime, this);
                }

                onSkippedTime_.Invoke(elapsedTime);

                return elapsedTime;
            }
            return 0f;
        }

        /// <summary>
        /// Uses a 0.000002 margin, so a wave that was just skipped to, now 0.000001 ahead, no
        /// longer counts as a next wave.
        /// </summary>
        public bool canSkipToNextWave() {
            bool nextWaveFound = false;
            int count = waveInfos_.Count;
            for (int i = 0; i < count; ++i) {
                WaveInfo info = waveInfos_[i];
                if (currTime_ + 0.000002f < info.startTime_) {
                    nextWaveFound = true;
                    break;
                }
            }

            return nextWaveFound;
        }

        /// <summary>
        /// Picks a random spawn point and places the creature on nav layer 0 with replaceExisting
        /// set.
        /// </summary>
        internal Creature createCreature(WaveInfo parentWave, CreatureType type,
            float hp, float def, bool canChange) {
            int spawnIndex = Math.RandomMgr.Instance.randIntUpto(spawnPoints_.Count);
            UnityEngine.Vector2 pos = spawnPoints_[spawnIndex];
            Creature creature = new Creature(pos, mapRef_,
                combatEngRef_, type,
                hp, def, true,
                0, parentWave, canChange);
            creatures_.Add(creature);
            return creature;
        }

        internal Creature createCreature(WaveInfo parentWave, CreatureType type,
            float hp, float def, bool canChange, UnityEngine.Vector2 pos) {
            return createCreature(parentWave, type, hp, def, canChange, pos, 0);
        }

        /// <summary>
        /// Used for given positions, such as delayed spawns, with replaceExisting off. Every
        /// overload adds the creature to creatures_, so update frees it once it is dead.
        /// </summary>
        internal Creature createCreature(WaveInfo parentWave, CreatureType type,
            float hp, float def, bool canChange,
            UnityEngine.Vector2 pos, int navLayer) {
            bool replaceExisting = false;
            Creature creature = new Creature(pos, mapRef_,
                combatEngRef_, type,
                hp, def, replaceExisting,
                navLayer, parentWave, canChange);
            creatures_.Add(creature);
            return creature;
        }

        internal void createDelayedCreature(float delay, UnityEngine.Vector2 pos,
            CreatureType type, float hp, float def, int navLayer) {
            SpawningInfo spawningInfo = new SpawningInfo(delay, pos, type, hp, def, navLayer);
            delayedSpawns_.Add(spawningInfo);
        }

        /// <summary>
        /// A removed goal layer shifts higher layers down by one, so the index of every waiting
        /// spawn at or above it drops to stay on the same layer, but never below layer 0.
        /// </summary>
        public void onGoalRemoved(int goalLayer) {
            // update deployable refs
            int delayedSpawnCount = delayedSpawns_.Count;
            for (int i = 0; i < delayedSpawnCount; ++i) {
                SpawningInfo delayedSpawn = delayedSpawns_[i];
                if (delayedSpawn.navLayer_ >= goalLayer && delayedSpawn.navLayer_ > 0) {
                    --(delayedSpawn.navLayer_);
                }
            }
        }

        /// <summary>
        /// Any waiting spawn on a layer above the new one is moved onto the new layer; spawns at or
        /// below it keep their layer.
        /// </summary>
        public void onGoalAdded(int goalLayer) {
            // update deployable refs
            int delayedSpawnCount = delayedSpawns_.Count;
            for (int i = 0; i < delayedSpawnCount; ++i) {
                SpawningInfo delayedSpawn = delayedSpawns_[i];
                if (delayedSpawn.navLayer_ > goalLayer) {
                    delayedSpawn.navLayer_ = goalLayer;
                }
            }
        }

        /// <summary>
        /// Dead creatures stay in creatures_ until the next update removes them, so this method and
        /// getAllCreatures skip them.
        /// </summary>
        public List<Creature> getCreaturesInArea(Collision.CollisionShape areaShape) {
            List<Creature> resultList = new List<Creature>();
            int count = creatures_.Count;
            for (int i = 0; i < count; ++i) {
                Creature creature = creatures_[i];
                if (!creature.isDead()) {
                    bool intersected = creature.hitObj_.collidesWithShape(areaShape);
                    if (intersected) {
                        resultList.Add(creature);
                    }
                }
            }
            return resultList;
        }

        public List<Creature> getAllCreatures() {
            List<Creature> resultList = new List<Creature>();
            int count = creatures_.Count;
            for (int i = 0; i < count; ++i) {
                Creature creature = creatures_[i];
                if (!creature.isDead()) {
                    resultList.Add(creature);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Forces a randomly chosen creature to die; dead creatures are freed on the next update.
        /// </summary>
        public bool killACreature() {
            // silently fail for the last creature
            int creaturesCount = creatures_.Count;
            if (creaturesCount > 0) {
                int index = Math.RandomMgr.Instance.randIntUpto(creaturesCount);
                Creature creature = creatures_[index];
                creature.forceDie();
            }
            
            return creatures_.Count > 1;
        }

        public override void free() {
            // Unregisters from the grid before freeing the lists, so no goal callback can reach
            // freed spawn infos.
            base.free();
            mapRef_.getGridRef().removeGoalListener(this);
            Util.ListUtil.ClearAndFree(creatures_);
            Util.ListUtil.ClearAndFree(delayedSpawns_);
            Util.ListUtil.ClearAndFree(spawnNoWallObjs_);
        }
    }
}
