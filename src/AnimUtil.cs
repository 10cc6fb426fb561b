/*
 * Maps a value from one range onto another, and blends between two floats along curves. The
 * Vector3 and Color overloads of RangeConvert apply the float version to each component. In Blend,
 * Cosine, SmoothStep, Acceleration and Deceleration reshape t and then call Linear, which clamps t
 * to 0..1.
 */
using UnityEngine;

public static class AnimUtil
{
	public static Vector3 RangeConvert( float cMin, float cMax, Vector3 tMin, Vector3 tMax, float current )
	{
		float x = RangeConvert(cMin, cMax, tMin.x, tMax.x, current);
		float y = RangeConvert(cMin, cMax, tMin.y, tMax.y, current);
		float z = RangeConvert(cMin, cMax, tMin.z, tMax.z, current);

		return new Vector3(x, y, z);
	}

	public static Color RangeConvert( float cMin, float cMax, Color tMin, Color tMax, float current )
	{
		float r = RangeConvert(cMin, cMax, tMin.r, tMax.r, current);
		float g = RangeConvert(cMin, cMax, tMin.g, tMax.g, current);
		float b = RangeConvert(cMin, cMax, tMin.b, tMax.b, current);
		float a = RangeConvert(cMin, cMax, tMin.a, tMax.a, current);
		
		return new Color(r, g, b, a);
	}

	/// <summary>
	/// With cMin 0, cMax 10, tMin 100, tMax 200 and current 5, step is 10 and val is 150; current
	/// 15 gives 250, which is clamped to 200.
	/// </summary>
	public static float RangeConvert( float cMin, float cMax, float tMin, float tMax, float current )
	{	
		float cdif = cMax - cMin;
		float tdif = tMax - tMin;
		float step = tdif / cdif;
		float val = ((current - cMin) * step) + tMin;
		// The bounds are sorted so a falling target range such as 1 to 0 still clamps to [0,1].
		float lower = (tMin < tMax ? tMin : tMax);
		float upper = (tMax > tMin ? tMax : tMin);
		
		return Mathf.Clamp(val, lower, upper);
	}

	/// <summary>
	/// Adds an event at the clip's end that calls OnAnimationEnd with the clip name; dele is only
	/// null-checked, and each call adds one more event to the clip.
	/// </summary>
	public static bool CreateEndEvent( AnimationClip clip, IAnimationDelegate dele )
	{
		if ( dele == null )
		{
			return false;
		}

		AnimationEvent e = new AnimationEvent();
		e.time = clip.length;
		e.stringParameter = clip.name;
		e.functionName = "OnAnimationEnd";
		clip.AddEvent(e);

		return true;
	}

	/// <summary>
	/// Returns false while the clip isn't playing; otherwise true once normalizedTime reaches 1.
	/// </summary>
	public static bool HasEnded( Animation animation, AnimationClip clip )
	{
		if( !animation.IsPlaying( clip.name ) )
		{
			return false;
		}
		
		return ( animation[clip.name].normalizedTime >= 1.0f );
	}

	/// <summary>
	/// Any method not listed in the switch falls back to Linear.
	/// </summary>
	public static float Blend( BlendMethod method, float min, float max, float t )
	{
		switch(method)
		{
		case BlendMethod.EaseIn:
			return EaseIn(min, max, t);
		case BlendMethod.EaseOut:
			return EaseOut(min, max, t);
		case BlendMethod.Linear:
			return Linear(min , max, t);
		case BlendMethod.Step:
			return Step(min, max, t);
		case BlendMethod.Cosine:
			return Cosine(min, max, t);
		case BlendMethod.SmoothStep:
			return SmoothStep(min, max, t);
		case BlendMethod.Acceleration:
			return Acceleration(min, max, t);
		case BlendMethod.Deceleration:
			return Deceleration(min, max, t);
		}
		
		return Linear(min, max, t);
	}

	public static float EaseIn( float min, float max, float t )
	{
		if ( t <= 0 ) { return min; }
		if ( t >= 1 ) { return max; }
		
		float range = max - min;
		// This equals 1 - cos(t·π/2), so t 0.5 gives about 0.29 of the range: a slow start.
		float inverse = (Mathf.Sin((t * 0.5f * Mathf.PI) - (0.5f * Mathf.PI)) + 1.0f);
		
		return (min + (range * inverse));
	}
	
	public static float EaseOut( float min, float max, float t )
	{
		if ( t <= 0 ) { return min; }
		if ( t >= 1 ) { return max; }
		
		float range = max - min;
		// This is 1 - sin(t·π/2), so the result is min + range·sin(t·π/2); t 0.5 lands about 0.71
		// along the range.
		float inverse = (Mathf.Sin(((t * 0.5f * Mathf.PI) - Mathf.PI))) + 1.0f;
		
		return max - (range * inverse);
	}
	
	public static float Linear( float y0, float y1, float t )
	{
		if ( t <= 0.0f ) { return y0; }
		if ( t >= 1.0f ) { return y1; }
		
		return y0 + (y1 - y0) * t;
	}
	
	public static float Step( float y0, float y1, float t )
	{
		if ( t < 0.5f ) { return y0; }
		return y1;
	}
		
	public static float Cosine( float y0, float y1, float t )
	{
		// The curve maps t to (1 - cos πt)/2, so t 0.25 becomes about 0.15.
		return Linear(y0, y1, (-Mathf.Cos(Mathf.PI * t) * 0.5f + 0.5f));
	}
	
	public static float SmoothStep( float y0, float y1, float t )
	{
		return Linear(y0, y1, ((t * t) * (3.0f - (2.0f * t))));
	}
	
	public static float Acceleration( float y0, float y1, float t )
	{
		return Linear(y0, y1, (t * t));
	}
	
	public static float Deceleration( float y0, float y1, float t )
	{
		float t1 = (1.0f - t);
		// This mirrors Acceleration: t 0.5 becomes 0.75 instead of 0.25.
		return Linear(y0, y1, 1.0f - (t1 * t1));
	}
}
