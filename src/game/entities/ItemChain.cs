/*
 * Detects 2×2 blocks of same-type items on the grid and drives their highlight and explosion. The
 * item at the lowest column and row is the anchor. Check on the anchor records its three
 * neighbours as chain children and queues a fill animation. Other items look at the left,
 * down-left and down cells for a chained anchor and queue a tint. Animate applies the queued
 * visual, either at once with forceAnim or on a later call. A double click on a chained anchor
 * asks the grid to explode it, and Explode removes the children and then the anchor.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using utils;

namespace game.entities
{
  class ItemChain : MonoBehaviour
  {
    private const float ANIM_DUR_PLUS_COLOR = 0.4f;

    [SerializeField]
    private GameObject _chainCont;
    [SerializeField]
    private Transform _dots;
    [SerializeField]
    private Transform _fill;
    [SerializeField]
    private Transform _fillCross;
    [SerializeField]
    private SpriteRenderer _plusSpr0;
    [SerializeField]
    private SpriteRenderer _plusSpr1;
    [SerializeField]
    private Color _plusChainColor;
    /// <summary>
    /// Maximum time in seconds between two mouse releases for them to count as a double click.
    /// </summary>
    [SerializeField]
    private float _dblClickCatchTime = 0.25f;

    /// <summary>
    /// Updated on each mouse release, but only while this item is chained.
    /// </summary>
    private float _lastClickTime;
    /// <summary>
    /// Holds the three neighbour items while this item anchors a chain and is empty otherwise.
    /// isChained depends on it.
    /// </summary>
    private List<GridItem> _chainChilds = new List<GridItem>();
    private GridItem _item;
    private enum ANIM_TYPE {
      None,
      PlusColor,
      Chain
    }
    /// <summary>
    /// Visual queued by Check or CheckForChainParent and consumed by Animate.
    /// </summary>
    private ANIM_TYPE _markAnim;
    private Color _plusDefColor;

    internal bool isChained { get { return _chainChilds.Count > 0; } }


    private void Awake()
    {
      _item = GetComponent<GridItem>();

      _plusDefColor = _plusSpr0.color;
    }

    private void Start()
    { 
    }

    /// <summary>
    /// The particle effect is skipped if the pool returns nothing. Children are removed before
    /// Reset, because Reset replaces the list that holds them.
    /// </summary>
    internal void Explode () {
      Transform pit = ObjectPool.me.GetObject(_item.type == GridItem.TYPES.Plus ? "ChainExplodePlus" : "ChainExplodeCross");
      if (pit) {
        ItemExplode particle = pit.GetComponent<ItemExplode>();
        particle.Init(_item.transform.localPosition + new Vector3( .5f, -.5f));
      }

      for (int i = 0; i < _chainChilds.Count; i++) 
        _chainChilds[i].Remove(true);
      Reset();
      _item.Remove(true);
    }

    /// <summary>
    /// A fresh list is assigned rather than clearing the old one, so a list already passed out is
    /// left unchanged.
    /// </summary>
    internal void Reset (bool force = false) {
      _markAnim = ANIM_TYPE.None;
      _chainChilds = new List<GridItem>();
      SetPlusColor(true);
      _chainCont.SetActive(false);
    }

    internal void Animate () {
      // Both queued kinds tint the plus sprites. Only Chain also shows the fill parts for this
      // item's type and plays the matching animation.
      if (_markAnim == ANIM_TYPE.PlusColor || _markAnim == ANIM_TYPE.Chain) SetPlusColor(false);
      if (_markAnim == ANIM_TYPE.Chain) {
        _chainCont.SetActive(true);
        _dots.gameObject.SetActive(_item.type == GridItem.TYPES.Plus);
        _fill.gameObject.SetActive(_item.type == GridItem.TYPES.Plus);
        _fillCross.gameObject.SetActive(_item.type == GridItem.TYPES.Cross);
        _chainCont.GetComponent<Animation>().Play(_item.type == GridItem.TYPES.Plus ? "ItemChainFillPlus" : "ItemChainFillCross");
      }
      _markAnim = ANIM_TYPE.None;
    }

    /// <summary>
    /// Line and VertLine items never chain. Returns true only for a complete anchor. Any other item
    /// falls through to the parent check.
    /// </summary>
    internal bool Check (bool forceAnim = false) {
      if (_item.type == GridItem.TYPES.Line || _item.type == GridItem.TYPES.VertLine) 
        return false;

      // An item in the last column or row cannot be an anchor, because its neighbours would fall
      // outside the grid.
      if (_item.cell.col < Game.grid.size - 1 && _item.cell.row < Game.grid.size - 1) {
        GridCell[] chainArray = new GridCell[] {
          Game.grid.cells[_item.cell.col + 1, _item.cell.row],
          Game.grid.cells[_item.cell.col + 1, _item.cell.row + 1],
          Game.grid.cells[_item.cell.col, _item.cell.row + 1]
        };
        List<GridItem> chainItems = new List<GridItem>();
        for (int i = 0; i < chainArray.Length; i++) {
          if (chainArray[i].item && chainArray[i].item.type == _item.type)
            chainItems.Add(chainArray[i].item);
        }
        if (chainItems.Count == chainArray.Length) {
          // The fill animation is queued only for a new chain, so re-checking an existing chain
          // does not replay it.
          _markAnim = _chainChilds.Count == 0 ? ANIM_TYPE.Chain : ANIM_TYPE.None;
          _chainChilds = chainItems;
          if (forceAnim) Animate();
          return true;
        } else if (_chainChilds.Count == 3) {
          Reset();
        }
      }

      CheckForChainParent(forceAnim);
      return false;
    }

    private void CheckForChainParent (bool forceAnim = false) {
      if (!_item.cell) return;
      // Neighbours off the grid's left or bottom edge become null and are skipped in the loop
      // below.
      GridCell[] chainArray = new GridCell[] {
        _item.cell.col > 0 ? Game.grid.cells[_item.cell.col - 1, _item.cell.row] : null, // left
        (_item.cell.col > 0 && _item.cell.row > 0) ? Game.grid.cells[_item.cell.col - 1, _item.cell.row - 1] : null, // diagonal left
        _item.cell.row > 0 ? Game.grid.cells[_item.cell.col, _item.cell.row - 1] : null // down
      };
      for (int i = 0; i < chainArray.Length; i++) {
        // The first neighbour that anchors a chain marks this item for the tint, whatever that
        // chain's type.
        if (chainArray[i] && chainArray[i].item && chainArray[i].item.chain.isChained) {
          _markAnim = ANIM_TYPE.PlusColor;
          if (forceAnim) Animate();
          return;
        }
      }
      // With no chained anchor nearby, the default colour is restored immediately rather than
      // queued.
      SetPlusColor(true);
    }

    private void SetPlusColor (bool reset = false) {
      // Both plus sprites fade to the target colour over 0.4 seconds.
      Color col = reset ? _plusDefColor : _plusChainColor;
      _plusSpr0.DOColor(col, ANIM_DUR_PLUS_COLOR);
      _plusSpr1.DOColor(col, ANIM_DUR_PLUS_COLOR);
    }

    private void Update()
    {
      // Only chained anchors listen for double clicks, and none do while input is disabled.
      if (Game.me.userDisabled || !isChained) return;
      if (Input.GetMouseButtonUp(0)) {
        bool isDbClick = (Time.time - _lastClickTime < _dblClickCatchTime);
        _lastClickTime = Time.time;
        if (!isDbClick) return;
        // A zero-direction raycast finds the collider under the pointer. It counts only when that
        // collider belongs to a direct child of this item.
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        if (hit.collider != null && hit.collider.transform.parent == transform) 
          Game.grid.ChainExplode(_item);
      }
    }
  }
}
