/*
 * Builds a colour with red, green and blue each drawn from Random.Range(0, 1); alpha defaults to
 * 1.
 */
using UnityEngine;

public static class ColorUtil
{
	public static Color RandomColor()
	{
		return RandomColor(1f);
	}

	public static Color RandomColor( float alpha )
	{
		return new Color(UnityEngine.Random.Range(0f, 1f),
		                 UnityEngine.Random.Range(0f, 1f),
		                 UnityEngine.Random.Range(0f, 1f),
		                 alpha);
	}
}
