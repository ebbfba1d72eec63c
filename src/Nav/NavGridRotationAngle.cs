/*
 * Seven fixed lookup tables, one for each clockwise turn from 45 to 315 degrees, giving where each
 * of a cell's eight neighbour directions ends up after the turn. Each table is indexed by
 * CellDirection.val_, and MAIN maps to itself. Each further 45 degrees shifts every direction one
 * more step clockwise; for example, R_90 sends UP to RIGHT and LEFT to UP.
 */
using System.Collections.Generic;
using Math;
using UnityEngine;
using Util;

namespace Nav
{
public class NavGridRotationAngle
{
	internal float angle_;
	/// <summary>
	/// One slot per direction, sized by CellDirection.SIZE.val_; the constructor fills the MAIN
	/// slot and the eight neighbour slots.
	/// </summary>
	internal readonly List<CellDirection> rotations_ = ListUtil.Create(CellDirection.SIZE.val_, CellDirection.MAIN);

	/// <summary>
	/// Private, so the tables below are the only instances and none exists for 0 degrees. The
	/// arguments give, in order, where UP, UP_RIGHT, RIGHT and the rest move to.
	/// </summary>
	private NavGridRotationAngle(float angle, 
		CellDirection up, CellDirection upRight, CellDirection right, CellDirection downRight, CellDirection down,
		CellDirection downLeft, CellDirection left, CellDirection upLeft)
	{
		// Angle in degree for when the cell was rotated (clockwise)
		angle_ = angle;

		rotations_[CellDirection.MAIN.val_] = CellDirection.MAIN;
		rotations_[CellDirection.UP.val_] = up;
		rotations_[CellDirection.UP_RIGHT.val_] = upRight;
		rotations_[CellDirection.RIGHT.val_] = right;
		rotations_[CellDirection.DOWN_RIGHT.val_] = downRight;
		rotations_[CellDirection.DOWN.val_] = down;
		rotations_[CellDirection.DOWN_LEFT.val_] = downLeft;
		rotations_[CellDirection.LEFT.val_] = left;
		rotations_[CellDirection.UP_LEFT.val_] = upLeft;
	}

	/// <summary>
	/// Each neighbour moves one step clockwise: UP becomes UP_RIGHT, and UP_LEFT wraps round to UP.
	/// </summary>
	internal static readonly NavGridRotationAngle R_45 = new NavGridRotationAngle(45.0f,
		CellDirection.UP_RIGHT, CellDirection.RIGHT, CellDirection.DOWN_RIGHT, CellDirection.DOWN, 
		CellDirection.DOWN_LEFT, CellDirection.LEFT, CellDirection.UP_LEFT, CellDirection.UP
	);

	internal static readonly NavGridRotationAngle R_90 = new NavGridRotationAngle(90.0f,
		CellDirection.RIGHT, CellDirection.DOWN_RIGHT, CellDirection.DOWN, CellDirection.DOWN_LEFT, 
		CellDirection.LEFT, CellDirection.UP_LEFT, CellDirection.UP, CellDirection.UP_RIGHT
	);

	internal static readonly NavGridRotationAngle R_135 = new NavGridRotationAngle(135.0f,
		CellDirection.DOWN_RIGHT, CellDirection.DOWN, CellDirection.DOWN_LEFT, CellDirection.LEFT, 
		CellDirection.UP_LEFT, CellDirection.UP, CellDirection.UP_RIGHT, CellDirection.RIGHT
	);

	/// <summary>
	/// A half turn maps every direction to its opposite, e.g. UP_LEFT to DOWN_RIGHT.
	/// </summary>
	internal static readonly NavGridRotationAngle R_180 = new NavGridRotationAngle(180.0f,
		CellDirection.DOWN, CellDirection.DOWN_LEFT, CellDirection.LEFT, CellDirection.UP_LEFT,
		CellDirection.UP, CellDirection.UP_RIGHT, CellDirection.RIGHT, CellDirection.DOWN_RIGHT
	);

	internal static readonly NavGridRotationAngle R_225 = new NavGridRotationAngle(225.0f,
		CellDirection.DOWN_LEFT, CellDirection.LEFT, CellDirection.UP_LEFT, CellDirection.UP,
		CellDirection.UP_RIGHT, CellDirection.RIGHT, CellDirection.DOWN_RIGHT, CellDirection.DOWN
	);

	internal static readonly NavGridRotationAngle R_270 = new NavGridRotationAngle(270.0f,
		CellDirection.LEFT, CellDirection.UP_LEFT, CellDirection.UP, CellDirection.UP_RIGHT,
		CellDirection.RIGHT, CellDirection.DOWN_RIGHT, CellDirection.DOWN, CellDirection.DOWN_LEFT
	);

	internal static readonly NavGridRotationAngle R_315 = new NavGridRotationAngle(315.0f,
		CellDirection.UP_LEFT, CellDirection.UP, CellDirection.UP_RIGHT, CellDirection.RIGHT,
		CellDirection.DOWN_RIGHT, CellDirection.DOWN, CellDirection.DOWN_LEFT, CellDirection.LEFT
	);
}

}
