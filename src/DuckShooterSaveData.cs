/// <summary>
/// Saved duck shooter mini-game fields: id, score, rewardTaken, starting lives and level.
/// </summary>
public struct DuckShooterSaveData
{
	public int miniGameId;
	public int score;
	public int rewardTaken;
	public int startLifes;
	public int level;
}
