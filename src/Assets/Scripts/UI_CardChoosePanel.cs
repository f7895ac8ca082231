/*
 * Modal panel that makes the player pick a set number of hand cards to discard or exile. While it
 * is open it borrows the canvas "HandPanel" as its own child and moves chosen cards between the
 * hand and its "CardChoose" content list. Confirm is enabled only when exactly `nDiscardNum` cards
 * are chosen. On confirm the cards are sent to the discard pile or exiled, the hand goes back to
 * the canvas, the turn may end, and the panel destroys itself.
 */
using GameData;
using UnityEngine;
using UnityEngine.UI;

public class UI_CardChoosePanel : MonoBehaviour {

    public enum PanelType
    {
        DiscardCard = 0,
        ExileCard = 1
    }
    public PanelType panelType;
    /// <summary>
    /// Read in Start, so it must be set before Start runs.
    /// </summary>
    public int nDiscardNum = 0;  //剩余应弃牌数
    /// <summary>
    /// When true, confirming also ends the player's turn.
    /// </summary>
    public bool bEndTurn = false;
    Transform HandPanel;

    void Start() {
        HandPanel = gameObject.transform.Find("/Canvas/HandPanel");
        // The hand is reparented under this panel and returned to the canvas in OnClickConfirm.
        HandPanel.SetParent(gameObject.transform);
        foreach( Transform T_card in HandPanel)
        {
            T_card.GetComponent<CardInstance>().SetCardSelectUI(CardInstance.CardUIType.Lighted);
            T_card.Find("Button").gameObject.SetActive(true);
            T_card.Find("Button").GetComponent<Button>().onClick.AddListener(() => OnClick_ChooseCard(T_card, true));
        }

        Button clickButton = gameObject.transform.GetComponentInChildren<Button>();
        SetTitle("弃掉" + nDiscardNum + "张手牌");
        clickButton.GetComponentInChildren<Text>().text = "还需选择" + nDiscardNum.ToString();
        clickButton.interactable = false;
    }
	
	/// <summary>
	/// Toggles a card between the hand and the chosen list. Each move swaps the card's button
	/// listener to the opposite action. Chosen cards have hand interaction turned off and are shown
	/// at 0.7 scale without rotation.
	/// </summary>
	public void OnClick_ChooseCard(Transform T_card, bool bChoose){
        if (bChoose)
        {
            float fScale = 0.7f;
            T_card.GetComponent<HandCardInteraction>().enabled = false;
            T_card.SetParent(gameObject.transform.Find("CardChoose/ViewPanel/Content"));
            T_card.transform.localScale = new Vector3(fScale, fScale, fScale);
            T_card.transform.localEulerAngles = new Vector3(0, 0, 0);
            T_card.Find("Button").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            T_card.Find("Button").gameObject.GetComponent<Button>().onClick.AddListener(() => OnClick_ChooseCard(T_card, false));
        }
        else
        {
            T_card.GetComponent<HandCardInteraction>().enabled = true;
            // worldPositionStays is false so the card takes its layout under the hand again, not
            // its position in the list.
            T_card.SetParent(HandPanel, false);
            T_card.Find("Button").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            T_card.Find("Button").gameObject.GetComponent<Button>().onClick.AddListener(() => OnClick_ChooseCard(T_card, true));
        }
        StartCoroutine(HandPanel.GetComponent<HandLayoutManager>().SetHandLayout());
        //更新选牌状态
        int nChooseLeft = nDiscardNum - gameObject.transform.Find("CardChoose/ViewPanel/Content").childCount;
        if(nChooseLeft == 0){
            foreach( Transform T_c in HandPanel){
                // Once the count is reached, hand cards lose their listeners so no more can be
                // chosen. Cards in the chosen list keep theirs and can still be put back.
                T_c.Find("Button").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            }
            Button clickButton = gameObject.transform.Find("Button").GetComponent<Button>();
            clickButton.GetComponentInChildren<Text>().text = "确定";
            clickButton.interactable = true;
        }else{
            // Listeners are added again to every hand card, which restores choosing after a card
            // is put back from a full selection.
            foreach( Transform T_c in HandPanel){
                T_c.Find("Button").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
                T_c.Find("Button").gameObject.GetComponent<Button>().onClick.AddListener(() => OnClick_ChooseCard(T_c, true));
            }
            Button clickButton = gameObject.transform.Find("Button").GetComponent<Button>();
            clickButton.GetComponentInChildren<Text>().text = "还需选择" + nChooseLeft.ToString();
            clickButton.interactable = false;
        }

        Transform Tf_CardContent = gameObject.transform.Find("CardChoose/ViewPanel/Content");
        // Widens the scroll content by 180 per chosen card, so three cards give 540.
        Tf_CardContent.GetComponent<RectTransform>().sizeDelta = new Vector2(Tf_CardContent.childCount * 180, 0);
    }

	// Update is called once per frame
	void Update () {
		
	}

    public void SetTitle(string title)
    {
        gameObject.transform.Find("Title").GetComponentInChildren<Text>().text = title;
    }

    public void OnClickConfirm()
    {
        // The hand goes back to the canvas before the panel is destroyed, so it is not destroyed
        // with it.
        HandPanel.SetParent(gameObject.transform.Find("/Canvas"));
        if (panelType == PanelType.DiscardCard)//弃牌
        {
            foreach (Transform T_card in gameObject.transform.Find("CardChoose/ViewPanel/Content"))
            {
                // Only the card data is added to the pile. Card objects left under the content are
                // destroyed with the panel at the end.
                CardManager.INSTANCE.DiscardPile.Add(T_card.GetComponent<CardInstance>().theCard);
            }
            gameObject.transform.Find("/Canvas/DiscardPile").GetComponentInChildren<Text>().text = CardManager.INSTANCE.DiscardPile.Count.ToString();
        }
        else
        {
            foreach (Transform t_card in gameObject.transform.Find("CardChoose/ViewPanel/Content"))
            {
                CardManager.INSTANCE.ExileACard(t_card);
            }
        }


        HandPanel.gameObject.SetActive(true);
        // Refreshes the hand for the active character after the borrowed layout.
        HandPanel.gameObject.GetComponent<HandLayoutManager>().SetActiveCharacterHand(BattleManager.INSTANCE.T_ActChara);

        foreach (Transform T_card in HandPanel)
        {
            // Hides the choose buttons so hand cards act normally again.
            T_card.Find("Button").gameObject.SetActive(false);
        }

        if (bEndTurn)
        {
            BattleManager.INSTANCE.OnPlayerEndTurn();
        }

        Destroy(gameObject);
    }
}
