/*
 * Joins two grid cells with a two-way teleport link, marking the first cell as the start, and free
 * undoes this. Both steps mark the grid dirty, so routes are rebuilt before paths next read them.
 */
using Math;
using Nav;
using UnityEngine;
using Util;

/// <summary>
/// Navigation classes dealing with 2d grids. 
/// </summary>
namespace Nav
{

public class NavGridTeleportLink : IFreeable
{
	private NavGridCell startCell_, endCell_;
	private NavGrid gridRef_;

	public NavGridTeleportLink(NavGrid grid, Vector2 firstCellPos, Vector2 secondCellPos)
	{
		gridRef_ = grid;

		startCell_ = grid.getCell(firstCellPos);
		endCell_ = grid.getCell(secondCellPos);

		// Any link these cells already had is overwritten.
		startCell_.teleportLink_ = endCell_;
		endCell_.teleportLink_ = startCell_;

		startCell_.isTeleportLinkStart_ = true;
		endCell_.isTeleportLinkStart_ = false;

		grid.dirty();
	}

	public Vector2 getFirstPos()
	{
		return startCell_.getPosition();
	}

	public Vector2 getSecondPos()
	{
		return endCell_.getPosition();
	}

	public void free()
	{
		startCell_.teleportLink_ = null;
		endCell_.teleportLink_ = null;
		startCell_.isTeleportLinkStart_ = false;
		endCell_.isTeleportLinkStart_ = false;

		gridRef_.dirty();
	}
}

}
