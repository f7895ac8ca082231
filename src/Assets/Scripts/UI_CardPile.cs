/*
 * Builds a scrollable card-pile viewer. On Start, CardPile_Type picks one of two modes: the deck
 * view, which fills the list by team member and lets the dropdown re-sort it, or a single-panel
 * listing of ListingCards for the other pile types. Every view goes through CreateSortPanel, which
 * creates a titled grid panel sized to its card count. The caller adds up those panel heights to
 * size the shared Content transform. Re-sorting through the dropdown clears Content's children
 * before rebuilding, and Leave destroys the whole viewer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameData;

public class UI_CardPile : MonoBehaviour
{
    [Header("离开")]
    public Button Leave;

    [Header("分类兰")]
    public Dropdown SelectSortType;

    /// <summary>
    /// Cards shown by the clique, card-type and single-list views; the by-character view ignores
    /// this list and reads the saved team instead.
    /// </summary>
    [Header("列表牌")]
    public List<Card> ListingCards;
    public UnityEngine.Events.UnityEvent Event;

    /// <summary>
    /// Read only in Start, so changing it later does not rebuild the view; values other than 0 to 3
    /// leave Content empty.
    /// </summary>
    [Header("牌堆类型 0-卡组 1-抽牌堆 2-弃牌堆 3-消耗牌堆")]
    public int CardPile_Type;

    // Start is called before the first frame update
    void Start()
    {
        switch (CardPile_Type)
        {
            case 0://卡组显示
                // Only the deck view listens to the dropdown, and its index 0 maps to the same
                // by-character build done here, so the first display matches the default option.
                SelectSortType.onValueChanged.AddListener(Selected);
                SortByCharacter();
                break;

            case 1:
                // The other pile types retitle the window, hide the sort dropdown and show all of
                // ListingCards as one panel.
                transform.Find("AllCards/Background/Image_Title/Text").GetComponent<Text>().text = "抽牌堆";
                transform.Find("AllCards/Background/Dropdown").gameObject.SetActive(false);
                ListCard();
                break;

            case 2:
                transform.Find("AllCards/Background/Image_Title/Text").GetComponent<Text>().text = "弃牌堆";
                transform.Find("AllCards/Background/Dropdown").gameObject.SetActive(false);
                ListCard();
                break;

            case 3:
                transform.Find("AllCards/Background/Image_Title/Text").GetComponent<Text>().text = "消耗牌堆";
                transform.Find("AllCards/Background/Dropdown").gameObject.SetActive(false);
                ListCard();
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void Selected(int index)
    {
        // Clears the previous sort's panels so they don't stack. Unity defers Destroy to the end
        // of the frame, but the rebuild sums heights only from the panels it creates. An index
        // outside 0 to 2 leaves Content empty.
        CleanPanel();
        switch (index)
        {
            case 0:
                SortByCharacter();
                break;

            case 1:
                SortByClique();
                break;

            case 2:
                SortByCardType();
                break;
        }
    }

    private void CleanPanel()
    {
        Transform content = transform.Find("AllCards/Background/ScrollRect/ViewPanel/Content");
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }

    private GameObject CreateSortPanel(string PanelName, List<Card> cardList, Transform Parent)
    {
        float height = 0;
        // Panel width is the parent width less 20, and the column count is how many whole grid
        // cells fit across that width.
        float width = Parent.GetComponent<RectTransform>().rect.width - 20;

        GameObject panel = (GameObject)Instantiate(Resources.Load("UI/CardPile/SortPanel"), Parent);
        panel.name = PanelName;
        GridLayoutGroup glp = panel.GetComponentInChildren<GridLayoutGroup>();
        int column = Mathf.FloorToInt(width / (glp.cellSize.x));  //一行显示几张

        panel.transform.Find("SortTitle").GetComponent<Text>().text = PanelName + " :  " + cardList.Count.ToString() + "张牌";
        // Rows times cell height plus a fixed 100. Example: parent 820 wide, cells 150 by 200, 12
        // cards gives width 800, 5 columns, ceil(2.4) = 3 rows, so height is 3 * 200 + 100 = 700.
        // An empty list gives 100.
        height = Mathf.Ceil(cardList.Count / ((float)column)) * (glp.cellSize.y) + 100;

        panel.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        //创建卡牌
        foreach (var card in cardList)
        {
            // Cards are created under the panel's SortContent child in list order.
            BattleRules.CreateCardInstance(card, panel.transform.Find("SortContent"), 0.65f);
        }

        return panel;
    }

    public void SortByCharacter()
    {
        //卡牌分类
        PlayerData playerData = new PlayerData().AutoLoad();
        Transform content = transform.Find("AllCards/Background/ScrollRect/ViewPanel/Content");
        float contentHeight = 0;
        // One panel per team member in team order, built from each member's CardsPileOnGames list
        // loaded through PlayerData; a member with no cards still gets a 100-high panel.
        foreach (var player in playerData.Team)
        {
            GameObject panel = CreateSortPanel(player.Name, player.CardsPileOnGames, content);
            contentHeight += panel.GetComponent<RectTransform>().sizeDelta.y;
        }

        // Content is never shorter than 400, but the offset uses the unclamped sum: panels of 700
        // and 300 give height 1000 and y -500, while a single 100 panel gives height 400 and y
        // -50.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, Mathf.Max(contentHeight, 400));
        //top
        content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -contentHeight / 2);

    }

    public void SortByClique()
    {
        Transform content = transform.Find("AllCards/Background/ScrollRect/ViewPanel/Content");
        float contentHeight = 0;
        Debug.Log(content.GetComponent<RectTransform>().rect.width);


        // The order of these names fixes the panel order on screen. Buckets are looked up by name
        // with IndexOf, so the strings in the switch must match these entries exactly.
        List<string> cliqueName = new List<string> { "通用", "教会", "异界", "城邦", "其他" };
        List<Card>[] cliqueByCard = new List<Card>[cliqueName.Count];
        for (int i = 0; i < cliqueByCard.Length; i++)
        {
            cliqueByCard[i] = new List<Card>();
        }


        foreach (var card in ListingCards)
        {
            // Grey, Golden, Purple and Cyan each have their own bucket; any other color goes into
            // the last one.
            switch (card.Card_Color)
            {
                case Clique_Color.Grey:
                    cliqueByCard[cliqueName.IndexOf("通用")].Add(card);
                    break;
                case Clique_Color.Golden:
                    cliqueByCard[cliqueName.IndexOf("教会")].Add(card);
                    break;
                case Clique_Color.Purple:
                    cliqueByCard[cliqueName.IndexOf("异界")].Add(card);
                    break;
                case Clique_Color.Cyan:
                    cliqueByCard[cliqueName.IndexOf("城邦")].Add(card);
                    break;
                default:
                    cliqueByCard[cliqueName.IndexOf("其他")].Add(card);
                    break;
            }
        }

        foreach (var name in cliqueName)
        {
            // Empty buckets get no panel, so a pile of only Grey cards shows a single panel.
            if (cliqueByCard[cliqueName.IndexOf(name)].Count > 0)
            {
                GameObject panel = CreateSortPanel(name, cliqueByCard[cliqueName.IndexOf(name)], content);
                contentHeight += panel.GetComponent<RectTransform>().sizeDelta.y;
            }
            
        }

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, Mathf.Max(contentHeight, 400));
        //top
        content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -contentHeight / 2);

    }

    public void SortByCardType()
    {
        Transform content = transform.Find("AllCards/Background/ScrollRect/ViewPanel/Content");
        float contentHeight = 0;
        Debug.Log(content.GetComponent<RectTransform>().rect.width);


        // Same scheme as the clique view, keyed on Card_Type: the four listed types get their own
        // bucket, every other type goes into the last one, and empty buckets are skipped.
        List<string> cardType = new List<string> { "攻击", "防御", "技能", "装备", "其他" };
        List<Card>[] cardTypeList = new List<Card>[cardType.Count];
        for (int i = 0; i < cardTypeList.Length; i++)
        {
            cardTypeList[i] = new List<Card>();
        }


        foreach (var card in ListingCards)
        {
            switch (card.Card_Type)
            {
                case Card.CardType.攻:
                    cardTypeList[cardType.IndexOf("攻击")].Add(card);
                    break;
                case Card.CardType.防:
                    cardTypeList[cardType.IndexOf("防御")].Add(card);
                    break;
                case Card.CardType.技:
                    cardTypeList[cardType.IndexOf("技能")].Add(card);
                    break;
                case Card.CardType.装:
                    cardTypeList[cardType.IndexOf("装备")].Add(card);
                    break;

                default:
                    cardTypeList[cardType.IndexOf("其他")].Add(card);
                    break;
            }
        }

        foreach (var type in cardType)
        {
            if (cardTypeList[cardType.IndexOf(type)].Count > 0)
            {
                GameObject panel = CreateSortPanel(type, cardTypeList[cardType.IndexOf(type)], content);
                contentHeight += panel.GetComponent<RectTransform>().sizeDelta.y;
            }
        }

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, Mathf.Max(contentHeight, 400));
        //top
        content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -contentHeight / 2);

    }


    private void ListCard()
    {
        Transform content = transform.Find("AllCards/Background/ScrollRect/ViewPanel/Content");

        // The count appears in this title, and CreateSortPanel appends the count again in its own
        // title text.
        string title = "剩余" + ListingCards.Count + "张牌";
        GameObject panel = CreateSortPanel(title, ListingCards, content);

        float contentHeight = panel.GetComponent<RectTransform>().sizeDelta.y;

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, Mathf.Max(contentHeight, 400));
        //top
        content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -contentHeight / 2);
    }


    public void OnClickButton_Leave()
    {
        // Destroys the whole viewer, including every panel under Content.
        Destroy(gameObject);
    }

}
