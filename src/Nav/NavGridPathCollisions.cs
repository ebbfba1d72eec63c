/*
 * Moves an agent cell by cell along the grid's precomputed routes, one goal layer at a time. It
 * can also trace the same route ahead, without moving, to produce dots, polyline points and a
 * travel distance. For the current goal layer, each cell's pathInfos_ entry names the next cell,
 * and the waypoint is the sum of the two cells' halfPos_ values. A cell with a teleportLink_ is
 * first walked to its own pos_ and then jumped across. move, getPathDots and getPathPoints first
 * call grid_.updatePaths when the grid is dirty_, and setPosition keeps currCell_, teleported_ and
 * the optional wall object in step with pos_.
 */
using System.Collections.Generic;
using Math;
using UnityEngine;
using Util;

namespace Nav
{

public class NavGridPathCollisions : NavGridPath
{
	private NavGridCell currCell_;
	private Vector2 pos_;

	private float orientation_;
	/// <summary>
	/// Index into each cell's pathInfos_; once it reaches pathInfos_.Count every goal has been
	/// passed and move returns true at once.
	/// </summary>
	private int goalLayer_;

	private NavGridNoWallObject noWallObj_;
	private NavGrid grid_;
	/// <summary>
	/// Fraction of each move distance that is always covered in plain units, even in heavily
	/// weighted cells; see the minimum-distance branch in move.
	/// </summary>
	private float minRatio_;

	/// <summary>
	/// True once the agent has jumped through currCell_'s link, so the link is not taken again from
	/// the arrival cell; cleared whenever the agent enters a different cell.
	/// </summary>
	private bool teleported_;

	internal NavGridPathCollisions()
	{

	}

	internal NavGridPathCollisions(Vector2 startPos, int startLayer, NavGrid grid,
		bool allowWalling, float minimumMoveRatio)
	{
		minRatio_ = minimumMoveRatio;
		grid_ = grid;
		currCell_ = grid.getCell(startPos);
		orientation_ = 0.0f;
		goalLayer_ = startLayer;
		teleported_ = false;

		// setPosition runs before noWallObj_ exists, so its wall update is skipped here and the
		// object is instead created at the already clamped pos_.
		setPosition(startPos);

		if (!allowWalling)
			noWallObj_ = new NavGridNoWallObject(pos_, grid);
	}

	public override void setPosition(Vector2 pos)
	{
		pos_.x = pos.x;
		pos_.y = pos.y;

		NavGridCell cell = grid_.getCell(pos_);
		if (cell == null)
		{
			// A position outside the grid is pulled inside, and the cell is looked up again at the
			// clamped position.
			grid_.dims_.clampPosInside(ref pos_);
			cell = grid_.getCell(pos_);
		}

		if (noWallObj_ != null) noWallObj_.setPosition(pos_);
		
		// Only a change of cell resets the teleport flag; repositioning within the arrival cell
		// keeps it set, so the link is not re-entered.
		if (currCell_ != cell) teleported_ = false;

		currCell_ = cell;

		// Called for its side effect of refreshing orientation_; the returned value is not needed
		// here.
		getOrientation();
	}

	public override Vector2 getPosition()
	{
		return pos_;
	}

	public override int getCurrentGoal()
	{
		return goalLayer_;
	}

	/// <summary>
	/// Heading in degrees toward the next target: the teleport cell's pos_ while a jump is pending,
	/// otherwise the next waypoint. Negative Atan2 results are wrapped, e.g. a direction of (0, -1)
	/// gives -90 and becomes 270. With a zero direction, or with every goal passed, the last
	/// heading is kept.
	/// </summary>
	public override float getOrientation()
	{
		if (goalLayer_ < currCell_.pathInfos_.Count)
		{
			NavGridCellPathInfo pathInfo = currCell_.pathInfos_[goalLayer_];
			float dirX;
			float dirY;
			if (currCell_.teleportLink_ != null && !teleported_)
			{
				dirX = currCell_.pos_.x - pos_.x;
				dirY = currCell_.pos_.y - pos_.y;
			}
			else
			{
				dirX = pathInfo.toGoal_.halfPos_.x + currCell_.halfPos_.x - pos_.x;
				dirY = pathInfo.toGoal_.halfPos_.y + currCell_.halfPos_.y - pos_.y;
			}

			if (dirX != 0.0f || dirY != 0.0f)
			{
				orientation_ = Mathf.Atan2(dirY, dirX) * Mathf.Rad2Deg;
				if (orientation_ < 0.0f)
					orientation_ += 360.0f;
			}
		}
		return orientation_;
	}

