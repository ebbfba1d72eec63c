/*
 * A goal point snapped to grid cell centres. Construction, move and moveTo all clamp the position
 * into the grid dims, look up the containing cell, and replace pos_ with that cell's centre. Moves
 * then dirty the grid. free asks the grid to remove this goal.
 */
using UnityEngine;
using Util;

namespace Nav
{
	public class NavGridGoalObject : IFreeable
	{
		internal NavGridGoalObject(Vector2 pos, bool precedable, NavGrid gridRef) 
		{
			this.pos_ = pos;
			this.precedable_ = precedable;
			this.grid_ = gridRef;
			
			this.grid_.dims_.clampPos(ref this.pos_);
			this.cell_ = this.grid_.getCell(this.pos_);
			
			this.pos_ = this.cell_.getPosition();
		}
		
		public void move(Vector2 dist)
		{
			// Adds to the already snapped centre, so a small dist can snap back to the same cell.
			this.pos_ += dist;
			
			this.grid_.dims_.clampPos(ref this.pos_);
			this.cell_ = this.grid_.getCell(this.pos_);
			
			this.pos_ = this.cell_.getPosition();
			
			this.grid_.dirty();
		}
		
		public void moveTo(Vector2 pos)
		{
			this.pos_ = pos;
			
			this.grid_.dims_.clampPos(ref this.pos_);
			this.cell_ = this.grid_.getCell(this.pos_);
			
			this.pos_ = this.cell_.getPosition();
			
			this.grid_.dirty();
		}
		
		public int getGoalLayer()
		{
			return layer_;
		}
		
		public Vector2 getPosition()
		{
			return this.pos_;
		}
		
		public void free()
		{
			this.grid_.removeGoalObject(this);
		}
		
		internal Vector2 pos_;
		internal bool precedable_;
		private NavGrid grid_;
		internal NavGridCell cell_;
		internal int layer_;
	}
}
