/*
 * Keeps the static list of missions and links game events to them. Init must run first to build
 * the list. Game code then calls CheckMissions with an event category, which selects the mission
 * types tied to that category and asks each matching MissionItem to check its progress. The count
 * helpers read each item's percent and claimed state, ReInitItemsData reloads every item and
 * raises OnUpdated, and NewUserMission and GetUserMissionById create and look up the per-mission
 * records in the profile's u_missions list.
 */
using game.entities;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace game {
    static class MissionManager {

        /// <summary>
        /// Event categories passed to CheckMissions; each selects one or more TYPES.
        /// </summary>
        internal enum CHECK_TYPES {
            SCORE_LEVEL, GAME_COUNT, CAGES, POWERUP, MOVE_COUNT
        }

        /// <summary>
        /// Mission kinds; each TOT_ and PG_ pair is selected by the same CHECK_TYPES category.
        /// </summary>
        internal enum TYPES {
            TOT_SCORE, GAME_COUNT, LEVEL, TOT_CAGE_PLUS_POP, TOT_CAGE_CROSS_POP, PG_CAGE_PLUS_POP,
            PG_CAGE_CROSS_POP, TOT_POWERUP_USE, PG_POWERUP_USE, TOT_MOVE_COUNT, PG_MOVE_COUNT
        }

        /// <summary>
        /// Null until Init runs; missions are grouped by type, with targets rising within each
        /// group.
        /// </summary>
        internal static List<MissionItem> list;

        /// <summary>
        /// Starts with an empty handler so FireUpdate can invoke it when nobody has subscribed.
        /// </summary>
        internal static event Action OnUpdated = () => { };



        /// <summary>
        /// Calling it again replaces the list with new MissionItem objects, dropping any state held
        /// by the old ones.
        /// </summary>
        internal static void Init() {
            // Add all mission items
            list = new List<MissionItem>();
            // Arguments are index, type, coin reward, target and achievement id; indexes repeat
            // across types, and MissionItem packs the type into the id.
            list.Add(new MissionItem(1, TYPES.TOT_SCORE, 20, 100, "YOUR_ACHIEVEMENT_ID_01"));
            list.Add(new MissionItem(2, TYPES.TOT_SCORE, 30, 250));
            list.Add(new MissionItem(3, TYPES.TOT_SCORE, 50, 750));
            list.Add(new MissionItem(5, TYPES.TOT_SCORE, 100, 3500, "YOUR_ACHIEVEMENT_ID_02"));
            list.Add(new MissionItem(6, TYPES.TOT_SCORE, 300, 10000, "YOUR_ACHIEVEMENT_ID_03"));
            list.Add(new MissionItem(7, TYPES.TOT_SCORE, 1250, 30000));

            list.Add(new MissionItem(1, TYPES.GAME_COUNT, 25, 10, "YOUR_ACHIEVEMENT_ID_04"));
            list.Add(new MissionItem(2, TYPES.GAME_COUNT, 50, 25));
            list.Add(new MissionItem(3, TYPES.GAME_COUNT, 125, 50));
            list.Add(new MissionItem(5, TYPES.GAME_COUNT, 300, 100, "YOUR_ACHIEVEMENT_ID_05"));
            list.Add(new MissionItem(6, TYPES.GAME_COUNT, 750, 250));
            list.Add(new MissionItem(7, TYPES.GAME_COUNT, 1500, 750, "YOUR_ACHIEVEMENT_ID_06"));

            list.Add(new MissionItem(1, TYPES.LEVEL, 75, 5, "YOUR_ACHIEVEMENT_ID_07"));
            list.Add(new MissionItem(2, TYPES.LEVEL, 150, 10));
            list.Add(new MissionItem(4, TYPES.LEVEL, 375, 30, "YOUR_ACHIEVEMENT_ID_08"));
            list.Add(new MissionItem(5, TYPES.LEVEL, 750, 50));
            list.Add(new MissionItem(6, TYPES.LEVEL, 1000, 75));
            list.Add(new MissionItem(7, TYPES.LEVEL, 2000, 100, "YOUR_ACHIEVEMENT_ID_09"));

            list.Add(new MissionItem(1, TYPES.TOT_CAGE_PLUS_POP, 25, 50, "YOUR_ACHIEVEMENT_ID_10"));
            list.Add(new MissionItem(2, TYPES.TOT_CAGE_PLUS_POP, 50, 100));
            list.Add(new MissionItem(3, TYPES.TOT_CAGE_PLUS_POP, 125, 250));
            list.Add(new MissionItem(5, TYPES.TOT_CAGE_PLUS_POP, 375, 1000, "YOUR_ACHIEVEMENT_ID_11"));
            list.Add(new MissionItem(6, TYPES.TOT_CAGE_PLUS_POP, 500, 5000));
            list.Add(new MissionItem(7, TYPES.TOT_CAGE_PLUS_POP, 1250, 15000, "YOUR_ACHIEVEMENT_ID_12"));

            list.Add(new MissionItem(1, TYPES.PG_CAGE_PLUS_POP, 25, 10, "YOUR_ACHIEVEMENT_ID_13", false));
            list.Add(new MissionItem(2, TYPES.PG_CAGE_PLUS_POP, 50, 30));
            list.Add(new MissionItem(3, TYPES.PG_CAGE_PLUS_POP, 150, 75));
            list.Add(new MissionItem(4, TYPES.PG_CAGE_PLUS_POP, 500, 200, "YOUR_ACHIEVEMENT_ID_14", false));

            list.Add(new MissionItem(1, TYPES.TOT_CAGE_CROSS_POP, 50, 10, "YOUR_ACHIEVEMENT_ID_15"));
            list.Add(new MissionItem(2, TYPES.TOT_CAGE_CROSS_POP, 125, 50));
            list.Add(new MissionItem(3, TYPES.TOT_CAGE_CROSS_POP, 200, 100));
            list.Add(new MissionItem(4, TYPES.TOT_CAGE_CROSS_POP, 500, 300, "YOUR_ACHIEVEMENT_ID_16"));
            list.Add(new MissionItem(5, TYPES.TOT_CAGE_CROSS_POP, 1000, 1000, "YOUR_ACHIEVEMENT_ID_17"));

            list.Add(new MissionItem(1, TYPES.PG_CAGE_CROSS_POP, 50, 5, "YOUR_ACHIEVEMENT_ID_18", false));
            list.Add(new MissionItem(2, TYPES.PG_CAGE_CROSS_POP, 150, 15));
            list.Add(new MissionItem(3, TYPES.PG_CAGE_CROSS_POP, 750, 40));
            list.Add(new MissionItem(4, TYPES.PG_CAGE_CROSS_POP, 2000, 100, "YOUR_ACHIEVEMENT_ID_19", false));

            list.Add(new MissionItem(1, TYPES.TOT_POWERUP_USE, 100, 10, "YOUR_ACHIEVEMENT_ID_20"));
            list.Add(new MissionItem(2, TYPES.TOT_POWERUP_USE, 150, 20));
            list.Add(new MissionItem(3, TYPES.TOT_POWERUP_USE, 300, 50));
            list.Add(new MissionItem(4, TYPES.TOT_POWERUP_USE, 500, 100, "YOUR_ACHIEVEMENT_ID_21"));
            list.Add(new MissionItem(5, TYPES.TOT_POWERUP_USE, 800, 250, "YOUR_ACHIEVEMENT_ID_22"));

            list.Add(new MissionItem(1, TYPES.PG_POWERUP_USE, 50, 2, "YOUR_ACHIEVEMENT_ID_23", false));
            list.Add(new MissionItem(2, TYPES.PG_POWERUP_USE, 250, 6));
            list.Add(new MissionItem(3, TYPES.PG_POWERUP_USE, 500, 12));
            list.Add(new MissionItem(4, TYPES.PG_POWERUP_USE, 1000, 20, "YOUR_ACHIEVEMENT_ID_24", false));

            list.Add(new MissionItem(1, TYPES.TOT_MOVE_COUNT, 100, 1000, "YOUR_ACHIEVEMENT_ID_25"));
            list.Add(new MissionItem(2, TYPES.TOT_MOVE_COUNT, 750, 15000, "YOUR_ACHIEVEMENT_ID_26"));

            list.Add(new MissionItem(1, TYPES.PG_MOVE_COUNT, 25, 50, "YOUR_ACHIEVEMENT_ID_27", false));
            list.Add(new MissionItem(2, TYPES.PG_MOVE_COUNT, 250, 500, "YOUR_ACHIEVEMENT_ID_28", false));
        }

        /// <summary>
        /// Collects the TYPES for the given category, e.g. CAGES selects the four plus and cross
        /// pop types, then calls CheckComplete on each listed mission of those types. The list must
        /// already have been built by Init.
        /// </summary>
        internal static void CheckMissions(CHECK_TYPES ctype) {
            List<TYPES> bindFor = new List<TYPES>();
            switch (ctype) {
                case CHECK_TYPES.SCORE_LEVEL:
                    bindFor.Add(TYPES.TOT_SCORE);
                    bindFor.Add(TYPES.LEVEL);
                    break;
                case CHECK_TYPES.GAME_COUNT: bindFor.Add(TYPES.GAME_COUNT); break;
                case CHECK_TYPES.POWERUP:
                    bindFor.Add(TYPES.TOT_POWERUP_USE);
                    bindFor.Add(TYPES.PG_POWERUP_USE);
                    break;
                case CHECK_TYPES.CAGES:
                    bindFor.Add(TYPES.TOT_CAGE_CROSS_POP);
                    bindFor.Add(TYPES.TOT_CAGE_PLUS_POP);
                    bindFor.Add(TYPES.PG_CAGE_CROSS_POP);
                    bindFor.Add(TYPES.PG_CAGE_PLUS_POP);
                    break;
                case CHECK_TYPES.MOVE_COUNT: bindFor.Add(TYPES.TOT_MOVE_COUNT); bindFor.Add(TYPES.PG_MOVE_COUNT); break;
            }
            // Scans the whole list; bindFor holds at most four types, so Contains stays cheap.
            for (int i = 0; i < list.Count; i++) {
                if (!bindFor.Contains(list[i].type)) {
                    continue;
                }
                list[i].CheckComplete();
            }
        }

        /// <summary>
        /// Counts missions at exactly 100 percent that are not yet claimed; returns 0 before Init.
        /// </summary>
        internal static int GetUnclaimedCount() {
            if(list is null) {
                return 0;
            }
            int count = 0;
            for(int i = 0; i < list.Count; i++) {
                if(!list[i].claimed && list[i].percent == 1f) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts each mission at exactly 100 percent, claimed or not, so it is never below
        /// GetUnclaimedCount; returns 0 before Init.
        /// </summary>
        internal static int GetReachedCount() {
            if (list is null) {
                return 0;
            }
            int count = 0;
            for (int i = 0; i < list.Count; i++) {
                if (list[i].percent == 1f) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Reloads each item's data and then notifies listeners once; Init must have run first.
        /// </summary>
        internal static void ReInitItemsData() {
            for(int i = 0; i < list.Count; i++) {
                list[i].InitData();
            }
            FireUpdate();
        }

        internal static void FireUpdate() {
            OnUpdated();
        }

        /// <summary>
        /// Makes a profile record from the mission's id and type, marks it reached when percent is
        /// exactly 1, appends it to u_missions and returns it. It does not look for an existing
        /// record with the same id.
        /// </summary>
        internal static data.ProfileData.MissionsItem NewUserMission(MissionItem item) {
            data.ProfileData.MissionsItem newItem = new data.ProfileData.MissionsItem().Init(item.id, (int)item.type);
            newItem.reached = item.percent == 1f;
            data.DataManager.data.u_missions.Add(newItem);
            return newItem;
        }

        /// <summary>
        /// The id holds the mission's type as well, so it alone finds the record.
        /// </summary>
        internal static data.ProfileData.MissionsItem GetUserMissionById(int id) {
            // Linear search; returns the first matching record, or null when the profile has none
            // for this id.
            for(int i = 0; i < data.DataManager.data.u_missions.Count; i++) {
                if(id == data.DataManager.data.u_missions[i].id) {
                    return data.DataManager.data.u_missions[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Maps each mission type to its localisation key; a value outside the switch returns null.
        /// </summary>
        internal static data.LocalizationItem GetLocalizationItemByType(TYPES type) {
            data.LocalizationItem itm = null;
            switch (type) {
                case TYPES.TOT_SCORE: itm = data.Localization.GetItem("missionReachPoints"); break;
                case TYPES.GAME_COUNT: itm = data.Localization.GetItem("missionPlayGames"); break;
                case TYPES.LEVEL: itm = data.Localization.GetItem("missionReachLevel"); break;
                case TYPES.TOT_CAGE_PLUS_POP: itm = data.Localization.GetItem("missionPopOutPlusCagesTotal"); break;
                case TYPES.TOT_CAGE_CROSS_POP: itm = data.Localization.GetItem("missionPopOutCrossCagesTotal"); break;
                case TYPES.PG_CAGE_PLUS_POP: itm = data.Localization.GetItem("missionPopOutPlusCagesInAGame"); break;
                case TYPES.PG_CAGE_CROSS_POP: itm = data.Localization.GetItem("missionPopOutCrossCagesInAGame"); break;
                case TYPES.TOT_POWERUP_USE: itm = data.Localization.GetItem("missionUsePowerUpsTotal"); break;
                case TYPES.PG_POWERUP_USE: itm = data.Localization.GetItem("missionUsePowerUpsInAGame"); break;
                case TYPES.TOT_MOVE_COUNT: itm = data.Localization.GetItem("missionMoveCountsTotal"); break;
                case TYPES.PG_MOVE_COUNT: itm = data.Localization.GetItem("missionMoveCountsInAGame"); break;
            }
            return itm;
        }
    }
}