	/// <summary>
	/// Spends distance along the route and returns true only when the last goal layer is reached;
	/// teleported is only ever set here, never cleared. Crossing to a waypoint costs its straight
	/// distance times moveWeight_, but when that would leave the agent short of distance *
	/// minRatio_, it still moves that plain minimum. Example: distance 2, minRatio_ 0.5,
	/// moveWeight_ 4 and a waypoint 3 away gives 2 / 4 = 0.5, raised to the minimum of 1.
	/// </summary>
	public override bool move(float distance, ref bool teleported)
	{
		if (goalLayer_ >= currCell_.pathInfos_.Count)
			return true;

		if (grid_.dirty_) grid_.updatePaths();

		bool reach = false;
		float remainingDist = distance;
		float remainingMinDist = distance * minRatio_;
		do
		{
			NavGridCellPathInfo pathInfo = currCell_.pathInfos_[goalLayer_];
			Vector2 direction;
			if (currCell_.teleportLink_ != null && !teleported_)
				direction = currCell_.pos_ - pos_;
			else
				direction = pathInfo.toGoal_.halfPos_ + currCell_.halfPos_ - pos_;

			// Standing exactly on the target: either this cell is the current layer's goal, so the
			// next layer is taken, or the jump or step into the next cell happens without spending
			// any distance.
			if (direction.x == 0.0f && direction.y == 0.0f)
			{
				if (pathInfo.toGoal_ == currCell_)
				{
					goalLayer_++;

					if (goalLayer_ >= currCell_.pathInfos_.Count)
					{
						reach = true;
						break;
					}
					else continue;
				}

				if (currCell_.teleportLink_ != null && !teleported_)
				{
					currCell_ = currCell_.teleportLink_;
					pos_.x = currCell_.pos_.x;
					pos_.y = currCell_.pos_.y;
					teleported_ = true;
				}
				else
				{
					currCell_ = pathInfo.toGoal_;
					teleported_ = false;
				}
				continue;
			}
			else
			{
				float dist = direction.magnitude;
				direction.Normalize();

				float weightedDist = dist * currCell_.moveWeight_;
				// Enough weighted budget to reach the waypoint: snap onto it, or onto the linked
				// cell's pos_, and charge the weighted cost to both budgets. Because the test is
				// strict, an exactly equal budget falls to the partial-move branch.
				if (remainingDist > weightedDist)
				{
					if (pathInfo.toGoal_ == currCell_)
					{
						goalLayer_++;

						if (goalLayer_ >= currCell_.pathInfos_.Count)
						{
							// The final goal's waypoint is reached mid-step, so the agent stops
							// there and any remaining distance is dropped.
							pos_.x = pathInfo.toGoal_.halfPos_.x + currCell_.halfPos_.x;
							pos_.y = pathInfo.toGoal_.halfPos_.y + currCell_.halfPos_.y;
							reach = true;
							break;
						}
					}
					
					if (currCell_.teleportLink_ != null && !teleported_)
					{
						currCell_ = currCell_.teleportLink_;
						pos_.x = currCell_.pos_.x;
						pos_.y = currCell_.pos_.y;
						teleported_ = true;
					}
					else
					{
						pos_.x = pathInfo.toGoal_.halfPos_.x + currCell_.halfPos_.x;
						pos_.y = pathInfo.toGoal_.halfPos_.y + currCell_.halfPos_.y;
						currCell_ = pathInfo.toGoal_;
						teleported_ = false;
					}

					remainingDist -= weightedDist;
					remainingMinDist -= weightedDist;
				}
				else
				{
					// Converts the remaining weighted budget back into plain distance within this
					// cell.
					float moveDist = remainingDist / currCell_.moveWeight_;
					if (moveDist < remainingMinDist)
					{
						moveDist = remainingMinDist;

						// The plain minimum also passes the waypoint, so the waypoint is taken as
						// in the branch above but charged only its unweighted length.
						if (moveDist > dist)
						{
							if (pathInfo.toGoal_ == currCell_)
							{
								goalLayer_++;
								if (goalLayer_ >= currCell_.pathInfos_.Count)
								{
									pos_.x = pathInfo.toGoal_.halfPos_.x + currCell_.halfPos_.x;
									pos_.y = pathInfo.toGoal_.halfPos_.y + currCell_.halfPos_.y;
									reach = true;
									break;
								}
							}

							if (currCell_.teleportLink_ != null && !teleported_)
							{
								currCell_ = currCell_.teleportLink_;
								pos_.x = currCell_.pos_.x;
								pos_.y = currCell_.pos_.y;
								teleported_ = true;
							}
							else
							{
								pos_.x = pathInfo.toGoal_.halfPos_.x + currCell_.halfPos_.x;
								pos_.y = pathInfo.toGoal_.halfPos_.y + currCell_.halfPos_.y;
								currCell_ = pathInfo.toGoal_;
								teleported_ = false;
							}

							remainingDist -= dist;
							remainingMinDist -= dist;
						}
						else
						{
							// Moves only part of the way and ends the step without crossing a
							// waypoint.
							pos_ += direction * moveDist;
							reach = false;
							break;
						}
					}
					else
					{
						pos_ += direction * moveDist;
						reach = false;
						break;
					}
				}
			}

			// Reaches the caller only after a full waypoint step; the continue paths above skip
			// this line.
			teleported = teleported || teleported_;
		} while (true);

		// Keeps the wall-avoidance object at the position where this step ended.
		if (noWallObj_ != null) noWallObj_.setPosition(pos_);

		return reach;
	}

