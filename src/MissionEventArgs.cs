/*
 * Extends the quest event arguments with the ID of the mission that the event concerns.
 */
using UnityEngine;

public class MissionEventArgs : QuestEventArgs
{
	public int MissionID
	{
		get;
		set;
	}
}
