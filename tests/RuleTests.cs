/*
 * Checks the battle rules, buffs, card checks, monster AI, targeting, hex geometry, save data and
 * text parsers against the running game rather than against mocks. Most tests start a battle
 * through Battle or global::Battle.Start, which return a Host whose Run commands ("wait N", "click
 * ...") advance the game. At, H and Me reach a character by its hex or by its object name.
 * Assertions read model fields such as the B_ values and buff lists, and UI text found by path.
 * Many tests end by requiring Engine.ExceptionCount to be 0, so an error raised inside the game
 * during the steps still fails the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameData;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules and error paths the jobs rest on, called on the game's own objects: a battle started through the
// host (the level chosen in the save, heroes 1 阿尔文, 2 塞拉, 3 夜刃; 夜刃 acts first), or the shipped data.
public class RuleTests
{
    // level 1: heroes 阿尔文 (1,3), 塞拉 (2,3), 夜刃 (1,4); 哥布林 (4,2) and (4,4)
    static Host Battle(int level = 1)
    {
        // Starts the battle on the given level. The tests then reach its state through the shared
        // singletons BattleManager.INSTANCE and HexManager.INSTANCE.
        var host = global::Battle.Start(level);
        // Advances game time before handing the host back, so callers begin after the steps run at
        // the start of the battle.
        host.Run("wait 8");
        return host;
    }

    /// <summary>
    /// Looks up the character standing on hex (x, y) through the hex grid, not through the
    /// character list.
    /// </summary>
    static Transform At(int x, int y) => HexManager.INSTANCE.Find(x, y).T_Character;
    /// <summary>
    /// Heroes are found by their object name under CharacterList, which is the hero's name.
    /// </summary>
    static Transform H(string name) => Game.Find("CharacterList/" + name).transform;
    /// <summary>
    /// The Character model behind a transform; buffs, HP and attributes are read from it.
    /// </summary>
    static Character Me(Transform t) => t.GetComponent<CharacterInstance>().Me;
    /// <summary>
    /// Keeps list order, so a comparison against an array also checks the order in which the buffs
    /// were added.
    /// </summary>
    static int[] Ids(IEnumerable<Buff> buffs) => buffs.Select(b => b.BuffCard.CardID).ToArray();

    [Fact]
    public void DamageGoesThroughArmorThenExtraHpAndBuffsChangeIt()
    {
        var host = Battle();
        Transform y = H("夜刃"), a = H("阿尔文");   // 夜刃: 体质 12; 阿尔文: 80 HP
        Character cy = Me(y), ca = Me(a);
        BattleRules.DealArmorInNumber(y, a, 3);
        BattleRules.DealExtraHPInNumber(y, a, 2);
        Assert.Equal("3", Game.Text("CharacterList/阿尔文/Canvas/HP_Bar/Img_Armor/Text"));
        // The full 12 comes from 100% of 12 体质. The 3 armor and then the 2 extra HP take 5 of it,
        // so 7 reaches HP: 80 - 7 = 73. The returned text still shows the full 12.
        Assert.Equal("12点", BattleRules.DealDamage(y, a, AttributeType.Strength, 100));
        Assert.Equal((0, 0, 73), (ca.B_Armor, ca.B_ExtraHP, ca.B_CurrentHP));
        Assert.Equal("73/80", Game.Text("CharacterList/阿尔文/Canvas/HP_Bar/HP"));
        Assert.False(Game.Find("CharacterList/阿尔文/Canvas/HP_Bar/Img_Armor").activeSelf);

        BattleRules.DealBuff(y, y, 19, 1);   // 虚弱: 12 - ceil(12*0.33) = 8
        // With no armor left, the 8 goes straight to HP: 73 - 8 = 65.
        Assert.Equal("8点", BattleRules.DealDamage(y, a, AttributeType.Strength, 100));
        BattleRules.DealBuff(y, a, 18, 1);   // 易伤 on the target: 8 + ceil(8*0.5) = 12
        // 65 - 12 = 53.
        Assert.Equal("12点", BattleRules.DealDamage(y, a, AttributeType.Strength, 100));
        BattleRules.DealDamageInNumber(y, a, 10);   // 10 - 4 + 3
        BattleRules.DealDamageInNumber(y, a, 10, bPierce: true);   // piercing skips 18 and 19
        // 73 - 8 - 12 - 9 - 10 = 34. This shows that the piercing hit skipped both the weakness on
        // the attacker and the vulnerability on the target.
        Assert.Equal(73 - 8 - 12 - 9 - 10, ca.B_CurrentHP);

        BattleRules.DealBuff(a, a, 33, 1);   // 格挡 blocks one hit and is used up
        // A blocked hit returns an empty string and leaves HP at the 34 reached above.
        Assert.Equal("", BattleRules.DealDamage(y, a, AttributeType.Strength, 100));
        Assert.Equal(34, ca.B_CurrentHP);
        Assert.False(ca.HaveBuff(33));

        cy.customValues.Add("DamageIncrease", 50);   // 12 after 19 and 18, then +50%
        // The extra 50% is applied after the two buffs: 12 + 6 = 18, leaving 阿尔文 at 34 - 18 = 16.
        Assert.Equal("18点", BattleRules.DealDamage(y, a, AttributeType.Strength, 100));
        cy.customValues.Remove("DamageIncrease");

        BattleRules.DealBuff(y, y, 38, 1);   // 汲取: heals what went through the armor
        // Lowering the attacker's HP leaves room to see the heal.
        cy.B_CurrentHP = 30;
        BattleRules.DealArmorInNumber(y, a, 5);
        BattleRules.DealDamage(y, a, AttributeType.Strength, 100);
        // The hit is again 12. The 5 armor takes 5 and 7 goes through, so 阿尔文 drops from 16 to 9
        // and 夜刃 heals those 7, from 30 to 37.
        Assert.Equal((37, 16 - 7), (cy.B_CurrentHP, ca.B_CurrentHP));

        BattleRules.DealBuff(y, a, 37, 1);   // 破甲 and 枯竭: no armor, no extra HP
        BattleRules.DealBuff(y, a, 39, 1);
        BattleRules.DealArmorInNumber(y, a, 5);
        BattleRules.DealExtraHP(y, a, AttributeType.Strength, 100);
        // Both buffs stop the gain outright, so armor and extra HP stay 0 rather than being
        // granted and then removed.
        Assert.Equal((0, 0), (ca.B_Armor, ca.B_ExtraHP));

        Transform g = At(4, 2);   // a killed monster leaves the field and the turn order
        BattleRules.DealDamageInNumber(y, g, 99, true);
        host.Run("wait 1");
        // Unity's overloaded == reports the destroyed object as null once the death has been
        // handled, which needs the wait above.
        Assert.True(g == null);
        // Three heroes and two goblins made five entries; the dead goblin's entry is gone.
        Assert.Equal(4, BattleManager.INSTANCE.T_CharaList.Count);
        Assert.Equal(1, BattleManager.INSTANCE.DeadEnemyThisBattle);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    // 流血 (17) after an enemy action: the lost life comes out of the extra HP first, as in DealDamage
    [Fact]
    public void BleedingIsTakenFromExtraHpFirst()
    {
        Battle();
        Transform a = H("阿尔文");
        Character ca = Me(a);
        BattleRules.DealBuff(a, a, 17, 3);
        BattleRules.DealExtraHPInNumber(a, a, 5);
        // Bleeding takes 3, its stack before counting down, out of the 5 extra HP, leaving 2. The
        // stack then drops to 2.
        BattleRules.AfterEnemyActionBuffJudge(a);
        Assert.Equal(2, ca.GetBuff(17).stack);
        Assert.Equal((2, 80), (ca.B_ExtraHP, ca.B_CurrentHP));
        BattleRules.AfterEnemyActionBuffJudge(a);
        // The second tick takes 2: the extra HP falls to 0 and HP stays 80. The amount equals the
        // stack at that moment.
        Assert.Equal((0, 80), (ca.B_ExtraHP, ca.B_CurrentHP));
    }

    [Fact]
    public void BuffsStackPurificationPurgesHarmsAndClearBuffCountsDown()
    {
        Battle();
        Transform y = H("夜刃");
        Character cy = Me(y);
        var ci = y.GetComponent<CharacterInstance>();
        BattleRules.DealBuff(y, y, 19, 2);
        // Applying a buff that is already present adds to its stack (2 + 1) instead of adding a
        // second entry.
        BattleRules.DealBuff(y, y, 19, 1);
        Assert.Equal(new[] { 19 }, Ids(cy.BuffList));
        Assert.Equal(3, cy.GetBuff(19).stack);
        // Only a harmful buff is on 夜刃 now, so only the debuff icon is shown.
        Assert.True(ci.DebuffIcon.gameObject.activeSelf);
        Assert.False(ci.BuffIcon.gameObject.activeSelf);

        BattleRules.DealBuff(y, y, 33, 1);
        BattleRules.DealBuff(y, y, 36, 1);   // 净化 removes the black 精 cards and keeps them off
        // Purification removed the existing weakness when it was applied.
        Assert.Equal(new[] { 33, 36 }, Ids(cy.BuffList));
        BattleRules.DealBuff(y, y, 18, 2);
        // A later harmful buff is refused while purification is on, and the icons flip to show
        // only the buff icon.
        Assert.False(cy.HaveBuff(18));
        Assert.False(ci.DebuffIcon.gameObject.activeSelf);
        Assert.True(ci.BuffIcon.gameObject.activeSelf);

        BattleRules.AddAttribute(y, y, AttributeType.Speed, 2);   // stack -1: lasts the battle
        BattleRules.ClearBuff(y);   // all count down but 格挡 (33); 0 is gone
        // Purification had stack 1, so it counted down to 0 and was removed. The speed card keeps
        // its -1 stack and 格挡 keeps its 1.
        Assert.Equal(new[] { 33, 104 }, Ids(cy.BuffList));
        Assert.Equal((1, -1), (cy.GetBuff(33).stack, cy.GetBuff(104).stack));
        // With an id, ClearBuff removes that buff outright, even one the plain countdown leaves
        // alone.
        BattleRules.ClearBuff(y, 33);
        Assert.Equal(new[] { 104 }, Ids(cy.BuffList));
    }

    [Fact]
    public void AddAttributeRewritesTheNumberOfItsBuffCard()
    {
        Battle();
        Transform y = H("夜刃");
        Character cy = Me(y);
        BattleRules.AddAttribute(y, y, AttributeType.Strength, 3);
        BattleRules.AddAttribute(y, y, AttributeType.Strength, 2);
        // 12 + 3 + 2 = 17. Both gains land on one buff card, id 100.
        Assert.Equal(17, cy.B_Strength);
        Assert.Equal(new[] { 100 }, Ids(cy.BuffList));
        // The card's text is rewritten to the running total of 5.
        Assert.Equal("体质提高5点。", cy.GetBuff(100).BuffCard.CardIntro);
        Assert.Equal(-1, cy.GetBuff(100).stack);
        // The card in BattleManager.INSTANCE.AllCards still reads 0, so the buff works on its own
        // copy of the card and not on the shared data.
        Assert.Equal("体质提高0点。", StaticData.GetCard(BattleManager.INSTANCE.AllCards, 100).CardIntro);

        BattleRules.AddAttribute(y, y, AttributeType.Range, 1, Temp: true);   // for one round
        // Range goes from 1 to 2. A temporary gain uses a card with stack 1 instead of the lasting
        // -1.
        Assert.Equal((2, 1, "射程提高1点。"), (cy.B_Range, cy.GetBuff(105).stack, cy.GetBuff(105).BuffCard.CardIntro));

        BattleRules.AddAttribute(y, y, AttributeType.Speed, -2);   // a loss is a black card
        // 14 - 2 = 12.
        Assert.Equal(12, cy.B_Speed);
        Assert.Equal(("速度提高-2点。", Clique_Color.Black), (cy.GetBuff(104).BuffCard.CardIntro, cy.GetBuff(104).BuffCard.Card_Color));
        Assert.True(y.GetComponent<CharacterInstance>().DebuffIcon.gameObject.activeSelf);

        BattleRules.AddAttribute(y, y, AttributeType.Faith, 0);   // nothing
        // A change of 0 adds no card at all.
        Assert.False(cy.HaveBuff(101));

        Transform a = H("阿尔文");   // talent 6: 3 信仰 gained give 1 体质
        BattleRules.AddAttribute(a, a, AttributeType.Faith, 3);
        // Faith goes from 10 to 13, and the talent turns the 3 gained into 1 体质: 16 to 17.
        Assert.Equal((13, 17), (Me(a).B_Faith, Me(a).B_Strength));
        Assert.Equal("体质提高1点。", Me(a).GetBuff(100).BuffCard.CardIntro);
    }

    // an attribute card already there that drops below 0 turns black; its number keeps its sign
    [Fact]
    public void AnAttributeBuffThatDropsBelowZeroBecomesABlackCard()
    {
        Battle();
        Transform y = H("夜刃");
        Character cy = Me(y);
        BattleRules.AddAttribute(y, y, AttributeType.Strength, 3);
        BattleRules.AddAttribute(y, y, AttributeType.Strength, -5);
        // 12 + 3 - 5 = 10, and the same card 100 now holds -2.
        Assert.Equal(10, cy.B_Strength);
        Assert.Equal("体质提高-2点。", cy.GetBuff(100).BuffCard.CardIntro);
        Assert.Equal(Clique_Color.Black, cy.GetBuff(100).BuffCard.Card_Color);
        BattleRules.AddAttribute(y, y, AttributeType.Strength, 1);
        // Raising it by 1 updates the same card to -1. The card stays black, since only the number
        // is checked here.
        Assert.Equal("体质提高-1点。", cy.GetBuff(100).BuffCard.CardIntro);
    }

    // 阿尔文's talent: "每获得3点信仰，获得1点体质。"
    [Fact]
    public void AlvinGetsOneStrengthForEachThreeFaithGained()
    {
        Battle();
        Transform a = H("阿尔文");
        var strength = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            // Faith starts at 10. Each call gives 2, so the totals are 12, 14 and 16.
            BattleRules.AddAttribute(a, a, AttributeType.Faith, 2);
            strength.Add(Me(a).B_Strength);
        }
        Assert.Equal(16, Me(a).B_Faith);
        // After 2 gained there is no point yet. The talent fires at 4 and again at 6, so the count
        // of faith gained carries over from one call to the next.
        Assert.Equal(new[] { 16, 17, 18 }, strength);
    }

    [Fact]
    public void CardsAreAvailableByColorAndClassAndForbiddenByBuffs()
    {
        var host = Battle();
        var arvin = (Hero)Me(H("阿尔文"));   // 金 圣教军
        // Picks the first card in the shipped data with that colour and class. The test relies on
        // the data holding one for each pair used.
        Card Of(Clique_Color color, Clique_Class cls) => StaticData.AllCards.First(c => c.Card_Color == color && c.Card_Class == cls);
        // A hero may use cards of its own colour and class, golden common cards and grey common
        // cards.
        Assert.True(Of(Clique_Color.Golden, Clique_Class.圣教军).CheckCardAvailablity(arvin));
        Assert.True(Of(Clique_Color.Golden, Clique_Class.通用).CheckCardAvailablity(arvin));
        Assert.True(Of(Clique_Color.Grey, Clique_Class.通用).CheckCardAvailablity(arvin));
        // Another class of the same colour is refused for 阿尔文 but accepted for 塞拉.
        Assert.False(Of(Clique_Color.Golden, Clique_Class.牧师).CheckCardAvailablity(arvin));
        Assert.True(Of(Clique_Color.Golden, Clique_Class.牧师).CheckCardAvailablity((Hero)Me(H("塞拉"))));
        Assert.False(Of(Clique_Color.Purple, Clique_Class.暮影刺客).CheckCardAvailablity(arvin));
        // Reward-class cards are refused even though they are grey.
        Assert.False(Of(Clique_Color.Grey, Clique_Class.奖励).CheckCardAvailablity(arvin));
        Assert.False(StaticData.GetCard(StaticData.AllCards, 19).CheckCardAvailablity(arvin));   // an unplayable state

        Transform y = H("夜刃");   // cards copied from the data as the game copies them into a hand
        // The first cost-1 card of each type, copied with new Card so that the shared data cards
        // are not touched.
        Card Typed(Card.CardType type) => new Card(StaticData.AllCards.First(c => c.Card_Type == type && c.CardCost == 1));
        Card attack = Typed(Card.CardType.攻), defend = Typed(Card.CardType.防), skill = Typed(Card.CardType.技);
        // The results come in the order attack, defend, skill.
        bool[] Forbidden() => new[] { attack, defend, skill }.Select(c => c.CheckCardForbidden(y)).ToArray();
        Assert.Equal(new[] { false, false, false }, Forbidden());
        BattleRules.DealBuff(y, y, 11, 1);   // 封技
        Assert.Equal(new[] { false, false, true }, Forbidden());
        BattleRules.DealBuff(y, y, 13, 1);   // 畏惧
        Assert.Equal(new[] { false, true, true }, Forbidden());
        BattleRules.DealBuff(y, y, 14, 1);   // 缴械
        // Each buff forbids one more type, and the effects add up: skills, then defence, then
        // attacks.
        Assert.Equal(new[] { true, true, true }, Forbidden());

        Assert.True(attack.CheckEnergeEnough(y));
        Me(y).B_Energy = 0;
        // Setting the energy to 0 is enough to make a cost-1 card fail the check.
        Assert.False(attack.CheckEnergeEnough(y));

        Transform s = H("塞拉");
        Assert.False(skill.CheckCardForbidden(s));
        BattleRules.DealBuff(s, s, 25, 1);   // 眩晕: no card at all
        Assert.True(skill.CheckCardForbidden(s));
        // An enabled button is listed without the " (disabled)" suffix, so the line ends right
        // after its name. Stunning a hero whose turn it is not leaves the move button alone.
        Assert.Contains("button Canvas/Button_Move\n", Host.Show());
        BattleRules.DealBuff(y, y, 25, 1);   // on the acting hero: no move, the hand is marked again
        host.Run("wait 1");
        // Stunning the acting hero disables the move button and marks every card in the hand
        // unplayable once the game has run a moment.
        Assert.Contains("button Canvas/Button_Move (disabled)", Host.Show());
        Assert.All(Game.Find("Canvas/HandPanel").GetComponentsInChildren<CardInstance>(), c => Assert.False(c.bPlayable));
    }

    [Fact]
    public void MonstersPickTheirTurnByPollingRandingAndDepending()
    {
        var host = Battle(4);   // 骷髅弓手 (5,1) and (3,5), 巨魔 (4,3)
        // Recomputes the monster's action for the current BattleManager turn and returns the skill
        // ids it chose.
        int[] Turn(Monster m) { m.GetThisTurnAction(); return m.ThisTurnAction.Select(s => s.SkillID).ToArray(); }

        var archer = (Monster)Me(At(5, 1));   // Polling [[3],[12]] starting at AIParam 1
        // On turn 1 the list is read at index 1. Each later turn steps one index and wraps, so
        // turn 2 gives [3] and turn 3 gives [12] again.
        Assert.Equal(new[] { 12 }, archer.ThisTurnAction.Select(s => s.SkillID));
        BattleManager.INSTANCE.nTurn = 2;
        Assert.Equal(new[] { 3 }, Turn(archer));
        BattleManager.INSTANCE.nTurn = 3;
        Assert.Equal(new[] { 12 }, Turn(archer));

        var troll = (Monster)Me(At(4, 3));   // Depending [[6],[10,5]] on AIParam 1: nearest hero 塞拉 at 2
        Assert.Equal(new[] { 10, 5 }, troll.ThisTurnAction.Select(s => s.SkillID));
        // The first skill of the chosen set targets the troll itself, and the second targets a
        // hero.
        Assert.Same(troll, troll.ThisTurnAction[0].Target);
        Assert.Equal("阿尔文", troll.ThisTurnAction[1].Target.Name);
        HexManager.INSTANCE.Find(3, 3).SetCharacterInstance(H("塞拉"));
        // With 塞拉 moved to (3,3), next to the troll, the other set [6] is chosen.
        Assert.Equal(new[] { 6 }, Turn(troll));

        // The troll is both caster and target here.
        BattleRules.Summon(At(4, 3), At(4, 3), 1003);   // 恶狼 (Randing [[1],[7],[13]]) on the first free neighbour
        // Waits so the summoned monster is on the grid and in the turn list before it is looked
        // up.
        host.Run("wait 0.2");
        Assert.Equal("恶狼", At(5, 3).name);
        Assert.Contains(At(5, 3), BattleManager.INSTANCE.T_CharaList);
        var wolf = (Monster)Me(At(5, 3));
        // Twelve draws are cut into four rounds of three. Each round must hold 1, 7 and 13 exactly
        // once, in any order.
        var rounds = Enumerable.Range(0, 12).Select(_ => Turn(wolf)[0]).Chunk(3);   // each once a round
        Assert.All(rounds, round => Assert.Equal(new[] { 1, 7, 13 }, round.OrderBy(id => id)));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void SkillsSelectTheirTargetWithinReachAndTauntDrawsThem()
    {
        Battle();
        Transform g1 = At(4, 2), g2 = At(4, 4);   // reach: move 2 + range 1
        // Moves 夜刃 next to g1 so that the nearest, farthest, lowest-HP and highest-HP heroes are
        // all different.
        HexManager.INSTANCE.Find(3, 2).SetCharacterInstance(H("夜刃"));
        Me(H("塞拉")).B_CurrentHP = 30;
        Me(g2).B_CurrentHP = 5;
        // from g1: 夜刃 (60 HP) at 1, 塞拉 (30) at 2, 阿尔文 (80) at 3; from g2 阿尔文 is at 4
        Character Target(int skill, Transform caster)
        {
            var s = SkillManager.GetSkill(skill);
            s.Caster = Me(caster);
            s.GetTarget();
            return s.Target;
        }
        Assert.Equal("夜刃", Target(1, g1).Name);     // Nearest
        Assert.Equal("阿尔文", Target(3, g1).Name);   // Farest
        Assert.Equal("塞拉", Target(4, g1).Name);     // LowestHP
        Assert.Equal("阿尔文", Target(5, g1).Name);   // HighestHP
        Assert.Equal("夜刃", Target(5, g2).Name);     // 阿尔文 out of reach
        Assert.Equal(Chara_Camp.Us, Target(2, g1).Chara_Camp);   // Random enemy
        // g2, at 5 HP, is the weakest ally of g1.
        Assert.Same(Me(g2), Target(9, g1));           // ally, LowestHP
        Assert.Same(Me(g1), Target(8, g1));           // self

        Transform a = H("阿尔文");
        BattleRules.DealBuff(a, a, 32, 2);   // 嘲讽: monsters that reach 阿尔文 retarget their next skill
        // Only a monster with 阿尔文 in its reach is retargeted. g2 cannot reach him, as the previous
        // check showed, so it keeps 夜刃.
        Assert.Equal("阿尔文", ((Monster)Me(g1)).NextSkill.Target.Name);
        Assert.Equal("夜刃", ((Monster)Me(g2)).NextSkill.Target.Name);
        // A fresh nearest-target pick from g1 also yields the taunting hero.
        Assert.Equal("阿尔文", Target(1, g1).Name);
    }

    // speed order on level 1: 夜刃 14, 塞拉 10, 阿尔文 8, then the 哥布林
    [Fact]
    public void WhenOneBeforeTheActingCharacterDiesTheNextStillActs()
    {
        var host = Battle();
        // EndTurns ends the given number of turns and returns the name of the character whose turn
        // comes next.
        Assert.Equal("塞拉", global::Battle.EndTurns(host, 1));
        BattleRules.DealDamageInNumber(H("塞拉"), H("夜刃"), 999, true);   // 夜刃 falls on 塞拉's turn
        host.Run("wait 1");
        // Ending 塞拉's turn passes it to 阿尔文, even though the dead 夜刃 stood ahead of her in the
        // list.
        Assert.Equal("阿尔文", global::Battle.EndTurns(host, 1));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void MonstersCastSkillsThatLockNoTargetAndStayWhenNoHexIsFree()
    {
        // The lambda edits the save before the battle starts. An empty deck leaves nothing to draw
        // or discard.
        var host = global::Battle.Start(1, s => s.Deck());   // no cards, so no discards
        global::Battle.HeroTurn(host);
        Transform g1 = At(4, 2), g2 = At(4, 4);
        var armor = SkillManager.GetSkill(8);   // armor on itself, 6 + 50% of its 8 体质, locked on no character
        armor.Caster = Me(g1);
        armor.GetTarget();
        // Clears the lock so the skill runs without a locked character, which is the case under
        // test.
        armor.bLockCharacter = false;
        ((Monster)Me(g1)).ThisTurnAction = new List<Skill> { armor };
        Me(g2).B_Move = 0;   // every hero out of its reach and no hex to move to
        // Three ends take the heroes through their turns and the monsters through theirs, back
        // round to 夜刃.
        Assert.Equal("夜刃", global::Battle.EndTurns(host, 3));
        // 6 + 50% of 8 = 10 armor, so the skill landed.
        Assert.Equal(10, Me(g1).B_Armor);
        // g2 could not move, so it is still on its own hex.
        Assert.Same(g2, At(4, 4));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void PlayedCardsClearTheirHighlightKeepAVariableCostAndShowUpgradedNumbers()
    {
        // Builds the deck from three card ids and marks the second card of the first hero's pile
        // as upgraded.
        var host = global::Battle.Start(1, s => { s.Deck(20200, 20100, 11305); s.Team[0].CardsPileOnGames[1].bUpdated = true; });
        global::Battle.HeroTurn(host);
        Assert.StartsWith("造成60%<color=#7E4C99>(10点)", global::Battle.Card("影袭").CardInfo.text);   // the upgraded intro's numbers
        global::Battle.Play(host, "影遁");   // on 夜刃 himself: his hex is lit while the card is held, then cleared
        Assert.Equal(HexGrid.ShowingType.Normal, HexManager.INSTANCE.Find(Me(H("夜刃")).B_location).showingType);

        Assert.Equal("塞拉", global::Battle.EndTurns(host, 1));
        global::Battle.Play(host, "储能");   // X: all 3 energy
        // The X card spent all 3 energy.
        Assert.Equal("0/3", Game.Text("Canvas/Mana/Text"));
        var storing = CardManager.INSTANCE.DiscardPile.Single(c => c.CardID == 11305);
        // The card's cost is still X once it is in the discard pile, so the check passes even at 0
        // energy.
        Assert.True(storing.CheckEnergeEnough(H("塞拉")));   // still X, not 3
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void DeadlyAddsItsBonusOnlyFromBehindAndUpgradedInertiaDrawsFromAllItsCards()
    {
        // Range 9 lets 夜刃 reach the goblin without moving.
        var host = global::Battle.Start(1, s => { s.Deck(21405, 20100); s.Hero(3).Range = 9; });
        global::Battle.HeroTurn(host);
        global::Battle.Play(host, "致命");
        global::Battle.Play(host, "影袭", global::Battle.At(Host.ScreenPoint(At(4, 2).gameObject)));   // from the front
        Character y = Me(H("夜刃"));
        // The hit came from the front, so no damage bonus was recorded.
        Assert.Equal(0, y.customValues.GetCustomValue("DamageIncrease").Value);

        // An upgraded copy, already triggered, so the script handler can be called on it directly.
        var inertia = new Card(StaticData.GetCard(StaticData.AllCards, 21402)) { bTrigger = true, bUpdated = true };
        var script = Game.Find("BattleManager").GetComponent<CardScript>();
        // Calls the handler twenty times with 夜刃 as both caster and target.
        for (int i = 0; i < 20; i++) script.Card_21402(inertia, H("夜刃"), H("夜刃"));   // a 0-cost purple habit card or 影刃
        var got = Game.Find("Canvas/HandPanel").GetComponentsInChildren<CardInstance>().Select(c => c.theCard).ToList();
        Assert.Equal(20, got.Count);
        // Fewer than half of the twenty are 21100, so the drawn cards come from several ids. All
        // of them must arrive upgraded.
        Assert.True(got.Count(c => c.CardID == 21100) < 10);
        Assert.All(got, c => Assert.True(c.bUpdated));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    // 定向闪现 (21102): when 夜刃's action ends, behind the enemy with the least HP in his range
    [Fact]
    public void DirectedFlashWaitsForAnEnemyInRangeAndLandsBesideOneAtTheEdge()
    {
        var host = global::Battle.Start(1, s => { s.Deck(21102); s.Hero(3).Range = 9; });
        global::Battle.HeroTurn(host);
        global::Battle.Play(host, "定向闪现", global::Battle.At(Host.ScreenPoint(At(4, 2).gameObject)));
        Character y = Me(H("夜刃"));
        // With range 1 no enemy is in reach when the action ends.
        y.B_Range = 1;   // no enemy within reach when the action ends: the card waits
        Assert.Equal("塞拉", global::Battle.EndTurns(host, 1));
        // The card waits in B_TiggerCards instead of being spent.
        Assert.Contains(y.B_TiggerCards, c => c.CardID == 21102);

        Assert.Equal("夜刃", global::Battle.EndTurns(host, 2));
        y.B_Range = 9;
        var weakest = BattleManager.INSTANCE.T_CharaList.Where(t => Me(t) is Monster).OrderBy(t => Me(t).B_CurrentHP).First();
        // Moves the lowest-HP monster to (6,2), on the grid's right edge.
        HexManager.INSTANCE.Find(6, 2).SetCharacterInstance(weakest);   // on the right edge: no hex beyond it
        host.Run("click Canvas/Button_EndAction");
        host.Run("wait 1");
        Assert.DoesNotContain(y.B_TiggerCards, c => c.CardID == 21102);
        // The card was spent, and 夜刃 landed one hex from the monster even with no hex behind it.
        Assert.Equal(1, HexManager.INSTANCE.Find(6, 2).GetDistance(y.B_location));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void HexGridNeighboursDirectionsDistancesAndRelativeGrids()
    {
        Battle();
        var hm = HexManager.INSTANCE;
        // The grid holds 8 × 7 = 56 hexes.
        Assert.Equal(56, hm.hexGrids.Count);   // 8 × 7
        HexGrid h = hm.Find(2, 3);
        string Loc(HexGrid g) => g == null ? "-" : g.location.x + "," + g.location.y;
        // The hex itself comes first at index 0, then its six neighbours at indexes 1 to 6.
        Assert.Equal(new[] { "2,3", "3,3", "2,4", "3,2", "1,4", "2,2", "1,3" }, h.GetAllNeighbors().Select(Loc));
        Assert.Equal("1,3", Loc(h.GetNeighbor(Direction.Left)));
        Assert.Equal("3,2", Loc(h.GetNeighbor(3)));
        // Only indexes 0 to 6 exist, so 7 returns null.
        Assert.Null(h.GetNeighbor(7));
        // At the corner, neighbours that fall off the grid are null and show as "-".
        Assert.Equal(new[] { "0,0", "1,0", "0,1", "-", "-", "-", "-" }, hm.Find(0, 0).GetAllNeighbors().Select(Loc));
        Assert.True(h.TryGetNeighborIndex(hm.Find(1, 4), out int index));
        // (1,4) sits at index 4 of (2,3)'s neighbour list.
        Assert.Equal(4, index);
        // (4,3) is not a neighbour, so the lookup fails.
        Assert.False(h.TryGetNeighborIndex(hm.Find(4, 3), out _));

        // opposite neighbours lie in opposite directions (their numbers add up to 7)
        Assert.Equal(new[] { Direction.RightUp, Direction.LeftUp, Direction.Right, Direction.Left, Direction.RightDown, Direction.LeftDown },
            h.GetAllNeighbors().Skip(1).Select(h.GetDirection));
        Assert.Equal(Direction.Self, h.GetDirection(h));
        // GetDirection also answers for a hex that is not a neighbour.
        Assert.Equal(Direction.Right, h.GetDirection(hm.Find(5, 1)));

        Assert.Equal(0, h.GetDistance(h));
        Assert.Equal(1, h.GetDistance(hm.Find(1, 4)));
        Assert.Equal(3, hm.Find(4, 2).GetDistance(new Location(1, 3)));
        Assert.Equal(6, hm.Find(0, 0).GetDistance(hm.Find(3, 3)));
        // Distance is computed from the two locations.
        Assert.Equal(5, hm.Find(0, 0).GetDistance(hm.Find(-1, 5)));

        var off = new Location(1, 1);   // a skill's TargetLocation, turned by the caster's facing: 60° a step
        // GetWorldHexGrid places the offset relative to h, turned to the given facing.
        string World(Direction d) => Loc(h.GetWorldHexGrid(d, off));
        Assert.Equal(new[] { "3,4", "1,5", "4,2", "0,4", "3,1", "1,2" },
            new[] { Direction.Right, Direction.RightUp, Direction.RightDown, Direction.LeftUp, Direction.LeftDown, Direction.Left }.Select(World));
        Assert.Equal("1,1", World(Direction.Self));
        // The turned offset falls off the grid from the corner, so the result is null.
        Assert.Null(hm.Find(0, 0).GetWorldHexGrid(Direction.Left, off));
    }

    [Fact]
    public void PlayerDataSavesAndLoadsAndOrdersLevelsAndFindsRewards()
    {
        Game.Start();
        var data = new PlayerData();
        // A new PlayerData lists the six levels in order of difficulty.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, data.PlayerLevels);   // by difficulty
        foreach (int id in new[] { 3, 1, 2 })
            data.AddHero(new Hero(StaticData.GetHero(StaticData.GetHeroList(), id)));
        data.PlayerLevels = new List<int> { 3, 1, 2, 6 };
        data.LevelNum = 2;
        data.RestHeroIndex = 1;
        data.AutoSave();
        // AutoSave writes the file at Game.SavePath, and the next line loads it back.
        Assert.True(File.Exists(Game.SavePath));

        var loaded = new PlayerData().AutoLoad();
        Assert.Equal(new[] { 3, 1, 2, 6 }, loaded.PlayerLevels);
        Assert.Equal((2, 1), (loaded.LevelNum, loaded.RestHeroIndex));
        Assert.Equal(new[] { "夜刃", "阿尔文", "塞拉" }, loaded.Team.Select(h => h.Name));
        // Formation numbers follow the order of adding, not the hero ids.
        Assert.Equal(new[] { 0, 1, 2 }, loaded.Team.Select(h => h.fomation));
        // The loaded pile is every hero's pile put together.
        Assert.Equal(data.Team.Sum(h => h.CardsPileOnGames.Count), loaded.CardPile.Count);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, loaded.Team[0].RewardList.Select(c => c.CardID));
        Assert.Equal(60, loaded.Team[0].B_CurrentHP);

        var alvin = StaticData.GetHero(StaticData.GetHeroList(), 1);   // each copy has its own 5 rewards
        new Hero(alvin);
        Assert.Equal(5, new Hero(alvin).RewardList.Count);
        // Each new Hero gets its own five rewards, and the data hero it was built from stays
        // empty.
        Assert.Empty(alvin.RewardList);

        for (int seed = 1; seed <= 20; seed++)
        {
            // Fixed seeds make the twenty rolls repeatable.
            UnityEngine.Random.InitState(seed);
            loaded.SetRewardCard();
            foreach (var hero in loaded.Team)
            {
                // Each roll gives three distinct cards that can be found.
                Assert.Equal(3, hero.Reward_FindCards.Distinct().Count());
                foreach (var card in hero.Reward_FindCards.Select(id => StaticData.GetCard(StaticData.AllCards, id)))
                {
                    Assert.Equal(Card.ObtainMethod.Find, card.Obtain_Method);
                    // A card found must either match the hero's colour and be of its class or
                    // common, or be a grey common card.
                    Assert.True(card.Card_Color == hero.Chara_Color && (card.Card_Class == hero.Chara_Class || card.Card_Class == Clique_Class.通用)
                        || card.Card_Color == Clique_Color.Grey && card.Card_Class == Clique_Class.通用, card.CardTitle);
                }
            }
        }
        loaded.Team[0].Chara_Color = Clique_Color.Green;   // no card of its colour: only the one grey common is left to find
        loaded.SetRewardCard();
        // With no card of the new colour left, at most one card can be found.
        Assert.True(loaded.Team[0].Reward_FindCards.Count <= 1);
    }

    [Fact]
    public void CustomValuesAddUpByNameAndRemove()
    {
        var values = new CustomValues();
        values.Add("Count", 2);
        // Adding under a name that is already present sums into it: 2 + 3, then + 1 = 6.
        values.Add("Count", 3);
        values.Add(new CustomValue { Name = "Count", Value = 1 });
        values.Add(new CustomValue { Name = "Other", Value = 4 });
        // Adding with a name alone creates an entry with value 0.
        values.Add("Zero");
        Assert.True(values.TryGetValue("Count", out int n));
        Assert.Equal(6, n);
        // Entries keep the order in which they were first added.
        Assert.Equal(new[] { "Count", "Other", "Zero" }, values.lists.Select(v => v.Name));
        Assert.Equal(0, values.GetCustomValue("Zero").Value);
        values.Remove("Count");
        values.Remove(values.GetCustomValue("Other"));
        Assert.False(values.TryGetValue("Count", out n));
        // A failed lookup sets the out value to 0.
        Assert.Equal(0, n);
        Assert.Null(values.GetCustomValue("Other"));
        // Only "Zero" is left.
        Assert.Single(values.lists);
    }

    [Fact]
    public void LevelsAreFoundByIdAndByUnusedDifficulty()
    {
        Game.Start();
        var levels = StaticData.GetLevelData();
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, levels.levels.Select(l => l.Difficutly));
        var five = levels.GetLevel(5);
        Assert.Equal((2, 1), (five.PlayerLocation.x, five.PlayerLocation.y));
        Assert.Equal(new[] { 1006, 1008, 1001 }, five.MonsterSet.Select(m => m.MonsterID));
        // An unknown id returns an empty level with LevelID 0 rather than null.
        Assert.Equal(0, levels.GetLevel(99).LevelID);   // missing: an empty level
        Assert.Equal(2, levels.GetLevelByDifficutly(2, new List<int> { 1 }).LevelID);
        // A difficulty whose level is in the used list gives LevelID 0, and so does a difficulty
        // with no level.
        Assert.Equal(0, levels.GetLevelByDifficutly(2, new List<int> { 2 }).LevelID);   // used up
        Assert.Equal(0, levels.GetLevelByDifficutly(9, new List<int>()).LevelID);
    }

    /// <summary>
    /// Accepts any exception whose message contains the rejected text.
    /// </summary>
    static void Rejects(Action parse, string text) =>
        Assert.Contains(text, Assert.ThrowsAny<Exception>(parse).Message);

    [Fact]
    public void CardTextParsers()
    {
        // The type is found in text that has a prefix, but "攻击" without one is rejected.
        Assert.Equal(Card.CardType.攻, Card.GetCardType("1攻击"));
        Assert.Equal(Card.CardType.精, Card.GetCardType("6精"));
        Rejects(() => Card.GetCardType("攻击"), "攻击");
        Assert.Equal(Clique_Color.Black, Card.GetCardColor("黑"));
        Assert.Equal(Clique_Color.Grey, Card.GetCardColor("无"));
        Rejects(() => Card.GetCardColor("红"), "红");
        Assert.Equal(Card.CardRarity.Epic, Card.GetCardRarity("史诗"));
        Rejects(() => Card.GetCardRarity("传说"), "传说");
        Assert.Equal(Clique_Class.暮影刺客, Card.GetCardClass("暮影刺客"));
        Rejects(() => Card.GetCardClass("法师"), "法师");
        Assert.Equal(TargetType.dead, Card.GetTargetType("dead"));
        Rejects(() => Card.GetTargetType("all"), "all");
        Assert.Equal(2, Card.GetCardCost("2"));
        // "X" becomes -1, the same value the X cost carries above.
        Assert.Equal(-1, Card.GetCardCost("X"));
        Assert.Equal(Card.UseType.point, Card.GetUseType("point"));
        Rejects(() => Card.GetUseType("click"), "click");
        Assert.Equal(Card.ObtainMethod.Never, Card.GetObtainMethod("Never"));
        // An empty string and an unknown word both fall back to Find.
        Assert.Equal(Card.ObtainMethod.Find, Card.GetObtainMethod(""));
        Assert.Equal(Card.ObtainMethod.Find, Card.GetObtainMethod("Shop"));
        // Only the text with the "消耗" clause is judged as exiled.
        Assert.True(Card.GetExileJudge("获得2点能量，消耗。"));
        Assert.False(Card.GetExileJudge("获得2点能量。"));
        Assert.False(Card.GetPlayableJudge("FALSE"));
        Assert.True(Card.GetPlayableJudge("TRUE"));
    }

    [Fact]
    public void HeroMonsterSkillAndCharacterTextParsers()
    {
        Game.Start();
        Assert.Equal(Clique_Class.牧师, GameData.Hero.GetClass("牧师"));
        Rejects(() => GameData.Hero.GetClass("骑士"), "骑士");
        // The ids are read in order and turned into the shipped cards.
        Assert.Equal(new[] { "打击", "圣光打击" }, GameData.Hero.GetBasicCards("90100,10100").Select(c => c.CardTitle));
        Rejects(() => GameData.Hero.GetBasicCards("90100,77777"), "77777");

        Assert.Equal(Monster.MonsterIntensity.召唤物, Monster.GetMonsterIntensity("召唤物"));
        Rejects(() => Monster.GetMonsterIntensity("王"), "王");
        Assert.Equal(Monster.ActionAI.Depending, Monster.GetActionAI("Depending"));
        Rejects(() => Monster.GetActionAI("depending"), "depending");
        // Commas split the turns, and slashes split the skills within one turn.
        Assert.Equal(new[] { "17/11", "2" }, Monster.GetActionList("17/11,2").Select(a => string.Join("/", a)));
        // A part that is not a number becomes 0 instead of failing.
        Assert.Equal(new[] { 1, 0 }, Monster.GetAIParam("1,x"));

        Assert.Equal(Skill.ActionType.Summon, Skill.GetActionType("Summon"));
        Rejects(() => Skill.GetActionType("Fly"), "Fly");
        Assert.Equal(TargetType.ally, Skill.GetTargetType("ally"));
        Rejects(() => Skill.GetTargetType("foe"), "foe");
        // An empty selection method falls back to Random, while an unknown word is rejected.
        Assert.Equal(Skill.SelectMethod.Random, Skill.GetSelectType(""));
        Assert.Equal(Skill.SelectMethod.Farest, Skill.GetSelectType("Farest"));
        Rejects(() => Skill.GetSelectType("Far"), "Far");
        // An empty attribute gives nil.
        Assert.Equal(AttributeType.nil, Skill.GetAttributeType(""));
        Assert.Equal(AttributeType.Faith, Skill.GetAttributeType("Faith"));
        Rejects(() => Skill.GetAttributeType("Luck"), "Luck");
        // Only the (x,y) pairs are read, so the single-number group is dropped.
        Assert.Equal(new[] { "1,0", "-1,2" }, Skill.GetTargetLocations("(1,0)(-1,2)(3)").Select(l => l.x + "," + l.y));

        Assert.Equal(Clique_Color.Cyan, Character.GetColor("青"));
        // Black is a card colour but not a character colour.
        Rejects(() => Character.GetColor("黑"), "黑");
        Assert.True(Character.TryGetAttribute("意志", out var attribute));
        Assert.Equal(AttributeType.Volition, attribute);
        // The strength attribute is named 体质 in this game, so "力量" is not found.
        Assert.False(Character.TryGetAttribute("力量", out _));
    }
}
