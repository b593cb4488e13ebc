/*
 * Boots the app. Awake caps the frame rate and switches off the sound and night-theme components.
 * Start begins a connectivity check that reschedules itself after each result. The first result
 * starts FinalStart at frame end, whether online or not. Later results raise OnInternetChanged
 * only when the online state flips. FinalStart then runs a chain: purchases first, then sign-in,
 * then the data load. Only the data-load callback turns the remaining systems and the game on.
 */
using Firebase.Auth;
using Firebase.Database;
using System;
using UnityEngine;
using DG.Tweening;
using utils;
using game;
using ui;
using data;
using TMPro;
using UnityEngine.UI;
using displayUtils;
using UnityEngine.Purchasing;


internal class Main : MonoBehaviour {
    public const bool TEST_MODE = false;
    internal const string token = "YOUR_FUNCTIONS_TOKEN";

    private bool _firstInternetCheck = true;

    internal static bool hasInternet { get; private set; }
    /// <summary>
    /// Starts with an empty handler, so it can be raised without a null check even when nobody has
    /// subscribed.
    /// </summary>
    internal static event Action<bool> OnInternetChanged = (b) => { };

    private void Awake() {
        Application.targetFrameRate = 50;
        GetComponent<SoundManager>().enabled = false;
        GetComponent<NightColorTheme>().enabled = false;
        LocalNotificationHelper.Init();
        AClockworkBerry.ScreenLogger.Instance.enabled = false;
    }

    private void Start() {
        Log("Main Start");
        CheckInternet();
    }

    private void CheckInternet() {
        UIManager.me.gameObject.SetActive(true);
        Action<WWW> callback = (WWW www) => {
            bool lastValue = hasInternet;
            // Online only when a response arrived and its body equals the expected text exactly. A
            // null www, sent when the device reports no network, counts as offline.
            hasInternet = www != null && www.text == "yay!";
            Log("hasInternet: " + hasInternet + " : " + ((www != null) ? www.text : string.Empty));
            // The first result is not treated as a change, so OnInternetChanged fires only when a
            // later check differs from the one before it.
            if(_firstInternetCheck) {
                _firstInternetCheck = false;
                Utils.WaitFrameEndAndRun(FinalStart, this);
            } else if(lastValue != hasInternet) {
                OnInternetChanged(hasInternet);
            }
            // Each callback schedules the next check, so polling goes on for as long as this
            // component runs coroutines.
            Utils.WaitAndRun(10, CheckInternet, this);
        };

        // When the device reports no network, no request is sent and the callback runs at once
        // with null.
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            callback(null);
        } else {
            Utils.WWWCall(@"http://www.mocky.io/v2/5ad867a63000000f00e5879f", callback, null, true, 15);
        }
    }

    private void FinalStart() {
        Log("FinalStart begin");
        IAPHelper.me.Init();
        // The data load waits for auth to complete, and the callback does not inspect the
        // AUTH_RESULT, so it proceeds on any outcome.
        AuthHelper.me.Init((AuthHelper.AUTH_RESULT e) => {
            DataManager.Load(() => {
                DataManager.data.Init();
                DataManager.StartAutoSaving();
                // On a first run the session is signed out, after the data has already loaded.
                if(DataManager.data.firstRun) {
                    AuthHelper.me.SignOut();
                }
                Log("FinalStart ends");
                BoardsAchievements.me.Init();
                FCMHelper.me.Init();
                LocalNotificationHelper.SetComebackMessages();
                // Turns back on the components that Awake disabled, now that data is loaded.
                GetComponent<SoundManager>().enabled = true;
                GetComponent<NightColorTheme>().enabled = true;
                Game.me.gameObject.SetActive(true);
                UIManager.me.FinalStart();
                AClockworkBerry.ScreenLogger.Instance.ShowLog = false;
            });
        });
    }

    internal static void Log(object str, bool error = false) {
    }
}
