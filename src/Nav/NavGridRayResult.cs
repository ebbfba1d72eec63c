/*
 * Holds a list of grid cells whose list reference never changes; only this assembly can create
 * one.
 */
using System.Collections.Generic;
using Util;

namespace Nav
{

public class NavGridRayResult
{
	public readonly List<NavGridCell> cells_ = new List<NavGridCell>();

	internal NavGridRayResult() { }
}

}
