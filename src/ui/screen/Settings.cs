/*
 * Runs the settings overlay, which mirrors stored settings into toggles and writes each toggle
 * change back to the data, marks it for saving, and applies it to sound, theme, language or
 * sign-in. Show syncs every toggle from the data and enables difficulty and cloud save only while
 * the game is stopped. It always resets to the item list rather than credits. The credits view
 * swaps the item list and credits with fades, and the back and credits buttons are flipped to
 * match.
 */
using utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using data;
using DG.Tweening;
using ui.display;
using displayUtils;
using TMPro;

namespace ui.screen {
	internal class Settings : ScreenBase {
		
		private const float ANIM_DUR_CREDITS = 0.5f;
		private const float ANIM_DUR_ITEMS = 0.4f;
		
		[SerializeField]private Button _btnBack;
		[SerializeField]private Button _btnCredits;
		[SerializeField]private Button _btnTutorial;
		
		[SerializeField]private Transform _credits;
		[SerializeField]private CanvasGroup _itemsA;
		
		[SerializeField]private ToggleTransform _btnDifficulty;
		[SerializeField]private ToggleTransform _btnColorMode;
		[SerializeField]private ToggleTransform _btnLanguage;
		[SerializeField]private ToggleTransform _btnSound;
		[SerializeField]private ToggleTransform _btnMusic;
		[SerializeField]private ToggleTransform _btnCloudSave;
		
		protected override void Start () {
			
			base.Start();
			
			this._btnCredits.onClick.AddListener (ShowCredits);
			this._btnBack.onClick.AddListener (delegate () {this.HideCredits(false);});

			this._btnTutorial.onClick.AddListener (delegate () {
				UIManager.me.Screen("Tutorial");
			});
			
			this._itemsA.gameObject.SetActive(true);
			this._credits.gameObject.SetActive(false);
			this._btnBack.gameObject.SetActive(false);
			
			this.SetEvents();
		}
		
		protected override void OnNavAnimComplete(bool hiding=false) {
			
			base.OnNavAnimComplete(hiding);
			
			if ( ! hiding) {
				// The credits button is re-enabled once the show animation completes.
				this._btnCredits.gameObject.SetActive(true);
			}
		}
		
		internal override void Show(bool anim=true) {
			
			base.Show(anim);
			
			this._btnDifficulty.toggle = DataManager.data.settings_easyMode;
			this._btnColorMode.toggle = DataManager.data.settings_nightMode;
			// The language toggle is on when the stored value is 1, matching the 1/0 written in
			// SetEvents.
			this._btnLanguage.toggle = DataManager.data.settings_lang == 1;
			this._btnSound.toggle = ! DataManager.data.settings_mutedSound;
			this._btnMusic.toggle = ! DataManager.data.settings_mutedMusic;
			this._btnCloudSave.toggle = DataManager.data.settings_cloudSave;

			if (UIManager.me.currentScreen.name == "Landing") {
				(UIManager.me.currentScreen as Landing).MoveLogo(true);
			}

			this._btnDifficulty.interactable = game.Game.me.stopped;
			// A locked toggle's group is dimmed to the alpha of its disabled colour, and an
			// unlocked one is shown at full opacity.
			this._btnDifficulty.GetComponentInParent<CanvasGroup>().alpha = this._btnDifficulty.interactable ? 1f : this._btnDifficulty.colors.disabledColor.a ;
			this._btnCloudSave.interactable = game.Game.me.stopped;
			this._btnCloudSave.GetComponentInParent<CanvasGroup>().alpha = this._btnCloudSave.interactable ? 1f : this._btnCloudSave.colors.disabledColor.a ;

			// The credits are reset without animation, so reopening Settings always starts on the
			// item list.
			this.HideCredits(true);
		}
		
