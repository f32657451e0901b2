/*
 * Number and time formatting for display. Money amounts are shortened to their leading integer
 * digits plus a suffix, and countdowns are split into zero-padded hours, minutes and seconds. The
 * suffix table maps each extra group of three integer digits to K, M, B, T and then to two-letter
 * codes from AA upward.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class StringUtil {
	/// <summary>
	/// Keyed by the number of digit groups beyond the first; 99 is the highest key, so amounts with
	/// more than 300 integer digits have no entry.
	/// </summary>
	public static Dictionary<int, string> MoneySuffix = new Dictionary<int, string>()
	{
		{0,string.Empty},{1,"K"},{2,"M"}, {3,"B"}, {4,"T"},
		{5, "AA"}, {6 , "AB"}, {7, "AC"}, {8, "AD"}, {9, "AE"}, 
		{10, "AF"}, {11, "AG"}, {12, "AH"}, {13, "AI"}, {14, "AJ"},
		{15, "AK"}, {16, "AL"}, {17, "AM"}, {18, "AN"}, {19, "AO"},
		{20, "AP"}, {21, "AQ"}, {22, "AR"}, {23, "AS"}, {24, "AT"},
		{25, "AU"}, {26, "AV"}, {27, "AW"}, {28, "AX"}, {29, "AY"},
		{30, "AZ"}, {31, "BA"}, {32, "BB"}, {33, "BC"}, {34, "BD"},
		{35, "BE"}, {36, "BF"}, {37, "BG"}, {38, "BH"}, {39, "BI"},
		{40, "BJ"}, {41, "BK"}, {42, "BL"}, {43, "BM"}, {44, "BN"},
		{45, "BO"}, {46, "BP"}, {47, "BQ"}, {48, "BR"}, {49, "BS"},
		{50, "BT"}, {51, "BU"}, {52, "BV"}, {53, "BW"}, {54, "BX"},
		{55, "BY"}, {56, "BZ"}, {57, "CA"}, {58, "CB"}, {59, "CC"},
		{60, "CD"}, {61, "CE"}, {62, "CF"}, {63, "CG"}, {64, "CH"},
		{65, "CI"}, {66, "CJ"}, {67, "CK"}, {68, "CL"}, {69, "CM"},
		{70, "CN"}, {71, "CO"}, {72, "CP"}, {73, "CQ"}, {74, "CR"},
		{75, "CS"}, {76, "CT"}, {77, "CU"}, {78, "CV"}, {79, "CW"},
		{80, "CX"}, {81, "CY"}, {82, "CZ"}, {83, "DA"}, {84, "DB"},
		{85, "DC"}, {86, "DD"}, {87, "DE"}, {88, "DF"}, {89, "DG"},
		{90, "DH"}, {91, "DI"}, {92, "DJ"}, {93, "DK"}, {94, "DL"},
		{95, "DM"}, {96, "DN"}, {97, "DO"}, {98, "DP"}, {99, "DQ"}

	};
	
	public static string MoneyFormat(string money){
		return MoneyFormat(double.Parse(money, CultureInfo.InvariantCulture));
	}
	
	// 返回格式化的金钱表示
	public static string MoneyFormat(double money, bool hasDecimal = true){
		// The "F" format in invariant culture gives plain digits with a dot, so the length of the
		// integer part counts its digits.
		string[] parts = money.ToString("F", CultureInfo.InvariantCulture).Split(new char[]{'.'});
		int fLength = parts[0].Length;
		if(fLength <= 3)
		{
			// Up to three integer digits, the rounded whole number is shown with no suffix.
			return Mathf.RoundToInt((float)money).ToString();
		}
		// For 1234567 there are 7 digits and (7-1)/3 = 2 groups, so the suffix is M.
		string suffix = MoneySuffix[Mathf.FloorToInt((fLength -1)/ 3)];
		// The leading 7 - 2*3 = 1 digit, "1", becomes the displayed key.
		string key = parts[0].Substring(0, fLength - Mathf.FloorToInt((fLength -1)/ 3) * 3);
		// A three-digit key is returned bare when hasDecimal is false; shorter keys still get
		// decimals in that case.
		if(!hasDecimal && key.Length == 3){
			return key + suffix;
		}
		// The next two digits, "23", become the decimal part without rounding, giving "1.23M";
		// "00" is dropped, so 1000000 shows "1M".
		string decimalValue = parts[0].Substring(fLength - Mathf.FloorToInt((fLength -1)/ 3) * 3, 2);
		if(decimalValue  == "00"){
			decimalValue = string.Empty;
		}else{
			decimalValue = "." + decimalValue;
		}
		return key + decimalValue + suffix;
	}
	
	/// <summary>
	/// Returns 10^exponent, e.g. 3 gives 1000.
	/// </summary>
	public static double PowerOfTen(int exponent){
		// Builds the string "1" followed by exponent zeros and parses it; a zero or negative
		// exponent gives 1.
		string value = "1";
		for(int i = 0; i < exponent;i ++){
			value += 0;
		}
		return double.Parse(value);
	}
	
	// 返回格式化的时间表示
	public static string CountdownFormatHMSM(float seconds){
		// For 3725.46 seconds this gives "01:02:05.4". The last digit is tenths of a second.
		int hour = Mathf.FloorToInt(seconds / 3600);
		// Minutes are taken modulo 60 from the full total, which removes the whole hours.
		int minute = Mathf.FloorToInt(seconds / 60) % 60;
		int second = Mathf.FloorToInt(seconds % 60);
		int msecond = Mathf.FloorToInt(seconds * 10) % 10;
		return TimeIntToString(hour) + ":" + TimeIntToString(minute) + ":" + TimeIntToString(second) + "." + msecond;
	}
	
	//返回分秒为格式的时间表示
	public static string CountdownFormatWithMS(int seconds){
		// Minutes are not wrapped into hours, so 3725 seconds shows "62:05".
		int minute = Mathf.FloorToInt(seconds / 60);
		int second = Mathf.FloorToInt(seconds % 60);
		return TimeIntToString(minute) + ":" + TimeIntToString(second);
	}
	
	//返回小时分秒为格式的时间表示
	public static string CountdownFormatWithHMS(int seconds){
		// Hours are not capped at 24, and values from 100 upward print all their digits.
		int hour = Mathf.FloorToInt(seconds / 3600);
		int minute = Mathf.FloorToInt(seconds / 60) % 60;
		int second = Mathf.FloorToInt(seconds % 60);
		return TimeIntToString(hour) + ":" + TimeIntToString(minute) + ":" + TimeIntToString(second);
	}
	
	// 10以下前边补0
	private static string TimeIntToString(int time){
		// Pads single-digit values to two characters, so 7 becomes "07"; larger values pass
		// through unchanged.
		return time > 9 ? time.ToString() : "0" + time.ToString();
	}
}
