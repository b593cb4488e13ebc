/*
 * Runs the tutorial overlay, a set of pages moved through by tapping dots or swiping left and
 * right. The pages appear only after the show animation completes, always starting at step 0.
 * ShowStep keeps the current index, the visible page, the selected dot and the swipe direction
 * flags in step. When the tutorial was opened automatically, hiding it marks it as viewed and
 * starts the game.
 */
using game;
using UnityEngine;
using UnityEngine.UI;
using utils;
using DG.Tweening;
using data;
using TMPro;


namespace ui.screen {
	internal class Tutorial : ScreenBase {
		
		[SerializeField]private RectTransform _dots;
		[SerializeField]private RectTransform _dotSelected;
		
		[SerializeField]private RectTransform[] _steps;
		
		[SerializeField]private GameObject _contents;
		
		[SerializeField]private CanvasGroup _plusBg;
		
		[SerializeField]private TextMeshProUGUI[] _powerUpCosts;

		public bool autoShowed;
		
		private int _currentStep;

		private SwipeHelper _swipeHelper;

		protected override void Start () {

			base.Start();

			for (int i=0; i < this._dots.childCount; i++) {
				
				// Each loop pass copies the index into k, so every dot's listener opens its own
				// step.
				int k = i;
				this._dots.GetChild(i).GetComponent<Button>().onClick.AddListener (delegate () {
					this.ShowStep( k );
				});
			}
			
			// Each cost label is filled from the game's power-up cost table, so _powerUpCosts
			// needs at least as many entries.
			for (int i=0; i < Game.POWERUP_COSTS.Length; i++) {
				this._powerUpCosts[i].text = Game.POWERUP_COSTS[i].ToString();
			}

			this._swipeHelper = this.GetComponent<SwipeHelper>().Init(
				Swipe,
				0,
				Utils.RectTransformToWorldRect(this.transform as RectTransform)
			);

			// The Top and Bottom flags are cleared, and ShowStep later manages only Left and
			// Right.
			Utils.FlagSet(ref this._swipeHelper.lockedDirs, SwipeHelper.DIR.Top | SwipeHelper.DIR.Bottom, false);
		}

		private void Swipe(SwipeHelper.DIR dir, SwipeHelper.STATE state, Vector2 diff) {

			// Only a finished swipe changes the page. Out-of-range targets at either end are
			// ignored by ShowStep.
			if (state == SwipeHelper.STATE.End) {
				
				if (dir == SwipeHelper.DIR.Left) {
					this.ShowStep( this._currentStep+1 );
				}
				else if (dir == SwipeHelper.DIR.Right) {
					this.ShowStep( this._currentStep-1 );
				}
			}
		}
		
		protected override void OnNavAnimComplete(bool hiding=false) {
			
			base.OnNavAnimComplete(hiding);
			
			if (hiding) {
				// autoShowed is cleared on every hide, so only the hide right after an automatic
				// opening starts the game.
				if (this.autoShowed) {
					DataManager.data.u_tutorialViewed = true;
					Game.me.StartGame();
				}
				this.autoShowed = false;
			}
			else {
				this._contents.SetActive(true);
				// The step is forced because _currentStep may still be 0 from an earlier viewing,
				// and the same-step check would otherwise skip the refresh.
				this.ShowStep(0, true);
			}
		}
		
		internal override void Show(bool anim = true) {
			
			// The pages stay hidden during the slide-in and appear in OnNavAnimComplete.
			this._contents.SetActive(false);
			
			base.Show(anim);
		}
		
		private void ShowStep(int step, bool force=false) {
			
			if (step < 0 || step > this._steps.Length - 1) {
				return;
			}

			if (this._currentStep == step && !force) {
				return;
			}

			this._currentStep = step;

			// The Left flag is set while a later step exists, and the Right flag while an earlier
			// one exists. For example, with 3 steps, step 0 sets only Left and step 2 sets only
			// Right.
			Utils.FlagSet(ref this._swipeHelper.lockedDirs, SwipeHelper.DIR.Left, this._currentStep < this._steps.Length-1 );
			Utils.FlagSet(ref this._swipeHelper.lockedDirs, SwipeHelper.DIR.Right, this._currentStep > 0 );
			
			for (int i=0; i < this._steps.Length; i++) {
				
				RectTransform rt = this._steps[i];
				
				rt.gameObject.SetActive(i == this._currentStep);
				
				if (rt.gameObject.activeSelf) {
					Vector2 pos = this._dotSelected.anchoredPosition;
					// The selected marker jumps to the x position of the dot for the active step,
					// then fades in from transparent.
					pos.x = (this._dots.GetChild(i) as RectTransform).anchoredPosition.x;
					this._dotSelected.anchoredPosition = pos;
					
					Image img = this._dotSelected.GetComponent<Image>();
					Color col = img.color;
					col.a = 0f;
					img.color = col;
					img.DOFade(1f, 0.5f);
					
					// The plus background fades out on the last step and fades back in on an
					// earlier step only when it is fully transparent.
					if (i == this._steps.Length-1) {
						this._plusBg.DOFade(0f, 0.5f);
					}
					else if (this._plusBg.alpha == 0f) {
						this._plusBg.DOFade(1f, 0.5f);
					}
				}
			}
		}
	}
}
