/*
 * Holds enemy character data and chooses which group of skills the enemy uses each turn.
 * ActionList is a list of skill-ID groups. GetThisTurnAction picks one group index from
 * ActionStrategy and AIParam, turns each ID into a Skill through SkillManager.GetSkill, binds this
 * monster as caster and lets each skill pick its target. The result fills ThisTurnAction, which
 * SkillManager shows and executes. ActionsDone records used indices so the random strategy avoids
 * repeats until it is reset. The static Get* methods parse table text into these fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GameData
{
    [Serializable]
    public class Monster : Character
    {
        /// <summary>
        /// 怪物等级
        /// </summary>
        public MonsterIntensity Intensity;

        /// <summary>
        /// 出招策略
        /// </summary>
        public ActionAI ActionStrategy;

        /// <summary>
        /// 各个策略对应的参数
        /// </summary>
        public int[] AIParam;

        /// <summary>
        /// 出招列表
        /// </summary>
        public List<int[]> ActionList = new List<int[]>();

        /// <summary>
        /// 当回合出招列表
        /// </summary>
        public List<Skill> ThisTurnAction = new List<Skill>();

        /// <summary>
        /// 随机AI判别
        /// </summary>
        private List<int> ActionsDone = new List<int>();

        /// <summary>
        /// 预备要使用的技能（显示意图）
        /// </summary>
        public Skill NextSkill;


        public Monster()
        {
            Chara_Type = Chara_Type.Monsters;
            Chara_Camp = Chara_Camp.Enermy;
        }

        public Monster(Monster A) 
        {
            // Every public field is assigned from the template, so ActionList, AIParam and
            // ThisTurnAction refer to the template's objects; the private ActionsDone is not
            // returned by GetFields and keeps its own new list.
            FieldInfo[] fields = GetType().GetFields();

            foreach (FieldInfo f in fields)
            {
                f.SetValue(this, f.GetValue(A));
            }
            Chara_Camp = Chara_Camp.Enermy;
            Chara_Type = Chara_Type.Monsters;
        }

        /// <summary>
        /// 根据出招策略获取出招列表获取这轮出招列表
        /// </summary>
        public void GetThisTurnAction()
        {
            ThisTurnAction = new List<Skill>();
            int ActionID = 0;
            switch (ActionStrategy)
            {
                case ActionAI.Polling:
                    // Polling walks ActionList by turn number, with AIParam[0] as a starting
                    // offset. Example: nTurn 3, AIParam[0] 1 and three groups give (2 + 1) % 3 =
                    // 0, the first group.
                    ActionID = BattleManager.INSTANCE.nTurn-1;
                    if (AIParam.Length > 0)
                    {
                        ActionID += AIParam[0];
                    }

                    ActionID %= ActionList.Count;
                    break;
                case ActionAI.Randing:
                    // Random picks among group indices not yet in ActionsDone; ActionsDone is
                    // cleared once it holds as many entries as there are groups, so with this
                    // strategy alone each group comes up once per cycle.
                    List<int> useAbles = new List<int>();
                    for (int i=0; i < ActionList.Count; i++)
                    {
                        useAbles.Add(i);
                    }

                    foreach (int i in ActionsDone)
                    {
                        useAbles.Remove(i);
                    }


                    ActionID = useAbles[UnityEngine.Random.Range(0, useAbles.Count)];
                    break;
                case ActionAI.Depending:
                    // Depending counts how many AIParam thresholds the distance to the nearest
                    // other-camp character exceeds and uses that count as the group index.
                    // Example: AIParam {1, 3} and distance 2 give index 1; with no such character
                    // the distance is 99, which exceeds every threshold below 99.
                    int DistanceFromNearestEnemy = GetNearestEnemyDistance();
                    if (AIParam.Length > 0)
                    {
                        foreach(int a in AIParam)
                        {
                            if(DistanceFromNearestEnemy > a)
                            {
                                ActionID++;
                            }
                        }
                    }

                    break;
                // The Script strategy leaves ActionID at 0, so the first group is used.
                case ActionAI.Script:
                  
                    break;
            }
            // GetSkill returns a new copy for each ID, so setting Caster and calling GetTarget
            // affects only this turn's instance.
            foreach (int skillID in ActionList[ActionID])
            {
                Skill myskill = SkillManager.GetSkill(skillID);

                ThisTurnAction.Add(myskill);
                myskill.Caster = this;
                myskill.GetTarget();
            }
            ActionsDone.Add(ActionID);
            if(ActionsDone.Count == ActionList.Count)
            {
                ActionsDone = new List<int>(); 
            }
        }
        private int GetNearestEnemyDistance() 
        {
            // 99 is returned when no character of another camp is in T_CharaList; distances are
            // measured between the hex grids found at the two B_location values.
            int Nearest = 99;

            foreach (Transform T_Character in BattleManager.INSTANCE.T_CharaList)
            {
                Character A_Character = T_Character.GetComponent<CharacterInstance>().Me;
                if (A_Character.Chara_Camp != Chara_Camp)
                {
                   int nDistance = HexManager.INSTANCE.Find(B_location).GetDistance(HexManager.INSTANCE.Find(A_Character.B_location));
                    if (nDistance < Nearest)
                    {
                        Nearest = nDistance;
                    }
                }
            }

            return Nearest;
        }
        private int GetAIScript(int ScriptID) 
        {
            switch (ScriptID)
            {
                case 1018:
                    foreach (Transform T_Character in BattleManager.INSTANCE.T_CharaList)
                    {
                        Character A_Character = T_Character.GetComponent<CharacterInstance>().Me;
                        if (A_Character.Chara_Camp != Chara_Camp && IsFaceTo(A_Character))
                        {
                        }
                    }
                    break;
            }

           
            return 0;
        }
        /// <summary>
        /// 把字符串转化为怪物类型
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static MonsterIntensity GetMonsterIntensity(string text)
        {
            // Only these exact labels are accepted; any other text, including an empty cell,
            // throws ArgumentException.
            switch (text)
            {
                case "杂鱼" :
                    return MonsterIntensity.杂鱼;
                case "小怪":
                    return MonsterIntensity.小怪;
                case "精英":
                    return MonsterIntensity.精英;
                case "Boss":
                    return MonsterIntensity.Boss;
                case "召唤物":
                    return MonsterIntensity.召唤物;
                default:
                    throw new ArgumentException("表格中存在错误的“怪物类型”输入： " + text);
            }
          

        }

        /// <summary>
        /// 把字符串转化为AI策略
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static ActionAI GetActionAI(string text)
        {
            // Exact, case-sensitive match against the enum names, e.g. "Polling".
            foreach (ActionAI enumMyCode in Enum.GetValues(typeof(ActionAI)))
            {
           
                 if (string.Equals(enumMyCode.ToString(), text))
                 {
                    return enumMyCode;
                 }
            }
            throw new ArgumentException("表格中存在错误的“ActionAI”输入： " + text);
        }

        /// <summary>
        /// 把字符串转化为出招列表
        /// </summary>
        /// <param name="Text"></param>
        /// <returns></returns>
        public static List<int[]> GetActionList(string Text)
        {
            // Commas separate groups and slashes separate skill IDs within a group, e.g.
            // "101/102,103" gives [[101,102],[103]]; an entry that TryParse cannot read becomes 0.
            List<int[]> List = new List<int[]>();

            string[] FirstSub = Text.Split(',');
            foreach (string F in FirstSub)
            {
                string[] SecondSub = F.Split('/');
                int[] SkillID = new int[SecondSub.Length];
                for (int j = 0; j < SecondSub.Length; j++)
                {
                    string Sec = SecondSub[j];

                    int.TryParse(Sec, out SkillID[j]);
                }
                List.Add(SkillID);
            }

            return List;
        }

        /// <summary>
        /// 把字符串转化为怪物参数列表
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static int[] GetAIParam(string text)
        {
            // Comma-separated integers, e.g. "2,x" gives {2, 0}, since a failed TryParse writes 0
            // into the slot.
            string[] SubArray = text.Split(',');
            int[] AIParam = new int[SubArray.Length];

            for(int i=0;i< AIParam.Length; i++)
            {
                int.TryParse(SubArray[i], out AIParam[i]);
            }

            return AIParam;
        }


        /// <summary>
        /// 怪物种类
        /// </summary>
        public enum MonsterIntensity
        {
            杂鱼,
            小怪,
            精英,
            Boss,
            召唤物,
        }
        /// <summary>
        /// AI策略
        /// </summary>
        public enum ActionAI
        {
            /// <summary>
            /// These names are the table values, because GetActionAI compares the text against each
            /// value's ToString.
            /// </summary>
            Polling,
            Randing,
            Depending,
            Script,
        }
    }

}
