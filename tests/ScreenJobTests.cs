using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.Analytics;
using Firebase.Messaging;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;
using Xunit;
using data;
using displayUtils;
using game;
using ui;
using ui.display;
using utils;

// The jobs of the screens beside the board, each driven through the start's input.
public class ScreenJobTests : GameTest {
    const string CLOUD = "Settings/_btnCloudSave";
    static ProfileData D => DataManager.data;

    // Runs the body with the game's hosts mapped to a closed port; Runner.Stop leaves the map set.
    internal static void Offline(Action body) {
        // Port 1 on loopback refuses connections, so each WWW request ends with an error. The
        // finally clears the map even when an assertion in the body fails, so later tests are not
        // sent there.
        Environment.SetEnvironmentVariable("GAME_WWW_MAP", "www.mocky.io=127.0.0.1:1,functions.example=127.0.0.1:1");
        try { body(); } finally { Environment.SetEnvironmentVariable("GAME_WWW_MAP", null); }
    }

    // Signs in with Google through the cloud-save toggle, back to Landing.
    internal static void SignIn() {
        Tap("Landing/BottomMenu/_btnSettings");
        // The cloud toggle opens AuthTypeSelect. Google sign-in needs GAME_ACCOUNT, which Start
        // sets. The wait lets the sign-in finish before the welcome alert is closed.
        Tap(CLOUD);
        Tap("AuthTypeSelect/_btnGoogle");
        Runner.Wait(0.5f);
        Tap("AlertDialog/_btnClose");
        Tap("Settings/_btnClose");
    }

    static string Text(string path) {
        Transform t = Runner.Find(Scene.canvas, path);
        return t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<TextWithBg>().text;
    }

    static bool Active(string path) => Runner.Find(Scene.canvas, path).gameObject.activeInHierarchy;

    // The list rows that Show prints under the screen.
    static List<string> Rows(string screen) {
        List<string> rows = new List<string>();
        bool on = false;
        foreach (string l in Runner.Show().Split('\n')) {
            if (l.StartsWith("[")) on = l.StartsWith("[" + screen + "]");
            else if (on && l.StartsWith("    ")) rows.Add(l.Trim());
        }
        return rows;
    }

    /// <summary>
    /// The dump gives the alert's title, then " | text=" and its text.
    /// </summary>
    static void AssertAlert(string text) => Assert.Contains("[AlertDialog] title=" + text, Runner.Show());

    void Save(ProfileData p) {
        // The test's data folder does not exist yet, because it is a fresh temp path for each
        // test.
        Directory.CreateDirectory(dataPath);
        File.WriteAllText(Path.Combine(dataPath, "profile.json"), JsonUtility.ToJson(p));
    }

    [Fact]
    public void MissionPopsUpListsReadyFirstAndPaysOnce() {
        // 999 moves plus one swipe completes the 1000-move mission, and 100 total points already
        // meets the 100-point one.
        Save(new ProfileData { u_tutorialViewed = true, u_moveCount = 999, u_totalScore = 100 });
        Start();
        Tap("Landing/_btnPlay");
        Runner.Swipe("left");
        Runner.Settle();
        Assert.True(Active("Hud/_missionPopUp"));
        Assert.Equal("Make 1000 moves in total", Text("Hud/_missionPopUp/_mission"));
        Runner.Wait(3);
        Assert.False(Active("Hud/_missionPopUp"));
        Tap("Hud/_btnPause");
        Tap("Pause/BottomMenu/_btnMissions");
        List<string> rows = Rows("Missions");
        // Claimable missions come first, then the rest with their progress, such as 100/250.
        Assert.Equal(new[] { "Make 1000 moves in total | 100 | Claim", "Reach 100 points in total | 20 | Claim", "Reach 250 points in total | 100/250" }, rows.Take(3));
        Assert.Contains("Make 50 moves in one game | 1/50", rows);
        Tap("Missions/_listContent/0/_btnClaim");
        Runner.Wait(0.5f);
        Assert.Equal(100, D.u_coins);
        rows = Rows("Missions");
        Assert.Equal("Reach 100 points in total | 20 | Claim", rows[0]);
        // The claimed mission drops to the end of the list without a Claim button text.
        Assert.Equal("Make 1000 moves in total | 100", rows[rows.Count - 1]);
        Transform claimed = Runner.Find(Scene.canvas, "Missions/_listContent").GetChild(rows.Count - 1);
        // Runner.Click gives non-null when the click is not taken, since Click in GameTest asserts
        // null. Calling Claim directly on the item also pays nothing more.
        Assert.NotNull(Runner.Click("Missions/_listContent/" + (rows.Count - 1) + "/_btnClaim"));
        claimed.GetComponent<MissionListItem>().item.Claim();
        Assert.Equal(100, D.u_coins);
        // Closed, so that its handler leaves MissionManager.OnUpdated, which outlives the scene.
        Tap("Missions/_btnClose");
    }

