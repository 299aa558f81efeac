/// <summary>
/// Holds one trade order: its id, the item sid and count wanted, an urgent value, coin and
/// experience rewards, and an open time, all set once by the constructor.
/// </summary>
public class TradeItemData {
    public int id;
    public int itemSid;
    public int itemCount;
    public int urgent;
    public int coinsReward;
    public int expReward;
    public int openTime;

    public TradeItemData(int id, int itemSid, int itemCount, int urgent, int coinsReward, int expReward, int openTime) {
        this.id = id;
        this.itemSid = itemSid;
        this.itemCount = itemCount;
        this.urgent = urgent;
        this.coinsReward = coinsReward;
        this.expReward = expReward;
        this.openTime = openTime;
    }
}
