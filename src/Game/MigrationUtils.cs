/*
 * Tracks whether a saved-game migration has already run, using a persisted flag that reads false
 * until FinishedMigration stores true.
 */
using Util;

namespace Game
{

    internal static class MigrationUtils
    {
        public static readonly string HAS_MIGRATED_SAVE_KEY = "HasMigratedSave"  ;

        public static bool ShouldMigrate()
        {
            return !PersistenceMgr.Instance.getBool(HAS_MIGRATED_SAVE_KEY, false);
        }  

        public static void FinishedMigration()
        {
            PersistenceMgr.Instance.setBool(HAS_MIGRATED_SAVE_KEY, true);
        }
    }
}                 