    [Fact]
    public void SettingsTogglesSaveAndCreditsShow() {
        Start();
        Tap("Landing/BottomMenu/_btnSettings");
        Tap("Settings/_btnDifficulty");
        // The difficulty button shows this info alert and also turns easy mode on, as the final
        // settings check shows.
        AssertAlert("Info | text=In easy mode crosses come half as often, but you earn only half the points and coins.");
        Tap("AlertDialog/_btnClose");
        foreach (string b in new[] { "_btnColorMode", "_btnLanguage", "_btnSound", "_btnMusic" })
            Tap("Settings/" + b);
        Func<ProfileData, string> s = d => string.Join(" ", d.settings_easyMode, d.settings_nightMode, d.settings_lang, d.settings_mutedSound, d.settings_mutedMusic);
        // Easy mode, night mode, language 1 (changed from 0), muted sound and muted music.
        Assert.Equal("True True 1 True True", s(D));
        Assert.True(SoundManager.me.mutedSound && SoundManager.me.mutedMusic);
        // Waits for the autosave, then reads the file back to check the same values.
        Runner.Wait(3);
        Assert.Equal("True True 1 True True", s(JsonUtility.FromJson<ProfileData>(File.ReadAllText(Path.Combine(dataPath, "profile.json")))));
        Tap("Settings/_btnCredits");
        Assert.True(Active("Settings/_credits") && Active("Settings/_btnBack"));
        Assert.False(Active("Settings/_itemsA"));
        Tap("Settings/_btnBack");
        Assert.True(Active("Settings/_itemsA") && Active("Settings/_btnCredits"));
        Assert.False(Active("Settings/_credits"));
        // A back before the list has faded out keeps the list.
        Click("Settings/_btnCredits");
        Runner.Wait(0.2f);
        Tap("Settings/_btnBack");
        Assert.True(Active("Settings/_itemsA"));
    }

    [Fact]
    public void TutorialPagesBySwipesAndDotsWithinItsSteps() {
        Start();
        Tap("Landing/BottomMenu/_btnSettings");
        Tap("Settings/_btnTutorial");
        string steps = "";
        Action step = () => {
            // Exactly one of the three steps is active, and the selected dot must sit at that
            // step's dot x.
            int i = Enumerable.Range(0, 3).Single(k => Active("Tutorial/_contents/Step" + k));
            Assert.Equal(((RectTransform)Runner.Find(Scene.canvas, "Tutorial/_dots/Dot" + i)).anchoredPosition.x,
                ((RectTransform)Runner.Find(Scene.canvas, "Tutorial/_dotSelected")).anchoredPosition.x);
            steps += i;
        };
        step();
        foreach (string move in new[] { "left", "left", "left", "right", "Dot0", "right", "Dot2" }) {
            if (move.StartsWith("Dot")) Tap("Tutorial/_dots/" + move);
            else Runner.Swipe(move);
            step();
        }
        // Start at 0; left gives 1, then 2; a third left stays on the last step at 2; right gives
        // 1; Dot0 gives 0; right stays on the first step at 0; Dot2 gives 2.
        Assert.Equal("01221002", steps);
    }

