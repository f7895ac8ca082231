/*
 * Keeps one run's player state: the hero team, their combined card pile, cleared and planned level
 * IDs, and relics. LitJson saves and loads it at StaticData.PlayerDataPath. The constructor builds
 * PlayerLevels from the static level data. AddHero and RemoveHero keep each hero's fomation equal
 * to its team index and keep CardPile in step with the heroes' cards. SetRewardCard uses
 * CheckCardFindable to fill each hero's Reward_FindCards with randomly drawn card IDs.
 */
using GameData;
using LitJson;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
                                                                                       
namespace GameData
{
    public class PlayerData
    {
        public Relic[] RelicBag;
        public int LevelNum;
        public List<Hero> Team = new List<Hero>();
        public int RestHeroIndex;
        public List<Card> CardPile = new List<Card>();
        public List<int> ClearLevels = new List<int>();       
        public List<int> PlayerLevels = new List<int>();

        public PlayerData()
        {
            SetNewPlayerLevels();
        }

        public void AddHero(Hero hero)
        {
            Team.Add(hero);
            // fomation mirrors the hero's position in the list, so the third hero added gets 2.
            hero.fomation = Team.IndexOf(hero);
            CardPile.AddRange(hero.CardsPileOnGames);
        }

        public void RemoveHero(Hero hero)
        {
            if (!Team.Contains(hero)) return;
            Team.Remove(hero);
            // Removing a hero shifts later heroes down, so every index is rewritten. Removing the
            // first of three heroes turns fomations 1 and 2 into 0 and 1.
            foreach (Hero h in Team)
            {
                h.fomation = Team.IndexOf(h);
            }
            foreach (Card card in hero.CardsPileOnGames)
            {
                CardPile.Remove(card);
            }
        }

        //保存
        public void AutoSave()
        {
            // Rebuilt from the current team so that the saved pile holds exactly the heroes'
            // CardsPileOnGames.
            CardPile = new List<Card>();
            foreach (Hero h in Team)
            {
                CardPile.AddRange(h.CardsPileOnGames);
            }
            File.WriteAllText(StaticData.PlayerDataPath, JsonMapper.ToJson(this));
            
        }
        //加载
        public PlayerData AutoLoad()
        {
            // Returns a new object instead of filling this one, so the caller must swap in the
            // result. File.ReadAllText throws if no file exists at the path.
            string content = File.ReadAllText(StaticData.PlayerDataPath);
            PlayerData playerData = JsonMapper.ToObject<PlayerData>(content);
            return playerData;
        }

        //1n^2
        private void SetNewPlayerLevels()
        {
            List<Level> ls = StaticData.GetLevelData().levels;
            int NumberOfLevel = ls.Count;
            //打乱关卡
            for(int i = 0; i < NumberOfLevel; i++)
            {
                // Each pass swaps slot 0 with a random slot, for NumberOfLevel passes in all.
                int i1 = Random.Range(0, ls.Count);
                Level l = ls[0];
                ls[0] = ls[i1];
                ls[i1] = l;
            }
            //根据打乱的关卡顺序重新以难度排列关卡     
            for (int i = 0; i < NumberOfLevel; i++)
            {
                // Picks the lowest remaining difficulty each pass. The strict < keeps the first of
                // equal difficulties in shuffled order, so levels of one difficulty stay randomly
                // ordered. Only difficulties below 50 are picked; otherwise index stays -1 and
                // nothing is added. For example, shuffled difficulties [2,1,1] give the first 1,
                // then the other 1, then the 2.
                int temp = 50;
                int index = -1;
                foreach(Level l in ls)
                {
                    if(l.Difficutly < temp)
                    {
                        temp = l.Difficutly;
                        index = ls.IndexOf(l);
                    }
                }
                if(index >= 0)
                {
                    PlayerLevels.Add(ls[index].LevelID);
                    ls.RemoveAt(index);
                }
            }
        }

        public void SetRewardCard()
        {
            int NumberOfCards = 3;
            // With all three pools filled, the chances are 100/220 common, 100/220 rare and 20/220
            // epic.
            int w_Common = 100, w_Rare = 100, w_Epic = 20;
            foreach(Hero h in Team)
            {                     
                List<Card> Cards_Common = new List<Card>();
                List<Card> Cards_Rare = new List<Card>();
                List<Card> Cards_Epic = new List<Card>();
                h.Reward_FindCards = new List<int>();
                foreach (Card c in StaticData.AllCards)
                {                    
                    if (CheckCardFindable(c,h)){
                        switch (c.Card_Rarity)
                        {
                            case Card.CardRarity.Common:
                                Cards_Common.Add(c);
                                break;
                            case Card.CardRarity.Epic:
                                Cards_Epic.Add(c);
                                break;
                            case Card.CardRarity.Rare:
                                Cards_Rare.Add(c);
                                break;
                        }
                    }
                    
                }
                for(int i = 1; i <= NumberOfCards; i++)
                {
                    //抽空的稀有度不再被抽中
                    int w_CommonLeft = Cards_Common.Count > 0 ? w_Common : 0, w_RareLeft = Cards_Rare.Count > 0 ? w_Rare : 0, w_EpicLeft = Cards_Epic.Count > 0 ? w_Epic : 0;
                    // Stops once every pool is empty, so a hero can get fewer than three cards.
                    if (w_CommonLeft + w_RareLeft + w_EpicLeft == 0) break;
                    int radm = Random.Range(0, w_CommonLeft + w_RareLeft + w_EpicLeft);
                    // radm is in [0, total). With all pools filled, 0-99 picks common, 100-199
                    // picks rare and 200-219 picks epic. If commons are used up, the total is 120
                    // and 0-99 picks rare. Each drawn entry is removed, so it cannot be drawn
                    // twice for the same hero.
                    if(radm - w_CommonLeft < 0)
                    {
                        int index = Random.Range(0, Cards_Common.Count);
                        h.Reward_FindCards.Add(Cards_Common[index].CardID);
                        Cards_Common.RemoveAt(index);
                    }else if(radm - w_CommonLeft - w_RareLeft < 0)
                    {
                        int index = Random.Range(0, Cards_Rare.Count);
                        h.Reward_FindCards.Add(Cards_Rare[index].CardID);
                        Cards_Rare.RemoveAt(index);
                    }
                    else
                    {
                        int index = Random.Range(0, Cards_Epic.Count);
                        h.Reward_FindCards.Add(Cards_Epic[index].CardID);
                        Cards_Epic.RemoveAt(index);
                    }
                }
            }
        }
        /// <summary>
        /// Only Find-obtained cards qualify. A card matching the hero's colour and class always
        /// passes. A same-colour 通用 card passes when Random.Range(0,100) exceeds 50, which is 49 of
        /// 100 values. A Grey 通用 card passes above 30, which is 69 of 100 values.
        /// </summary>
        private bool CheckCardFindable (Card card,Hero hero)
        {
            if (card.Obtain_Method != Card.ObtainMethod.Find) return false;
            if (card.Card_Color == hero.Chara_Color)
            {
                if (card.Card_Class == hero.Chara_Class)
                {
                    return true;
                }
                else if(card.Card_Class == Clique_Class.通用 && Random.Range(0,100) > 50) {
                    return true;
                }
            }
            if(card.Card_Color == Clique_Color.Grey && card.Card_Class == Clique_Class.通用 && Random.Range(0, 100) > 30)
            {
                return true;
            }
            return false;
        }       
    }
}
