/*
 * Formats a duration in seconds as compact hours, minutes and seconds, leaving out leading units
 * that are zero.
 */
using UnityEngine;

public static class TimeUtil {
	// 返回格式化的时间表示
	// 返回格式：3H10M20S
	// 返回格式：10M20S
	// 返回格式：20S
	public static string TimeFormat(float time){
		int second = Mathf.FloorToInt(time % 60);
		int totalMinutes = Mathf.FloorToInt(time / 60);
		int hour = Mathf.FloorToInt(totalMinutes / 60);
		int min = Mathf.FloorToInt(totalMinutes % 60);
		// For 3725 seconds, 62 total minutes give 1 hour and 2 minutes, so the result is "1H2M5S";
		// a zero minute count under a nonzero hour still prints as "0M".
		if(totalMinutes != 0){
			if(hour != 0)
				return hour + "H" + min + "M" + second + "S";
			else
				return min + "M" + second + "S";
		}
		return second + "S";
	}
}
