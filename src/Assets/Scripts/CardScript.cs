/*
 * Holds card effects as methods named Card_ followed by a numeric card ID. PlayCard builds that
 * name from the played card's ID and starts it by name, passing a CardParameter that bundles the
 * card with the caster and target transforms. Each effect reads bUpdated to choose between a base
 * and an upgraded figure, then hands the work to BattleRules, CardManager and BattleManager. Many
 * effects run in two phases keyed on bTrigger: the first call stores a copy with bTrigger set in a
 * character's B_TiggerCards list, and a call made with that copy runs the other branch. Some
 * effects carry values across phases in customValues, and a few pairs swap into each other through
 * CardChangeTo.
 */
using GameData;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CardScript : MonoBehaviour {
    /// <summary>
    /// Shared handle to this component. It is only assigned once Start has run, so code that reads
    /// it earlier sees whatever it held before.
    /// </summary>
    public static CardScript INSTANCE;
    private void Start() {
        INSTANCE = this;
    }

    /// <summary>
    /// Looks up the Card on the CardInstance attached to T_Card and builds the method name from its
    /// CardID, so card 90100 yields "Card_90100". The string form of StartCoroutine passes a single
    /// argument, so the card and both transforms travel together in one CardParameter object.
    /// </summary>
    public void PlayCard(Transform T_Card, Transform T_Self, Transform T_Target) {
        Card card = T_Card.GetComponent<CardInstance>().theCard;
        string Action_Name = "Card_" + card.CardID;
        CardParameter cardPar = new CardParameter() {
            card = card,
            T_Self = T_Self,
            T_Target = T_Target
        };
        StartCoroutine(Action_Name, cardPar);
    }

    /// <summary>
    /// Deals a flat 1000 to the chosen target, ignoring the upgrade flag.
    /// </summary>
    public void Card_90099(Card card, Transform T_Self, Transform T_Target) {
        BattleRules.DealDamageInNumber(T_Self, T_Target, 1000, false, true);
    }

    public void Card_99999(Card card, Transform T_Self, Transform T_Target) {
        // Collects enemies with a range argument of 99 and hits each of them for the same flat
        // 1000.
        foreach (Transform T in BattleRules.GetAllTarget(T_Self, TargetType.enemy, 99)) {
            BattleRules.DealDamageInNumber(T_Self, T, 1000, false, true);
        }
    }

    //基本卡牌
    public void Card_90100(Card card, Transform T_Self, Transform T_Target) {
        // Base and upgraded strength figures, 40 or 60. Most effects below use this same pattern
        // of a bUpdated ternary feeding a single BattleRules call.
        int attrNum = card.bUpdated ? 60 : 40;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, attrNum, true);
    }

    public void Card_90200(Card card, Transform T_Self, Transform T_Target) {
        int attrNum = card.bUpdated ? 50 : 30;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, attrNum);
    }

    public void Card_90300(Card card, Transform T_Self, Transform T_Target) {
        // Draws 2 cards, or 3 when upgraded, and then starts a selection coroutine to discard 1,
        // so the discard choice is made after the draw has been requested.
        int num = card.bUpdated ? 3 : 2;
        BattleRules.DrawCards(T_Self, num);
        StartCoroutine(BattleRules.SelectDisCardCards(T_Self, 1));
    }

    //叛教卡牌
    public void Card_10100(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 60 : 40;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Faith, num, true);
    }

    public void Card_10101(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 40 : 20;
        // Strikes the nearest enemy rather than T_Target, so the chosen target plays no part in
        // this card.
        Transform T = BattleRules.GetNearestTarget(T_Self, TargetType.enemy);
        BattleRules.DealDamage(T_Self, T, AttributeType.Faith, num, true);
        // Buff 19 is applied with a value of 2 on every play; buff 18 with a value of 1 is added
        // only on the upgraded version.
        BattleRules.DealBuff(T_Self, T, 19, 2);
        if (card.bUpdated) BattleRules.DealBuff(T_Self, T, 18, 1);
    }

    public void Card_10200(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 50 : 30;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Faith, num);
    }

    public void Card_10201(Card card, Transform T_Self, Transform T_Target) {
        // Same figures and call as Card_10200.
        int num = card.bUpdated ? 50 : 30;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Faith, num);
    }

    public void Card_10300(Card card, Transform T_Self, Transform T_Target) {
        // Counts cards in CardManager's Pile whose title contains the character 圣 and grants Faith
        // at 3 per match, so 4 matching cards give 12. The upgrade flag has no effect here, and an
        // empty pile grants 0.
        int n = 0;
        foreach (Card C in CardManager.INSTANCE.Pile) {
            if (C.CardTitle.Contains("圣")) {
                n++;
            }
        }
        BattleRules.AddAttribute(T_Self, T_Target, AttributeType.Faith, n * 3, false);
    }

    public void Card_10301(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 40 : 20;
        BattleRules.DealHeal(T_Self, T_Target, AttributeType.Faith, num);
    }

    //背信弃义卡牌
    public void Card_11100(Card card, Transform T_Self, Transform T_Target) {
        // Each of the 2 or 3 hits picks a fresh random enemy, so the same enemy can be hit more
        // than once; a null pick just skips that hit.
        int n = card.bUpdated ? 3 : 2;
        for (int i = 0; i < n; i++) {
            Transform TT = BattleRules.GetRandomTarget(T_Self, TargetType.enemy, -1);
            if (TT != null) BattleRules.DealDamage(T_Self, TT, AttributeType.Faith, 30, true);
        }
    }

    public void Card_11101(Card card, Transform T_Self, Transform T_Target) {
        int n = card.bUpdated ? 3 : 2;
        // Takes a snapshot of the enemy list and removes each enemy once it has been hit, so every
        // hit lands on a different enemy. With fewer enemies than hits, the spare iterations find
        // the list empty and do nothing.
        List<Transform> PossibleT = BattleRules.GetAllTarget(T_Self, TargetType.enemy, -1);
        for (int i = 1; i <= n; i++) {
            if (PossibleT.Count > 0) {
                Transform T = PossibleT[UnityEngine.Random.Range(0, PossibleT.Count)];

                Debug.Log(T.name);
                BattleRules.DealDamage(T_Self, T, AttributeType.Faith, 50, true);
                // Each struck enemy also receives buff 14 with a value of 2.
                BattleRules.DealBuff(T_Self, T, 14, 2);
                PossibleT.Remove(T);
            }
        }
    }

    public void Card_11102(Card card, Transform T_Self, Transform T_Target) {
        // Makes 6 hits, or 9 when upgraded, each on a random enemy. Each hit deals the caster's
        // B_Faith minus that enemy's B_Faith as a fixed number, so 30 against 12 deals 18 per hit.
        int n = card.bUpdated ? 9 : 6;
        for (int i = 0; i < n; i++) {
            Transform TT = BattleRules.GetRandomTarget(T_Self, TargetType.enemy, -1);
            if (TT != null) {
                int dif = T_Self.GetComponent<CharacterInstance>().Me.B_Faith - TT.GetComponent<CharacterInstance>().Me.B_Faith;
                BattleRules.DealDamageInNumber(T_Self, TT, dif, false, true);
            }
        }
    }

    public void Card_11103(Card card, Transform T_Self, Transform T_Target) {
        int n = card.bUpdated ? 3 : 2;
        // Same distinct-target pattern as Card_11101: 2 or 3 different enemies take 40 faith
        // damage each, with no buff.
        List<Transform> PossibleT = BattleRules.GetAllTarget(T_Self, TargetType.enemy, -1);
        for (int i = 0; i < n; i++) {
            if (PossibleT.Count > 0) {
                Transform T = PossibleT[UnityEngine.Random.Range(0, PossibleT.Count)];

                BattleRules.DealDamage(T_Self, T, AttributeType.Faith, 40, true);
                PossibleT.Remove(T);
            }
        }
    }

    public void Card_11104(Card card, Transform T_Self, Transform T_Target) {
        // Damage scales with the number of allies that GetAllTarget returns, so 3 allies at the
        // base 60 give 180, and with no allies nothing happens. The target is a random enemy
        // picked with a range argument of 99.
        int num = card.bUpdated ? 90 : 60;
        List<Transform> PossibleT = BattleRules.GetAllTarget(T_Self, TargetType.ally, -1);
        if (PossibleT != null && PossibleT.Count > 0) {
            Transform T = BattleRules.GetRandomTarget(T_Self, TargetType.enemy, 99);
            BattleRules.DealDamage(T_Self, T, AttributeType.Faith, num * PossibleT.Count, true);
        }
    }

    public void Card_11200(Card card, Transform T_Self, Transform T_Target) {
        // Grants 40 extra HP plus 3 Strength, or 5 when upgraded. The base version then exiles a
        // random card, while the upgraded one lets the player choose which card to exile through a
        // coroutine.
        int n = card.bUpdated ? 5 : 3;
        BattleRules.DealExtraHP(T_Self, T_Target, AttributeType.Faith, 40);
        BattleRules.AddAttribute(T_Self, T_Target, AttributeType.Strength, n, false);
        //消耗随机一张牌
        if (!card.bUpdated) {
            BattleRules.RandomlyExileCards(T_Self, 1);
        } else {
            StartCoroutine(BattleRules.SelectExileCards(T_Self, 1));
        }
    }

    public void Card_11201(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 50 : 30;
        // Every character returned by GetAllTarget for TargetType.characters receives the extra
        // HP, not only T_Target.
        List<Transform> listT = BattleRules.GetAllTarget(T_Self, TargetType.characters);
        foreach (Transform T in listT) {
            BattleRules.DealExtraHP(T_Self, T, AttributeType.Faith, num);
        }
    }

    public void Card_11202(Card card, Transform T_Self, Transform T_Target) {
        // Grants armor and draws one card in the same play.
        int num = card.bUpdated ? 70 : 40;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Faith, num);
        BattleRules.DrawCards(T_Self, 1);
    }

    public void Card_11300(Card card, Transform T_Self, Transform T_Target) {
        // Grants a large extra HP amount and applies buffs 37 and 39, both with a value of -1.
        int num = card.bUpdated ? 230 : 150;
        BattleRules.DealExtraHP(T_Self, T_Target, AttributeType.Faith, num);
        BattleRules.DealBuff(T_Self, T_Target, 37, -1);
        BattleRules.DealBuff(T_Self, T_Target, 39, -1);
    }

    public void Card_11301(Card card, Transform T_Self, Transform T_Target) {
        // First phase: applies buffs 11 to 14 to the target with a value of 99 each and registers
        // a triggered copy on the target. Triggered phase: grants 8 Faith, or 12 when upgraded.
        // The triggered branch leaves the copy in the list.
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        if (!card.bTrigger) {
            BattleRules.DealBuff(T_Self, T_Target, 14, 99);
            BattleRules.DealBuff(T_Self, T_Target, 13, 99);
            BattleRules.DealBuff(T_Self, T_Target, 12, 99);
            BattleRules.DealBuff(T_Self, T_Target, 11, 99);
            Card card1 = new Card(card);
            card1.bTrigger = true;
            theCharacter.B_TiggerCards.Add(card1);
        } else {
            int num = card.bUpdated ? 12 : 8;
            BattleRules.AddAttribute(T_Self, T_Target, AttributeType.Faith, num, false);
        }
    }

    public void Card_11302(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 60 : 40;
        // The number of heals equals the caster's current B_Energy, so with 0 energy nothing
        // happens; each heal goes to a freshly picked random ally.
        int n = T_Self.GetComponent<CharacterInstance>().Me.B_Energy;
        for (int i = 0; i < n; i++) {
            Transform TT = BattleRules.GetRandomTarget(T_Self, TargetType.ally, -1);
            BattleRules.DealHeal(T_Self, TT, AttributeType.Faith, num);
        }
    }

    /// <summary>
    /// First phase only registers the triggered copy on the target. The triggered phase applies
    /// buff 31 and grants 1 or 2 moves, then takes the entry out of the list.
    /// </summary>
    public void Card_11303(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            theCharacter.B_TiggerCards.Add(card1);
        } else {
            int num = card.bUpdated ? 2 : 1;
            BattleRules.DealBuff(T_Self, T_Target, 31, 1);
            BattleRules.GetMoveNum(T_Self, T_Target, num);
            // Removes whichever list entry StaticData.GetCard finds for this card's ID and upgrade
            // flag, rather than removing the card object passed in.
            theCharacter.B_TiggerCards.Remove(StaticData.GetCard(theCharacter.B_TiggerCards, card.CardID, card.bUpdated));
        }
    }

    public void Card_11304(Card card, Transform T_Self, Transform T_Target) {
        // Revives the target by clearing bDead. Subtracting -180 adds 180 degrees to the Model
        // child's z rotation.
        T_Target.GetComponent<CharacterInstance>().bDead = false;
        T_Target.Find("Model").localEulerAngles -= new Vector3(0, 0, -180);
        // Heals a share of the target's Health, 20 percent or 40 percent. The multiplication comes
        // before the integer division, so Health 500 at 20 gives 500*20/100 = 100 with no early
        // truncation.
        int num = T_Target.GetComponent<CharacterInstance>().Me.Health * (card.bUpdated ? 40 : 20) / 100;
        BattleRules.DealHealInNumber(T_Self, T_Target, num);
    }

    public void Card_11305(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            // Records the caster's B_Energy at play time on the copy under "B_Energy", so the
            // triggered phase grants that stored amount instead of the caster's energy at trigger
            // time.
            card1.customValues.Add(new CustomValue() { Name = "B_Energy", Value = T_Self.GetComponent<CharacterInstance>().Me.B_Energy });
            theCharacter.B_TiggerCards.Add(card1);
        } else {
            int val = 0;
            // Reads the stored energy back into val and adds it to the target's energy, then
            // removes the registered entry by lookup as in Card_11303.
            card.customValues.TryGetValue("B_Energy", out val);
            BattleRules.AddEnerge(T_Target, val);
            theCharacter.B_TiggerCards.Remove(StaticData.GetCard(theCharacter.B_TiggerCards, card.CardID, card.bUpdated));
        }
    }

    public void Card_11306(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            theCharacter.B_TiggerCards.Add(card1);
        } else {
            // The upgraded trigger heals allies found with a range argument of 99, while the base
            // version uses -1; each ally found is healed for 40 faith.
            int range = card.bUpdated ? 99 : -1;
            List<Transform> T = BattleRules.GetAllTarget(T_Self, TargetType.ally, range);
            foreach (Transform TT in T) {
                BattleRules.DealHeal(T_Self, TT, AttributeType.Faith, 40);
            }
            theCharacter.B_TiggerCards.Remove(StaticData.GetCard(theCharacter.B_TiggerCards, card.CardID, card.bUpdated));
        }
    }

    public void Card_11307(Card card, Transform T_Self, Transform T_Target) {
        // Applies buff 33 once, or twice when upgraded, each time to a freshly chosen random ally,
        // so both applications can land on the same ally.
        int num = card.bUpdated ? 2 : 1;
        for (int i = 1; i <= num; i++) {
            BattleRules.DealBuff(T_Self, BattleRules.GetRandomTarget(T_Self, TargetType.ally, -1), 33, 1);
        }
    }

    public void Card_11308(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        if (!card.bTrigger) {
            // The base version discards a random card; the upgraded version lets the player
            // choose. Either way a triggered copy is registered, and its later phase draws 2
            // cards.
            if (!card.bUpdated) {
                BattleRules.RandomlyDiscardCards(T_Self, 1);
            } else {
                StartCoroutine(BattleRules.SelectDisCardCards(T_Self, 1));
            }
            Card card1 = new Card(card);
            card1.bTrigger = true;
            theCharacter.B_TiggerCards.Add(card1);
        } else {
            BattleRules.DrawCards(T_Self, 2);
        }
    }

    public void Card_11309(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        // Steps one hex along x in the target's facing, minus one for Left and plus one otherwise,
        // with y fixed at 1. If Flash refuses that spot, l.x is put back to the current x and
        // Flash is tried there; for x 4 facing Left it tries 3, then 4.
        int direction = theCharacter.B_FaceDirection == GameData.Direction.Left ? -1 : 1;
        GameData.Location l = new GameData.Location() { x = theCharacter.B_location.x + direction, y = 1 };
        if (!BattleRules.Flash(T_Self, T_Target, l)) {
            l.x -= direction;
            BattleRules.Flash(T_Self, T_Target, l);
        }
        // Only the upgraded version adds buff 33 with a value of 2 after the move.
        if (card.bUpdated) BattleRules.DealBuff(T_Self, T_Target, 33, 2);
    }

    public void Card_11310(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 90 : 60;
        BattleRules.DealHeal(T_Self, T_Target, AttributeType.Faith, num);
    }

    /// <summary>
    /// Grants 5 Speed whether or not the card is upgraded.
    /// </summary>
    public void Card_11311(Card card, Transform T_Self, Transform T_Target) {
        BattleRules.AddAttribute(T_Self, T_Target, AttributeType.Speed, 5, false);
    }

    public void Card_11312(Card card, Transform T_Self, Transform T_Target) {
        // Exiling a card can change the hand panel's children, so the loop walks from the last
        // child down so that indices still to be visited do not shift.
        Transform handPanel = transform.Find("/Canvas/HandPanel");
        // Energy starts at 1 and rises by 1 per exiled card, so 2 惯-type cards in hand give 3
        // energy. The else-if keeps a card that is both 惯 and Black from counting twice; only the
        // upgraded version also exiles Black cards.
        int energeGained = 1;
        for (int i = handPanel.childCount - 1; i >= 0; i--) {
            Transform cardInHand = handPanel.GetChild(i);
            Card card1 = cardInHand.GetComponent<CardInstance>().theCard;
            if (card1.Card_Type == Card.CardType.惯) {
                CardManager.INSTANCE.ExileACard(cardInHand);
                energeGained++;
            }
            else if (card.bUpdated && card1.Card_Color == Clique_Color.Black) {
                CardManager.INSTANCE.ExileACard(cardInHand);
                energeGained++;
            }
        }
        BattleRules.AddEnerge(T_Self, energeGained);
    }

    public void Card_11313(Card card, Transform T_Self, Transform T_Target) {
        // Scans the hand for cards whose titles contain 祈愿. Each one loses 1 cost but never drops
        // below 0, and the upgraded version also upgrades them.
        foreach (Transform T in transform.Find("/Canvas/HandPanel")) {
            Card card1 = T.GetComponent<CardInstance>().theCard;
            if (card1.CardTitle.Contains("祈愿")) {
                if (card1.B_CardCost > 0) card1.B_CardCost--;
                if (card.bUpdated) card1.bUpdated = true;
            }
        }
    }

    public void Card_11314(Card card, Transform T_Self, Transform T_Target) {
        // Keeps the transforms of the 3 cards just drawn and hands them to Card_11314_2.
        List<Transform> Cards = BattleRules.DrawCards(T_Self, 3);
        StartCoroutine(Card_11314_2(Cards, card.bUpdated));
    }

    /// <summary>
    /// Waits 0.2 seconds, then removes every non-Black card among the drawn ones. The upgraded
    /// version discards them while the base version exiles them; Black cards stay in hand.
    /// </summary>
    IEnumerator Card_11314_2(List<Transform> Cards, bool bUpdated) {
        yield return new WaitForSeconds(0.2f);
        foreach (Transform T in Cards) {
            if (T.GetComponent<CardInstance>().theCard.Card_Color != Clique_Color.Black) {
                if (bUpdated) {
                    CardManager.INSTANCE.DiscardACard(T);
                } else {
                    CardManager.INSTANCE.ExileACard(T);
                }
            }
        }
    }

    public void Card_11315(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 40 : 20;
        BattleRules.DealExtraHP(T_Self, T_Target, AttributeType.Faith, num);
    }

    public void Card_11317(Card card, Transform T_Self, Transform T_Target) {
        // Adds a copy of card 10201, upgraded if this card is, but only when GetAllTarget returns
        // at least one ally.
        List<Transform> allCharTarget = BattleRules.GetAllTarget(T_Self, TargetType.ally);
        if (allCharTarget != null && allCharTarget.Count > 0) {
            BattleRules.GetCards(T_Self, 10201, card.bUpdated);
        }
    }

    public void Card_11318(Card card, Transform T_Self, Transform T_Target) {
        // First grants 1 Range, then gives card 10201 under the same ally check as Card_11317.
        BattleRules.AddAttribute(T_Self, T_Target, AttributeType.Range, 1, true);
        List<Transform> allCharTarget = BattleRules.GetAllTarget(T_Self, TargetType.ally);
        if (allCharTarget != null && allCharTarget.Count > 0) {
            BattleRules.GetCards(T_Self, 10201, card.bUpdated);
        }
    }

    public void Card_11400(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            theCharacter.B_TiggerCards.Add(card1);
            // The upgraded version raises the caster's B_Faith by 20 percent rounded up when it
            // registers, so 23 becomes 23 + ceil(4.6) = 28.
            if (card.bUpdated) self.B_Faith += Mathf.CeilToInt(self.B_Faith * 0.2f);
        } else {
            // The triggered phase hits every enemy within the caster's B_Range for the caster's
            // B_Faith minus that enemy's B_Faith, as in Card_11102.
            List<Transform> allTarget = BattleRules.GetAllTarget(T_Self, TargetType.enemy, self.B_Range);
            foreach (Transform TT in allTarget) {
                int dmg = T_Self.GetComponent<CharacterInstance>().Me.B_Faith - TT.GetComponent<CharacterInstance>().Me.B_Faith;
                BattleRules.DealDamageInNumber(T_Self, TT, dmg, false, true);
            }
        }
    }

    public void Card_11402(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            theCharacter.B_TiggerCards.Add(card1);
        } else {
            // Each triggered call grants the caster 1 energy, and the copy stays in the list.
            BattleRules.AddEnerge(T_Self, 1);
        }
    }

    public void Card_11403(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            // Only registers the triggered copy; the triggered call does nothing.
            theCharacter.B_TiggerCards.Add(card1);
        }
    }

    //无畏卡牌
    public void Card_12100(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 90 : 60;
        // Strength damage of 60 or 90 followed by buff 11 with a value of 1.
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, num, true);
        BattleRules.DealBuff(T_Self, T_Target, 11, 1);
    }

    public void Card_12101(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            theCharacter.B_TiggerCards.Add(card1);
        } else {
            // The triggered phase hits every enemy found with a range argument of 1 for 100 or 150
            // strength damage, plus buff 19 with a value of 2.
            int num = card.bUpdated ? 150 : 100;
            List<Transform> allTarget = BattleRules.GetAllTarget(T_Self, TargetType.enemy, 1);
            foreach (Transform TT in allTarget) {
                BattleRules.DealDamage(T_Self, TT, AttributeType.Strength, num, true);
                BattleRules.DealBuff(T_Self, TT, 19, 2);
            }
            T_Self.GetComponent<CharacterInstance>().Me.B_TiggerCards.Remove(card);
        }
    }

    public void Card_12102(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 120 : 80;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, num, true);
        // Buff 25 with a value of 1 goes on both the target and the caster.
        BattleRules.DealBuff(T_Self, T_Target, 25, 1);
        BattleRules.DealBuff(T_Self, T_Self, 25, 1);
    }

    public void Card_12103(Card card, Transform T_Self, Transform T_Target) {
        int num_S = card.bUpdated ? 80 : 50;
        int num_V = card.bUpdated ? 50 : 30;
        // Hits the same target twice, once with strength and once with faith, each with its own
        // base and upgraded figure.
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, num_S, true);
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Faith, num_V, true);
    }

    public void Card_12104(Card card, Transform T_Self, Transform T_Target) {
        int num_S = card.bUpdated ? 80 : 50;
        int num_F = card.bUpdated ? 50 : 30;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, num_S, true);
        // The faith armor goes to the caster, not to T_Target.
        BattleRules.DealArmor(T_Self, T_Self, AttributeType.Faith, num_F);
    }

    public void Card_12105(Card card, Transform T_Self, Transform T_Target) {
        int num_V = card.bUpdated ? 70 : 40;
        // Hits the nearest enemy rather than T_Target and applies buff 25 to it.
        Transform TT = BattleRules.GetNearestTarget(T_Self, TargetType.enemy);
        BattleRules.DealDamage(T_Self, TT, AttributeType.Faith, num_V, true);
        BattleRules.DealBuff(T_Self, TT, 25, 1);
    }

    public void Card_12106(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 60 : 40;
        // Every enemy found with a range argument of -1 takes faith damage and buff 12.
        List<Transform> ListTT = BattleRules.GetAllTarget(T_Self, TargetType.enemy, -1);
        foreach (Transform TT in ListTT) {
            BattleRules.DealDamage(T_Self, TT, AttributeType.Faith, num, true);
            BattleRules.DealBuff(T_Self, TT, 12, 1);
        }
    }

    public void Card_12107(Card card, Transform T_Self, Transform T_Target) {
        int num_S = card.bUpdated ? 70 : 50;
        List<Transform> ListTT = BattleRules.GetAllTarget(T_Self, TargetType.enemy, -1);
        foreach (Transform TT in ListTT) {
            // Each enemy takes strength damage first. Its Black-coloured buffs are then counted,
            // and the extra faith hit is that count times 70, or 100 when upgraded, so 2 such
            // buffs on the upgraded card add 200. With no such buffs the second hit is skipped.
            BattleRules.DealDamage(T_Self, TT, AttributeType.Strength, num_S, true);
            int n = 0;
            foreach (Buff B in TT.GetComponent<CharacterInstance>().Me.BuffList) {
                if (B.BuffCard.Card_Color == Clique_Color.Black) n++;
            }
            int num_V = card.bUpdated ? 100 : 70;
            if (n > 0) {
                BattleRules.DealDamage(T_Self, TT, AttributeType.Faith, n * num_V, true);
            }
        }
    }

    public void Card_12108(Card card, Transform T_Self, Transform T_Target) {
        int n = 0;
        // Counts 防-type cards in ThisTurnPlayed, and the Faith bonus is that count times 2 or 3,
        // so 3 such cards upgraded give 9. The faith damage of 20 or 30 is dealt even when the
        // count is 0.
        foreach (Card C in CardManager.INSTANCE.ThisTurnPlayed) {
            if (C.Card_Type == Card.CardType.防) {
                n++;
            }
        }
        int num_N = card.bUpdated ? 3 : 2;
        int num_V = card.bUpdated ? 30 : 20;
        if (n > 0) {
            BattleRules.AddAttribute(T_Self, T_Self, AttributeType.Faith, n * num_N, false);
        }
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Faith, num_V, true);
    }

    public void Card_12110(Card card, Transform T_Self, Transform T_Target) {
        int num_S = card.bUpdated ? 100 : 70;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, num_S, true);
        // After the strength hit, the caster receives buff 19 with a value of 1.
        BattleRules.DealBuff(T_Self, T_Self, 19, 1);
    }

    //坚守卡牌
    public void Card_12200(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 200 : 140;
        // Heavy strength armor plus buffs 12 and 13 on the target, each with a value of 2.
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, num);
        BattleRules.DealBuff(T_Self, T_Target, 12, 2);
        BattleRules.DealBuff(T_Self, T_Target, 13, 2);
    }

    public void Card_12201(Card card, Transform T_Self, Transform T_Target) {
        int num_S = card.bUpdated ? 70 : 50;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, num_S);
        int n = 0;
        // The Black buffs are counted on the caster, not on the target, and each adds 30 or 50
        // faith armor to the target.
        foreach (Buff B in T_Self.GetComponent<CharacterInstance>().Me.BuffList) {
            if (B.BuffCard.Card_Color == Clique_Color.Black) n++;
        }
        int num_V = card.bUpdated ? 50 : 30;
        if (n > 0) {
            BattleRules.DealArmor(T_Self, T_Target, AttributeType.Faith, n * num_V);
        }
    }

    public void Card_12202(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 70 : 40;
        int n = card.bUpdated ? 2 : 1;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Faith, num);
        // Calls RemoveDebuff once per count, 1 or 2 times, always with the argument 0.
        for (int i = 0; i < n; i++) {
            BattleRules.RemoveDebuff(T_Target, 0);
        }
    }

    public void Card_12203(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 50 : 30;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Faith, num);
        // Grants the same amount as both faith and strength armor.
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, num);
    }

    public void Card_12204(Card card, Transform T_Self, Transform T_Target) {
        int num_S = card.bUpdated ? 80 : 50;
        int num_V = card.bUpdated ? 3 : 2;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, num_S);
        BattleRules.AddAttribute(T_Self, T_Target, AttributeType.Faith, num_V, false);
        // After resolving, the card turns into 12207, whose effect turns it back into 12204, so
        // the two alternate on each play.
        BattleRules.CardChangeTo(card, 12207);
        Debug.Log(card.CardTitle);
    }

    public void Card_12205(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 70 : 50;
        // First phase: armor, one RemoveDebuff call and a triggered copy on the target. Triggered
        // phase: the same armor, with RemoveDebuff only when upgraded.
        if (!card.bTrigger) {
            BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, num);
            BattleRules.RemoveDebuff(T_Target, 0);
            Card card1 = new Card(card);
            card1.bTrigger = true;
            T_Target.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
        } else {
            BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, num);
            if (card.bUpdated) BattleRules.RemoveDebuff(T_Target, 0);
            T_Self.GetComponent<CharacterInstance>().Me.B_TiggerCards.Remove(card);
        }
    }

    public void Card_12206(Card card, Transform T_Self, Transform T_Target) {
        // Strength armor only, 250 or 400.
        int num = card.bUpdated ? 400 : 250;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, num);
    }

    public void Card_12207(Card card, Transform T_Self, Transform T_Target) {
        int num_F = card.bUpdated ? 80 : 50;
        int num_S = card.bUpdated ? 3 : 2;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Faith, num_F);
        BattleRules.AddAttribute(T_Self, T_Target, AttributeType.Strength, num_S, false);
        // Turns the card back into 12204, closing the alternation.
        BattleRules.CardChangeTo(card, 12204);
    }

    public void Card_12208(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 180 : 120;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, num);
        // Strength armor plus buff 32 with a value of 2.
        BattleRules.DealBuff(T_Self, T_Target, 32, 2);
    }

    public void Card_12209(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        if (!card.bTrigger) {
            // The first phase gives faith armor and registers the copy; the triggered phase gives
            // a larger strength armor and removes the entry it was called with from the target's
            // list.
            int num = card.bUpdated ? 180 : 120;
            BattleRules.DealArmor(T_Self, T_Target, AttributeType.Faith, num);
            Card card1 = new Card(card);
            card1.bTrigger = true;
            theCharacter.B_TiggerCards.Add(card1);
        } else {
            int num = card.bUpdated ? 240 : 160;
            BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, num);
            theCharacter.B_TiggerCards.Remove(card);
        }
    }

    public void Card_12210(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 50 : 30;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Faith, num);
    }

    public void Card_12300(Card card, Transform T_Self, Transform T_Target) {
        int n1 = card.bUpdated ? 2 : 1;
        int n2 = 0;
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        // Counts characters of another camp whose distance from the caster is within the caster's
        // Range. The card then adds n1 + n2 copies of 12210, so the upgraded card with 3 such
        // characters adds 5.
        foreach (Transform T in BattleManager.INSTANCE.T_CharaList) {
            Character other = T.GetComponent<CharacterInstance>().Me;
            if (other.Chara_Camp != self.Chara_Camp && self.GetDistance(other) <= self.Range) {
                n2++;
            }
        }
        for (int i = 0; i < n1 + n2; i++) {
            BattleRules.GetCards(T_Self, 12210, card.bUpdated);
        }
    }

    public void Card_12301(Card card, Transform T_Self, Transform T_Target) {
        int n = card.bUpdated ? 2 : 1;
        // Buff 36 with a value of 1, or 2 when upgraded.
        BattleRules.DealBuff(T_Self, T_Target, 36, n);
    }

    public void Card_12302(Card card, Transform T_Self, Transform T_Target) {
        int n = card.bUpdated ? 2 : 1;
        for (int i = 0; i < n; i++) {
            // Calls RemoveDebuff with argument 1 once or twice.
            BattleRules.RemoveDebuff(T_Target, 1);
        }
    }

    public void Card_12303(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 6 : 3;
        int n = card.bUpdated ? 3 : 2;
        // Every character GetAllTarget returns, on either side, gains Strength and buff 19. The
        // card then becomes 12304, which grants Faith and buff 18 instead and changes back to
        // 12303.
        List<Transform> T = BattleRules.GetAllTarget(T_Self, TargetType.characters);
        foreach (Transform TT in T) {
            BattleRules.AddAttribute(T_Self, TT, AttributeType.Strength, num, false);
            BattleRules.DealBuff(T_Self, TT, 19, n);
        }
        BattleRules.CardChangeTo(card, 12304);
    }

    public void Card_12304(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 6 : 3;
        int n = card.bUpdated ? 3 : 2;
        List<Transform> T = BattleRules.GetAllTarget(T_Self, TargetType.characters);
        foreach (Transform TT in T) {
            BattleRules.AddAttribute(T_Self, TT, AttributeType.Faith, num, false);
            BattleRules.DealBuff(T_Self, TT, 18, n);
        }
        BattleRules.CardChangeTo(card, 12303);
    }

    public void Card_12305(Card card, Transform T_Self, Transform T_Target) {
        // Buff 37 with a value of 99 goes to both caster and target. The upgraded version adds
        // buff 18 with a value of 99 to both as well.
        BattleRules.DealBuff(T_Self, T_Self, 37, 99);
        BattleRules.DealBuff(T_Self, T_Target, 37, 99);
        if (card.bUpdated) {
            BattleRules.DealBuff(T_Self, T_Self, 18, 99);
            BattleRules.DealBuff(T_Self, T_Target, 18, 99);
        }
    }

    public void Card_12306(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 2 : 1;
        List<Transform> ListTT = BattleRules.GetAllTarget(T_Self, TargetType.enemy, -1);
        // The loop stops at the first enemy that is not a monster, so any enemies after it in the
        // list are skipped. The Monster cast only runs after that check.
        foreach (Transform T in ListTT) {
            if (T.GetComponent<CharacterInstance>().Me.Chara_Type != Chara_Type.Monsters) {
                break;
            }
            Monster monster = (Monster)(T.GetComponent<CharacterInstance>().Me);
            // Only monsters whose NextSkill is a damage action receive buff 18.
            if (monster.NextSkill != null && monster.NextSkill.actionType == Skill.ActionType.Damage) {
                BattleRules.DealBuff(T_Self, T, 18, num);
            }
        }
    }

    public void Card_12307(Card card, Transform T_Self, Transform T_Target) {
        // This is a divisor, so the upgraded card uses the smaller number. B_Faith 30 over base
        // Faith 20 gives 10 / 2 = 5 Strength, or 10 when upgraded; integer division drops any
        // remainder.
        int num = card.bUpdated ? 1 : 2;
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        int n = (theCharacter.B_Faith - theCharacter.Faith) / num;
        BattleRules.AddAttribute(T_Self, T_Target, AttributeType.Strength, n, false);
    }

    public void Card_12308(Card card, Transform T_Self, Transform T_Target) {
        Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
        // Registers a triggered copy on every call without checking bTrigger, so a call made with
        // a triggered copy adds yet another entry.
        Card card1 = new Card(card);
        card1.bTrigger = true;
        theCharacter.B_TiggerCards.Add(card1);
    }

    public void Card_12309(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 16 : 10;
        BattleRules.AddAttribute(T_Self, T_Target, AttributeType.Strength, num, false);
        BattleRules.DealBuff(T_Self, T_Target, 11, 2);
    }

    public void Card_12310(Card card, Transform T_Self, Transform T_Target) {
        BattleRules.DrawCards(T_Self, 1);
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        // The caster draws 1 card, then gets 2 Strength per Black-coloured buff it carries, plus 2
        // Faith per such buff when upgraded. With 3 such buffs the upgraded card grants 6 of each.
        for (int i = 0; i < self.BuffList.Count; i++) {
            Buff B = self.BuffList[i];
            if (B.BuffCard.Card_Color == Clique_Color.Black) {
                BattleRules.AddAttribute(T_Self, T_Self, AttributeType.Strength, 2, false);
                if (card.bUpdated) BattleRules.AddAttribute(T_Self, T_Self, AttributeType.Faith, 2, false);
            }
        }
    }

    public void Card_12311(Card card, Transform T_Self, Transform T_Target) {
        BattleRules.DrawCards(T_Self, 1);
        // Draws 1 card and applies buff 32 with a value of 2; the upgraded version also makes one
        // RemoveDebuff call.
        BattleRules.DealBuff(T_Self, T_Target, 32, 2);
        if (card.bUpdated) {
            BattleRules.RemoveDebuff(T_Target, 0);
        }
    }

    public void Card_12400(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            T_Target.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
        } else {
            // The triggered phase gives a fixed 20 strength armor regardless of upgrade.
            BattleRules.DealArmor(T_Self, T_Target, AttributeType.Strength, 20);
        }
    }

    public void Card_12401(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            T_Target.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
        }
    }

    public void Card_12402(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            // The target's B_Range goes up by 1 at the moment the copy is registered.
            T_Target.GetComponent<CharacterInstance>().Me.B_Range++;
            Card card1 = new Card(card);
            card1.bTrigger = true;
            T_Target.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
        }
    }

    public void Card_12403(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            T_Target.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
        }
    }

    //竞技卡牌
    public void Card_20100(Card card, Transform T_Self, Transform T_Target) {
        // Volition damage of 40 or 60.
        int num = card.bUpdated ? 60 : 40;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Volition, num, true);
    }

    public void Card_20200(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 50 : 30;
        BattleRules.DealArmor(T_Self, T_Target, AttributeType.Volition, num);
    }

    public void Card_21100(Card card, Transform T_Self, Transform T_Target) {
        // Fixed 60 volition damage; the upgrade flag is ignored.
        int num = 60;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Volition, num, true);
    }

    public void Card_21101(Card card, Transform T_Self, Transform T_Target) {
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        int num = card.bUpdated ? 50 : 30;
        int n = 0;
        // Reads the caster's "MoveDistance" custom value into n. The damage is the volition figure
        // from GetNumber multiplied by n, so a figure of 25 with 3 moves deals 75.
        self.customValues.TryGetValue("MoveDistance", out n);
        int m = BattleRules.GetNumber(self, AttributeType.Volition, num);
        BattleRules.DealDamageInNumber(T_Self, T_Target, m * n, false, true);
    }

    public void Card_21102(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            // Registers the triggered copy on the caster rather than on the target.
            T_Self.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
        }
    }

    public void Card_21103(Card card, Transform T_Self, Transform T_Target) {
        int n = card.bUpdated ? 13 : 7;
        // Makes 7 rounds, or 13 when upgraded; each round picks a random enemy and deals 20
        // strength then 20 volition damage to it.
        for (int i = 1; i <= n; i++) {
            Transform TT = BattleRules.GetRandomTarget(T_Self, TargetType.enemy, -1);
            BattleRules.DealDamage(T_Self, TT, AttributeType.Strength, 20, true);
            BattleRules.DealDamage(T_Self, TT, AttributeType.Volition, 20, true);
        }
    }

    public void Card_21104(Card card, Transform T_Self, Transform T_Target) {
        int num;
        // A card with bTrigger set hits harder, 60 or 100 instead of 30 or 50, and clears its own
        // flag, so the boost applies to that card object only once.
        if (!card.bTrigger) {
            num = card.bUpdated ? 50 : 30;
        } else {
            num = card.bUpdated ? 100 : 60;
            card.bTrigger = false;
        }
            
        // Always hits the nearest enemy rather than T_Target.
        Transform TT = BattleRules.GetNearestTarget(T_Self, TargetType.enemy);
        BattleRules.DealDamage(T_Self, TT, AttributeType.Strength, num, true);
    }

    public void Card_21105(Card card, Transform T_Self, Transform T_Target) {
        int num_V = card.bUpdated ? 100 : 70;
        int num_S = card.bUpdated ? 80 : 50;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Volition, num_V, true);
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, num_S, true);
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        HexGrid nowHex = HexManager.INSTANCE.Find(self.B_location);
        // The step direction is the neighbor count minus the caster's facing as an integer, so 6
        // neighbors and facing 2 give direction 4. The caster then moves one hex that way through
        // a coroutine and turns to face the target.
        HexGrid nextHex = nowHex.GetNeighbor((GameData.Direction)(nowHex.GetAllNeighbors().Count - (int)self.B_FaceDirection));
        StartCoroutine(BattleRules.INSTANCE.Move(T_Self, T_Self, nextHex));
        T_Self.GetComponent<CharacterInstance>().FaceTo(T_Target);
        if (card.bUpdated) {
            // The upgraded version computes a second step from the first destination hex and moves
            // again.
            nextHex = nextHex.GetNeighbor((GameData.Direction)(nextHex.GetAllNeighbors().Count -(int)self.B_FaceDirection));
            StartCoroutine(BattleRules.INSTANCE.Move(T_Self, T_Self, nextHex));
            T_Self.GetComponent<CharacterInstance>().FaceTo(T_Target);
        }
    }

    public void Card_21106(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 30 : 20;
        int n = card.bUpdated ? 2 : 1;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Volition, num, true);
        // Buff 20 with a value of 1 or 2 after the volition hit.
        BattleRules.DealBuff(T_Self, T_Target, 20, n);
    }

    public void Card_21107(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 30 : 20;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Volition, num, true);
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        Character target = T_Target.GetComponent<CharacterInstance>().Me;
        // The extra effect applies when the target's facing plus its direction toward the caster,
        // both as integers, equals 7, for example facing 3 with the caster in direction 4.
        // Card_21110 and Card_21112 use the same test.
        if ((int)target.B_FaceDirection + (int)target.GetDirection(self) == 7) {
            BattleRules.DealBuff(T_Self, T_Target, 11, 1);
        }
    }

    public void Card_21108(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 30 : 20;
        int n = card.bUpdated ? 2 : 1;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Volition, num, true);
        // Buff 18 with a value of 1 or 2 after the volition hit.
        BattleRules.DealBuff(T_Self, T_Target, 18, n);
    }

    public void Card_21109(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 30 : 20;
        int n = card.bUpdated ? 2 : 1;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Volition, num, true);
        // Buff 19 with a value of 1 or 2 after the volition hit.
        BattleRules.DealBuff(T_Self, T_Target, 19, n);
    }

    public void Card_21110(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 30 : 20;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Volition, num, true);
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        Character target = T_Target.GetComponent<CharacterInstance>().Me;
        if ((int)target.B_FaceDirection + (int)target.GetDirection(self) == 7) {
            // Buff 14 with a value of 1 is added only when the same sum-to-7 test as Card_21107
            // holds.
            BattleRules.DealBuff(T_Self, T_Target, 14, 1);
        }
    }

    public void Card_21111(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 30 : 20;
        // Triples the volition damage against Purple characters, so the upgraded card deals 90 to
        // them and 30 to others.
        int n = T_Target.GetComponent<CharacterInstance>().Me.Chara_Color == Clique_Color.Purple ? 3 : 1;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Volition, num * n, true);
    }

    public void Card_21112(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 90 : 60;
        int m = card.bUpdated ? 150 : 100;
        Character target = T_Target.GetComponent<CharacterInstance>().Me;
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, num, true);
        // Under the sum-to-7 test the target takes a second strength hit of 100 or 150 on top of
        // the first.
        if ((int)target.B_FaceDirection + (int)target.GetDirection(self) == 7) {
            BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, m, true);
        }
    }

    public void Card_21113(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 90 : 60;
        int m = card.bUpdated ? 150 : 100;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, num, true);
        // Casts the target straight to Monster, so this card expects a monster target.
        Monster target = (Monster)(T_Target.GetComponent<CharacterInstance>().Me);
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        if (target.NextSkill != null && target.NextSkill.actionType == Skill.ActionType.Damage) {
            // Finds the smallest distance from any hero to the target. The bonus hit lands only
            // when the caster's own distance equals that minimum, so ties with another hero still
            // qualify.
            int dis = Int32.MaxValue;
            foreach (Transform T in BattleManager.INSTANCE.T_CharaList) {
                Character that = T.GetComponent<CharacterInstance>().Me;
                if (that.Chara_Type == Chara_Type.Heros) {
                    int distance = that.GetDistance(target);
                    if (dis > distance) dis = distance;
                }
            }
            if (self.GetDistance(target) == dis) {
                BattleRules.DealDamage(T_Self, T_Target, AttributeType.Strength, m, true);
            }
        }
    }

    public void Card_21114(Card card, Transform T_Self, Transform T_Target) {
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        int num = card.bUpdated ? 70 : 40;
        // The hand size is read before exiling, and n random cards are then exiled. Damage is the
        // sum of the strength and volition figures times n, so figures of 30 and 20 with 4 cards
        // give 200.
        int n = T_Self.Find("/Canvas/HandPanel").childCount;
        BattleRules.RandomlyExileCards(T_Self, n);
        int m_S = BattleRules.GetNumber(self, AttributeType.Strength, num);
        int m_V = BattleRules.GetNumber(self, AttributeType.Volition, num);
        BattleRules.DealDamageInNumber(T_Self, T_Target, (m_S + m_V) * n, false, true);
    }

    public void Card_21115(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 30 : 20;
        int n = card.bUpdated ? 2 : 1;
        BattleRules.DealDamage(T_Self, T_Target, AttributeType.Volition, num, true);
        // Buff 17 with a value of 1 or 2 after the volition hit.
        BattleRules.DealBuff(T_Self, T_Target, 17, n);
    }

    public void Card_21300(Card card, Transform T_Self, Transform T_Target) {
        // The target draws the card, then receives buff 33 with half the number of 惯-type cards
        // played this turn, rounded down, so 5 such cards give 2.
        BattleRules.DrawCards(T_Target, 1);
        int n = 0;
        foreach (Card C in CardManager.INSTANCE.ThisTurnPlayed) {
            if (C.Card_Type == Card.CardType.惯) {
                n++;
            }
        }
        BattleRules.DealBuff(T_Self, T_Target, 33, n / 2);
    }

    public void Card_21301(Card card, Transform T_Self, Transform T_Target) {
        // Adds 3 copies of card 21104, or 4 when upgraded, each matching this card's upgrade flag.
        int n = card.bUpdated ? 4 : 3;
        for (int i = 0; i < n; i++) {
            BattleRules.GetCards(T_Self, 21104, card.bUpdated);
        }
    }

    public void Card_21302(Card card, Transform T_Self, Transform T_Target) {
        int n = card.bUpdated ? 3 : 2;
        // Each drawn card that costs 0 and is of type 惯 draws one more card. Those extra cards are
        // not checked again, so the chain stops after one level.
        List<Transform> handCards = BattleRules.DrawCards(T_Self, n);
        foreach (Transform T in handCards) {
            Card card1 = T.GetComponent<CardInstance>().theCard;
            if (card1.B_CardCost == 0 && card1.Card_Type == Card.CardType.惯) {
                BattleRules.DrawCards(T_Self, 1);
            }
        }
    }

    public void Card_21303(Card card, Transform T_Self, Transform T_Target) {
        // Registers a triggered copy on the caster every time, without checking bTrigger.
        Card card1 = new Card(card);
        card1.bTrigger = true;
        T_Self.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
    }

    public void Card_21304(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            int num = card.bUpdated ? 2 : 1;
            BattleRules.DealBuff(T_Self, T_Target, 33, num);
            Card card1 = new Card(card);
            card1.bTrigger = true;
            // Stores the caster's energy at play time under "Energy" on the copy, then ends the
            // player's turn at once. The triggered phase adds that stored amount back and removes
            // the entry.
            card1.customValues.Add(new CustomValue() { Name = "Energy", Value = T_Self.GetComponent<CharacterInstance>().Me.B_Energy});
            T_Self.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
            BattleManager.INSTANCE.OnPlayerEndTurn();
        } else {
            int val = 0;
            card.customValues.TryGetValue("Energy", out val);
            BattleRules.AddEnerge(T_Self, val);
            T_Self.GetComponent<CharacterInstance>().Me.B_TiggerCards.Remove(card);
        }
    }

    public void Card_21305(Card card, Transform T_Self, Transform T_Target) {
        // Only acts if at least one enemy died this turn. Each zero-cost 惯-type card played this
        // turn is then given back and taken out of the exile pile or the discard pile, according
        // to its bExile flag.
        if (BattleManager.INSTANCE.DeadEnemyThisTurn > 0) {
            foreach (Card card1 in CardManager.INSTANCE.ThisTurnPlayed) {
                if (card1.Card_Type == Card.CardType.惯 && card1.B_CardCost == 0) {
                    BattleRules.GetCards(T_Self, card1.CardID, card1.bUpdated);
                    if (card1.bExile) CardManager.INSTANCE.ExilePile.Remove(card1);
                    else CardManager.INSTANCE.DiscardPile.Remove(card1);
                }
            }
        }
    }

    public void Card_21306(Card card, Transform T_Self, Transform T_Target) {
        int num = card.bUpdated ? 1 : 0;
        // Grants 0 moves, or 1 when upgraded. It then turns the move button back on if the caster
        // has no buff 12 and the button is currently off.
        BattleRules.GetMoveNum(T_Self, T_Target, num);
        Character self = T_Self.GetComponent<CharacterInstance>().Me;
        if (!self.HaveBuff(12) && !Scene_Battlefield.INSTANCE.GetMoveButton_Enabled()) {
            Scene_Battlefield.INSTANCE.SetMoveButton_Enabled(true);
        }
    }

    public void Card_21307(Card card, Transform T_Self, Transform T_Target) {
        Character Target = T_Target.GetComponent<CharacterInstance>().Me;
        // Turns the target to 7 minus its current facing, the pairing used by the sum-to-7 test,
        // and then applies buff 18 with a value of 1 or 3.
        T_Target.GetComponent<CharacterInstance>().TurnTo((Direction)(7 - (int)Target.B_FaceDirection));
        int num = card.bUpdated ? 3 : 1;
        BattleRules.DealBuff(T_Self, T_Target, 18, num);
    }

    public void Card_21400(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            T_Target.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
        }
    }

    public void Card_21401(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            T_Target.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
            // Adds a "Count" value of 0 to the copy after the copy has been put in the target's
            // list.
            card1.customValues.Add(new CustomValue() { Name = "Count", Value = 0 });
        }
    }

    public void Card_21402(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            T_Target.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
        } else {
            // The triggered phase gathers every card in StaticData.AllCards that is of type 惯,
            // Purple and base cost 0, plus card 21100 when upgraded. It gives one of them at
            // random, upgraded if this card is, and gives nothing when the pool is empty.
            List<Card> cards = new List<Card>();
            foreach (Card C in StaticData.AllCards) {
                if (C.Card_Type == Card.CardType.惯 &&C.Card_Color == Clique_Color.Purple && C.CardCost == 0) {
                    cards.Add(C);
                }
            }
            if (card.bUpdated) cards.Add(StaticData.GetCard(StaticData.AllCards, 21100, false));
            if (cards.Count > 0) BattleRules.GetCards(T_Self, cards[UnityEngine.Random.Range(0, cards.Count)].CardID, card.bUpdated);
        }
    }

    public void Card_21403(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            // Starts a "Count" value at 0 on the copy before registering it.
            card1.customValues.Add(new CustomValue() { Name = "Count", Value = 0});
            T_Target.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
        }
    }

    public void Card_21404(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            Card card1 = new Card(card);
            card1.bTrigger = true;
            // Same registration with a "Count" value of 0 as Card_21403.
            card1.customValues.Add(new CustomValue() { Name = "Count", Value = 0});
            T_Target.GetComponent<CharacterInstance>().Me.B_TiggerCards.Add(card1);
        }
    }

    public void Card_21405(Card card, Transform T_Self, Transform T_Target) {
        if (!card.bTrigger) {
            Character theCharacter = T_Target.GetComponent<CharacterInstance>().Me;
            Card card1 = new Card(card);
            card1.bTrigger = true;
            // Besides registering the copy, adds a "DamageIncrease" value of 0 to the target
            // character's own customValues.
            theCharacter.customValues.Add(new CustomValue() { Name = "DamageIncrease", Value = 0 });
            theCharacter.B_TiggerCards.Add(card1);
        }
    }
}
