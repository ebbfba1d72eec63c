/*
 * Markers that stop a cell from being walled. Each cell's noWallObjs_ heads a circular list of the
 * markers on it, and noWallObjsCount_ tracks their number. A marker joins its cell's list on
 * construction, moves between lists when setPosition crosses into another cell, and leaves on
 * free.
 */
using UnityEngine;
using Util;

namespace Nav
{
	/// <summary>
	/// This is a doubly linked list that prevents cells from being walled off.
	/// </summary>
	public class NavGridNoWallObject : IFreeable
	{
		internal NavGridNoWallObject()
		{
			this.next_ = this;
			this.prev_ = this;
		}
		
		internal NavGridNoWallObject(Vector2 pos, NavGrid grid) : this()
		{
			this.pos_ = pos;
			this.grid_ = grid;
			
			this.cell_ = grid.getCell(pos);
			
			this.cell_.noWallObjs_.addBefore(this);
			this.cell_.noWallObjsCount_++;
		}
		
		/// <summary>
		/// Resetting the links to itself leaves the marker a valid one-element ring.
		/// </summary>
		private void removeFromList()
		{
			this.prev_.next_ = this.next_;
			this.next_.prev_ = this.prev_;
			
			this.prev_ = this;
			this.next_ = this;
		}
		
		private void addAfter(NavGridNoWallObject o)
		{
			o.next_ = next_;
			o.prev_ = this;
			next_.prev_ = o;
			next_ = o;
		}
		
		private void addBefore(NavGridNoWallObject o)
		{
			o.next_ = this;
			o.prev_ = prev_;
			prev_.next_ = o;
			prev_ = o;
		}
		
		/// <summary>
		/// Relinks only when the containing cell changes. pos_ always takes the exact new position.
		/// </summary>
		public void setPosition(Vector2 pos)
		{
			NavGridCell cell = this.grid_.getCell(pos);
			
			if (cell != this.cell_)
			{
				this.removeFromList();
				this.cell_.noWallObjsCount_--;
				
				this.cell_ = cell;
				
				this.cell_.noWallObjs_.addBefore(this);
				this.cell_.noWallObjsCount_++;
			}
			
			this.pos_ = pos;
		}
		
		public Vector2 getPosition()
		{
			return this.pos_;
		}
		
		public void free()
		{
			this.removeFromList();
			this.cell_.noWallObjsCount_--;
		}
		
		internal NavGridNoWallObject prev_;
		internal NavGridNoWallObject next_;
		
		protected Vector2 pos_;
		protected NavGrid grid_;
		protected NavGridCell cell_;
	}
}
