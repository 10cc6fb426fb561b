/*
 * Holds a serializable pair of points for a segment; the one-point constructor makes an edge whose
 * length is zero and where isZero is true.
 */
using System;
using UnityEngine;

[Serializable()]
public class Edge
{
	private Vector3 _p1;
	private Vector3 _p2;

	public Edge()
	{}

	public Edge( Vector3 a )
	{
		_p1 = _p2 = a;
	}
	
	public Edge( Vector3 a, Vector3 b )
	{	
		_p1 = a;
		_p2 = b;
	}

	public Vector3 p1
	{
		get { return _p1; }
		set { _p1 = value; }
	}

	public Vector3 p2
	{
		get { return _p2; }
		set { _p2 = value; }
	}

	public float length
	{
		get { return Vector3.Distance(_p1, _p2); }
	}

	public bool isZero
	{
		get { return (_p1 == _p2); }
	}

	public Edge clone()
	{
		return new Edge(_p1, _p2);
	}
}