	/// <summary>
	/// Walks a copy of the route from pos_ without touching the path's own state. It drops evenly
	/// spaced dots on each leg and records each teleport jump as an entry and exit pair. Here any
	/// cell with a link is treated as a pending jump.
	/// </summary>
	public override void getPathDots(int numberOfDotsPerCell, out List<Vector2> positions, out List<Pair<Vector2, Vector2>> teleportLinks)
	{
		positions = new List<Vector2>();
		teleportLinks = new List<Pair<Vector2, Vector2>>();
		positions.Add(pos_);

		if (goalLayer_ >= currCell_.pathInfos_.Count)
			return;

		if (grid_.dirty_) grid_.updatePaths();

		// The tiny subtraction keeps a leg whose length is an exact multiple of the spacing from
		// losing a dot when (int)(distance / spacing) truncates.
		float spacing = grid_.cellSize_ / numberOfDotsPerCell - 0.000001f;

		Vector2 direction;
		Vector2 pos = pos_;
		int currGoalLayer = goalLayer_;
		NavGridCell currCell = currCell_;
		while (true)
		{
			float distance;
			int count;
			float dist;
			NavGridCellPathInfo pathInfo = currCell.pathInfos_[currGoalLayer];
			if (currCell.teleportLink_ != null)
				direction = currCell.pos_ - pos;
			else
				direction = pathInfo.toGoal_.halfPos_ + currCell.halfPos_ - pos;

			if (direction.x == 0.0f && direction.y == 0.0f)
			{
				if (pathInfo.toGoal_ == currCell)
				{
					currGoalLayer++;

					if (currGoalLayer >= currCell.pathInfos_.Count)
						break;
				}
				else if (currCell.teleportLink_ != null)
				{
					teleportLinks.Add(new Pair<Vector2, Vector2>(currCell.pos_, currCell.teleportLink_.pos_));
					currCell = currCell.teleportLink_;
					pos = currCell.pos_;
					pathInfo = currCell.pathInfos_[currGoalLayer];
					direction = pathInfo.toGoal_.halfPos_ + currCell.halfPos_ - pos;

					distance = direction.magnitude;
					direction.Normalize();

					// Each leg gets count dots spread evenly over its length, the last landing on
					// the waypoint; e.g. a leg of 1.0 with spacing just under 0.25 gives count 4
					// and dots every 0.25.
					count = (int)(distance / spacing);

					dist = distance / count;
					direction *= dist;

					for (int i = 0; i < count; i++)
					{
						pos += direction;
						positions.Add(pos);
					}

					currCell = pathInfo.toGoal_;
					continue;
				}
				else
				{
					currCell = pathInfo.toGoal_;
					continue;
				}
			}

			if (currCell.teleportLink_ != null)
			{
				teleportLinks.Add(new Pair<Vector2, Vector2>(currCell.pos_, currCell.teleportLink_.pos_));
				currCell = currCell.teleportLink_;
				pos = currCell.pos_;
				pathInfo = currCell.pathInfos_[currGoalLayer];
				direction = pathInfo.toGoal_.halfPos_ + currCell.halfPos_ - pos;
			}

			distance = direction.magnitude;
			direction.Normalize();

			count = (int)(distance / spacing);

			dist = distance / count;
			direction *= dist;

			for (int i = 0; i < count; i++)
			{
				pos += direction;
				positions.Add(pos);
			}

			currCell = pathInfo.toGoal_;
		}
	}

