/*
 * A route point with a position and a type, NORMAL or PORTAL_OPEN; pos_ is internal so path code
 * can move an existing point in place.
 */
using Math;
using UnityEngine;
using Util;

namespace Nav
{

public class NavPathPoint
{
	internal NavPathPointType type_;
	internal Vector2 pos_;

	public NavPathPoint(Vector2 pos, NavPathPointType type)
	{
		pos_ = pos;
		type_ = type;
	}
	
	public NavPathPointType getType()
	{
		return type_;
	}
	
	public Vector2 getPosition()
	{
		return pos_;
	}
}

public class NavPathPointType : CustomEnum<NavPathPointType>
{
	private NavPathPointType(string name) : base(name)
	{
	}

	public static readonly NavPathPointType NORMAL = new NavPathPointType("NORMAL");
	public static readonly NavPathPointType PORTAL_OPEN = new NavPathPointType("PORTAL_OPEN");
}

}
