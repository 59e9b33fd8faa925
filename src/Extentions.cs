/*
 * Returns an empty string in place of null, otherwise the string unchanged.
 */
using UnityEngine;

public static class Extentions 
{
	public static string safe(this string str)
	{
		if (str == null) 
		{
			return string.Empty;
		}
		
		return str;
	}
}
