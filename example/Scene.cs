/*
 * Builds the whole scene in one callback handed to Host.Load. The callback first makes the shared
 * blank sprite and material, then the roots in a fixed order: Main with its sound, the camera, the
 * object pool, Game with its grid, an EventSystem, and last the canvas with every screen. Each
 * screen builder uses small part factories that create named children under a parent. Set then
 * writes the builder's private serialized fields by reflection, pairing each field name with the
 * part just built. Runner finds and clicks objects by these names and reads screens in this child
 * order, so renaming or reordering parts changes what the commands reach.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using displayUtils;
using game;
using game.entities;
using ui;
using ui.display;
using ui.screen;
using utils;

// Builds in code the objects that the game's Unity scene holds: the roots in the order their Awakes
// need them, each with the children and serialized fields its scripts look up. Art and sound are
// blank placeholders.
internal static class Scene {
    /// <summary>
    /// With an orthographic size of 8 the camera shows 16 world units of height; on a
    /// 1920-pixel-high screen that gives 1920 / 16 = 120 pixels a unit.
    /// </summary>
    internal const float CAMERA_SIZE = 8; // half the screen height in world units: 120 pixels a unit

    /// <summary>
    /// Both are made first inside Build's callback; Sprite and Gradient read them, and they must
    /// exist before the pool prefabs and screens are built.
    /// </summary>
    static Sprite _sprite;
    static Material _material;

    /// <summary>
    /// Set in BuildCanvas before any screen is built, because NewScreen parents every screen under
    /// it; Runner looks up click paths from here.
    /// </summary>
    internal static RectTransform canvas { get; private set; }

    internal static void Build() {
        Host.Load(() => {
            _sprite = new Sprite();
            _material = new Material("Sprite");
            BuildMain();
            BuildCamera();
            BuildPool();
            BuildGame();
            new GameObject("EventSystem", typeof(EventSystem));
            BuildCanvas();
        });
    }

    // Sets fields by name, given as name and value pairs; private fields of base classes too.
    internal static T Set<T>(T target, params object[] fields) {
        // Walks the pairs two at a time: the even index holds the field name and the next one its
        // value.
        for (int i = 0; i < fields.Length; i += 2) {
            FieldInfo f = null;
            // GetField with NonPublic does not return private fields declared on a base class, so
            // the loop climbs BaseType itself. The first class that declares the name wins, so a
            // field in a derived class hides a same-named one below it.
            for (Type t = target.GetType(); f == null && t != null; t = t.BaseType)
                f = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A misspelt name fails here, during the build, instead of leaving the field unset.
            if (f == null) throw new MissingFieldException(target.GetType().Name, (string)fields[i]);
            f.SetValue(target, fields[i + 1]);
        }
        // Returning the target with its own type lets a call be nested as another Set's value, as
        // BottomMenu and BuildBoards do.
        return target;
    }

    #region roots
    static void BuildMain() {
        // Main gets SoundManager and its sources and clips wired first, and the Main component is
        // added last, after its siblings are complete.
        GameObject main = new GameObject("Main");
        SoundManager sound = main.AddComponent<SoundManager>();
        main.AddComponent<NightColorTheme>();
        Set(sound, "_musicSource", Obj("Music", main.transform).AddComponent<AudioSource>(), "_fxSource", Obj("Fx", main.transform).AddComponent<AudioSource>());
        // Each clip is named after its field without the leading underscore: "_popCross" gives a
        // clip "popCross".
        foreach (string clip in new[] { "_music", "_pop", "_popCross", "_dialogShow", "_dialogHide", "_overlayShow", "_overlayHide", "_coin", "_claim" })
            Set(sound, clip, Clip(clip));
        main.AddComponent<Main>();
    }

    static void BuildCamera() {
        Camera cam = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
        // At z = -10 the camera sits in front of sprites at z = 0, which it looks toward.
        cam.transform.position = new Vector3(0, 0, -10);
        cam.orthographic = true;
        cam.orthographicSize = CAMERA_SIZE;
        cam.backgroundColor = new Color(0.96f, 0.95f, 0.92f);
        // The light color stays on the camera itself; the dark one goes to a NightColorTheme on
        // the same object.
        Night(cam, new Color(0.13f, 0.14f, 0.17f));
    }

    static void BuildPool() {
        GameObject pool = new GameObject("ObjectPool");
        // Each entry pairs a name with an inactive template and a count.
        ObjectPool.Entry[] entries = {
            Entry("GridCell", GridCellPrefab(), 36),
            Entry("GridItem", GridItemPrefab(), 40),
            Entry("ChainExplodePlus", Prefab("ChainExplodePlus", typeof(ParticleSystem), typeof(ItemExplode)), 9),
            Entry("ChainExplodeCross", Prefab("ChainExplodeCross", typeof(ParticleSystem), typeof(ItemExplode)), 9)
        };
        // The entries go into the pool's private field, since ObjectPool exposes no setter for
        // them here.
        Set(pool.AddComponent<ObjectPool>(), "_entries", entries);
    }

    static ObjectPool.Entry Entry(string name, GameObject prefab, int count) {
        return new ObjectPool.Entry { name = name, prefab = prefab, count = count };
    }

    // An inactive template outside the pool.
    static GameObject Prefab(string name, params Type[] types) {
        GameObject go = new GameObject(name, types);
        go.SetActive(false);
        return go;
    }

    static GameObject GridCellPrefab() {
        GameObject cell = Prefab("GridCell", typeof(GridCell));
        // Sprite first puts the shared material on the renderer; the cell then replaces it with
        // its own "Cell" material.
        Sprite(cell.transform).sharedMaterial = new Material("Cell");
        return cell;
    }

    static GameObject GridItemPrefab() {
        // The item holds one sprite child per tile kind, named as in Runner's tile letters apart
        // from None.
        GameObject item = Prefab("GridItem", typeof(GridItem), typeof(ItemChain));
        foreach (string type in new[] { "Line", "VertLine", "Plus", "Cross" })
            Sprite(Obj(type, item.transform).transform);
        // The Plus child found here later holds the two bars that ItemChain colors.
        Transform plus = item.transform.Find("Plus");
        // The cage over the 2x2 square that this item anchors: what a double tap hits.
        GameObject chain = Obj("Chain", item.transform);
        BoxCollider2D box = chain.AddComponent<BoxCollider2D>();
        // The offset of (0.5, -0.5) with a 2 by 2 size, in one-unit cells, spans x from -0.5 to
        // 1.5 and y from -1.5 to 0.5 around the item. That covers its own cell and the cells
        // right, below and diagonally down-right.
        box.offset = new Vector2(0.5f, -0.5f);
        box.size = new Vector2(2, 2);
        Anim(chain, "ItemChainFillPlus", "ItemChainFillCross");
        // The chain is built whole, with its clips and children, and then hidden; ItemChain gets
        // it through _chainCont.
        chain.SetActive(false);
        Set(item.GetComponent<GridItem>(), "_itemMaterial", _material);
        Set(item.GetComponent<ItemChain>(), "_chainCont", chain,
            "_dots", Sprite(Obj("Dots", chain.transform).transform).transform,
            "_fill", Sprite(Obj("Fill", chain.transform).transform).transform,
            "_fillCross", Sprite(Obj("FillCross", chain.transform).transform).transform,
            "_plusSpr0", Sprite(Obj("Bar0", plus).transform), "_plusSpr1", Sprite(Obj("Bar1", plus).transform),
            "_plusChainColor", new Color(1f, 0.76f, 0.2f));
        return item;
    }

    // Game, which deactivates itself, and the grid beside it; input waits for Game.EnableUser.
    static void BuildGame() {
        GameObject game = new GameObject("Game");
        Transform particles = Obj("Particles", game.transform).transform;
        // Grid is a root of its own, not a child of Game. When Game turns itself off, the grid and
        // its children stay active.
        GameObject grid = new GameObject("Grid");
        Obj("Layout", grid.transform);
        Obj("Entities", grid.transform);
        // SwipeHelper starts disabled, so no swipe reaches the board before input is enabled.
        grid.AddComponent<SwipeHelper>().enabled = false;
        Set(game.AddComponent<Game>(), "_grid", grid.AddComponent<GridManager>(), "_particlesCont", particles);
    }

    static void BuildCanvas() {
        RectTransform rt = (RectTransform)new GameObject("Canvas", typeof(RectTransform)).transform;
        // The canvas is sized in screen pixels, so the screens below, sized to it, fill the
        // screen.
        rt.sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        // Canvas units are screen pixels; the camera shows 120 of them a world unit.
        rt.localScale = Vector3.one * (2 * CAMERA_SIZE / UnityEngine.Screen.height);
        canvas = rt;
        // Built first, the overlay backdrop is the canvas's child 0 and draws behind every screen
        // added after it. UI adds the Button before the Image exists, so the button's target
        // graphic is set by hand on the next lines.
        Image overlayBg = Img("_overlayBg", rt, typeof(Button));
        overlayBg.color = new Color(0, 0, 0, 0.6f);
        overlayBg.GetComponent<Button>().targetGraphic = overlayBg;
        // UIManager is added only after the canvas and its backdrop exist; the screens follow it.
        Set(rt.gameObject.AddComponent<UIManager>(), "_overlayBg", overlayBg);
        // The order of these calls is the canvas child order, which is the order Runner lists open
        // screens in and the order they draw.
        BuildLanding();
        BuildHud();
        BuildEnd();
        BuildPause();
        BuildShop();
        BuildSettings();
        BuildMissions();
        BuildBoards();
        BuildTutorial();
        BuildNewLevel();
        BuildDialogs();
    }
    #endregion

    #region screens
    static void BuildLanding() {
        Landing s = NewScreen<Landing>("Landing");
        // The logo is passed on as its RectTransform, not its Image.
        Set(s, "_btnPlay", Gradient("_btnPlay", s.transform, "play"), "_userInfo", UserInfo(s.transform), "_logo", Img("_logo", s.transform).rectTransform);
        BottomMenu(s.transform);
    }

    static void BuildHud() {
        Hud s = NewScreen<Hud>("Hud");
        Transform t = s.transform;
        // The score uses a two-layer TextWithBg, while the coins use a plain TMP text.
        Set(s, "_scoreText", TextBg("_scoreText", t), "_coinsText", Tmp("_coinsText", t), "_btnPause", Btn("_btnPause", t));
        // Copies of the gain texts fly from here; they are not part of the printed screen.
        RectTransform popups = UI("Popups", t);
        TextWithBg scoreGain = TextBg("_scoreGain", popups);
        Anim(scoreGain.gameObject, "ScoreGain");
        Image coinGain = Img("_coinGain", popups);
        Anim(coinGain.gameObject, "CoinGain");
        // The counter's 400 by 24 size is the span its ProgressBar fill works within.
        RectTransform counter = UI("_crossCounter", t, typeof(CanvasGroup));
        counter.sizeDelta = new Vector2(400, 24);
        RectTransform dots = UI("_cellDots", t);
        // Dot is the single template for the cell dots. Its parent starts hidden, and Runner's Tap
        // looks for HudPowerUpCellDot components under Hud/_cellDots.
        Image dot = Img("Dot", dots, typeof(Button));
        dot.GetComponent<Button>().targetGraphic = dot;
        Set(dot.gameObject.AddComponent<HudPowerUpCellDot>(), "_imgBg", Img("Bg", dot.transform));
        dots.gameObject.SetActive(false);
        // In the order of Game.POWERUP_COSTS: the cross countdown, removing a cross, removing a tile.
        string[] powerUps = { "_powerUpCrossCountdown", "_powerUpRemoveACross", "_powerUpRemoveAItem" };
        TextWithBg[] prices = new TextWithBg[powerUps.Length];
        for (int i = 0; i < powerUps.Length; i++) {
            // Each power-up button gets a night color, a hidden selection check and a price text.
            HudPowerUpButton b = Btn<HudPowerUpButton>(powerUps[i], t);
            Night(b, new Color(0.3f, 0.32f, 0.38f));
            Img("PowerUpSelCheck", b.transform).gameObject.SetActive(false);
            // The price name drops the "_powerUp" prefix: "_powerUpRemoveACross" gives
            // "_priceRemoveACross".
            prices[i] = TextBg("_price" + powerUps[i].Substring("_powerUp".Length), b.transform);
            Set(s, powerUps[i], b);
        }
        RectTransform missionPopUp = UI("_missionPopUp", t);
        Tmp("_mission", missionPopUp);
        // The art's clip plays when the pop-up shows and keys it off at its end.
        Animation popUpAnim = missionPopUp.gameObject.AddComponent<Animation>();
        // Its three-second clip leaves the pop-up inactive when it ends. Hidden below also starts
        // it inactive, so it shows only when something turns it on.
        popUpAnim.clip = new AnimationClip("MissionPopUp", 3f) { endsInactive = true };
        popUpAnim.playAutomatically = true;
        // Hud's hidden parts, the select icon, warning and pop-up, are hidden inline through
        // Hidden as they are passed in.
        Set(s, "_scoreGain", scoreGain, "_coinGain", coinGain.rectTransform, "_crossCounter", Bar(counter, true), "_cellDots", dots,
            "_cellSelectIco", Hidden(Img("_cellSelectIco", t)).rectTransform, "_hintBox", Hint(t),
            "_endGameWarning", Hidden(Tmp("_endGameWarning", t, "!")).gameObject, "_missionPopUp", Hidden(missionPopUp).gameObject,
            "_sndPowerUpUse", Clip("powerUpUse"), "_powerUpPriceTexts", prices,
            "_cellSelectIcoColors", new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.5f, 0.9f) });
    }

    static void BuildEnd() {
        // With anim set, End gets an Animation whose default clip is "EndShow".
        End s = NewScreen<End>("End", anim: true);
        Transform t = s.transform;
        Key(Tmp("Title", t), "endTitle");
        Image bestBg = Img("_bestScoreBg", t);
        Night(bestBg, new Color(0.2f, 0.22f, 0.27f));
        TextWithBg best = TextBg("_bestScoreText", bestBg.transform);
        // Only the front layer of the best score gets a night color; the back layer keeps its own.
        Night(best.textFront, new Color(0.85f, 0.85f, 0.8f));
        Set(s, "_btnRePlay", Gradient("_btnRePlay", t, "replay"), "_userInfo", UserInfo(t), "_scoreText", TextBg("_scoreText", t),
            "_bestScoreText", Key(best, "bestScore"), "_bestScoreBg", bestBg, "_bestScoreBgReachColor", new Color(1f, 0.76f, 0.2f));
        BottomMenu(t);
    }

    static void BuildPause() {
        Pause s = NewScreen<Pause>("Pause", overlay: true);
        Transform t = s.transform;
        Key(Tmp("Title", t), "pauseTitle");
        // The buttons sit in a container with its own CanvasGroup, and the quit button is built
        // inside it.
        RectTransform buttons = UI("_btnsCont", t, typeof(CanvasGroup));
        TextMeshProUGUI score = Tmp("_scoreText", t);
        score.gameObject.AddComponent<CanvasGroup>();
        // The score text shows the "bestScore" key and carries its own CanvasGroup. Pause gets
        // five quote keys, and the quote text starts on the first.
        Set(s, "_btnsCont", buttons, "_bottomMenu", BottomMenu(t), "_scoreText", Key(score, "bestScore"),
            "_btnQuit", Btn("_btnQuit", buttons, "quit"), "_quoteText", Key(Tmp("_quoteText", t), "quote0"),
            "_quoteAuthor", Tmp("_quoteAuthor", t), "quoteKeys", new[] { "quote0", "quote1", "quote2", "quote3", "quote4" });
    }

    static void BuildShop() {
        Shop s = NewScreen<Shop>("Shop", overlay: true);
        Key(Tmp("Title", s.transform), "shopTitle");
        RectTransform list = UI("_listContent", s.transform);
        // Child 0 is the hourly rewarded ad, child 1 the template of the coin packs.
        ShopRow("AdRow", list, "watchAd");
        // Both rows are built the same way; only the key on the get button differs.
        ShopRow("Item", list, "buy");
        Set(s, "_listContent", list);
    }

    static void ShopRow(string name, Transform list, string buttonKey) {
        RectTransform row = UI(name, list);
        Button get = Btn("_btnGet", row);
        Image adBg = Img("_adBg", row);
        // The ad background gets an Animation with an "AdBg" clip plus an AnimationHelper, and the
        // row takes that Animation as _adBgAnim.
        Anim(adBg.gameObject, "AdBg");
        adBg.gameObject.AddComponent<AnimationHelper>();
        // ShopListItem writes the pack text itself, so it is not reset on enable.
        Set(row.gameObject.AddComponent<ShopListItem>(), "_text", Key(Tmp("_text", row), "coinPack", false),
            "_priceText", Tmp("_priceText", row), "_btnGet", get, "_btnGetText", Key(Tmp("_btnGetText", get.transform), buttonKey),
            "_adBgAnim", adBg.GetComponent<Animation>());
    }

    static void BuildSettings() {
        Settings s = NewScreen<Settings>("Settings", overlay: true);
        Transform t = s.transform;
        Key(Tmp("Title", t), "settingsTitle");
        // Settings takes the CanvasGroup of this container rather than its RectTransform, so it
        // can fade every row at once.
        RectTransform items = UI("_itemsA", t, typeof(CanvasGroup));
        RectTransform credits = UI("_credits", t);
        // The three credit lines all share the name "Line", so a path through them reaches the
        // first active one.
        foreach (string line in new[] { "creditsCode", "creditsArt", "creditsThanks" })
            Key(Tmp("Line", credits), line);
        Set(s, "_btnBack", Btn("_btnBack", t), "_btnCredits", Btn("_btnCredits", t, "credits"), "_credits", credits,
            "_itemsA", items.GetComponent<CanvasGroup>(), "_btnTutorial", Btn("_btnTutorial", items, "tutorial"),
            "_btnDifficulty", Toggle<DifficultyButton>("_btnDifficulty", items, "easyMode", true),
            "_btnColorMode", Toggle<ToggleTransform>("_btnColorMode", items, "nightMode"),
            "_btnLanguage", Toggle<ToggleTransform>("_btnLanguage", items, "language", false, "EN", "TR"),
            "_btnSound", Toggle<ToggleTransform>("_btnSound", items, "sound"),
            "_btnMusic", Toggle<ToggleTransform>("_btnMusic", items, "music"),
            "_btnCloudSave", Toggle<ToggleTransform>("_btnCloudSave", items, "cloudSave", true));
    }

    // A row with its label and the toggle, whose base and toggled objects say its state (off and on
    // unless named); a row that Settings dims while a game runs has its own CanvasGroup.
    static T Toggle<T>(string name, Transform parent, string key, bool dims = false, string off = null, string on = null) where T : ToggleTransform {
        // The row is named by its key, so a button's path runs through it, for example
        // Settings/_itemsA/easyMode/_btnDifficulty.
        RectTransform row = UI(key, parent);
        if (dims) row.gameObject.AddComponent<CanvasGroup>();
        Key(Tmp("Label", row), key);
        T toggle = Btn<T>(name, row);
        Transform t = toggle.transform;
        TextMeshProUGUI offText = Tmp("Off", t, off), onText = Tmp("On", t, on);
        // Only rows without fixed texts get the "off" and "on" keys; fixed texts such as "EN" and
        // "TR" stay as given.
        if (off == null) {
            Key(offText, "off");
            Key(onText, "on");
        }
        // The on text starts hidden and the off text visible.
        Set(toggle, "_baseObject", offText.rectTransform, "_toggleObject", Hidden(onText).rectTransform);
        if (toggle is DifficultyButton)
            Set(toggle, "_selBgNormal", UI("_selBgNormal", t, typeof(CanvasGroup)), "_selBgEasy", UI("_selBgEasy", t, typeof(CanvasGroup)));
        return toggle;
    }

    static void BuildMissions() {
        Missions s = NewScreen<Missions>("Missions", overlay: true);
        Transform t = s.transform;
        Key(Tmp("Title", t), "missionsTitle");
        RectTransform list = UI("_listContent", t);
        // The Mission row is the template that Missions takes as _baseItem. Its MissionListItem
        // also makes Runner's Show print each mission on a line of its own.
        RectTransform row = UI("Mission", list, typeof(CanvasGroup));
        // The row holds three panels, for the default, won and claimed states, each with its own
        // texts and button.
        RectTransform def = UI("_defPanel", row), won = UI("_wonPanel", row), claimed = UI("_claimedPanel", row);
        RectTransform progress = UI("_progress", def);
        // The progress bar is 300 by 16 and not animated, unlike the Hud's counter.
        progress.sizeDelta = new Vector2(300, 16);
        Set(row.gameObject.AddComponent<MissionListItem>(), "_defPanel", def, "_wonPanel", won, "_claimedPanel", claimed,
            "_defText", Tmp("_defText", def), "_defNumsText", Tmp("_defNumsText", def), "_defCoinsText", Tmp("_defCoinsText", def),
            "_btnCoin", Btn("_btnCoin", def), "_progress", Bar(progress, false),
            "_wonText", Tmp("_wonText", won), "_wonCoinsText", Tmp("_wonCoinsText", won), "_btnClaim", Btn("_btnClaim", won, "claim"),
            "_claimedText", Tmp("_claimedText", claimed), "_claimedCoinsText", Tmp("_claimedCoinsText", claimed));
        Set(s, "_listContent", list, "_listNum", TextBg("_listNum", t), "_baseItem", row);
    }

    static void BuildBoards() {
        Boards s = NewScreen<Boards>("Boards", overlay: true);
        RectTransform top = UI("_topContent", s.transform);
        top.sizeDelta = new Vector2(1080, 300);
        Key(Tmp("Title", top), "boardsTitle");
        // The board list's content carries a SwipeHelper of its own, apart from the game grid's.
        RectTransform content = UI("_content", s.transform, typeof(SwipeHelper));
        content.sizeDelta = new Vector2(1000, 1300);
        RectTransform rows = UI("Rows", content);
        // Row is the template that BoardsList takes as _baseItem. Its BoardListItem puts each
        // board row on its own printed line.
        RectTransform row = UI("Row", rows, typeof(CanvasGroup));
        row.sizeDelta = new Vector2(900, 60);
        TextMeshProUGUI num = Tmp("_num", row);
        Night(num, new Color(0.85f, 0.85f, 0.8f));
        // Set returns the BoardListItem with its own type, so it can go straight into BoardsList's
        // fields below.
        BoardListItem item = Set(row.gameObject.AddComponent<BoardListItem>(), "_numIco", Img("_numIco", row).gameObject, "_num", num,
            "_name", Tmp("_name", row), "_score", Tmp("_score", row), "_dirIcoUp", Img("_dirIcoUp", row).gameObject,
            "_dirIcoDown", Img("_dirIcoDown", row).gameObject, "_dirIcoStay", Img("_dirIcoStay", row).gameObject);
        BoardsList list = Set(content.gameObject.AddComponent<BoardsList>(), "_baseItem", item, "_itemSep", Img("_itemSep", content).rectTransform,
            "_leftArrow", Btn("_leftArrow", content), "_rightArrow", Btn("_rightArrow", content), "_txtTitle", Tmp("_txtTitle", content),
            "_txtAward", Tmp("_txtAward", content), "_txtTimer", Tmp("_txtTimer", content), "_noData", Key(Tmp("_noData", content), "noData").gameObject);
        Set(s, "_btnLeaderboard", Btn("_btnLeaderboard", top), "_btnAchievements", Btn("_btnAchievements", top), "_topContent", top, "_content", list);
    }

    static void BuildTutorial() {
        Tutorial s = NewScreen<Tutorial>("Tutorial", overlay: true);
        // The Tutorial screen carries its own SwipeHelper, apart from the game grid's.
        s.gameObject.AddComponent<SwipeHelper>();
        RectTransform contents = UI("_contents", s.transform);
        RectTransform plusBg = UI("_plusBg", contents, typeof(CanvasGroup));
        RectTransform[] steps = new RectTransform[3];
        for (int i = 0; i < steps.Length; i++)
            Key(Tmp("Text", steps[i] = UI("Step" + i, contents)), "tutorialStep" + i);
        // The last step shows the power-up prices.
        TextMeshProUGUI[] costs = new TextMeshProUGUI[3];
        for (int i = 0; i < costs.Length; i++)
            costs[i] = Tmp("_powerUpCost" + i, steps[2]);
        RectTransform dots = UI("_dots", contents);
        for (int i = 0; i < steps.Length; i++)
            ((RectTransform)Btn("Dot" + i, dots).transform).anchoredPosition = new Vector2(60 * (i - 1), 0);
        Set(s, "_dots", dots, "_dotSelected", Img("_dotSelected", contents).rectTransform, "_steps", steps, "_contents", contents.gameObject,
            "_plusBg", plusBg.GetComponent<CanvasGroup>(), "_powerUpCosts", costs);
    }

    static void BuildNewLevel() {
        // NewLevel is both an overlay and animated, so its default clip is "NewLevelShow".
        NewLevel s = NewScreen<NewLevel>("NewLevel", overlay: true, anim: true);
        Set(s, "_levelText", Key(Tmp("_levelText", s.transform), "newLevel"), "_sound", Clip("newLevel"));
    }

    static void BuildDialogs() {
        // All three dialogs are built as overlays and dialogs, so each also gets a close button
        // and a CanvasGroup.
        RateUs rate = NewScreen<RateUs>("RateUs", overlay: true, dialog: true);
        Key(Tmp("Text", rate.transform), "rateUsText");
        Set(rate, "_btnOk", Btn("_btnOk", rate.transform, "rateOk"), "_btnHide", Btn("_btnHide", rate.transform, "rateLater"));

        AuthTypeSelect auth = NewScreen<AuthTypeSelect>("AuthTypeSelect", overlay: true, dialog: true);
        Key(Tmp("Title", auth.transform), "signInTitle");
        Set(auth, "_btnFB", Btn("_btnFB", auth.transform, "facebook"), "_btnGoogle", Btn("_btnGoogle", auth.transform, "google"));

        AlertDialog alert = NewScreen<AlertDialog>("AlertDialog", overlay: true, dialog: true);
        Transform t = alert.transform;
        RectTransform shadow = UI("_shadow", t);
        Image bg = Img("_bg", t), area = Img("_buttonAreaBg", bg.transform);
        // Backgrounds: day and night info, day and night warning; then button area and confirm, day and night.
        Color[] bgColors = { new Color(1f, 1f, 1f), new Color(0.2f, 0.22f, 0.27f), new Color(1f, 0.93f, 0.9f), new Color(0.3f, 0.18f, 0.18f),
            new Color(0.93f, 0.93f, 0.93f), new Color(0.26f, 0.28f, 0.33f), new Color(0.2f, 0.75f, 0.6f), new Color(0.15f, 0.55f, 0.45f) };
        Color[] textColors = { new Color(0.2f, 0.2f, 0.2f), new Color(0.9f, 0.9f, 0.9f), new Color(0.8f, 0.2f, 0.2f), new Color(1f, 0.5f, 0.5f) };
        Set(alert, "_title", Tmp("_title", bg.transform), "_titleSep", Img("_titleSep", bg.transform), "_text", TextBg("_text", bg.transform),
            "_confirm", Btn("_confirm", UI("ConfirmArea", bg.transform), "confirm"), "_bg", bg.rectTransform, "_shadow", shadow,
            "_buttonAreaBg", area, "_buttonAreaBgRect", Img("_buttonAreaBgRect", area.transform), "_bgColors", bgColors, "_textColors", textColors,
            "_sndAlert", Clip("alert"), "_sndInfo", Clip("info"));
    }
    #endregion

    #region parts
    // A full-canvas screen; overlays get a close button and a CanvasGroup. An Animation's clip times
    // OnNavAnimComplete for screens that have one; the others slide by tween.
    static T NewScreen<T>(string name, bool overlay = false, bool dialog = false, bool anim = false) where T : ScreenBase {
        RectTransform rt = UI(name, canvas);
        // Every screen takes the canvas's full size.
        rt.sizeDelta = canvas.sizeDelta;
        if (overlay) rt.gameObject.AddComponent<CanvasGroup>();
        // The clip is named after the screen: "End" gives "EndShow".
        if (anim) Anim(rt.gameObject, name + "Show");
        T screen = rt.gameObject.AddComponent<T>();
        // The overlay and dialog flags reach the screen only through its private fields.
        Set(screen, "_isOverlay", overlay, "_isDialog", dialog);
        if (overlay) Set(screen, "_btnClose", Btn("_btnClose", rt));
        // UIManager wakes the screens once the data has loaded.
        rt.gameObject.SetActive(false);
        return screen;
    }

    static UserInfoBar UserInfo(Transform parent) {
        // The bar is itself a Button on an image named _userInfo.
        Transform t = Btn("_userInfo", parent).transform;
        // Two groups hold the bar's small and full info; the XP arc sits in the small one.
        RectTransform small = UI("_infoSmA", t, typeof(CanvasGroup)), big = UI("_infoA", t, typeof(CanvasGroup));
        // The bar writes the signed-in name itself, so the name is not reset on enable.
        return Set(t.gameObject.AddComponent<UserInfoBar>(), "_bg", Img("_bg", t).transform, "_infoSmA", small.GetComponent<CanvasGroup>(),
            "_infoA", big.GetComponent<CanvasGroup>(), "_xpBar", UI("_xpBar", small, typeof(ArcGraphic)).GetComponent<ArcGraphic>(),
            "_name", Key(Tmp("_name", t), "guest", false), "_level", Tmp("_level", small), "_scoreToLevel", Tmp("_scoreToLevel", big),
            "_coinsToEarn", Tmp("_coinsToEarn", big), "_coinsText", Tmp("_coinsText", big), "_btnCoinAdd", Btn("_btnCoinAdd", t));
    }

    static RectTransform BottomMenu(Transform parent) {
        RectTransform rt = UI("BottomMenu", parent);
        // Every screen that shows the menu builds its own copy; Pause also keeps it as
        // _bottomMenu.
        rt.sizeDelta = new Vector2(1080, 200);
        BottomMenu menu = rt.gameObject.AddComponent<BottomMenu>();
        // Each swaps its base child for its pressed one while pressed.
        foreach (string button in new[] { "_btnHome", "_btnSettings", "_btnMissions", "_btnShop", "_btnBoards" }) {
            ButtonTransform b = Btn<ButtonTransform>(button, rt);
            // The inner Set returns the ButtonTransform, so it can be stored in the menu's field
            // of the same name.
            Set(menu, button, Set(b, "_baseObject", Img("Base", b.transform).rectTransform, "_pressedObject", Img("Pressed", b.transform).rectTransform));
        }
        // The unclaimed count is a text inside its badge image, and the shop badge is a fixed "!"
        // text.
        Set(menu, "_unclaimedText", Tmp("_unclaimedText", Img("UnclaimedBadge", rt).transform), "_shopBadge", Tmp("_shopBadge", rt, "!").gameObject);
        return rt;
    }

    static HintBox Hint(Transform parent) {
        TextWithBg text = TextBg("_hintBox", parent);
        // The CanvasGroup and the HintBox go on the TextWithBg's own object.
        text.gameObject.AddComponent<CanvasGroup>();
        return text.gameObject.AddComponent<HintBox>();
    }

    static ProgressBar Bar(RectTransform rt, bool animated) {
        // The Fill child becomes the bar's _percRect.
        return Set(rt.gameObject.AddComponent<ProgressBar>(), "_percRect", Img("Fill", rt).rectTransform, "_animated", animated);
    }

    static GradientButton Gradient(string name, Transform parent, string key) {
        // The button shares the single blank material and takes three colors.
        return Set(Btn<GradientButton>(name, parent, key), "_gradientMaterial", _material,
            "_colors", new[] { new Color(0.2f, 0.8f, 0.65f), new Color(0.25f, 0.55f, 0.95f), new Color(0.6f, 0.4f, 0.9f) });
    }

    static T Btn<T>(string name, Transform parent, string key = null) where T : Button {
        Image img = Img(name, parent);
        T button = img.gameObject.AddComponent<T>();
        // The button and its image share one object, and the image becomes the button's target
        // graphic. A Label child with a translator is added only when a key is given.
        button.targetGraphic = img;
        if (key != null) Key(Tmp("Label", img.transform), key);
        return button;
    }

    static Button Btn(string name, Transform parent, string key = null) {
        // A shortcut for a plain Button, used by most screens.
        return Btn<Button>(name, parent, key);
    }

    static TextWithBg TextBg(string name, Transform parent) {
        RectTransform rt = UI(name, parent);
        // Back is added before Front, so the front layer draws above it. Runner reads the pair as
        // one text through TextWithBg.
        return Set(rt.gameObject.AddComponent<TextWithBg>(), "_textBack", Tmp("Back", rt), "_textFront", Tmp("Front", rt));
    }

    /// <summary>
    /// Texts default to empty, and Runner's Show skips empty texts.
    /// </summary>
    static TextMeshProUGUI Tmp(string name, Transform parent, string text = "") {
        TextMeshProUGUI tmp = UI(name, parent).gameObject.AddComponent<TextMeshProUGUI>();
        tmp.text = text;
        return tmp;
    }

    static LocalTranslator Key(Component text, string key, bool setOnEnable = true) {
        // The translator goes on the text's own object. With setOnEnable false it leaves the text
        // alone when enabled, for texts that their owner writes.
        return Set(text.gameObject.AddComponent<LocalTranslator>(), "_key", key, "_setOnEnable", setOnEnable);
    }

    static Image Img(string name, Transform parent, params Type[] types) {
        // Any extra component types are added before the Image, so a Button among them gets no
        // target graphic here.
        return UI(name, parent, types).gameObject.AddComponent<Image>();
    }

    static RectTransform UI(string name, Transform parent, params Type[] types) {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // With worldPositionStays false the child keeps its local position, scale and rotation, so
        // canvas children are not rescaled to undo the canvas's 1/120 scale.
        go.transform.SetParent(parent, false);
        // Any extra component types are added in the order given.
        foreach (Type type in types) go.AddComponent(type);
        return (RectTransform)go.transform;
    }

    static GameObject Obj(string name, Transform parent) {
        GameObject go = new GameObject(name);
        // Non-UI children are parented the same way, keeping their local position and scale.
        go.transform.SetParent(parent, false);
        return go;
    }

    static SpriteRenderer Sprite(Transform t) {
        SpriteRenderer sr = t.gameObject.AddComponent<SpriteRenderer>();
        // Every renderer shares the one blank sprite and material made at the start of Build.
        sr.sprite = _sprite;
        sr.sharedMaterial = _material;
        return sr;
    }

    static T Hidden<T>(T c) where T : Component {
        // Deactivates the object and returns the same component, so it can be hidden where it is
        // passed as an argument.
        c.gameObject.SetActive(false);
        return c;
    }

    static void Night(Component c, Color night) {
        // The night color is stored on a NightColorTheme added to the component's object.
        Set(c.gameObject.AddComponent<NightColorTheme>(), "_color", night);
    }

    // An Animation with a clip per name; the first is the default clip.
    static void Anim(GameObject go, params string[] clips) {
        Animation anim = go.AddComponent<Animation>();
        // Every clip is half a second long.
        foreach (string name in clips) anim.clips.Add(new AnimationClip(name, 0.5f));
        anim.clip = anim.clips[0];
    }

    static AudioClip Clip(string name) {
        // Clips are 0.2 seconds long and take the name without its leading underscores.
        return new AudioClip(name.TrimStart('_'), 0.2f);
    }
    #endregion
}
