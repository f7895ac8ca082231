/*
 * Loads the game tables from JSON files under Application.dataPath/StreamingAssets/DataAssets with
 * LitJson and offers ID lookups. The static lists read the card, hero, monster and skill files
 * when the class is first used. Each Get...List call reads and parses its file again and returns
 * new objects. The lookups scan a given list and throw an Exception when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;

namespace GameData
{
    /// <summary>
    /// StaticData 用于捕获那些不会开发游戏而发生改变的数据。
    /// </summary>
    public static class StaticData
    {

        public static string HeroDataPath = Application.dataPath + "/StreamingAssets/DataAssets/Heros.json";
        public static string MonsterDataPath = Application.dataPath + "/StreamingAssets/DataAssets/Monsters.json";
        public static string CardDataPath = Application.dataPath + "/StreamingAssets/DataAssets/Cards.json";
        public static string LevelDataPath = Application.dataPath + "/StreamingAssets/DataAssets/Levels.json";
        public static string ActionsDataPath = Application.dataPath + "/StreamingAssets/DataAssets/Actions.json";
        public static string PlayerDataPath = Application.dataPath + "/StreamingAssets/DataAssets/PlayerData.json";

        /// <summary>
        /// Static field initializers run in textual order, so the paths above are set before these
        /// lists read their files. A missing or malformed file makes type initialization throw.
        /// </summary>
        public static List<Card> AllCards = GetCardList();
        public static List<Hero> AllHeros = GetHeroList();
        public static List<Monster> AllMonsters = GetMonsterList();
        public static List<Skill> AllSkills = GetActionsList();

        /// <summary>
        /// Rereads the file on every call; BattleManager.DataInitiate uses this instead of
        /// AllCards.
        /// </summary>
        public static List<Card> GetCardList()
        {
            var jsonText = File.ReadAllText(CardDataPath);
            var list = JsonMapper.ToObject<List<Card>>(jsonText);
            return list;
        }

        public static List<Hero> GetHeroList()
        {
            var jsonText = File.ReadAllText(HeroDataPath);
            var list = JsonMapper.ToObject<List<Hero>>(jsonText);
            return list;
        }

        public static List<Monster> GetMonsterList()
        {
            var jsonText = File.ReadAllText(MonsterDataPath);
            var list = JsonMapper.ToObject<List<Monster>>(jsonText);
            return list;
        }

        public static LevelDataList GetLevelData()
        {
            var jsonText = File.ReadAllText(LevelDataPath);
            var list = JsonMapper.ToObject<LevelDataList>(jsonText);
            return list;
        }

        public static List<Skill> GetActionsList()
        {
            var jsonText = File.ReadAllText(ActionsDataPath);
            var list = JsonMapper.ToObject<List<Skill>>(jsonText);
            return list;
        }

        /// <summary>
        /// Both the ID and the upgrade flag must match, and the default looks for the non-upgraded
        /// card.
        /// </summary>
        public static Card GetCard(List<Card> cardList, int cardID, bool Updated = false)
        {
            foreach (var card in cardList)
            {
                if (card.CardID == cardID && card.bUpdated == Updated)
                {
                    return card;
                }
            }
            throw new Exception("找不到该ID的卡牌："+cardID);
        }
        
        public static Hero GetHero(List<Hero> HeroList,int CharacterID)
        {
            foreach (var hero in HeroList)
            {
                if (hero.CharacterID == CharacterID)
                {
                    return hero;
                }
            }
            throw new Exception("找不到该ID的英雄：" + CharacterID); ;
        }

        public static Monster GetMonster(List<Monster> MonsterList, int CharacterID)
        {
            foreach (var M in MonsterList)
            {
                if (M.CharacterID == CharacterID)
                {
                    // The found list element itself gets a new default Location, (0, 1), before
                    // being returned.
                    M.B_location = new Location();
                    return M;
                }
            }

            throw new Exception("找不到该ID的怪物"+ CharacterID);
        }
    }
}
