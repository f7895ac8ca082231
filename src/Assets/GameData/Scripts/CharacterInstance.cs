/*
 * Runs one battlefield character's scene object. On Start it spawns the model from Resources and
 * merges its skinned meshes into a MeshCollider used for clicks and sizing. One frame later it
 * copies base stats into battle stats and sets up the health bar. Each Update keeps the
 * screen-space health bar and name label over the character. Other code calls the Set...UI methods
 * after stats change, starts the number, shake and death coroutines, and drives facing and
 * highlight during turns. SetCharacter must run before Start, because every step reads Me.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameData
{

    public class CharacterInstance : MonoBehaviour
    {
        /// <summary>
        /// Battle data this object displays and changes; assigned through SetCharacter before
        /// Start, and it must be set by then because Start reads its Name, ModelID and Chara_Type.
        /// </summary>
        public Character Me;
        /// <summary>
        /// Set in Start only when Me is a monster; it stays null for heroes, and ShowSkillTargets
        /// returns at once in that case.
        /// </summary>
        Monster monsterData;

        public Slider HP_Bar;
        public Text MyName;
        public Image Img_Armor;
        public Image Img_ExtraHP;
        public Image Img_ArmorGround;
        public Image Img_ExtraHPGround;
        public Image BuffIcon;
        public Image DebuffIcon;
        public GameObject CharacterModel;
        /// <summary>
        /// Height of the merged model mesh, plus the first child's local y unless that child's name
        /// starts with "01"; MatchingUILocation uses it to raise the name label.
        /// </summary>
        public float Y_Offset;
        /// <summary>
        /// Half the merged mesh width, filled in by ShowCharacterModel.
        /// </summary>
        public float X_Offset;
        public int ActOrder = 0;
        public bool bShowIntention = false;
        /// <summary>
        /// Set only for heroes in IE_Die: a hero stays in the scene in a downed pose, while a
        /// monster's object is destroyed.
        /// </summary>
        public bool bDead = false;
        public Transform AT_Icon;

        /// <summary>
        /// Last highlight mode sent to SetModelHighlight (0 off, 1 constant, 2 pulsing); a repeated
        /// request for the same mode returns before touching the Highlighter.
        /// </summary>
        public int ModelHightLightType = 0;

        public void Start()
        {
            transform.name = Me.Name;
            ShowCharacterModel();
            // Both coroutines first yield one frame, so stat setup and bar colouring happen after
            // the first frame, while the model is already built synchronously above. monsterData
            // is assigned after they start, but before their first line runs.
            StartCoroutine(SetCharacterData());
            StartCoroutine(ShowCharacterUI());
            if (Me.Chara_Type == Chara_Type.Monsters)
            {
                monsterData = (Monster)Me;
            }
        }

        public void Update()
        {
            MatchingUILocation();

            // Looked up by path every frame. The marker shows while the character holds any
            // B_TiggerCards and hides when the list is empty.
            Transform Herointention = transform.Find("Canvas/Name/HeroIntention");
            if (Me.B_TiggerCards.Count > 0)
            {
                Herointention.gameObject.SetActive(true);
            }
            else
            {
                Herointention.gameObject.SetActive(false);
            }
        }
        private void ShowCharacterModel()
        {
            // The prefab is loaded by ModelID from Resources/Model/Characters and parented under
            // this object. It is merged and turned before the bounds are read, so the offsets come
            // from the combined mesh.
            CharacterModel = Instantiate(Resources.Load("Model/Characters/" + Me.ModelID.ToString()), transform) as GameObject;
            CharacterModel.name = "Model";
            CombineMesh(CharacterModel);
            SetModelDirection();
            // The merged mesh sits in this object's local space, so its bounds give the model's
            // height and width; for example, bounds of 1.8 by 0.8 give Y_Offset 1.8 and X_Offset
            // 0.4.
            Y_Offset = CharacterModel.GetComponent<MeshCollider>().sharedMesh.bounds.size.y;
            X_Offset = CharacterModel.GetComponent<MeshCollider>().sharedMesh.bounds.size.x / 2;
            // Raises the character 0.1 above where it was placed; this runs once per spawn.
            transform.localPosition += new Vector3(0, 0.1f, 0);
            if (!CharacterModel.transform.GetChild(0).name.StartsWith("01"))
            {
                Y_Offset += CharacterModel.transform.GetChild(0).localPosition.y;
            }
        }

        /// <summary>
        /// Bakes every SkinnedMeshRenderer under the prefab into one static mesh and adds it as a
        /// MeshCollider, which gives clicks a surface and gives ShowCharacterModel its size. It
        /// also adds a MeshRenderer to the prefab root.
        /// </summary>
        void CombineMesh(GameObject Prefab)
        {
            SkinnedMeshRenderer[] meshRenderers = Prefab.GetComponentsInChildren<SkinnedMeshRenderer>();

            CombineInstance[] combine = new CombineInstance[meshRenderers.Length];
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                SkinnedMeshRenderer smr = meshRenderers[i].GetComponent<SkinnedMeshRenderer>();
                // Reading .material gives each renderer its own material instance, so setting
                // _Glow here affects only this character.
                smr.material.SetFloat("_Glow", 1f);
                combine[i].mesh = meshRenderers[i].sharedMesh;
                // Each part's matrix runs from its local space to world and then into this
                // CharacterInstance's local space, not the prefab's, so the combined bounds are
                // measured relative to the character root.
                combine[i].transform = transform.worldToLocalMatrix * meshRenderers[i].transform.localToWorldMatrix;
            }
            var mesh = new Mesh();
            // CombineMeshes uses its default of merging submeshes into one, which is all a
            // collider needs.
            mesh.CombineMeshes(combine);
            Prefab.AddComponent<MeshCollider>().sharedMesh = mesh;
            Prefab.AddComponent<MeshRenderer>();
        }

        IEnumerator SetCharacterData()
        {
            yield return 0;
            if (Me.Chara_Type == Chara_Type.Monsters)
            {
                // Monsters get about ±10% random spread on Speed and Health; for Speed 50 the
                // offset lies between -5 and 5. Current HP is then reset to the new Health, so a
                // monster always starts at full health.
                Me.Speed += Random.Range(-Me.Speed / 10, Me.Speed / 10);
                Me.Health += Random.Range(-Me.Health / 10, Me.Health / 10);
                Me.B_CurrentHP = Me.Health;
            }
            // Battle copies (B_) start equal to the base stats; battle effects are meant to change
            // the copies, leaving the originals as the reference.
            Me.B_Faith = Me.Faith;
            Me.B_Range = Me.Range;
            Me.B_Speed = Me.Speed;
            Me.B_Strength = Me.Strength;
            Me.B_Volition = Me.Volition;
            Me.B_Wisdom = Me.Wisdom;
            Me.B_Move = Me.Move;

            // BattleManager is notified only after the stats are copied, so it sees final battle
            // values; outside a battle scene with no manager, this step is skipped.
            if (BattleManager.INSTANCE != null)
            {
                BattleManager.INSTANCE.OnCharacterBorn(transform);
            }
        }

        IEnumerator ShowCharacterUI()
        {
            yield return 0;
            // The fill Image and its Outline are taken from the slider's "Fill Area/Fill" child.
            // Heroes change only the fill colour, while other characters also get a new outline
            // colour.
            Image HP_Bar_Color = HP_Bar.transform.Find("Fill Area/Fill").GetComponent<Image>();
            Outline HP_FillOutline_Color = HP_Bar.transform.Find("Fill Area/Fill").GetComponent<Outline>();
            if (Me.Chara_Type == Chara_Type.Heros)
            {
                HP_Bar_Color.color = new Color32(197, 224, 180, 255);
            }
            else
            {
                HP_FillOutline_Color.effectColor = new Color32(120, 0, 0, 255);
                HP_Bar_Color.color = new Color32(204, 78, 63, 255);
            }
            // The name label is left empty and never filled here, so only its position and scale
            // are kept up to date.
            MyName.text = string.Empty;
            Text HPText = HP_Bar.GetComponentInChildren<Text>();
            HPText.text = Me.B_CurrentHP.ToString() + "/" + Me.Health.ToString();
            SetHealthBarUI();
        }

        /// <summary>
        /// Starts the character at column fomation in row 1 of the hex grid; the location is
        /// written into the same Character object the caller passed in.
        /// </summary>
        public void SetCharacter(Character A)
        {
            Me = A;
            Me.B_location.x = A.fomation;
            Me.B_location.y = 1;
        }

        public void SetSelectedFrame()
        {
            // Creates an empty object under this character's Canvas. This local variable hides the
            // CharacterModel field, so the field is left unchanged.
            GameObject CharacterModel = new GameObject();
            CharacterModel.transform.parent = transform.Find("Canvas");
        }

        /// <summary>
        /// Finds both characters' hex cells through HexManager from their B_location values. It
        /// then turns toward whatever direction the self cell reports for the target cell.
        /// </summary>
        public void FaceTo(Transform T_target)
        {
            Character C_target = T_target.GetComponent<CharacterInstance>().Me;
            HexGrid G_selfGrid = HexManager.INSTANCE.Find(Me.B_location);
            HexGrid G_targetGrid = HexManager.INSTANCE.Find(C_target.B_location);
            TurnTo(G_selfGrid.GetDirection(G_targetGrid));
        }

        /// <summary>
        /// Only the Left and Right facings are tested, and only on x. Facing Left, a target at x 3
        /// counts as faced by a character at x 2 (3 &gt;= 2), and equal x also counts. Any other
        /// facing returns false.
        /// </summary>
        public bool IsFaceTo(Transform T_target)
        {
            Character C_target = T_target.GetComponent<CharacterInstance>().Me;
            if (Me.B_FaceDirection == Direction.Left)
            {
                if (C_target.B_location.x >= Me.B_location.x)
                    return true;
            }
            else if (Me.B_FaceDirection == Direction.Right)
            {
                if (C_target.B_location.x <= Me.B_location.x)
                    return true;
            }
            return false;
        }

        public void TurnTo(Direction TurnDirection)
        {
            // The facing is stored before the model turns, so later IsFaceTo checks and the next
            // SetModelDirection agree.
            Me.B_FaceDirection = TurnDirection;
            SetModelDirection();
        }

        public void SetModelDirection()
        {
            // Each of the six hex directions maps to a fixed local yaw on the model. Any other
            // value leaves the current rotation as it is.
            switch (Me.B_FaceDirection)
            {
                case Direction.Left:
                    CharacterModel.transform.localEulerAngles = new Vector3(0, 30, 0);
                    break;
                case Direction.LeftDown:
                    CharacterModel.transform.localEulerAngles = new Vector3(0, 330, 0);
                    break;
                case Direction.LeftUp:
                    CharacterModel.transform.localEulerAngles = new Vector3(0, 90, 0);
                    break;
                case Direction.Right:
                    CharacterModel.transform.localEulerAngles = new Vector3(0, 270, 0);
                    break;

                case Direction.RightUp:
                    CharacterModel.transform.localEulerAngles = new Vector3(0, 210, 0);
                    break;

                case Direction.RightDown:
                    CharacterModel.transform.localEulerAngles = new Vector3(0, 300, 0);
                    break;
                default:break;
            }
        }

        public void MatchingUILocation()
        {
            //生命条坐标修正
            float HealthBarYOffset = 0.4f;
            // The name label's world height is Y_Offset + 0.2 above the root: the HP point sits
            // 0.4 below the root, and the label adds back 0.4 + Y_Offset + 0.2.
            float NameYOffset = Y_Offset + 0.2f;
            Vector3 Loc_HP_Bar = new Vector3(transform.position.x, transform.position.y - HealthBarYOffset, transform.position.z);
            // The bar is a screen-space UI element, so the world point is turned into pixel
            // coordinates every frame and follows both camera movement and character movement.
            HP_Bar.transform.position = Camera.main.WorldToScreenPoint(Loc_HP_Bar);
            Vector3 Loc_NameBar = Loc_HP_Bar + new Vector3(0, HealthBarYOffset + NameYOffset, 0);
            MyName.transform.position = Camera.main.WorldToScreenPoint(Loc_NameBar);
            //Bar大小修正
            Camera mainCamera = Camera.main;
            if (mainCamera.transform.GetComponent<CameraController>() != null)
            {
                // The scale is the camera's starting FOV over its current FOV. With InitialFov 60
                // and fieldOfView 30 it is 2, so the UI grows when the camera zooms in. Without a
                // CameraController the scale is left unchanged.
                float scale = mainCamera.transform.GetComponent<CameraController>().InitialFov / mainCamera.fieldOfView;
                HP_Bar.transform.localScale = new Vector3(scale, scale, scale);
                MyName.transform.localScale = new Vector3(scale, scale, scale);
            }
        }

        //显示数据
        public void SetArmorUI()
        {
            // Zero or negative armour hides both armour images.
            bool judge = Me.B_Armor > 0 ? true : false;
            Img_Armor.gameObject.SetActive(judge);
            Img_ArmorGround.gameObject.SetActive(judge);
            if (judge)
            {
                // Armour and extra-HP badges share one slot: with both shown they stack at y = 12
                // and y = -12, and with one shown it sits at 0. This depends on the extra-HP
                // image's active state, so the layout is right once both setters have run for the
                // current values.
                if (Img_ExtraHP.gameObject.activeSelf)
                {
                    Img_ExtraHP.rectTransform.anchoredPosition = new Vector2(0, -12);
                    Img_Armor.rectTransform.anchoredPosition = new Vector2(0, 12);
                }
                else
                {
                    Img_Armor.rectTransform.anchoredPosition = new Vector2(0, 0);
                }
                Img_Armor.GetComponentInChildren<Text>().text = Me.B_Armor.ToString();
            } else
            {
                // With armour hidden, the extra-HP badge moves back to the centre of the slot.
                Img_ExtraHP.rectTransform.anchoredPosition = new Vector2(0, 0);
            }
        }

        public void SetExtraHPUI()
        {
            // Mirrors SetArmorUI for extra HP: zero or negative hides it, and the placement checks
            // whether the armour badge is active.
            bool judge = Me.B_ExtraHP > 0 ? true : false;
            Img_ExtraHP.gameObject.SetActive(judge);
            Img_ExtraHPGround.gameObject.SetActive(judge);
            if (judge)
            {
                if (Img_Armor.gameObject.activeSelf)
                {
                    Img_ExtraHP.rectTransform.anchoredPosition = new Vector2(0, -12);
                    Img_Armor.rectTransform.anchoredPosition = new Vector2(0, 12);
                }
                else
                {
                    Img_ExtraHP.rectTransform.anchoredPosition = new Vector2(0, 0);
                }
                Img_ExtraHP.GetComponentInChildren<Text>().text = Me.B_ExtraHP.ToString();
            }else
            {
                Img_Armor.rectTransform.anchoredPosition = new Vector2(0, 0);
            }
        }

        public void SetHealthBarUI()
        {
            // The float cast avoids integer division, so 30 current of 40 max gives a slider value
            // of 0.75 rather than 0.
            HP_Bar.value = (float)Me.B_CurrentHP / Me.Health;
            // Uses the same "current/max" form as ShowCharacterUI, e.g. "30/40".
            HP_Bar.GetComponentInChildren<Text>().text = Me.B_CurrentHP.ToString() + "/" + Me.Health.ToString();
        }

        public void SetEnergeUI()
        {
            // Writes this character's current and maximum energy, such as "2/3", into the Mana
            // text on the Canvas path given here rather than on this character's own canvas.
            Transform Mana = transform.Find("/Canvas/Mana/Text");
            Mana.GetComponent<Text>().text = Me.B_Energy.ToString() + "/" + Me.Energy.ToString();
        }

        public void SetBuffUI()
        {
            bool bHaveDebuff = false;
            bool bHaveBuff = false;
            // Black buff cards count as debuffs and White ones as buffs; other colours change
            // neither flag, so both icons, one or none may show.
            foreach (var item in Me.BuffList)
            {
                if (item.BuffCard.Card_Color == Clique_Color.Black)
                    bHaveDebuff = true;
                else if (item.BuffCard.Card_Color == Clique_Color.White)
                    bHaveBuff = true;
            }
            BuffIcon.gameObject.SetActive(bHaveBuff);
            DebuffIcon.gameObject.SetActive(bHaveDebuff);
        }

        /// <summary>
        /// Num伤害值，ColorType显示类型:默认0造成伤害，1承受伤害
        /// </summary>
        /// <param name="Num"></param>
        /// <param name="ColorType"></param>
        public IEnumerator SetDamageNumber(int Num, int ColorType = 0)
        {
            Color32 HurtColor = new Color32(167, 56, 45, 255);
            Color32 HurtOutLine = new Color32(75, 0, 0, 255);
            Color32 DamageColor = Color.white;
            Color32 DamageOutLine = new Color32(64, 64, 64, 255);
            // The number is spawned under this character's name object and moved in its local
            // space, so it follows the character.
            GameObject G_DamageNumber = Instantiate(Resources.Load("Prefabs/CharacterInstance/DamageNumber"), transform.Find("Canvas/Name")) as GameObject;
            Transform DamageNumber = G_DamageNumber.transform;
            // Only positive values get a "+". Negative numbers already carry their minus sign, and
            // zero is shown as "0".
            if (Num > 0)
            {
                DamageNumber.GetComponentInChildren<Text>().text = "+" + Num.ToString();
            }
            else
            {
                DamageNumber.GetComponentInChildren<Text>().text = Num.ToString();
            }
            if (ColorType == 0)
            {
                DamageNumber.GetComponentInChildren<Text>().color = DamageColor;
                DamageNumber.GetComponentInChildren<Outline>().effectColor = DamageOutLine;
            }
            else
            {
                DamageNumber.GetComponentInChildren<Text>().color = HurtColor;
                DamageNumber.GetComponentInChildren<Outline>().effectColor = HurtOutLine;
            }
            int Inifontsize = 14;
            int Maxfontsize = 22;
            float IniOffset = 15;
            float MaxOffset = 40;
            float WaitTime = 0.5f;
            // The frame count is WaitTime divided by the current frame time, read again on each
            // pass. At 60 fps (deltaTime about 0.0167), 0.5 s gives about 30 frames. At i = 15 the
            // font size is 14 + floor(8 * 15 / 30) = 18 and the height is 15 + floor(25 * 15 / 30)
            // = 27.
            for (int i = 0; i < (WaitTime / Time.deltaTime); i++)
            {
                DamageNumber.GetComponentInChildren<Text>().fontSize = Inifontsize + Mathf.FloorToInt((Maxfontsize - Inifontsize) * i / (WaitTime / Time.deltaTime));
                float Y_offset = IniOffset + Mathf.FloorToInt((MaxOffset - IniOffset) * i / (WaitTime / Time.deltaTime));
                DamageNumber.localPosition = new Vector3(0, Y_offset);
                yield return 0;
            }
            WaitTime = 0.4f;
            for (int i = 0; i < (WaitTime / Time.deltaTime); i++)
            {
                // Fade step per frame: over 0.4 s at 60 fps there are about 24 frames, and 255 /
                // 24 is cast to 10. Each frame lowers the text and outline alpha by 10/255, and
                // the object is destroyed after the loop.
                byte alpha = (byte)(255 / (WaitTime / Time.deltaTime));
                Text text = DamageNumber.GetComponentInChildren<Text>();
                text.color = text.color - new Color32(0, 0, 0, alpha);
                Outline outLine = DamageNumber.GetComponentInChildren<Outline>();
                outLine.effectColor = outLine.effectColor - new Color32(0, 0, 0, alpha);
                yield return 0;
            }
            Destroy(G_DamageNumber);
        }

        /// <summary>
        /// Direction:0:上下震动角色，1：左右震动
        /// </summary>
        /// <param name="Direction"></param>
        /// <returns></returns>
        public IEnumerator SetModelShake(int Direction = 0)
        {
            // Direction 0 moves the model up and back, 1 left and back, and -1 right and back at
            // half distance and half time. At 60 fps, 0.1 s is about 6 steps of 0.05; for -1 it is
            // about 3 steps of 0.05, for a total of 0.15.
            float Offset = 0.3f;
            float WaitTime = 0.1f;
            if (Direction == -1)
            {
                Offset /= 2;
                WaitTime /= 2;
            }
            Transform Model = transform.Find("Model");
            for (int i = 0; i < (WaitTime / Time.deltaTime); i++)
            {
                switch (Direction)
                {
                    case 0:
                        // Translate works in the model's own space by default, so "left" and
                        // "right" follow the model's current yaw.
                        Model.Translate(new Vector3(0, Offset / (WaitTime / Time.deltaTime), 0));
                        break;
                    case 1://正着的左边
                        Model.Translate(new Vector3(-Offset / (WaitTime / Time.deltaTime), 0, 0));
                        break;
                    case -1://正着的右边
                        Model.Translate(new Vector3(Offset / (WaitTime / Time.deltaTime), 0, 0));
                        break;
                    default: break;
                }
                yield return 0;
            }
            // The return phase uses the same duration as the outward phase, and Offset keeps its
            // halved value for -1, so each return step cancels an outward step.
            WaitTime = 0.1f;
            if (Direction == -1)
            {
                WaitTime /= 2;
            }
            for (int i = 0; i < (WaitTime / Time.deltaTime); i++)
            {
                switch (Direction)
                {
                    case 0:
                        Model.Translate(new Vector3(0, -Offset / (WaitTime / Time.deltaTime), 0));
                        break;
                    case 1:
                        Model.Translate(new Vector3(Offset / (WaitTime / Time.deltaTime), 0, 0));
                        break;
                    case -1:
                        Model.Translate(new Vector3(-Offset / (WaitTime / Time.deltaTime), 0, 0));
                        break;
                    default: break;
                }
                yield return 0;
            }
            // Resetting to the local origin removes any leftover when the frame time changes
            // between the two phases.
            Model.localPosition = new Vector3(0, 0, 0);
        }

        public void SetIntentionUI(bool enable, int SkillIndex = 0, bool bDescribe = false)
        {
            // Reads the character as a Monster; this local Me hides the field, and this.Me is used
            // where the Character fields are needed. When no next skill is set, the panel is shown
            // but nothing in it is updated.
            Monster Me = (Monster)this.Me;
            Transform HP_BarTF = transform.Find("Canvas/HP_Bar/IntentionPanel");
            HP_BarTF.gameObject.SetActive(enable);
            if (enable)
            {
                if (Me == null||Me.NextSkill==null)
                {
                    return;
                }//避免死去角色的报错

                // SkillIndex picks the action from the monster's ThisTurnAction list for this
                // turn, with 0 as the default.
                Skill Skill = Me.ThisTurnAction[SkillIndex];
                Transform Intention = HP_BarTF.Find("IntentionPanel");
                Image IntentionIcon1 = Intention.Find("IntentionIcon1").GetComponent<Image>();
                Image IntentionIcon2 = Intention.Find("IntentionIcon2").GetComponent<Image>();
                Text IntentionText = Intention.GetComponentInChildren<Text>();
                // The icon's rotation is reset before any flip below, so repeated calls do not
                // stack the 180° turns.
                IntentionIcon2.transform.localEulerAngles = new Vector3(0, 0, 0);

                // The shown value is the skill's base number plus an amount BattleRules takes from
                // this character's stat named by Skill.Attribute and Skill.PercentageNum. Its sign
                // is dropped for display, so -6 shows as "6". With ExtraExecute 2 the text becomes
                // "(6)×3".
                int num = Skill.Num + BattleRules.GetNumber(this.Me, Skill.Attribute, Skill.PercentageNum);
                IntentionText.text = "";
                if (num != 0)
                {
                    IntentionText.text = Mathf.Abs(num).ToString();
                    if (Skill.ExtraExecute > 0)
                    {
                        IntentionText.text = "(" + IntentionText.text + ")×" + (Skill.ExtraExecute + 1);
                    }
                }
                switch (Skill.actionType)
                {
                    case Skill.ActionType.Damage:
                        IntentionIcon2.sprite = Resources.Load<Sprite>("Image/UI_Image/IntentionIcon/Attack");
                        break;
                    case Skill.ActionType.Armor:
                        IntentionIcon2.sprite = Resources.Load<Sprite>("Image/UI_Image/Armor");
                        break;
                    case Skill.ActionType.Buff:
                        // For Buff actions the icon depends on the buff card's colour: Black cards
                        // get the debuff-dealing icon, and any other colour gets the buff-dealing
                        // one.
                        Card C_Buff = StaticData.GetCard(BattleManager.INSTANCE.AllCards, Skill.BuffID, false);
                        if (C_Buff.Card_Color == Clique_Color.Black)
                        {
                            IntentionIcon2.sprite = Resources.Load<Sprite>("Image/UI_Image/IntentionIcon/DealDebuff");
                        }
                        else
                        {
                            IntentionIcon2.sprite = Resources.Load<Sprite>("Image/UI_Image/IntentionIcon/DealBuff");
                        }
                        break;
                    case Skill.ActionType.AddAttribute:
                        IntentionIcon2.sprite = Resources.Load<Sprite>("Image/UI_Image/IntentionIcon/DealBuff");
                        break;
                    case Skill.ActionType.ExtraHp:
                        IntentionIcon2.sprite = Resources.Load<Sprite>("Image/UI_Image/ExtraHp");
                        break;
                    case Skill.ActionType.Move:
                        IntentionIcon2.sprite = Resources.Load<Sprite>("Image/UI_Image/IntentionIcon/MoveLeft");
                        // The move arrow sprite points left. It is turned 180° when the move
                        // number is positive while facing Right, or negative while facing Left.
                        if ((num > 0 && this.Me.B_FaceDirection == Direction.Right)
                            || (num < 0 && this.Me.B_FaceDirection == Direction.Left))
                        {
                            IntentionIcon2.transform.Rotate(0, 180, 0);
                        }
                        break;
                    case Skill.ActionType.Idle:
                        IntentionIcon2.sprite = Resources.Load<Sprite>("Image/UI_Image/IntentionIcon/Idle");
                        break;
                    case Skill.ActionType.Prepare:
                        IntentionIcon2.sprite = Resources.Load<Sprite>("Image/UI_Image/IntentionIcon/Prepare");
                        break;
                    case Skill.ActionType.MovingAttack:
                        IntentionIcon2.sprite = Resources.Load<Sprite>("Image/UI_Image/IntentionIcon/MovingAttack");
                        if ((num > 0 && this.Me.B_FaceDirection == Direction.Right)
                            || (num < 0 && this.Me.B_FaceDirection == Direction.Left))
                        {
                            IntentionIcon2.transform.Rotate(0, 180, 0);
                        }
                        break;
                    default:
                        break;
                }

                // When a non-buff skill also applies a buff card, the second icon appears and
                // shows whether that card is a debuff (Black) or a buff.
                if (Skill.BuffID > 0 && Skill.actionType != Skill.ActionType.Buff)
                {
                    IntentionIcon1.enabled = true;
                    Card C_Buff = StaticData.GetCard(BattleManager.INSTANCE.AllCards, Skill.BuffID, false);
                    if (C_Buff.Card_Color == Clique_Color.Black)
                    {
                        IntentionIcon1.sprite = Resources.Load<Sprite>("Image/UI_Image/IntentionIcon/Debuff");
                    }
                    else
                    {
                        IntentionIcon1.sprite = Resources.Load<Sprite>("Image/UI_Image/IntentionIcon/Buff");
                    }
                }
                else
                {
                    IntentionIcon1.enabled = false;
                }

                //显示描述
                transform.Find("Canvas").GetComponent<Canvas>().sortingOrder = bDescribe == true ? 1 : 0;
                Intention.Find("Describe").gameObject.SetActive(bDescribe);
                if (Intention.Find("Describe").gameObject.activeSelf == false)
                    return;

                // The description is built after the number text has been written above, because
                // SetSkillDescription reads the number back from the panel.
                SetSkillDescription(Skill);
            }
        }

        /// <summary>
        /// Builds a one-line Chinese sentence from the skill's selection method, target type and
        /// action type. The number comes from the first Text found under the intention panel, and
        /// extra notes are added for side buffs and repeats.
        /// </summary>
        void SetSkillDescription(Skill skill)
        {
            Transform Intention = transform.Find("Canvas/HP_Bar/IntentionPanel/IntentionPanel");
            Text Describe = Intention.Find("Describe").GetComponentInChildren<Text>();
            Text number = Intention.GetComponentInChildren<Text>();
            Describe.text = Me.Name + "将对攻击范围内";
            switch (skill.selectMethod)
            {
                case Skill.SelectMethod.Random:
                    Describe.text += "随机"; break;
                case Skill.SelectMethod.Farest:
                    Describe.text += "最远的"; break;
                case Skill.SelectMethod.Nearest:
                    Describe.text += "最近的"; break;
                case Skill.SelectMethod.HighestHP:
                    Describe.text += "最高血量的"; break;
                case Skill.SelectMethod.LowestHP:
                    Describe.text += "最低血量的"; break;
                default:
                    break;
            }
            switch (skill.targetType)
            {
                case TargetType.ally:
                    Describe.text += "友方"; break;
                case TargetType.enemy:
                    Describe.text += "敌方"; break;
                case TargetType.characters:
                    Describe.text += "任意角色"; break;
                case TargetType.self:
                    // A self-target replaces the whole prefix, so any selection-method word added
                    // just before it is dropped.
                    Describe.text = Me.Name + "将对自己"; break;
                default:
                    break;
            }
            switch (skill.actionType)
            {
                case Skill.ActionType.Buff:
                case Skill.ActionType.AddAttribute:
                    Describe.text += "施加一个状态效果。"; break;
                case Skill.ActionType.Damage:
                    Describe.text += "造成" + number.text + "点伤害"; break;
                case Skill.ActionType.Armor:
                    Describe.text += "给予" + number.text + "点护甲"; break;
                case Skill.ActionType.Heal:
                    Describe.text += "给予" + number.text + "点治疗效果"; break;
                // Any action type not listed here, such as Move or Idle, replaces the whole
                // sentence with the placeholder text.
                default:
                    Describe.text = "？？？"; break;
            }
            if (skill.actionType != Skill.ActionType.Buff && skill.actionType != Skill.ActionType.AddAttribute)
            {
                if (skill.BuffID != 0)
                {
                    Describe.text += "，并施加一个状态效果";
                }
            }
            // ExtraExecute counts extra runs, so 2 adds a note that the effect runs 3 times.
            if (skill.ExtraExecute > 0)
            {
                Describe.text += "（此效果执行" + (skill.ExtraExecute + 1) + "遍）";
            }
        }

        public void ShowSkillTargets(bool enable)
        {
            if (monsterData == null)
                return;
        }
        public void ShowCharacterRange(bool enable)
        {

        }

        public void OnClick_Character()
        {
            // Clicks do nothing outside the "HexBattle" scene or while BattleManager does not
            // allow character selection.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "HexBattle")
            {
                return;
            }
            if (BattleManager.INSTANCE.bCanSelectCharacter)
            {
                SelectedCharacter(true);
            }
        }

        public void SetModelHighlight(int Type)
        {
            // The new mode is cached before the Highlighter is touched; a mode equal to the cached
            // one returns at once.
            if (ModelHightLightType == Type)
            {
                return;
            }
            else
            {
                ModelHightLightType = Type;
            }
            // The Highlighter sits on the "Model" child and is added the first time a highlight is
            // requested.
            HighlightingSystem.Highlighter highLighter = transform.Find("Model").gameObject.GetComponent<HighlightingSystem.Highlighter>();
            if (highLighter == null)
            {
                highLighter = transform.Find("Model").gameObject.AddComponent<HighlightingSystem.Highlighter>();
            }
            switch (Type)
            {
                case 1:
                    highLighter.constant = true;
                    // Only enemies get a custom constant colour here; other camps keep whatever
                    // constantColor the Highlighter already has.
                    if (Me.Chara_Camp == Chara_Camp.Enermy)
                    {
                        highLighter.constantColor = new Color32(165, 0, 0, 255);
                    }
                    break;
                case 0:
                    if (highLighter != null)
                    {
                        highLighter.constant = false;
                        highLighter.tween = false;
                    }
                    break;
                // 闪烁
                case 2:
                    highLighter.tween = true;
                    highLighter.tweenDuration = 0.6f;
                    // Both gradient keys sit at time 0.3, so the 0.6 s tween switches sharply
                    // between alpha 0 and 255 instead of fading gradually.
                    highLighter.tweenGradient.colorKeys = new GradientColorKey[]{
                        new GradientColorKey(new Color32(85,2,2,0),0.3f),
                        new GradientColorKey(new Color32(85,2,2,255),0.3f)
                    };
                    break;
                default:
                    break;
            }
        }

        public void SelectedCharacter(bool Judge)
        {
            if (Judge)
            {
                SetModelHighlight(1);
                // Selecting one character clears the highlight on every other entry in
                // T_CharaList. Those calls take the false branch, so the recursion goes only one
                // level deep.
                foreach (Transform item in BattleManager.INSTANCE.T_CharaList)
                {
                    if (item != transform)
                        item.GetComponent<CharacterInstance>().SelectedCharacter(false);
                }
            }
            else
            {
                SetModelHighlight(0);
            }
            ShowSkillTargets(Judge);
            ShowCharacterRange(Judge);
        }

        public void Die()
        {
            StartCoroutine(IE_Die());
        }

        private IEnumerator IE_Die()
        {
            // A hero is flipped 180° on z and marked bDead but stays in the scene; a monster is
            // destroyed after half a second.
            if (Me.Chara_Type == Chara_Type.Heros)
            {
                CharacterModel.transform.localEulerAngles += new Vector3(0, 0, 180);
                bDead = true;
                yield return new WaitForSeconds(0.5f);
                Debug.Log(Me.Name + "进入重伤状态");
            }
            else
            {
                Debug.Log(Me.Name + "死亡");
                yield return new WaitForSeconds(0.5f);
                // Destroy takes effect at the end of the frame, so transform is still valid when
                // BattleManager is notified on the next line.
                Destroy(gameObject);
            }
            // Runs for heroes and monsters alike, about 0.5 s after Die is called.
            BattleManager.INSTANCE.OnCharacterDied(transform);
        }

        /// <summary>
        /// 默认情况下，处理数字显示与战场角色的动态事件。
        /// </summary>
        /// <param name="SkillNum"></param>
        public void ShowSkillEffectNumber(int SkillNum)
        {
            // Negative values are treated as hits: the model shakes with the short rightward
            // motion (-1). Hits on the Us camp use colour type 1, the hurt colours, and hits on
            // others use type 0. Zero and positive values show in the default colours without a
            // shake.
            if (SkillNum < 0)
            {
                StartCoroutine(SetModelShake(-1));//位移
                int colortype;
                if (Me.Chara_Camp == Chara_Camp.Us)
                {
                    colortype = 1;
                }
                else
                {
                    colortype = 0;
                }
                StartCoroutine(SetDamageNumber(SkillNum, colortype));
            }
            else
            {
                StartCoroutine(SetDamageNumber(SkillNum));
            }
        }
    }
}
