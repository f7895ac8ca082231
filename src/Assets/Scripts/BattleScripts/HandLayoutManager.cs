/*
 * Lays out the cards under the hand panel in a fan and refreshes their playable state for the
 * active character. SetActiveCharacterHand checks each card against that character, rewrites cost
 * text through SetHandCardCost, and then starts the SetHandLayout coroutine. bOnDragCard is the
 * shared flag HandCardInteraction sets while a card is held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameData;

public class HandLayoutManager : MonoBehaviour
{
    /// <summary>
    /// Cards are 200 pixels wide before scaling. At scale 0.65 each takes 130 units, which
    /// SetHandLayout writes into CardWidth.
    /// </summary>
    static float CardPixelWidth = 200;
    static Vector3 CardScale= new Vector3(0.65f, 0.65f, 0.65f);

    private float CardWidth = 140;
    /// <summary>
    /// Read once in Start from the panel's rect, and used for the spacing decision.
    /// </summary>
    private float HandPanelWidth;

    public bool bOnDragCard;
    void Start()
    {
        HandPanelWidth = transform.GetComponent<RectTransform>().rect.width;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// HandCardInteraction is disabled first, and the coroutine waits one frame before positioning,
    /// so hover code cannot save a pose while cards move. Cards whose bMatchType is false are moved
    /// to the end of the row.
    /// </summary>
    public IEnumerator SetHandLayout()
    {
        List<Transform> T_CardList = new List<Transform>();

        if (transform.childCount > 0)
        {
            foreach (Transform item in transform)
            {
                if(item.GetComponent<HandCardInteraction>()!=null)
                    item.GetComponent<HandCardInteraction>().enabled = false;
            }
            yield return 1;
            foreach(Transform item in transform)
            {
                item.localScale = CardScale;
                CardWidth = CardPixelWidth * CardScale.x;
                T_CardList.Add(item);
            }
            foreach (Transform item in T_CardList)
            {
                if (item.GetComponent<CardInstance>().bMatchType == false)
                    item.SetAsLastSibling();                     
            }
            foreach (Transform item in transform)
            {
                float r, x, y;
                // index is the card's offset from the row center: five cards give -2 to 2, and
                // four cards give -1.5 to 1.5. Each whole step off center lowers the card by 3 and
                // tilts it 2.5 degrees, with negative (clockwise) tilt on the right side.
                float index = item.GetSiblingIndex() - (transform.childCount / 2f - 0.5f);
                y = -Mathf.Floor(Mathf.Abs(index)) * 3;
                r = Mathf.Floor(Mathf.Abs(index)) * 2.5f * (index > 0 ? -1 : 1);
                // Cards sit CardWidth apart while they fit the panel. Otherwise spacing shrinks to
                // panel width divided by count, minus 0.8 per card. For example, a 1000-wide panel
                // with 10 cards fails 10 < 1000/130, so spacing is 100 - 8 = 92.
                if (transform.childCount < HandPanelWidth / CardWidth)
                {                    
                    x = (item.GetSiblingIndex() - transform.childCount / 2f + 0.5f) * CardWidth;
                }
                else
                {                   
                    x = (item.GetSiblingIndex() - transform.childCount / 2f + 0.5f) * (HandPanelWidth / transform.childCount - transform.childCount * 0.8f);
                }
                item.localPosition = new Vector3(x, y, 0);       
                item.localEulerAngles = new Vector3(0, 0, r);
                // Re-enables the interaction disabled above, adding the component on the card's
                // first layout.
                if (item.GetComponent<HandCardInteraction>() == null)
                    item.gameObject.AddComponent<HandCardInteraction>();
                else if (item.GetComponent<HandCardInteraction>().enabled != true)
                    item.GetComponent<HandCardInteraction>().enabled = true;
            }            
        }
    }

    /// <summary>
    /// Card 12206 costs one less for each black buff on the active character, with a floor of 0.
    /// For example, cost 3 with 2 black buffs becomes 1. Every card's Costs text is then rewritten
    /// from B_CardCost.
    /// </summary>
    private void SetHandCardCost()
    {
        Character Caster = BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().Me;
        foreach(Transform T_card in transform.Find("/Canvas/HandPanel"))
        {
            Card theCard = T_card.GetComponent<CardInstance>().theCard;
            switch (theCard.CardID)
            {
                case 12206:
                    int BuffCount = 0;
                    foreach(Buff item in Caster.BuffList)
                    {
                        if (item.BuffCard.Card_Color == Clique_Color.Black)
                            BuffCount++;
                    }
                    if(BuffCount > 0)
                    {
                        theCard.B_CardCost = Mathf.Max((theCard.CardCost - BuffCount),0);
                        T_card.GetComponent<CardInstance>().SetCardCostUI(2);
                    }
                    else
                    {
                        T_card.GetComponent<CardInstance>().SetCardCostUI(0);
                    }
                    break;
            }
            T_card.GetComponent<CardInstance>().Costs.text = theCard.B_CardCost.ToString();
        }
    }
    /// <summary>
    /// Each card is checked for availability to the caster's hero. Only a playable card is checked
    /// for being forbidden, and only a card that is not forbidden is checked for energy; otherwise
    /// the later flags are left untouched.
    /// </summary>
    public void SetActiveCharacterHand(Transform T_ActChara)
    {
        Character Caster = T_ActChara.GetComponent<CharacterInstance>().Me;
        Hero CasterHero = StaticData.GetHero(BattleManager.INSTANCE.Player.Team, Caster.CharacterID);
        foreach(Transform card in transform)
        {
            CardInstance CInstance = card.GetComponent<CardInstance>();
            bool bPlayable = CInstance.theCard.CheckCardAvailablity(CasterHero);
            CInstance.SetCardPlayable(bPlayable);
            StartCoroutine(CInstance.ShowSpecificNum(T_ActChara, bPlayable));
            if (bPlayable)
            {
                bool bForbidden = CInstance.theCard.CheckCardForbidden(T_ActChara);
                CInstance.SetCardForbidden(bForbidden);
                if (!bForbidden)
                {
                    bool bEnergeEnough = CInstance.theCard.CheckEnergeEnough(T_ActChara);
                    CInstance.SetCardEnoughEnerge(bEnergeEnough);
                }
            }            
        }
        SetHandCardCost();
        StartCoroutine(SetHandLayout());
    }
}
