/*
 * Runs the character-select screen, where up to three heroes are picked into team slots before the
 * save is written and the "Prepare" scene loads. Start loads the hero list and wires the roster
 * buttons. A roster click toggles a hero in or out of `TeamMembers` and repaints the matching slot
 * under "Team/TeamPanel", which is found by its object name. Slot names carry the state. An empty
 * slot is "Character_unSelect", and a filled slot is "Character_<id>". The start button is enabled
 * only at three members.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Scene_SelectCharacter : MonoBehaviour {

    /// <summary>
    /// Filled in Start from the static hero table, and used to look heroes up by the ID parsed from
    /// button names.
    /// </summary>
    List<Hero> AllHeros = new List<Hero>();
    /// <summary>
    /// Holds heroes in the order they were picked. It is capped at 3 by the roster click handler,
    /// and each hero is copied into the save on start.
    /// </summary>
    List<Hero> TeamMembers = new List<Hero>();

    /// <summary>
    /// Greys used to repaint a team slot back to its empty look when a hero is removed.
    /// </summary>
    Color32 Color_FrameGrey = new Color32(128, 132, 137, 255);
    Color32 Color_InsetGrey = new Color32(214, 214, 214, 255);

    void Start () {
        AllHeros = StaticData.GetHeroList();
        Transform Canvas = gameObject.transform.Find("/Canvas");
        Canvas.Find("ViewCardPile/Button_Leave").GetComponent<Button>().onClick.AddListener(OnClickButton_CardPile_Leave);
        gameObject.transform.Find("Button_Start").GetComponent<Button>().onClick.AddListener(OnClickButton_StartGame);

        SetCharacterPanel();
    }

    void Update () {
		
	}

    void SetCharacterPanel()
    {
        Transform thePanel = gameObject.transform.Find("CharacterPanel");
        foreach (Transform T_button in thePanel)
        {
            Transform CharacterPanel = T_button.Find("CharacterButton");
            foreach (Transform Child in CharacterPanel)
            {
                Child.GetComponentInChildren<Button>().onClick.AddListener(() => OnClickButton_Character(Child));
            }
        }
    }

    void OnClickButton_Character(Transform ButtonTransform)
    {
        // The ID comes from the object name, so "Character_3" gives 3. A name that does not parse
        // leaves TryParse's out value at 0, which hides the info panel.
        string sCharID = ButtonTransform.name.Replace("Character_", string.Empty);
        int nCharID = -1;
        int.TryParse(sCharID, out nCharID);

        bool b_IsShowInfo = nCharID > 0 ? true : false;
        gameObject.transform.Find("CharacterInfo").gameObject.SetActive(b_IsShowInfo);
        if (b_IsShowInfo)
        {
            Hero theHero = StaticData.GetHero(AllHeros, nCharID);
            SetHeroInfoPanel(theHero);
            // A click on a hero who is already picked acts as a toggle. It finds that hero's slot
            // by name and clears it, then returns before any add.
            if (TeamMembers.Contains(theHero))
            {
                foreach (Transform child in gameObject.transform.Find("Team/TeamPanel"))
                {
                    if (child.name == "Character_" + theHero.CharacterID.ToString())
                    {
                        OnClickButton_UnSelected(child);
                        return;
                    }
                }
            }
            // Fills the first slot still named "Character_unSelect" by renaming it, copying the
            // roster button's look, and making a click on it remove the hero. When the team is
            // full, the hero is only shown in the info panel.
            if (TeamMembers.Count < 3)
            {
                foreach (Transform unSelectTransform in gameObject.transform.Find("Team/TeamPanel"))
                {
                    if(unSelectTransform.name == "Character_unSelect")
                    {
                        unSelectTransform.name = "Character_" + nCharID.ToString();
                        unSelectTransform.Find("Image_Inset").GetComponent<Image>().sprite = ButtonTransform.Find("Image_Inset").GetComponent<Image>().sprite;
                        unSelectTransform.Find("Image_Inset").GetComponent<Image>().color = ButtonTransform.Find("Image_Inset").GetComponent<Image>().color;
                        unSelectTransform.Find("Image_Frame").GetComponent<Image>().color = ButtonTransform.Find("Image_Frame").GetComponent<Image>().color;
                        unSelectTransform.GetComponentInChildren<Button>().onClick.AddListener(() => OnClickButton_UnSelected(unSelectTransform));
                        break;
                    }
                }
                TeamMembers.Add(theHero);
            }
            if (TeamMembers.Count >= 3)
            {
                gameObject.transform.Find("Button_Start").GetComponent<Button>().interactable = true;
            }
        }
    }

    /// <summary>
    /// Opens the card pile viewer and creates a 0.7-scale card view for each card in the hero's
    /// pile. The leave handler clears these views again.
    /// </summary>
    void OnClickButton_CardPile(Hero hero)
    {
        Transform Canvas = gameObject.transform.Find("/Canvas");
        Canvas.Find("ViewCardPile").gameObject.SetActive(true);
        Transform P_PileContent = Canvas.Find("ViewCardPile/CardPanel/ScrollRect/ViewPanel/Content");
        foreach (Card thecard in hero.BCardsPile)
        {
            BattleRules.CreateCardInstance(thecard, P_PileContent, 0.7f);
        }
    }

    void OnClickButton_CardPile_Leave()
    {
        Transform Canvas = gameObject.transform.Find("/Canvas");
        Transform P_PileContent = Canvas.Find("ViewCardPile/CardPanel/ScrollRect/ViewPanel/Content");
        foreach(Transform T_card in P_PileContent)
        {
            Destroy(T_card.gameObject);
        }
        gameObject.transform.Find("/Canvas/ViewCardPile").gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs for a team slot. An empty slot's name "Character_unSelect" fails to parse, so clicking
    /// an empty slot does nothing.
    /// </summary>
    void OnClickButton_UnSelected(Transform ButtonTransform)
    {
        string sCharID = ButtonTransform.name.Replace("Character_", string.Empty);
        int nCharID = -1;
        if (!int.TryParse(sCharID, out nCharID)) return;

        Hero theHero = StaticData.GetHero(AllHeros, nCharID);
        TeamMembers.Remove(theHero);
        // 修改卡牌UI
        ButtonTransform.name = "Character_unSelect";
        ButtonTransform.Find("Image_Inset").GetComponent<Image>().sprite = null;
        ButtonTransform.Find("Image_Inset").GetComponent<Image>().color = Color_InsetGrey;
        ButtonTransform.Find("Image_Frame").GetComponent<Image>().color = Color_FrameGrey;
        // 如果队伍未满，将开始游戏按钮设置为不可交互
        gameObject.transform.Find("Button_Start").GetComponent<Button>().interactable = false;
    }

    void OnClickButton_StartGame()
    {
        // Builds a fresh PlayerData from copies made with the Hero copy constructor, in pick
        // order, then saves before the scene switch.
        PlayerData playerData = new PlayerData();
        foreach (Hero hero in TeamMembers)
        {
            playerData.AddHero(new Hero(hero));
        }
        playerData.AutoSave();

        SceneManager.LoadScene("Prepare");
    }

    void SetHeroInfoPanel(Hero hero)
    {
        Transform InfoPanel = gameObject.transform.Find("CharacterInfo");
        InfoPanel.Find("CharacterName").GetComponentInChildren<Text>().text = hero.Name;
        InfoPanel.Find("CharacterClass").GetComponentInChildren<Text>().text = hero.Chara_Class.ToString();
        InfoPanel.Find("CharacterInset/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Characters/" + hero.InsetID.ToString());
        InfoPanel.Find("Text_Talent/Talent").GetComponent<Text>().text = hero.PassiveSkillInfo;
        // Listeners are cleared first so the pile button opens only the hero currently shown, not
        // every hero viewed before.
        InfoPanel.Find("Button_CardPile").GetComponent<Button>().onClick.RemoveAllListeners();
        InfoPanel.Find("Button_CardPile").GetComponent<Button>().onClick.AddListener(()=> OnClickButton_CardPile(hero));
        foreach (Transform Child in InfoPanel.Find("Text_Borad"))
        {
            // Each child of "Text_Borad" must be named after a public Hero field, because its
            // value is read by reflection. Digits are then stripped from the label and the new
            // value is appended, so "HP 30" becomes "HP " plus the new value.
            string sValue = hero.GetType().GetField(Child.name).GetValue(hero).ToString();
            Child.GetComponent<Text>().text = Regex.Replace(Child.GetComponent<Text>().text, @"\d", string.Empty);
            Child.GetComponent<Text>().text += sValue;
        }

        // 展示人物立绘
        foreach (Transform child in InfoPanel.Find("ModelPanel/Model"))
        {
            Destroy(child.gameObject);
        }
        GameObject HeroModel = Instantiate(Resources.Load("Model/Characters/" + hero.ModelID.ToString()), InfoPanel.Find("ModelPanel/Model")) as GameObject;
        // Starts a new rotation for the new model. The old model was destroyed above, so its
        // coroutine chain stops at its null check.
        StartCoroutine(RotateModel(HeroModel));
    }

    /// <summary>
    /// Turns the model 0.5 degrees about Y each frame by waiting one frame and then starting itself
    /// again. It stops once the model is destroyed and compares equal to null.
    /// </summary>
    IEnumerator RotateModel(GameObject HeroModel)
    {
        if(HeroModel != null)
        {
            HeroModel.transform.Rotate(0, -0.5f, 0);
            yield return 0;
            StartCoroutine(RotateModel(HeroModel));
        }
    }
}
