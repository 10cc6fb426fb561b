/// <summary>
/// Tests and changes the bits of an int under a mask; IsSet is true if any mask bit is set, and Set
/// returns value unchanged when it is already in the requested state.
/// </summary>
public static class BitUtil
{
	public static bool IsSet( int value, int mask )
	{
		return (value & mask) != 0;
	}

	public static bool IsSet<T>( T value, T mask ) where T : struct
	{
		int v = (int) (object) value;
		int m = (int) (object) mask;
		return (v & m) != 0;
	}

	public static int Set( int value, int mask, bool state )
	{
		if ( IsSet(value, mask) == state )
		{
			return value;
		}
		
		if ( state )
		{
			return value |= mask;
		}
		else
		{
			return value &= ~mask;
		}
	}
}
