/*
 * Base-10 logarithm and power helpers that work through the numbers' string forms, so exponents
 * too large for float math are handled as separate integer parts.
 */
using System.Globalization;
using UnityEngine;

public static class MathfUtil {
	// 返回以10为底的对数函数值
	public static float Log(double f)
	{
		// Scientific notation such as 1.5E+20 splits into mantissa 1.5 and exponent 20, giving
		// log10(1.5) + 20, about 20.18, without passing the huge value to float.
		string[] fs = f.ToString().Split(new char[]{'E'});	
		if(fs.Length > 1){
			return Mathf.Log(float.Parse(fs[0]), 10) + int.Parse(fs[1]);
		}
		return Mathf.Log(float.Parse(fs[0]), 10);
	}
	
	// 返回以10为底，p次幂函数值;f为0时返回数值的下界，double的最大范围是10^308
	public static double Pow10(float p, float f = 0)
	{
		string[] values = p.ToString(CultureInfo.InvariantCulture).Split(new char[]{'.'});
		if(values.Length > 1){
			// For p = 2.5 the fraction .5 gives 10^0.5, about 3.162, written as "3.162...E2" and
			// parsed to about 316.2; f adds to that exponent.
			return double.Parse(Mathf.Pow(10, float.Parse((p < 0 ? "-0." : "0.") + values[1], CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture) + "E" + (int.Parse(values[0], CultureInfo.InvariantCulture) + f).ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}
		return double.Parse("1E" + (int.Parse(values[0], CultureInfo.InvariantCulture) + f).ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
	}
}
