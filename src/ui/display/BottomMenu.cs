/*
 * Connects the bottom buttons to UIManager screens by name. It also keeps two badges current: a
 * shop badge tied to the stored reward-video time, and a count of unclaimed missions.
 * Subscriptions are added in OnEnable and removed in OnDisable, so a hidden menu gets no updates.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using ui;
using data;
using DG.Tweening;
using System;
using utils;
using displayUtils;
using game;

namespace ui.display {
    internal class BottomMenu:MonoBehaviour {
        [SerializeField]
        private Button _btnHome;
        [SerializeField]
        private Button _btnSettings;
        [SerializeField]
        private Button _btnMissions;
        [SerializeField]
        private Button _btnShop;
        [SerializeField]
        private Button _btnBoards;
        [SerializeField]
        private TextMeshProUGUI _unclaimedText;
        [SerializeField]
        private GameObject _shopBadge;

        private void Start() {
            _btnSettings.onClick.AddListener(() => { UIManager.me.Screen("Settings"); });
            _btnMissions.onClick.AddListener(() => { UIManager.me.Screen("Missions"); });
            _btnHome.onClick.AddListener(() => { UIManager.me.Screen("Landing"); });
            _btnShop.onClick.AddListener(() => { UIManager.me.Screen("Shop"); });
            _btnBoards.onClick.AddListener(() => { UIManager.me.Screen("Boards"); });
        }

        private void OnEnable() {
            // The Home button is shown only on the "End" screen. The check runs only when
            // UIManager and a current screen both exist.
            if(UIManager.me && UIManager.me.currentScreen) {
                _btnHome.gameObject.SetActive(UIManager.me.currentScreen.name == "End");
            }
            // When data has not loaded yet, the data subscription is skipped. Data updates then
            // reach the menu only after it is disabled and enabled again.
            if(DataManager.data != null) {
                DataManager_OnUpdated();
                DataManager.OnUpdated += DataManager_OnUpdated;
            }
            UpdateUnclaims();
            MissionManager.OnUpdated += UpdateUnclaims;
        }

        private void DataManager_OnUpdated() {
            // Compares file times, counted in 100-nanosecond ticks since 1601 UTC, so the badge
            // appears once the stored reward-video moment has passed.
            _shopBadge.SetActive(DateTime.UtcNow.ToFileTimeUtc() > DataManager.data.u_rewardVideoTime);
        }

        private void OnDisable() {
            MissionManager.OnUpdated -= UpdateUnclaims;
            DataManager.OnUpdated -= DataManager_OnUpdated;
        }

        private void UpdateUnclaims() {
            int unclaimCount = MissionManager.GetUnclaimedCount();
            // The counter's parent is hidden at zero. The text is rewritten only when the count is
            // positive.
            _unclaimedText.transform.parent.gameObject.SetActive(unclaimCount > 0);
            if(unclaimCount > 0) {
                _unclaimedText.text = unclaimCount.ToString();
            }
        }
    }
}
