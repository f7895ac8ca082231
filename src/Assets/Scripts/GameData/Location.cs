/*
 * Integer grid coordinate with value semantics: equality operators and Equals compare x and y, the
 * hash combines them, and + and - work per component.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace GameData
{
    [Serializable]
    public class Location
    {
        
        public int x;
        public int y;

        /// <summary>
        /// The default coordinate is (0, 1), not (0, 0).
        /// </summary>
        public Location()
        {
            this.x = 0;
            this.y = 1;
        }

        public Location(int N, int L)
        {
            this.x = N;
            this.y = L;
        }

        public Location(Location location)
        {
            x = location.x;
            y = location.y;
        }

        public static bool operator ==(Location a, Location b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Location a, Location b)
        {
            return a.x != b.x || a.y != b.y;
        }
        public static Location operator -(Location a, Location b)
        {
            return new Location(a.x - b.x, a.y - b.y);
        }
        public static Location operator +(Location a, Location b)
        {
            return new Location(a.x + b.x, a.y + b.y);
        }    

        public override bool Equals(object obj)
        {
            // Non-Location objects, including null, compare unequal.
            return obj is Location B && Equals(B);
        }

        public override int GetHashCode()
        {

            // Example: (2, 3) hashes to 65. Distinct points can collide, e.g. (0, 31) and (1, 0)
            // both give 31.
            return x * 31 + y;
        }

        public bool Equals(Location B)
        {
            if (x == B.x && y == B.y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns rows 1 to 3 in column x, e.g. x = 4 gives (4,1), (4,2), (4,3).
        /// </summary>
        public List<Location> GetLineLocation()   // 获取几号列的坐标
        {
            List<Location> temp = new List<Location>();
            for (int i = 1; i <= 3; i++)
            {
                temp.Add(new Location(x, i));
            }
            return temp;
        }
    }
}
