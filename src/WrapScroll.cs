/*
 * Creates blockCount copies of an item prefab under a container and forwards NGUI's UIWrapContent
 * item setup as a BlockInitialized event, carrying the item and its real data index.
 */
using UnityEngine;

public class WrapScroll : MonoBehaviour
{
    #region Fields & props
    public UIWrapContent scrollWrap;
    public int BlocksCount { get; private set; }
    #endregion

    #region UNITY

    public void Initialize(GameObject container, GameObject itemPref, byte blockCount)
    {
        BlocksCount = blockCount;

        for (int i = 0; i < BlocksCount; i++)
        {
            NGUITools.AddChild(container, itemPref);
        }

        // The wrap index is dropped; subscribers get only the real index, which keeps growing as
        // content wraps.
        scrollWrap.onInitializeItem = (obj, wrapIndex, realIndex) => { InitializeBlock(obj, realIndex); };
    }
    #endregion

    #region Events

    public event System.EventHandler<BlockInitEventArgs> BlockInitialized;

    private void InitializeBlock(GameObject obj, int index)
    {
        // The handler is copied first so a subscriber removed between the check and the call
        // doesn't cause a null call.
        var handler = BlockInitialized;
        if (handler != null)
        {
            handler(this,
                new BlockInitEventArgs()
                {
                    Item = obj,
                    BlockIndex = index
                });
        }
    }
    #endregion
}

public class BlockInitEventArgs : System.EventArgs
{
    public GameObject Item { get; set; }
    public int BlockIndex { get; set; }
}