	/// <summary>
	/// Same route walk as getPathDots, but returns a polyline. It holds the start, a NORMAL point
	/// per waypoint, a NORMAL point at each reached goal, and two PORTAL_OPEN points (entry, then
	/// exit) per teleport.
	/// </summary>
	public override List<NavPathPoint> getPathPoints()
	{
		List<NavPathPoint> pts = new List<NavPathPoint>();
		pts.Add(new NavPathPoint(pos_, NavPathPointType.NORMAL));

		if (goalLayer_ >= currCell_.pathInfos_.Count)
			return pts;

		if (grid_.dirty_) grid_.updatePaths();

		Vector2 direction;
		Vector2 pos = pos_;
		int currGoalLayer = goalLayer_;
		NavGridCell currCell = currCell_;
		while (true)
		{
			NavGridCellPathInfo pathInfo = currCell.pathInfos_[currGoalLayer];
			if (currCell.teleportLink_ != null)
				direction = currCell.pos_ - pos;
			else
				direction = pathInfo.toGoal_.halfPos_ + currCell.halfPos_ - pos;

			if (direction.x == 0.0f && direction.y == 0.0f)
			{
				if (pathInfo.toGoal_ == currCell)
				{
					currGoalLayer++;

					pts.Add(new NavPathPoint(currCell.pos_, NavPathPointType.NORMAL));

					if (currGoalLayer >= currCell.pathInfos_.Count)
						break;
				}
				else if (currCell.teleportLink_ != null)
				{
					pts.Add(new NavPathPoint(currCell.pos_, NavPathPointType.PORTAL_OPEN));
					pts.Add(new NavPathPoint(currCell.teleportLink_.pos_, NavPathPointType.PORTAL_OPEN));
					currCell = currCell.teleportLink_;
					pos = currCell.pos_;
					pathInfo = currCell.pathInfos_[currGoalLayer];
					pts.Add(new NavPathPoint(pathInfo.toGoal_.halfPos_ + currCell.halfPos_, NavPathPointType.NORMAL));
					currCell = pathInfo.toGoal_;
					continue;
				}
				else
				{
					currCell = pathInfo.toGoal_;
					continue;
				}
			}

			if (currCell.teleportLink_ != null)
			{
				pts.Add(new NavPathPoint(currCell.pos_, NavPathPointType.PORTAL_OPEN));
				pts.Add(new NavPathPoint(currCell.teleportLink_.pos_, NavPathPointType.PORTAL_OPEN));
				currCell = currCell.teleportLink_;
				pos = currCell.pos_;
				pathInfo = currCell.pathInfos_[currGoalLayer];
				direction = pathInfo.toGoal_.halfPos_ + currCell.halfPos_ - pos;
			}

			int size = pts.Count;
			// With three or more points, a new point in line with the last two NORMAL points
			// replaces the last one in place, merging straight runs into one segment. NavPathPoint
			// is a class, so editing lastPt changes the list entry.
			if (size > 2)
			{
				Vector2 newPos = pos + direction;
				NavPathPoint lastPt = pts[size - 1];
				NavPathPoint secondLast = pts[size - 2];
				if (lastPt.type_ == NavPathPointType.NORMAL && secondLast.type_ == NavPathPointType.NORMAL && Vector2Util.InLine(secondLast.pos_, lastPt.pos_, newPos))
					lastPt.pos_ = newPos;
				else
					pts.Add(new NavPathPoint(pos + direction, NavPathPointType.NORMAL));
			}
			else
			{
				pts.Add(new NavPathPoint(pos + direction, NavPathPointType.NORMAL));
			}

			pos += direction;
			currCell = pathInfo.toGoal_;
		}

		return pts;
	}

	/// <summary>
	/// Sums the polyline from getPathPoints, counting only segments that end at a NORMAL point;
	/// both the leg into a portal entry and the jump to its exit add nothing.
	/// </summary>
	public override float getTravelDistance()
	{
		float amt = 0.0f;
		Vector2 prevPos = pos_;
		List<NavPathPoint> pts = getPathPoints();
		foreach (NavPathPoint pt in pts)
		{
			if (pt.type_ == NavPathPointType.NORMAL)
				amt += Vector2Util.Dist(pt.pos_, prevPos);
			prevPos = pt.pos_;
		}

		return amt;
	}

	/// <summary>
	/// When a goal is added below the current layer, the path switches to that new layer; otherwise
	/// the index is unchanged.
	/// </summary>
	internal override void addGoal(int goalLayer)
	{
		if (goalLayer_ > goalLayer)
			goalLayer_ = goalLayer;
	}

	/// <summary>
	/// Removing a lower layer shifts the index down by one, so it still points at the same goal.
	/// </summary>
	internal override void removeGoal(int goalLayer)
	{
		if (goalLayer_ == goalLayer) // Goal removed is this path's goal.
		{ // Need to decrease layer by one only if this path was in the last layer.
			if (grid_.layers_ == goalLayer_)
				goalLayer_--;
		}
		else if (goalLayer_ > goalLayer) 
			goalLayer_--;
	}
	
	/// <summary>
	/// Releases the wall-avoidance object, which exists only when walling was disallowed.
	/// </summary>
	public override void free()
	{
		if (noWallObj_ != null) noWallObj_.free();
	}
}

}