    [Fact]
    public void ShopPurchaseFailsUnpaidAndAdPaysOnceThenCountsDown() {
        Start();
        Tap("Landing/BottomMenu/_btnShop");
        // Row 1 is the coins_500 product. The purchase is sent but fails, so no coins are added.
        Tap("Shop/_listContent/1/_btnGet");
        AssertAlert("Warning | text=The purchase could not be completed.");
        Assert.Equal(new[] { "coins_500" }, UnityPurchasing.purchases);
        Assert.Equal(0, D.u_coins);
        Tap("AlertDialog/_btnClose");
        // Row 0 plays a rewarded video and pays 25 coins.
        Tap("Shop/_listContent/0/_btnGet");
        AssertAlert("Congratulations! | text=You earned 25 coins!");
        Assert.Equal(new[] { "rewardedVideo" }, Advertisement.shown);
        Assert.Equal(25, D.u_coins);
        Tap("AlertDialog/_btnClose");
        Assert.NotNull(Runner.Click("Shop/_listContent/0/_btnGet"));
        // After paying, the ad button takes no click, and its text counts down in mm:ss from 59
        // minutes and some seconds.
        Assert.Matches("^59:5[0-9]$", Text("Shop/_listContent/0/_btnGet/_btnGetText"));
        Assert.Equal(25, D.u_coins);
    }

    // The user info bar follows the sign-in and the coins; a bottom menu button shows its pressed
    // child while pressed, and its click opens the screen.
    [Fact]
    public void UserInfoBarFollowsSignInAndCoinsAndMenuButtonsPress() {
        // The account is "id|name". The bar shows Guest until SignIn uses it.
        Start("player1|Deniz Kaya");
        Assert.Contains("[Landing] Play | level=1 | scoreToLevel=100 | coinsToEarn=50 | coinsText=0 | name=Guest", Runner.Show());
        SignIn();
        ButtonTransform shop = Runner.Find(Scene.canvas, "Landing/BottomMenu/_btnShop").GetComponent<ButtonTransform>();
        // While the pointer is down the Pressed child replaces Base. OnPointerUp restores them
        // before the real tap.
        shop.OnPointerDown(null);
        Assert.True(Active("Landing/BottomMenu/_btnShop/Pressed") && !Active("Landing/BottomMenu/_btnShop/Base"));
        shop.OnPointerUp(null);
        Tap("Landing/BottomMenu/_btnShop");
        Tap("Shop/_listContent/0/_btnGet");
        Tap("AlertDialog/_btnClose");
        Assert.Contains("[Landing] Play | level=1 | scoreToLevel=100 | coinsToEarn=50 | coinsText=25 | name=Deniz Kaya", Runner.Show());
    }

