/*
 * Moves a position in straight lines from goal cell to goal cell through the grid's goal layers,
 * ignoring walls and the per-cell routes. goal_ caches the cell for goalLayer_ and is reloaded
 * whenever the layer changes, while the number of layers is read from goal_.pathInfos_.Count. No
 * dots or path points are produced; only a travel distance along the straight legs is produced.
 */
using System;
using System.Collections.Generic;
using Math;
using UnityEngine;
using Util;

namespace Nav
{

public class NavGridPathNoCollisions : NavGridPath
{
	private Vector2 pos_;
	private NavGridCell goal_;
	private NavGrid grid_;


	private float orientation_;
	private int goalLayer_;

	/// <summary>
	/// Walls and wall extension will be ignored when this path is used / looked.
	/// </summary>
	/// <param name="startPos">The position from which to start the path.</param>
	/// <param name="startLayer">The goal to which to path.</param>
	/// <param name="grid">The grid in which to lay down the path.</param>
	internal NavGridPathNoCollisions(Vector2 startPos, int startLayer, NavGrid grid)
	{
		pos_.x = startPos.x;
		pos_.y = startPos.y;
		goalLayer_ = startLayer;
		grid_ = grid;
		orientation_ = 0.0f;
		goal_ = grid.getGoalCell(goalLayer_);
	}

	public override void setPosition(Vector2 pos)
	{
		pos_ = pos;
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

	public override float getOrientation()
	{
		float dirX = goal_.pos_.x - pos_.x;
		float dirY = goal_.pos_.y - pos_.y;

		if (dirX != 0f || dirY != 0.0f)
		{
			orientation_ = Mathf.Atan2(dirY, dirX) * Mathf.Rad2Deg;
			if (orientation_ < 0.0f)
				orientation_ += 360.0f;
		}
		return orientation_;
	}

	/// <summary>
	/// Scratch direction shared by every instance and overwritten on each move step.
	/// </summary>
	private static Vector2 Dir;
	/// <summary>
	/// Returns true once the last goal layer is passed. Example: with 5 units left and a goal 3
	/// away, the agent snaps onto the goal, advances the layer and continues with 2. If the goal
	/// were exactly 5 away, the agent lands on it and false is returned; the next call then
	/// advances the layer through the zero-direction branch.
	/// </summary>
	public override bool move(float distance, ref bool teleported)
	{
		if (goalLayer_ >= goal_.pathInfos_.Count)
			return true;

		float remainingDist = distance;
		while (remainingDist > 0.0f)
		{
			Dir.x = goal_.pos_.x - pos_.x;
			Dir.y = goal_.pos_.y - pos_.y;

			if (Dir.x == 0.0f && Dir.y == 0.0f)
			{
				goalLayer_++;
				if (goalLayer_ >= goal_.pathInfos_.Count)
					return true;
				goal_ = grid_.getGoalCell(goalLayer_);
			}
			else
			{
				float dist = Dir.magnitude;
				Dir.Normalize();

				if (remainingDist > dist)
				{
					pos_.x = goal_.pos_.x;
					pos_.y = goal_.pos_.y;

					goalLayer_++;
					if (goalLayer_ >= goal_.pathInfos_.Count)
						return true;

					goal_ = grid_.getGoalCell(goalLayer_);

					remainingDist -= dist;
				}
				else
				{
					pos_.x += Dir.x * remainingDist;
					pos_.y += Dir.y * remainingDist;

					return false;
				}
			}
		}

		return false;
	}

	public override void getPathDots(int numberOfDotsPerCell, out List<Vector2> positions, out List<Pair<Vector2, Vector2>> teleportLinks)
	{
		positions = new List<Vector2>();
		teleportLinks = new List<Pair<Vector2, Vector2>>();
	}

	public override List<NavPathPoint> getPathPoints()
	{
		return new List<NavPathPoint>();
	}

	/// <summary>
	/// Adds up the straight legs from pos_ through each remaining goal cell, in layer order.
	/// </summary>
	public override float getTravelDistance()
	{
		float amt = 0.0f;

		Vector2 prevPos = pos_;
		for (int i = goalLayer_; i < goal_.pathInfos_.Count; i++)
		{
			NavGridCell cell = grid_.getGoalCell(i);
			amt += Vector2Util.Dist(cell.pos_, prevPos);
			prevPos = cell.pos_;
		}

		return amt;
	}

	internal override void addGoal(int goalLayer)
	{
		if (goalLayer_ > goalLayer)
		{
			goalLayer_ = goalLayer;
			goal_ = grid_.getGoalCell(goalLayer_);
		}
	}

	internal override void removeGoal(int goalLayer)
	{
		if (goalLayer_ == goalLayer) // Goal removed is this path's goal.
		{ // Need to decrease layer by one only if this path was in the last layer.
			if (grid_.layers_ == goalLayer_)
				goalLayer_--;

			// A decrement from 0 leaves the index at -1, and then the previous goal_ is kept.
			if (goalLayer_ >= 0)
				goal_ = grid_.getGoalCell(goalLayer_);
		}
		else if (goalLayer_ > goalLayer)
			goalLayer_--;
	}
	
	public override void free()
	{

	}
}

}
