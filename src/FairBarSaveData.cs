/// <summary>
/// Progress of one fair row: material units spent (kicks) and prizes claimed, in order.
/// </summary>
[System.Serializable]
public class FairBarSaveData
{
    public int kicks;
    public int receivedPrizes;
}
