/*
 * Pooled grid piece showing one TYPES child. Swipe asks the grid for the nearest item in that
 * direction. A perpendicular line pair merges into a Plus that takes the other item's cell and
 * removes it; otherwise the piece slides up to that item or the grid edge. Moves are tweened from
 * the old cell's position, and the chain animation runs halfway through.
 */
using System.Collections.Generic;
using UnityEngine;
using data;
using DG.Tweening;
using TMPro;
using utils;
using System;
using game.entities;

namespace game.entities
{
    internal class GridItem : BaseEntity
	{
		internal enum TYPES
		{
			None,
			Line,
			VertLine,
			Plus,
			Cross
		}
		/// <summary>
		/// Cloned once per item in PoolAwake, so fades on one item leave the others alone.
		/// </summary>
		[SerializeField] private Material _itemMaterial;
		[SerializeField] private int _plusScoreAmount = 1;
        private TYPES _type;
		internal TYPES type
		{
			get{ return _type;}
			private set
			{
				_type = value;
				// Only the child matching the type is shown; None hides all four.
				_tLine.gameObject.SetActive(_type == TYPES.Line);
				_tVLine.gameObject.SetActive(_type == TYPES.VertLine);
				_tPlus.gameObject.SetActive(_type == TYPES.Plus);
				_tCross.gameObject.SetActive(_type == TYPES.Cross);
			}
		}
		internal string id{ get; private set; }
		internal ItemChain chain{ get; private set; }
		internal GridCell cell{ get; private set; }

		private Transform _tLine, _tVLine, _tPlus, _tCross;
		private Tweener _tw;
		private Vector3 _defScale;

		internal override void PoolAwake()
		{
			base.PoolAwake();
			transform.localPosition = Vector2.zero;
			_defScale = transform.localScale;

			_tLine = transform.Find("Line");
			_tVLine = transform.Find("VertLine");
			_tPlus = transform.Find("Plus");
			_tCross = transform.Find("Cross");

			//clone material to support item animations
			Material mat = Instantiate(_itemMaterial);
			// Every sprite in this item shares the one clone, so SetAlpha, which reads the Line
			// renderer's material, fades the whole item.
			SpriteRenderer[] srList = GetComponentsInChildren<SpriteRenderer>();
			for(int i=0; i<srList.Length; i++)
			{
				srList[i].material = mat;
			}
			
			type = TYPES.Line;
			cell = null;
			// A fresh GUID is assigned on each pool wake.
			id = Guid.NewGuid().ToString();
			chain = GetComponent<ItemChain>();
		}

		internal override void Remove(bool pool = true) 
		{
			// The tween is killed without completing, so a removed item is not snapped to its
			// destination.
			if(_tw != null) _tw.Kill(false);
			_tw = null;

			if(cell) cell.SetItem(null);
			cell = null;

			base.Remove(pool);
		}
		
		/// <summary>
		/// Pooled items can keep an old chain state and fade, so both are reset here.
		/// </summary>
		internal void Init(TYPES type)
		{
			this.type = type;
			transform.SetParent(Game.grid.entitiesCont, false);
			gameObject.SetActive(true);

			chain.Reset();
			SetAlpha(1);
		}

		internal void SetAlpha(float val, float animDur = 0)
		{
			Material lMat = _tLine.GetComponent<SpriteRenderer>().sharedMaterial;
			if(animDur > 0)
			{
				lMat.DOFade(val, animDur);
			}
			else
			{
				Color c = lMat.color;
				c.a = val;
				lMat.color = c;
			}
		}

		/// <summary>
		/// Called from GridCell.SetItem; snaps the item to the cell instantly, while null only
		/// clears the link.
		/// </summary>
		internal void SetCell(GridCell cell)
		{
			this.cell = cell;
			if(!cell) return;
			transform.localPosition = cell.transform.localPosition;
		}

		internal void Swipe(utils.SwipeHelper.DIR dir)
		{
			GridItem itm = Game.grid.GetClosestItem(this, dir);
			GridCell cell = null;
			// Merge only for a Line meeting a VertLine, in either order; example: a Line swiped
			// toward a VertLine becomes a Plus.
			if
			(
				itm &&
				(
					(itm.type == TYPES.Line && _type == TYPES.VertLine)
					|| (itm.type == TYPES.VertLine && _type == TYPES.Line)
				)
			)
			{
				// Sets the field, not the property, so the visible child stays the old line until
				// the delayed callback applies it.
				_type = TYPES.Plus;
				Vector3 pos = this.cell.transform.localPosition;
				this.cell.SetItem(null);
				
				// itm.cell is read before SetItem, because SetItem clears itm's link to its cell.
				cell = itm.cell;
				cell.SetItem(this);

				// SetItem snapped the item to the target, so it is put back at its start and
				// tweened over.
				transform.localPosition = pos;
				_tw = transform.DOLocalMove(this.cell.transform.localPosition, Game.grid.animTime).SetEase(Ease.OutQuart);
				
				// At 70% of the move, the absorbed item is pooled and the Plus visual shown.
				Utils.WaitAndRun
				(
					Game.grid.animTime * 0.7f,
					()=>
					{
						itm.Remove();
						type = _type;
					}
				);

				Game.me.AddToScore(_plusScoreAmount);
			}
			else
			{
				switch(dir)
				{
					case utils.SwipeHelper.DIR.Left:
					{
						// Left stops just right of the blocker or at column 0; example: blocker at
						// column 2 puts this item in column 3. Row 0 is the top row.
						if(!itm) cell = Game.grid.cells[0, this.cell.row];
						else cell = Game.grid.cells[itm.cell.col + 1, this.cell.row];

						break;
					}		
					case utils.SwipeHelper.DIR.Right:
					{
						if(!itm) cell = Game.grid.cells[Game.grid.size - 1, this.cell.row];
						else cell = Game.grid.cells[itm.cell.col - 1, this.cell.row];

						break;
					}
					case utils.SwipeHelper.DIR.Top:
					{
						if(!itm) cell = Game.grid.cells[this.cell.col, 0];
						else cell = Game.grid.cells[this.cell.col, itm.cell.row + 1];

						break;
					}
					case utils.SwipeHelper.DIR.Bottom:
					{
						if(!itm) cell = Game.grid.cells[this.cell.col, Game.grid.size - 1];
						else cell = Game.grid.cells[this.cell.col, itm.cell.row - 1];

						break;
					}
				}
				// No move when the item already sits against the blocker or the edge.
				if(cell && this.cell != cell)
				{
					Move(cell);
				}
			}
			
			// The chain animation starts halfway through animTime whether or not the item moved.
			Utils.WaitAndRun
			(
				Game.grid.animTime * 0.5f,
				chain.Animate
			);
		}

		private void Move(GridCell cell)
		{
			// The start position is captured before the cell changes, because SetItem snaps the
			// item to the new cell.
			Vector3 pos = this.cell.transform.localPosition;
			if(this.cell) this.cell.SetItem(null);
			
			cell.SetItem(this);
			Vector3 endPos = this.cell.transform.localPosition;

			transform.localPosition = pos;
			_tw = transform.DOLocalMove(endPos, Game.grid.animTime).SetEase(Ease.OutQuart);
		}
	}
}
