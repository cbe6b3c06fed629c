/*
 * Extends the file data with what only a full level carries: timed track events, collectable
 * spawns grouped by type, encounter difficulty settings keyed by track id, two story entries and
 * an optional seed. Its getters are polled with the player's progress: events within a distance
 * window, and collectables whose distance has been reached, which are flagged so each is returned
 * only once.
 */
using System.Collections.Generic;

namespace LevelDecoder
{
    public class LevelFile : FileData
    {
        public List<TrackEventData> events;
        public Dictionary<Collectable.Type, List<CollectableSpawn>> collectableSpawns;

        public Dictionary<int, Encounter.Difficulty> encounterDifficulties;

        public StoryData[] storyData;
        /// <summary>
        /// Zero means unseeded; IsSeeded tests against it, so a file seed of 0 cannot be told apart
        /// from no seed.
        /// </summary>
        int _seed;

        public LevelFile() : base()
        {
            this.events = new List<TrackEventData>();
            this.collectableSpawns = new Dictionary<Collectable.Type, List<CollectableSpawn>>();
            this.encounterDifficulties = new Dictionary<int, Encounter.Difficulty>();

            // Two slots, matching the two story texts and speakers Loader reads.
            this.storyData = new StoryData[2];
        }

        public int Seed
        {
            get { return _seed; }
            set { _seed = value; }
        }

        public bool IsSeeded()
        {
            return Seed != 0;
        }

        public void AddTrackEvents(List<TrackEventData> events)
        {
            // Keeps the caller's list itself, not a copy.
            this.events = events;
        }

        /// <summary>
        /// Spawns with zero amount are discarded. The stored distance is shifted down by
        /// Core.DistanceOffset, which GetCollectablesAtDistance undoes when it hands the spawn out.
        /// </summary>
        public void AddCollectables(CollectableSpawn collectableSpawn)
        {
            if (collectableSpawn.amount == 0) return;

            if (!collectableSpawns.ContainsKey(collectableSpawn.type))
                collectableSpawns.Add(collectableSpawn.type, new List<CollectableSpawn>());

            collectableSpawn.distance -= Core.DistanceOffset;

            collectableSpawns[collectableSpawn.type].Add(collectableSpawn);
        }

        /// <summary>
        /// None asks for auto-detection; any other value is stored as given. Either way the chosen
        /// type is returned.
        /// </summary>
        public LevelType SetLevelType(LevelType levelType)
        {
            if (levelType != LevelType.None)
                meta.type = levelType;
            else
                meta.type = AutoDetermineLevelType();

            return meta.type;
        }

        /// <summary>
        /// Fewer than three pieces counts as Infinite even when story text exists; e.g. two pieces
        /// with text give Infinite, five with text give Story, five without give Custom.
        /// </summary>
        public LevelType AutoDetermineLevelType()
        {
            if (this.trackPieces.Count < 3) return LevelType.Infinite;

            if (this.storyData != null)
                if (this.storyData[0].text != null || this.storyData[1].text != null)
                    return LevelType.Story;

            return LevelType.Custom;
        }

        public void AddStoryData(StoryData[] storyDatas)
        {
            this.storyData = storyDatas;
        }

        /// <summary>
        /// Dictionary.Add throws if trackId already has settings.
        /// </summary>
        public void AddEncounterSettings(int trackId, Encounter.Difficulty diff)
        {
            this.encounterDifficulties.Add(trackId, diff);
        }

        /// <summary>
        /// Keys are shifted by Core.TrackOffset here but not on insertion; Loader stores piece k
        /// under k + 1, so the same index that GetObstaclesForPiece takes finds that piece's
        /// settings. Missing entries give null.
        /// </summary>
        public Encounter.Difficulty GetEncounterDifficulty(int trackId)
        {
            if (encounterDifficulties.ContainsKey(trackId - Core.TrackOffset)) return encounterDifficulties[trackId - Core.TrackOffset];

            return null;
        }

        /// <summary>
        /// Both bounds are inclusive and activated events are skipped; nothing is marked activated
        /// here, so unless the caller does it the same events come back on the next call.
        /// </summary>
        public List<TrackEventData> GetEventsInRange(float min, float max)
        {
            List<TrackEventData> eventsInRange = new List<TrackEventData>();

            for (int i = 0; events != null && i < events.Count; i++)
            {
                TrackEventData eventData = events[i];

                if (eventData.distance >= min && eventData.distance <= max && !eventData.activated)
                {
                    eventsInRange.Add(events[i]);
                }
            }

            return eventsInRange;
        }

        /// <summary>
        /// A spawn is due once distance - Core.DistanceOffset reaches its stored distance. For one
        /// added through AddCollectables at 120, the stored value is 120 - offset, so it is
        /// returned once distance is 120 or more, whatever the offset is; spawns placed straight
        /// into the dictionary need a distance of at least their value plus the offset.
        /// </summary>
        public List<CollectableSpawn> GetCollectablesAtDistance(Collectable.Type type, int distance)
        {
            List<CollectableSpawn> collectables = new List<CollectableSpawn>();
            List<CollectableSpawn> collectablesToCheck;
            if (collectableSpawns.ContainsKey(type))
                collectablesToCheck = collectableSpawns[type];
            else
                return collectables;

            for (int i = 0; i < collectablesToCheck.Count; i++)
            {
                CollectableSpawn collectableSpawn = collectablesToCheck[i];

                if (distance - Core.DistanceOffset < collectableSpawn.distance || collectableSpawn.spawned) continue;

                // Restores the original distance and flags the spawn, then writes it back into the
                // list slot so the change persists and later calls skip it.
                collectableSpawn.distance += Core.DistanceOffset;
                collectableSpawn.spawned = true;
                collectables.Add(collectableSpawn);
                collectablesToCheck[i] = collectableSpawn;
            }
            return collectables;
        }
    }
}
