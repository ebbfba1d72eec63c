/*
 * Static box-shaped obstacles kept in a circular doubly linked list. A node built with the
 * parameterless constructor links to itself and serves as the list head; RagdollMgr iterates from
 * head.next_ until it returns to the head. Moving or scaling edits the bounds in place.
 */
using UnityEngine;
using Math;
using Util;
/**
@mainpage RagdollMgr Documentation
@section intro_sec Introduction
Documentation can be found in RagdollMgr.cs.
*/
namespace Ragdoll
{
	/**
	 * Obstacles defined by x-y bounds in AABB shapes.
	 */
	public class RagdollObstacleAABB : RagdollObstacle, IFreeable
	{
		internal RagdollObstacleAABB prev_, next_;
		internal AABBox bounds_;
		internal RagdollObstacleAABB(AABBox bounds) : this()
		{
			this.bounds_ = bounds;
		}
		internal RagdollObstacleAABB()
		{
			// Self-links make a lone node an empty circular list, so walking it from next_ ends
			// immediately.
			this.next_ = this;
			this.prev_ = this;
		}
		internal void removeFromList() {
			this.prev_.next_ = this.next_;
			this.next_.prev_ = this.prev_;
			// Resetting the links to self makes a repeated removal leave the neighbours untouched.
			this.prev_ = this;
			this.next_ = this;
		}
		internal void addAfter(RagdollObstacleAABB o) {
			o.next_ = this.next_;
			o.prev_ = this;
			this.next_.prev_ = o;
			this.next_ = o;
		}
		/// <summary>
		/// Called on the head, this inserts o at the end of the list.
		/// </summary>
		internal void addBefore(RagdollObstacleAABB o) {
			o.next_ = this;
			o.prev_ = this.prev_;
			this.prev_.next_ = o;
			this.prev_ = o;
		}
		public void move(Vector2 dist) {
			this.bounds_.move(dist);
		}
		public void moveTo(Vector2 pos) {
			this.bounds_.moveTo(pos);
		}
		public Vector2 getPosition() {
			return this.bounds_.center_;
		}
		public void setScale(float scale) {
			this.bounds_.scale(scale, true);
		}
		/// <summary>
		/// Only unlinks; RagdollMgr.setBounds frees the old walls this way before creating new
		/// ones.
		/// </summary>
		public void free() {
			this.removeFromList();
		}
	}
}
