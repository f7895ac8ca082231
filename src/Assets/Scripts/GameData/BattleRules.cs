/*
 * Holds the battle rules as static helpers that turn a character's attributes into damage, armor,
 * shields, healing, buffs, card effects, movement and summons, plus hooks that run around card
 * plays, enemy actions, exiles, hits and buffs. Every effect starts from a Transform, reads its
 * CharacterInstance.Me data, changes that Character, and then refreshes the matching UI on the
 * CharacterInstance. Other managers are reached through their INSTANCE singletons: BattleManager
 * for the acting character, the character list and the card database, HexManager for grids and
 * distances, and CardManager for piles. Damage runs through the hooks on purpose: DealDamage calls
 * OnGetDamaged and OnBreakArmor, and DealBuff ends by calling OnGetBuff. BeforePlayCardBuffJudge
 * and AfterPlayCardBuffJudge must run in pairs around a card play, because temporary changes made
 * in the first are undone in the second.
 */
namespace GameData{
    using System.Collections;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using UnityEngine;
    using UnityEngine.UI;
    using LitJson;
    using System;
public class BattleRules : MonoBehaviour {
    #region 常用方法

    /// <summary>
    /// Set only in Start, so it stays null until this component has started; the instance
    /// coroutines (Move, MoveTo) must be reached through it and run with StartCoroutine, while all
    /// other members are static.
    /// </summary>
    public static BattleRules INSTANCE;
	 private void Start() {
        INSTANCE = this;
    }

    /// <summary>
    /// Returns Percentage percent of one attribute, rounded up, so Percentage 150 on Strength 7
    /// gives CeilToInt(10.5) = 11. Health uses the character's Health value and not a B_ field. Any
    /// attribute type without a case, such as Range, gives 0. A non-positive attribute or
    /// percentage gives a result of 0 or less, with no clamping.
    /// </summary>
    public static int GetNumber(Character charactor, AttributeType attributeType, int Percentage) {
        int num = 0;
        switch (attributeType) {
            case AttributeType.Faith:
                num = Mathf.CeilToInt(charactor.B_Faith * Percentage / 100f);
                break;
            case AttributeType.Health:
                num = Mathf.CeilToInt(charactor.Health * Percentage / 100f);
                break;
            case AttributeType.Speed:
                num = Mathf.CeilToInt(charactor.B_Speed * Percentage / 100f);
                break;
            case AttributeType.Strength:
                num = Mathf.CeilToInt(charactor.B_Strength * Percentage / 100f);
                break;
            case AttributeType.Volition:
                num = Mathf.CeilToInt(charactor.B_Volition * Percentage / 100f);
                break;
            case AttributeType.Wisdom:
                num = Mathf.CeilToInt(charactor.B_Wisdom * Percentage / 100f);
                break;
        }
        return num;
    }

    /// <summary>
    /// Picks one random character within range of T_self that matches targetType, or returns null
    /// when none match. Distance is counted in hex steps between the grids at the two B_location
    /// values.
    /// </summary>
    public static Transform GetRandomTarget(Transform T_self, TargetType targetType, int RangeNum = -1) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        int Range;
        // A negative RangeNum, including the default -1, means the caster's own B_Range is used;
        // callers pass 99 to reach the whole board.
        if (RangeNum < 0) {
            Range = character_Self.B_Range;
        } else {
            Range = RangeNum;
        }
        List<Transform> TargetList = new List<Transform>();
        foreach (Transform transform in BattleManager.INSTANCE.T_CharaList) {
            Character C_Target = transform.GetComponent<CharacterInstance>().Me;
            if (HexManager.INSTANCE.Find(character_Self.B_location).GetDistance(HexManager.INSTANCE.Find(C_Target.B_location)) <= Range) {
                // The caster's own Transform also passes this check when it is in T_CharaList, at
                // distance 0, so it can be picked for ally and characters.
                switch (targetType) {
                    case TargetType.ally:
                        if (C_Target.Chara_Camp == character_Self.Chara_Camp) {
                            TargetList.Add(transform);
                        }
                        break;
                    case TargetType.enemy:
                        if (C_Target.Chara_Camp != character_Self.Chara_Camp) {
                            TargetList.Add(transform);
                        }
                        break;
                    case TargetType.characters:
                        TargetList.Add(transform);
                        break;
                    default:
                        break;
                }
            }
        }
        // Dead characters come from the children of the CharacterList object and not from
        // T_CharaList, and they must have bDead set and be in range. Camp is not checked for them.
        if (targetType == TargetType.dead) {
            foreach (Transform transform in T_self.Find("/CharacterList")) {
                Character C_Target = transform.GetComponent<CharacterInstance>().Me;
                if (transform.GetComponent<CharacterInstance>().bDead && HexManager.INSTANCE.Find(character_Self.B_location).GetDistance(HexManager.INSTANCE.Find(C_Target.B_location)) <= Range) {
                    TargetList.Add(transform);
                }
            }
        }
        // UnityEngine.Random.Range with int bounds excludes the upper bound, so every index from 0
        // to Count - 1 can be drawn.
        if (TargetList.Count > 0)
            return TargetList[UnityEngine.Random.Range(0, TargetList.Count)];
        else
            return null;
    }

