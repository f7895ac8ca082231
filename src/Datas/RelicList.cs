/*
 * A ScriptableObject asset of relics. GetRelic returns the first relic whose ID matches and throws
 * if none does.
 */
using System.Collections.Generic;
using UnityEngine;


    public class RelicList : ScriptableObject
    {
        public List<Relic> RList = new List<Relic>();

        public Relic GetRelic (int ID)
        {
            foreach(Relic r in RList)
            {
                if (r.ID == ID) return r;
            }
            throw new System.Exception("找不到该ID的遗器："+ ID);
        }

    }