    // The start schedules the come-back notifications and takes the messaging topic in the saved
    // language, and the topic follows a switch; a game's end sends its scores, the achievement of the
    // mission it reaches, and its analytics.
    [Fact]
    public void ServicesGetTheLanguageAndTheGamesEnd() {
        // Saved language 1 picks the lang_tr topic and the Turkish notification texts at Start.
        Save(new ProfileData { settings_lang = 1, u_tutorialViewed = true, u_gameCount = 9, u_bestScore = 7, u_level = 3 });
        Start();
        Assert.Equal(new[] { "lang_tr" }, FirebaseMessaging.topics);
        Assert.Equal(new[] { "En yüksek skorun kırılmayı bekliyor!", "Artılar ve çarpılar seni özledi. Geri gel ve oyna!" },
            AndroidNotificationCenter.scheduled.Select(n => n.notification.Text));
        Tap("Landing/BottomMenu/_btnSettings");
        Tap("Settings/_btnLanguage");
        // One tap switches the language back, and the topic follows to lang_en.
        Assert.Equal(new[] { "lang_en" }, FirebaseMessaging.topics);
        Tap("Settings/_btnClose");
        Tap("Landing/_btnPlay");
        Tap("Hud/_btnPause");
        Tap("Pause/_btnQuit");
        Dictionary<string, double> playGames = Social.Read();
        // Quitting reports best score 7 and level 3 to their boards, and reports the mission's
        // achievement at 100.
        Assert.Equal(new[] { 7d, 3d, 100d }, new[] { "leaderboard LEADERBOARD_ID_HIGHEST_SCORE", "leaderboard LEADERBOARD_ID_LEVEL_REACHED",
            "achievement YOUR_ACHIEVEMENT_ID_04" }.Select(k => playGames[k]));
        Assert.Equal(new[] { "game_start value=difficulty_normal", "game_end value=difficulty_normal" }, FirebaseAnalytics.logged.Where(e => e.Contains("difficulty")));
    }

    [Fact]
    public void LeaderboardsPageWithUserRowAndTimer() {
        Start("player1|Deniz Kaya");
        SignIn();
        Tap("Landing/BottomMenu/_btnBoards");
        List<string> rows = Rows("Boards");
        Assert.Contains("txtTitle=Daily | txtAward=50 |", Runner.Show());
        // Daily has six top rows, then the signed-in player's own row marked ">10", seven rows in
        // all.
        Assert.Equal(new[] { "1 | Ayşe Y. | 1840", "6 | Ece Ç. | 330", ">10 | Deniz K. | 0" }, new[] { rows[0], rows[5], rows[6] });
        Assert.Equal(7, rows.Count);
        TimeSpan left = DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow;
        // The daily timer counts down to the next UTC midnight, within 3 seconds.
        Assert.InRange((TimeSpan.Parse(Text("Boards/_txtTimer")) - left).TotalSeconds, -3, 3);
        Tap("Boards/_rightArrow");
        // (DayOfWeek + 6) % 7 is the number of days since Monday, so 7 minus it reaches next
        // Monday's UTC midnight. On a Wednesday, for example, that is 7 - 2 = 5 days, shown as 4d
        // once part of today has passed.
        Assert.Contains("txtTitle=Weekly | txtAward=250 | txtTimer=" + (DateTime.UtcNow.Date.AddDays(7 - ((int)DateTime.UtcNow.DayOfWeek + 6) % 7) - DateTime.UtcNow).Days + "d ", Runner.Show());
        rows = Rows("Boards");
        Assert.Equal(new[] { "1 | Ayşe Y. | 6420", "9 | Deniz K. | 880" }, new[] { rows[0], rows[8] });
        // The player ranks ninth inside the weekly list, so no extra row is added.
        Assert.Equal(9, rows.Count);
        Runner.Swipe("left");
        Runner.Settle();
        rows = Rows("Boards");
        Assert.Contains("txtTitle=Monthly | txtAward=1000 |", Runner.Show());
        // Monthly has ten top rows plus the player's ">10" row.
        Assert.Equal(new[] { "1 | Mehmet D. | 24100", "10 | Liam S. | 6100", ">10 | Deniz K. | 2950" }, new[] { rows[0], rows[9], rows[10] });
        Runner.Swipe("left");
        Runner.Settle();
        // Monthly is the last page, so a further left swipe stays on it.
        Assert.Contains("txtTitle=Monthly", Runner.Show());
        Runner.Swipe("right");
        Runner.Settle();
        Assert.Contains("txtTitle=Weekly", Runner.Show());
    }

    [Fact]
    public void LeaderboardsOfflineAlertAndClose() {
        Offline(() => {
            Start();
            Tap("Landing/BottomMenu/_btnBoards");
            // Gives the failing request time to end.
            Runner.Wait(1);
            AssertAlert("Warning | text=Something went wrong. Please try again later.");
            Assert.False(Runner.IsOpen("Boards"));
        });
    }

