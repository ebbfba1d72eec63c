using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Util;
using UnityEngine;

namespace Collision
{
    /// <summary>
    /// Bounding-circle tree over the objects' shapes. Leaves hold one object each, inner nodes
    /// always have two children, and moved objects are re-inserted lazily in updateBroadphase.
    /// </summary>
    public class CollisionTree<ObjectType> : Broadphase<ObjectType> where ObjectType : CollidableObject<ObjectType>
    {
        // data
        private CollisionTreeNode<ObjectType> root_; // == null when list is empty
        /// <summary>
        /// Overlapping pairs among this tree's own objects. Filled only when collidesWithSelf_ is
        /// set, and the order is not kept because removals swap in the last entry.
        /// </summary>
        private List<CollisionPair<ObjectType, ObjectType>> collisions_ = new List<CollisionPair<ObjectType, ObjectType>>();
        /// <summary>
        /// Objects whose leaf must be re-inserted before the next query. A HashSet, so an object
        /// marked several times is processed once.
        /// </summary>
        private HashSet<ObjectType> dirtyObjects_ = new HashSet<ObjectType>();
        /// <summary>
        /// One traversal stack shared by all queries. Every early return must clear it, or the next
        /// query would start with stale nodes.
        /// </summary>
        private Stack<CollisionTreeNode<ObjectType>> openNodes_ = new Stack<CollisionTreeNode<ObjectType>>();

        // methods
        public CollisionTree(bool collidesWithSelf)
            : base(collidesWithSelf)
        {
        }

        /// <summary>
        /// The new leaf is not linked into the tree here. It enters through the dirty set on the
        /// next updateBroadphase.
        /// </summary>
        protected override void onAdd(ObjectType obj)
        {
            dirtyObjects_.Add(obj);
            obj.dirty_ = true;
            obj.broadphaseNode_ = new CollisionTreeNode<ObjectType>(obj);
        }

        /// <summary>
        /// Unlinks the object's leaf at once and drops its pairs, so no later query can return it.
        /// </summary>
        protected override void onRemove(ObjectType obj)
        {
            // Removing from the dirty set first keeps updateBroadphase from re-inserting a node
            // that no longer belongs to the tree.
            dirtyObjects_.Remove(obj);
            obj.dirty_ = false;

            // special case: the node is root
            if (obj.broadphaseNode_ == root_)
            {
                obj.broadphaseNode_ = null;
                root_ = null;
                return;
            }

            // special case: the node is marked for removal
            if (obj.broadphaseNode_.parent_ == null)
            {
                obj.broadphaseNode_ = null;
                return;
            }

            // The leaf's parent is an inner node with exactly two children. It is dropped, and the
            // sibling takes its place under the grandparent. The ancestors' bounds are left as
            // they are; they still enclose everything below, just not tightly.
            CollisionTreeNode<ObjectType> pnode;
            CollisionTreeNode<ObjectType> gpnode = obj.broadphaseNode_.parent_;
            CollisionTreeNode<ObjectType> ggpnode = gpnode.parent_;

            // the parent node gets removed, so grab the other child of the parent
            if (gpnode.child1_ == obj.broadphaseNode_)
            {
                pnode = gpnode.child2_;
            }
            else
            {
                pnode = gpnode.child1_;
            }

            // fix the parent pointer of the basic node
            pnode.parent_ = ggpnode;

            // fix the child pointer
            if (ggpnode != null)
            {
                if (ggpnode.child1_ == gpnode)
                {
                    ggpnode.child1_ = pnode;
                }
                else
                {
                    ggpnode.child2_ = pnode;
                }
            }
            else
            {
                root_ = pnode;
            }

            // remove the object
            obj.broadphaseNode_ = null;

            // remove all collisions with that object
            if (collidesWithSelf_)
            {
                int count = collisions_.Count;
                // Swap-with-last removal: the last pair moves into slot i and i is not advanced,
                // so the moved pair is checked too. For example, pairs [A-B, C-D, A-E] with A
                // removed end as [C-D].
                for (int i = 0; i < count; )
                {
                    CollisionPair<ObjectType, ObjectType> pair = collisions_[i];
                    if (pair.f_ == obj || pair.s_ == obj)
                    {
                        count -= 1;
                        pair = collisions_[count];
                        collisions_[i] = pair;
                        collisions_.RemoveAt(count);
                    }
                    else
                    {
                        i += 1;
                    }
                }
            }
        }

