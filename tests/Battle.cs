using System;
using System.IO;
using System.Linq;
using GameData;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Battles for the tests: a new game of heroes 1, 2, 3 whose save is edited (level, deck, heroes), then Continue and Start fight.
public static class Battle
{
    public static Host Start(int level, Action<PlayerData> edit = null)
    {
        // LevelNum is an index into PlayerLevels, so a level missing from that list gives -1.
        // RestHeroIndex 3 is one past the last index of a three-hero team. edit runs last, so it
        // can override both.
        var host = Camp(save => { save.LevelNum = save.PlayerLevels.IndexOf(level); save.RestHeroIndex = 3; edit?.Invoke(save); });
        host.Run("click Canvas/StartFight");
        return host;
    }

    // a new game's camp, its save edited, then Continue
    public static Host Camp(Action<PlayerData> edit)
    {
        Game.ToCamp();
        return Continue(edit);
    }

    public static Host Continue(Action<PlayerData> edit)
    {
        // This reads the save that Camp's new game wrote, so it must come before Game.Start below.
        var save = Save();
        edit(save);
        File.WriteAllText(Game.SavePath, JsonMapper.ToJson(save));
        // keepSave stops Game.Start from deleting the file just written.
        var host = Game.Start(1, keepSave: true);
        host.Run("click Canvas/Button_Continue");
        return host;
    }

    public static PlayerData Save() => JsonMapper.ToObject<PlayerData>(File.ReadAllText(Game.SavePath));

    /// <summary>
    /// First throws when no hero in the team has this id.
    /// </summary>
    public static Hero Hero(this PlayerData save, int id) => save.Team.First(h => h.CharacterID == id);

    // the team's deck (Start fight saves it as the battle pile): these shipped cards in the first hero's pile, none in the others'
    public static void Deck(this PlayerData save, params int[] ids)
    {
        // With no ids, every pile is left empty.
        foreach (var h in save.Team) h.CardsPileOnGames.Clear();
        save.Team[0].CardsPileOnGames.AddRange(ids.Select(id => new Card(StaticData.GetCard(StaticData.AllCards, id))));
    }

    public static void Until(Host host, Func<bool> done, float seconds = 40)
    {
        // The limit is game time, counted as frames times Time.deltaTime, not wall time. The check
        // runs before every frame, so a condition that never comes true fails the test.
        for (int i = 0; !done(); i++)
        {
            Assert.True(i * Time.deltaTime < seconds, "timed out");
            host.Frames(1);
        }
    }

    // until a hero may play (End turn enabled): that hero's name
    public static string HeroTurn(Host host)
    {
        Until(host, () => Game.Find("Canvas/Button_EndAction").GetComponent<Button>().enabled && BattleManager.INSTANCE.bPlayerTurn);
        host.Frames(15);
        return BattleManager.INSTANCE.T_ActChara.name;
    }

    // End turn, n times: the hero whose turn it then is
    public static string EndTurns(Host host, int n)
    {
        string hero = null;
        // With n of 0, this returns null.
        for (int i = 0; i < n; i++) { host.Run("click Canvas/Button_EndAction"); hero = HeroTurn(host); }
        return hero;
    }

    public static Transform Chara(string name) => Game.Find("CharacterList/" + name).transform;
    public static Character Me(string name) => Chara(name).GetComponent<CharacterInstance>().Me;
    public static CardInstance Card(string title) => Game.Find("Canvas/HandPanel/" + title).GetComponent<CardInstance>();

    /// <summary>
    /// Invariant culture keeps the decimal point a '.' under any locale.
    /// </summary>
    public static string At(Vector3 p) => FormattableString.Invariant($"{p.x} {p.y}");

    // press a hand card, drag it to a screen point, let go
    public static void Play(Host host, string title, string point = "960 600")
    {
        // The press lands at 960 150 on the hand card. The drag and release then go to the target
        // point, which defaults to 960 600.
        host.Run($"press Canvas/HandPanel/{title} 960 150");
        host.Run("drag " + point);
        host.Run("release " + point);
    }

    // Button_Move, then click the hex at `to`
    public static void Move(Host host, Location to)
    {
        host.Run("click Canvas/Button_Move");
        host.Run("mouse " + At(Host.ScreenPoint(HexManager.INSTANCE.Find(to).gameObject)));
        // Button 0 is the left button.
        host.Run("down 0");
        host.Run("up 0");
        host.Run("wait 1");
    }
}
