/*
 * Holds player-side character data and the helpers that turn table text into a hero's class and
 * starting cards. The copy constructor clones a template hero field by field through reflection.
 * It then forces camp and type, sets current HP from Health, and rebuilds the reward list from
 * cards 1 to 5 in StaticData.AllCards. GetClass and GetBasicCards are static parsers for table
 * cells.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GameData
{
    /// <summary>
    /// 英雄数据类
    /// </summary>
    [Serializable]
    public class Hero : Character
    {
        /// <summary>
        /// 英雄类型
        /// </summary>
        public Clique_Class Chara_Class;
        /// <summary>
        /// 每回合抽牌数
        /// </summary>
        public int Draws;
        /// <summary>
        /// 战斗牌堆
        /// </summary>
        public List<Card> BCardsPile;

        public List<Card> CardsPileOnGames;

        /// <summary>
        /// 卡牌奖励项
        /// </summary>
        public List<Card> RewardList = new List<Card>();
        /// <summary>
        /// 判断是否已选择完毕
        /// </summary>
        public List<int> Reward_FindCards = new List<int>();


        public Hero()
        {
            Chara_Type = Chara_Type.Heros;
            Chara_Camp = Chara_Camp.Us;
        }

        public Hero(Hero A)
        {
            // GetFields returns the public instance fields, inherited ones included, so every
            // public field of the source is assigned; list fields such as BCardsPile end up
            // referring to the same list objects as the source.
            FieldInfo[] fields = GetType().GetFields();

            foreach (FieldInfo f in fields)
            {
                f.SetValue(this, f.GetValue(A));
            }

            Chara_Camp = Chara_Camp.Us;
            Chara_Type = Chara_Type.Heros;
            B_CurrentHP = A.Health;
            // A new list is required here: the reflection copy left RewardList pointing at the
            // source hero's list, and the loop below would otherwise append to that shared list.
            RewardList = new List<Card>();

            for (int i = 1; i <= 5; i++)
            {
                Card newCard = new Card(StaticData.GetCard(StaticData.AllCards,i));
                RewardList.Add(newCard);

            }
        }




        /// <summary>
        /// 把字符串转化英雄类型
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static Clique_Class GetClass(string text)
        {
            foreach (Clique_Class enumMyCode in Enum.GetValues(typeof(Clique_Class)))
            {
                if (string.Equals(enumMyCode.ToString(), text))
                {
                    return enumMyCode;
                }
            }
            throw new ArgumentException("表格中存在错误的“Clique_Class”输入： " + text);
        }

        /// <summary>
        /// 把字符串转化为卡牌列表
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static List<Card> GetBasicCards(string text)
        {
            List<Card> Cards = new List<Card>();

            List<Card> CardList= StaticData.GetCardList();

            if (CardList.Count == 0)
            {
                return Cards;
            }
            // IDs are comma separated, e.g. "1,3,3" yields three cards with card 3 twice;
            // int.Parse throws on any non-numeric entry.
            string[] CardsID = text.Split(',');
            for (int i = 0; i < CardsID.Length; i++)
            {
                int CardID = int.Parse(CardsID[i]);
                Cards.Add(StaticData.GetCard(CardList, CardID));
            }

            return Cards;
        }
    }
}
