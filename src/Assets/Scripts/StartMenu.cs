/*
 * Drives the start menu buttons: info text, new game, continue and help. New game asks for
 * confirmation through a notification prefab when a save file already exists. The shared
 * `StartMenuManager` event is handed to every notification, so its listener is what the
 * notification can trigger.
 */
using GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class StartMenu : MonoBehaviour {

    UnityAction Action;
    /// <summary>
    /// Given to each notification as its Event. On start it holds the StartNewGame listener.
    /// </summary>
    public UnityEvent StartMenuManager = new UnityEvent();
    public void Start()
    {
        StartMenuManager.AddListener(StartNewGame);
    }

    public void OnClickButton_Info()
    {
        string text = "　　欢迎体验这个游戏的核心玩法测试demo！\n　　这个游戏是一个融合了组队RPG元素的卡组构筑类Roguelike，核心玩法可以简单的理解为战棋小队式《杀戮尖塔》。\n　　由于目前还在核心玩法测试阶段，只是为了验证和快速迭代玩法，因此该demo不包含新手引导、故事、美术品质等相关内容，关卡内容也还很少。\n　　有问题和想法欢迎吐槽！联系邮箱： feedback@gamestudio.example \n 　　祝游戏愉快！";
        Create_UI_Notification(text, 1);
    }

    public void OnClickButton_NewGame()
    {
        // An existing save file means a new game would overwrite it, so a notification is shown
        // instead of switching scenes.
        if (System.IO.File.Exists(StaticData.PlayerDataPath))
        {
            string text = "重新开始游戏会覆盖上一轮游戏的进度，是否要重新开始？";
            Create_UI_Notification(text, 2);
            Action = StartNewGame;
            // RemoveAllListeners clears the runtime listeners before one StartNewGame is added
            // back, so the event carries a single new-game call.
            StartMenuManager.RemoveAllListeners();
            StartMenuManager.AddListener(Action);
        }
        else
        {
            StartNewGame();
        }
        
    }

    public void OnClickButton_Continue()
    {
        // Loads the prepare scene directly and does not check for a save file.
        SceneManager.LoadScene("Prepare");
    }

    public void Create_UI_Notification(string text_Noti, int NotiType)
    {
        Transform Canvas = gameObject.transform.Find("/Canvas");
        Object UI_Notification_Prefab = Resources.Load("UI/UI_Notification");
        var v_Noti = Instantiate(UI_Notification_Prefab, Canvas) as GameObject;
        v_Noti.GetComponent<UI_Notification>().Notification.text = text_Noti;
        v_Noti.GetComponent<UI_Notification>().NotiType = NotiType;
        v_Noti.GetComponent<UI_Notification>().Event = StartMenuManager;
        
    }

    public void OnClickButton_HelpPanel()
    {
        Transform Canvas = gameObject.transform.Find("/Canvas");
        Object UI_HelpPanel_Prefab = Resources.Load("UI/UI_HelpPanel");
        var v_HelpPanel = Instantiate(UI_HelpPanel_Prefab, Canvas) as GameObject;
        v_HelpPanel.SetActive(true);
    }

    public void StartNewGame()
    {
        SceneManager.LoadScene("SelectCharacter");
    }
}
