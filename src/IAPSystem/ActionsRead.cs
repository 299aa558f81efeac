/*
 * Turns Unix-second timestamps into local DateTime values, snaps them to a fixed time of day and
 * logs the seconds left until that moment, measured against UnixTime.instance.GetNowTimeLocal.
 * GetFutureTime, GetNowTime and GetEndedTime follow one pattern: shift the day around a cut-off,
 * clear the clock with ClearTimeFromDateTime, add the cut-off back, then call GetLeftTime. Their
 * results are only logged.
 */
using System;


using UnityEngine;
using Facebook.Unity;

using CustomLogger;

namespace IAPSystem {
public class ActionsRead : MonoBehaviour {

	/// <summary>
	/// Cut-offs are 22:00 for GetFutureTime and GetEndedTime, and 07:30 for GetNowTime.
	/// </summary>
	const int futureTimeHours = 22;
	const int nowTimeHours = 7;
	const int nowTimeMinutes = 30;

	void Start () {
		ReadThematicSales ();
		CheckBigSaleMoney ();
	}

	void ReadThematicSales () {

	}

	/// <summary>
	/// True once timeEnded is in the past; a remainder of exactly zero does not count as past.
	/// </summary>
	bool CheckForSkip (int timeEnded) {
		int leftTime = GetLeftTime (timeEnded);
		var result = leftTime < 0;
		return result;
	}

	/// <summary>
	/// 14:25:40 becomes 00:00:00 of the same day; milliseconds are kept.
	/// </summary>
	DateTime ClearTimeFromDateTime(DateTime input) {
		int second = input.Second;
		int minute = input.Minute;
		int hour = input.Hour;
		
		var time1 = input.AddSeconds (-second);
		var time2 = time1.AddMinutes (-minute);
		var result = time2.AddHours(-hour);

		return result;
	}

	int GetLeftTime (DateTime dateTime) {
		int nowTime = UnixTime.instance.GetNowTimeLocal ();

		// The target is turned into total seconds by the Facebook SDK helper, compared with the
		// local now, and the difference is narrowed to int.
		long dtTotalSec = Facebook.Unity.Utilities.TotalSeconds (dateTime);

		long leftTimeLong = dtTotalSec - nowTime;

		return (int)leftTimeLong;
	}

	int GetLeftTime (int timeEnded) {
		int nowTime = UnixTime.instance.GetNowTimeLocal ();

		int leftTime = timeEnded - nowTime;

		return leftTime;
	}

	void GetFutureTime (int timeStart) {

		DateTime zeroTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		DateTime localTimePre = zeroTime.AddSeconds( timeStart ).ToLocalTime();

		int hourPre = localTimePre.Hour;
		// Only hour 23 passes this test: a 23:30 start steps back to the previous day's 22:00,
		// while a 15:10 start gives the same day's 22:00.
		if (hourPre > futureTimeHours) {
			localTimePre = localTimePre.AddDays (-1);
		}

		DateTime localTime = ClearTimeFromDateTime (localTimePre);
		var futureDateTime = localTime.AddHours (futureTimeHours);

		DebugLogger.Log (this, "futureDateTime: " + futureDateTime, LogColor.aqua);

		int leftTime = GetLeftTime (futureDateTime);

		DebugLogger.Log (this, "leftTime: " + leftTime, LogColor.aqua);
	}

	void GetNowTime (int timeStart) {

		DateTime zeroTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		DateTime localTimePre = zeroTime.AddSeconds( timeStart ).ToLocalTime();

		int hourPre = localTimePre.Hour;
		int minutePre = localTimePre.Minute;
		// After 07:30 the target moves a day ahead: 08:00 gives tomorrow's 07:30, while 07:30
		// exactly keeps today's.
		if (hourPre > nowTimeHours || (hourPre == nowTimeHours && minutePre > nowTimeMinutes)) {
			localTimePre = localTimePre.AddDays (+1);
		}

		DateTime localTime = ClearTimeFromDateTime (localTimePre);
		var futureDateTime = localTime.AddHours (nowTimeHours);
		futureDateTime = futureDateTime.AddMinutes (nowTimeMinutes);

		DebugLogger.Log (this, "nowDateTime: " + futureDateTime, LogColor.aqua);

		int leftTime = GetLeftTime (futureDateTime);

		DebugLogger.Log (this, "leftTime: " + leftTime, LogColor.aqua);
	}

	void GetEndedTime (int timeEnded) {

		DateTime zeroTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		DateTime localTimePre = zeroTime.AddSeconds( timeEnded ).ToLocalTime();

		int hourPre = localTimePre.Hour;
		// An end at 10:00 falls back to the previous day's 22:00; an end at 23:00 keeps the same
		// day's 22:00.
		if (hourPre < futureTimeHours) {
			localTimePre = localTimePre.AddDays (-1);
		}

		DateTime localTime = ClearTimeFromDateTime (localTimePre);
		var futureDateTime = localTime.AddHours (futureTimeHours);

		DebugLogger.Log (this, "endedDateTime: " + futureDateTime, LogColor.aqua);

		int leftTime = GetLeftTime (futureDateTime);

		DebugLogger.Log (this, "leftTime: " + leftTime, LogColor.aqua);
	}

	void CheckBigSaleMoney() {

	}

}

}
