/*
 * Defines the card data record, the spreadsheet parsers that fill it, and the UI component that
 * draws one card. The static Get* helpers turn table text into enum values, costs and flags, and
 * most of them throw on unknown text. Card holds the static values, while its Check* methods
 * answer playability questions against a hero or an acting character's buffs. CardInstance must
 * receive its Card through SetCard before its Start runs, because Start draws the card at once
 * from theCard. After that, the battle code switches the card's highlight, cost colour and
 * forbidden icon through the SetCard* methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace GameData
{
    [System.Serializable]
    public class Card
    {
        /// <summary>
        /// Used both to pick the inset sprite (Image/Card/CardInset/&lt;CardID&gt;) and, by
        /// CardManager, to find the effect method "Card_&lt;CardID&gt;".
        /// </summary>
        public int CardID = 0;
        public string CardTitle = string.Empty;
        public string CardIntro = string.Empty;
        /// <summary>
        /// Replaces CardIntro on the face and in ShowSpecificNum whenever bUpdated is true.
        /// </summary>
        public string UpdatedIntro = string.Empty;
        /// <summary>
        /// Scanned by SetCardUpdatedInfoChange for a "消耗：&lt;digits&gt;" fragment that overrides
        /// CardCost.
        /// </summary>
        public string UpdatedChangeDiscribe = string.Empty;
        public ObtainMethod Obtain_Method;
        public enum ObtainMethod
        {
            Never,
            UnFinished,
            Find,
            Other
        }
        public CardType Card_Type;
        public enum CardType
        {
            攻, 防, 技, 装, 身, 精, 无, 惯
        }
        public Clique_Color Card_Color;
        public Clique_Class Card_Class;
        public CardRarity Card_Rarity;
        public enum CardRarity
        {
            Common,
            Rare,
            Epic
        }
        public TargetType Target_Type;
        /// <summary>
        /// Displayed cost, and the source of B_CardCost in both constructors; a negative value is
        /// shown as "X".
        /// </summary>
        public int CardCost = 99;
        public UseType Use_Type;
        public enum UseType
        {
            drag, point
        }
        /// <summary>
        /// Read as text by GetCardRangeType: "all", empty or "nearest", or an integer.
        /// </summary>
        public string RangeType;
        public bool bUpdated = false;
        /// <summary>
        /// Cards with this flag, or of type 装, go to the exile pile when played instead of the
        /// discard pile.
        /// </summary>
        public bool bExile = false;
        /// <summary>
        /// When false, the cost is shown as "-", and a Black card fails CheckCardAvailablity.
        /// </summary>
        public bool bPlayable = true;
        public bool bTrigger = false;
        /// <summary>
        /// Copied from CardCost on construction and then used for the energy check and the energy
        /// payment, so changing CardCost later does not change what is charged.
        /// </summary>
        public int B_CardCost;//小于0则代表 x费
        public CustomValues customValues = new CustomValues();
        /// <summary>
        /// Default card: cost 99, type 精, White, class 通用, not upgraded, and B_CardCost also 99.
        /// </summary>
        public Card()
        {
            CardID = 0;
            CardTitle = "default";
            CardIntro = "初始化卡牌";
            CardCost = 99;
            Card_Type = CardType.精;
            Card_Color = Clique_Color.White;
            Card_Class = Clique_Class.通用;
            bUpdated = false;
            B_CardCost = CardCost;
        }
        /// <summary>
        /// Shallow copy through reflection: each public field of the source is assigned directly,
        /// so reference-typed fields end up shared with the source; B_CardCost is then reset from
        /// the copied CardCost, dropping any value the source held.
        /// </summary>
        public Card(Card card)
        {
            System.Reflection.FieldInfo[] fields = this.GetType().GetFields();
            foreach (FieldInfo field in fields)
            {
                field.SetValue(this, field.GetValue(card));
            }
            B_CardCost = CardCost;
        }
        #region enum方法
        /// <summary>
        /// Maps the spreadsheet "type" column, which carries a digit prefix, to CardType; no text
        /// maps to 惯, and any other input throws ArgumentException.
        /// </summary>
        public static CardType GetCardType(string text)
        {
            switch (text)
            {
                case "0无": return CardType.无;
                case "1攻击": return CardType.攻;
                case "2防御": return CardType.防;
                case "3技能": return CardType.技;
                case "4装备": return CardType.装;
                case "5身": return CardType.身;
                case "6精": return CardType.精;
                default: throw new System.ArgumentException("表格中存在错误的“类型”输入： " + text);
            }
        }

        /// <summary>
        /// Maps the one-character colour column to Clique_Color and throws on anything else.
        /// </summary>
        public static Clique_Color GetCardColor(string text)
        {
            switch (text)
            {
                case "金": return Clique_Color.Golden;
                case "紫": return Clique_Color.Purple;
                case "青": return Clique_Color.Cyan;
                case "无": return Clique_Color.Grey;
                case "黑": return Clique_Color.Black;
                case "白": return Clique_Color.White;
                case "绿": return Clique_Color.Green;
                default: throw new System.ArgumentException("表格中存在错误的“底色”输入： " + text);
            }
        }

        public static CardRarity GetCardRarity(string text)
        {
            switch (text)
            {
                case "史诗": return CardRarity.Epic;
                case "稀有": return CardRarity.Rare;
                case "普通": return CardRarity.Common;
                default: throw new System.ArgumentException("表格中存在错误的“稀有度”输入： " + text);
            }
        }

        /// <summary>
        /// Maps the class column text to the Clique_Class member of the same name; unknown text
        /// throws.
        /// </summary>
        public static Clique_Class GetCardClass(string text)
        {
            switch (text)
            {
                case "圣教军": return Clique_Class.圣教军;
                case "牧师": return Clique_Class.牧师;
                case "暮影刺客": return Clique_Class.暮影刺客;
                case "发明家": return Clique_Class.发明家;
                case "状态": return Clique_Class.状态;
                case "通用": return Clique_Class.通用;
                case "寄生": return Clique_Class.寄生;
                case "奖励": return Clique_Class.奖励;
                default:
                    throw new System.ArgumentException("表格中存在错误的“职业”输入： " + text);
            }
        }

        public static TargetType GetTargetType(string text)
        {
            switch (text)
            {
                case "characters":
                    return TargetType.characters;
                case "self":
                    return TargetType.self;
                case "ally":
                    return TargetType.ally;
                case "enemy":
                    return TargetType.enemy;
                case "dead":
                    return TargetType.dead;
                default:
                    throw new System.ArgumentException("表格中存在错误的“目标类型”输入： " + text);
            }
        }

        /// <summary>
        /// Non-numeric text becomes -1, which B_CardCost treats as an X cost: "3" gives 3, while
        /// "X" or "" gives -1.
        /// </summary>
        public static int GetCardCost(string text)
        {
            int number = 0;
            if (!int.TryParse(text, out number))
            {
                number = -1;
            }
            return number;
        }
        public static UseType GetUseType(string text)
        {
            switch (text)
            {
                case "drag":
                    return UseType.drag;
                case "point":
                    return UseType.point;
                default:
                    throw new System.ArgumentException("表格中存在错误的“目标类型”输入： " + text);
            }
        }

        /// <summary>
        /// Unlike the other parsers this one never throws: "" and any unrecognised text both fall
        /// back to Find.
        /// </summary>
        public static ObtainMethod GetObtainMethod(string text)
        {
            ObtainMethod ObtainMethod = ObtainMethod.Find;
            switch (text)
            {
                case "Never":
                    ObtainMethod = ObtainMethod.Never;
                    break;
                case "UnFinished":
                    ObtainMethod = ObtainMethod.UnFinished;
                    break;
                case "Other":
                    ObtainMethod = ObtainMethod.Other;
                    break;
                case "Find":
                case "":
                    ObtainMethod = ObtainMethod.Find;
                    break;
                default:
                    break;
            }
            return ObtainMethod;
        }
        /// <summary>
        /// 卡牌是否生成时消耗
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool GetExileJudge(string text)
        {
            // Only the exact substring "，消耗。" marks an exiling card, so punctuation variants are
            // not detected; a null text throws NullReferenceException.
            if (text.Contains("，消耗。")) return true;
            return false;
        }
        public static bool GetPlayableJudge(string text)
        {
            // Only these two spellings disable play, so "False" or an empty cell leaves the card
            // playable.
            if (text == "FALSE" || text == "false") return false;
            return true;
        }
        #endregion
        /// <summary>
        /// Resolves the range: "all" gives 99, an empty value or "nearest" gives the character's
        /// B_Range, "3" gives 3, and any other text also falls back to 99.
        /// </summary>
        public int GetCardRangeType(Character charactor)
        {
            int number = 99;
            if (RangeType == "all") return number;
            if (string.IsNullOrEmpty(RangeType) || RangeType == "nearest")
            {
                return charactor.B_Range;
            }
            if (int.TryParse(RangeType, out int range))
            {
                return range;
            }
            return number;
        }
        /// <summary>
        /// Marks the card upgraded and, when the change text names a new cost, rewrites CardCost.
        /// For example, "消耗：2" sets CardCost to 2. B_CardCost is not touched here.
        /// </summary>
        public void SetCardUpdatedInfoChange()
        {
            bUpdated = true;
            //如果变更了费用，显示变更目标
            string costcharge = "消耗：\\d+";
            Match costnum = Regex.Match(UpdatedChangeDiscribe, costcharge);
            // No match leaves Value empty, so the current CardCost is kept.
            if (costnum.Value != string.Empty)
            {
                // The regex guarantees digits; only a number too large for int would fail the
                // parse, which writes 0 into CardCost.
                int.TryParse(costnum.Value.Replace("消耗：", string.Empty), out CardCost);
            }
        }
        /// <summary>
        /// Three independent rules allow a card: same colour as the hero with a matching class or
        /// 通用; Grey with 通用 for any hero; or Black while bPlayable. A Purple 通用 card therefore only
        /// suits Purple heroes.
        /// </summary>
        public bool CheckCardAvailablity(Hero hero)
        {
            if (Card_Color == hero.Chara_Color)
            {
                if (Card_Class == hero.Chara_Class || Card_Class == Clique_Class.通用)
                {
                    return true;
                }
            }
            if (Card_Color == Clique_Color.Grey && Card_Class == Clique_Class.通用)
            {
                return true;
            }
            if (Card_Color == Clique_Color.Black && bPlayable)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A negative (X) B_CardCost passes whenever the character's energy is at least that value,
        /// for example any energy of 0 or more.
        /// </summary>
        public bool CheckEnergeEnough(Transform T_Actchara)
        {
            CharacterInstance charactor = T_Actchara.GetComponent<CharacterInstance>();
            if (charactor.Me.B_Energy < B_CardCost)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Each listed buff id blocks one card type (11 blocks 技, 13 blocks 防, 14 blocks 攻), and
        /// buff 25 blocks every card regardless of type.
        /// </summary>
        public bool CheckCardForbidden(Transform T_Actchara)
        {
            Character charactor = T_Actchara.GetComponent<CharacterInstance>().Me;
            if (charactor.HaveBuff(11) && Card_Type == CardType.技)
            {
                return true;
            }
            if (charactor.HaveBuff(13) && Card_Type == CardType.防)
            {
                return true;
            }
            if (charactor.HaveBuff(14) && Card_Type == CardType.攻)
            {
                return true;
            }
            if (charactor.HaveBuff(25))
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Draws one Card on a prefab and tracks two flags: bMatchType is set only by SetCardPlayable,
    /// while bPlayable is also changed by the energy and forbidden setters, so the last call wins.
    /// </summary>
    public class CardInstance : MonoBehaviour
    {
        public Card theCard;
        public static string AssetPath = "Image/Card/";
        public Text Title;
        public Text CardInfo;

        public Text Costs;
        public Text Type;
        public Text Class;
        public Image CardRarity;
        public Image CardInset;
        public Image CardGround;

        public bool bMatchType = true;
        public bool bPlayable = true;

        /// <summary>
        /// theCard must already be set, because ShowCard reads it here; the GameObject is then
        /// renamed after the card title.
        /// </summary>
        public void Start()
        {
            ShowCard();
            this.name = theCard.CardTitle;
        }
        #region 初始化卡牌
        public void SetCard(Card card)
        {
            theCard = card;
        }
        void Update()
        {

        }
        /// <summary>
        /// Builds the whole card face in order: background, rarity, inset, then the texts, with
        /// title, type and cost tinted by the card colour.
        /// </summary>
        public void ShowCard()
        {
            //显示卡牌底色背景
            ShowCardGround(theCard);
            //显示稀有度
            ShowRarityImage(theCard);
            //显示卡牌插图
            ShowCardInset(theCard);
            //显示标题
            Title.text = theCard.CardTitle + (theCard.bUpdated ? "+" : string.Empty);
            Title.color = SetTitleTextColor(theCard);
            //显示类型
            Type.text = theCard.Card_Type.ToString();
            Type.color = SetTitleTextColor(theCard);
            //显示费用
            Costs.text = GetCostsText();
            Costs.color = SetTitleTextColor(theCard);
            //职业
            Class.text = theCard.Card_Class.ToString();

            CardInfo.text = theCard.bUpdated ? theCard.UpdatedIntro : theCard.CardIntro;
            // Long descriptions over 40 characters drop to font size 16 so that they fit the text
            // box.
            if (CardInfo.text.Length > 40)
            {
                CardInfo.fontSize = 16;
            }
        }

        /// <summary>
        /// Reads CardCost, not B_CardCost: an unplayable card shows "-", 0 or more shows the
        /// number, and a negative value shows "X".
        /// </summary>
        private string GetCostsText()
        {
            if (!theCard.bPlayable)
            {
                return "-";
            }
            else
            {
                if (theCard.CardCost >= 0)
                {
                    return theCard.CardCost.ToString();
                }
                else
                {
                    return "X";
                }
            }
        }

        /// <summary>
        /// The enum name forms the path, for example Image/Card/CardGround/White under a Resources
        /// folder.
        /// </summary>
        private void ShowCardGround(Card A)
        {
            string path = AssetPath + "CardGround/" + A.Card_Color;
            CardGround.sprite = Resources.Load<Sprite>(path);
            if (!CardGround.sprite)
            {
                Debug.Log("找不到图片：" + path);
            }
        }
        /// <summary>
        /// Loads, for example, CardRarity/Purple_Rare. Common cards hide the rarity image entirely,
        /// so a missing sprite is only logged for Rare and Epic.
        /// </summary>
        private void ShowRarityImage(Card A)
        {
            string path = AssetPath + "CardRarity/" + A.Card_Color + "_" + A.Card_Rarity;
            CardRarity.sprite = Resources.Load<Sprite>(path);
            if (A.Card_Rarity == Card.CardRarity.Common)
            {
                this.CardRarity.gameObject.SetActive(false);
            }
            else if (!CardRarity.sprite)
            {
                Debug.Log("找不到CardRarity图片：" + path);
            }
        }
        /// <summary>
        /// Falls back to the inset sprite numbered 0 when no art exists for this CardID.
        /// </summary>
        private void ShowCardInset(Card A)
        {
            string path = AssetPath + "CardInset/" + A.CardID;
            CardInset.sprite = Resources.Load<Sprite>(path);
            if (!CardInset.sprite)
            {
                Debug.Log("找不到图片：" + A.CardID + "  /" + A.CardTitle);
                CardInset.sprite = Resources.Load<Sprite>(AssetPath + "CardInset/0");
            }
        }
        /// <summary>
        /// White, Grey and any unlisted colour share the same grey; Black uses near-white text for
        /// contrast.
        /// </summary>
        private Color32 SetTitleTextColor(Card A)
        {
            switch (A.Card_Color)
            {
                case Clique_Color.Black: return new Color32(242, 242, 242, 255);
                case Clique_Color.Cyan: return new Color32(41, 95, 113, 255);
                case Clique_Color.Golden: return new Color32(151, 123, 38, 255);
                case Clique_Color.Grey: return new Color32(129, 129, 129, 255);
                case Clique_Color.Purple: return new Color32(88, 56, 105, 255);
                case Clique_Color.White: return new Color32(129, 129, 129, 255);
                default: return new Color32(129, 129, 129, 255);
            }
        }
        #endregion
        #region 卡牌状态
        public enum CardUIType
        {
            Lighted, UnLighted, Forbiddened
        }
        public void DestroyCard()
        {
            GameObject.Destroy(this.gameObject);
        }

        /// <summary>
        /// Sets both flags together and only toggles between the lit and dimmed looks, without
        /// hiding the cost colour state.
        /// </summary>
        public void SetCardPlayable(bool enabled)
        {
            bMatchType = enabled;
            bPlayable = enabled;
            if (enabled)
            {
                SetCardSelectUI(CardUIType.Lighted);
            }
            else
            {
                SetCardSelectUI(CardUIType.UnLighted);
            }
        }
        /// <summary>
        /// 设置卡片UI类型
        /// </summary>
        /// <param name="selectType"></param>
        public void SetCardSelectUI(CardUIType selectType)
        {
            Color32 Dark = new Color32(180, 180, 180, 255);
            Color32 Light = new Color32(255, 255, 255, 255);

            Transform BlockIcon = transform.Find("ForbiddenIcon");
            if (BlockIcon != null)
            {
                BlockIcon.gameObject.SetActive(false);
            }
            switch (selectType)
            {
                case CardUIType.Lighted:
                    CardGround.color = Light;
                    CardInset.color = Light;
                    CardRarity.color = Light;
                    break;
                case CardUIType.UnLighted:
                    CardGround.color = Dark;
                    CardInset.color = Dark;
                    CardRarity.color = Dark;
                    break;
                case CardUIType.Forbiddened:
                    CardGround.color = Dark;
                    CardInset.color = Dark;
                    CardRarity.color = Dark;
                    if (BlockIcon == null)
                    {
                        GameObject forbidIcon = new GameObject("ForbiddenIcon");
                        forbidIcon.transform.parent = this.transform;
                        forbidIcon.AddComponent<Image>().sprite = Resources.Load<Sprite>("Image/UI_Image/ForbiddenIcon");
                        forbidIcon.transform.localPosition = new Vector3(0, 0, 0);
                    }
                    else
                    {
                        BlockIcon.gameObject.SetActive(true);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Changes only the cost colour and bPlayable; bMatchType and the card tint stay as they
        /// were.
        /// </summary>
        public void SetCardEnoughEnerge(bool bEnough)
        {
            if (bEnough)
            {
                SetCardCostUI(0);
            }
            else
            {
                SetCardCostUI(1);
            }
            bPlayable = bEnough;
        }
        /// <summary>
        /// cost字体设置
        /// </summary>
        /// <param name="UI_Type">0，恢复普通；1，能量不够的红色；2，做Upgraded的绿色</param>
        public void SetCardCostUI(int UI_Type)
        {
            // The Outline component is added on first use and kept, then enabled or disabled per
            // style.
            Outline outline = this.Costs.gameObject.GetComponent<Outline>();
            if (outline == null)
            {
                outline = this.Costs.gameObject.AddComponent<Outline>();
            }
            switch (UI_Type)
            {
                case 1:
                    Color32 Red_Cost = new Color32(255, 82, 63, 255);
                    Color32 Red_Outline = new Color32(111, 34, 25, 255);
                    Costs.color = Red_Cost;
                    outline.effectColor = Red_Outline;
                    outline.enabled = true;
                    break;
                case 2:
                    Color32 Green_Cost = new Color32(197, 224, 180, 255);
                    Color32 Green_Outline = new Color32(56, 87, 35, 255);
                    this.Costs.color = Green_Cost;
                    outline.effectColor = Green_Outline;
                    outline.enabled = true;
                    break;
                default:
                    // Style 0, or any unknown value, restores the colour from the card's colour
                    // and removes the outline.
                    this.Costs.color = SetTitleTextColor(theCard);
                    outline.enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Passing false only re-enables bPlayable; the dimmed look and the icon stay until
        /// SetCardSelectUI or SetCardPlayable is called.
        /// </summary>
        public void SetCardForbidden(bool bForbiddened)
        {
            bPlayable = !bForbiddened;
            if (bForbiddened)
            {
                SetCardSelectUI(CardUIType.Forbiddened);
            }
        }

        #endregion
        /// <summary>
        /// Coroutine that waits one frame, then either restores the plain description (enable
        /// false) or inserts the computed value after each percentage. For example, "50%" followed
        /// by a two-character attribute code gets "(N点)" inserted right after "50%", where N comes
        /// from BattleRules.GetNumber for that attribute and 50.
        /// </summary>
        public IEnumerator ShowSpecificNum(Transform T_Self, bool enable)
        {
            yield return 0;
            string Intro = theCard.bUpdated ? theCard.UpdatedIntro : theCard.CardIntro;
            if (!enable)
            {
                this.CardInfo.text = Intro;
                yield break;
            }
            Character Self = T_Self.GetComponent<CharacterInstance>().Me;
            // Percent numbers and attribute codes are paired by position; any surplus in either
            // list is ignored, as are pairs whose code TryGetAttribute rejects.
            MatchCollection PercentNum = Regex.Matches(Intro, @"(\d+)\%");
            MatchCollection AttributeText = Regex.Matches(Intro, @"\%(\w{2})");
            int MatchNum = Mathf.Min(PercentNum.Count, AttributeText.Count);
            string CardIntroText = Intro;
            int insertIndex = 0;
            for (int i = 0; i < MatchNum; i++)
            {
                int number = int.Parse(PercentNum[i].Groups[1].Value);
                AttributeType attributeType;
                if (Character.TryGetAttribute(AttributeText[i].Groups[1].Value, out attributeType))
                {
                    int specific_number = BattleRules.GetNumber(Self, attributeType, number);
                    // If the character holds trigger card 12308, 防 cards (and 攻 cards when that
                    // trigger card is upgraded) show the Faith value plus the Strength value
                    // instead.
                    Card card = Self.GetTiggerCard(12308);
                    if (card != null)
                    {
                        if (theCard.Card_Type == Card.CardType.防 || (card.bUpdated && theCard.Card_Type == Card.CardType.攻))
                        {
                            specific_number = BattleRules.GetNumber(Self, AttributeType.Faith, number) + BattleRules.GetNumber(Self, AttributeType.Strength, number);
                        }
                    }
                    string temp = "(" + specific_number.ToString() + "点)";
                    temp = SetStringColor(temp, attributeType);
                    // The search restarts from the previous insertion point, so repeated values
                    // such as two "10%" fragments are matched in order rather than both at the
                    // first one.
                    insertIndex = CardIntroText.IndexOf(PercentNum[i].Value, insertIndex) + PercentNum[i].Value.Length;
                    if (this.CardInfo != null)
                    {
                        this.CardInfo.text = CardIntroText.Insert(insertIndex, temp);
                    }
                    CardIntroText = CardInfo.text;
                }
            }
            // The length here includes any colour markup added above, hence the higher threshold
            // of 90 than in ShowCard.
            if (CardInfo.text.Length > 90)
            {
                CardInfo.fontSize = 16;
            }
        }
        /// <summary>
        /// Wraps the text in a rich-text colour tag for the attribute; attributes not listed return
        /// the text unchanged.
        /// </summary>
        private string SetStringColor(string text, AttributeType attribute)
        {
            switch (attribute)
            {
                case AttributeType.Faith: text = "<color=#BE8F00>" + text + "</color>"; break;
                case AttributeType.Strength: text = "<color=#548235>" + text + "</color>"; break;
                case AttributeType.Volition: text = "<color=#7E4C99>" + text + "</color>"; break;
                case AttributeType.Wisdom: text = "<color=#295F71>" + text + "</color>"; break;
                case AttributeType.Health: text = "<color=#6B6E72>" + text + "</color>"; break;
                case AttributeType.Speed: text = "<color=#6B6E72>" + text + "</color>"; break;
            }
            return text;
        }
    }
}
