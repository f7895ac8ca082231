/*
 * Plays jobs 7 to 12 and one card rule in battle. Each test uses Battle to edit a new game's save
 * (level, deck, hero stats) before Continue and Start fight. It then waits frame by frame for a
 * hero's turn, plays cards by dragging them, moves with Button_Move and ends turns. Checks read HP
 * texts, pile counters, buff icons and hex highlights from the scene, live stats from each
 * CharacterInstance's Me, and the saved JSON through Battle.Save. Each test ends by requiring that
 * no exception was logged.
 */
using System.Linq;
using GameData;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Battle;

public class JobTests7to12
{
    static bool Shown(string path) => Game.Find(path).activeInHierarchy;
    /// <summary>
    /// The HP bar text reads current/max, as in 52/60.
    /// </summary>
    static string Hp(string chara) => Game.Text($"CharacterList/{chara}/Canvas/HP_Bar/HP");
    static HexGrid Hex(Character c) => HexManager.INSTANCE.Find(c.B_location);
    /// <summary>
    /// Gives the location as a value tuple, so asserts compare x and y only.
    /// </summary>
    static (int, int) Pos(Character c) => (c.B_location.x, c.B_location.y);

    [Fact]
    public void Job7_HeroTurnMarksPlaysMovesAndDiscards()
    {
        // 夜刃 (first by speed) draws the whole deck of 6; the team's draws add up to 4
        var host = Start(1, s => { s.Deck(21301, 20100, 21112, 10100, 12309, 10301); s.Hero(3).Draws = 4; s.Hero(1).Draws = 0; s.Hero(2).Draws = 0; });
        Assert.Equal("夜刃", HeroTurn(host));
        Assert.Equal("3/3", Game.Text("Canvas/Mana/Text"));
        Assert.Equal(6, Game.Find("Canvas/HandPanel").transform.childCount);
        Assert.False(Card("圣光打击").bPlayable);                       // another hero's colour: greyed
        Assert.Equal(new Color32(180, 180, 180, 255), (Color32)Card("圣光打击").CardGround.color);

        Play(host, "飞刀连射");                                         // drag card: 3 飞刀 into the hand
        Assert.Equal(3, Game.Find("Canvas/HandPanel").GetComponentsInChildren<CardInstance>().Count(c => c.name == "飞刀"));
        var me = Me("夜刃");
        var goblin = Chara("哥布林[1]").GetComponent<CharacterInstance>().Me;
        // A free hex within 夜刃's move range and next to 哥布林[1], from which 影袭 is then played on
        // that goblin.
        var next = HexManager.INSTANCE.hexGrids.First(h => h.T_Character == null && h.GetDistance(me.B_location) <= me.B_Move && h.GetDistance(goblin.B_location) == 1);
        Move(host, next.location);
        Assert.Equal((next.location.x, next.location.y), Pos(me));
        // Moving updates both the hero's B_location and the hex's T_Character.
        Assert.Equal(Chara("夜刃"), next.T_Character);
        Play(host, "影袭", At(Host.ScreenPoint(Chara("哥布林[1]").gameObject)));   // point card: 40% of 16 意志
        // 7 damage is taken off the goblin's full Health.
        Assert.Equal($"{goblin.Health - 7}/{goblin.Health}", Hp("哥布林[1]"));
        // 1 of 3 mana is left, so 飞刀连射 and 影袭 cost 2 together.
        Assert.Equal("1/3", Game.Text("Canvas/Mana/Text"));
        Assert.False(Card("暗杀").bPlayable);                           // costs 2: red cost
        Assert.Equal(new Color32(255, 82, 63, 255), (Color32)Card("暗杀").Costs.color);

        host.Run("click Canvas/Button_EndAction");                      // 7 cards > 4 draws: discard 3
        // The hand of 7 is the 6 drawn, less the 2 played, plus the 3 飞刀.
        Assert.Equal("弃掉3张手牌", Game.Text("Canvas/ChooseCardPanel(Clone)/Title"));
        for (int i = 0; i < 3; i++) host.Run("click Canvas/ChooseCardPanel(Clone)/HandPanel/飞刀/Button");
        host.Run("click Canvas/ChooseCardPanel(Clone)/Button");
        Assert.Equal("5", Game.Text("Canvas/DiscardPile/Text"));        // the two played and the three chosen
        // After 夜刃, the turn order of the heroes is 塞拉 and then 阿尔文.
        Assert.Equal("塞拉", HeroTurn(host));
        host.Run("click Canvas/Button_EndAction");
        Assert.Equal("阿尔文", HeroTurn(host));
        Play(host, "狂暴");                                             // 2 层封技 on himself: skill cards forbidden
        Assert.True(Shown("CharacterList/阿尔文/Canvas/Name/Debuff"));
        Assert.True(Shown("Canvas/HandPanel/治愈祈愿/ForbiddenIcon"));
        Assert.False(Card("治愈祈愿").bPlayable);
        // Only skill cards are forbidden, so 圣光打击 stays playable.
        Assert.True(Card("圣光打击").bPlayable);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void Job8_MonstersActByTheirAiAndASummonedImpTakesItsTurn()
    {
        // level 5: summoner (Depending), gargoyle and goblin (Polling); no cards, so no discards
        var host = Start(5, s => s.Deck());
        Assert.Equal("夜刃", HeroTurn(host));
        var me = Me("夜刃");
        var summoner = Me("召唤师");
        var goblin = Me("哥布林");
        // The goblin's starting hex, kept to show that it has moved by the end of round 1.
        var from = Pos(goblin);
        // 3 hexes from the summoner: from round 2 on it summons (1 < distance <= 3)
        Move(host, HexManager.INSTANCE.hexGrids.First(h => h.T_Character == null && h.GetDistance(me.B_location) <= me.B_Move && h.GetDistance(summoner.B_location) == 3).location);
        // Three End turns bring the turn back to 夜刃, so a full round passes, the monsters' turns
        // included.
        Assert.Equal("夜刃", EndTurns(host, 3));
        // 60 - (4 + 50% of 8) = 60 - 8 = 52.
        Assert.Equal("52/60", Hp("塞拉"));                               // the goblin walked up to the nearest hero and bit: 4 + 50% of 8
        Assert.NotEqual(from, Pos(goblin));
        // The goblin stopped next to 塞拉, the hero it bit.
        Assert.Equal(1, Hex(goblin).GetDistance(Me("塞拉").B_location));
        Assert.Equal("12", Game.Text("CharacterList/石像鬼/Canvas/HP_Bar/Img_ExtraHP/Text"));  // 石肤
        Assert.True(Shown("CharacterList/石像鬼/Canvas/Name/Buff"));      // 挑衅
        Assert.True(Shown("CharacterList/召唤师/Canvas/Name/Buff"));      // 战吼 (+2 体质) on the allies on and around its target

        Assert.Equal("夜刃", EndTurns(host, 3));                         // round 2: the summoner calls a 小鬼 beside it
        var imp = Me("小鬼");
        var born = Pos(imp);
        Assert.Equal(1, Hex(imp).GetDistance(summoner.B_location));
        // A fresh 小鬼 at its full 16 HP, with its own portrait on the AT bar.
        Assert.Equal("16/16", Hp("小鬼"));
        Assert.True(Shown("Canvas/AT_Bar/小鬼"));
        EndTurns(host, 2);                                                // round 3: the 小鬼's own turn, toward the heroes
        Assert.NotEqual(born, Pos(imp));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void Job9_InspectMonstersStatesSelectionAndCamera()
    {
        // 夜刃 gets Range 9, since 破绽 is later played on the goblin with no move first.
        var host = Start(1, s => { s.Deck(21404, 21108, 20200, 20200); s.Hero(3).Range = 9; });
        HeroTurn(host);
        var goblin = Chara("哥布林[1]");
        // Cast to Monster for its NextSkill.
        var g = (Monster)goblin.GetComponent<CharacterInstance>().Me;
        string describe = "CharacterList/哥布林[1]/Canvas/HP_Bar/IntentionPanel/IntentionPanel/Describe";
        host.Run("mouse CharacterList/哥布林[1] 0 30");                 // on its base, beside the model
        host.Run("down 0");
        host.Run("up 0");
        // Clicking a monster shows its intention text and colours the hexes: its own hex as moving
        // range, some hexes as skill range, and its next skill's target hex.
        Assert.Equal("哥布林将对攻击范围内最近的敌方造成8点伤害", Game.Text(describe + "/Text"));
        Assert.Equal(HexGrid.ShowingType.Enemy_MovingRange, Hex(g).showingType);
        Assert.Contains(HexManager.INSTANCE.hexGrids, h => h.showingType == HexGrid.ShowingType.Enemy_SkillRange);
        Assert.Equal(HexGrid.ShowingType.Enemy_SkillTarget, Hex(g.NextSkill.Target).showingType);
        // A click on empty screen clears the intention and the hex colours.
        host.Run("mouse 100 100");
        host.Run("down 0");
        host.Run("up 0");
        Assert.False(Shown(describe));
        Assert.Equal(HexGrid.ShowingType.Normal, Hex(g).showingType);

        Play(host, "连击");                                               // a trigger card on 夜刃
        string intention = "CharacterList/夜刃/Canvas/Name/HeroIntention";
        // enter and exit hover the pointer over the icon: its content shows, then hides.
        host.Run("enter " + intention);
        Assert.Equal("连击", Game.Text(intention + "/ContentPanel/BuffContentUI(Clone)/Text_Title"));
        host.Run("exit " + intention);
        Assert.False(Shown(intention + "/ContentPanel"));
        Play(host, "破绽", At(Host.ScreenPoint(goblin.gameObject)));      // 易伤 on the goblin
        host.Run("enter CharacterList/哥布林[1]/Canvas/Name/Debuff");
        // 易伤 is shown with its layer count, 1.
        Assert.Equal("易伤( 1层)", Game.Text("CharacterList/哥布林[1]/Canvas/Name/Debuff/ContentPanel/BuffContentUI(Clone)/Text_Title"));
        host.Run("mouse CharacterList/夜刃/Model");                       // over the model: its states
        Assert.Equal("连击", Game.Text("CharacterList/夜刃/Canvas/Name/StateDiscribe/连击/Text_Title"));

        host.Run("click CharacterList/哥布林[1]/Canvas/Name");            // select: highlighted; right click clears
        var light = goblin.Find("Model").GetComponent<HighlightingSystem.Highlighter>();
        Assert.True(light.constant);
        // Pressing and releasing mouse button 1 clears the Highlighter's constant flag that
        // selection set.
        host.Run("down 1");
        host.Run("up 1");
        Assert.False(light.constant);

        host.Run("scroll 1");                                             // zoom in, down to the least field of view
        Assert.Equal(42, Camera.main.fieldOfView);
        var before = Host.ScreenPoint(goblin.gameObject);
        host.Run("mouse 900 500");                                        // middle drag pans with the mouse
        host.Run("down 2");
        host.Run("mouse 1000 500");
        host.Run("up 2");
        // Dragging 100 pixels right with the middle button moves the goblin right on screen as
        // well.
        Assert.True(Host.ScreenPoint(goblin.gameObject).x > before.x);
        host.Run("down 1");                                               // right drag turns
        host.Run("mouse 1100 500");
        host.Run("up 1");
        Assert.NotEqual(0, Camera.main.transform.localEulerAngles.y);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// Checks HP rather than presence, so a monster still under CharacterList at 0 HP counts as
    /// gone.
    /// </summary>
    static bool MonstersLeft() => Game.Find("CharacterList").GetComponentsInChildren<CharacterInstance>().Any(c => c.Me is Monster && c.Me.B_CurrentHP > 0);

    [Fact]
    public void Job10_VictorySavesTheNextDayDefeatGoesBackToCamp()
    {
        // 夜刃 with 500 体质 throws 飞刀 at the nearest goblin until none is left
        var host = Start(1, s => { s.Deck(21104, 21104, 21104, 21104); s.Hero(3).Strength = 500; });
        HeroTurn(host);
        while (MonstersLeft()) Play(host, "飞刀");
        host.Run("wait 1");
        Assert.Equal("战斗胜利！", Game.Text("Canvas/NotificaionPanel/Text"));
        // Two more seconds for the return to camp.
        host.Run("wait 2");
        Assert.Equal("Prepare", SceneManager.GetActiveScene().name);
        Assert.Equal("第1天", Game.Text("Canvas/Panel_Title/Text"));
        Assert.True(Shown("Canvas/RewardPanel(Clone)"));
        var save = Save();
        // Victory moves LevelNum from 0 to 1 and sets RestHeroIndex from the 3 that Battle.Start
        // gave it to 0.
        Assert.Equal(1, save.LevelNum);
        Assert.Equal(0, save.RestHeroIndex);
        // Each hero gets 3 cards to find and has its B_Energy set to 0.
        Assert.All(save.Team, h => Assert.Equal(3, h.Reward_FindCards.Count));
        Assert.All(save.Team, h => Assert.Equal(0, h.B_Energy));
        Assert.Equal(0, Engine.ExceptionCount);

        // every hero at 1 HP: the goblins finish them
        host = Start(1, s => { s.Deck(); s.Team.ForEach(h => h.B_CurrentHP = 1); });
        // With no cards to play, this clicks End turn whenever a hero may act, until defeat brings
        // back the Prepare scene; the limit is 120 seconds instead of the default 40.
        Until(host, () =>
        {
            if (SceneManager.GetActiveScene().name == "HexBattle" && BattleManager.INSTANCE.bPlayerTurn && Game.Find("Canvas/Button_EndAction").GetComponent<Button>().enabled)
                host.Run("click Canvas/Button_EndAction");
            return SceneManager.GetActiveScene().name == "Prepare";
        }, 120);
        host.Run("wait 1");
        Assert.Equal("第0天", Game.Text("Canvas/Panel_Title/Text"));
        // Defeat leaves LevelNum at 0 and the camp at day 0.
        Assert.Equal(0, Save().LevelNum);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void Job11_RestRewardsOnePanelPerHero()
    {
        const string panel = "Canvas/RewardPanel(Clone)", rewards = panel + "/MainPanel/Rewards/";
        // Day 1 with hero index 0 resting; 塞拉 is put at 30 HP for the heal check.
        var host = Camp(s => { s.LevelNum = 1; s.RestHeroIndex = 0; s.SetRewardCard(); s.Hero(2).B_CurrentHP = 30; });
        // One reward panel comes per hero, in team order: 阿尔文, then 塞拉, then 夜刃.
        Assert.Equal("昨夜的休整中，阿尔文选择了：", Game.Text(panel + "/Panel_Title"));
        host.Run("click " + rewards + "发现");                             // pick 1 of 3
        var offered = Game.Find(panel + "/SelectPanel/CardPanel").transform;
        Assert.Equal(3, offered.childCount);
        var picked = offered.GetChild(0).GetComponent<CardInstance>().theCard.CardID;
        host.Run("click " + Host.PathOf(offered.GetChild(0)));
        host.Run("wait 1");
        Assert.Equal(10, Save().Hero(1).CardsPileOnGames.Count);
        // The picked card goes to the end of 阿尔文's deck: 9 + 1 = 10.
        Assert.Equal(picked, Save().Hero(1).CardsPileOnGames.Last().CardID);

        Assert.Equal("昨夜的休整中，塞拉选择了：", Game.Text(panel + "/Panel_Title"));
        host.Run("click " + rewards + "休息");                             // heal 30% of 60
        // 30 + 30% of 60 = 30 + 18 = 48.
        Assert.Equal("48/60", Hp("塞拉"));

        Assert.Equal("昨夜的休整中，夜刃选择了：", Game.Text(panel + "/Panel_Title"));
        host.Run("click " + rewards + "提升");                             // 5 points
        const string board = panel + "/ClickBoxPanel/Text_Borad/";
        host.Run("click " + board + "Strength/Add");
        host.Run("click " + board + "Speed/Minus");                       // never raised: stays
        host.Run("click " + board + "Range/Add");                         // costs 5 of the 4 left: refused
        // Speed stays 14 and Range stays 1, with 4 points left after one Strength.
        Assert.Equal(("14", "1", "4"), (Game.Text(board + "Speed/Number"), Game.Text(board + "Range/Number"), Game.Text(board + "LeftNumber/image/Text")));
        // The last 4 points all go to Strength, 5 in all, so the save's 12 becomes 17.
        for (int i = 0; i < 4; i++) host.Run("click " + board + "Strength/Add");
        Assert.Equal("0", Game.Text(panel + "/ClickBoxPanel/Text_Borad/LeftNumber/image/Text"));
        host.Run("click " + panel + "/ClickBoxPanel/Button_ConFirm");
        Assert.Equal(17, Save().Hero(3).Strength);
        // After the third hero's choice no reward panel remains.
        Assert.Empty(Game.Find("Canvas").GetComponentsInChildren<UI_RewardPanel>());
        Assert.Equal(0, Engine.ExceptionCount);

        // the next day: 休息 cools down, 进化 and 遗忘
        host = Continue(s => s.RestHeroIndex = 0);
        // Continuing from the same save brings the panels back, and 阿尔文's 进化 evolves the first
        // card listed under him.
        host.Run("click " + rewards + "进化");
        var card = Game.Find(panel + "/ScrollPanel/ViewPanel/Content/阿尔文/SortContent").transform.GetChild(0);
        int evolved = card.GetComponent<CardInstance>().theCard.CardID;
        host.Run("click " + Host.PathOf(card));
        host.Run("click " + panel + "/ScrollPanel/Button_Confirm");
        host.Run("wait 3");
        // Exactly one of 阿尔文's cards is marked evolved, and it is the one clicked.
        Assert.Equal(evolved, Save().Hero(1).CardsPileOnGames.Single(c => c.bUpdated).CardID);
        Assert.Equal("2天后可以使用", Game.Text(rewards + "休息/TextPanel"));
        // While it cools down, the 休息 choice has no Button at all.
        Assert.Null(Game.Find(rewards + "休息").GetComponent<Button>());
        host.Run("click " + rewards + "遗忘");
        host.Run("click " + Host.PathOf(Game.Find(panel + "/ScrollPanel/ViewPanel/Content/塞拉/SortContent").transform.GetChild(0)));
        // 遗忘 takes the clicked card out of 塞拉's deck: 9 - 1 = 8.
        Assert.Equal(8, Save().Hero(2).CardsPileOnGames.Count);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void Job12_TestConsole()
    {
        var host = Start(1, s => s.Deck(20200, 20200, 20200, 20200));
        HeroTurn(host);
        // Console commands are typed into the input field; card20100 puts a playable 影袭 in hand.
        host.Run("type Canvas/InputField card20100");
        Assert.True(Card("影袭").bPlayable);
        host.Run("type Canvas/InputField SetEnergy 9");
        // SetEnergy may go over the maximum: 9 of 3.
        Assert.Equal("9/3", Game.Text("Canvas/Mana/Text"));
        host.Run("type Canvas/InputField GetBuff 25");                    // 眩晕: no card, no move
        Assert.True(Shown("CharacterList/夜刃/Canvas/Name/Debuff"));
        Assert.True(Shown("Canvas/HandPanel/影袭/ForbiddenIcon"));
        // Stun also makes Button_Move not interactable.
        Assert.False(Game.Find("Canvas/Button_Move").GetComponent<Button>().interactable);
        // Two frames per command catch the shake midway; the model is back at rest after ten
        // frames per command and a further second.
        host.FramesPerCommand = 2;
        host.Run("type Canvas/InputField 1");                             // every model shakes
        Assert.NotEqual(Vector3.zero, Chara("哥布林").Find("Model").localPosition);
        host.FramesPerCommand = 10;
        host.Run("wait 1");
        Assert.Equal(Vector3.zero, Chara("哥布林").Find("Model").localPosition);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ExiledFlyingKnifeDealsItsExileDamageOnce()
    {
        var host = Start(1, s => s.Deck(21104, 21104, 21104, 21104));
        HeroTurn(host);
        var goblins = Game.Find("CharacterList").GetComponentsInChildren<CharacterInstance>().Select(c => c.Me).OfType<Monster>().ToList();
        Play(host, "飞刀");
        host.Run("wait 2");
        // 30% of 12 is 3.6 and 60% is 7.2; the expected 4 + 8 = 12 takes each of them rounded up.
        Assert.Equal(4 + 8, goblins.Sum(m => m.Health - m.B_CurrentHP));   // 30% of 12 体质 played, 60% exiled
        // One card has been exiled.
        Assert.Equal("1", Game.Text("Canvas/ExilePile/Text"));
        // 16 意志 + 1 for the exiled 飞刀 = 17.
        Assert.Equal(17, Me("夜刃").B_Volition);                            // 残影: +1 意志 per card exiled
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