    [Fact]
    public void CloudSaveSignsInOnlyWithAccountAndSignsOutOnConfirm() {
        Start();
        Tap("Landing/BottomMenu/_btnSettings");
        Tap(CLOUD);
        Assert.True(Runner.IsOpen("AuthTypeSelect"));
        Tap("AuthTypeSelect/_btnGoogle");
        // No account is set, so the sign-in fails, cloud save stays off and no user is kept.
        AssertAlert("Alert | text=Cloud save could not be turned on. Please try again.");
        Assert.Contains("Cloud Save | off", Runner.Show());
        Assert.False(D.settings_cloudSave);
        Assert.Null(AuthHelper.me.user);
        Tap("AlertDialog/_btnClose");
        // Set after Start, and the next sign-in picks it up.
        Environment.SetEnvironmentVariable("GAME_ACCOUNT", "player1|Deniz Kaya");
        Tap(CLOUD);
        Tap("AuthTypeSelect/_btnGoogle");
        Runner.Wait(0.5f);
        AssertAlert("Info | text=Welcome, Deniz Kaya! Your progress is now saved to the cloud.");
        Assert.Contains("Cloud Save | on", Runner.Show());
        Assert.True(D.settings_cloudSave);
        Assert.Equal("player1", AuthHelper.me.user.userId);
        // Turning cloud save on writes the profile under the data folder's cloud/profiles, named
        // by the user id.
        Assert.True(File.Exists(Path.Combine(dataPath, "cloud", "profiles", "player1.json")));
        Tap("AlertDialog/_btnClose");
        Tap(CLOUD);
        AssertAlert("Warning | text=Are you sure? Turning cloud save off signs you out. | OK");
        // The confirm alert alone does not sign out; only _confirm does.
        Assert.NotNull(AuthHelper.me.user);
        Tap("AlertDialog/_confirm");
        Assert.Contains("Cloud Save | off", Runner.Show());
        Assert.False(D.settings_cloudSave);
        Assert.Null(AuthHelper.me.user);
    }

    [Theory]
    [InlineData("_btnOk", 1)]
    [InlineData("_btnHide", 0)]
    public void RateUsAnswerSetsFlagAndOkOpensStore(string button, int urls) {
        Start();
        D.u_tutorialViewed = D.u_boardsReminderViewed = true;
        D.u_gameCount = 8;
        D.pg_gameState = 1;
        // 36 tiles of type 1 fill the board without any merge, so one left swipe ends the game.
        for (int i = 0; i < 36; i++) D.pg_grid.Add(new ProfileData.PGGridItem { col = i % 6, row = i / 6, type = 1 });
        Tap("Landing/_btnPlay");
        Runner.Swipe("left");
        Runner.Wait(2);
        // The ninth game ends with the reminder seen and no rating set, so RateUs opens over End.
        Assert.Equal(new[] { "End", "RateUs" }, Runner.OpenScreens().ConvertAll(s => s.name));
        Tap("RateUs/" + button);
        Assert.True(D.u_rateUsDontShow);
        Assert.False(Runner.IsOpen("RateUs"));
        // Only OK opens the store page, and only once.
        Assert.Equal(Enumerable.Repeat("market://details?id=com.example.fourplus", urls), Application.openedUrls);
    }

    [Theory]
    [InlineData("AlertDialog/_confirm", true)]
    [InlineData("AlertDialog/_btnClose", false)]
    [InlineData("_overlayBg", false)]
    public void AlertCallsBackOnceWithConfirmed(string button, bool confirmed) {
        Start();
        List<bool> calls = new List<bool>();
        UIManager.me.ShowAlertDialog("T", "X", true, true, calls.Add);
        Runner.Settle();
        Click(button);
        // The second click goes to a closing or closed dialog, and it must not call back again.
        Runner.Click(button);
        Runner.Settle();
        // The overlay background also counts as not confirmed.
        Assert.Equal(new[] { confirmed }, calls);
        Assert.False(Runner.IsOpen("AlertDialog"));
    }

