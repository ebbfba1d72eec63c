/*
 * Defines the teams as enum-like instances, each with an unsigned bit flag of 1 << its value, so
 * sets of teams can be held as masks.
 */
using Util;

namespace Game
{
    public class Team : CustomEnum<Team>
    {
        public static readonly Team ALLY = new Team("Ally");
        public static readonly Team ENEMY = new Team("Enemy");
        public static readonly Team METEOR = new Team("Meteor");

        public readonly uint flag_;
        public Team(string name)
            : base(name)
        {
            flag_ = 1u << val_;
        }
    }
}
