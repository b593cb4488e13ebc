/*
 * Runs the rate-us dialog. Either button sets the stored don't-show flag, marks the data for
 * saving and hides the dialog, and the OK button also opens the store page first.
 */
using data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using utils;

namespace ui.screen {
	internal class RateUs : ScreenBase {
		
		[SerializeField]private Button _btnOk;
		[SerializeField]private Button _btnHide;
		
		protected override void Start() {
			
			base.Start();
			
			this._btnOk.onClick.AddListener (delegate () { this.HideOkClick( true ); });
			this._btnHide.onClick.AddListener (delegate () { this.HideOkClick( false ); });
		}
		
		private void HideOkClick(bool ok=false) {
			if (ok) {
				Application.OpenURL("market://details?id=com.example.fourplus");
			}
			
			DataManager.data.u_rateUsDontShow = true;
			DataManager.MarkForSave();
			
			this.Hide(true);
		}
		
		internal override void Show(bool anim=true) {

			// The achievement is reported each time the dialog is shown, before the base show
			// runs.
			utils.BoardsAchievements.me.ReportAchievement("ACHIEVEMENT_ID_RATE_US", 100f);

			base.Show(anim);
		}
	}
}
