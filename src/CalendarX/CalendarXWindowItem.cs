/*
 * Renders one regular calendar day cell: the view sets DayIndex, binds the claim callback and sets
 * the reward image. It then applies an ItemState that toggles markers, the button, colours and
 * grayscale.
 */
using UnityEngine;
using System;

namespace CalendarX
{
    public class CalendarXWindowItem : MonoBehaviour, ICalendarXWindowItem
    {
        [SerializeField] new private GameObject mark;
        [SerializeField] private GameObject growGO;
        [SerializeField] private GameObject lostMark;
        [SerializeField] private GameObject unknownGO;
        [SerializeField] private UIButton takeButton;
        [SerializeField] private UILabel takeButtonText;
        [SerializeField] private UILabel countLabel;
        [SerializeField] private UILabel dayNumber;
        [SerializeField] private UI2DSprite reward;
        [SerializeField] private UISprite back;
        [SerializeField] private GrayscaleSwitcher graySwitcher;

        private const string grayButtonName = "GrayBttn64";
        private const string yellowButonSpriteName = "YellowBttn64";
        private const string normalBackSpriteName = "BackingClous";
        private const string openBackSpriteName = "BackingBlue";
        private const float rewardPositionOffset = 18f;

        /// <summary>
        /// Background tints: backAvailable in the available state, backLoseColor in lose, white
        /// otherwise.
        /// </summary>
        private Color backLoseColor = new Color32(255, 210, 210, 255);
        private Color backAvailable = new Color32(255, 194, 239, 255);
        private int dayIndex;


        private void Start()
        {
            takeButtonText.text = Lang.localeDictionary["flash:1382952379737"];
        }

        /// <summary>
        /// Only the available state enables the button; open shows it too, but gray and
        /// unclickable. The count label, glow and shifted reward appear in both states. Unknown
        /// hides the reward and shows unknownGO, and lose and taked are grayed.
        /// </summary>
        public void SetState(ItemState state)
        {
            bool countAndTakeButton = state == ItemState.available || state == ItemState.open;
            takeButton.normalSprite = state == ItemState.open ? grayButtonName : yellowButonSpriteName;
            NGUITools.SetActive(countLabel.gameObject, state == ItemState.available || state == ItemState.open);
            NGUITools.SetActive(takeButton.gameObject, countAndTakeButton);
            NGUITools.SetActive(reward.gameObject, state != ItemState.unknown);
            NGUITools.SetActive(unknownGO, state == ItemState.unknown);
            NGUITools.SetActive(mark, state == ItemState.taked);
            NGUITools.SetActive(lostMark, state == ItemState.lose);
            NGUITools.SetActive(growGO, state == ItemState.open || state == ItemState.available);
            // The reward moves right by rewardPositionOffset (18) when the button is visible;
            // otherwise it sits at x = 0.
            reward.transform.localPosition = new Vector3((state == ItemState.available || state == ItemState.open) ? rewardPositionOffset : 0, 0, 0);
            back.spriteName = state == ItemState.open || state == ItemState.available ? openBackSpriteName : normalBackSpriteName;
            back.color = state == ItemState.available ? backAvailable : state == ItemState.lose ? backLoseColor : Color.white;
            graySwitcher.IsGray = state == ItemState.lose  || state == ItemState.taked;
            takeButton.enabled = state == ItemState.available ? true : false;
        }

        /// <summary>
        /// Only the first reward is drawn, and a missing count shows x1. If the sprite lookup
        /// returns null, the method returns before the count label changes.
        /// </summary>
        public void SetRewardView(int[] sids, int[] counts)
        {
            if (sids == null || sids.Length == 0)
                return;
            Sprite sprite = SpriteManager.instance.GetSprite(sids[0]);
            if (sprite == null) return;
            int count = counts != null && counts.Length != 0 ? counts[0] : 1;
            countLabel.text = "x" + count;
            reward.sprite2D = sprite;
        }

        public void OnGetRewardSetAction(Action<int> GetRewardAction)
        {
            // Clearing first keeps repeated OpenWindow calls from stacking handlers.
            takeButton.onClick.Clear();
            // DayIndex is read now and captured, so it must be set before this call, as the view
            // does.
            int actionDayIndex = DayIndex;
            takeButton.onClick.Add(new EventDelegate(() => { GetRewardAction.Invoke(actionDayIndex); }));
        }

        public int DayIndex
        {
            get { return dayIndex; }
            set
            {
                dayIndex = value;
                // The label is one-based: index 0 shows 1.
                dayNumber.text = (value+1).ToString();
            }
        }
    }
}
