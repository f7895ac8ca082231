/*
 * Runs the after-rest reward screen for one hero of the player's team. Start ages each reward
 * card's cooldown and lays the cards out, and a click on a ready card opens its sub-panel: picking
 * a new card, upgrading or removing a pile card, healing, or spending attribute points. Each
 * choice writes its cooldown into a fixed slot of hero.RewardList. It then ends in OnClosePanel,
 * directly or after the GetIntoThePile animation, which saves, asks the scene for the next reward
 * and destroys this panel. The GameData enums at the end hold the camp, type, class, color,
 * attribute, target and direction values used by the game data.
 */
using System.Collections;
using System.Collections.Generic;
using GameData;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UI_RewardPanel : MonoBehaviour
{


    
    /// <summary>
    /// Index into Scene_Prepare.INSTANCE.Player.Team, and it has to be set before Start runs.
    /// </summary>
    public int HeroIndex;

    /// <summary>
    /// Scene object whose CharacterInstance.Me is this hero, found in Start and used as both source
    /// and target of the heal in OnClickButton_Rest.
    /// </summary>
    Transform T_Chara;

    Hero hero;

    /// <summary>
    /// Attribute points still unspent in the Improve panel. It starts at 5, Range, Draws and Energy
    /// cost 5 per step, the other stats cost 1, and the Add, Minus and Confirm buttons are enabled
    /// from this count.
    /// </summary>
    int Improve_Attribute = 5;

    //各属性已加的次数，只能减去加上的
    Dictionary<string, int> Improved_Times = new Dictionary<string, int>();

    void Start()
    {
        // Searches the root object CharacterList by absolute path. If no child matches the hero,
        // T_Chara stays null.
        hero = Scene_Prepare.INSTANCE.Player.Team[HeroIndex];
        foreach (Transform i in transform.Find("/CharacterList"))
        {
            if (i.GetComponent<CharacterInstance>().Me == hero)
            {
                T_Chara = i;
            }
        }

        // CardCost on a reward card works as a cooldown counted in openings of this panel, so each
        // opening takes one off before the cards are drawn. A handler that sets 3 shows a
        // countdown of 2 on the next opening, and one that sets 1 is ready again at once.
        for (int i = 0; i < hero.RewardList.Count; i++)
        {
            if (hero.RewardList[i].CardCost > 0)
            {
                hero.RewardList[i].CardCost--;
            }
        }
        SetRewardCards();
    }


    void Update()
    {
        
    }

    void SetRewardCards()
    {
        // Reward cards go into the first HorizontalLayoutGroup found under MainPanel.
        Transform Rew_HL = transform.Find("MainPanel").GetComponentInChildren<HorizontalLayoutGroup>().transform;
        SetTitleText(string.Concat("昨夜的休整中，", hero.Name, "选择了："), 16);
        transform.Find("MainPanel/CharacterInset/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Characters/" + hero.InsetID);
        foreach (Card c in hero.RewardList)
        {
            GameObject Rew_ins = BattleRules.CreateCardInstance(c, Rew_HL, 0.6f);
            // A card still cooling down gets no button and shows a countdown label instead. The
            // label's font, color and size are set in code because it is built at runtime.
            if (c.CardCost > 0)
            {
                Rew_ins.GetComponent<CardInstance>().SetCardPlayable(false);
                GameObject CountDown = new GameObject("TextPanel");
                CountDown.AddComponent<Text>().text = c.CardCost.ToString() + "天后可以使用";
                CountDown.GetComponent<Text>().fontSize = 22;
                CountDown.GetComponent<Text>().font = Resources.Load<Font>("Fonts/arial");
                CountDown.GetComponent<Text>().color = new Color32(40, 40, 40, 255);
                CountDown.transform.SetParent(Rew_ins.transform);
                // Places the label below the card's center by 0.6 of the card's height, so it sits
                // under the card.
                float Offset = Rew_ins.GetComponent<RectTransform>().sizeDelta.y * 0.6f;
                CountDown.GetComponent<RectTransform>().sizeDelta = new Vector2(160, 40);
                CountDown.transform.localPosition = new Vector3(0, -Offset, 0);
                CountDown.transform.localScale = new Vector3(1, 1, 1);

            }
            else
            {
                Rew_ins.AddComponent<CardSelectedJudge>();
                Button rewardButton = Rew_ins.AddComponent<Button>();
                // The card title decides the handler, and a title matching none of the cases gives
                // a button that does nothing.
                switch (c.CardTitle)
                {
                    case "发现":
                        rewardButton.onClick.AddListener(OnClickButton_Find);
                        break;
                    case "进化":
                        rewardButton.onClick.AddListener(OnClickButton_Evolve);
                        break;
                    case "休息":
                        rewardButton.onClick.AddListener(OnClickButton_Rest);
                        break;
                    case "遗忘":
                        rewardButton.onClick.AddListener(OnClickButton_Forget);
                        break;
                    case "提升":
                        rewardButton.onClick.AddListener(OnClickButton_Improve);
                        break;

                }
            }
            
        }
    }


    void SetTitleText(string text, int fontSize)
    {
        Text Title_Text = transform.Find("Panel_Title").GetComponentInChildren<Text>();
        Title_Text.text = text;
        Title_Text.fontSize = fontSize;
    }


    
    #region 各按钮
    /// <summary>
    /// Each reward handler relies on a fixed slot order in hero.RewardList: 0 Find (cooldown 1), 1
    /// Evolve (2), 2 Rest (3), 3 Forget (3), 4 Improve (4).
    /// </summary>
    void OnClickButton_Find()
    {
        hero.RewardList[0].CardCost = 1;
        Transform SelectPanel = transform.Find("SelectPanel");
        SelectPanel.gameObject.SetActive(true);
        Transform CardPanel = SelectPanel.Find("CardPanel");
        SetTitleText("选择一张卡加入你的牌库：", 18);
        foreach (int i in hero.Reward_FindCards)
        {
            // Wraps the StaticData entry in a new Card for each id, so the card added to the pile
            // is a separate object from the static entry.
            Card card_new = new Card(StaticData.GetCard(StaticData.AllCards, i));
            GameObject Card_ins = BattleRules.CreateCardInstance(card_new, CardPanel, 0.8f);
            Card_ins.AddComponent<Button>().onClick.AddListener(() => SelectCard_Find(Card_ins));
        }
    }

    void OnClickButton_Evolve()
    {
        hero.RewardList[1].CardCost = 2;
        transform.Find("ScrollPanel").gameObject.SetActive(true);
        Transform Rew_ScrollPanel = transform.Find("ScrollPanel/ViewPanel/Content");
        Rew_ScrollPanel.gameObject.SetActive(true);
        SetTitleText("选择一张" + hero.Name + "牌堆中的卡进行升级：", 16);
        List<Card> cardList = new List<Card>();
        // Only cards with bUpdated false are offered, so a card cannot be upgraded twice.
        foreach (Card i in hero.CardsPileOnGames)
        {
            if (i.bUpdated == false)
            {
                cardList.Add(i);
            }
        }

        GameObject SortPanel_Ins = CreateSortPanel(hero.Name, cardList, Rew_ScrollPanel);

        float Panel_height = SortPanel_Ins.GetComponent<RectTransform>().sizeDelta.y;
        // Grows the scroll content to the sort panel's height plus a 20-unit margin, then moves it
        // down by half that height. For example, a panel 1000 high gives content 1020 high at y =
        // -510.
        Rew_ScrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(0, Panel_height + 20);
        Rew_ScrollPanel.GetComponent<RectTransform>().localPosition = new Vector3(0, -(Panel_height + 20) / 2, 0);

        CardInstance[] CardInSortPiles = SortPanel_Ins.GetComponentsInChildren<CardInstance>();

        foreach (CardInstance cardIns in CardInSortPiles)
        {
            cardIns.gameObject.AddComponent<Button>().onClick.AddListener(() => ShowUpdatedCard(cardIns.gameObject, true));
        }
    }

    void OnClickButton_Rest()
    {
        hero.RewardList[2].CardCost = 3;
        Character chara = T_Chara.GetComponent<CharacterInstance>().Me;
        // Heals 30% of the character's Health, rounded up, so 25 Health heals ceil(7.5) = 8. The
        // panel closes right away with no sub-panel.
        BattleRules.DealHealInNumber(T_Chara, T_Chara, Mathf.CeilToInt(chara.Health * 0.3f));
        OnClosePanel();
    }

    void OnClickButton_Forget()
    {
        hero.RewardList[3].CardCost = 3;

        transform.Find("ScrollPanel").gameObject.SetActive(true);
        Transform Rew_ScrollPanel = transform.Find("ScrollPanel/ViewPanel/Content");
        Rew_ScrollPanel.gameObject.SetActive(true);
        SetTitleText("选择一张" + hero.Name + "牌堆中的卡删除：", 16);

        // Unlike Evolve, the whole pile is listed, including upgraded cards.
        GameObject SortPanel_Ins = CreateSortPanel(hero.Name, hero.CardsPileOnGames, Rew_ScrollPanel);

        float Panel_height = SortPanel_Ins.GetComponent<RectTransform>().sizeDelta.y;
        Rew_ScrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(0, Panel_height + 20);
        Rew_ScrollPanel.GetComponent<RectTransform>().localPosition = new Vector3(0, -(Panel_height + 20) / 2, 0);

        CardInstance[] CardInSortPiles = SortPanel_Ins.GetComponentsInChildren<CardInstance>();

        foreach (CardInstance cardIns in CardInSortPiles)
        {
            cardIns.gameObject.AddComponent<Button>().onClick.AddListener(() => SelectCard_Forget(cardIns.gameObject));
        }

    }

    void OnClickButton_Improve()
    {
        hero.RewardList[4].CardCost = 4;

        Transform clickBoxPanel = transform.Find("ClickBoxPanel");
        clickBoxPanel.gameObject.SetActive(true);
        clickBoxPanel.Find("CharacterName").GetComponentInChildren<Text>().text = hero.Name;
        clickBoxPanel.Find("CharacterInset/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Characters/" + hero.InsetID);
        // The Confirm button starts with Improve_Attribute at 5. OnClickButton_AddAttribute turns
        // it on only when the count reaches 0.
        clickBoxPanel.Find("Button_ConFirm").GetComponent<Button>().onClick.AddListener(() => OnClickButton_Confirm());

        SetTitleText("任意分配5点属性点：", 18);

        // Add and Minus buttons are told apart by object name, and their parent's name is the hero
        // field they change.
        Button[] Buttons = transform.Find("ClickBoxPanel").GetComponentsInChildren<Button>();
        foreach (Button button in Buttons)
        {
            if (button.transform.name == "Add")
            {
                button.onClick.AddListener(() => OnClickButton_AddAttribute(true, button.transform.parent));
            }
            else if (button.transform.name == "Minus")
            {
                button.onClick.AddListener(() => OnClickButton_AddAttribute(false, button.transform.parent));
            }
        }
        // Shows the current value of each row with a Number child, read by reflection from the
        // hero field named like the row. The row names must match field names on the hero's type.
        foreach (Transform attribute in transform.Find("ClickBoxPanel/Text_Borad"))
        {
            if (attribute.Find("Number") != null)
            {
                attribute.Find("Number").GetComponentInChildren<Text>().text = hero.GetType().GetField(attribute.name).GetValue(hero).ToString();
            }
        }
    }

    /// <summary>
    /// Changes one attribute by one step. Improved_Times[attribute] counts the net steps added, so
    /// Minus only undoes earlier Adds. For example, adding Strength twice takes the pool from 5 to
    /// 3 and the count to 2, so Minus then works twice.
    /// </summary>
    public void OnClickButton_AddAttribute(bool Add, Transform Parent)
    {
        string attributeName = Parent.name;
        int addOrMinus = Add == true ? 1 : -1;
        Text attributeText = Parent.Find("Number").GetComponentInChildren<Text>();
        Improved_Times.TryGetValue(attributeName, out int times);
        if (!Add && times == 0) return;


        // These three attributes take the whole 5-point pool for one step, so Add is refused
        // unless all 5 points are free, and Minus gives all 5 back.
        if (attributeName == "Range" || attributeName == "Draws" || attributeName == "Energy")
        {
            if (Add && Improve_Attribute < 5) return;
            Improve_Attribute = Improve_Attribute - 5 * addOrMinus;
            // The reflected field is cast to int, so these attributes have to be int fields on the
            // hero's type.
            int number = (int)hero.GetType().GetField(attributeName).GetValue(hero) + addOrMinus;
            hero.GetType().GetField(attributeName).SetValue(hero, number);

        }
        else if (attributeName == "Speed" || attributeName == "Strength" || attributeName == "Faith" || attributeName == "Volition" || attributeName == "Wisdom")
        {
            Improve_Attribute = Improve_Attribute - addOrMinus;
            int number = (int)hero.GetType().GetField(attributeName).GetValue(hero) + addOrMinus;
            hero.GetType().GetField(attributeName).SetValue(hero, number);
        }
        else if (attributeName == "Health")
        {
            Improve_Attribute = Improve_Attribute - addOrMinus;
            // Health costs one point per step but moves by 3, so spending all 5 points gives +15.
            hero.Health += 3 * addOrMinus;
        }
        // Stored after the change, so a Minus step lowers the count and the count never goes below
        // 0 because of the earlier return.
        Improved_Times[attributeName] = times + addOrMinus;

        attributeText.text = hero.GetType().GetField(attributeName).GetValue(hero).ToString();
        transform.Find("ClickBoxPanel/Text_Borad/LeftNumber/image").GetComponentInChildren<Text>().text = Improve_Attribute.ToString();

        Button[] Buttons = transform.Find("ClickBoxPanel").GetComponentsInChildren<Button>();
        foreach (Button button in Buttons)
        {
            if (button.transform.name == "Add")
            {
                // Add buttons turn off when the pool is empty, and Minus buttons turn off when the
                // pool is full again.
                button.interactable = Improve_Attribute == 0 ? false : true;
            }
        }
        foreach (Button button in Buttons)
        {
            if (button.transform.name == "Minus")
            {
                button.interactable = Improve_Attribute == 5 ? false : true;
            }
        }


        transform.Find("ClickBoxPanel/Button_ConFirm").GetComponent<Button>().interactable = Improve_Attribute == 0 ? true : false;
    }

    public void OnClickButton_Confirm()
    {
        OnClosePanel();
    }

    void OnClosePanel()
    {
        Scene_Prepare.INSTANCE.Player.AutoSave();
        Scene_Prepare.INSTANCE.GetReward();
        Destroy(gameObject);
    }

    #endregion




    /// <summary>
    /// Listeners are removed first so a second click during the animation cannot add the card to
    /// the pile twice.
    /// </summary>
    void SelectCard_Find(GameObject Card_ins)
    {
        Card_ins.GetComponent<Button>().onClick.RemoveAllListeners();
        hero.CardsPileOnGames.Add(Card_ins.GetComponent<CardInstance>().theCard);

        StartCoroutine(GetIntoThePile(Card_ins));
    }

    /// <summary>
    /// Toggles the highlight on one card in the Evolve list and rebinds its click to the opposite
    /// state. Turning a card on first turns every sibling off. That clears the Confirm listeners,
    /// so Confirm ends up with exactly one listener, for this card.
    /// </summary>
    void ShowUpdatedCard(GameObject Card_ins, bool enable)
    {
        CardInstance newCardIns = Card_ins.GetComponent<CardInstance>();
        Card_ins.transform.Find("Card_Selected").GetComponent<Image>().enabled = enable;
        Card card = Card_ins.GetComponent<CardInstance>().theCard;
        Card_ins.GetComponent<Button>().onClick.RemoveAllListeners();
        Card_ins.GetComponent<Button>().onClick.AddListener(() => ShowUpdatedCard(Card_ins, !enable));
        Button confirmButton = transform.Find("ScrollPanel/Button_Confirm").GetComponent<Button>();

        if (enable)
        {
            foreach (Transform i in Card_ins.transform.parent)
            {
                if (i != Card_ins.transform)
                {
                    ShowUpdatedCard(i.gameObject, false);
                }
            }
            // Previews the upgrade on the shown instance only, and the pile card is unchanged
            // until Confirm.
            newCardIns.Title.text += "+";
            newCardIns.CardInfo.text = card.UpdatedIntro;
            string patternOriCost = @"消耗：\d+";

            // The cost shown in the preview is taken from the number after the cost label in
            // UpdatedChangeDiscribe. If the text has no such match, the old cost stays on screen.
            Match matchOriCost = Regex.Match(card.UpdatedChangeDiscribe, patternOriCost);
            if (matchOriCost.Value != string.Empty && int.TryParse(matchOriCost.Value.Replace("消耗：", string.Empty), out int upCost))
            {
                newCardIns.Costs.text = upCost.ToString();
            }

            confirmButton.interactable = enable;
            confirmButton.onClick.AddListener(() => SelectCard_Evolve(Card_ins));

        }
        else
        {
            // Turning a card off redraws it with its normal data, which undoes the previewed
            // title, text and cost.
            newCardIns.ShowCard();
            confirmButton.interactable = enable; 
            confirmButton.onClick.RemoveAllListeners();
        }

    } 

    void SelectCard_Evolve(GameObject Card_ins)
    {
        Card_ins.GetComponent<Button>().onClick.RemoveAllListeners();
        // Looks the card up in the hero's pile by CardID and applies the upgrade there, then
        // redraws the instance from its card data.
        Card cardInPile = StaticData.GetCard(hero.CardsPileOnGames, Card_ins.GetComponent<CardInstance>().theCard.CardID);
        cardInPile.SetCardUpdatedInfoChange();
        Card_ins.GetComponent<CardInstance>().ShowCard();
        Card_ins.transform.SetParent(transform.Find("/Canvas"));
        Card_ins.transform.localScale = new Vector3(1, 1, 1);
        StartCoroutine(GetIntoThePile(Card_ins, 2));
    }


    void SelectCard_Forget(GameObject Card_ins)
    {
        Card_ins.GetComponent<Button>().onClick.RemoveAllListeners();
        // The card is removed from the pile at once and the panel closes without an animation.
        hero.CardsPileOnGames.Remove(Card_ins.GetComponent<CardInstance>().theCard);
        OnClosePanel();
    }


    /// <summary>
    /// Plays the card-into-pile animation and then closes the panel. The card is moved under the
    /// root Canvas before the panel is scaled to zero, so it stays visible while this MonoBehaviour
    /// keeps running the coroutine.
    /// </summary>
    IEnumerator GetIntoThePile(GameObject Card_ins, float WaitTime = 0)
    {
        Card_ins.transform.SetParent(transform.Find("/Canvas"));
        Card_ins.transform.SetAsFirstSibling();

        transform.localScale = new Vector3(0, 0, 0);

        if (WaitTime > 0)
        {
            yield return new WaitForSeconds(WaitTime);
        }


        float time = 0.5f;
        // The number of steps is fixed from the current frame time. At a deltaTime of 0.02 that
        // gives 25 steps, so over about 0.5 s the card moves 1/25 of the way to CardPile each
        // frame and scales from 1 down to 1/25.
        int Num = Mathf.CeilToInt(time / Time.deltaTime);
        Vector3 MoveDistance = transform.Find("/Canvas/CardPile").localPosition - Card_ins.transform.localPosition;
        for (int i = Num; i >= 1; i--)
        {
            yield return 0;
            float Lerp = i / (float)Num;
            Card_ins.transform.localScale = new Vector3(Lerp, Lerp, Lerp);
            Card_ins.transform.localPosition += MoveDistance / Num;
        }
        Destroy(Card_ins.gameObject);
        OnClosePanel();
    }

    /// <summary>
    /// Builds a grid panel for the given cards and sizes it to fit. Width is the parent width less
    /// 20, SortRow is how many cells fit across, and height is the number of rows times the cell
    /// height plus 100.
    /// </summary>
    GameObject CreateSortPanel(string PanelName, List<Card> cardList, Transform Parent)
    {
        float height = 0;
        float width = Parent.GetComponent<RectTransform>().rect.width - 20;
        GameObject SortPanel = Instantiate(Resources.Load("UI/CardPile/SortPanel"), Parent) as GameObject;
        SortPanel.name = PanelName;
        int SortRow = Mathf.FloorToInt(width / SortPanel.GetComponentInChildren<GridLayoutGroup>().cellSize.x);
        SortPanel.transform.Find("SortTitle").GetComponent<Text>().text = PanelName + " :  " + cardList.Count + "张牌";
        // For example, with a width of 980 and 200-wide cells, SortRow is 4. Ten cards then need 3
        // rows, and 300-high cells give a height of 1000. An empty list gives a height of 100.
        height = Mathf.Ceil((float)cardList.Count / SortRow) * SortPanel.GetComponentInChildren<GridLayoutGroup>().cellSize.y + 100;
        SortPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        foreach (Card i in cardList)
        {
            BattleRules.CreateCardInstance(i, SortPanel.transform.Find("SortContent"), 0.65f);
        }

        return SortPanel;
    }
}






#region 枚举

namespace GameData
{
    public enum Chara_Camp
    {
        Us,
        Enermy
    }
    
    public enum Chara_Type
    {
        Monsters,
        Heros
    }

    public enum Clique_Class
    {
        通用,
        圣教军,
        牧师,
        暮影刺客,
        发明家,
        状态,
        寄生,
        奖励
    }

    public enum Clique_Color
    {
        Golden, Purple, Cyan, Grey, Black, White, Green,
    }
    
    public enum AttributeType
    {
        /// <summary>
        /// nil is the first member, so it is the value of a default AttributeType.
        /// </summary>
        nil, Strength, Faith, Volition, Wisdom, Speed, Health, Draws, Range
    }

    public enum TargetType
    {
        self, characters, ally, enemy, dead
    }

    public enum Direction
    {
        /// <summary>
        /// Self plus six directions.
        /// </summary>
        Self, Right, RightUp, RightDown, LeftUp, LeftDown, Left
    }
}
#endregion