        public override bool hasCollision(CollisionShape query)
        {
            // Re-inserts moved objects first, so the answer reflects current positions.
            updateBroadphase();
            if (root_ == null)
            {
                return false;
            }

            openNodes_.Push(root_);
            while (openNodes_.Count > 0)
            {
                // get the next to be analyzed node
                CollisionTreeNode<ObjectType> node = openNodes_.Pop();

                // check if the node is a leaf
                if (node.isLeaf_)
                {
                    // Only leaves run the exact shape test. Inner nodes are pruned by their
                    // bounding circle alone.
                    bool collides = query.collidesWith(node.object_.shape_);
                    if (collides)
                    {
                        // quick exit
                        openNodes_.Clear();
                        return true;
                    }
                }
                else
                {
                    // calculate the distance to the first child
                    float z = query.r_ + node.child1_.r_;
                    z *= z;
                    float x = query.pos_.x - node.child1_.pos_.x;
                    float y = query.pos_.y - node.child1_.pos_.y;
                    float len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child1_);
                    }

                    // calculate the distance to the second child
                    z = query.r_ + node.child2_.r_;
                    z *= z;
                    x = query.pos_.x - node.child2_.pos_.x;
                    y = query.pos_.y - node.child2_.pos_.y;
                    len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child2_);
                    }
                }
            }
            return false;
        }

        public override void onCollisions(CollisionShape query, Action<ObjectType> callback)
        {
            updateBroadphase();
            if (root_ == null)
            {
                return;
            }

            openNodes_.Push(root_);
            while (openNodes_.Count > 0)
            {
                // get the next to be analyzed node
                CollisionTreeNode<ObjectType> node = openNodes_.Pop();

                // check if the node is a leaf
                if (node.isLeaf_)
                {
                    // call callback
                    bool collides = query.collidesWith(node.object_.shape_);
                    if (collides)
                    {
                        // Hits are reported in stack order, which is not spatial or insertion
                        // order.
                        callback(node.object_);
                    }
                }
                else
                {
                    // calculate the distance to the first child
                    float z = query.r_ + node.child1_.r_;
                    z *= z;
                    float x = query.pos_.x - node.child1_.pos_.x;
                    float y = query.pos_.y - node.child1_.pos_.y;
                    float len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child1_);
                    }

                    // calculate the distance to the second child
                    z = query.r_ + node.child2_.r_;
                    z *= z;
                    x = query.pos_.x - node.child2_.pos_.x;
                    y = query.pos_.y - node.child2_.pos_.y;
                    len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child2_);
                    }
                }
            }
        }

        public override void onCollisionsSelf(Action<ObjectType, ObjectType> callback)
        {
            if (collidesWithSelf_)
            {
                updateBroadphase();
                // The count is read once before the loop, so it does not follow any change to the
                // list made inside the callback.
                for (int i = collisions_.Count, j = 0; j < i; ++j)
                {
                    // call callback
                    CollisionPair<ObjectType, ObjectType> pair = collisions_[j];
                    callback(pair.f_, pair.s_);
                }
            }
        }

        /// <summary>
        /// Does not call updateBroadphase. updateBroadphase itself calls it while objects are still
        /// detached, so it must work on a tree that is partly rebuilt.
        /// </summary>
        internal override void onCollisionsWithObjectInternal<OtherType>(OtherType rhsObj, Action<ObjectType, OtherType> callback)
        {
            if (root_ == null)
            {
                return;
            }

            openNodes_.Push(root_);
            while (openNodes_.Count > 0)
            {
                // get the next to be analyzed node
                CollisionTreeNode<ObjectType> node = openNodes_.Pop();

                // check if the node is a leaf
                if (node.isLeaf_)
                {
                    bool collides = rhsObj.shape_.collidesWith(node.object_.shape_);
                    if (collides)
                    {
                        callback(node.object_, rhsObj);
                    }
                }
                else
                {
                    // calculate the distance to the first child
                    float z = rhsObj.shape_.r_ + node.child1_.r_;
                    z *= z;
                    float x = rhsObj.shape_.pos_.x - node.child1_.pos_.x;
                    float y = rhsObj.shape_.pos_.y - node.child1_.pos_.y;
                    float len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child1_);
                    }

                    // calculate the distance to the second child
                    z = rhsObj.shape_.r_ + node.child2_.r_;
                    z *= z;
                    x = rhsObj.shape_.pos_.x - node.child2_.pos_.x;
                    y = rhsObj.shape_.pos_.y - node.child2_.pos_.y;
                    len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child2_);
                    }
                }
            }
        }

        /// <summary>
        /// Same traversal as the method above, with the arguments passed to the callback in the
        /// other order. It also does not refresh the tree.
        /// </summary>
        internal override void onCollisionsWithObjectInternalReversed<OtherType>(OtherType lhsObj, Action<OtherType, ObjectType> callback)
        {
            if (root_ == null)
            {
                return;
            }

            openNodes_.Push(root_);
            while (openNodes_.Count > 0)
            {
                // get the next to be analyzed node
                CollisionTreeNode<ObjectType> node = openNodes_.Pop();

                // check if the node is a leaf
                if (node.isLeaf_)
                {
                    // call callback
                    bool collides = lhsObj.shape_.collidesWith(node.object_.shape_);
                    if (collides)
                    {
                        callback(lhsObj, node.object_);
                    }
                }
                else
                {
                    // calculate the distance to the first child
                    float z = lhsObj.shape_.r_ + node.child1_.r_;
                    z *= z;
                    float x = lhsObj.shape_.pos_.x - node.child1_.pos_.x;
                    float y = lhsObj.shape_.pos_.y - node.child1_.pos_.y;
                    float len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child1_);
                    }

                    // calculate the distance to the second child
                    z = lhsObj.shape_.r_ + node.child2_.r_;
                    z *= z;
                    x = lhsObj.shape_.pos_.x - node.child2_.pos_.x;
                    y = lhsObj.shape_.pos_.y - node.child2_.pos_.y;
                    len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child2_);
                    }
                }
            }
        }

        /// <summary>
        /// A callback returning false stops the search. The break leaves nodes on the shared stack,
        /// so the Clear after the loop is required.
        /// </summary>
        public override void onCondCollisions(CollisionShape query, Func<ObjectType, bool> callback)
        {
            updateBroadphase();
            if (root_ == null)
            {
                return;
            }

            openNodes_.Push(root_);
            while (openNodes_.Count > 0)
            {
                // get the next to be analyzed node
                CollisionTreeNode<ObjectType> node = openNodes_.Pop();

                // check if the node is a leaf
                if (node.isLeaf_)
                {
                    bool collides = query.collidesWith(node.object_.shape_);
                    if (collides)
                    {
                        // call callback
                        bool cont = callback(node.object_);
                        if (!cont)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // calculate the distance to the first child
                    float z = query.r_ + node.child1_.r_;
                    z *= z;
                    float x = query.pos_.x - node.child1_.pos_.x;
                    float y = query.pos_.y - node.child1_.pos_.y;
                    float len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child1_);
                    }

                    // calculate the distance to the second child
                    z = query.r_ + node.child2_.r_;
                    z *= z;
                    x = query.pos_.x - node.child2_.pos_.x;
                    y = query.pos_.y - node.child2_.pos_.y;
                    len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child2_);
                    }
                }
            }

            openNodes_.Clear();
        }

        public override void onCondCollisionsSelf(Func<ObjectType, ObjectType, bool> callback)
        {
            if (collidesWithSelf_)
            {
                updateBroadphase();
                for (int i = collisions_.Count, j = 0; j < i; ++j)
                {
                    // call callback
                    CollisionPair<ObjectType, ObjectType> pair = collisions_[j];
                    bool cont = callback(pair.f_, pair.s_);
                    if (!cont)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the callback asked to stop, so a caller can stop its own outer
        /// loop too. An empty tree counts as a completed search.
        /// </summary>
        internal override bool onCondCollisionsWithObjectInternal<OtherType>(OtherType rhsObj, Func<ObjectType, OtherType, bool> callback)
        {
            if (root_ == null)
            {
                return true;
            }

            openNodes_.Push(root_);
            while (openNodes_.Count > 0)
            {
                // get the next to be analyzed node
                CollisionTreeNode<ObjectType> node = openNodes_.Pop();

                // check if the node is a leaf
                if (node.isLeaf_)
                {
                    bool collides = rhsObj.shape_.collidesWith(node.object_.shape_);
                    if (collides)
                    {
                        // call callback
                        bool cont = callback(node.object_, rhsObj);
                        if (!cont)
                        {
                            // quick exit
                            openNodes_.Clear();
                            return false;
                        }
                    }
                }
                else
                {
                    // calculate the distance to the first child
                    float z = rhsObj.shape_.r_ + node.child1_.r_;
                    z *= z;
                    float x = rhsObj.shape_.pos_.x - node.child1_.pos_.x;
                    float y = rhsObj.shape_.pos_.y - node.child1_.pos_.y;
                    float len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child1_);
                    }

                    // calculate the distance to the second child
                    z = rhsObj.shape_.r_ + node.child2_.r_;
                    z *= z;
                    x = rhsObj.shape_.pos_.x - node.child2_.pos_.x;
                    y = rhsObj.shape_.pos_.y - node.child2_.pos_.y;
                    len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child2_);
                    }
                }
            }

            return true;
        }

        internal override bool onCondCollisionsWithObjectInternalReversed<OtherType>(OtherType lhsObj, Func<OtherType, ObjectType, bool> callback)
        {
            if (root_ == null)
            {
                return true;
            }

            openNodes_.Push(root_);
            while (openNodes_.Count > 0)
            {
                // get the next to be analyzed node
                CollisionTreeNode<ObjectType> node = openNodes_.Pop();

                // check if the node is a leaf
                if (node.isLeaf_)
                {
                    bool collides = lhsObj.shape_.collidesWith(node.object_.shape_);
                    if (collides)
                    {
                        // call callback
                        bool cont = callback(lhsObj, node.object_);
                        if (!cont)
                        {
                            // quick exit
                            openNodes_.Clear();
                            return false;
                        }
                    }
                }
                else
                {
                    // calculate the distance to the first child
                    float z = lhsObj.shape_.r_ + node.child1_.r_;
                    z *= z;
                    float x = lhsObj.shape_.pos_.x - node.child1_.pos_.x;
                    float y = lhsObj.shape_.pos_.y - node.child1_.pos_.y;
                    float len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child1_);
                    }

                    // calculate the distance to the second child
                    z = lhsObj.shape_.r_ + node.child2_.r_;
                    z *= z;
                    x = lhsObj.shape_.pos_.x - node.child2_.pos_.x;
                    y = lhsObj.shape_.pos_.y - node.child2_.pos_.y;
                    len = x * x + y * y;

                    // visit the child only when it overlaps
                    if (len < z)
                    {
                        openNodes_.Push(node.child2_);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Order matters. Stale pairs are dropped while dirty_ flags are still set, then every
        /// dirty leaf is detached and refreshed, and then the leaves are re-inserted one at a time.
        /// </summary>
        internal override void updateBroadphase()
        {
            // update the tree when necessary
            if (dirtyObjects_.Count != 0)
            {
                // A snapshot of the set gives indexed access. The order is the set's enumeration
                // order, not a sort.
                List<ObjectType> sortedDirties = new List<ObjectType>(dirtyObjects_);

                // remove all collisions with dirty objects
                int i;
                if (collidesWithSelf_)
                {
                    i = 0;
                    int count = collisions_.Count;
                    while (i < count)
                    {
                        CollisionPair<ObjectType, ObjectType> p = collisions_[i];
                        // Relies on dirty_ being set on moved objects. cleanObject clears the
                        // flag, so this pass must run before the detach loop below.
                        if (p.f_.dirty_ || p.s_.dirty_)
                        {
                            collisions_.RemoveAtWithLastSwap(i);
                            --count;
                        }
                        else
                        {
                            ++i;
                        }
                    }
                }

                // handle all dirty objects
                int j = sortedDirties.Count;
                // Every dirty leaf is detached before any is re-inserted, so no insertion can
                // descend into a leaf that is about to move.
                for (i = 0; i < j; ++i)
                {
                    ObjectType obj = sortedDirties[i];
                    cleanObject(obj);
                }

                // create the tree when necessary
                i = 0;
                // When the tree was emptied, for example because the only leaf was dirty, the
                // first dirty leaf becomes the root on its own and i skips it.
                if (root_ == null)
                {
                    // use the first dirty object as the root then and create the tree
                    ObjectType obj = sortedDirties[0];
                    ++i;
                    root_ = obj.broadphaseNode_;
                }

                // update all object properties and add collisions
                if (collidesWithSelf_)
                {
                    for (; i < j; ++i)
                    {
                        ObjectType cobj = sortedDirties[i];
                        // Queried before its own insertion, so the object never pairs with itself.
                        // Each dirty object finds the dirty objects inserted before it, so a pair
                        // of two moved objects is recorded once, and pairs against the detached
                        // ones are found later from their side.
                        onCollisionsWithObjectInternal(cobj, addCollisions);

                        CollisionTreeNode<ObjectType> node = root_; // start at the root
                        while (!node.isLeaf_)
                        {
                            // descend the tree, find a leaf node where to insert the object
                            float dx = node.child1_.pos_.x - cobj.shape_.pos_.x;
                            float dy = node.child1_.pos_.y - cobj.shape_.pos_.y;
                            float d1 = dx * dx + dy * dy;

                            dx = node.child2_.pos_.x - cobj.shape_.pos_.x;
                            dy = node.child2_.pos_.y - cobj.shape_.pos_.y;
                            float d2 = dx * dx + dy * dy;

                            // decide which child to take
                            if (d1 < d2)
                            {
                                node = node.child1_;
                            }
                            else
                            {
                                node = node.child2_;
                            }
                        }

                        // create a new branch
                        createBranch(node, cobj.broadphaseNode_);
                    }
                }
                else
                {
                    // simplified version:
                    // does not check against other objects!
                    // does not create any new collisions!
                    for (; i < j; ++i)
                    {
                        ObjectType cobj = sortedDirties[i];
                        CollisionTreeNode<ObjectType> node = root_; // start at the root
                        while (!node.isLeaf_)
                        {
                            // descend the tree, find a leaf node where to insert the object
                            float dx = node.child1_.pos_.x - cobj.shape_.pos_.x;
                            float dy = node.child1_.pos_.y - cobj.shape_.pos_.y;
                            float d1 = dx * dx + dy * dy;

                            dx = node.child2_.pos_.x - cobj.shape_.pos_.x;
                            dy = node.child2_.pos_.y - cobj.shape_.pos_.y;
                            float d2 = dx * dx + dy * dy;

                            // decide which child to take
                            if (d1 < d2)
                            {
                                node = node.child1_;
                            }
                            else
                            {
                                node = node.child2_;
                            }
                        }

                        // create a new branch
                        createBranch(node, cobj.broadphaseNode_);
                    }
                }

                // clear all cached objects
                dirtyObjects_.Clear();
            }
        }

        /// <summary>
        /// Adds to the set only; the dirty_ flag is not set here.
        /// </summary>
        internal override void dirty(CollidableObject<ObjectType> obj)
        {
            dirtyObjects_.Add((ObjectType)obj);
        }

        /// <summary>
        /// Puts a new inner node where existingNode was, with existingNode as child1 and newNode as
        /// child2, then grows the ancestors' bounds.
        /// </summary>
        private void createBranch(CollisionTreeNode<ObjectType> existingNode, CollisionTreeNode<ObjectType> newNode)
        {
            CollisionTreeNode<ObjectType> parent = new CollisionTreeNode<ObjectType>();

            parent.parent_ = existingNode.parent_;
            parent.child1_ = existingNode;
            parent.child2_ = newNode;
            parent.child1_.parent_ = parent;
            parent.child2_.parent_ = parent;
            parent.updateBounds();

            if (parent.parent_ == null)
            {
                // the new parent node is the root
                root_ = parent;
            }
            else
            {
                // adjust the node link
                if (parent.parent_.child1_ == existingNode)
                {
                    parent.parent_.child1_ = parent;
                }
                else
                {
                    parent.parent_.child2_ = parent;
                }

                // walk up the path and adjust all bounds
                CollisionTreeNode<ObjectType> node1 = parent.parent_;
                CollisionTreeNode<ObjectType> node2 = parent;
                while (node1 != null)
                {
                    // A parent smaller than the child can never contain it, so it is always
                    // recomputed.
                    float dr = node1.r_ - node2.r_;
                    if (dr < 0)
                    {
                        // update the bounds and continue
                        node1.updateBounds();
                        node2 = node1;
                        node1 = node1.parent_;
                    }
                    else
                    {
                        // check if the new node is inside the node bounds
                        float x = node1.pos_.x - node2.pos_.x;
                        float y = node1.pos_.y - node2.pos_.y;
                        float len = x * x + y * y;
                        if (len < dr * dr)
                        {
                            // the new size is even smaller, we are done
                            break;
                        }
                        else
                        {
                            // update the bounds and continue
                            node1.updateBounds();
                            node2 = node1;
                            node1 = node1.parent_;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the shape's current position and radius into the leaf and unlinks the leaf from
        /// the tree. A null parent_ afterwards marks it as detached.
        /// </summary>
        private void cleanObject(ObjectType obj)
        {
            obj.dirty_ = false;

            // copy object properties
            obj.broadphaseNode_.pos_.x = obj.shape_.pos_.x;
            obj.broadphaseNode_.pos_.y = obj.shape_.pos_.y;
            obj.broadphaseNode_.r_ = obj.shape_.r_;

            // special case: the node is root
            if (obj.broadphaseNode_ == root_)
            {
                root_ = null;
                return;
            }

            // special case: the node is marked for removal
            if (obj.broadphaseNode_.parent_ == null)
            {
                return;
            }

            CollisionTreeNode<ObjectType> pnode;
            CollisionTreeNode<ObjectType> gpnode = obj.broadphaseNode_.parent_;
            CollisionTreeNode<ObjectType> ggpnode = gpnode.parent_;

            // the parent node gets removed, so grab the other child of the parent
            if (gpnode.child1_ == obj.broadphaseNode_)
            {
                pnode = gpnode.child2_;
            }
            else
            {
                pnode = gpnode.child1_;
            }

            // fix the parent pointer of the basic node
            pnode.parent_ = ggpnode;

            // fix the child pointer
            if (ggpnode != null)
            {
                if (ggpnode.child1_ == gpnode)
                {
                    ggpnode.child1_ = pnode;
                }
                else
                {
                    ggpnode.child2_ = pnode;
                }
            }
            else
            {
                root_ = pnode;
            }

            // remove the object from the tree
            obj.broadphaseNode_.parent_ = null;
        }

        /// <summary>
        /// Used as the callback from onCollisionsWithObjectInternal. lhs is the tree's object and
        /// rhs is the object being inserted.
        /// </summary>
        private void addCollisions(ObjectType lhs, ObjectType rhs)
        {
            CollisionPair<ObjectType, ObjectType> p = new CollisionPair<ObjectType, ObjectType>(lhs, rhs);
            collisions_.Add(p);
        }

        public void checkTreeValidity()
        {
            Stack<CollisionTreeNode<ObjectType>> nodes = new Stack<CollisionTreeNode<ObjectType>>();
            if (root_ == null)
            {
                return;
            }

            nodes.Push(root_);
            while (nodes.Count > 0)
            {
                CollisionTreeNode<ObjectType> node = nodes.Pop();
                if (node.isLeaf_)
                {
                    if (node.parent_ == null && node != root_)
                    {
                    }

                    if (node.pos_ == node.object_.shape_.pos_ && node.r_ != node.object_.shape_.r_)
                    {
                    }

                    if (node.child1_ == null && node.child2_ != null)
                    {
                    }
                }
                else
                {
                    nodes.Push(node.child1_);
                    nodes.Push(node.child2_);

                    if (node.parent_ == null && node != root_)
                    {
                    }

                    if (node.contains(node.child1_) && !node.contains(node.child2_))
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// A leaf carries object_ and copies of its shape bounds. An inner node carries two children
    /// and a circle enclosing both.
    /// </summary>
    internal class CollisionTreeNode<ObjectType> where ObjectType : CollidableObject<ObjectType>
    {
        // data
        internal float r_;
        internal UnityEngine.Vector2 pos_ = new UnityEngine.Vector2();
        internal CollisionTreeNode<ObjectType> parent_;
        internal CollisionTreeNode<ObjectType> child1_;
        internal CollisionTreeNode<ObjectType> child2_;
        internal bool isLeaf_;
        internal ObjectType object_;

        // methods
        internal CollisionTreeNode()
        {
            isLeaf_ = false;
        }

        internal CollisionTreeNode(ObjectType obj)
        {
            object_ = obj;
            isLeaf_ = true;
        }

        /// <summary>
        /// True when circle o lies strictly inside this circle: the center distance plus o.r_ must
        /// be less than r_. Equal radii therefore never count as contained.
        /// </summary>
        internal bool contains(CollisionTreeNode<ObjectType> o)
        {
            float dr = r_ - o.r_;
            if (dr < 0.0f)
            {
                // quick exit, we clearly do not contain the other sphere
                return false;
            }

            float x = pos_.x - o.pos_.x;
            float y = pos_.y - o.pos_.y;
            float len = x * x + y * y;
            return (len < dr * dr);
        }

        /// <summary>
        /// The center is the midpoint of the child centers. The radius is half of |dx| + |dy|,
        /// which is never less than half the straight distance, plus the larger child radius, so
        /// both children always fit. For example, children at (4,0) with r 1 and (0,2) with r 3
        /// give center (2,1) and r 2 + 1 + 3 = 6.
        /// </summary>
        internal void updateBounds()
        {
            r_ = (child1_.pos_.x - child2_.pos_.x) * 0.5f;
            // Uses the signed half-difference before it is made positive, so that child2 + half
            // lands on the midpoint.
            pos_.x = child2_.pos_.x + r_;
            if (r_ < 0.0f)
            {
                r_ = -r_;
            }

            float y = (child1_.pos_.y - child2_.pos_.y) * 0.5f;
            pos_.y = child2_.pos_.y + y;
            if (y < 0.0f)
            {
                r_ -= y;
            }
            else
            {
                r_ += y;
            }

            if (child1_.r_ > child2_.r_)
            {
                r_ += child1_.r_;
            }
            else
            {
                r_ += child2_.r_;
            }
        }

        /// <summary>
        /// Copies the shape's center and radius into a leaf.
        /// </summary>
        internal void updateLeafBounds()
        {
            pos_ = object_.shape_.pos_;
            r_ = object_.shape_.r_;
        }
    }
}
