/*
 * Abstract path that can be chained with others in a circular doubly linked list through prev_ and
 * next_. A new path is a ring of one. addAfter and addBefore splice another path next to this one,
 * and removeFromList unlinks it and resets it to a ring of one. The finalizer also unlinks the
 * path.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Nav
{
	public abstract class NavGridPath : IFreeable
	{
		internal NavGridPath prev_;
		internal NavGridPath next_;

		public abstract void setPosition(Vector2 pos);
		public abstract Vector2 getPosition();
		public abstract int getCurrentGoal();
		public abstract float getOrientation();
		public abstract bool move(float distance, ref bool teleported);
		
		internal abstract void removeGoal(int goalLayer);
		internal abstract void addGoal(int goalLayer);
		
		public abstract void getPathDots(int numberOfDotsPerCell, out List<Vector2> positions, out List<Pair<Vector2, Vector2>> teleportLinks);
		public abstract List<NavPathPoint> getPathPoints();
		public abstract float getTravelDistance();
		public abstract void free();
		
		public NavGridPath()
		{
			this.next_ = this;
			this.prev_ = this;
		}
		
		internal void removeFromList()
		{
			this.prev_.next_ = this.next_;
			this.next_.prev_ = this.prev_;
			
			this.prev_ = this;
			this.next_ = this;
		}
		
		internal void addAfter(NavGridPath o)
		{
			o.next_ = next_;
			o.prev_ = this;
			next_.prev_ = o;
			next_ = o;
		}
		
		/// <summary>
		/// Called on a list's head, this inserts o at the tail of the ring.
		/// </summary>
		internal void addBefore(NavGridPath o)
		{
			o.next_ = this;
			o.prev_ = prev_;
			prev_.next_ = o;
			prev_ = o;
		}
		
		~NavGridPath()
		{
			this.removeFromList();
		}
	}
}
