/*
 * Holds the show and hide behaviour shared by every screen. Inspector flags choose whether a
 * screen is an overlay, a dialog or moves the landing logo. Show calls BeforeShow and activates
 * the object. An overlay with an Animation component waits for the clip's length, and one without
 * it slides up from one rect height below, with dialogs also fading in. Hide mirrors this, and
 * subclasses override the hooks to act when the animation finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using utils;

namespace ui.screen {
	internal class ScreenBase : MonoBehaviour {
		
		public const float ANIM_DUR_OVERLAY_Y = 0.5f;
		
		[SerializeField]private bool _isOverlay;
		internal bool isOverlay {
			get {return this._isOverlay;}
		}

		[SerializeField]private bool _isDialog;
		internal bool isDialog {
			get {return this._isDialog;}
		}
		
		[SerializeField]private bool _canBGClick=true;
		internal bool canBGClick {
			get {return this._canBGClick;}
		}

		[SerializeField]private Button _btnClose;
		protected Button btnClose {
			get {return this._btnClose;}
		}
		
		internal Image overlayBg {get;set;}

		[SerializeField]private bool _moveLogo=true;

		protected RectTransform _rectT {get; private set;}
		protected Animation _animComp;

		protected virtual void Awake() {
			this._rectT = this.transform as RectTransform;
			this._animComp = this.GetComponent<Animation>();
		}
		
		protected virtual void Start () {
			
			if (this._isOverlay && this._btnClose) {
				this._btnClose.onClick.AddListener (delegate () {this.Hide();});
			}
			
			// Every screen deactivates itself on Start, so screens begin hidden until Show is
			// called.
			this.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// On hiding, the object is deactivated only after the slide-out ends. Subclasses call or
		/// replace this to add their own completion work.
		/// </summary>
		protected virtual void OnNavAnimComplete(bool hiding=false) {
			
			if (hiding) {
				this.gameObject.SetActive(false);
			}
		}
		
		protected virtual void BeforeShow(bool anim) {
			
			// Overlays with _moveLogo shift the logo while the current screen is the one named
			// "Landing", and BeforeHide moves it back.
			if (this._isOverlay && this._moveLogo && UIManager.me.currentScreen.name == "Landing") {
				(UIManager.me.currentScreen as Landing).MoveLogo(true);
			}
		}
		
		protected virtual void BeforeHide(bool anim) {
			
			if (this._isOverlay) {
				// The overlay background check runs before any animation, so it happens even when
				// the hide is instant.
				UIManager.me.CheckOverlayBgToHide(this);

				if (this._moveLogo && UIManager.me.currentScreen.name == "Landing") {
					(UIManager.me.currentScreen as Landing).MoveLogo(false);
				}
			}
		}
		
		internal virtual void Show(bool anim=true) {
			
			this.BeforeShow(anim);
			
			this.gameObject.SetActive(true);
			
			if (this._isOverlay) {
				
				if (this._animComp) {
					// With an Animation component, completion is timed by the clip's length rather
					// than by a tween. A non-overlay with no Animation component gets no
					// completion call at all.
					Utils.WaitAndRun(this._animComp.clip.length, delegate () {
						this.OnNavAnimComplete(false);
					});
				}
				else if (anim) {
					Vector2 pos = this._rectT.anchoredPosition;
					pos.y = -(this._rectT.rect.height);
					this._rectT.anchoredPosition = pos;
					this._rectT.DOAnchorPosY(0f,ANIM_DUR_OVERLAY_Y, false)
					.SetEase(Ease.InOutCubic)
					.OnComplete(() => { this.OnNavAnimComplete(false); });
					
					if (this._isDialog) {
						this.GetComponent<CanvasGroup>().alpha = 0f;
						this.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
						SoundManager.me.PlayDialogSound(false);
					}
					else {
						SoundManager.me.PlayOverlaySlide(false);
					}
				}
			}
			else if (this._animComp) {
				Utils.WaitAndRun(this._animComp.clip.length, delegate () {
					this.OnNavAnimComplete(false);
				});
			}
		}
		
		internal virtual void Hide(bool anim=true) {
			
			this.BeforeHide(anim);
			
			if (this._isOverlay) {
				// The slide-out with OnNavAnimComplete(true) runs only when anim is true and there
				// is no Animation component. Every other path deactivates at once and skips the
				// completion hook.
				if (anim && !this._animComp) {
					this._rectT.DOAnchorPosY(-(this._rectT.rect.height),0.4f, false)
					.SetEase(Ease.InOutQuint)
					.OnComplete(() => { this.OnNavAnimComplete(true); });
					
					if (this._isDialog) {
						this.GetComponent<CanvasGroup>().DOFade(0f, 0.45f);
						SoundManager.me.PlayDialogSound(true);
					}
					else {
						SoundManager.me.PlayOverlaySlide(true);	
					}
				}
				else {
					this.gameObject.SetActive(false);
				}
			}
			else {
				this.gameObject.SetActive(false);
			}
		}
	}
}
