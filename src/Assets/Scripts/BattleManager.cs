/*
 * Runs one turn-based battle on the hex board, from placing units through victory or defeat. Start
 * sets the singleton, loads player and card data, attaches BattleRules and CardScript, and
 * launches FightStream. FightStream is re-entered once per character. Its first pass builds the
 * level. Each later pass that sees nActionCharaIndex at 0 re-sorts the action order, shows the
 * round number and lets monsters pick actions, then hands the next character in T_CharaList to
 * OnCharacterAction. Monster actions restart FightStream themselves, while a hero's action waits
 * until the player calls OnPlayerEndTurn. OnCharacterBorn, OnCharacterDied and VictoryManage keep
 * T_CharaList, the AT bar icons and the battle result consistent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameData;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Reflection;

/// <summary>
/// 战斗管理器
/// </summary>
public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static BattleManager INSTANCE;            // 单例实例

    public PlayerData Player;                          // 玩家的游戏数据
    public List<Card> AllCards;                        // 所有卡牌数据
    public LevelDataList levelList = new LevelDataList();       // 总关卡数

    public Transform T_ActChara;                      // 正在行动的角色
    /// <summary>
    /// Kept sorted by speed each round; nActionCharaIndex points into it and each character's
    /// ActOrder mirrors its position.
    /// </summary>
    public List<Transform> T_CharaList = new List<Transform>();     // 记录角色所索敌人的信息

    public bool bPlayerTurn;                         // 现在是否是玩家阶段
    public bool bCanSelectCharacter;                         // 现在是否能选人
    /// <summary>
    /// Starts at 1, which makes ShowTurnNumber show the battle-start text. It grows by one after
    /// every character in T_CharaList has acted.
    /// </summary>
    public int nTurn = 1;

    /// <summary>
    /// Counts enemy deaths across the whole battle; it is incremented in OnCharacterDied and never
    /// reset here.
    /// </summary>
    public int DeadEnemyThisBattle;
    /// <summary>
    /// Reset to 0 at the start of each hero's action in ProcessPlayerTurnData, so it counts enemy
    /// deaths since the current hero began acting.
    /// </summary>
    public int DeadEnemyThisTurn;

    /// <summary>
    /// True only until the first FightStream pass finishes its setup, so SetLevel and the opening
    /// two-card draw run once.
    /// </summary>
    private bool bStartFight = true;                 // 是否在开始战斗阶段
    /// <summary>
    /// Index of the next character to act; 0 marks the start of a new round in FightStream.
    /// </summary>
    private int nActionCharaIndex = 0;          // 当前安排到哪个行动角色
    /// <summary>
    /// Guards VictoryManage against re-entry. It is cleared only when CheckVictory finds no result.
    /// </summary>
    private bool VictoryChecking = false;   // 胜利检测

    private Level level = null;            // 当前关卡信息

    // Start is called before the first frame update
    private void Start()
    {
        // Set before DataInitiate so code reached from there can already use the singleton.
        INSTANCE = this;
        // 数据初始化
        DataInitiate();

        //炒菜开始
        StartCoroutine(FightStream());
    }

    // Update is called once per frame
    private void Update()
    {
        // Right mouse button release deselects every character in the action list.
        if (Input.GetMouseButtonUp(1))      // 右键点击取消选中角色
        {
            foreach (var chara in T_CharaList)
            {
                chara.GetComponent<CharacterInstance>().SelectedCharacter(false);
            }
        }
    }



    //初始化数据v
    private void DataInitiate()
    {
        // Player data comes from PlayerData.AutoLoad; the team and level progress used by SetLevel
        // and VictoryManage are read from it.
        Player = new PlayerData().AutoLoad();

        AllCards = StaticData.GetCardList();

        //挂载卡牌效果脚本
        this.transform.gameObject.AddComponent<BattleRules>();
        // CardScript must live on this object: OnStartActionBuffJudge fetches it with GetComponent
        // and calls its Card_<ID> methods by reflection.
        this.transform.gameObject.AddComponent<CardScript>();

    }

    //设置关卡
    private IEnumerator SetLevel()
    {
        // Re-reads the level file through StaticData on every call.
        levelList = StaticData.GetLevelData();

        //从Player玩家数据中得到现在的关卡ID
        level = levelList.GetLevel(Player.PlayerLevels[Player.LevelNum]);
        // LevelNum indexes PlayerLevels, and that entry is the level ID looked up; VictoryManage
        // advances LevelNum after a win.
        yield return 0;

        //生成角色并放到盘面上
        SetHeroFomation();
        // Each yield return 0 delays the next step by one frame; heroes get two frames before
        // monsters are placed, and each step runs in this fixed order.
        yield return 0;
        yield return 0;

        //生成怪物并放到盘面上
        SetMonsters(level);
        yield return 0;

        //设置AT条动态栏
        SetAT_Bar();
    }

    //生成怪物
    private void SetMonsters(Level level)
    {
        // A leading slash makes Transform.Find look up a root object by name; CheckVictory and
        // VictoryManage scan the same CharacterList root.
        Transform CharacterParent = this.transform.Find("/CharacterList");
        // Each entry of the level's MonsterSet gives a monster ID and a board location; the
        // template comes from a freshly parsed monster list.
        foreach (var item in level.MonsterSet)
        {
            //深拷贝，否则更改的数值将保留到下一局

            Monster monster = new Monster(StaticData.GetMonster(StaticData.GetMonsterList(), item.MonsterID));


            //在盘面设置角色 
            BattleRules.CreateMonsterInstance(monster, CharacterParent, HexManager.INSTANCE.Find(item.location));
        }
    }

    //设置我方阵型
    // 角色生成函数
    private void SetHeroFomation()
    {
        Transform CharacterParent = this.transform.Find("/CharacterList");
        // Heroes are placed on neighbours of the level's PlayerLocation, chosen by each hero's
        // fomation value.
        HexGrid loc = HexManager.INSTANCE.Find( level.PlayerLocation);

        foreach (var hero in Player.Team)
        {
            // 利用引擎来生成角色并丢在界面上
            GameObject gameObjTemp = BattleRules.CreateHeroInstance(hero, CharacterParent,
                loc.GetNeighbor(hero.fomation));
            // Every placed hero also gets a character button from Scene_Battlefield.
            Scene_Battlefield.Create_CharacterButton(gameObjTemp);

        }
    }

    //设置AT条动态栏
    private void SetAT_Bar()
    {
        // 将角色按照速度排序
        T_CharaList.Sort(
            (a, b) =>
                -(a.GetComponent<CharacterInstance>().Me.Speed.CompareTo(
                b.GetComponent<CharacterInstance>().Me.Speed)));

        // 设置行动顺序，方便索引
        foreach (var item in T_CharaList)
        {
            // The sort above is descending by Speed because the CompareTo result is negated, e.g.
            // speeds 5, 9, 7 become 9, 7, 5. List.Sort is not stable, so equal speeds may come out
            // in any order. ActOrder then stores each transform's list index.
            item.GetComponent<CharacterInstance>().ActOrder = T_CharaList.IndexOf(item);
        }


        // 设置AT条栏目顺序
        Transform AT_bar = this.transform.Find("/Canvas/AT_Bar");

        // 依次遍历直接子物体
        foreach (Transform item in AT_bar)
        {
            // Icons hidden by OnEndCharacterAction are shown again at each round start.
            item.GetComponent<Character_AT_Img>().ShowIcon(true);

            // Resets the frame to grey, undoing the gold highlight that Move_AT_Bar gives the
            // acting character.
            item.Find("Image_Frame").GetComponent<Image>().color = new Color32(128, 128, 128, 255);

            // Each icon finds its character through T_charactor, so the position depends on that
            // character's ActOrder, not on the icon's child order.
            Transform T_charactor = item.GetComponent<Character_AT_Img>().T_charactor;


            int order = T_charactor.GetComponent<CharacterInstance>().ActOrder;

            // 计算x坐标
            float posX = -(AT_bar.GetComponent<RectTransform>().sizeDelta.x - 80) / T_CharaList.Count * order - 40;
            // Slots are spread over the bar width minus 80, starting at -40. Example: width 480
            // with 4 characters gives (480-80)/4 = 100, so ActOrder 0 sits at -40, 1 at -140 and 3
            // at -340.
            item.GetComponent<RectTransform>().anchoredPosition = new Vector3(posX, 0, 0);
        }
    }

    /// <summary>
    /// Each call does one step: it either starts the next character's action or closes the round,
    /// then restarts itself. It is re-entered from OnCharacterAction for monsters and from
    /// OnPlayerEndTurn for heroes.
    /// </summary>
    public IEnumerator FightStream()
    {
        // 保证执行的顺序
        yield return 0;

        // Only the very first pass disables the end-turn button and builds the level.
        if (bStartFight)
        {
            Scene_Battlefield.INSTANCE.SetButton_Enabled(false);

            // Waits for SetLevel to finish, so T_CharaList is filled before the round logic below
            // reads it.
            yield return StartCoroutine(SetLevel());
        }
        yield return 0;


        // Runs only at the start of a round, when no character of this round has acted yet.
        if (nActionCharaIndex == 0) // 每回合一次
        {
            // 调整AT条的位置
            SetAT_Bar();

            // 战斗斜杠
            yield return StartCoroutine(ShowTurnNumber());

            // 怪物开始动作选择
            foreach (Transform T_Chara in T_CharaList)
            {
                // Every monster picks this round's action before any character acts, and its
                // intent is shown one monster at a time.
                if (T_Chara.GetComponent<CharacterInstance>().Me.Chara_Type == Chara_Type.Monsters)
                {
                    Monster Enemy = (Monster)T_Chara.GetComponent<CharacterInstance>().Me;
                    Enemy.GetThisTurnAction();
                    yield return StartCoroutine(SkillManager.INSTANCE.ShowNextSkillAttention(T_Chara));
                }
            }

            // Character selection opens once every monster intent has been shown.
            bCanSelectCharacter = true;
        }

        //第一次战斗给玩家摸两张牌
        if (bStartFight)
        {
            // The flag is cleared before drawing, so the two-card opening draw happens exactly
            // once per battle.
            bStartFight = false;
            CardManager.INSTANCE.DrawCards(2);
        }

        // Example with 3 characters: passes start characters 0, 1 and 2, raising the index to 3.
        // The next pass takes the else branch, resets the index, increments nTurn and starts a new
        // round.
        if (nActionCharaIndex < T_CharaList.Count)
        {
            // Not awaited: this pass ends here, and the chain continues only when the action or
            // the end-turn button calls FightStream again.
            StartCoroutine(OnCharacterAction(T_CharaList[nActionCharaIndex++]));
        }
        else
        {
            // 行动完毕
            nActionCharaIndex = 0;
            // The recursive call below starts the next round with nActionCharaIndex back at 0.
            nTurn++;
            StartCoroutine(FightStream());
        }
    }

    // 角色行动
    private IEnumerator OnCharacterAction(Transform T_Chara)
    {
        // 获取角色信息
        Character Chara = T_Chara.GetComponent<CharacterInstance>().Me;

        // 展示行动通知
        string Noti = "轮到" + Chara.Name + "行动";
        // Runs alongside the notification rather than before it.
        StartCoroutine(Move_AT_Bar(T_Chara));
        yield return StartCoroutine(Scene_Battlefield.INSTANCE.ShowNotification(Noti));

        // T_ActChara is set only after the notification, and ProcessPlayerTurnData and
        // OnPlayerEndTurn read it.
        T_ActChara = T_Chara;

        // Armor is cleared at the start of the character's own action.
        BattleRules.ClearArmor(T_Chara);    // 清除角色护甲

        // The hero branch ends without calling FightStream, so the battle pauses until
        // OnPlayerEndTurn is triggered.
        if (Chara.Chara_Type == Chara_Type.Heros)
        {
            HexManager.INSTANCE.Find(Chara.B_location).SetShowingType(HexGrid.ShowingType.Ally_Selected);
            // Energy and cards are granted before the buff checks run. The buff checks can then
            // disable the move button and run trigger cards on the new state.
            ProcessPlayerTurnData(true);      // 处理玩家角色行动
            OnStartActionBuffJudge(T_Chara);    // 检查Buff
            // bPlayerTurn turns on only after this short delay.
            yield return new WaitForSeconds(0.2f);
            bPlayerTurn = true;  // 玩家行动标记开启
        }
        else
        {
            HexManager.INSTANCE.Find(Chara.B_location).SetShowingType(HexGrid.ShowingType.Enemy_Selected);
            OnStartActionBuffJudge(T_Chara);    // 检查Buff
            bPlayerTurn = false; // 玩家行动标记关闭
            // The monster's whole action is awaited before its cleanup and the next FightStream
            // step.
            yield return StartCoroutine(SkillManager.INSTANCE.IE_DoMonsterAction(T_Chara));

            //结束转换角色
            OnEndCharacterAction(T_Chara);

            // 单个角色行动结束，进入行动序列
            StartCoroutine(FightStream());
        }
    }

    /// <summary>
    /// 处理玩家角色行动
    /// </summary>
    /// <param name="bStartTurn"></param>
    private void ProcessPlayerTurnData(bool bStartTurn)
    {
        // The cast expects T_ActChara to hold a Hero; both callers here reach this only while a
        // hero is acting.
        Hero hero = (Hero)T_ActChara.GetComponent<CharacterInstance>().Me;

        if (bStartTurn)        // 如果是处理角色回合刚开始的数据
        {
            Scene_Battlefield.INSTANCE.SetButton_Enabled(true); // 允许按结束回合按键

            // The hero gains Energy energy and draws Draws cards at the start of each of its
            // actions.
            BattleRules.AddEnerge(T_ActChara, hero.Energy); // 加元骏
            DeadEnemyThisTurn = 0;  // 归零击杀数
            // A new list per hero action, so ThisTurnPlayed only holds cards played during the
            // current hero's action.
            CardManager.INSTANCE.ThisTurnPlayed = new List<Card>(); //归零卡牌使用情况
            BattleRules.DrawCards(T_ActChara, hero.Draws);
        }
        else                    // 如果是处理角色回合结束时的数据
        {
            Scene_Battlefield.INSTANCE.SetButton_Enabled(false); // 禁止按结束回合按键
            // Unspent energy does not carry over to the hero's next action.
            hero.B_Energy = 0;  // 元骏清空
        }
    }

    //点击按下结束回合按钮时
    public void OnPlayerEndTurn()
    {
        // Hero end-of-action data is processed first: the end-turn button is disabled and energy
        // is cleared.
        ProcessPlayerTurnData(false);

        // DrawMax is the team's combined draws per action, e.g. heroes drawing 2, 2 and 3 give 7.
        int DrawMax = 0;
        foreach (var chara in Player.Team)
        {
            DrawMax += chara.Draws;
        }

        // Only active children of HandPanel count as cards in hand.
        int DrawNum = 0;
        Transform Hand = this.transform.Find("/Canvas/HandPanel");
        foreach (Transform card in Hand)
        {
            if (card.gameObject.activeSelf)
                DrawNum++;
        }
        //若同手牌数量超过每回合摸牌数，则进入弃牌流程，否则进入下一角色流程
        if (DrawNum > DrawMax)
        {
            // Example: 8 cards in hand against DrawMax 7 opens the discard panel. In that branch,
            // neither FightStream nor OnEndCharacterAction is called here.
            CardManager.INSTANCE.ShowDiscardPanel();
        }
        else
        {
            // FightStream starts by yielding a frame, so OnEndCharacterAction below still finishes
            // before the next character begins.
            StartCoroutine(FightStream());                // 玩家放弃自己回合
            OnEndCharacterAction(T_ActChara);
        }
    }

    //点击扣除能量时
    public void OnEnergyCost()
    {
        Transform Hand = this.transform.Find("/Canvas/HandPanel");
        // Points the hand layout at the currently acting character.
        Hand.GetComponent<HandLayoutManager>().SetActiveCharacterHand(T_ActChara);
    }

    //角色死亡细节处理
    public void OnCharacterDied(Transform T_Chara)
    {
        // 将角色从AT栏上移除
        Transform AT_Bar = this.transform.Find("/Canvas/AT_Bar");
        // Removes the dead character's icon. Unity's Destroy takes effect at the end of the frame.
        foreach (Transform AT_character in AT_Bar)
        {
            if (AT_character.GetComponent<Character_AT_Img>().T_charactor == T_Chara)
            {
                Destroy(AT_character.gameObject);
            }
        }



        // 将角色从t_CharaList移除
        int nDeadIndex = T_CharaList.IndexOf(T_Chara);
        // Keeps the pointer on the same next character. Example: list A, B, C, D with the index at
        // 3 (D next); B at index 1 dies, the index becomes 2, and D sits at 2 in A, C, D. A death
        // at or after the pointer leaves it unchanged.
        if (nDeadIndex >= 0 && nDeadIndex < nActionCharaIndex) nActionCharaIndex--;
        T_CharaList.Remove(T_Chara);

        // 仅存角色重新安排AT条顺序
        for (int i = 0; i < T_CharaList.Count; i++)
        {
            Transform T_Temp = T_CharaList[i];
            // ActOrder is renumbered to match the shortened list.
            T_Temp.GetComponent<CharacterInstance>().ActOrder = i;
        }

        // 击杀数计数
        if (T_Chara.GetComponent<CharacterInstance>().Me.Chara_Camp == Chara_Camp.Enermy)
        {
            // Only deaths in the Enermy camp count toward the kill counters.
            DeadEnemyThisBattle++;
            DeadEnemyThisTurn++;

            foreach (var item in T_CharaList)
            {
                Character c = item.GetComponent<CharacterInstance>().Me;
                if (c.Chara_Type == Chara_Type.Heros)
                {
                    // Every living hero holding trigger card 12402 gains Faith on each enemy
                    // death.
                    if (c.GetTiggerCard(12402) != null)
                    {
                        // The gain is 10 for the upgraded card and 5 otherwise.
                        int Addnum = c.GetTiggerCard(12402).bUpdated ? 10 : 5;
                        BattleRules.AddAttribute(item, item, AttributeType.Faith, Addnum);
                    }
                }
            }
        }

        //判断是否胜利或失败
        StartCoroutine(VictoryManage());
    }

    //角色出生细节处理
    public void OnCharacterBorn(Transform T_Chara)
    {
        //添加到角色List中
        T_CharaList.Add(T_Chara);

        //将角色的行动Icon移动到行动UI上
        Transform AT_Bar = this.transform.Find("/Canvas/AT_Bar");
        // Loads the icon prefab from Resources at UI/Character_AT_Img and places it under the AT
        // bar.
        GameObject AT_Icon = Instantiate(Resources.Load<GameObject>("UI/Character_AT_Img"), AT_Bar);
        AT_Icon.GetComponent<Character_AT_Img>().T_charactor = T_Chara;
        // The icon and the character reference each other; OnCharacterDied and
        // OnEndCharacterAction rely on these links.
        T_Chara.GetComponent<CharacterInstance>().AT_Icon = AT_Icon.transform;

        Character chara = T_Chara.GetComponent<CharacterInstance>().Me;

        // Only passive skill 1018 has a birth effect here: buffs 31 and 38 are applied to the
        // character itself.
        switch (chara.PassiveSkillID)
        {
            case 1018:
                BattleRules.DealBuff(T_Chara, T_Chara, 31, -1);        // 护甲能力
                BattleRules.DealBuff(T_Chara, T_Chara, 38, -1);
                break;

            default:
                break;
        }
    }

    // 行动细节处理 ==========================================================================
    // 行动结束的细节处理
    public void OnEndCharacterAction(Transform T_Chara)
    {
        // 关闭AT栏上对应角色的图标
        T_Chara.GetComponent<CharacterInstance>().AT_Icon.GetComponent<Character_AT_Img>().ShowIcon(false);
        // Runs before ClearBuff, so end-of-action buffs such as 20 are still present when checked.
        OnEndActionBuffJudge(T_Chara);

        // 清楚角色的Buff
        BattleRules.ClearBuff(T_Chara);

        // 角色特殊数值清空
        Character chara = T_Chara.GetComponent<CharacterInstance>().Me;

        // Free movement and the MoveDistance custom value reset at the end of every action.
        chara.B_FreeMove = 0;
        chara.customValues.Remove("MoveDistance");

        // 清除高亮格子
        HexManager.INSTANCE.RecoverShowingType();
    }

    // 行动开始时Buff的判定
    private void OnStartActionBuffJudge(Transform T_Chara)
    {
        Character Chara = T_Chara.GetComponent<CharacterInstance>().Me;

        
        // Hero buffs only disable the move button here; nothing in this method enables it again.
        if (Chara.Chara_Type == Chara_Type.Heros)       // 如果是英雄单位
        {
            foreach (var item in Chara.BuffList)
            {
                switch (item.BuffCard.CardID)
                {
                    case 12:    // 蛇所，不能移动

                        // Buff 12 disables the move button for heroes.
                        Scene_Battlefield.INSTANCE.SetMoveButton_Enabled(false);

					    break;
                    
                    case 25:    // 怯懦 不能移动

                        Scene_Battlefield.INSTANCE.SetMoveButton_Enabled(false);

                        break;

                    default:
                        break;
                }
            }
        }
        else
        {
            // The cast relies on every non-hero being a Monster.
            Monster Enemy = (Monster)Chara;
            Skill NewSkill = null;

            foreach (var item in Chara.BuffList)
            {
                // mark is reset for each buff, and any marked buff replaces the monster's planned
                // action.
                bool mark = false;

                switch (item.BuffCard.CardID)
                {
                    case 11:    // 吃栗子

                        // Buff 11 cancels summon, attribute, buff, extra HP and heal skills,
                        // leaving only other kinds of action.
                        if (Enemy.NextSkill.actionType == Skill.ActionType.Summon || Enemy.NextSkill.actionType == Skill.ActionType.AddAttribute ||
                            Enemy.NextSkill.actionType == Skill.ActionType.Buff || Enemy.NextSkill.actionType == Skill.ActionType.ExtraHp
                            || Enemy.NextSkill.actionType == Skill.ActionType.Heal)
                        {
                            mark = true;
                            
                        }

                        break;
                    case 12:    // 被捕食，不能移动

                        if (Enemy.NextSkill.actionType == Skill.ActionType.Move)
                        {
                            mark = true;
                        }

                        break;
                    
                    case 13:    // 畏惧，不能选择护甲

                        if (Enemy.NextSkill.actionType == Skill.ActionType.Armor)
                        {
                            mark = true;
                        }

                        break;

                    case 14:    // 更倾向间接伤害，近战攻击率降低。

                        if (Enemy.NextSkill.actionType == Skill.ActionType.Damage)
                        {
                            mark = true;
                        }

                        break;
                    
                    case 25:    // 怯懦 不能行动

                        mark = true;

                        break;

                    default:
                        break;
                }

                // Every marked buff rebuilds ThisTurnAction as a single skill 0 with this monster
                // as caster, discarding the planned actions.
                if (mark)
                {
                    NewSkill = SkillManager.GetSkill(0);   // 无事发生
                    Enemy.ThisTurnAction = new List<Skill>();
                    Enemy.ThisTurnAction.Add(NewSkill);
                    NewSkill.Caster = Enemy;
                }
            }
        }

        // 遍历角色身上的每张卡牌，并执行
        for (int i = 0; i < Chara.B_TiggerCards.Count; i++)
        {
            // Every trigger card runs at the start of its holder's action, for heroes and monsters
            // alike, with the character as both source and target.
            Card card = Chara.B_TiggerCards[i];

            
                CardScript cardScript = this.transform.GetComponent<CardScript>();



                // Type.GetMethod(string) finds only public methods, so a card effect must be a
                // public method named Card_ followed by the card ID.
                MethodInfo method = cardScript.GetType().GetMethod("Card_" + card.CardID);

                if (method == null)
                {
                    Debug.LogError("这张卡牌的效果还没有实现：" + card.CardID);
                }
                else
                {
                    // A missing method is logged and skipped, so a card without an effect never
                    // stops the action.
                    method.Invoke(cardScript, new object[] { card, T_Chara, T_Chara });
                }
        }
    }

    private void OnEndActionBuffJudge(Transform T_Chara)
    {
        Character Chara = T_Chara.GetComponent<CharacterInstance>().Me;

        // Buff 20 costs ceil(HP/10) HP at the end of the action, e.g. 95 HP loses 10 and 9 HP
        // loses 1.
        if (Chara.HaveBuff(20))            // 坚定意志，损失生命值，损失量为当前生命的10%
        {
            BattleRules.LoseBlood(T_Chara, T_Chara, Mathf.CeilToInt(Chara.B_CurrentHP / 10.0f));
        }

        // Iterates backwards because cards can be removed inside the loop, and removing index i
        // leaves lower indices intact.
        for (int i = Chara.B_TiggerCards.Count - 1; i >= 0; i--)
        {
            Card card = Chara.B_TiggerCards[i];

            switch (card.CardID)
            {
                // 定向闪现
                case 21102:
                    // 把生命值最低的敌人作为索敌目标

                    List<Transform> list = BattleRules.GetAllTarget(T_Chara, TargetType.enemy) ?? new List<Transform>();             // 获取所有敌人
                    // The lowest-HP enemy becomes the target. The strict comparison keeps the
                    // first one found on ties.
                    int min = int.MaxValue;
                    Transform minChara = null;
                    foreach (var item in list)
                    {
                        if (item.GetComponent<CharacterInstance>().Me.B_CurrentHP < min)
                        {
                            minChara = item;
                            min = item.GetComponent<CharacterInstance>().Me.B_CurrentHP;
                        }
                    }
                    // With no enemy the card stays in B_TiggerCards and is tried again at the next
                    // end of action.
                    if (minChara == null) break;       // 范围内没有敌人，留到下次行动结束

                    Character Me = minChara.GetComponent<CharacterInstance>().Me;
                    HexGrid NowHexGrid = HexManager.INSTANCE.Find(Me.B_location);
                    List<HexGrid> NeighBors = NowHexGrid.GetAllNeighbors();
                    foreach (var item in NeighBors)
                    {
                        // Neighbour slots off the board are null.
                        if (item == null) continue;        // 场地外没有格子
                        // The three branches compare the target's facing plus the direction from
                        // the first neighbour against Count, Count-1 and Count-2. The first
                        // neighbour in list order that matches and where Flash succeeds is used.
                        if ((int)Me.B_FaceDirection + (int)(NeighBors[0].GetDirection(item)) == NeighBors.Count)
                        {
                            if (BattleRules.Flash(T_Chara, T_Chara, item.location))
                            {
                                // Deals 80 Volition damage, or 120 if the card is upgraded.
                                int Addnum_1 = card.bUpdated == false ? 80 : 120;
                                BattleRules.DealDamage(T_Chara, minChara, AttributeType.Volition, Addnum_1);
                                // Removed only after a successful Flash, so the card fires at most
                                // once. If every Flash fails, the card stays.
                                Chara.B_TiggerCards.Remove(card);

                                // 转身
                                T_Chara.GetComponent<CharacterInstance>().FaceTo(minChara);
                                // This break exits the neighbour loop; the outer break below exits
                                // the switch.
                                break;
                            }
                        }
                        else if ((int)Me.B_FaceDirection + (int)(NeighBors[0].GetDirection(item)) == NeighBors.Count - 1)
                        {
                            if (BattleRules.Flash(T_Chara, T_Chara, item.location))
                            {
                                int Addnum_1 = card.bUpdated == false ? 80 : 120;
                                BattleRules.DealDamage(T_Chara, minChara, AttributeType.Volition, Addnum_1);
                                Chara.B_TiggerCards.Remove(card);

                                // 转身
                                T_Chara.GetComponent<CharacterInstance>().FaceTo(minChara);
                                break;
                            }
                        }
                        else if ((int)Me.B_FaceDirection + (int)(NeighBors[0].GetDirection(item)) == NeighBors.Count - 2)
                        {
                            if (BattleRules.Flash(T_Chara, T_Chara, item.location))
                            {
                                int Addnum_1 = card.bUpdated == false ? 80 : 120;
                                BattleRules.DealDamage(T_Chara, minChara, AttributeType.Volition, Addnum_1);
                                Chara.B_TiggerCards.Remove(card);

                                // 转身

                                T_Chara.GetComponent<CharacterInstance>().FaceTo(minChara);
                                break;
                            }
                        }
                    }
                    break;

                case 21303:     // 降临
                    // Card 21303 is removed at the end of its holder's next action with no other
                    // effect here.
                    Chara.B_TiggerCards.Remove(card);
                    break;

                default:
                    break;
            }
        }
        
    }


    // 展示战斗回合数
    private IEnumerator ShowTurnNumber()
    {
    
        // Round 1 shows the battle-start text; later rounds show the round number.
        if (nTurn == 1)
        {
            yield return StartCoroutine(Scene_Battlefield.INSTANCE.ShowNotification("开始战斗"));
        }
        else
        {
            yield return StartCoroutine(Scene_Battlefield.INSTANCE.ShowNotification("第"+nTurn+"回合"));
        }
        
    }

    // 行动条动态显示
    private IEnumerator Move_AT_Bar(Transform T_Chara)
    {
        // The slide lasts about fTime seconds of frames.
        float fTime = 0.5f;

        // Distance is the acting icon's x offset plus 20, e.g. an icon at -140 gives 160.
        Transform AT_Icon = T_Chara.GetComponent<CharacterInstance>().AT_Icon;

        // 需要移动角色距离
        float Distance = Mathf.Abs(AT_Icon.GetComponent<RectTransform>().anchoredPosition.x) + 20;

        // 设置角色图标的样式
        AT_Icon.Find("Image_Frame").GetComponent<Image>().color = new Color32(241, 205, 92, 255);

        // 改变UI使角色图标向左移动
        Transform AT_bar = this.transform.Find("/Canvas/AT_Bar");
        // 协程的动画
        for (int i = 0; i < fTime / Time.deltaTime; i++)
        {
            // deltaTime is re-read on each check, so the step count follows the frame rate; at 60
            // fps that is about 30 steps.
            yield return 0;
            foreach (Transform AT_character in AT_bar)
            {
                // Every icon in the bar moves by the same per-frame share of Distance, so the
                // whole bar shifts together.
                AT_character.Translate(Distance / (fTime / Time.deltaTime), 0, 0);
            }
        }
    }

    public IEnumerator VictoryManage()
    {
        // After a win or loss the flag is never cleared, so every later call exits here.
        if (VictoryChecking)
            yield break;

        VictoryChecking = true;

        // CheckVictory returns 1 for a win, -1 for a loss and 0 while both sides still have living
        // units.
        switch (CheckVictory())
        {
            //胜利
            case 1:
                string Noti = "战斗胜利！";
                
                //回满所有我方队友属性
                foreach (Transform T_Chara in this.transform.Find("/CharacterList"))
                {
                    // Surviving heroes' battle-only fields are reset on the matching Team entry;
                    // GetHero throws if no entry has that ID.
                    Character Chara = T_Chara.GetComponent<CharacterInstance>().Me;
                    if (Chara.Chara_Type == Chara_Type.Heros)
                    {
                        Hero hero = StaticData.GetHero(Player.Team,Chara.CharacterID);
                        hero.B_Armor = 0;
                        hero.B_ExtraHP = 0;
                        hero.B_Energy = 0;
                        hero.B_FreeMove = 0;
                        hero.B_Move = 0;
                        hero.B_TiggerCards = new List<Card>();
                        hero.BuffList = new List<Buff>();
                    }

                }

                //玩家数据保存
                Player.LevelNum += 1;
                // Progress is saved before the victory notification. The higher LevelNum selects
                // the next PlayerLevels entry in the next SetLevel.
                Player.SetRewardCard();
                Player.RestHeroIndex = 0;
                Player.AutoSave();


                // The scene change waits until the notification finishes.
                yield return StartCoroutine(Scene_Battlefield.INSTANCE.ShowNotification(Noti));

                //更改为跳转回大地图页面
                SceneManager.LoadScene("Prepare");
                break;

            // 失败
            case -1:
                 // A loss shows the notice and returns to Prepare without saving.
                 Noti = "战斗失败！";

                yield return StartCoroutine(Scene_Battlefield.INSTANCE.ShowNotification(Noti));
                SceneManager.LoadScene("Prepare");
                break;

            default:
                // With no result yet, the guard is released so the next death can check again.
                VictoryChecking = false;
                yield break;
        }
        
        
    }

    // 胜利检测
    private int CheckVictory()
    {
        // Both flags start true and any unit with HP above 0 clears its side's flag. An empty
        // CharacterList therefore reports a loss.
        bool bHerosAllDied = true;
        bool bMonstersAllDied = true;

        foreach (Transform T_Chara in this.transform.Find("/CharacterList"))
        {
            Character Chara = T_Chara.GetComponent<CharacterInstance>().Me;
            // Units still in the hierarchy with HP at or below 0 count as dead.
            if (Chara.Chara_Type == Chara_Type.Monsters && Chara.B_CurrentHP > 0)
            {
                bMonstersAllDied = false;
            }
            if (Chara.Chara_Type == Chara_Type.Heros && Chara.B_CurrentHP > 0)
            {
                bHerosAllDied = false;
            }
        }

        // 失败
        if (bHerosAllDied)
        {
            // Heroes are checked first, so if both sides are wiped out the result is a loss.
            return -1;
        }
        // 胜利
        else if (bMonstersAllDied)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
    
}
