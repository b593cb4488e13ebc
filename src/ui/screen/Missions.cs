/*
 * Mission list screen. A hidden template is cloned for each mission in batches of five, 0.05s
 * apart. Show refreshes every item, reorders the list and shows a reached/total counter. It stays
 * subscribed to MissionManager.OnUpdated until Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using game;
using ui.display;
using displayUtils;
using game.entities;
using System.Linq;
using utils;

namespace ui.screen
{
    class Missions : ScreenBase
    {
        [SerializeField] RectTransform _listContent;

        [SerializeField] TextWithBg _listNum;

        [SerializeField] Transform _baseItem;

        protected override void Awake()
        {
            base.Awake();
            // The template is hidden and moved out of the list content, so it is neither counted
            // nor reordered with the items.
            _baseItem.gameObject.SetActive(false);
            _baseItem.SetParent(_listContent.parent);
        }

        protected override void Start()
        {
            base.Start();
            // The list is built only when the content has fewer than two children.
            if (_listContent.childCount < 2)
            {
                CreationTask(0);
            }
        }

        void CreationTask(int start)
        {
            // Each batch covers five indices, e.g. start 0 builds 0 to 4 and schedules a batch
            // from 5.
            int end = start + 5;
            Transform tmp;
            int i = 0;
            for (i = start; i < end; i++)
            {
                tmp = Instantiate(_baseItem, _listContent);
                tmp.GetComponent<MissionListItem>().Init(MissionManager.list[i]);
                // Stops after the last mission; 12 missions give batches 0–4, 5–9 and 10–11.
                if (i + 1 >= MissionManager.list.Count)
                {
                    return;
                }
            }
            // A full loop leaves i equal to end, so the next batch starts where this one stopped.
            Utils.WaitAndRun(.05f, () => { CreationTask(i); });
        }

        internal override void Show(bool anim = true)
        {
            for (int i = 0; i < _listContent.childCount; i++)
            {
                _listContent.GetChild(i).GetComponent<MissionListItem>().SetStatus();
            }
            UpdateListNum();
            // Subscribed only while shown; Hide removes it.
            MissionManager.OnUpdated += UpdateListNum;

            base.Show(anim);
        }

        internal override void Hide(bool anim = true)
        {
            MissionManager.OnUpdated -= UpdateListNum;
            base.Hide(anim);
        }

        void UpdateListNum()
        {
            OrderChildren();
            // Scrolls back to the top after reordering.
            _listContent.anchoredPosition = Vector2.zero;
            int reached = MissionManager.GetReachedCount();
            int unclaimed = MissionManager.GetUnclaimedCount();
            // Reached count over total, e.g. "7/20", with the reached number coloured when any
            // reward is unclaimed.
            _listNum.text = (unclaimed > 0 ? "<color=#00d9a8>" + reached + "</color>" : reached.ToString()) + "/" + MissionManager.list.Count;
        }

        /// <summary>
        /// First pass lifts reached-but-unclaimed missions to the top; second sinks claimed ones to
        /// the bottom. It scans backwards so moving an item to the end never shifts one not yet
        /// checked.
        /// </summary>
        void OrderChildren()
        {
            MissionListItem tmp;
            for (int i = 0; i < _listContent.childCount; i++)
            {
                tmp = _listContent.GetChild(i).GetComponent<MissionListItem>();
                if (tmp.item.percent == 1 && !tmp.item.claimed)
                {
                    tmp.transform.SetAsFirstSibling();
                }
            }
            for (int i = _listContent.childCount - 1; i > -1; i--)
            {
                tmp = _listContent.GetChild(i).GetComponent<MissionListItem>();
                if (tmp.item.claimed)
                {
                    tmp.transform.SetAsLastSibling();
                }
            }
        }

    }
}
