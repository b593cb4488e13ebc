/*
 * Runs the shop overlay, which builds its product list once from the in-app purchase helper on its
 * first show. Awake takes the second list child out of the list to use as a template for new rows.
 * If purchases are not ready, a warning is shown and the overlay hides itself shortly after. The
 * base BeforeShow still runs, so the show proceeds first.
 */
using data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using utils;
using UnityEngine.Events;
using ui.display;
using displayUtils;
using Firebase.Database;

namespace ui.screen {
	internal class Shop : ScreenBase {
		
		[SerializeField]private RectTransform _listContent;

		private Transform _baseItem;
		private bool _listCreated;
		
		protected override void Awake () {

			base.Awake();
			
			// The template is moved to the list's parent, so clones of it are the only extra rows
			// inside the list.
			this._baseItem = this._listContent.GetChild(1);
			this._baseItem.gameObject.SetActive(false);
			this._baseItem.SetParent(this._listContent.parent);

			this._listContent.GetChild(0).gameObject.SetActive(false);
		}
		
		protected override void BeforeShow (bool anim) {
			
			if ( ! IAPHelper.me.isInitialized || IAPHelper.me.products == null) {
				
				UIManager.me.ShowAlertDialog(Localization.GetItem("warningTitle").text, Localization.GetItem("somethingWentWrong").text, true, false, null, 0.25f);
				
				// The hide waits 0.6 s, so it runs after the show started below.
				Utils.WaitAndRun(0.6f, delegate () {
					this.Hide(true);
				});
			}
			else {
				if ( ! this._listCreated) {

					this._listCreated = true;

					this._listContent.GetChild(0).GetComponent<ShopListItem>().Init(
						IAPHelper.me.products.WithID("coin_ads")
					);

					// The loop starts at 1, so products.all[0] gets no clone. The first row is
					// filled instead by looking up the product with the id "coin_ads".
					for (int i=1; i < IAPHelper.me.products.all.Length; i++) {

						Instantiate(this._baseItem,this._listContent)
						.GetComponent<ShopListItem>()
						.Init(IAPHelper.me.products.all[i]);
					}
				}
			} 
			
			base.BeforeShow(anim);
		}
	}
}
