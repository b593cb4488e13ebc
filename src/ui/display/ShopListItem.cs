/*
 * Shows one shop row for a Unity IAP Product: the "coin_ads" product is a rewarded-video offer,
 * and any other product is a coin purchase. Init stores the product, marks the reward case, wires
 * the button and shows the price; Start and OnEnable fill the localized description. A click
 * either buys through IAPHelper or shows an ad through AdsHelper. In both cases the row subscribes
 * to the helper's callback event and turns off global UI interaction until that callback arrives.
 * On success it credits coins, and it shows an alert for the result. After a reward, the ad row
 * stays locked for one hour, with a per-second countdown shown on its button.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using TMPro;
using data;
using displayUtils;
using utils;

namespace ui.display
{
    class ShopListItem : MonoBehaviour
    {
        [SerializeField] LocalTranslator _text;
        [SerializeField] TextMeshProUGUI _priceText;
        [SerializeField] Button _btnGet;
        [SerializeField] LocalTranslator _btnGetText;
        [SerializeField] Animation _adBgAnim;

        internal Product product { get; private set; }
        Coroutine _timer;
        bool _reward, _rewarded;

        internal void Init(Product product) {
            this.product = product;
            _reward = product.definition.id == "coin_ads";
            _btnGet.onClick.AddListener(btnGetClicked);
            // The price falls back to "-" when metadata or its localized price string is missing;
            // the lira sign is replaced by "TRY".
            _priceText.text = (product.metadata != null && !string.IsNullOrEmpty(product.metadata.localizedPriceString) ? product.metadata.localizedPriceString.Replace("₺", "TRY") : "-");
            gameObject.SetActive(true);
        }

        void Start() {
            if (product == null) return;
            SetText();
        }

        void OnEnable() {
            if (product == null) return;
            if(_text.text != null)
                SetText();
            if(_reward) {
                // u_rewardVideoTime holds the next allowed time as a UTC file time, so comparing
                // two longs tells whether the cooldown has passed.
                _btnGet.interactable = System.DateTime.UtcNow.ToFileTimeUtc() > DataManager.data.u_rewardVideoTime;
                if (!_btnGet.interactable) {
                    // While the row is locked, the background animation stops and the countdown
                    // starts; once unlocked, any countdown still running is stopped.
                    _adBgAnim.Stop();
                    ShowTimer();
                } else if (_timer != null)
                    StopCoroutine(_timer);
            }
        }

        void ShowTimer() {
            System.TimeSpan rem = System.DateTime.FromFileTimeUtc(DataManager.data.u_rewardVideoTime) - System.DateTime.UtcNow;
            if(rem.TotalSeconds > 0) {
                // Shows the remaining time as mm:ss; for example, 754 seconds left shows "12:34".
                _btnGetText.text = rem.Minutes.ToString("00") + ":" + rem.Seconds.ToString("00");
                // Reschedules itself each second and keeps the coroutine handle so OnEnable can
                // stop it. When time runs out, it re-enables the button, restarts the animation
                // and restores the localized label.
                _timer = Utils.WaitAndRun(1, ShowTimer, this);
            } else {
                _adBgAnim.Play();
                _btnGet.interactable = true;
                _btnGetText.text = _btnGetText.localized.text;
            }
        }

        void SetText() {
            //localized text
            if (_reward) //reward text
                _text.text = Localization.GetItem("rewardedCoinsShopText").Format(product.definition.payout.quantity.ToString());
            else
                _text.text = _text.localized.Format(product.definition.payout.quantity.ToString("#,##0", CultureInfo.InvariantCulture));
        }

        //buying button or reward ads button clicked
        void btnGetClicked() {
            Main.Log("btnClaimClicked " + product.definition.payout.quantity);
            if (_reward) { //reward video
                // Ignores clicks that arrive while the cooldown is still running.
                if (System.DateTime.UtcNow.ToFileTimeUtc() < DataManager.data.u_rewardVideoTime) return; //no reward yet
                _rewarded = false;
                UIManager.me.globalInteraction = false;
                AdsHelper.me.OnCallbackEvent += RewardVideoEnded;
                // If the ad cannot be shown, the failure path runs at once, which restores
                // interaction, unsubscribes and shows the failure alert.
                if (!AdsHelper.me.ShowReward())
                    RewardVideoEnded(AdsHelper.AD_STATUS.Failed);
            } else { //buy coins
                UIManager.me.globalInteraction = false;
                IAPHelper.me.OnCallbackEvent += IAPCallback;
                IAPHelper.me.Buy(product.definition.id);
            }
        }

        void IAPCallback(IAPHelper.IAP_STATUS status) {
            Main.Log("IAPCallback " + status);
            UIManager.me.globalInteraction = true;
            // Unsubscribing on every callback means one Buy leads to at most one coin credit from
            // this row.
            IAPHelper.me.OnCallbackEvent -= IAPCallback;
            if(status == IAPHelper.IAP_STATUS.Succeeded) {
                game.Game.me.AddToCoins((int)product.definition.payout.quantity, null, true);
                DataManager.MarkForSave();
                UIManager.me.ShowAlertDialog(Localization.GetItem("coinRewardTitle").text, Localization.GetItem("coinPurchaseSuccess").Format(product.definition.payout.quantity.ToString()), false);
                AnalyticsHelper.me.Purchase(product.definition.payout.quantity + "_coins", "success");
            } else {
                UIManager.me.ShowAlertDialog(Localization.GetItem("warningTitle").text, Localization.GetItem("coinPurchaseFail").text);
                AnalyticsHelper.me.Purchase(product.definition.payout.quantity + "_coins", "fail");
            }
        }

        //video ended
        void RewardVideoEnded(AdsHelper.AD_STATUS status) {
            Main.Log("RewardVideoEnded " + status);
            // A Rewarded status credits the coins and starts the cooldown but keeps the
            // subscription and the interaction lock. A later Failed or Closed status releases them
            // and shows the alert, and _rewarded carries the result between the two callbacks.
            if (status == AdsHelper.AD_STATUS.Rewarded) {
                _rewarded = true;
                _btnGet.interactable = false;
                // Rewinds the background animation to its start, then stops it at the end of the
                // frame.
                _adBgAnim.GetComponent<AnimationHelper>().GoToTime(0);
                Utils.WaitFrameEndAndRun(() => _adBgAnim.Stop());
                game.Game.me.AddToCoins((int)product.definition.payout.quantity, null, true);
                //set new times
                DataManager.data.u_rewardVideoTime = System.DateTime.UtcNow.AddHours(1).ToFileTimeUtc();
                DataManager.MarkForSave();
                DataManager.FireUpdate();
                ShowTimer();
            }
            else if (status == AdsHelper.AD_STATUS.Failed || status == AdsHelper.AD_STATUS.Closed) {
                UIManager.me.globalInteraction = true;
                AdsHelper.me.OnCallbackEvent -= RewardVideoEnded;
                // Closing after a Rewarded status shows the success message; closing without one
                // shows the failure message.
                if (_rewarded) //earned
                    UIManager.me.ShowAlertDialog(Localization.GetItem("coinRewardTitle").text, 
                        Localization.GetItem("coinRewardSuccess").Format(product.definition.payout.quantity.ToString()), false);
                else //failed 
                    UIManager.me.ShowAlertDialog(Localization.GetItem("warningTitle").text, Localization.GetItem("coinRewardFail").text);
                AnalyticsHelper.me.Ads("rewarded", _rewarded ? "success" : "fail");
            }
        }
    }
}
