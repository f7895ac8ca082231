/*
 * Holds the serializable list of levels and picks a level from it, either by exact ID or at random
 * from one difficulty while skipping IDs already cleared. Each Level pairs the player's start
 * Location with monsters, and each monster is an ID plus a Location. When a lookup finds nothing,
 * it logs an error and returns a blank Level instead of null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace GameData
{
    [Serializable]
    public class LevelDataList
    {
        public  List<Level> levels = new List<Level>();

        /// <summary>
        /// Scans the list in order and returns the first level whose LevelID matches, so any later
        /// duplicate is never returned.
        /// </summary>
        public Level GetLevel (int ID)
        {
            foreach(Level l in levels)
            {
                if (l.LevelID == ID)
                    return l;
            }
            Debug.LogError("找不到对应的关卡：" + ID);
            return new Level();
        }
        
        //从特定的difficutly难度池从抽取一个关卡,不包括已经消耗的关卡ID
        public Level GetLevelByDifficutly(int Diff,List<int> ClearLevelID)
        {
            // Candidates are levels of exactly this difficulty whose ID is not in ClearLevelID. An
            // empty ClearLevelID keeps the whole pool.
            List<Level> levelList = new List<Level>();
            foreach(Level l in levels)
            {
                if(l.Difficutly == Diff)
                {
                    bool add = true;
                    foreach (int i in ClearLevelID)
                    {
                        if(i == l.LevelID)
                        {
                            add = false;
                            break;
                        }                    
                    }
                    if(add)
                        levelList.Add(l);
                }
                
            }
            foreach (int i in ClearLevelID)
            {
                foreach(Level l in levelList)
                {
                    if(i == l.LevelID)
                    {
                        levelList.Remove(l);
                    }
                }
            }

            if(levelList.Count >0)
            {
            // Unity's integer Random.Range excludes the upper bound, so every candidate has an
            // equal chance. With 4 candidates, the index is 0 to 3.
            return levelList[UnityEngine.Random.Range(0, levelList.Count)];
            }
            Debug.LogError("该难度的关卡不存在或者已消耗光了："+ Diff);
            return new Level();
        }
        

    }


    public class Level
    {
        public int LevelID;
        public int Difficutly;
        public Location PlayerLocation;
        public List<LevelMonster> MonsterSet = new List<LevelMonster>();
    }

    public class LevelMonster
    {
        public int MonsterID;
        public Location location;

        public LevelMonster()
        {

        }
        public LevelMonster(int Id,Location loc)
        {
            MonsterID = Id;
            location = loc;
        }
    }
}
