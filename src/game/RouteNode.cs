/*
 * Holds one grid cell's search state: accumulated and heuristic costs, its coordinates, the cell
 * it was reached from, and bit flags.
 */
using System;
using UnityEngine;
namespace game
{
    public class RouteNode
    {
        /// <summary>
        /// Each flag is a distinct power of two, so several can be combined in flag_.
        /// </summary>
        public const SByte FLAG_FIX = 1;
        public const SByte FLAG_QUEUE = 2;
        public const SByte FLAG_GOAL = 4;
        public const SByte FLAG_LAST_GOAL = 8;
        public const SByte FLAG_NEIGHBOR = 16;
        public Int32 cost_;
        public Int32 hcost_;
        public SByte x_;
        public SByte y_;
        public SByte fromX_;
        public SByte fromY_;
        public SByte flag_;

        public RouteNode() { }
        public RouteNode(Int32 x, Int32 y)
        {
            cost_ = Int32.MaxValue;
            hcost_ = Int32.MaxValue;
            // The cast keeps only the low byte, so coordinates outside -128..127 wrap; 200 becomes
            // -56.
            x_ = (SByte) x;
            y_ = (SByte) y;
            fromX_ = -1;
            fromY_ = -1;
            flag_ = 0;
        }
    }
}
