/*
 * Formats a non-negative integer with a dot before each group of three digits, built right to
 * left; 1234 becomes "1.234", 0 becomes "0".
 */
using UnityEngine;

public class DotString : SingletonBehaviour<DotString> {
	public static string Convert(int number)
	{
		string newString = string.Empty;
		int count = 0;
		
		do
		{
			if (count++ == 3)
			{
				count = 1;
				newString = newString.Insert(0, ".");
			}
			
			newString = newString.Insert(0, (number % 10).ToString("F0"));
			
			number -= number % 10;
			number /= 10;
		}
		while (number > 0);
		
		return newString;
	}
}
