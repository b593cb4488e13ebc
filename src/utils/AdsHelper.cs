using System;
using UnityEngine.Advertisements;

namespace utils {
    /// <summary>
    /// Banner, interstitial and rewarded video ads. A rewarded video reports Rewarded when watched
    /// to its end, then Closed; Failed when it could not play.
    /// </summary>
    internal class AdsHelper {
        internal enum AD_STATUS { Rewarded, Closed, Failed }

        const string BANNER_ID = "banner", VIDEO_ID = "video", REWARDED_ID = "rewardedVideo";

        internal static AdsHelper me { get; } = new AdsHelper();

        internal event Action<AD_STATUS> OnCallbackEvent = (status) => { };

        internal void ShowBanner() {
            Advertisement.Banner.Show(BANNER_ID);
        }

        internal void HideBanner() {
            Advertisement.Banner.Hide();
        }

        internal void Show() {
            if (Advertisement.IsReady(VIDEO_ID))
                Advertisement.Show(VIDEO_ID);
        }

        internal bool ShowReward() {
            if (!Advertisement.IsReady(REWARDED_ID)) return false;
            Advertisement.Show(REWARDED_ID, new ShowOptions { resultCallback = RewardResult });
            return true;
        }

        void RewardResult(ShowResult result) {
            if (result == ShowResult.Finished)
                OnCallbackEvent(AD_STATUS.Rewarded);
            OnCallbackEvent(result == ShowResult.Failed ? AD_STATUS.Failed : AD_STATUS.Closed);
        }
    }
}
