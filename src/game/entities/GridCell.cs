/*
 * Grid slot that stores its column and row, sits one unit apart under Game.grid.layoutCont with
 * rows going downward, and keeps a two-way link with its GridItem.
 */
using UnityEngine;
using data;
using DG.Tweening;
using TMPro;
using utils;
using ui;
using ui.display;

namespace game.entities
{
    internal class GridCell:BaseEntity
    {
        internal int col{ get; private set; }
		internal int row{ get; private set; }

        internal GridItem item{ get; private set; }

        internal void Init(int col, int row)
		{
			this.col = col;
			this.row = row;
			transform.SetParent(Game.grid.layoutCont, false);
			gameObject.SetActive(true);

			transform.localPosition = new Vector3(Game.grid.startPos.x + col, -Game.grid.startPos.y - row, 0);
		}
		/// <summary>
		/// Unlinks the previous item first, so that item no longer points here; passing null just
		/// empties the cell.
		/// </summary>
		internal void SetItem(GridItem item)
		{
			if(this.item) this.item.SetCell(null);
			this.item = item;
			if(item) item.SetCell(this);
		}
    }
}
