/*
 * Runs monster turns: it looks up skill templates, shows the queued skills as intentions and
 * executes them as coroutines. GetSkill copies a template from StaticData by ID.
 * ShowNextSkillAttention walks a monster's ThisTurnAction and displays each skill in turn.
 * IE_DoMonsterAction goes through the same list, re-targeting, walking into range when needed and
 * calling IE_CastSkill. IE_CastSkill resolves the affected grids and characters, highlights the
 * grids, applies the effect ExtraExecute + 1 times and restores the grids. ThisTurnAction must
 * already be filled by Monster.GetThisTurnAction before either coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using GameData;

namespace GameData
{
    public  class SkillManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Start, so it is null until this component's Start has run.
        /// </summary>
        public static SkillManager INSTANCE;

        void Start()
        {
            INSTANCE = this;
        }

        /// <summary>
        /// 获取技能信息
        /// </summary>
        /// <param name="SkillID"></param>
        /// <returns></returns>
        public static Skill GetSkill(int SkillID)
        {
            // Stays null when no template has the ID, so callers receive null rather than an
            // exception.
            Skill skill = null;

            List<Skill> SkillList = StaticData.GetActionsList();

      
            foreach (Skill A in SkillList)
            {
                if (SkillID == A.SkillID)
                {
                    // The copy has no caster, so GetTarget does nothing yet and each caller gets
                    // its own instance to bind.
                    skill = new Skill(A);
                    break;
                }
            }

            return skill;
        }

        /// <summary>
        /// 展示下一回合技能意图
        /// </summary>
        /// <param name="T_Chara"></param>
        /// <returns></returns>
        public IEnumerator ShowNextSkillAttention(Transform T_Chara)
        {
            // The cast requires the character behind this transform to be a Monster; any other
            // type throws InvalidCastException.
            Monster Chara = (Monster)T_Chara.GetComponent<CharacterInstance>().Me;
            foreach (Skill skill in Chara.ThisTurnAction)
            {
                Chara.NextSkill = skill;

                // IndexOf gives the skill's position in the queue, which SetIntentionUI receives
                // as the intention slot.
                T_Chara.GetComponent<CharacterInstance>().SetIntentionUI(true, Chara.ThisTurnAction.IndexOf(skill)) ;
        

                // A 0.2 s pause between intentions makes them appear one after another.
                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// 怪物行动
        /// </summary>
        /// <param name="T_Caster">行动角色</param>
        /// <returns></returns>
        public IEnumerator IE_DoMonsterAction(Transform T_Caster)
        {
            Monster monsterData = (Monster)T_Caster.GetComponent<CharacterInstance>().Me;
            foreach (Skill skill in monsterData.ThisTurnAction)
            {
                // A null entry ends all of this turn's remaining actions, not just this one.
                if (skill == null) break;
            
                if (skill.Caster == null)
                {
                    skill.Caster = monsterData;
                }

                // Locked skills need a live target within reach; unlocked ones cast at once using
                // their stored target.
                if (skill.bLockCharacter)
                {
                    //只在需要角色攻击等场合判定是否错失目标
                    if (skill.Target == null || skill.Target.GetInstanceTransform() == null || skill.Caster.GetDistance(skill.Target) > skill.Caster.B_Range+ skill.Caster.B_Move)
                    {
                        // Re-targets when the stored target is missing, its scene object is gone,
                        // or it is now farther than move plus range, the same reach GetTarget
                        // uses.
                        skill.GetTarget();
                    }

                    // Still no usable target: the monster runs BattleRules.MoveTo toward the
                    // transform GetNearestTarget returns, unless that character has buff 12 or 25.
                    // The yield break then skips every remaining skill this turn, including the
                    // intention reset at the end of the loop.
                    if (skill.Target == null || skill.Target.GetInstanceTransform() == null)
                    {
                        Transform T_Target = BattleRules.GetNearestTarget(T_Caster, TargetType.enemy);
                        Character target = T_Target != null ? T_Target.GetComponent<CharacterInstance>().Me : null;
                        if (T_Target != null && !target.HaveBuff(12) && !target.HaveBuff(25))
                        {
                            yield return StartCoroutine(BattleRules.INSTANCE.MoveTo(T_Caster, T_Target));

                            BattleRules.AfterEnemyActionBuffJudge(T_Caster);
                        }


                        yield break;
                    }


                    if (skill.Caster.GetDistance(skill.Target) <= skill.Caster.B_Range)
                    {
                        yield return StartCoroutine(IE_CastSkill(T_Caster, skill));

                    }
                    else
                    {
                        // Out of range but within reach: take the first empty grid, in hexGrids
                        // order, that is within B_Move of the start and within B_Range of the
                        // target, and cast only if the move brought the target into range.
                        // Example: move 2, range 1, target 3 away: a free grid 2 steps from the
                        // start and adjacent to the target qualifies.
                        HexGrid StartGrid = HexManager.INSTANCE.Find(skill.Caster.B_location);
                        foreach (HexGrid TargetGrid in HexManager.INSTANCE.hexGrids)
                        {
                            if (TargetGrid.T_Character == null && StartGrid.GetDistance(TargetGrid) <= skill.Caster.B_Move && TargetGrid.GetDistance(skill.Target.B_location) <= skill.Caster.B_Range)
                            {
                                yield return StartCoroutine(BattleRules.INSTANCE.Move(T_Caster, T_Caster,TargetGrid.location));
                                yield return new WaitForSeconds(0.3f);
                                break;
                            }
                        }
                        if (skill.Caster.GetDistance(skill.Target) <= skill.Caster.B_Range)
                            yield return StartCoroutine(IE_CastSkill(T_Caster, skill));
                    } }
                else
                {
                    yield return StartCoroutine(IE_CastSkill(T_Caster, skill));
                }
                // Enemy-action buff checks run once per executed skill, then the intention UI is
                // hidden after a 0.3 s pause.
                BattleRules.AfterEnemyActionBuffJudge(T_Caster);
                yield return new WaitForSeconds(0.3f);

                T_Caster.GetComponent<CharacterInstance>().SetIntentionUI(false);
            }


    
        }

        /// <summary>
        /// 施放技能
        /// </summary>
        /// <param name="T_Caster"></param>
        /// <param name="skill"></param>
        /// <returns></returns>
        private IEnumerator IE_CastSkill(Transform T_Caster, Skill skill)
        {
            //变成朝向目标
            List<HexGrid> TargetGridsList= GetSkillTargetsGrid(skill);

            // The target list is fixed here, before any effect runs, and reused for every
            // repetition.
            List<Transform> TargetCharacters = GetSkillTargetCharacters(skill, TargetGridsList);

       
                if (TargetCharacters.Count>0)
            {
                // Faces the first affected character, which comes from the earliest grid in the
                // list, the main target's grid when it is occupied by a matching character.
                T_Caster.GetComponent<CharacterInstance>().FaceTo(TargetCharacters[0]);
                yield return new WaitForSeconds(0.2f);
            }

            // Grids stay highlighted for the whole cast and are reset to Normal at the end.
            foreach (HexGrid G in TargetGridsList)
            { G.SetShowingType(HexGrid.ShowingType.Enemy_SkillTarget); }


            // The amount is computed once: flat Num plus whatever GetNumber derives from the
            // caster, Attribute and PercentageNum. Example: Num 5 and a GetNumber result of 3 give
            // 8 for every target and every repetition.
            int SkillNum = skill.Num + BattleRules.GetNumber(skill.Caster, skill.Attribute, skill.PercentageNum);

            // Inclusive bound: ExtraExecute 0 runs once, 2 runs three times.
            for (int i=0; i<= skill.ExtraExecute; i++)
            {
                // Animation per repetition: Armor shakes with 0, Idle plays none, every other type
                // shakes with 1.
                switch (skill.actionType) //先执行攻击动作
                {
                    case Skill.ActionType.Idle:
                        break;
                    case Skill.ActionType.Armor:
                        yield return StartCoroutine(T_Caster.GetComponent<CharacterInstance>().SetModelShake(0));
                        break;
                    default:
                        yield return StartCoroutine(T_Caster.GetComponent<CharacterInstance>().SetModelShake(1));
                        break;
                }
        
                foreach (Transform T_Character in TargetCharacters)
                {
                    switch (skill.actionType)
                    {
                        case Skill.ActionType.Damage:
                            // Numeric effects are skipped when the amount is 0 or negative.
                            if (SkillNum > 0)
                            {
                                BattleRules.DealDamageInNumber(T_Caster, T_Character, SkillNum);
                            }
                            break;
                        case Skill.ActionType.Armor:
                            if (SkillNum > 0)
                            {
                                BattleRules.DealArmorInNumber(T_Caster, T_Character, SkillNum);
                            }
                            break;
                        case Skill.ActionType.ExtraHp:
                            if (SkillNum > 0)
                            {
                                BattleRules.DealExtraHPInNumber(T_Caster, T_Character, SkillNum);
                            }
                            break;
                        case Skill.ActionType.Heal:
                            if (SkillNum > 0)
                            {
                                BattleRules.DealHealInNumber(T_Caster, T_Character, SkillNum);
                            }
                            break;
                        case Skill.ActionType.Buff:
                            BattleRules.DealBuff(T_Caster, T_Character, skill.BuffID, skill.BuffStack);
                            break;
                        case Skill.ActionType.AddAttribute:
                            // AddAttribute passes the flat Num, not the combined amount.
                            BattleRules.AddAttribute(T_Caster, T_Character, skill.Attribute, skill.Num,false);
                            break;
                        case Skill.ActionType.Draw:
                            BattleRules.DrawCards(T_Character, skill.Num);
                            break;
                        case Skill.ActionType.GetCards:
                            // Any non-empty OtherInfo marks the fetched cards as updated; its
                            // content is not read.
                            bool updated = false;
                            if (!string.IsNullOrEmpty(skill.OtherInfo))
                            {
                                updated = true;
                            }
                            BattleRules.GetCards(T_Character, skill.Num, updated);

                            break;
                        case Skill.ActionType.Summon:
                            BattleRules.Summon(T_Caster,T_Character, skill.Num);
                            break;
                        case Skill.ActionType.Idle:

                            break;
                        default:

                            break;
                    }


             

                    //施加BUFF
                    if(skill.actionType != Skill.ActionType.Buff && skill.BuffID > 0)
                    {
                        // A positive BuffID on a non-Buff skill adds that buff on top of the main
                        // effect, per target and per repetition; Buff skills have already applied
                        // it in the switch.
                        BattleRules.DealBuff(T_Caster, T_Character, skill.BuffID, skill.BuffStack);
                    }

               
                }
            }
            // A short pause keeps the highlight visible before the grids are reset.
            yield return new WaitForSeconds(0.3f);
       

            foreach (HexGrid G in TargetGridsList)
            { G.SetShowingType(HexGrid.ShowingType.Normal); }

        }

        /// <summary>
        /// 获取攻击格子群体
        /// </summary>
        /// <param name="skill"></param>
        /// <returns></returns>
        private List<HexGrid> GetSkillTargetsGrid(Skill skill)
        {
            List<HexGrid> TargetGridsList = new List<HexGrid>();

            // The cast requires the caster to be a Monster, and Target must be set because its
            // location anchors every grid.
            Monster Caster = (Monster)skill.Caster;

            HexGrid TargetGrid = HexManager.INSTANCE.Find(skill.Target.B_location);
            if (TargetGrid != null)
            {
                TargetGridsList.Add(TargetGrid);
            }

            // TargetLocations are offsets resolved from the target grid using the caster-to-target
            // direction, so the pattern turns with the caster's facing; offsets that resolve to
            // null are dropped.
            Direction TargetFaceTo = Caster.GetDirection(skill.Target);

            //选择Location中的目标
            foreach (Location location in skill.TargetLocations)
            {
                HexGrid G = TargetGrid.GetWorldHexGrid(TargetFaceTo, location);
                if(G!= null)
                {
                    TargetGridsList.Add(G);
                }
           
            }

            return TargetGridsList;
        }

        /// <summary>
        /// 获取技能作用目标群体
        /// </summary>
        /// <param name="skill"></param>
        /// <param name="TargetGridsList"></param>
        /// <returns></returns>
        private List<Transform> GetSkillTargetCharacters(Skill skill,List<HexGrid> TargetGridsList)
        {
            List<Transform> TargetCharacters = new List<Transform>();

            foreach (HexGrid TargetGrid in TargetGridsList)
            {
                // Empty grids add nothing; occupants are filtered by camp relative to the caster,
                // and self keeps only the caster itself.
                if (TargetGrid.T_Character != null)
                {
                    Character Target = TargetGrid.T_Character.GetComponent<CharacterInstance>().Me;
                    switch (skill.targetType)
                    {
                        case TargetType.ally:
                            if (Target.Chara_Camp == skill.Caster.Chara_Camp)
                            {
                                TargetCharacters.Add(TargetGrid.T_Character);
                            }
                            break;
                        case TargetType.enemy:
                            if (Target.Chara_Camp != skill.Caster.Chara_Camp)
                            {
                                TargetCharacters.Add(TargetGrid.T_Character);
                            }
                            break;
                        case TargetType.characters:
                            TargetCharacters.Add(TargetGrid.T_Character);
                            break;
                        case TargetType.self:
                            if (Target == skill.Caster)
                            {
                                TargetCharacters.Add(TargetGrid.T_Character);
                            }
                            break;
                        default:

                            break;
                    }
                }
            }
            return TargetCharacters;
        }
    }
}
