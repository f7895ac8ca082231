/*
 * Plays the first six jobs end to end. Each test drives the scenes with Host commands (clicks,
 * mouse moves and presses, typed values, waits in seconds), then checks the active scene, UI
 * texts, child counts and the saved JSON. A test that needs an earlier save runs Game.ToCamp and
 * may edit PlayerData.json as raw JSON through EditSave. It then starts a new Host that keeps the
 * file and clicks Continue, so the game rebuilds from that save. Each test ends by requiring that
 * no exception was logged.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 1-6 of DESIGN.md, each played through the host on the shipped data.
public class JobTests1to6
{
    static string Scene => SceneManager.GetActiveScene().name;
    static bool Active(string path) => Game.Find(path).activeInHierarchy;
    /// <summary>
    /// Looks the path up under the Canvas with Transform.Find, which gives null when nothing is
    /// there, so a closed panel can be checked as gone.
    /// </summary>
    static bool Exists(string path) => Game.Find("Canvas").transform.Find(path) != null;
    static CharacterInstance Chara(string name) => Game.Find("CharacterList/" + name).GetComponent<CharacterInstance>();
    /// <summary>
    /// Drops the height (y), so two objects count as on the same hex when their x and z match.
    /// </summary>
    static Vector2 XZ(Component c) => new Vector2(c.transform.position.x, c.transform.position.z);

    /// <summary>
    /// Parses and rewrites the whole save as JSON nodes, so only the edited keys change; the tests
    /// then start a Host with keepSave and click Continue so that the edit is read.
    /// </summary>
    static void EditSave(System.Action<JsonNode> edit)
    {
        var save = JsonNode.Parse(File.ReadAllText(Game.SavePath));
        edit(save);
        File.WriteAllText(Game.SavePath, save.ToJsonString());
    }

    [Fact]
    public void Job1_StartMenu_ContinueInfoHelpAndNewGameOverASave()
    {
        // ToCamp leaves a save behind, which lets Continue lead to the Prepare scene and makes New
        // game ask before overwriting.
        Game.ToCamp();
        var host = Game.Start(keepSave: true);
        host.Run("click Canvas/Button_Continue");
        Assert.Equal("Prepare", Scene);

        // A second fresh Host on the same kept save returns to the start menu for the Info and
        // Help checks.
        host = Game.Start(keepSave: true);
        host.Run("click Canvas/Button_Info");
        Assert.Equal("公告", Game.Text("Canvas/UI_Notification(Clone)/Title"));
        // The Info notice shows no Yes button, only Leave.
        Assert.False(Active("Canvas/UI_Notification(Clone)/Yes"));
        host.Run("click Canvas/UI_Notification(Clone)/Leave");
        Assert.False(Exists("UI_Notification(Clone)"));

        host.Run("click Canvas/Button_Help");
        host.Run("click Canvas/UI_HelpPanel(Clone)/Labels/卡牌");
        var content = Game.Find("Canvas/UI_HelpPanel(Clone)/ContentPanel").transform;
        // Choosing the 卡牌 label puts that section last among ContentPanel's children.
        Assert.Equal("卡牌", content.GetChild(content.childCount - 1).name);
        host.Run("click Canvas/UI_HelpPanel(Clone)/Leave");
        Assert.False(Exists("UI_HelpPanel(Clone)"));

        host.Run("click Canvas/Button_NewGame");
        Assert.Equal("通知", Game.Text("Canvas/UI_Notification(Clone)/Title"));
        Assert.Contains("覆盖", Game.Text("Canvas/UI_Notification(Clone)/Content/Notification"));
        // Answering No to the overwrite question keeps the start menu and closes the notice; Yes
        // goes on to team selection.
        host.Run("click Canvas/UI_Notification(Clone)/No");
        Assert.Equal("StartMenu", Scene);
        Assert.False(Exists("UI_Notification(Clone)"));
        host.Run("click Canvas/Button_NewGame");
        host.Run("click Canvas/UI_Notification(Clone)/Yes");
        Assert.Equal("SelectCharacter", Scene);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void Job2_SelectTeam_InfoDeckAddRemoveStart()
    {
        var host = Game.Start();
        host.Run("click Canvas/Button_NewGame");
        const string info = "Canvas/SelectCharacter/CharacterInfo/";
        // Selecting hero 1 fills the info panel from its data: name, class, talent, health 80,
        // speed 8 and one model.
        host.Run("click " + Game.HeroButton(1));
        Assert.Equal("阿尔文", Game.Text(info + "CharacterName/Text"));
        Assert.Equal("圣教军", Game.Text(info + "CharacterClass/Text"));
        Assert.StartsWith("虔信", Game.Text(info + "Text_Talent/Talent"));
        Assert.Equal("生命：80", Game.Text(info + "Text_Borad/Health"));
        Assert.Equal("速度：8", Game.Text(info + "Text_Borad/Speed"));
        Assert.Equal(1, Game.Find(info + "ModelPanel/Model").transform.childCount);

        host.Run("click " + info + "Button_CardPile");
        Assert.True(Active("Canvas/ViewCardPile"));
        // The viewer holds the hero's 9 starting cards and is emptied again when left.
        Assert.Equal(9, Game.Find("Canvas/ViewCardPile/CardPanel/ScrollRect/ViewPanel/Content").transform.childCount);
        host.Run("click Canvas/ViewCardPile/Button_Leave");
        Assert.False(Active("Canvas/ViewCardPile"));
        Assert.Equal(0, Game.Find("Canvas/ViewCardPile/CardPanel/ScrollRect/ViewPanel/Content").transform.childCount);

        var start = Game.Find("Canvas/SelectCharacter/Button_Start").GetComponent<Button>();
        host.Run("click " + Game.HeroButton(2));
        // Start is off with two heroes chosen and on with three.
        Assert.False(start.interactable);
        host.Run("click " + Game.HeroButton(3));
        Assert.True(start.interactable);
        host.Run("click " + Game.HeroButton(4)); // team is full: not added
        // Clicking a team slot takes that hero out; hero 4 then fills the emptied middle slot, so
        // the slots read 1, 4, 3.
        host.Run("click Canvas/SelectCharacter/Team/TeamPanel/Character_2");
        Assert.False(start.interactable);
        host.Run("click " + Game.HeroButton(4));
        Assert.True(start.interactable);
        var slots = Game.Find("Canvas/SelectCharacter/Team/TeamPanel").transform;
        Assert.Equal(new[] { "Character_1", "Character_4", "Character_3" },
            Enumerable.Range(0, 3).Select(i => slots.GetChild(i).name));

        host.Run("click Canvas/SelectCharacter/Button_Start");
        Assert.Equal("Prepare", Scene);
        // The save lists the team as 1, 3, 4, not in slot order, with fomation 0, 1, 2 along that
        // list.
        var team = JsonNode.Parse(File.ReadAllText(Game.SavePath))["Team"].AsArray();
        Assert.Equal(new[] { 1, 3, 4 }, team.Select(h => (int)h["CharacterID"]));
        Assert.Equal(new[] { 0, 1, 2 }, team.Select(h => (int)h["fomation"]));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void Job3_Camp_DayFormationSwapStartFightAndFinish()
    {
        var host = Game.ToCamp(1, 2, 3);
        // A new camp is day 0 on a 7-hex grid, with hero 1 (阿尔文) on the centre hex (1,1).
        Assert.Equal("第0天", Game.Text("Canvas/Panel_Title/Text"));
        Assert.Equal(7, HexManager.INSTANCE.hexGrids.Count);
        var center = HexManager.INSTANCE.Find(1, 1);
        Assert.Equal(XZ(center), XZ(Chara("阿尔文")));
        var hexOfNightblade = XZ(Chara("夜刃"));

        host.Run("mouse CharacterList/阿尔文 0 50"); // beside the model: the hero's own collider
        host.Run("down 0");
        // Dropping 阿尔文 on 夜刃 swaps the two heroes' hexes.
        host.Run("mouse CharacterList/夜刃");
        host.Run("up 0");
        Assert.Equal(hexOfNightblade, XZ(Chara("阿尔文")));
        Assert.Equal(XZ(center), XZ(Chara("夜刃")));

        host.Run("click Canvas/StartFight");
        Assert.Equal("HexBattle", Scene);
        var team = JsonNode.Parse(File.ReadAllText(Game.SavePath))["Team"].AsArray();
        // The swap exchanged formations, 阿尔文 from 0 to 2 and 夜刃 from 2 to 0, while 塞拉 keeps 1; in
        // team order that gives 2, 1, 0.
        Assert.Equal(new[] { 2, 1, 0 }, team.Select(h => (int)h["fomation"]));

        // LevelNum set to the number of levels points one past the last level, so Continue opens
        // the finish panel instead of a camp.
        EditSave(s => s["LevelNum"] = s["PlayerLevels"].AsArray().Count);
        host = Game.Start(keepSave: true);
        host.Run("click Canvas/Button_Continue");
        Assert.True(Active("Canvas/FinishPanel"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void Job4_DeckViewer_SortedDeckAndBattlePiles()
    {
        var host = Game.ToCamp(1, 2, 3);
        host.Run("click Canvas/CardPile");
        const string panel = "Canvas/UI_Cardpile_Panel(Clone)";
        string[] Titles() => Game.Find(panel + "/AllCards/Background/ScrollRect/ViewPanel/Content").transform
            .Cast<Transform>().Select(t => t.Find("SortTitle").GetComponent<Text>().text).ToArray();
        // By default the deck is grouped per hero, in team order, 9 cards each.
        Assert.Equal(new[] { "阿尔文 :  9张牌", "塞拉 :  9张牌", "夜刃 :  9张牌" }, Titles());
        // Dropdown value 1 regroups by card kind, and value 2 by card type with attacks first;
        // either way the group counts still add up to the 27 cards.
        host.Run($"type {panel}/AllCards/Background/Dropdown 1");
        Assert.Equal(new[] { "通用", "教会", "异界" }, Titles().Select(t => t.Split(' ')[0]));
        host.Run($"type {panel}/AllCards/Background/Dropdown 2");
        Assert.Equal("攻击", Titles()[0].Split(' ')[0]);
        Assert.Equal(27, Titles().Sum(t => int.Parse(t.Split(' ').Last().Replace("张牌", ""))));
        host.Run($"click {panel}/AllCards/Background/Leave");
        Assert.False(Exists("UI_Cardpile_Panel(Clone)"));

        host.Run("click Canvas/StartFight");
        // Waits for the battle's setup and its first draws, the same 8 seconds that Job6 spends.
        host.Run("wait 8");
        // Each battle pile opens the same panel with its own title and no sort dropdown, and its
        // group title repeats the pile's counter.
        foreach (var (pile, title) in new[] { ("DrawPile", "抽牌堆"), ("DiscardPile", "弃牌堆"), ("ExilePile", "消耗牌堆") })
        {
            host.Run("click Canvas/" + pile);
            Assert.Equal(title, Game.Text(panel + "/AllCards/Background/Image_Title/Text"));
            Assert.False(Active(panel + "/AllCards/Background/Dropdown"));
            Assert.Equal("剩余" + Game.Text($"Canvas/{pile}/Text") + "张牌",
                Titles()[0].Split(' ')[0]);
            host.Run($"click {panel}/AllCards/Background/Leave");
        }
        // 23 = 27 - 4: the first draw of 2 and 夜刃's 2 have left the draw pile.
        Assert.Equal("23", Game.Text("Canvas/DrawPile/Text"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void Job5_SettingsAndCharacterPanel()
    {
        var host = Game.ToCamp(1, 2, 3);
        host.Run("click Canvas/CharacterColumn/Character_Button(Clone)[0]");
        Assert.Equal("阿尔文", Game.Text("Canvas/CharacterPanel(Clone)/Panel/CharacterName/Text"));
        // The panel shows health as current / max, 80 / 80 for a new hero.
        Assert.Equal("生命：80 / 80", Game.Text("Canvas/CharacterPanel(Clone)/Panel/Text_Borad/Health"));
        host.Run("click Canvas/CharacterPanel(Clone)/Leave");
        Assert.False(Exists("CharacterPanel(Clone)"));

        host.Run("click Canvas/Setting");
        // Help opens while the settings panel stays, which then closes only through its own Leave.
        host.Run("click Canvas/UI_Setting(Clone)/Help");
        Assert.True(Active("Canvas/UI_HelpPanel(Clone)"));
        host.Run("click Canvas/UI_HelpPanel(Clone)/Leave");
        host.Run("click Canvas/UI_Setting(Clone)/Leave");
        Assert.False(Exists("UI_Setting(Clone)"));
        host.Run("click Canvas/Setting");
        // Save and quit returns to the start menu.
        host.Run("click Canvas/UI_Setting(Clone)/SaveQuit");
        Assert.Equal("StartMenu", Scene);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void Job6_BattleSetUp_LevelFromSaveHeroesMonstersAtBarFirstDraw()
    {
        Game.ToCamp(1, 2, 3);
        // A new game's LevelNum is 0, so it picks the first entry and this battle is level 3.
        EditSave(s => s["PlayerLevels"] = new JsonArray(3, 1, 2, 4, 5, 6));
        var host = Game.Start(keepSave: true);
        host.Run("click Canvas/Button_Continue");
        host.Run("click Canvas/StartFight");
        host.Run("wait 1");
        // One second in, the start notice is up; the further 7 seconds reach the first hero's
        // turn.
        Assert.Equal("开始战斗", Game.Text("Canvas/NotificaionPanel/Text"));
        host.Run("wait 7");

        // level 3: heroes around PlayerLocation (0,4) by formation 0, 1, 2
        var at = HexManager.INSTANCE.Find(0, 4);
        foreach (var (name, f) in new[] { ("阿尔文", 0), ("塞拉", 1), ("夜刃", 2) })
            Assert.Equal(XZ(at.GetNeighbor(f)), XZ(Chara(name)));
        var monsters = Game.Find("CharacterList").GetComponentsInChildren<CharacterInstance>()
            .Where(c => c.Me.Chara_Type == Chara_Type.Monsters).ToList();
        // Names are sorted, so the order of the monsters under CharacterList does not matter to
        // the check.
        Assert.Equal(new[] { "恶狼", "恶狼", "狗头人萨满" }, monsters.Select(m => m.Me.Name).OrderBy(n => n));
        Assert.All(monsters, m => Assert.True(m.transform.Find("Canvas/HP_Bar/IntentionPanel").gameObject.activeInHierarchy));

        // AT bar, right to left by speed: the fastest acts first
        var bar = Game.Find("Canvas/AT_Bar").transform;
        var speeds = Enumerable.Range(0, bar.childCount).Select(i => bar.GetChild(i))
            .OrderByDescending(t => t.GetComponent<RectTransform>().anchoredPosition.x)
            .Select(t => t.GetComponent<Character_AT_Img>().T_charactor.GetComponent<CharacterInstance>().Me.Speed).ToList();
        // Six portraits stand for the three heroes and the three monsters.
        Assert.Equal(6, speeds.Count);
        // Ordered by anchored x from the right, the speeds must never rise, so the rightmost
        // portrait is the fastest.
        Assert.Equal(speeds.OrderByDescending(s => s), speeds);
        Assert.Equal("轮到夜刃行动", Game.Text("Canvas/NotificaionPanel/Text"));
        // the first draw (2) and 夜刃's draws (2)
        Assert.Equal(4, Game.Find("Canvas/HandPanel").transform.childCount);
        // 23 = 27 - 4, the four cards now in hand.
        Assert.Equal("23", Game.Text("Canvas/DrawPile/Text"));
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