    /// <summary>
    /// Uses the same range and filter rules as GetRandomTarget but returns every match in
    /// T_CharaList order, with dead matches added after the living ones.
    /// </summary>
    public static List<Transform> GetAllTarget(Transform T_self, TargetType targetType, int RangeNum = -1) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        int Range;
        if (RangeNum < 0) {
            Range = character_Self.B_Range;
        } else {
            Range = RangeNum;
        }
        List<Transform> TargetList = new List<Transform>();
        foreach (Transform transform in BattleManager.INSTANCE.T_CharaList) {
            Character C_Target = transform.GetComponent<CharacterInstance>().Me;
            if (HexManager.INSTANCE.Find(character_Self.B_location).GetDistance(HexManager.INSTANCE.Find(C_Target.B_location)) <= Range) {
                switch (targetType) {
                    case TargetType.ally:
                        if (C_Target.Chara_Camp == character_Self.Chara_Camp) {
                            TargetList.Add(transform);
                        }
                        break;
                    case TargetType.enemy:
                        if (C_Target.Chara_Camp != character_Self.Chara_Camp) {
                            TargetList.Add(transform);
                        }
                        break;
                    case TargetType.characters:
                        TargetList.Add(transform);
                        break;
                    default:
                        break;
                }
            }
        }
        if (targetType == TargetType.dead) {
            foreach (Transform transform in T_self.Find("/CharacterList")) {
                Character C_Target = transform.GetComponent<CharacterInstance>().Me;
                if (transform.GetComponent<CharacterInstance>().bDead && HexManager.INSTANCE.Find(character_Self.B_location).GetDistance(HexManager.INSTANCE.Find(C_Target.B_location)) <= Range) {
                    TargetList.Add(transform);
                }
            }
        }
        // An empty result comes back as null and not as an empty list, so callers must check for
        // null before iterating.
        if (TargetList.Count > 0)
            return TargetList;
        else
            return null;
    }

    /// <summary>
    /// Returns the closest matching character by hex distance, with no range limit. When two are
    /// equally close, the first one in CharacterList child order is kept because the comparison is
    /// strict. Returns null when nothing matches.
    /// </summary>
    public static Transform GetNearestTarget(Transform T_self, TargetType targetType) {
        Transform T_NearestTarget = null;
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        // Works as a starting bound: a candidate 99 or more steps away never beats it and is never
        // returned.
        int NearestDistance = 99;
        if (targetType == TargetType.dead) {
            foreach (Transform transform in T_self.Find("/CharacterList")) {
                if (transform.GetComponent<CharacterInstance>().bDead) {
                    Character C_Target = transform.GetComponent<CharacterInstance>().Me;
                    int TargetDistance = HexManager.INSTANCE.Find(character_Self.B_location).GetDistance(HexManager.INSTANCE.Find(C_Target.B_location));
                    if (TargetDistance < NearestDistance) {
                        NearestDistance = TargetDistance;
                        T_NearestTarget = transform;
                    }
                }
            }
        } else {
            foreach (Transform transform in T_self.Find("/CharacterList")) {
                Character C_Target = transform.GetComponent<CharacterInstance>().Me;
                int TargetDistance = HexManager.INSTANCE.Find(character_Self.B_location).GetDistance(HexManager.INSTANCE.Find(C_Target.B_location));
                switch (targetType) {
                    case TargetType.ally:
                        if (C_Target.Chara_Camp == character_Self.Chara_Camp && TargetDistance < NearestDistance) {
                            NearestDistance = TargetDistance;
                            T_NearestTarget = transform;
                        }
                        break;
                    case TargetType.enemy:
                        if (C_Target.Chara_Camp != character_Self.Chara_Camp && TargetDistance < NearestDistance) {
                            NearestDistance = TargetDistance;
                            T_NearestTarget = transform;
                        }
                        break;
                    case TargetType.characters:
                        if (TargetDistance < NearestDistance) {
                            NearestDistance = TargetDistance;
                            T_NearestTarget = transform;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        return T_NearestTarget;
    }

    /// <summary>
    /// True only when T_Target is a monster whose queued NextSkill aims at enemy or characters and
    /// lists T_self's current location among its TargetLocations. A target that is not a monster,
    /// or that has no queued skill, gives false. Camp is not compared here.
    /// </summary>
    public static bool BeTargeted(Transform T_self, Transform T_Target) {
        Character C_Being = T_self.GetComponent<CharacterInstance>().Me;
        if (T_Target.GetComponent<CharacterInstance>().Me.Chara_Type != Chara_Type.Monsters)
            return false;
        Monster monster = (Monster)T_Target.GetComponent<CharacterInstance>().Me;
        Skill targetSkill = monster.NextSkill;
        if (targetSkill == null)
            return false;
        // Skills that target ally or dead never count as threatening T_self, even if its location
        // is listed.
        if (targetSkill.targetType == TargetType.enemy || targetSkill.targetType == TargetType.characters) {
            foreach (var targetLocation in targetSkill.TargetLocations) {
                if (C_Being.B_location == targetLocation) {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    #region 卡牌效果 伤害类

    /// <summary>
    /// Applies attribute-based damage from T_self to T_Target and returns the shown amount followed
    /// by "点", or an empty string when the hit is blocked. The amount passes attacker and target
    /// buff modifiers, then the DamageIncrease custom value, then armor, then extra HP, and only
    /// what remains reduces B_CurrentHP. Worked example: a base of 20 with buff 19 on the attacker
    /// loses CeilToInt(6.6) = 7 to become 13; buff 18 on the target then adds CeilToInt(6.5) = 7 to
    /// make 20. Armor 5 takes 5, leaving 15, and extra HP 4 takes 4, leaving 11 lost from health.
    /// </summary>
    public static string DealDamage(Transform T_self, Transform T_Target, AttributeType attribute, int Percentage, bool DamageLine = true) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        int Damage = GetNumber(character_Self, attribute, Percentage);
        // The attacker-side reduction is applied before the target-side increase, so each
        // percentage is taken from the amount already changed by the step before it.
        if (character_Self.HaveBuff(19))
            Damage -= Mathf.CeilToInt(Damage * 0.33f);
        if (character_target.HaveBuff(18))
            Damage += Mathf.CeilToInt(Damage * 0.5f);
        // Buff 33 is checked after the modifiers but before any hook, number display or armor
        // change, so a blocked hit has no other effect; clearing it takes one stack.
        if (character_target.HaveBuff(33)) {
            ClearBuff(T_Target, 33);  //冻结抵挡攻击
            return string.Empty;
        }
        // DealIncrease is read as a percentage of the damage after buff modifiers;
        // AfterPlayCardBuffJudge and BeforePlayCardBuffJudge add and remove it around attack
        // cards, for example DamageIncrease 30 turns 20 into 26. A negative value lowers the
        // damage.
        if (character_Self.customValues.TryGetValue("DamageIncrease", out int increaseValue)) {
            Damage += Mathf.CeilToInt(Damage * increaseValue / 100f);
        }
        // The floating number and OnGetDamaged both get the full amount before armor and shield
        // absorb anything, so damage-taken triggers fire even when armor soaks the whole hit.
        ci_Target.ShowSkillEffectNumber(-Damage);
        OnGetDamaged(T_Target, T_self, Damage);
        string result = Damage.ToString() + "点";

        // OnBreakArmor gets the armor actually removed, which is the smaller of damage and current
        // armor; for damage 20 against armor 5 it gets 5.
        OnBreakArmor(T_self, T_Target, Damage > character_target.B_Armor ? character_target.B_Armor : Damage);
        int tempDamage = Damage;
        // Armor and damage are both reduced by the overlap: damage 20 against armor 5 leaves 15
        // damage and 0 armor, and damage 3 against armor 5 leaves 0 damage and 2 armor.
        Damage = Mathf.Max(tempDamage - character_target.B_Armor, 0);  //护甲消耗
        character_target.B_Armor = Mathf.Max(character_target.B_Armor - tempDamage, 0);
        ci_Target.SetArmorUI();
        // The drain heal uses damage after armor but before extra HP, so a hit fully stopped by
        // armor heals nothing while one stopped by shield still heals.
        if (character_Self.HaveBuff(38))  //汲取生命，吸取目标造成伤害的生命值作为治疗
            DealHealInNumber(T_self, T_self, Damage);
        tempDamage = Damage;
        // Extra HP is spent after armor using the same overlap rule, so only the remainder reaches
        // B_CurrentHP.
        Damage = Mathf.Max(tempDamage - character_target.B_ExtraHP, 0);  //护盾消耗
        character_target.B_ExtraHP = Mathf.Max(character_target.B_ExtraHP - tempDamage, 0);
        ci_Target.SetExtraHPUI();
        character_target.B_CurrentHP = Mathf.Max(character_target.B_CurrentHP - Damage, 0);  //受到伤害
        ci_Target.SetHealthBarUI();
        // Die runs only when health reaches exactly 0, which the Max clamp above guarantees for
        // any lethal hit.
        if (character_target.B_CurrentHP == 0) {
            ci_Target.Die();
        }
        return result;
    }

    /// <summary>
    /// Works like DealDamage but with a fixed amount and no return value. With bPierce set, the
    /// buff 19 and buff 18 modifiers are skipped, but the buff 33 block, DealIncrease, armor and
    /// extra HP still apply.
    /// </summary>
    public static void DealDamageInNumber(Transform T_self, Transform T_Target, int Damage, bool bPierce = false, bool DamageLine = true) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        // Only the two percentage modifiers depend on bPierce; piercing damage still has to pass
        // through armor.
        if (!bPierce) {
            if (character_Self.HaveBuff(19))
                Damage -= Mathf.CeilToInt(Damage * 0.33f);
            if (character_target.HaveBuff(18))
                Damage += Mathf.CeilToInt(Damage * 0.5f);
        }
        if (character_target.HaveBuff(33)) {
            ClearBuff(T_Target, 33);  //冻结抵挡攻击
            return;
        }
        if (character_Self.customValues.TryGetValue("DamageIncrease", out var increaseValue)) {
            Damage += Mathf.CeilToInt(Damage * increaseValue / 100f);
        }
        // Here OnGetDamaged runs before the number is shown; DealDamage does these two in the
        // opposite order.
        OnGetDamaged(T_Target, T_self, Damage);
        ci_Target.ShowSkillEffectNumber(-Damage);
        OnBreakArmor(T_self, T_Target, Damage > character_target.B_Armor ? character_target.B_Armor : Damage);
        int tempDamage = Damage;
        Damage = Mathf.Max(tempDamage - character_target.B_Armor, 0);  //护甲消耗
        character_target.B_Armor = Mathf.Max(character_target.B_Armor - tempDamage, 0);
        ci_Target.SetArmorUI();
        if (character_Self.HaveBuff(38))  //汲取生命，吸取目标造成伤害的生命值作为治疗
            DealHealInNumber(T_self, T_self, Damage);
        tempDamage = Damage;
        Damage = Mathf.Max(tempDamage - character_target.B_ExtraHP, 0);  //护盾消耗
        character_target.B_ExtraHP = Mathf.Max(character_target.B_ExtraHP - tempDamage, 0);
        ci_Target.SetExtraHPUI();
        character_target.B_CurrentHP = Mathf.Max(character_target.B_CurrentHP - Damage, 0);  //受到伤害
        ci_Target.SetHealthBarUI();
        if (character_target.B_CurrentHP == 0) {
            ci_Target.Die();
        }
    }

    /// <summary>
    /// Takes health directly, passing only through extra HP. There are no buff modifiers, no block
    /// by buff 33, no armor, no hooks and no drain. Damage 6 against extra HP 2 removes 2 shield
    /// and 4 health. The floating number shows the amount after the shield, and it appears after
    /// Die has been called if the target dies.
    /// </summary>
    public static void LoseBlood(Transform T_self, Transform T_Target, int Damage) {
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        int tempDamage = Damage;
        Damage = Mathf.Max(Damage - character_target.B_ExtraHP, 0);
        character_target.B_ExtraHP = Mathf.Max(character_target.B_ExtraHP - tempDamage, 0);  //护盾消耗
        ci_Target.SetExtraHPUI();
        character_target.B_CurrentHP = Mathf.Max(character_target.B_CurrentHP - Damage, 0);  //受到伤害
        ci_Target.SetHealthBarUI();
        if (character_target.B_CurrentHP == 0) {
            ci_Target.Die();
        }
        ci_Target.ShowSkillEffectNumber(-Damage);
    }

    /// <summary>
    /// Grants armor equal to Percentage percent of the caster's attribute, computed by GetNumber,
    /// to T_Target. A target with buff 37 gets nothing and shows no number.
    /// </summary>
    public static void DealArmor(Transform T_self, Transform T_Target, AttributeType attribute, int Percentage) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        if (character_target.HaveBuff(37))
            return;
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        int Armor = GetNumber(character_Self, attribute, Percentage);
        character_target.B_Armor += Armor;
        ci_Target.SetArmorUI();
        ci_Target.ShowSkillEffectNumber(Armor);
    }

    /// <summary>
    /// Fixed-amount form of DealArmor with the same buff 37 block; OnBreakArmor uses it for passive
    /// 5.
    /// </summary>
    public static void DealArmorInNumber(Transform T_Self, Transform T_Target, int Armor) {
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        if (character_target.HaveBuff(37))
            return;
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        character_target.B_Armor += Armor;
        ci_Target.SetArmorUI();
        ci_Target.ShowSkillEffectNumber(Armor);
    }

    /// <summary>
    /// Sets armor to zero without any hook or floating number.
    /// </summary>
    public static void ClearArmor(Transform T_self) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        character_Self.B_Armor = 0;
        T_self.GetComponent<CharacterInstance>().SetArmorUI();
    }

    /// <summary>
    /// Heals by a percentage of the caster's attribute and caps B_CurrentHP at the target's Health.
    /// For example, 45 HP out of 50 plus a heal of 8 ends at 50.
    /// </summary>
    public static void DealHeal(Transform T_self, Transform T_Target, AttributeType attribute, int Percentage) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        int Heal = GetNumber(character_Self, attribute, Percentage);
        character_target.B_CurrentHP = Mathf.Min(character_target.B_CurrentHP + Heal, character_target.Health);
        ci_Target.SetHealthBarUI();
        ci_Target.ShowSkillEffectNumber(Heal);
    }

    /// <summary>
    /// Fixed-amount heal with the same Health cap; it is also used for the drain in the damage
    /// methods and for trigger card 12403.
    /// </summary>
    public static void DealHealInNumber(Transform T_self, Transform T_Target, int Heal) {
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        character_target.B_CurrentHP = Mathf.Min(character_target.B_CurrentHP + Heal, character_target.Health);
        ci_Target.SetHealthBarUI();
        ci_Target.ShowSkillEffectNumber(Heal);
    }

    /// <summary>
    /// Adds extra HP, the shield that damage spends after armor, from a percentage of the caster's
    /// attribute. A target with buff 39 gains none.
    /// </summary>
    public static void DealExtraHP(Transform T_self, Transform T_Target, AttributeType attribute, int Percentage) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        if (character_target.HaveBuff(39)) {
            return;
        }
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        int ExtraHP = GetNumber(character_Self, attribute, Percentage);
        character_target.B_ExtraHP += ExtraHP;
        ci_Target.SetExtraHPUI();
        ci_Target.ShowSkillEffectNumber(ExtraHP);
    }

    /// <summary>
    /// Fixed-amount form of DealExtraHP with the same buff 39 block.
    /// </summary>
    public static void DealExtraHPInNumber(Transform T_Self, Transform T_Target, int ExtraHP) {
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        if (character_target.HaveBuff(39)) {
            return;
        }
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        character_target.B_ExtraHP += ExtraHP;
        ci_Target.SetExtraHPUI();
        ci_Target.ShowSkillEffectNumber(ExtraHP);
    }

    #endregion

    #region 卡牌效果 卡牌类

    /// <summary>
    /// Hands the draw to CardManager and returns what it reports; T_self is not used.
    /// </summary>
    static public List<Transform> DrawCards(Transform T_self, int DrawNum) {
        return CardManager.INSTANCE.DrawCards(DrawNum);
    }

    /// <summary>
    /// Builds a new Card from the card database entry for CardID, with the upgraded version when
    /// updated is set, and creates its UI object under the hand panel. An unknown ID only logs an
    /// error.
    /// </summary>
    static public void GetCards(Transform T_self, int CardID, bool updated = false) {
        Transform Hand = T_self.Find("/Canvas/HandPanel");
        Card newCard = StaticData.GetCard(BattleManager.INSTANCE.AllCards, CardID, updated);
        if (newCard != null) {
            Card C_New = new Card(newCard);
            CreateCardInstance(C_New, Hand);
        } else {
            Debug.LogError("找不到要创建的卡牌：" + CardID);
        }
    }

    /// <summary>
    /// Discards up to DiscardNum randomly chosen hand children; once the hand has no children the
    /// remaining iterations do nothing.
    /// </summary>
    static public void RandomlyDiscardCards(Transform T_self, int DiscardNum) {
        Transform Hand = T_self.Find("/Canvas/HandPanel");
        for (int i = 0; i < DiscardNum; i++) {
            if (Hand.childCount > 0) {
                var chooseCard = Hand.GetChild(UnityEngine.Random.Range(0, Hand.childCount));
                CardManager.INSTANCE.DiscardACard(chooseCard);
            }
        }
    }

    /// <summary>
    /// The first MoveNext only yields 1, and the discard-choice panel is created on the second
    /// MoveNext, so a caller has to advance this enumerator twice. The panel is told how many cards
    /// to discard.
    /// </summary>
    static public IEnumerator<int> SelectDisCardCards(Transform self, int DiscardNum) {
        yield return 1;
        GameObject ChooseCardPanel = Instantiate(Resources.Load<GameObject>("UI/ChooseCardPanel"), self.Find("/Canvas"));
        ChooseCardPanel.GetComponent<UI_CardChoosePanel>().panelType = UI_CardChoosePanel.PanelType.DiscardCard;
        ChooseCardPanel.GetComponent<UI_CardChoosePanel>().nDiscardNum = DiscardNum;
    }

    /// <summary>
    /// Same as RandomlyDiscardCards but sends each picked card to CardManager's exile handling.
    /// </summary>
    static public void RandomlyExileCards(Transform T_self, int ExileNum) {
        Transform Hand = T_self.Find("/Canvas/HandPanel");
        for (int i = 0; i < ExileNum; i++) {
            if (Hand.childCount > 0) {
                var chooseCard = Hand.GetChild(UnityEngine.Random.Range(0, Hand.childCount));
                CardManager.INSTANCE.ExileACard(chooseCard);
            }
        }
    }

    /// <summary>
    /// Works like SelectDisCardCards but opens the panel in exile mode; the count still goes into
    /// nDiscardNum.
    /// </summary>
    static public IEnumerator<int> SelectExileCards(Transform self, int DiscardNum) {
        yield return 1;
        GameObject ChooseCardPanel = Instantiate(Resources.Load<GameObject>("UI/ChooseCardPanel"), self.Find("/Canvas"));
        ChooseCardPanel.GetComponent<UI_CardChoosePanel>().panelType = UI_CardChoosePanel.PanelType.ExileCard;
        ChooseCardPanel.GetComponent<UI_CardChoosePanel>().nDiscardNum = DiscardNum;
    }

    #endregion

    #region 卡牌效果 属性类

    /// <summary>
    /// Changes one attribute of the target by Num and records the total change in a buff whose card
    /// intro text carries the running number. Temp makes the buff last one ClearBuff pass;
    /// otherwise it stays. It also feeds passive 6, which turns gained Faith into Strength.
    /// </summary>
    static public void AddAttribute(Transform T_self, Transform T_Target, AttributeType attributeType, int Num, bool Temp = false) {
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        int CardID = 0;
        // A zero change returns before any buff or text is created.
        if (Num == 0) {
            return;
        }
        int AddedNum = Num;
        // Each attribute is paired with its own buff card ID from 100 to 105. The value is added
        // directly, so a negative Num lowers the attribute.
        switch (attributeType) {
            case AttributeType.Strength:
                CardID = 100;
                character_target.B_Strength += Num;
                break;
            case AttributeType.Faith:
                CardID = 101;
                character_target.B_Faith += Num;
                break;
            case AttributeType.Wisdom:
                CardID = 102;
                character_target.B_Wisdom += Num;
                break;
            case AttributeType.Volition:
                CardID = 103;
                character_target.B_Volition += Num;
                break;
            case AttributeType.Speed:
                CardID = 104;
                character_target.B_Speed += Num;
                break;
            case AttributeType.Range:
                CardID = 105;
                character_target.B_Range += Num;
                break;
        }
        Card originCard = StaticData.GetCard(BattleManager.INSTANCE.AllCards, CardID);
        Card buffCard = new Card(originCard);
        // When the target already has the buff, the change is merged into that one buff's text
        // instead of adding a second buff.
        Buff buff = character_target.GetBuff(CardID);
        if (buff != null) {
            string IntroText = buff.BuffCard.CardIntro;
            // The first integer in the intro, which may be negative, is the running total.
            // Example: text holding 3 with Num -5 becomes -2, and a negative total turns the buff
            // card black.
            MatchCollection matches = Regex.Matches(IntroText, @"-?\d+");
            int tempNum = int.Parse(matches[0].Groups[0].Value);
            Num += tempNum;
            if (Num < 0) {
                buff.BuffCard.Card_Color = Clique_Color.Black;
            }
            // String.Replace swaps every occurrence of that number's text in the intro, not only
            // the first match.
            buff.BuffCard.CardIntro = buff.BuffCard.CardIntro.Replace(matches[0].Groups[0].Value, Num.ToString());
        } else {
            buff = new Buff();
            buff.BuffCard = buffCard;
            // Stack 1 lets the next ClearBuff(target) pass remove the buff; stack -1 is never
            // decremented to 0 there, because only positive stacks are decremented.
            buff.stack = Temp ? 1 : -1;
            character_target.BuffList.Add(buff);

            string IntroText = buff.BuffCard.CardIntro;
            // For a new buff the template's intro number is the base that Num is added to.
            MatchCollection matches = Regex.Matches(IntroText, @"\d+");
            int tempNum = int.Parse(matches[0].Groups[0].Value);
            Num += tempNum;
            if (Num < 0) {
                buffCard.Card_Color = Clique_Color.Black;
            }
            buff.BuffCard.CardIntro = buff.BuffCard.CardIntro.Replace(matches[0].Groups[0].Value, Num.ToString());
        }
        ci_Target.SetBuffUI();
        // For passive 6, Faith gains are added to a counter and each full 3 becomes 1 Strength,
        // with the remainder kept. If the counter reads 7, Strength rises by 7 / 3 = 2 and the
        // counter keeps 7 % 3 = 1. The recursive call adds Strength and does not re-enter this
        // branch.
        if (character_target.PassiveSkillID == 6 && attributeType == AttributeType.Faith) {
            character_target.customValues.Add("PassiveSkill_6_Count", AddedNum);
            var c = character_target.customValues.GetCustomValue("PassiveSkill_6_Count");
            if (c.Value >= 3) {
                character_target.customValues.Add("PassiveSkill_6", c.Value / 3);
                AddAttribute(T_Target, T_Target, AttributeType.Strength, c.Value / 3);
                c.Value = c.Value % 3;
            }
        }
    }

    /// <summary>
    /// Adds Stack stacks of buff BuffID to the target, or creates the buff when the target does not
    /// have it. Special behavior runs only on creation, and OnGetBuff runs in both cases. A Stack
    /// of 0 does nothing, and a negative Stack on an existing buff lowers its count.
    /// </summary>
    static public void DealBuff(Transform T_self, Transform T_Target, int BuffID, int Stack) {
        if (Stack == 0)
            return;
        CharacterInstance ci_Target = T_Target.GetComponent<CharacterInstance>();
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;

        Card originCard = StaticData.GetCard(BattleManager.INSTANCE.AllCards, BuffID);
        Buff buff = character_target.GetBuff(BuffID);
        // An existing buff only gains stacks; the buff 36 block and the special cases below are
        // skipped on this path.
        if (buff != null) {
            buff.stack += Stack;
        } else {
            buff = new Buff();
            buff.BuffCard = originCard;
            buff.stack = Stack;
            // While the target has buff 36, a new buff whose card is black and of type 精 is
            // refused before it is added, so OnGetBuff and the UI refresh do not run for it.
            if (character_target.HaveBuff(36))
                if (buff.BuffCard.Card_Color == Clique_Color.Black && buff.BuffCard.Card_Type == Card.CardType.精)
                    return;
            // The buff is added before the special cases so that they, and the later OnGetBuff,
            // see it in BuffList.
            character_target.BuffList.Add(buff);
            //特殊处理
            switch (BuffID) {
                // Walks backwards so that RemoveAt does not shift entries still to be checked;
                // this strips every black 精 buff already on the target.
                case 36:  //净化，移除减益
                    for (int i = character_target.BuffList.Count - 1; i >= 0; i--) {
                        if (character_target.BuffList[i].BuffCard.Card_Type == Card.CardType.精 && character_target.BuffList[i].BuffCard.Card_Color == Clique_Color.Black)
                            character_target.BuffList.RemoveAt(i);
                    }
                    break;
                // When the buff lands on the acting character, the move button is turned off and
                // the hand layout is rebuilt for that character.
                case 25:
                    if (T_Target == BattleManager.INSTANCE.T_ActChara) {
                        Scene_Battlefield.INSTANCE.SetMoveButton_Enabled(false);
                        T_Target.Find("/Canvas/HandPanel").GetComponent<HandLayoutManager>().SetActiveCharacterHand(T_Target);
                    }
                    break;
                // Like buff 25, but only the move button is turned off for the acting character.
                case 12:
                    if (T_Target == BattleManager.INSTANCE.T_ActChara) {
                        Scene_Battlefield.INSTANCE.SetMoveButton_Enabled(false);
                    }
                    break;
                // Monsters of the other camp whose queued skill aims at enemy or characters
                // recompute its target at once, so the taunt affects skills already queued and not
                // only later choices.
                case 32:  //嘲讽
                    foreach (var T_eachChara in BattleManager.INSTANCE.T_CharaList) {
                        Character C_eachChara = T_eachChara.GetComponent<CharacterInstance>().Me;
                        if (C_eachChara.Chara_Camp != character_target.Chara_Camp && C_eachChara.Chara_Type == Chara_Type.Monsters) {
                            Monster m_eachChara = (Monster)C_eachChara;
                            if (m_eachChara.NextSkill != null)
                                if (m_eachChara.NextSkill.targetType == TargetType.enemy || m_eachChara.NextSkill.targetType == TargetType.characters)
                                    m_eachChara.NextSkill.GetTarget();
                        }
                    }
                    break;
            }
        }
        ci_Target.SetBuffUI();
        OnGetBuff(T_Target, T_self, buff);
    }

    /// <summary>
    /// With buffID 0 this is the end-of-round sweep; otherwise it removes one stack of that buff.
    /// Either way it refreshes buff UI and then drops every trigger card 12308 from the character.
    /// </summary>
    static public void ClearBuff(Transform T_self, int buffID = 0) {
        Character character_target = T_self.GetComponent<CharacterInstance>().Me;
        if (buffID == 0)
        {
            // Backward iteration keeps indexes valid while buffs are removed.
            for (int i = character_target.BuffList.Count - 1; i >= 0; i--)  //清除所有buff
            {
                Buff buff = character_target.BuffList[i];
                // Buff 33 is exempt from the sweep; DealDamage and DealDamageInNumber consume it
                // one stack at a time.
                if (buff.BuffCard.CardID != 33) {
                    if (buff.stack > 0)
                        buff.stack -= 1;
                }
                // Only a buff whose stack reaches exactly 0 is removed. A buff at 1 goes; a buff
                // at -1 from AddAttribute is never decremented here, so it stays.
                if (buff.stack == 0)
                    character_target.BuffList.Remove(buff);
            }
        }
        else
        {
            // A specific clear always takes one stack, and a missing buff is ignored.
            Buff buff = character_target.GetBuff(buffID);
            if (buff != null)
            {
                buff.stack -= 1;
                if (buff.stack == 0)
                    character_target.BuffList.Remove(buff);
            }
        }
        T_self.GetComponent<CharacterInstance>().SetBuffUI();
        // Trigger card 12308 ends at every ClearBuff call, whatever buffID was cleared.
        for (int i = character_target.B_TiggerCards.Count - 1; i >= 0; i--) {
            Card theCard = character_target.B_TiggerCards[i];
            switch (theCard.CardID) {
                case 12308:
                    character_target.B_TiggerCards.Remove(theCard);
                    break;
            }
        }
    }

    /// <summary>
    /// Removes one black buff: Type 0 picks at random, and Type 1 takes the last one in list order,
    /// which is the most recently added because buffs are appended. Other Type values remove
    /// nothing. With no black buffs, only the UI refreshes.
    /// </summary>
    static public void RemoveDebuff(Transform T_self, int Type = 0) {
        List<Buff> DebuffList = new List<Buff>();
        foreach (Buff buff in T_self.GetComponent<CharacterInstance>().Me.BuffList) {
            if (buff.BuffCard.Card_Color == Clique_Color.Black)
                DebuffList.Add(buff);
        }
        if (DebuffList.Count > 0) {
            switch (Type) {
                case 0:
                    T_self.GetComponent<CharacterInstance>().Me.BuffList.Remove(DebuffList[UnityEngine.Random.Range(0, DebuffList.Count)]);
                    break;
                case 1:
                    T_self.GetComponent<CharacterInstance>().Me.BuffList.Remove(DebuffList[DebuffList.Count - 1]);
                    break;
            }
        }
        T_self.GetComponent<CharacterInstance>().SetBuffUI();
    }

    /// <summary>
    /// Replaces a card in the exile pile or the discard pile with a fresh copy of another card ID,
    /// keeping its upgrade state; the replacement goes to the end of that pile, not the old
    /// position.
    /// </summary>
    static public void CardChangeTo(Card card, int cardID) {
        Card newCard = new Card(StaticData.GetCard(BattleManager.INSTANCE.AllCards, cardID, card.bUpdated));
        if (card.bExile) {
            CardManager.INSTANCE.ExilePile.Remove(card);
            CardManager.INSTANCE.ExilePile.Add(newCard);
        } else {
            CardManager.INSTANCE.DiscardPile.Remove(card);
            CardManager.INSTANCE.DiscardPile.Add(newCard);
        }
    }

    #endregion

    #region 卡牌效果 移动类

    /// <summary>
    /// 按钮选择的移动，走这一条路
    /// </summary>
    public IEnumerator Move(Transform T_self, Transform T_Target, Location location) {
        // Moves T_Target onto the grid at location after a 0.2 second highlight, coloured by
        // whether T_Target shares the acting character's camp. An occupied target grid ends the
        // coroutine with no effect. T_self is not used.
        HexGrid TargetGrid = HexManager.INSTANCE.Find(location);
        if (TargetGrid != null && TargetGrid.T_Character != null)  //目标处有人则无法移动
        {
            yield break;
        }
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        // Camp is compared with the acting character and not with T_self, so an enemy moved during
        // the player's turn shows enemy colours.
        if (character_target.Chara_Camp == BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().Me.Chara_Camp)
        {
            TargetGrid.SetShowingType(HexGrid.ShowingType.Ally_MovingTarget);
        }
        else
            TargetGrid.SetShowingType(HexGrid.ShowingType.Enemy_SkillTarget);
        // The 0.2 second wait keeps the moving-target highlight on screen before it changes to the
        // selected style.
        yield return new WaitForSeconds(0.2f);
        if (character_target.Chara_Camp == BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().Me.Chara_Camp)
        {
            TargetGrid.SetShowingType(HexGrid.ShowingType.Ally_Selected);
        }
        else
            TargetGrid.SetShowingType(HexGrid.ShowingType.Enemy_Selected);
        // Distance is measured before SetCharacterInstance places the character, so it is counted
        // from the starting grid; the stored MoveDistance is what effects read later.
        int Distance = HexManager.INSTANCE.Find(character_target.B_location).GetDistance(TargetGrid);
        character_target.customValues.Add("MoveDistance", Distance);  //记录移动距离
        TargetGrid.SetCharacterInstance(T_Target);
    }

    /// <summary>
    /// 卡牌效果的移动，走这一条路
    /// </summary>
    public IEnumerator Move(Transform T_self, Transform T_Target, HexGrid TargetGrid) {
        // Card-effect version of Move; it also ends at once when TargetGrid is null, which is the
        // case when MoveTo finds no reachable grid.
        if (TargetGrid == null || TargetGrid.T_Character != null) //没有目标格或目标处有人则无法移动
        {
            yield break;
        }
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        if (character_target.Chara_Camp == BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().Me.Chara_Camp) {
            TargetGrid.SetShowingType(HexGrid.ShowingType.Ally_MovingTarget);
        } else {
            TargetGrid.SetShowingType(HexGrid.ShowingType.Enemy_SkillTarget);
        }
        yield return new WaitForSeconds(0.2f);
        if (character_target.Chara_Camp == BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().Me.Chara_Camp) {
            TargetGrid.SetShowingType(HexGrid.ShowingType.Ally_Selected);
        } else {
            TargetGrid.SetShowingType(HexGrid.ShowingType.Enemy_Selected);
        }
        int Distance = HexManager.INSTANCE.Find(character_target.B_location).GetDistance(TargetGrid);
        character_target.customValues.Add("MoveDistance", Distance);  //记录移动距离
        TargetGrid.SetCharacterInstance(T_Target);
    }

    /// <summary>
    /// Moves T_self as close to T_Target as its B_Move allows. It scans every empty grid within
    /// B_Move steps of T_self and keeps the one nearest T_Target, taking the first one scanned when
    /// distances tie. It then waits on Move, which does nothing if no grid qualified.
    /// </summary>
    public IEnumerator MoveTo(Transform T_self, Transform T_Target) {
        Character Self = T_self.GetComponent<CharacterInstance>().Me;
        Character Target = T_Target.GetComponent<CharacterInstance>().Me;
        int MinDistance = int.MaxValue;
        HexGrid TargetGrid = null;
        foreach (HexGrid hexGrid in HexManager.INSTANCE.hexGrids) {
            // Reach is straight hex distance from the current location; blocking characters along
            // the way are not considered, only whether the end grid is empty.
            if (hexGrid.T_Character == null && hexGrid.GetDistance(Self.B_location) <= Self.B_Move) {
                int Distance = hexGrid.GetDistance(Target.B_location);
                if (Distance < MinDistance) {
                    MinDistance = Distance;
                    TargetGrid = hexGrid;
                }
            }
        }
        yield return StartCoroutine(Move(T_self, T_self, TargetGrid));
    }

    /// <summary>
    /// Adds move points to a Hero: free move by default, or ordinary B_Move when bFreeMove is
    /// false. The cast throws InvalidCastException if the target is not a Hero, so this is only for
    /// player characters; 0 returns before the cast.
    /// </summary>
    public static void GetMoveNum(Transform T_self, Transform T_Target, int Num, bool bFreeMove = true) {
        if (Num == 0)
            return;
        Character character_target = T_Target.GetComponent<CharacterInstance>().Me;
        Hero hero = (Hero)character_target;
        if (bFreeMove) {
            hero.B_FreeMove += Num;
        } else {
            hero.B_Move += Num;
        }
    }

    /// <summary>
    /// Places T_Target on the grid at location at once, with no highlight, delay or MoveDistance
    /// record. It returns false and leaves things unchanged when the grid is occupied.
    /// </summary>
    public static bool Flash(Transform T_self, Transform T_Target, Location location) {
        HexGrid TargetGrid = HexManager.INSTANCE.Find(location);
        if (TargetGrid.T_Character == null) {
            TargetGrid.SetCharacterInstance(T_Target);
            return true;
        }
        return false;
    }

    #endregion

    #region 卡牌效果 召唤

    /// <summary>
    /// Only reports whether B_Energy covers Cost; CostEnerge does not check, so callers pair the
    /// two.
    /// </summary>
    public static bool BEnoughEnerge(Transform T_self, int Cost) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        return character_Self.B_Energy >= Cost;
    }

    /// <summary>
    /// Subtracts Cost without a lower bound, refreshes the energy UI and notifies BattleManager.
    /// </summary>
    public static void CostEnerge(Transform T_self, int Cost) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        character_Self.B_Energy -= Cost;
        T_self.GetComponent<CharacterInstance>().SetEnergeUI();
        BattleManager.INSTANCE.OnEnergyCost();
    }

    /// <summary>
    /// Also calls OnEnergyCost, so BattleManager is notified on every energy change, gains
    /// included.
    /// </summary>
    public static void AddEnerge(Transform T_self, int Energe) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        character_Self.B_Energy += Energe;
        T_self.GetComponent<CharacterInstance>().SetEnergeUI();
        BattleManager.INSTANCE.OnEnergyCost();
    }

    /// <summary>
    /// Summons monster SummonID on the first empty neighbour of T_Location's grid, checking
    /// directions 1 to 6 in order. When all six are occupied or missing, nothing is summoned.
    /// </summary>
    public static void Summon(Transform T_self, Transform T_Location, int SummonID) {
        HexGrid hexGrid = HexManager.INSTANCE.Find(T_Location.GetComponent<CharacterInstance>().Me.B_location);
        for (int i = 1; i <= 6; i++) {
            HexGrid neighbor = hexGrid.GetNeighbor(i);
            if (neighbor != null && neighbor.T_Character == null) {
                Monster monster = new Monster(StaticData.GetMonster(StaticData.GetMonsterList(), SummonID));
                CreateMonsterInstance(monster, T_self.Find("/CharacterList"), neighbor);
                return;
            }
        }
    }

    #endregion

    #region 生命周期

    /// <summary>
    /// Spawns the shared character prefab under CharacterList, binds the monster data, sets its
    /// location and facing from the grid, and registers it on that grid.
    /// </summary>
    public static GameObject CreateMonsterInstance(Monster monster, Transform CharacterList, HexGrid hexGrid) {
        GameObject GO_Chara = Instantiate(Resources.Load<GameObject>("Prefabs/CharacterInstance/Character"), CharacterList);
        GO_Chara.GetComponent<CharacterInstance>().SetCharacter(monster);
        monster.B_location = hexGrid.location;
        // Facing is chosen from the coordinates: location (3, 2) meets both x >= 2 and x + y >= 5
        // and faces Left, while (1, 5) fails x >= 2 and faces Right.
        if (monster.B_location.x >= 2 && monster.B_location.x + monster.B_location.y >= 5)
            monster.B_FaceDirection = Direction.Left;
        else
            monster.B_FaceDirection = Direction.Right;
        if (hexGrid != null)
            hexGrid.SetCharacterInstance(GO_Chara.transform);
        return GO_Chara;
    }

    /// <summary>
    /// Same as CreateMonsterInstance for heroes, but with no facing rule.
    /// </summary>
    public static GameObject CreateHeroInstance(Hero hero, Transform CharacterList, HexGrid hexGrid) {
        GameObject GO_Chara = Instantiate(Resources.Load<GameObject>("Prefabs/CharacterInstance/Character"), CharacterList);
        GO_Chara.GetComponent<CharacterInstance>().SetCharacter(hero);
        hero.B_location = hexGrid.location;
        // Moving the hero to the first sibling keeps heroes ahead of monsters in CharacterList
        // child order, which the CharacterList scans here follow.
        GO_Chara.GetComponent<Transform>().SetAsFirstSibling();
        if (hexGrid != null)
            hexGrid.SetCharacterInstance(GO_Chara.transform);
        return GO_Chara;
    }

    /// <summary>
    /// Instantiates the card prefab under P at a uniform scale, 0.7 by default, and binds the card
    /// data.
    /// </summary>
    public static GameObject CreateCardInstance(Card C, Transform P, float f_Scale = 0.7f) {
        GameObject GO_Card = Instantiate(Resources.Load("Prefabs/Card") as GameObject, P);
        GO_Card.transform.localScale = new Vector3(f_Scale, f_Scale, f_Scale);
        GO_Card.GetComponent<CardInstance>().SetCard(C);
        return GO_Card;
    }

    #endregion

    #region Buff相关效果

    /// <summary>
    /// Runs after the acting character plays a card: first its trigger cards, then its buffs, then
    /// its passive skill. T_Target is the played card's target, and it is used by trigger cards
    /// 21400 and 21405.
    /// </summary>
    public static void AfterPlayCardBuffJudge(Card playedcard, Transform T_Target) {
        Transform T_Self = BattleManager.INSTANCE.T_ActChara;

        Character C_Self = T_Self.GetComponent<CharacterInstance>().Me;
        Character C_Target = T_Target.GetComponent<CharacterInstance>().Me;

        // Backward iteration because trigger 12308 removes itself from B_TiggerCards inside this
        // loop.
        for (int i = C_Self.B_TiggerCards.Count - 1; i >= 0; i--) {
            Card theCard = C_Self.B_TiggerCards[i];
            switch (theCard.CardID) {
                // Played cards whose title contains "祈愿" give extra HP equal to 20% of Faith to a
                // random ally anywhere on the board, because range 99 is passed; the upgraded
                // trigger also adds 2 Faith.
                case 11403:  //神谕
                    if (playedcard.CardTitle.Contains("祈愿")) {
                        DealExtraHP(T_Self, GetRandomTarget(T_Self, TargetType.ally, 99), AttributeType.Faith, 20);
                        if (theCard.bUpdated) {
                            AddAttribute(T_Self, T_Self, AttributeType.Faith, 2);
                        }
                    }
                    break;
                // Undoes the swap made in BeforePlayCardBuffJudge under the same condition. Faith
                // is restored from the saved value through the out argument, then Strength drops
                // by it. Faith 3 and Strength 4 became 7 and 7, and now return to 3 and 7 - 3 = 4.
                // The trigger then removes itself.
                case 12308:
                    if (playedcard.Card_Type == Card.CardType.防 || (theCard.bUpdated && playedcard.Card_Type == Card.CardType.攻))  //使用防御牌 或者 被升级了并且使用攻击卡的情况下
                    {
                        if (C_Self.customValues.TryGetValue("card12308_Faith", out C_Self.B_Faith)) {
                            C_Self.B_Strength -= C_Self.B_Faith;
                            C_Self.customValues.Remove("card12308_Faith");
                            C_Self.B_TiggerCards.Remove(theCard);
                        }
                    }

                    break;
                case 12401:  //波涛汹涌
                    if (playedcard.Card_Type == Card.CardType.防)
                        AddAttribute(T_Self, T_Self, AttributeType.Faith, 2);
                    if (playedcard.Card_Type == Card.CardType.攻)
                        AddAttribute(T_Self, T_Self, AttributeType.Strength, 2);
                    break;
                case 21303:  //波涛的赐福
                    if (playedcard.Card_Type == Card.CardType.攻) {
                        int AddNum = theCard.bUpdated ? 2 : 1;
                        AddAttribute(T_Self, T_Self, AttributeType.Strength, AddNum);
                        AddAttribute(T_Self, T_Self, AttributeType.Volition, AddNum);
                    }
                    break;
                // Fires on every played card of any type: 2 piercing damage to the card's target,
                // and buff 17 as well when the played card, not this trigger, is upgraded.
                case 21400:
                    DealDamageInNumber(T_Self, T_Target, 2, true);
                    if (playedcard.bUpdated) {
                        DealBuff(T_Self, T_Target, 17, 1);
                    }
                    break;
                // Counts attack cards on a counter kept on the trigger card; on the 2nd one it
                // gives 1 free move, plus 2 Speed when upgraded, and then resets to 0.
                case 21403:
                    if (playedcard.Card_Type == Card.CardType.攻) {
                        int TriggerCount = 2;
                        var c = theCard.customValues.GetCustomValue("Count");
                        if (++c.Value == TriggerCount) {
                            GetMoveNum(T_Self, T_Self, 1);
                            if (theCard.bUpdated) {
                                AddAttribute(T_Self, T_Self, AttributeType.Speed, 2);
                            }
                            theCard.customValues.GetCustomValue("Count").Value = 0;
                        }
                    }
                    break;
                // Same counter pattern, firing every 3rd attack card: draw 1, plus 1 energy when
                // upgraded.
                case 21404:
                    if (playedcard.Card_Type == Card.CardType.攻) {
                        int TriggerCount = 3;
                        var c = theCard.customValues.GetCustomValue("Count");
                        if (++c.Value == TriggerCount) {
                            DrawCards(T_Self, 1);
                            if (theCard.bUpdated) {
                                AddEnerge(T_Self, 1);
                            }
                            theCard.customValues.GetCustomValue("Count").Value = 0;
                        }
                    }
                    break;
                // Removes the DamageIncrease that BeforePlayCardBuffJudge added under the same
                // direction check, so the bonus of 30, or 50 when upgraded, only covers this
                // card's damage.
                case 21405:
                    if (playedcard.Card_Type == Card.CardType.攻) {
                        if ((int)C_Target.B_FaceDirection + (int)C_Target.GetDirection(C_Self) == 7) {
                            int increase = theCard.bUpdated ? 50 : 30;
                            var c = C_Self.customValues.GetCustomValue("DamageIncrease");
                            c.Value -= increase;
                        }
                    }

                    break;
            }
        }

        // Backward iteration because ClearBuff can remove the buff being visited.
        for (int i = C_Self.BuffList.Count - 1; i >= 0; i--) {
            Buff buff = C_Self.BuffList[i];
            switch (buff.BuffCard.CardID) {
                // An attack or defense card costs health equal to the stack count through
                // LoseBlood, so armor does not help, and then one stack is removed.
                case 17:  //专注
                    if (playedcard.Card_Type == Card.CardType.攻 || playedcard.Card_Type == Card.CardType.防) {
                        LoseBlood(T_Self, T_Self, buff.stack);
                        ClearBuff(T_Self, 17);
                    }
                    break;
            }
        }

        // Passive 2 counts white cards and draws one card on every 5th, resetting the counter to
        // 0.
        switch (C_Self.PassiveSkillID) {
            case 2:
                if (playedcard.Card_Color == Clique_Color.White) {
                    C_Self.customValues.Add("PassiveSkill_2", 1);
                    var c = C_Self.customValues.GetCustomValue("PassiveSkill_2");
                    if (c.Value >= 5) {
                        c.Value = 0;
                        DrawCards(T_Self, 1);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Runs before the acting character's card resolves and sets up changes that
    /// AfterPlayCardBuffJudge undoes, so the two must run as a pair for each card.
    /// </summary>
    public static void BeforePlayCardBuffJudge(Card playedcard, Transform T_Target) {
        Transform T_Self = BattleManager.INSTANCE.T_ActChara;

        Character C_Self = T_Self.GetComponent<CharacterInstance>().Me;

        // A foreach is used here because neither case changes B_TiggerCards during the loop.
        foreach (Card theCard in C_Self.B_TiggerCards) {
            switch (theCard.CardID) {
                // Saves the current Faith, then sets both Faith and Strength to their sum for this
                // card. Faith 3 and Strength 4 both become 7, so effects scaled by either
                // attribute use 7.
                case 12308:  //天赋 - 护佑
                    if (playedcard.Card_Type == Card.CardType.防 || (theCard.bUpdated && playedcard.Card_Type == Card.CardType.攻))  //使用防御牌 或者 被升级了并且使用攻击卡的情况下
                    {
                        C_Self.customValues.Add(new CustomValue { Name = "card12308_Faith", Value = C_Self.B_Faith });
                        C_Self.B_Faith += C_Self.B_Strength;
                        C_Self.B_Strength = C_Self.B_Faith;
                    }
                    break;
                // Raises DamageIncrease for an attack card when the summed direction values equal
                // 7; AfterPlayCardBuffJudge subtracts the same amount afterwards.
                case 21405:
                    Character C_Target = T_Target.GetComponent<CharacterInstance>().Me;
                    if (playedcard.Card_Type == Card.CardType.攻 && (int)C_Target.B_FaceDirection + (int)C_Target.GetDirection(C_Self) == 7) {
                        int increase = theCard.bUpdated ? 50 : 30;
                        var c = C_Self.customValues.GetCustomValue("DamageIncrease");
                        c.Value += increase;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Runs after an enemy action: buff 17 costs health equal to its stacks and then loses one
    /// stack, whatever was done.
    /// </summary>
    static public void AfterEnemyActionBuffJudge(Transform T_self) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        for (int i = character_Self.BuffList.Count - 1; i >= 0; i--) {
            Buff buff = character_Self.BuffList[i];
            switch (buff.BuffCard.CardID) {
                case 17:  //专注
                    LoseBlood(T_self, T_self, buff.stack);
                    ClearBuff(T_self, 17);
                    break;
            }
        }
    }

    /// <summary>
    /// Handles a card entering exile: the card's own exile effect, the acting character's trigger
    /// cards, and every team hero's passive skill, in that order.
    /// </summary>
    static public void OnCardExiled(Transform TCard) {
        Card theCard = TCard.GetComponent<CardInstance>().theCard;
        Character C_Self = BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().Me;
        switch (theCard.CardID) {
            // Card 21104 is flagged as triggered and its handler on the BattleManager object's
            // CardScript runs with the acting character as both caster and target.
            case 21104:  //消亡时获得护盾
                theCard.bTrigger = true;
                TCard.Find("/BattleManager").GetComponent<CardScript>().Card_21104(theCard, BattleManager.INSTANCE.T_ActChara, BattleManager.INSTANCE.T_ActChara);
                break;
        }
        foreach (Card item in C_Self.B_TiggerCards) {
            switch (item.CardID) {
                // Counts exiled zero-cost attack cards; every 3rd, or every 2nd when the trigger
                // is upgraded, gives the acting character one stack of buff 33 and resets the
                // count.
                case 21401:  //斩的信念
                    if (theCard.Card_Type == Card.CardType.攻 && theCard.B_CardCost == 0) {
                        int TriggerCount = item.bUpdated ? 2 : 3;
                        var c = item.customValues.GetCustomValue("Count");
                        if (++c.Value == TriggerCount) {
                            c.Value = 0;
                            DealBuff(BattleManager.INSTANCE.T_ActChara, BattleManager.INSTANCE.T_ActChara, 33, 1);
                        }
                    }
                    break;
            }
        }
        // Every hero in the player's team with passive 4 gains 1 Volition for any exiled card,
        // whether or not that hero is acting.
        foreach (Hero hero in BattleManager.INSTANCE.Player.Team) {
            switch (hero.PassiveSkillID) {
                case 4:
                    hero.customValues.Add("PassiveSkill_4", 1);
                    hero.B_Volition++;
                    break;
            }
        }
    }

    /// <summary>
    /// Called by both damage methods with the amount before armor and shield, and skipped only when
    /// buff 33 blocks the hit. T_Caster is not used.
    /// </summary>
    static public void OnGetDamaged(Transform T_self, Transform T_Caster, int Damage) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        for (int i = 0; i < character_Self.B_TiggerCards.Count; i++) {
            Card card = character_Self.B_TiggerCards[i];
            switch (card.CardID) {
                case 12400:  //抗争
                    // Each 12400 entry in the list adds Strength: 1, or 2 when the first 12400
                    // found by GetTiggerCard is upgraded.
                    int Num = character_Self.GetTiggerCard(12400).bUpdated ? 2 : 1;
                    AddAttribute(T_self, T_self, AttributeType.Strength, Num);
                    break;
            }
        }
    }

    /// <summary>
    /// Called by DealBuff both when a buff is created and when stacks are added to one, with the
    /// buff object as it ends up.
    /// </summary>
    static public void OnGetBuff(Transform T_self, Transform T_Caster, Buff buff) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        foreach (Card card in character_Self.B_TiggerCards) {
            switch (card.CardID) {
                // Every black buff received heals 2, or 3 when upgraded, capped at Health by
                // DealHealInNumber.
                case 12403:  //先见之明
                    if (buff.BuffCard.Card_Color == Clique_Color.Black) {
                        int Heal = card.bUpdated ? 3 : 2;
                        DealHealInNumber(T_self, T_self, Heal);
                    }
                    break;
            }
        }
        // Passive 1 turns receiving buff 19 into armor equal to 40% of the character's own
        // Strength, unless buff 37 blocks armor.
        if (character_Self.PassiveSkillID == 1) {
            if (buff.BuffCard.CardID == 19) {
                DealArmor(T_self, T_self, AttributeType.Strength, 40);
            }
        }
    }

    /// <summary>
    /// T_self here is the attacker, as the damage methods pass it. With passive 5 it gains half the
    /// armor it broke, using integer division, so breaking 5 armor grants 2 and breaking 1 grants
    /// 0.
    /// </summary>
    static public void OnBreakArmor(Transform T_self, Transform T_Target, int Num) {
        Character character_Self = T_self.GetComponent<CharacterInstance>().Me;
        if (character_Self.PassiveSkillID == 5) {
            DealArmorInNumber(T_self, T_self, Num / 2);
        }
    }

    #endregion
}
}