    [Fact]
    public void LanguageSwitchesEveryVisibleText() {
        Start();
        Dictionary<string, string[]> strings = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "strings.txt"))
            .Select(l => l.Replace("\\n", "\n").Split('\t')).ToDictionary(c => c[0]);
        Tap("Landing/BottomMenu/_btnSettings");
        // settings_lang n uses column n+1. The first tap sets 1 and is checked against column 2;
        // the second tap returns to 0, column 1.
        for (int lang = 2; lang > 0; lang--) {
            Tap("Settings/_btnLanguage");
            // Texts containing "{" take filled-in values, so they are left out.
            LocalTranslator[] shown = UnityEngine.Object.FindObjectsOfType<LocalTranslator>().Where(t => !strings[t.key][1].Contains("{")).ToArray();
            Assert.Equal(shown.Select(t => strings[t.key][lang]), shown.Select(t => t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<TextWithBg>().text));
            Assert.True(shown.Length > 10);
        }
        // In Turkish, Settings and its credits show no text but the Turkish ones and the language's name.
        Tap("Settings/_btnLanguage");
        HashSet<string> turkish = strings.Values.Select(c => c[2]).Append("TR").ToHashSet();
        // The part after "[Settings] ", split into its shown texts.
        Func<string[]> settings = () => Runner.Show().Split('\n').Single(l => l.StartsWith("[Settings] ")).Substring(11).Split(" | ");
        Assert.Subset(turkish, settings().ToHashSet());
        Tap("Settings/_btnCredits");
        Assert.Subset(turkish, settings().ToHashSet());
    }

    [Fact]
    public void NightModeRecoloursThemedObjectsAndDayRestores() {
        Start();
        D.u_tutorialViewed = D.u_boardsReminderViewed = true;
        Func<bool, int> theme = night => {
            // Only enabled themes with a colour are checked, against their Graphic colour or their
            // camera background.
            NightColorTheme[] themed = UnityEngine.Object.FindObjectsOfType<NightColorTheme>().Where(t => t.enabled && t.color != Color.clear).ToArray();
            Assert.Equal(themed.Select(t => (night ? t.color : t.defColor).ToString()),
                themed.Select(t => (t.GetComponent<Graphic>()?.color ?? t.GetComponent<Camera>().backgroundColor).ToString()));
            return themed.Length;
        };
        Tap("Landing/_btnPlay");
        // Four themed objects in the game, three on End with Settings over it, then four again
        // after the replay.
        Assert.Equal(4, theme(false));
        Tap("Hud/_btnPause");
        Tap("Pause/_btnQuit");
        Tap("End/BottomMenu/_btnSettings");
        Tap("Settings/_btnColorMode");
        Assert.Equal(3, theme(true));
        Tap("Settings/_btnClose");
        Tap("End/_btnRePlay");
        Assert.Equal(4, theme(true));
        Tap("Hud/_btnPause");
        Tap("Pause/BottomMenu/_btnSettings");
        Tap("Settings/_btnColorMode");
        // Turning night mode off from Pause puts back every default colour.
        Assert.Equal(4, theme(false));
    }

    [Fact]
    public void DummyStartsSignedOutOnFirstRunAndLoginSignsInWithGoogle() {
        Start("player1|Deniz Kaya");
        dummy d = new GameObject("dummy").AddComponent<dummy>();
        // One frame lets the new component start; it stays signed out even though an account is
        // set.
        Runner.Frame();
        Assert.Null(AuthHelper.me.user);
        d.Login();
        Runner.Wait(0.1f);
        Assert.Equal("player1", AuthHelper.me.user.userId);
    }
}
