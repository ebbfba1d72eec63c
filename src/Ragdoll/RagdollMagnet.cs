using UnityEngine;

namespace Ragdoll
{

/// <summary>
/// Node of an intrusive circular doubly linked list; a lone magnet links to itself.
/// </summary>
public class RagdollMagnet
{
	internal RagdollMagnet prev_;
	internal RagdollMagnet next_;
	internal Vector2 pos_;
	internal float radius_;
	internal float rSqrd_;
	internal float force_;

	internal RagdollMagnet()
	{
		next_ = this;
		prev_ = this;
	}

	internal RagdollMagnet(Vector2 pos, float radius, float force) : this()
	{
		pos_ = pos;
		radius_ = radius;
		// Squared radius is cached for range tests without square roots.
		rSqrd_ = radius * radius;
		force_ = force;
	}

	internal void removeFromList()
	{
		prev_.next_ = next_;
		next_.prev_ = prev_;
		// Self-links after removal let removeFromList run again harmlessly.
		prev_ = this;
		next_ = this;
	}

	/// <summary>
	/// o must not already be in another list, or that list is corrupted.
	/// </summary>
	internal void addAfter(RagdollMagnet o)
	{
		o.next_ = next_;
		o.prev_ = this;
		next_.prev_ = o;
		next_ = o;
	}

	internal void addBefore(RagdollMagnet o)
	{
		o.next_ = this;
		o.prev_ = prev_;
		prev_.next_ = o;
		prev_ = o;
	}

	/// <summary>
	/// x is x distance to move, and y is y distance to move.
	/// </summary>
	/// <param name="dist">X distance to move is in x of the vector, and Y distance to move is in y of the vector.</param>
	public void move(Vector2 dist)
	{
		pos_ += dist;
	}

	public void moveTo(Vector2 pos)
	{
		pos_ = pos;
	}

	public Vector2 getPosition()
	{
		return pos_;
	}

	public void free()
	{
		removeFromList();
	}

}

}
