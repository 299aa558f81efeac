/*
 * Decor unit that ignores clicks and marks itself with an arrow when help is requested. Start
 * flags decor not from the shop as already duplicated. As a result, only shop decor that is not a
 * tile and not yet flagged places a duplicate in CheckForDuplicate. Otherwise the interface
 * switches to Full.
 */
using UnityEngine;

public class Decor : Unit, IDuplicated
{
    public static short curLayerTile = short.MinValue;

    protected SpriteRenderer sr;

    public override void Start()
    {
        base.Start();
        if (replace != null && !replace.fromShop)
            replace.duplicatedDecor = true;
    }

    override public void Clicked()
    {
    }

    public override bool OnHelp(object param)
    {
        base.OnHelp(param);
        HighlightUtil.MarkWithArrow(gameObject);
        return true;
    }

    public override void CheckForDuplicate()
    {
        Replace replace = GetComponent<Replace>();

        if (Replace.isDecor(sid) && !replace.isTile && !replace.duplicatedDecor)
        {
            Vector2 pos = replace.positionInGrid;
            // Offsets the duplicate by rotation. For example, grid position (4,6), size (2,3) and
            // rotation -1 give (4,3), while rotation 1 gives (6,6).
            var widthD = rotation == 1 ? lengthXwidth.x : 0;
            var heightD = rotation == -1 ? -lengthXwidth.y : 0;
            pos = new Vector2(pos.x + widthD, pos.y + heightD);
            Vector2Int posInt = new Vector2Int((int)pos.x, (int)pos.y);

            // When the stock check for sid passes, sid itself is passed as the price item;
            // otherwise Replace.priceWhat is used.
            if (Stock.instance.CheckMaterial(sid))
                DuplicateController.instance.DuplicateUnit(posInt, true, sid, sid, replace.priceCount, rotation);
            else
                DuplicateController.instance.DuplicateUnit(posInt, true, sid, replace.priceWhat, replace.priceCount, rotation);

            // Flags are set afterwards so a repeated call does not duplicate again.
            replace.isStart = true;
            replace.duplicatedDecor = true;
        }
        else
            InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
    }
}
