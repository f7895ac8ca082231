/*
 * Runs the preparation screen shown between battles. On start it loads the saved PlayerData,
 * builds the formation grid and places each team hero around cell (1,1) according to its stored
 * formation slot, giving each hero a drag component and a sidebar button. Reaching the end of
 * PlayerLevels opens the finish panel, and after the first level a reward panel is offered while
 * RestHeroIndex is below 3. Starting the fight writes each hero's current slot back from the grid,
 * saves and loads the HexBattle scene.
 */
using System.Collections.Generic;
using GameData;
using UnityEngine;
using UnityEngine.UI;
using Hero = GameData.Hero;
using Object = UnityEngine.Object;
using System;
using UnityEngine.SceneManagement;

public class Scene_Prepare : MonoBehaviour
{
    public PlayerData Player;
    public static Scene_Prepare INSTANCE;
    public Button StartFight;
    public Button Setting;
    public Button CardPile;

    // Start is called before the first frame update
    void Start()
    {
        INSTANCE = this;
        // The PlayerData returned by AutoLoad is the object every later handler reads and saves.
        Player = new PlayerData().AutoLoad();
        HexManager.INSTANCE.CreateFomation();
        SetFomation(Player);
        transform.Find("/Canvas/Panel_Title").GetComponentInChildren<Text>().text = "第" + Player.LevelNum + "天";
        // The finish check and the reward check are independent, so both panels can open in the
        // same Start.
        if (Player.LevelNum >= Player.PlayerLevels.Count)
        {
            FinishGame();
        }
        if(Player.LevelNum>0 && Player.RestHeroIndex<3)
        {
            GetReward();
        }
                   
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    //实例化英雄图标
    public static void Create_CharacterButton(GameObject Chara_Instance)
    {
        //实例化CharacterButton按钮预制件
        Transform ButtonColumn = Chara_Instance.transform.Find("/Canvas/CharacterColumn");
        Object ButtonPrefab = Resources.Load("UI/CharacterInfo/Character_Button");
        GameObject Chara_Button = (GameObject)Instantiate(ButtonPrefab, ButtonColumn);
        // Uses the same column layout as the battlefield version, with one button every 90 units
        // by sibling index.
        int Y_Offset = 90 - 90 * Chara_Button.transform.GetSiblingIndex();
        Chara_Button.transform.localPosition = new Vector3(50, Y_Offset, 0);
        //加载头像
        Image image = Chara_Button.transform.Find("Image_Inset").GetComponent<Image>();
        Character chara = Chara_Instance.GetComponent<CharacterInstance>().Me;
        image.sprite = Resources.Load<Sprite>("Image/Characters/" + chara.CharacterID);
        Chara_Button.GetComponent<UI_CharacterButton>().Chara_Instance = Chara_Instance;
    }
    //排布玩家第一战阵型
    void SetFomation(PlayerData Player)
    {
        // Cell (1,1) is the anchor, and each hero's fomation value selects one neighbour of that
        // cell as its starting cell.
        HexGrid grid0 = HexManager.INSTANCE.Find(1, 1);
        Transform TChara = transform.Find("/CharacterList");
        foreach (Hero hero in Player.Team)
        {
            GameObject Chara_Instance = BattleRules.CreateHeroInstance(hero, TChara, grid0.GetNeighbor(hero.fomation));
            // Adds SetHeroPosition so the player can drag this hero to another cell.
            Chara_Instance.AddComponent<SetHeroPosition>();
            Create_CharacterButton(Chara_Instance);
        }
    }
    //奖励界面
    public void GetReward()
    {
        // Each call shows the reward panel for the hero at RestHeroIndex and then advances the
        // index. Once the index reaches the team size, further calls do nothing.
        if(Player.RestHeroIndex<Player.Team.Count)
        {
            GameObject Instance = (GameObject)Instantiate(Resources.Load("UI/RewardPanel"), transform.Find("/Canvas"));
            Instance.GetComponent<UI_RewardPanel>().HeroIndex = Player.RestHeroIndex;
            Player.RestHeroIndex++;
        }

    }
    //结束界面
    public void FinishGame()
    {
        Transform Canvas = transform.Find("/Canvas");
        Canvas.Find("FinishPanel").gameObject.SetActive(true);
    }

    //保存阵型
    void SaveFomation()
    {
       HexGrid grid0 = HexManager.INSTANCE.Find(1, 1);
       foreach (Hero hero in Player.Team)
       {
            // Reverses SetFomation: the out argument stores, in hero.fomation, the neighbour index
            // of the hero's current cell relative to (1,1).
            grid0.TryGetNeighborIndex(HexManager.INSTANCE.Find(hero.B_location), out hero.fomation);
       }
    }
    public void OnClickButton_Setting()
    {
        Transform CanvasTransform = transform.Find("/Canvas");
        Object SettingPanel = Resources.Load("UI/UI_Setting");
        Object.Instantiate(SettingPanel, CanvasTransform.transform);
    }
    public void OnClickButton_StartFight()
    {
        // The order matters: the formation must be written into Player before AutoSave, and both
        // must happen before the scene is unloaded.
        SaveFomation();
        Player.AutoSave();
        SceneManager.LoadScene("HexBattle");
    }
    public void OnClickButton_CardPile()
    {
        Player.AutoLoad();
        Transform CanvasTransform = transform.Find("/Canvas");
        Object CardList = Resources.Load("UI/CardPile/UI_Cardpile_Panel");
        GameObject CardList_Instance = (GameObject)Instantiate(CardList, CanvasTransform.transform);
        // Merges every hero's CardsPileOnGames into one list for display, and leaves CardPile_Type
        // as the prefab sets it.
        List<Card> Cards = new List<Card>();
        foreach (Hero hero in Player.Team)
        {
            Cards.AddRange(hero.CardsPileOnGames);
        }
        CardList_Instance.GetComponent<UI_CardPile>().ListingCards = Cards;
    }
    public void OnClickButton_Tips()
    {
        Transform Panel = transform.Find("/Canvas/Button/Panel");
        // Toggles the tips panel between shown and hidden.
        if(Panel.gameObject.activeSelf==false)
        {
            Panel.gameObject.SetActive(true);
        }
        else
        {
            Panel.gameObject.SetActive(false);
        }
    }    
}
