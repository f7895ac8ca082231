/*
 * Serializable data for one battle character: base stats, B_ values used during battle, buffs,
 * trigger cards and board location. Buff and trigger-card lookups scan their lists in order and
 * return the first ID match. Distance and direction go through the HexManager grids found by
 * B_location. GetInstanceTransform searches BattleManager's character list for the scene object
 * holding this exact object.
 */
using GameData;
using UnityEngine;
using System.Collections.Generic;

namespace GameData
{
    [System.Serializable]
    public class Character
    {
        //基础属性
        public int CharacterID;
        public string Name;
        public int InsetID;
        public int ModelID;
        public string ActorLine;
        public Clique_Color Chara_Color;
        public Chara_Type Chara_Type;
        public Chara_Camp Chara_Camp;
        public int Energy;

        public int Range;
        public int Health;
        public int Speed;
        public int Strength;
        public int Faith;
        public int Volition;
        public int Wisdom;
        public int Move;
        public int fomation;

        public string PassiveSkillInfo;
        public int PassiveSkillID;
        #region battle attributes
        //战斗属性
        public int B_CurrentHP;
        public int B_Armor;
        public int B_ExtraHP;
        public int B_Energy;
        public int B_Range;
        public int B_Speed;
        public int B_Strength;
        public int B_Faith;
        public int B_Volition;
        public int B_Wisdom;
        public int B_Move;
        public int B_FreeMove;
        public List<Card> B_TiggerCards = new List<Card>();
        public Direction B_FaceDirection=Direction.Right;
        public List<Buff> BuffList = new List<Buff>();
        public Location B_location = new Location();
        #endregion
        //角色自定义属性
        public CustomValues customValues = new CustomValues();
        #region method
        /// <summary>
        /// Returns the first buff whose card ID matches, or null. HaveBuff runs the same scan but
        /// returns a bool.
        /// </summary>
        public Buff GetBuff(int BuffID)
        {
            foreach (Buff buff in BuffList)
            {
                if (buff.BuffCard.CardID == BuffID)
                {
                    return buff;
                }
            }
            return null;
        }
        public bool HaveBuff(int BuffID)
        {
            foreach (Buff buff in BuffList)
            {
                if (buff.BuffCard.CardID == BuffID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A character facing Left counts as facing any target at the same or greater x. A
        /// character facing Right counts as facing any target at the same or smaller x. A target at
        /// equal x is faced either way.
        /// </summary>
        public bool IsFaceTo(Character Target)
        {
            if(B_FaceDirection == Direction.Left && Target.B_location.x >= B_location.x)
            {
                return true;
            }
            if (B_FaceDirection == Direction.Right && Target.B_location.x <= B_location.x)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps table color words to Clique_Color values and throws ArgumentException for any other
        /// text.
        /// </summary>
        public static Clique_Color GetColor(string text)
        {
            switch (text)
            {
                case "金":
                    return Clique_Color.Golden;
                case "紫":
                    return Clique_Color.Purple;
                case "青":
                    return Clique_Color.Cyan;
                case "无":
                    return Clique_Color.Grey;
                default:
                    throw new System.ArgumentException("表格中存在错误的“颜色”输入： " + text);
            }
        }

        /// <summary>
        /// Unlike GetColor, unknown text returns false with result set to Health rather than
        /// throwing.
        /// </summary>
        public static bool TryGetAttribute(string text,out AttributeType result)
        {
            switch (text)
            {
                case "信仰":
                    result = AttributeType.Faith;
                    return true;
                case "体质":
                    result = AttributeType.Strength;
                    return true;
                case "意志":
                    result = AttributeType.Volition;
                    return true;
                case "智慧":
                    result = AttributeType.Wisdom;
                    return true;
                case "生命":
                    result = AttributeType.Health;
                    return true;
                case "速度":
                    result = AttributeType.Speed;
                    return true;
                default:
                    result = AttributeType.Health;
                    return false;
            }
        }

        public Card GetTiggerCard(int CardID)
        {
            foreach(Card card in B_TiggerCards)
            {
                if (card.CardID == CardID)
                    return card;
            }
            return null;
        }

        /// <summary>
        /// Distance is measured between the two characters' hex grids.
        /// </summary>
        public int GetDistance(Character target)
        {
            HexGrid hexGrid = HexManager.INSTANCE.Find(B_location);
            return hexGrid.GetDistance(HexManager.INSTANCE.Find(target.B_location));
        }
        public Direction GetDirection(Character target)
        {
            // A null or self target returns the current facing, so a self-targeted action keeps
            // its orientation.
            if (target == this || target==null) return this.B_FaceDirection;
            HexGrid hexGrid = HexManager.INSTANCE.Find(B_location);
            return hexGrid.GetDirection(HexManager.INSTANCE.Find(target.B_location)); 
        }

        /// <summary>
        /// Matches by reference, so only the instance holding this exact Character object is found.
        /// Returns null when none matches.
        /// </summary>
        public Transform GetInstanceTransform()
        {
            foreach(Transform item in BattleManager.INSTANCE.T_CharaList)
            {
                if (item.GetComponent<CharacterInstance>().Me == this)
                    return item;
            }
            return null;
        }

        #endregion
    }
}
