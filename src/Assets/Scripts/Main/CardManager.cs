/*
 * Owns the battle's card piles and moves cards between them and the on-screen hand. Start
 * publishes the component as INSTANCE, and one frame later GetData copies the player's deck into
 * Pile, which also becomes the draw pile. DrawCards pulls random cards into the hand, and
 * PlayACard sends the played card to the exile or discard pile, runs its effect method, pays the
 * energy and logs the card for the turn. Every pile change refreshes the counter text found under
 * fixed /Canvas paths and asks HandLayoutManager to lay the hand out again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using GameData;

public class CardManager : MonoBehaviour
{
    public static CardManager INSTANCE;
    public List<Card> Pile;
    public List<Card> DrawPile = new List<Card>();
    public List<Card> DiscardPile = new List<Card>();
    public List<Card> ExilePile = new List<Card>();
    public List<Card> ThisTurnPlayed = new List<Card>();

    void Start()
    {
        INSTANCE = this;
        StartCoroutine(GetData());
        // These counters run before GetData has filled the piles, so the draw counter first shows
        // 0 until GetData updates it.
        transform.Find("/Canvas/DrawPile").GetComponentInChildren<Text>().text = DrawPile.Count.ToString();
        transform.Find("/Canvas/DiscardPile").GetComponentInChildren<Text>().text = DiscardPile.Count.ToString();
        transform.Find("/Canvas/ExilePile").GetComponentInChildren<Text>().text = ExilePile.Count.ToString();
    }
    void Update()
    {

    }
    private IEnumerator GetData()
    {
        // Waits one frame before reading BattleManager.INSTANCE.Player.
        yield return 1;
        PlayerData player = BattleManager.INSTANCE.Player;
        foreach (Card c in player.CardPile)
        {
            // Each deck card is copied, so battle changes such as upgrades do not write back to
            // the player's deck entries.
            Pile.Add(new Card(c));
        }
        // DrawPile now refers to the same list object as Pile, so each draw also removes the card
        // from Pile.
        DrawPile = Pile;
        transform.Find("/Canvas/DrawPile").GetComponentInChildren<Text>().text = DrawPile.Count.ToString();
    }
    /// <summary>
    /// Draws up to Num cards and returns their new transforms; if both the draw and discard piles
    /// run dry, it stops early and the list is shorter than Num.
    /// </summary>
    public List<Transform> DrawCards(int Num)
    {
        Transform HandPanel = transform.Find("/Canvas/HandPanel");
        Transform Actchara = BattleManager.INSTANCE.T_ActChara;
        List<Transform> transforms = new List<Transform>();
        for (int i = Num; i > 0; i--)
        {
            if (DrawPile.Count == 0)
            {
                if (DiscardPile.Count == 0)
                {
                    Debug.Log("这里需要弹个提示：没有可抽的牌了");
                    break;
                }
                // The discard list object itself becomes the draw pile; no shuffle is needed
                // because every draw picks a random index.
                DrawPile = DiscardPile;
                DiscardPile = new List<Card>();
                transform.Find("/Canvas/DiscardPile").GetComponentInChildren<Text>().text = DiscardPile.Count.ToString();
            }
            int index = Random.Range(0, DrawPile.Count);
            Card TargetCard = DrawPile[index];
            DrawPile.RemoveAt(index);
            transforms.Add(BattleRules.CreateCardInstance(TargetCard, HandPanel, 0.7f).transform);
        }
        if (Actchara)
        {
            transform.Find("/Canvas/HandPanel").GetComponent<HandLayoutManager>().SetActiveCharacterHand(Actchara);
        }
        else
        {
            StartCoroutine(HandPanel.GetComponent<HandLayoutManager>().SetHandLayout());
        }
        transform.Find("/Canvas/DrawPile").GetComponentInChildren<Text>().text=DrawPile.Count.ToString();
        return transforms;
    }
    /// <summary>
    /// Puts a card straight into the hand without touching any pile, then lays out the active
    /// character's hand.
    /// </summary>
    public void CreateCardToHandpanel(Card card)
    {
        Transform HandPanel = transform.Find("/Canvas/HandPanel");
        BattleRules.CreateCardInstance(card, HandPanel, 0.7f);
        Transform Actchara = BattleManager.INSTANCE.T_ActChara;
        transform.Find("/Canvas/HandPanel").GetComponent<HandLayoutManager>().SetActiveCharacterHand(Actchara);
    }
    /// <summary>
    /// Order matters. The card leaves the hand first, then the caster shakes (0 for self-target,
    /// otherwise 1), the before-play buff rules run, the effect runs, energy is paid, and the
    /// after-play buff rules run. Energy is therefore still unpaid while the effect runs.
    /// </summary>
    public void PlayACard(Transform TCard, Transform Self, Transform Target)
    {
        Card card = TCard.GetComponent<CardInstance>().theCard;
        if (card.Card_Type == Card.CardType.装 || card.bExile)
        {
            ExileACard(TCard);
        }
        else
        {
            DiscardACard(TCard);
        }
        if (card.Target_Type == TargetType.self)
        {
            StartCoroutine(Self.GetComponent<CharacterInstance>().SetModelShake(0));
        }
        else
        {
            StartCoroutine(Self.GetComponent<CharacterInstance>().SetModelShake(1));
        }
        BattleRules.BeforePlayCardBuffJudge(card, Target);
        if (transform.GetComponent<CardScript>() == null)
        {
            gameObject.AddComponent<CardScript>();
        }
        CardScript CS = transform.GetComponent<CardScript>();
        // TCard is still readable after DiscardACard because Unity's Destroy takes effect at the
        // end of the frame. The effect is a public CardScript method named "Card_" plus the
        // CardID, called with (card, Self, Target).
        MethodInfo Skill = CS.GetType().GetMethod("Card_" + TCard.GetComponent<CardInstance>().theCard.CardID);
        if (Skill == null)
        {
            // A missing effect is only logged; the energy payment and the after-play rules still
            // run.
            Debug.LogError("这张卡牌的效果还没有实现：" + TCard.GetComponent<CardInstance>().theCard.CardID);
        }
        else
        {
            Skill.Invoke(CS, new object[] { card, Self, Target });
        }
        int cost = card.B_CardCost;
        // An X cost spends all current energy: with 3 energy and B_CardCost -1, the cost is 3.
        if (card.B_CardCost < 0)
        {
            cost = Self.GetComponent<CharacterInstance>().Me.B_Energy;
        }
        BattleRules.CostEnerge(Self, cost);
        BattleRules.AfterPlayCardBuffJudge(card, Target);

        ThisTurnPlayed.Add(card);
    }
    /// <summary>
    /// 将一张手牌弃置，并重新布局
    /// </summary>
    public void DiscardACard(Transform TCard)
    {
        DiscardPile.Add(TCard.GetComponent<CardInstance>().theCard);
        Transform HandPanel = transform.Find("/Canvas/HandPanel");
        Destroy(TCard.gameObject);
        StartCoroutine(HandPanel.GetComponent<HandLayoutManager>().SetHandLayout());
        transform.Find("/Canvas/DiscardPile").GetComponentInChildren<Text>().text = DiscardPile.Count.ToString();
    }
    /// <summary>
    /// 若卡片消耗，则加入消耗牌堆
    /// </summary>
    public void ExileACard(Transform TCard)
    {
        StartCoroutine(StartExileACard(TCard));
    }
    /// <summary>
    /// The card enters ExilePile and OnCardExiled fires at once; it is then reparented to /Canvas
    /// so the hand layout ignores it while it animates.
    /// </summary>
    private IEnumerator StartExileACard(Transform TCard)
    {
        Transform HandPanel = transform.Find("/Canvas/HandPanel");
        Card card = TCard.GetComponent<CardInstance>().theCard;
        ExilePile.Add(card);
        BattleRules.OnCardExiled(TCard);
        TCard.SetParent(transform.Find("/Canvas"));
        float WaitTime1 = 0.5f;
        float fScale = TCard.localScale.x;
        // For about 0.5 s it grows from its hand scale toward 1 and moves up 1 unit each frame;
        // the frame count is re-derived from Time.deltaTime on every check, giving about 30 steps
        // at 60 fps.
        for (int i = 0; i < WaitTime1 / Time.deltaTime; i++)
        {
            float fScaleSet = fScale + (1 - fScale) / (WaitTime1 / Time.deltaTime) * i;
            if (TCard != null)
            {
                TCard.localScale = new Vector3(fScaleSet, fScaleSet, fScaleSet);
                TCard.Translate(new Vector3(0, 1));
            }
            yield return 0;
        }
        float WaitTime2 = 0.6f;
        for (int i = 0; i < WaitTime2 / Time.deltaTime; i++)
        {
            // Each frame removes a byte-truncated share of full alpha from every Image, for
            // example 255/36 ≈ 7 when there are 36 frames, so the card may not reach exactly zero
            // before it is destroyed.
            float Datafade = 255 / (WaitTime2 / Time.deltaTime);
            Image[] images = TCard.GetComponentsInChildren<Image>();
            foreach (Image image in images)
            {
                image.color -= new Color32(0, 0, 0, (byte)Datafade);
            }
            yield return 0;
        }
        Destroy(TCard.gameObject);
        // The exile counter updates only after the animation, even though the pile changed at the
        // start.
        transform.Find("/Canvas/ExilePile").GetComponentInChildren<Text>().text = ExilePile.Count.ToString();
        StartCoroutine(HandPanel.GetComponent<HandLayoutManager>().SetHandLayout());
    }

    public void ShowDiscardPanel()
    {
        GameObject ChooseCardPanel = (GameObject)GameObject.Instantiate(Resources.Load("UI/ChooseCardPanel"),transform.Find("/Canvas"));
        PlayerData playerData = BattleManager.INSTANCE.Player;
        int draws=0;
        foreach(Hero hero in playerData.Team)
        {
            draws += hero.Draws;
        }
        // The discard count is the number of hand children minus the team's total Draws, for
        // example 8 cards with Draws of 3 and 2 gives 3; it is passed as is even when it is zero
        // or negative.
        ChooseCardPanel.GetComponent<UI_CardChoosePanel>().nDiscardNum = transform.Find("/Canvas/HandPanel").childCount-draws;
        ChooseCardPanel.GetComponent<UI_CardChoosePanel>().panelType = UI_CardChoosePanel.PanelType.DiscardCard;
        ChooseCardPanel.GetComponent<UI_CardChoosePanel>().bEndTurn = true;
    }
}

/// <summary>
/// Groups a card with the acting and target transforms into a single object.
/// </summary>
public class CardParameter
{
    public Card card;
    public Transform T_Self;
    public Transform T_Target;
}
