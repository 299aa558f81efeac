/*
 * Formats a duration in whole seconds as text: padded clock strings, hour:minute or minute:second
 * pairs, or parts labelled with localized unit names. Each formatter splits the value the same
 * way. Whole hours come from integer division by 3600, minutes from the remainder through
 * CutHours, and seconds are what is left. The TimeExtensions methods at the end do the unit
 * arithmetic.
 */
using UnityEngine;
using TimeExtensions;

public class TimeConverter : MonoBehaviour {

	public static string timeToCuts(int time)
	{
		// Zero needs its own string, because every part below would be 0 and be skipped, which
		// would leave an empty result; it uses the same label key as the seconds part.
		if (time.Equals(0)) return (time.ToString() + " " + Lang.localeDictionary["flash:1382952379730"] + " ");

		string timeStr = string.Empty;
		int hours = (int)Mathf.Floor(time.ToHours());
		int minutes = (int)Mathf.Floor(CutHours(time));
		int seconds = (int) Mathf.Floor(time - hours.HoursToSeconds() - minutes
		                                .MinutesToSeconds());

		// Example: 3725 gives 1 hour, 2 minutes and 5 seconds. Parts equal to 0 are left out, and
		// each part keeps a trailing space.
		if (hours > 0)
			timeStr += hours + " " + Lang.localeDictionary["flash:1382952379728"] + " ";
		if (minutes > 0)
			timeStr += minutes + " " + Lang.localeDictionary["flash:1382952379729"] + " ";
		if (seconds > 0)
			timeStr += seconds + " " + Lang.localeDictionary["flash:1382952379730"] + " ";
		
		return timeStr;
	}

	public static string timeToString(int time)
	{
		if (time < 0)
		{
			Debug.LogWarning("nagative value");
			time = 0;
		}
				
		int hours = (int)Mathf.Floor(time.ToHours());
		int minutes = (int) Mathf.Floor(CutHours(time));
		int seconds = (int) Mathf.Floor(time - hours.HoursToSeconds() - minutes
         .MinutesToSeconds());
		// Hours do not wrap at 24, so 90061 gives "25:01:01".
		return (toFormat(hours) + ':' + toFormat(minutes) + ':' + toFormat(seconds));
	}

	public static string timeToHoursAndMinutes(int time)
	{
		// Whole days are dropped: 90061 seconds is 25 hours, so this gives "01:01".
		int hours = (int) Mathf.Floor(GetHoursWithoutDays(time));
		int minutes = (int) Mathf.Floor(CutHours(time));
		return toFormat(hours) + ':' + toFormat(minutes);
	}

	public static string timeToMinutes(int time)
	{
		int hours = (int)Mathf.Floor(time.ToHours());
		int minutes = (int) Mathf.Floor(CutHours(time));
		int seconds = (int) Mathf.Floor(time - hours.HoursToSeconds() - minutes
		      .MinutesToSeconds());
		return (toFormat(minutes) + ':' + toFormat(seconds));
	}
	
	public static string timeToDays(int time)
	{
		if(time <= 0) {
			Debug.LogWarning("incorrect time for time format");
			return string.Empty;
		}
		string str;

		int hours = (int)Mathf.Floor(time.ToHours());
		int minutes = (int)Mathf.Floor(CutHours(time));
		int seconds = (int)Mathf.Floor(time - hours.HoursToSeconds() - minutes.MinutesToSeconds());
		
		if(hours >= 24) {
			// Example: 90000 seconds is 25 hours, so 25 / 24 + 1 gives 2 days; anything under 24
			// hours takes the clock form instead.
			str = (hours/24 + 1) + " " + Lang.localeDictionary["flash:1382952379727"];
		}
		else {
			str = toFormat(hours) + ':' + toFormat(minutes) + ':' + toFormat(seconds);
		}
		return str;
	}

	public static string timeToDaysWithHours(int time)
	{
		string str;

		int hours = (int)Mathf.Floor(time.ToHours());
		
		if(hours >= 24) {
			str = hours/24 + " " + Lang.localeDictionary["flash:1382952379727"];
			// Removes the whole days so that only the remainder is spelled out: 90061 gives 1 day
			// followed by timeToCuts(3661). An exact day count such as 86400 leaves 0, which
			// timeToCuts renders as its zero string.
			time -= (hours / 24 * 24).HoursToSeconds();

			str += " " + timeToCuts(time);
		}
		else {
			str = timeToCuts(time);
		}
		return str;
	}
	
	private static string toFormat(int time)
	{
		string value = time.ToString();
		
		// Pads only single-character values, so 5 becomes "05" while 125 stays "125".
		if (value.Length == 1)
			return '0' + value;
			
		return value;
	}
	
	private static int CutHours(int time)
	{
		return time % 3600 / 60;
	}

	private static int GetHoursWithoutDays(int time)
	{
		int hours = time.ToHours();
		return hours % 24;
	}
}

namespace TimeExtensions {
    public static class TimeExtensions {

        public static int ToHours(this int time)
        {
            return time / 3600;
        }

        public static int ToMinutes(this int time)
        {
            return time / 60;
        }

        public static int HoursToSeconds(this int time)
        {
            return time * 3600;
        }

        public static int MinutesToSeconds(this int time)
        {
            return time * 60;
        }
    }
}
