/*
 * Runs a round of play from one scene component that is reached statically through me and grid.
 * StartGame resets the shared data, HUD and grid, turns input on and marks the state running.
 * EndGame reverses this, counts the game, reports leaderboards and analytics, and shows the end
 * screen. The paused and stopped flags feed EnableUser, so swipe input stays off while either is
 * set. AddToScore and AddToCoins write into DataManager.data and halve gains in easy mode.
 * AddToScore also advances the level once the remaining score reaches zero.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using data;
using utils;
using ui;
using ui.screen;

namespace game
{
  internal class Game : MonoBehaviour
  {
    internal const int BASE_SCORE_LEVEL = 100; 
    private const int BASE_COIN_LEVEL = 50;
    private const int MAX_COIN_LEVEL = 1500;
    /// <summary>
    /// Exponent used by CalculateLevelScore, which makes each level's target grow faster than
    /// linearly.
    /// </summary>
    private const float LEVEL_XP_THRESHOLD = 1.5f;
    internal const int CHAIN_BASE_SCORE = 4;
    internal const float CHAIN_SCORE_MULTIPLY = 1.5f;
    internal const int POWERUP_COST_MUL_MAX = 5;
    internal static readonly int[] POWERUP_COSTS = new int[] {200, 400, 600};

    internal event System.Action OnCoinUpdated = () => {};

    internal static Game me { get; private set; }
    [SerializeField]
    private GridManager _grid;
    internal static GridManager grid { get { return me._grid; } }
    /// <summary>
    /// Recomputed on every read, so changing the easy-mode setting takes effect at the next access.
    /// </summary>
    internal static int CROSS_COUNTDOWN { get { return DataManager.data.settings_easyMode ? 10 : 5; } }
    [SerializeField]
    private Transform _particlesCont;
    internal Transform particlesCont { get { return _particlesCont; } }
    internal bool userDisabled {get; private set;}
    internal bool paused {get; private set;}
    internal bool stopped {get; private set;}

    /// <summary>
    /// Held only in memory and zeroed in Start. The night-mode achievement is reported once it
    /// reaches 5.
    /// </summary>
    private int _achiNightModeGame;

    /// <summary>
    /// Sets me first so the static accessors work. It starts stopped so that EnableUser keeps input
    /// off until StartGame runs.
    /// </summary>
    private void Awake () {
      me = this;
      stopped = true;
      gameObject.SetActive(false);
    }

    private void Start () {
      MissionManager.Init();

      // Seeds the first level target on a fresh profile: level 1 gives round(1^1.5 * 100) = 100.
      if (DataManager.data.u_remainingScore == 0 && DataManager.data.u_level == 1)
        DataManager.data.u_remainingScore = CalculateLevelScore(DataManager.data.u_level);

      gameObject.SetActive(false);

      _achiNightModeGame = 0;
    }

    internal void StartGame () {
      // The flags are cleared before EnableUser because it derives userDisabled from them. Called
      // earlier, it would leave input disabled.
      DataManager.data.ResetBeforeStart(false);
      stopped = false;
      paused = false;
      EnableUser();

      UIManager.me.Screen("Hud");
      gameObject.SetActive(true);
      Hud.me.Reset();
      grid.Reset();

      DataManager.data.pg_gameState = (int)GAME_STATES.RUNNING;
      SoundManager.me.PlayMusic();

      // The banner appears one second after the game starts.
      Utils.WaitAndRun(1.0f, () => AdsHelper.me.ShowBanner());

      AnalyticsHelper.me.Game("start", "difficulty_" + (DataManager.data.settings_easyMode ? "easy" : "normal"));
    }

    internal void EnableUser () {
      // Enabling is conditional: while paused or stopped, this call keeps swipes off.
      userDisabled = paused || stopped;
      _grid.swipeHelper.enabled = !userDisabled;
    }

    internal void DisableUser () {
      userDisabled = true;
      _grid.swipeHelper.enabled = !userDisabled;
    }

    /// <summary>
    /// The game count is raised before the GAME_COUNT mission check so that missions see the
    /// finished game.
    /// </summary>
    internal void EndGame () {
      stopped = true;
      DisableUser();
      DataManager.data.pg_gameState = (int)GAME_STATES.ENDED;
      DataManager.data.u_gameCount++;
      MissionManager.CheckMissions(MissionManager.CHECK_TYPES.GAME_COUNT);
      DataManager.MarkForSave();

      Hud.me.Hide(true);
      UIManager.me.HideAllOverlays();
      UIManager.me.Screen("End");
      gameObject.SetActive(false);
      SoundManager.me.PlayMusic(false);

      AdsHelper.me.HideBanner();

      BoardsAchievements.me.ReportScore(DataManager.data.u_bestScore, "LEADERBOARD_ID_HIGHEST_SCORE");
      BoardsAchievements.me.ReportScore(DataManager.data.u_level, "LEADERBOARD_ID_LEVEL_REACHED");

      if (DataManager.data.settings_nightMode) {
        _achiNightModeGame += 1;
        // The condition is >= rather than ==, so every night-mode game from the fifth onward
        // reports the achievement again.
        if (_achiNightModeGame >= 5)
          BoardsAchievements.me.ReportAchievement("ACHIEVEMENT_ID_NIGHT_MODE", 100d);
      }

      AnalyticsHelper.me.Game("end", "difficulty_" + (DataManager.data.settings_easyMode ? "easy" : "normal"));
      AnalyticsHelper.me.Game("plus_pops", DataManager.data.pg_cagePlusPop);
      AnalyticsHelper.me.Game("cross_pops", DataManager.data.pg_cageCrossPop);
      AnalyticsHelper.me.Game("power_up_use", DataManager.data.pg_powerupUse);
      AnalyticsHelper.me.Game("move_count", DataManager.data.pg_moveCount);
    }

    /// <summary>
    /// When both screen options are set, Pause is shown first and then Shop.
    /// </summary>
    internal void PauseGame (bool noPauseScreen = false, bool showShopScreen = false) {
      paused = true;
      DisableUser();
      if (!noPauseScreen)
        UIManager.me.Screen("Pause");
      if (showShopScreen)
        UIManager.me.Screen("Shop");
    }

    internal void ResumeGame () {
      paused = false;
      EnableUser();
    }

    /// <summary>
    /// In easy mode, gains are halved and rounded down, so 7 becomes 3. Overshoot carries into the
    /// next level: with 30 remaining, a gain of 50 leaves -20, then the level 2 target round(2^1.5
    /// * 100) = 283 is added, giving 263. Only one level is gained per call.
    /// </summary>
    internal void AddToScore (int i, Vector2? pos = null) {
      if (DataManager.data.settings_easyMode)
        i = Mathf.FloorToInt(i * 0.5f);
      DataManager.data.pg_score += i;
      DataManager.data.u_totalScore += i;
      DataManager.data.u_remainingScore -= i;
      if (DataManager.data.u_remainingScore <= 0) {
        DataManager.data.u_level += 1;
        DataManager.data.u_coins += GetCoinsEarnLevel();
        DataManager.data.u_remainingScore += CalculateLevelScore(DataManager.data.u_level);
        Hud.me.UpdateCoins(0);
        UIManager.me.Screen("NewLevel");
      }

      // pg_best flags that this game set a new best.
      if (DataManager.data.pg_score > DataManager.data.u_bestScore) {
        DataManager.data.u_bestScore = DataManager.data.pg_score;
        DataManager.data.pg_best = true;
      }

      Hud.me.UpdateScore(i, pos);
      MissionManager.CheckMissions(MissionManager.CHECK_TYPES.SCORE_LEVEL);
    }

    internal void ShakeScreen (float amount = 0.25f) {
      // The camera shakes by at most 0.5 world units. The current UI screen shakes by the same
      // amount scaled by 48.
      amount = Mathf.Clamp(amount, 0, 0.5f); // Max 0.5
      Camera.main.DOShakePosition(0.35f, amount, 10, 90, true);
      UIManager.me.currentScreen.transform.DOShakePosition(0.35f, amount * 48f, 10, 90);
    }

    /// <summary>
    /// For example, level 4 gives 4^1.5 = 8, times 100 = 800 points.
    /// </summary>
    internal int CalculateLevelScore (int level) {
      return Mathf.RoundToInt(Mathf.Pow(level, LEVEL_XP_THRESHOLD) * BASE_SCORE_LEVEL);
    }

    /// <summary>
    /// Easy mode halves the amount unless force is set. The caller's position list is then shuffled
    /// and trimmed in place to i random entries, so the HUD animates one position per coin. A
    /// negative i spends coins, and the balance never goes below 0.
    /// </summary>
    internal void AddToCoins (int i, List<Vector2> posList = null, bool force = false) {
      if (DataManager.data.settings_easyMode && !force) {
        i = Mathf.FloorToInt(i * 0.5f);
        if (posList != null && posList.Count > i) {
          posList.Shuffle();
          posList.RemoveRange(0, posList.Count - i);
        }
      }

      DataManager.data.u_coins += i;
      if (DataManager.data.u_coins < 0) {
        DataManager.data.u_coins = 0;
      }

      Hud.me.UpdateCoins(i, posList);
      OnCoinUpdated();
    }

    /// <summary>
    /// Level 3 gives round(2.25) = 2, times 50 = 100 coins. The 1500 cap is first reached at level
    /// 40, where 30 * 50 = 1500.
    /// </summary>
    internal int GetCoinsEarnLevel () {
      int c = Mathf.RoundToInt(DataManager.data.u_level * 0.75f) * BASE_COIN_LEVEL;
      return c >= MAX_COIN_LEVEL ? MAX_COIN_LEVEL : c;
    }
  }
}
