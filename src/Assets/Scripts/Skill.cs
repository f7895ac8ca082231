/*
 * Describes one skill as loaded from a table row: its effect (actionType, Num, PercentageNum,
 * Attribute, buff fields), whom it may hit (targetType, selectMethod) and extra grid offsets in
 * TargetLocations. Static Get* methods turn table text into these enum and location fields. The
 * copy constructor clones a template skill and, given a caster, runs GetTarget immediately.
 * GetTarget scans BattleManager.INSTANCE.T_CharaList for characters within the caster's
 * move-plus-range reach, filters them by camp, and narrows enemy searches to characters with buff
 * 32 when any are present. It then picks one by selectMethod. SkillManager reads Caster and Target
 * later to move and cast.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GameData
{
    [Serializable]
    public class Skill
    {
        /// <summary>
        /// 技能ID
        /// </summary>
        public int SkillID;
        /// <summary>
        /// 技能描述
        /// </summary>
        public string Discribe;

        /// <summary>
        /// 获取目标逻辑
        /// </summary>
        public GetLocMethod getlocMethod;

        /// <summary>
        /// 攻击群体种类
        /// </summary>
        public TargetType targetType;
        /// <summary>
        /// 进入攻击范围后，选择怎样的单位进行攻击
        /// </summary>
        public SelectMethod selectMethod;


        /// <summary>
        /// 攻击类型
        /// </summary>
        public ActionType actionType;

        /// <summary>
        /// 加属性类型
        /// </summary>
        public AttributeType Attribute;

        /// <summary>
        /// 施加技能的角色
        /// </summary>
        public Character Caster;


        /// <summary>
        /// 技能目标
        /// </summary>
        public Character Target;

        /// <summary>
        /// 数值属性(固定数值)
        /// </summary>
        public int Num;

        /// <summary>
        /// 百分比数值属性
        /// </summary>
        public int PercentageNum;

        /// <summary>
        /// BuffID
        /// </summary>
        public int BuffID;

        /// <summary>
        /// buff层数
        /// </summary>
        public int BuffStack;


        /// <summary>
        /// 已选目标是否锁定
        /// </summary>
        public bool bLockCharacter = true;

        /// <summary>
        /// 攻击范围
        /// </summary>
        public List<Location> TargetLocations = new List<Location>();

        /// <summary>
        /// 额外执行次数
        /// </summary>
        public int ExtraExecute;

        /// <summary>
        /// 其它信息
        /// </summary>
        public string OtherInfo;

        public Skill() { }

        public Skill(Skill A, Character SkillCaster = null)
        {
            // Every public field is assigned from the template, so TargetLocations refers to the
            // same list as the source, and Caster and Target are copied before Caster is replaced
            // below.
            FieldInfo[] fields = GetType().GetFields();

            foreach (FieldInfo f in fields)
            {
                f.SetValue(this, f.GetValue(A));
            }

            // With the default null caster, GetTarget returns at once and Target keeps the
            // template's value; SkillManager.GetSkill uses this path, and
            // Monster.GetThisTurnAction then sets Caster and calls GetTarget itself.
            Caster = SkillCaster;

            GetTarget();

        }
     

        /// <summary>
        /// 把字符串转化为技能动作
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static ActionType GetActionType(string text)
        {
            // Case-sensitive match against the enum names; text matching none throws
            // ArgumentException.
            foreach (ActionType enumMyCode in Enum.GetValues(typeof(ActionType)))
            {
                if (string.Equals(enumMyCode.ToString(), text))
                {
                    return enumMyCode;
                }
            }
            throw new ArgumentException("表格中存在错误的“ActionType”输入： " + text);

        }

        /// <summary>
        /// 把字符串转化为目标类型
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static TargetType GetTargetType(string text)
        {
            foreach (TargetType enumMyCode in Enum.GetValues(typeof(TargetType)))
            {
                if (string.Equals(enumMyCode.ToString(), text))
                {
                    return enumMyCode;
                }
            }
            throw new ArgumentException("表格中存在错误的“TargetType”输入： " + text);

        }

        /// <summary>
        /// 把字符串转化为选取逻辑类型
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static SelectMethod GetSelectType(string text)
        {
            foreach (SelectMethod enumMyCode in Enum.GetValues(typeof(SelectMethod)))
            {
                // An empty cell maps to Random; the check sits inside the loop, so it runs on the
                // first iteration before any name comparison.
                if (text == string.Empty) //留空时返回随机型
                {
                    return SelectMethod.Random;
                }
                if (string.Equals(enumMyCode.ToString(), text))
                {
                    return enumMyCode;
                }


            
            }
            throw new ArgumentException("表格中存在错误的“SelectType”输入： " + text);
        }

        /// <summary>
        /// 把字符串转化为属性类型
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static AttributeType GetAttributeType(string text)
        {
            foreach (AttributeType enumMyCode in Enum.GetValues(typeof(AttributeType)))
            {
                if (string.Equals(enumMyCode.ToString(), text))
                {
                    return enumMyCode;
                }
            }
            // Unlike the selector, the empty-cell fallback to nil is checked only after the name
            // scan.
            if(text == string.Empty)
            {
                return AttributeType.nil;
            }
            throw new ArgumentException("表格中存在错误的“AttributeType”输入： " + text);

        }

        /// <summary>
        /// 把字符串转化为目标坐标
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static List<Location> GetTargetLocations(string text)
        {
            List<Location> LocationLists = new List<Location>();
            // Every signed integer in the text is taken in order, and consecutive pairs become (x,
            // y) locations whatever separators surround them. Example: "(1,-2);(0,3)" gives (1,-2)
            // and (0,3); with an odd count such as "1,2,3" the last number is ignored because the
            // loop stops at Count-1.
            string pattern = @"-?\d+";
            MatchCollection matchCollection = Regex.Matches(text, pattern);
            
            for (int i = 0; i < matchCollection.Count-1; i += 2)
            {
                // The pattern only captures an optional minus and digits, so int.Parse fails only
                // when a digit run is too long for int and overflows.
                Location location = new Location(int.Parse(matchCollection[i].Value), int.Parse(matchCollection[i + 1].Value));

                LocationLists.Add(location);
            }

            return LocationLists;
        }
     
        /// <summary>
        /// 获取合适目标
        /// </summary>
        public void GetTarget() 
        {
            // Without a caster there is nothing to measure reach from, so Target is left
            // unchanged.
            if(Caster == null) return;
        
            if (targetType == TargetType.self)
            {
                Target = Caster;
            }
            else
            {
                
                // Cleared first so a failed search leaves Target null rather than a stale
                // character.
                Target = null;

                List<Character> TargetCharacters = new List<Character>();

                foreach (Transform T_Character in BattleManager.INSTANCE.T_CharaList)
                {
                    Character A_Character = T_Character.GetComponent<CharacterInstance>().Me;
                    // Reach is move plus range, covering anyone the caster could hit after
                    // walking; the caster itself is not skipped, so ally and characters searches
                    // can include it.
                    if (A_Character.GetDistance(Caster) <= Caster.B_Move + Caster.B_Range)
                    {
                        switch (targetType)
                        {
                            case TargetType.ally:
                                if (A_Character.Chara_Camp == Caster.Chara_Camp)
                                {
                                    TargetCharacters.Add(A_Character);
                                }
                                break;
                            case TargetType.characters:
                                TargetCharacters.Add(A_Character);
                                break;
                            case TargetType.enemy:
                                if (A_Character.Chara_Camp != Caster.Chara_Camp)
                                {
                                    TargetCharacters.Add(A_Character);
                                }
                                break;
                            // Any other target type adds no candidates, so Target stays null.
                            default:

                                break;



                        }
                    }
                }

                // No candidate within reach leaves Target null; SkillManager then falls back to
                // moving the monster instead of casting.
                if (TargetCharacters.Count == 0) return;
                // When enemies are sought and at least one candidate has buff 32, only those
                // candidates remain; otherwise the full list stays.
                if (targetType == TargetType.enemy)
                {
                    List<Character> TauntCharacters = new List<Character>();
                    foreach (Character CharacterInlist in TargetCharacters)
                    {
                        if (CharacterInlist.HaveBuff(32)) //区域内有嘲讽者则选择嘲讽
                        {
                            TauntCharacters.Add(CharacterInlist);
                        }
                    }

                    if (TauntCharacters.Count > 0)
                    {
                        TargetCharacters = TauntCharacters;
                    }
                }


                switch (selectMethod)
                {
                    // Random.Range with int bounds excludes the upper bound, so any index from 0
                    // to Count-1 can come out.
                    case SelectMethod.Random: //获取随机目标
                        Target = TargetCharacters[UnityEngine.Random.Range(0, TargetCharacters.Count)];
                        break;
                    case SelectMethod.HighestHP:
                        // Strict comparisons keep the first candidate in list order on ties, e.g.
                        // HP 10, 15, 15 picks the first 15; the same holds for the other
                        // extreme-value cases below.
                        int HighestHP = int.MinValue;
                        foreach(Character A in TargetCharacters)
                        { 
                            if(A.B_CurrentHP  > HighestHP)
                            {
                                HighestHP = A.B_CurrentHP;
                                Target = A;
                            }
                        }
                        break;
                    case SelectMethod.LowestHP:
                        int LowestHP = int.MaxValue;
                        foreach (Character A in TargetCharacters)
                        {
                            if (A.B_CurrentHP < LowestHP)
                            {
                                LowestHP = A.B_CurrentHP;
                                Target = A;
                            }
                        }
                        break;
                    // Farest and Nearest measure from the caster with the same GetDistance used
                    // for the reach check.
                    case SelectMethod.Farest:
                        int Farest = int.MinValue;
                        foreach (Character A in TargetCharacters)
                        {
                            int TempDistance = Caster.GetDistance(A);
                            if (TempDistance > Farest)
                            {
                                Farest = TempDistance;
                                Target = A;
                            }
                        }
                        break;
                    case SelectMethod.Nearest:
                        int Nearest = int.MaxValue;
                        foreach (Character A in TargetCharacters)
                        {
                            int TempDistance = Caster.GetDistance(A);
                            if (TempDistance < Nearest)
                            {
                                Nearest = TempDistance;
                                Target = A;
                            }
                        }
                        break;
                    // OtherCondition has no case here, so it leaves Target null.
                    default: break;
                }






            }


        }



        /// <summary>
        /// 获取逻辑
        /// </summary>
        public enum GetLocMethod
        {
            GetByChara,
            GetByLoc
        }


        /// <summary>
        /// 选择逻辑
        /// </summary>
        public enum SelectMethod
        {
            /// <summary>
            /// These names are the table values read by GetSelectType; Random is also the
            /// empty-cell default.
            /// </summary>
            Random,
            Nearest,
            Farest,
            LowestHP,
            HighestHP,
            OtherCondition,
        }

        /// <summary>
        /// 技能动作类型
        /// </summary>
        public enum ActionType
        {
            /// <summary>
            /// 攻击
            /// </summary>
            Damage,
            /// <summary>
            /// 护甲
            /// </summary>
            Armor,
            /// <summary>
            /// 额外血量
            /// </summary>
            ExtraHp,
            /// <summary>
            /// 回血
            /// </summary>
            Heal,
            /// <summary>
            /// 施加buff
            /// </summary>
            Buff,
            /// <summary>
            /// 施加属性类buff
            /// </summary>
            AddAttribute,
            /// <summary>
            /// 移动
            /// </summary>
            Move,
            /// <summary>
            /// 抽牌
            /// </summary>
            Draw,
            /// <summary>
            /// 出牌
            /// </summary>
            GetCards,
            /// <summary>
            /// 召唤物
            /// </summary>
            Summon,
            /// <summary>
            /// 待机
            /// </summary>
            Idle,
            /// <summary>
            /// 准备移动
            /// </summary>
            Prepare,
            /// <summary>
            /// 移动攻击
            /// </summary>
            MovingAttack
        }
    }
}
