/*
 * Marks one grid cell on the power-up HUD. Init binds the dot to the cell at the given column and
 * row of Game.grid and places it over that cell. SetActive decides whether the dot is visible in
 * the current mode. SetHighlight adjusts the dot, its background and the cell item's alpha when a
 * dot is selected or the selection is cleared. Init must run before the other two methods, which
 * read cell and _img.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using game;
using game.entities;

namespace ui.display
{
    class HudPowerUpCellDot : MonoBehaviour
    {
        const float ANIM_DUR_FADE = 0.4f;

        [SerializeField] Image _imgBg;
        Image _img;

        internal int col { get; private set; }
        internal int row { get; private set; }
        internal GridCell cell { get; private set; }

        internal void Init(int col, int row, UnityEngine.Events.UnityAction onSelect = null) {
            _img = GetComponent<Image>();
            this.col = col;
            this.row = row;
            cell = Game.grid.cells[col, row];

            transform.position = cell.transform.position;
            if (onSelect != null)
                GetComponent<Button>().onClick.AddListener(onSelect);
        }

        internal void SetActive(bool cross = false, bool countdown = false) {
            // Countdown always hides the dot. Otherwise cross mode shows only cells holding a
            // Cross item and normal mode shows only filled non-Cross cells. Empty cells always
            // stay hidden.
            gameObject.SetActive((!countdown && cross && cell.item && cell.item.type == GridItem.TYPES.Cross)
                || (!countdown && !cross && cell.item && cell.item.type != GridItem.TYPES.Cross));
        }

        internal void SetHighlight(HudPowerUpCellDot cellDot, bool cross = false, bool countdown = false, bool reset = false) {
            // The selected dot hides its own image; other dots keep theirs unless cross or
            // countdown mode turns it off just below.
            _img.enabled = cellDot != this;

            if (cell.item) {
                // Alpha is 1 on reset or for the selected dot. Otherwise it is ALPHA_NOT_SELECTED
                // when nothing is selected (cellDot null) and ALPHA_SELECTED when another dot is
                // selected.
                float alpha = (reset || !_img.enabled) ? 1f : (cellDot == null ? ui.screen.Hud.ALPHA_NOT_SELECTED : ui.screen.Hud.ALPHA_SELECTED);
                if (cross || countdown)
                    _img.enabled = false;     

                // Only in normal mode, and only for non-Cross items, the background fades to 1
                // when the selection is cleared and to 0.5 when some dot is selected.
                if (cell.item.type != GridItem.TYPES.Cross && _img.enabled)
                    _imgBg.DOFade(cellDot == null ? 1f : 0.5f, ANIM_DUR_FADE);

                // In cross mode with no selection, Cross items are raised to full opacity while
                // other items keep the not-selected alpha; in countdown mode with no selection the
                // alpha is left as computed.
                if (cross || countdown) {
                    if (cellDot != null)
                        alpha = cellDot.cell.item.type == GridItem.TYPES.Cross && cellDot == this ? 1f : alpha;
                    else if (!countdown)
                        alpha = cell.item.type == GridItem.TYPES.Cross ? 1f : alpha;
                }

                cell.item.SetAlpha(alpha, ANIM_DUR_FADE);
            }

            // The background follows the image, so it is hidden for the selected dot and in cross
            // or countdown mode.
            _imgBg.enabled = _img.enabled;
        }

    }
}
