/*
 * Places a set of stat alterations in the collision world as a shaped area carrying a team bit
 * mask and a global flag. Alterations passed to the constructor are cloned one by one, and team
 * lists from the loader are folded into the mask. Descriptions are gathered from every alteration
 * in list order. free unregisters from mgr_ when it is set, then releases the collision base and
 * clears the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Collision;
using Loading;
using Util;
using Math;

namespace Game
{

public class StatAlterer : CollidableObject<StatAlterer>, ICloneable, IFreeable
{
  internal bool isGlobal_;
  internal uint teams_;
  internal StatMgr mgr_;
  internal List<StatAlteration> statAlterations_;

  private StatAlterer() : base(CollisionPoint.ZERO) {}
  public StatAlterer(CollisionShape shape, uint teamFlags, bool isGlobal,
                     params StatAlteration[] alterations) : base(shape)
  {
    teams_ = teamFlags;
    isGlobal_ = isGlobal;
    statAlterations_ = new List<StatAlteration>();
    int alterCount = alterations.Length;
    for(int i = 0 ; i < alterCount; ++i)
    {
      StatAlteration alter = alterations[i].Clone() as StatAlteration;
      statAlterations_.Add(alter);
    }
  }

  public StatAlterer(StatAlterer o) : base(o)
  {
    mgr_ = o.mgr_;
    isGlobal_ = o.isGlobal_;
    teams_ = o.teams_;
    statAlterations_ = o.statAlterations_.Clone() as List<StatAlteration>;
  }

  private static List<Loadable> GetLoadableParams()
  {
    List<Loadable> param = CollidableObject<StatAlterer>.GetLoadableParams();
    param.Add(LoadableBool.CreateInstance("IsGlobal", false, LoadableUtil.SetVarByNameCallback<StatAlterer, bool>("isGlobal_")));
    // Teams default to the enemy team and go through SetTeams rather than a field setter, because
    // the list has to become a bit mask.
    param.Add(LoadableList.CreateInstance<Team>("Teams", ListUtil.Create(Team.ENEMY), SetTeams));
    param.Add(LoadableList.CreateInstance<StatAlteration>("StatAlterations", null, LoadableUtil.SetVarByNameCallback<StatAlterer, List<StatAlteration>>("statAlterations_")));
    return param;
  }

  private static void SetTeams(object target, List<Team> val)
  {
    StatAlterer o = target as StatAlterer;
    // The mask is rebuilt from zero, so an empty list leaves no team bits set. For example, teams
    // with flags 1 and 4 give 5.
    o.teams_ = 0;
    foreach(Team team in val)
    {
      o.teams_ |= team.flag_;
    }
  }

  public List<Description> getDescriptions()
  {
    List<Description> descs = new List<Description>();
    // Entries follow the order of statAlterations_; each alteration may add zero, one or two
    // entries.
    int count = statAlterations_.Count;
    for(int i = 0 ; i < count ; ++i)
    {
      StatAlteration stat = statAlterations_[i];
      descs.AddRange(stat.getDescriptions());
    }
    return descs;
  }

  public object Clone()
  {
    StatAlterer o = new StatAlterer(this);
    return o;
  }

  public override void free()
  {
    // Unregisters first, and clears mgr_ so a second free doesn't remove it again.
    if(mgr_ != null)
    {
      mgr_.removeStatAlterer(this);
      mgr_ = null;
    }
    base.free();
    statAlterations_.Clear();
  }

}

}
