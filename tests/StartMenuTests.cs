using System.IO;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartMenuTests
{
    [Fact]
    public void NewGameOverASaveAsksFirstAndYesGoesOn()
    {
        File.WriteAllText(Game.SavePath, "{}");
        var host = Game.Start(keepSave: true);
        host.Run("click Canvas/Button_NewGame");
        Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
        Assert.Contains("覆盖", Game.Text("Canvas/UI_Notification(Clone)/Content/Notification"));
        host.Run("click Canvas/UI_Notification(Clone)/Yes");
        Assert.Equal("SelectCharacter", SceneManager.GetActiveScene().name);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
