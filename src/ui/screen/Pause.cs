/*
 * Runs the pause overlay, which shows the player's best score and a random localized quote split
 * into text and author, and tracks which quotes have been seen for an achievement. Show picks and
 * records the quote, fills both texts, then runs its own staggered slide and fades instead of the
 * base slide. Hide fades everything out, slides the bottom menu down, and only then resumes the
 * game. Language changes re-run the same text builders, so the texts stay correct while the
 * overlay is open.
 */
using System;
using System.Text.RegularExpressions;
using data;
using DG.Tweening;
using displayUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using utils;

namespace ui.screen {
	
	internal class Pause : ScreenBase {
		
		[SerializeField]private RectTransform _btnsCont;
		[SerializeField]private RectTransform _bottomMenu;
		[SerializeField]private LocalTranslator _scoreText;
		[SerializeField]private Button _btnQuit;
		[SerializeField]private LocalTranslator _quoteText;
		[SerializeField]private TextMeshProUGUI _quoteAuthor;
		[SerializeField]private string[] quoteKeys;



		protected override void Start() {
			
			base.Start();
			
			// The quit path ends the game and hides without animation, so OnNavAnimComplete is
			// skipped and ResumeGame is not called.
			this._btnQuit.onClick.AddListener (delegate () {
				game.Game.me.EndGame();
				this.Hide (false);
			});
			
			this._scoreText.OnLanguageChanged += () => { this.ChangeBestScoreText(); };
			this._quoteText.OnLanguageChanged += () => { this.ChangeQuoteText(); };
		}
		
		protected override void OnNavAnimComplete(bool hiding=false) {
			
			if (hiding) {
				game.Game.me.ResumeGame();
				this.gameObject.SetActive(false);
			}
		}

		private void ChangeBestScoreText() {
			this._scoreText.text = this._scoreText.localized.Format(data.DataManager.data.u_bestScore.ToString());
		}
		
		private void ChangeQuoteText() {
			
			// The lazy first group takes everything before the first parenthesised part, and the
			// second takes that part itself. For example, "Be brave (X)" gives the quote "Be brave
			// " with its trailing space kept, and the author "X" once the brackets are stripped.
			Match match = Regex.Match(this._quoteText.localized.text, @"(.*?)(\(.*?\))");
			
			this._quoteText.text = "\""+ match.Groups[1].Value +"\"";
			this._quoteAuthor.text = Regex.Replace(match.Groups[2].Value, @"[()]", String.Empty);
		}
		
		internal override void Show(bool anim=true) {
			
			// The base is always shown without its slide, because this overlay animates its parts
			// itself below.
			base.Show(false);

			int index = UnityEngine.Random.Range(0,this.quoteKeys.Length);
			this._quoteText.ChangeLocalizedItem( Localization.GetItem(this.quoteKeys[index]) );


			// If the stored array is missing or sized for a different quote count, it is
			// recreated, which clears every earlier seen flag.
			if (data.DataManager.data.u_achiQuotes == null || data.DataManager.data.u_achiQuotes.Length != this.quoteKeys.Length) {
				data.DataManager.data.u_achiQuotes = new bool[this.quoteKeys.Length];
			}

			data.DataManager.data.u_achiQuotes[index] = true;

			int count =0;
			for (int i=0; i < data.DataManager.data.u_achiQuotes.Length; i++) {
				if (data.DataManager.data.u_achiQuotes[i]) { count ++; }
			}

			// This check runs on every Show, so once all quotes are seen the achievement is
			// reported again each time.
			if (count == this.quoteKeys.Length) {
				utils.BoardsAchievements.me.ReportAchievement("ACHIEVEMENT_ID_ALL_QUOTES", 100f);
			}
			
			this.ChangeBestScoreText();
			this.ChangeQuoteText();

			Vector2 pos = this._rectT.anchoredPosition;
			// The menu starts one full menu height below its rest position and slides up to y = 0.
			pos.y = -(this._bottomMenu.rect.height);
			this._bottomMenu.anchoredPosition = pos;
			
			this._bottomMenu.DOAnchorPosY(0f,0.5f, false).SetEase(Ease.InOutCubic);
			
			CanvasGroup cg = this._btnsCont.GetComponent<CanvasGroup>();
			cg.alpha = 0;
			// Delays are staggered: score at 0.1 s, buttons at 0.2 s, quote at 0.25 s and author
			// at 0.35 s.
			cg.DOFade(1, 0.5f).SetDelay(0.2f);

			cg = this._scoreText.GetComponent<CanvasGroup>();
			cg.alpha = 0f;
			cg.DOFade(1, 0.5f).SetDelay(0.1f);

			TextMeshProUGUI tmp = this._quoteText.textUI as TextMeshProUGUI;
			Color col = tmp.color;
			col.a = 0f;
			tmp.color = col;
			tmp.DOFade(1, 0.5f).SetDelay(0.25f);

			col = this._quoteAuthor.color;
			col.a = 0f;
			this._quoteAuthor.color = col;
			this._quoteAuthor.DOFade(1, 0.5f).SetDelay(0.35f);
		}

		internal override void Hide(bool anim=true) {
			
			// This replaces the base Hide entirely and calls only BeforeHide, so the overlay
			// background and logo bookkeeping still run.
			this.BeforeHide(anim);
			
			if (!anim) {
				this.gameObject.SetActive(false);
				return;
			}
			
			this._scoreText.GetComponent<CanvasGroup>().DOFade(0F, 0.4f);
			this._btnsCont.GetComponent<CanvasGroup>().DOFade(0F, 0.4f);
			this._quoteAuthor.DOFade(0F, 0.4f);
			(this._quoteText.textUI as TextMeshProUGUI).DOFade(0f, 0.4f);
			
			this._bottomMenu.DOAnchorPosY(-this._bottomMenu.rect.height,0.4f, false)
			.SetEase(Ease.InOutQuint)
			.OnComplete(() => { this.OnNavAnimComplete(true); });
		}
	}
}
