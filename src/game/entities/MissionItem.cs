/*
 * Holds one mission's definition and tracks its progress. Progress is the matching DataManager
 * counter divided by reach, clamped to 0–1. A saved per-user record from MissionManager marks a
 * mission as reached and claimed even after per-game counters reset. CheckComplete creates that
 * record the first time progress hits 1 and shows a HUD popup unless the game is paused. Each
 * check also forwards progress to the linked achievement. Claim pays coin with force, so easy mode
 * does not halve the reward.
 */
using data;
using game;
using utils;


namespace game.entities {
  class MissionItem {
    internal int id { get; private set; }
    internal MissionManager.TYPES type { get; private set; }
    internal int coin { get; private set; }
    internal int reach { get; private set; }
    internal float percent { get; private set; }
    internal bool claimed { get; private set; }
    internal string achievementId { get; private set; }
    internal bool achIncremental { get; private set; }

    private ProfileData.MissionsItem u_item;

    internal MissionItem (int index, MissionManager.TYPES type, int coin, int reach, string achievementId = null, bool achIncremental = true) {
      // The type value times 1000 plus the index, so type 2 with index 3 gives 2003. Ids stay
      // distinct while index is below 1000.
      this.id = (int)type * 1000 + index;
      this.type = type;
      this.coin = coin;
      this.reach = reach;
      this.achievementId = achievementId;
      this.achIncremental = achIncremental;
      InitData();
    }

    internal void InitData () {
      percent = GetPercentage();
      u_item = MissionManager.GetUserMissionById(id);
      if (u_item != null) {
        // A saved reached record pins progress at 1, even if the counter has since dropped.
        if (u_item.reached) percent = 1;
        claimed = u_item.claimed;
      }
    }

    internal void CheckComplete () {
      if (u_item != null && u_item.reached) {
        percent = 1;
        CheckAchievement();
        return;
      }

      percent = GetPercentage();
      // The exact comparison works because the clamp yields 1 whenever the counter reaches or
      // passes reach. The record is created only once, so the popup shows only once.
      if (percent == 1 && u_item == null) {
        u_item = MissionManager.NewUserMission(this);
        if (!Game.me.paused) ui.screen.Hud.me.ShowMissionPopUp(this);
      }
      CheckAchievement();
    }

    private void CheckAchievement () {
      // Skips missions with no achievement and achievements that are already completed.
      if (string.IsNullOrEmpty(achievementId) || BoardsAchievements.me.CheckAchievementCompleted(achievementId)) return;

      if (percent == 1) {
        BoardsAchievements.me.ReportAchievement(achievementId, 100d);
      }
      else if (achIncremental) {
        BoardsAchievements.me.ReportAchievement(achievementId, percent * 100);
      }
    }

    private float GetPercentage () {
      int val = 0;
      switch (type) {
        case MissionManager.TYPES.TOT_SCORE:
          val = DataManager.data.u_totalScore;
          break;
        case MissionManager.TYPES.GAME_COUNT:
          val = DataManager.data.u_gameCount;
          break;
        case MissionManager.TYPES.LEVEL:
          val = DataManager.data.u_level;
          break;
        case MissionManager.TYPES.PG_POWERUP_USE:
          val = DataManager.data.pg_powerupUse;
          break;
        case MissionManager.TYPES.TOT_POWERUP_USE:
          val = DataManager.data.u_powerupUse;
          break;
        case MissionManager.TYPES.PG_CAGE_PLUS_POP:
          val = DataManager.data.pg_cagePlusPop;
          break;
        case MissionManager.TYPES.TOT_CAGE_PLUS_POP:
          val = DataManager.data.u_cagePlusPop;
          break;
        case MissionManager.TYPES.PG_CAGE_CROSS_POP:
          val = DataManager.data.pg_cageCrossPop;
          break;
        case MissionManager.TYPES.TOT_CAGE_CROSS_POP:
          val = DataManager.data.u_cageCrossPop;
          break;
        case MissionManager.TYPES.PG_MOVE_COUNT:
          val = DataManager.data.pg_moveCount;
          break;
        case MissionManager.TYPES.TOT_MOVE_COUNT:
          val = DataManager.data.u_moveCount;
          break;
      }

      // A counter of 30 with reach 50 gives 0.6. A type not listed in the switch leaves val at 0.
      float v = (float)val / reach;
      return (v < 0) ? 0f : (v > 1) ? 1f : v;
    }

    internal void Claim () {
      // A record is created if missing, so that the claimed flag has somewhere to be stored.
      if (u_item == null) 
        u_item = MissionManager.NewUserMission(this);

      if (u_item.claimed || claimed) return;

      AnalyticsHelper.me.Game("mission_" + (int)type + "_" + u_item.id, "claimed");

      u_item.claimed = true;
      claimed = true;
      Game.me.AddToCoins(coin, null, true);
      // Outside a running game, the save is marked here.
      if (Game.me.stopped) DataManager.MarkForSave();
    }
  }
}
