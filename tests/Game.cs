/*
 * Sets up each test's game. The shipped data folder is copied once per test process into a temp
 * folder, and Start makes a fresh Host on that copy with a fixed random seed, deleting the save
 * first unless told to keep it. ToCamp runs the clicks of a new game on top of Start, and the
 * tests read the scene through Find and Text. Tests share this one copy and its save file, so the
 * assembly attribute runs them one at a time.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays from the start menu through the host, on a copy of the shipped data and prefabs
// whose PlayerData.json the tests own.
public static class Game
{
    public static readonly string DataPath = Copy();

    static string Copy()
    {
        // The process id keeps test processes running at the same time off each other's copy.
        string to = Path.Combine(Path.GetTempPath(), "cardbattle-tests-" + Environment.ProcessId, "Assets");
        foreach (var file in Directory.GetFiles(Host.DefaultDataPath, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(to, Path.GetRelativePath(Host.DefaultDataPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
        return to;
    }

    public static string SavePath => Path.Combine(DataPath, "StreamingAssets/DataAssets/PlayerData.json");

    public static Host Start(int seed = 1, bool keepSave = false)
    {
        if (!keepSave) File.Delete(SavePath);
        var host = new Host(DataPath);
        // The seed is set after the Host is made, so the same seed gives the same random draws to
        // the commands that follow.
        UnityEngine.Random.InitState(seed);
        return host;
    }

    public static GameObject Find(string path) => Host.Find(path);
    public static string Text(string path) => Find(path).GetComponent<UnityEngine.UI.Text>().text;

    // new game, the given heroes, start: the camp of day 0
    public static Host ToCamp(params int[] heroes)
    {
        var host = Start();
        host.Run("click Canvas/Button_NewGame");
        foreach (var id in heroes.Length > 0 ? heroes : new[] { 1, 2, 3 })
            host.Run("click " + HeroButton(id));
        host.Run("click Canvas/SelectCharacter/Button_Start");
        return host;
    }

    public static string HeroButton(int id)
    {
        var hero = GameData.StaticData.AllHeros.First(h => h.CharacterID == id);
        return $"Canvas/SelectCharacter/CharacterPanel/{hero.Chara_Class}/CharacterButton/Character_{id}";
    }
}