		private void SetEvents() {

			this._btnDifficulty.OnToggleChanged += delegate(bool toggle) {
				DataManager.data.settings_easyMode = toggle;
				// The warning dialog appears only when easy mode is switched on.
				if (DataManager.data.settings_easyMode) {
					UIManager.me.ShowAlertDialog(Localization.GetItem("infoTitle").text, Localization.GetItem("difficultyWarnEasy").text);
				}
				DataManager.MarkForSave();
			};

			this._btnColorMode.OnToggleChanged += delegate(bool toggle) {
				NightColorTheme.ChangeColorModes(toggle, true);
				DataManager.data.settings_nightMode = toggle;
				DataManager.MarkForSave();
				
				if (toggle) {
					utils.BoardsAchievements.me.ReportAchievement("ACHIEVEMENT_ID_NIGHT_MODE", 100f);
				}
			};
			
			this._btnLanguage.OnToggleChanged += delegate(bool toggle) {
				// The stored value is written before ChangeLanguages, so the translators see the
				// new language.
				DataManager.data.settings_lang = toggle ? 1 : 0;
				LocalTranslator.ChangeLanguages();
				DataManager.MarkForSave();
				
				FCMHelper.me.LangSubscription();
			};

			this._btnSound.OnToggleChanged += delegate(bool toggle) {
				// Sound and music toggles mean "on", so they are stored inverted as muted flags.
				DataManager.data.settings_mutedSound = ! toggle;
				SoundManager.me.mutedSound = DataManager.data.settings_mutedSound;
				DataManager.MarkForSave();
			};
			
			this._btnMusic.OnToggleChanged += delegate(bool toggle) {
				DataManager.data.settings_mutedMusic = ! toggle;
				SoundManager.me.mutedMusic = DataManager.data.settings_mutedMusic;
				DataManager.MarkForSave();
			};
			
			this._btnCloudSave.OnToggleChanged += delegate(bool toggle) {
				// Turning cloud save off only takes effect after the confirm dialog. If the player
				// declines, the toggle is set back to the stored value, which is still true.
				if ( ! toggle) {
					UIManager.me.ShowAlertDialog(Localization.GetItem("warningTitle").text, Localization.GetItem("areyousureSignout").text, true, true,
						delegate(bool b) {
							if (b) {
								DataManager.data.settings_cloudSave = toggle;
								DataManager.MarkForSave();

								AuthHelper.me.SignOut();
								AnalyticsHelper.me.Social("sign_out",string.Empty);
							} else {
								this._btnCloudSave.toggle = DataManager.data.settings_cloudSave;
							}
						}
					);
				}
				else {
					(UIManager.me.Screen("AuthTypeSelect") as AuthTypeSelect).SetCallback(
						delegate(AuthHelper.AUTH_RESULT result) {
							// After a successful sign-in, both the current screen and Settings are
							// shown again so they pick up the signed-in state.
							if (result == AuthHelper.AUTH_RESULT.Success) {
								UIManager.me.ReShowScreen(UIManager.me.currentScreen);
								UIManager.me.ReShowScreen(this);
								UIManager.me.ShowAlertDialog(Localization.GetItem("infoTitle").text, Localization.GetItem("welcomeUserSignIn").Format(AuthHelper.me.user.displayName), false, false, null, 0.5f);
							}

							// Whatever the result, the toggle is reset to the stored flag, so it
							// shows what the sign-in flow actually saved.
							this._btnCloudSave.toggle = DataManager.data.settings_cloudSave;
						}
					);
				}
			};
		}
		
		internal void ShowCredits() {
			
			this._btnBack.gameObject.SetActive(true);
			this._btnCredits.gameObject.SetActive(false);
			
			
			this._itemsA.DOFade(0f, ANIM_DUR_CREDITS).OnComplete( delegate () {
				// The item list is deactivated only after its fade ends. HideCredits kills this
				// tween if it is still running.
				this._itemsA.gameObject.SetActive(false);
			});

			this._credits.gameObject.SetActive(true);
			for (int i=0; i < this._credits.childCount; i++) {
				TextMeshProUGUI tmp = this._credits.GetChild(i).GetComponent<TextMeshProUGUI>();
				Color col = tmp.color;
				col.a = 0f;
				tmp.color = col;
				float del = 0.175f + ANIM_DUR_CREDITS * i * 0.350f;
				tmp.DOFade(1f, ANIM_DUR_CREDITS).SetDelay(del);
			} 
			
			utils.BoardsAchievements.me.ReportAchievement("ACHIEVEMENT_ID_CREDITS",100f);
			utils.AnalyticsHelper.me.Screen("Credits");
		}
		
		internal void HideCredits(bool noAnim=false) {
			
			this._btnBack.gameObject.SetActive(false);
			this._btnCredits.gameObject.SetActive(true);
			
			// A fade-out still running from ShowCredits would hide the list at its end.
			this._itemsA.DOKill();
			this._itemsA.gameObject.SetActive(true);
			// The instant path is used from Show, and the back button path fades the items in.
			if ( ! noAnim) this._itemsA.DOFade(1f, ANIM_DUR_CREDITS);
			else this._itemsA.alpha = 1f;

			this._credits.gameObject.SetActive(false);
		}
 	}
}
