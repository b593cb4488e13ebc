/*
 * Lets the player sign in with Facebook or Google, then loads server data and reports the outcome
 * to a single stored callback once the screen has finished hiding. Each button calls Login, which
 * blocks all UI input, runs sign-in and then the server data load, and records the outcome in
 * _result before hiding. OnNavAnimComplete hands _result to the callback only on the hiding pass,
 * then clears the callback and resets the result to Fail. Callers must call SetCallback when they
 * open the screen.
 */
using data;
using displayUtils;
using game;
using UnityEngine;
using UnityEngine.UI;
using utils;

namespace ui.screen
{
    class AuthTypeSelect : ScreenBase
    {
        [SerializeField] private Button _btnFB, _btnGoogle;

        AuthHelper.AUTH_RESULT _result;
        System.Action<AuthHelper.AUTH_RESULT> _callback;

        protected override void Awake()
        {
            _btnFB.onClick.AddListener(() => Login(AuthHelper.AUTH_TYPE.Facebook));
            _btnGoogle.onClick.AddListener(() => Login(AuthHelper.AUTH_TYPE.Google));

            base.Awake();
        }

        /// <summary>
        /// Only one callback is held, so a later call replaces an earlier one; it is cleared after
        /// each delivery.
        /// </summary>
        internal void SetCallback(System.Action<AuthHelper.AUTH_RESULT> callback)
        {
            _callback = callback;
        }

        protected override void OnNavAnimComplete(bool hiding = false)
        {
            base.OnNavAnimComplete(hiding);

            if (hiding)
            {
                // Resetting afterwards means a later opening reports Fail unless that login
                // succeeds.
                if (_callback != null)
                    _callback(_result);

                _callback = null;
                _result = AuthHelper.AUTH_RESULT.Fail;
            }
        }

        void Login(AuthHelper.AUTH_TYPE type)
        {
            UIManager.me.globalInteraction = false;

            AuthHelper.me.SignIn(type, (result) =>
            {
                DataManager.LoadServerData((success) =>
                {
                    // Cloud save turns on only when both steps succeed; for example, a successful
                    // sign-in followed by a failed data load gives false and shows the error
                    // alert.
                    DataManager.data.settings_cloudSave = result == AuthHelper.AUTH_RESULT.Success && success;

                    // The try keeps Hide and the restore of input reachable even if a follow-up
                    // step throws, so the UI is never left locked.
                    try
                    {
                        if (DataManager.data.settings_cloudSave)
                        {
                            NightColorTheme.ChangeColorModes(DataManager.data.settings_nightMode, false);
                            MissionManager.ReInitItemsData();

                            BoardsAchievements.me.ReportAchievement("CgkIv-Oyx-QdEAIQBg", 100);
                            FCMHelper.me.LangSubscription();

                            _result = AuthHelper.AUTH_RESULT.Success;
                            AnalyticsHelper.me.Social("sign_in", type == AuthHelper.AUTH_TYPE.Facebook ? "facebook" : "google");
                        }
                        else
                        {
                            // An existing-email sign-in failure gets its own message; every other
                            // failure shows the generic cloud-save error.
                            UIManager.me.ShowAlertDialog(data.Localization.GetItem("alertTitle").text,
                                                         data.Localization.GetItem(result == AuthHelper.AUTH_RESULT.FailSignEmailExists ? "authEmailExists" : "cloudSaveError").text, true, false);
                        }

                        // The token is stored and a save requested whether or not sign-in
                        // succeeded.
                        DataManager.data.fcmToken = FCMHelper.me.currentToken;
                        DataManager.MarkForSave();
                    }
                    catch(System.Exception e)
                    {
                        Main.Log("Login Exception: " + e.Message);
                    }

                    // _result set above is delivered to the callback from OnNavAnimComplete once
                    // hiding completes.
                    Hide(true);
                    UIManager.me.globalInteraction = true;
                });
            });
        }
    }
}
