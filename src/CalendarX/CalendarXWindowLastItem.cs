/*
 * Renders the final calendar cell, which can show two rewards. Its SetState only toggles the claim
 * button and the taken mark, so the lose and unknown states leave it looking unclaimed.
 */
using UnityEngine;
using System;

namespace CalendarX
{
    public class CalendarXWindowLastItem : MonoBehaviour, ICalendarXWindowItem
    {
        [SerializeField] new private GameObject mark;
        [SerializeField] private UIButton takeButton;
        [SerializeField] private UI2DSprite firstRewardSprite;
        [SerializeField] private UILabel firstRewardCountLabel;
        [SerializeField] private UI2DSprite secondRewardSprite;
        [SerializeField] private UILabel secondRewardCountLabel;
        [SerializeField] private UILabel takeButtonText;

        private const string grayButtonName = "GrayBttn64";
        private const string yellowButonSpriteName = "YellowBttn64";

        private void Start()
        {
            takeButtonText.text = Lang.localeDictionary["flash:1382952379737"];
        }

        public void SetState(ItemState state)
        {
            NGUITools.SetActive(takeButton.gameObject, state == ItemState.available || state == ItemState.open);
            // Clicks work only when available; open shows the gray button without accepting a
            // click.
            takeButton.enabled = state == ItemState.available ? true : false;
            takeButton.normalSprite = state == ItemState.open ? grayButtonName : yellowButonSpriteName;
            NGUITools.SetActive(mark, state == ItemState.taked);
        }
        public void SetRewardView(int[] sids,int[] counts)
        {
            if (sids == null || sids.Length == 0)
                return;
            firstRewardSprite.sprite2D = SpriteManager.instance.GetSprite(sids[0]);
            firstRewardCountLabel.text = counts != null && counts.Length != 0 ? "x" + counts[0] : "x1";
            // The second slot is filled only when a second sid exists; otherwise its sprite and
            // label keep their previous content.
            if (sids.Length > 1)
            {
                secondRewardSprite.sprite2D = SpriteManager.instance.GetSprite(sids[1]);
                secondRewardCountLabel.text = counts != null && counts.Length > 1 ? "x" + counts[1] : "x1";
            }

        }
        public void OnGetRewardSetAction(Action<int> GetRewardAction)
        {
            takeButton.onClick.Clear();
            // Captures DayIndex at bind time, so the view sets it beforehand; clearing first
            // prevents duplicate handlers.
            int actionDayIndex = DayIndex;
            takeButton.onClick.Add(new EventDelegate(() => { GetRewardAction.Invoke(actionDayIndex); }));
        }

        /// <summary>
        /// Plain property with no day number label, unlike the regular item.
        /// </summary>
        public int DayIndex {get;set;}
    }
}
