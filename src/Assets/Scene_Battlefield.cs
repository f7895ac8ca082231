/*
 * Runs the player's side of the hex battle scene. Start registers the component as INSTANCE,
 * builds the field one frame later and connects the canvas buttons to their handlers. Each frame,
 * Update sends mouse input either to move mode or to clicks that preview a monster's reach. Two
 * lists hold the shared highlight state: MovingRangeGrid holds the cells painted for the active
 * hero's move, and MonsterRangeGrid holds the cells painted for the selected monster. Each flow
 * paints its old cells back before it replaces its list. MoveMode only does useful work after
 * OnClickButton_Move has filled MovingRangeGrid and turned on bMovingMode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameData;
using UnityEngine.UI;
using System.Runtime.InteropServices.ComTypes;
using UnityEngine.EventSystems;
using System.Security.Authentication;

public class Scene_Battlefield : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so code that reads it before this component's Start runs gets whatever value
    /// it held before.
    /// </summary>
    public static Scene_Battlefield INSTANCE;
    /// <summary>
    /// While true, Update hands every mouse click to MoveMode and ignores clicks on monsters.
    /// </summary>
    private bool bMovingMode = false;
    /// <summary>
    /// Cells painted as reachable by the active hero. OnClickButton_Move rebuilds this list, and it
    /// is emptied whenever move mode ends, by cancel or by commit.
    /// </summary>
    private List<HexGrid> MovingRangeGrid = new List<HexGrid>();
    /// <summary>
    /// Cells painted to show the selected monster's movement and skill reach, kept so that the next
    /// click can paint them back.
    /// </summary>
    private List<HexGrid> MonsterRangeGrid = new List<HexGrid>();
    /// <summary>
    /// Monster whose intention UI is currently expanded, or null when none is.
    /// </summary>
    private Transform T_SelectedMonster = null;
    void Start()
    {
        INSTANCE = this;
        // SetScene is a coroutine, so the field is not built inside this Start call.
        StartCoroutine(SetScene());
        //连接UI
        transform.Find("/Canvas/DrawPile").GetComponent<Button>().onClick.AddListener(delegate
        {
            OnClickButton_DrawPile();
        });
        transform.Find("/Canvas/DiscardPile").GetComponent<Button>().onClick.AddListener(delegate
        {
            OnClickButton_DiscardPile();
        });
        transform.Find("/Canvas/ExilePile").GetComponent<Button>().onClick.AddListener(delegate
        {
            OnClickButton_ExilePile();
        });
        transform.Find("/Canvas/Button_Move").GetComponent<Button>().onClick.AddListener(delegate
        {
            OnClickButton_Move();
        });
        transform.Find("/Canvas/Button_EndAction").GetComponent<Button>().onClick.AddListener(delegate
        {
            OnClickButton_OnEndAction(transform.Find("/Canvas/Button_EndAction").GetComponent<Button>());
        });
        transform.Find("/Canvas/Setting").GetComponent<Button>().onClick.AddListener(delegate
        {
            OnClickButton_Setting();
        });

    }

    void Update()
    {
        if (bMovingMode)
        {
            MoveMode();
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                OnClick_HexGrid();
            }
        }

    }

    IEnumerator SetScene()
    {
        // A yielded value that is not a YieldInstruction resumes the coroutine on the next frame,
        // so CreateHexField runs one frame after Start.
        yield return 1;
        //HexManager创建格子战层
        HexManager.INSTANCE.CreateHexField(8, 7);
    }
    public static void Create_CharacterButton(GameObject Chara_Instance)
    {
        //实例化CharacterButton按钮预制件
        Transform ButtonColumn = Chara_Instance.transform.Find("/Canvas/CharacterColumn");
        Object ButtonPrefab = Resources.Load("UI/CharacterInfo/Character_Button");
        GameObject Chara_Button = (GameObject)Instantiate(ButtonPrefab, ButtonColumn);
        // Each new button sits 90 units below the previous one: sibling index 0 gives Y 90, index
        // 1 gives 0 and index 2 gives -90.
        int Y_Offset = 90 - 90 * Chara_Button.transform.GetSiblingIndex();
        Chara_Button.transform.localPosition = new Vector3(50, Y_Offset, 0);
        //加载头像
        Image image = Chara_Button.transform.Find("Image_Inset").GetComponent<Image>();
        Character chara = Chara_Instance.GetComponent<CharacterInstance>().Me;
        image.sprite = Resources.Load<Sprite>("Image/Characters/" + chara.CharacterID);
        // Gives the button a reference to the character's scene object, so the button can reach it
        // later.
        Chara_Button.GetComponent<UI_CharacterButton>().Chara_Instance = Chara_Instance;
    }
    public void OnClickButton_Setting()
    {
        Transform CanvasTransform = transform.Find("/Canvas");
        Object SettingPanel = Resources.Load("UI/UI_Setting");
        Object.Instantiate(SettingPanel, CanvasTransform.transform);
    }
    public void OnClickButton_DrawPile()
    {
        Transform CanvasTransform = transform.Find("/Canvas");
        GameObject CardList_Instance = (GameObject)Instantiate(Resources.Load("UI/CardPile/UI_Cardpile_Panel"), CanvasTransform);
        // The panel receives the live DrawPile list from CardManager, not a copy made here. The
        // type code is 1 here, 2 for the discard pile and 3 for the exile pile.
        CardList_Instance.GetComponent<UI_CardPile>().ListingCards = CardManager.INSTANCE.DrawPile;
        CardList_Instance.GetComponent<UI_CardPile>().CardPile_Type = 1;
    }
    public void OnClickButton_DiscardPile()
    {
        Transform CanvasTransform = transform.Find("/Canvas");
        GameObject CardList_Instance = (GameObject)Instantiate(Resources.Load("UI/CardPile/UI_Cardpile_Panel"), CanvasTransform);
        CardList_Instance.GetComponent<UI_CardPile>().ListingCards = CardManager.INSTANCE.DiscardPile;
        CardList_Instance.GetComponent<UI_CardPile>().CardPile_Type = 2;
    }
    public void OnClickButton_ExilePile()
    {
        Transform CanvasTransform = transform.Find("/Canvas");
        GameObject CardList_Instance = (GameObject)Instantiate(Resources.Load("UI/CardPile/UI_Cardpile_Panel"), CanvasTransform);
        CardList_Instance.GetComponent<UI_CardPile>().ListingCards = CardManager.INSTANCE.ExilePile;
        CardList_Instance.GetComponent<UI_CardPile>().CardPile_Type = 3;
    }
    public void OnClickButton_OnEndAction(Button EndAction)
    {
        // Turns off the end-action and move buttons before BattleManager takes over the turn.
        SetButton_Enabled(false);
        BattleManager.INSTANCE.OnPlayerEndTurn();
    }
    public void OnClickButton_Move()
    {
        // The cast throws if the acting character's data is not a Hero.
        Hero hero = (Hero)BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().Me;
        {
            HexGrid hexGrid = HexManager.INSTANCE.Find(hero.B_location);
            //将范围内所有空格设为可移动
            MovingRangeGrid = new List<HexGrid>();
            foreach (HexGrid grid in HexManager.INSTANCE.hexGrids)
            {
                // Reach is B_Move + B_FreeMove hex steps, and occupied cells are left out.
                // Example: with B_Move 2 and B_FreeMove 1, every empty cell within 3 steps is
                // added.
                if (hexGrid.GetDistance(grid.location) <= hero.B_Move + hero.B_FreeMove && grid.T_Character == null)
                {
                    MovingRangeGrid.Add(grid);
                    grid.SetShowingType(HexGrid.ShowingType.Ally_MovingRange);
                }
            }
        }
        bMovingMode = true;
    }
    /// <summary>
    /// Switches the end-action button's enabled flag and caption and the move button's interactable
    /// flag together. A true value restores the player's controls, and a false value shows the
    /// enemy-turn caption.
    /// </summary>
    public void SetButton_Enabled(bool Enabled)
    {
        if (Enabled)
        {
            Button EndAction = transform.Find("/Canvas/Button_EndAction").GetComponent<Button>();
            EndAction.enabled = true;
            EndAction.GetComponentInChildren<Text>().text = "结束行动";
        }
        else
        {
            Button EndAction = transform.Find("/Canvas/Button_EndAction").GetComponent<Button>();
            EndAction.enabled = false;
            EndAction.GetComponentInChildren<Text>().text = "敌方行动";
        }
        transform.Find("/Canvas/Button_Move").GetComponent<Button>().interactable = Enabled;
    }
    public void SetMoveButton_Enabled(bool Enabled)
    {
        transform.Find("/Canvas/Button_Move").GetComponent<Button>().interactable = Enabled;
    }
    public bool GetMoveButton_Enabled()
    {
        return transform.Find("/Canvas/Button_Move").GetComponent<Button>().interactable;
    }
    //移动
    private void MoveMode()
    {
        Hero hero = (Hero)BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().Me;
        {
            //鼠标悬浮网格则单独显示
            HexGrid hexGrid;
            // Only a hovered cell that is in range gets the target colour. The other range cells
            // are repainted every frame, so the target colour follows the mouse and at most one
            // cell shows it.
            if (HexManager.INSTANCE.CheckMouse_Raycast(out hexGrid) && MovingRangeGrid.Contains(hexGrid))
            {
                hexGrid.SetShowingType(HexGrid.ShowingType.Ally_MovingTarget);
                foreach (HexGrid grid in MovingRangeGrid)
                {
                    if (grid != hexGrid)
                    {
                        grid.SetShowingType(HexGrid.ShowingType.Ally_MovingRange);
                    }
                }
            }
            else
            {
                foreach (HexGrid grid in MovingRangeGrid)
                {
                    grid.SetShowingType(HexGrid.ShowingType.Ally_MovingRange);
                }
            }
        }
        {
            // A right click cancels move mode: range cells go back to Normal and the list is
            // cleared. The return stops a left click in the same frame from also committing a
            // move.
            if (Input.GetMouseButtonDown(1))
            {
                foreach (HexGrid grid in MovingRangeGrid)
                {
                    grid.SetShowingType(HexGrid.ShowingType.Normal);
                }
                MovingRangeGrid = new List<HexGrid>();
                bMovingMode = false;
                return;
            }
        }
        {
            // A left click commits to the cell the hover step above painted as Ally_MovingTarget
            // in this frame. If the mouse was not over a range cell, no cell has that colour, so
            // the click only leaves move mode.
            if (Input.GetMouseButtonDown(0))
            {
                foreach (HexGrid grid in MovingRangeGrid)
                {
                    if (grid.showingType == HexGrid.ShowingType.Ally_MovingTarget)
                    {
                        // The hero's starting cell is reset before the move coroutine starts.
                        HexManager.INSTANCE.Find(hero.B_location).SetShowingType(HexGrid.ShowingType.Normal);
                        // BattleRules.Move runs as a coroutine on this component and receives the
                        // acting character as both of its first two arguments.
                        StartCoroutine(BattleRules.INSTANCE.Move(BattleManager.INSTANCE.T_ActChara, BattleManager.INSTANCE.T_ActChara, grid));
                        grid.SetShowingType(HexGrid.ShowingType.Ally_Selected);
                        SetMoveButton_Enabled(false);
                    }
                }
                // Only unoccupied range cells are reset, so an occupied cell keeps the colour it
                // already has.
                foreach (HexGrid grid in MovingRangeGrid)
                {
                    if (grid.T_Character == null)
                    {
                        grid.SetShowingType(HexGrid.ShowingType.Normal);
                    }
                }
                MovingRangeGrid = new List<HexGrid>();
                bMovingMode = false;
                return;
            }
        }
    }
    //点击格子刷新怪物攻击范围
    void OnClick_HexGrid()
    {
        // On every left click outside move mode, any expanded monster intention UI is collapsed
        // before the new hit is examined.
        if (T_SelectedMonster != null)
        {
            T_SelectedMonster.GetComponent<CharacterInstance>().SetIntentionUI(true, 0, false);
            T_SelectedMonster = null;
        }
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            Transform T_Chara = hit.collider.transform;
            // Only a collider whose object has a CharacterInstance of type Monsters selects a
            // monster. Any other hit, or a miss, falls through and clears the monster highlight.
            if (T_Chara.GetComponent<CharacterInstance>() != null && T_Chara.GetComponent<CharacterInstance>().Me.Chara_Type == Chara_Type.Monsters)
            {
                SelectMonster(T_Chara);
                return;
            }
        }
        foreach (HexGrid grid in MonsterRangeGrid)
        {
            // The active character's cell goes back to Ally_Selected instead of Normal, so the
            // highlight on the current actor survives the clearing.
            if (grid.T_Character != null && grid.T_Character == BattleManager.INSTANCE.T_ActChara)
                grid.SetShowingType(HexGrid.ShowingType.Ally_Selected);
            else
                grid.SetShowingType(HexGrid.ShowingType.Normal);
        }
        MonsterRangeGrid = new List<HexGrid>();
    }
    void SelectMonster(Transform T_Monster)
    {
        if (T_Monster == T_SelectedMonster)
            return;
        T_SelectedMonster = T_Monster;
        // Clears the previous monster's cells in the same way OnClick_HexGrid does, before the new
        // monster's cells are painted.
        foreach (HexGrid grid in MonsterRangeGrid)
        {
            if (grid.T_Character == BattleManager.INSTANCE.T_ActChara)
                grid.SetShowingType(HexGrid.ShowingType.Ally_Selected);
            else
                grid.SetShowingType(HexGrid.ShowingType.Normal);
        }
        MonsterRangeGrid = new List<HexGrid>();
        T_Monster.GetComponent<CharacterInstance>().SetIntentionUI(true, 0, true);
        Monster monster = (Monster)T_Monster.GetComponent<CharacterInstance>().Me;
        foreach (HexGrid grid in HexManager.INSTANCE.hexGrids)
        {
            // Cells within B_Move get the movement colour. Cells beyond that distance but within
            // B_Move + B_Range get the skill colour, but only if the monster has a next skill and
            // a positive range. Example: with B_Move 2 and B_Range 3, distances 0 to 2 show
            // movement and distances 3 to 5 show the skill.
            int Distance = grid.GetDistance(HexManager.INSTANCE.Find(monster.B_location));
            //显示移动范围
            if (Distance <= monster.B_Move)
            {
                MonsterRangeGrid.Add(grid);
                grid.SetShowingType(HexGrid.ShowingType.Enemy_MovingRange);
            }
            //显示技能范围
            else if (monster.NextSkill != null && monster.B_Range > 0
                 && Distance > monster.B_Move
                 && Distance <= monster.B_Move + monster.B_Range


                )
            {
                MonsterRangeGrid.Add(grid);
                grid.SetShowingType(HexGrid.ShowingType.Enemy_SkillRange);
            }
        }
        //显示技能范围
        if (monster.NextSkill == null)
            return;
        // If no valid target is found, NextSkill.GetTarget picks a target again and painting is
        // retried once. The result of the retry is not checked.
        if (SetEnemySkillTarget(monster) == false)
        {
            monster.NextSkill.GetTarget();
            SetEnemySkillTarget(monster);
        }

    }
    /// <summary>
    /// Walks T_CharaList to find the character that is NextSkill.Target and is within B_Move +
    /// B_Range of the monster. It paints that character's cell, plus each of the skill's
    /// TargetLocations rotated by the monster-to-target Direction, as Enemy_SkillTarget. It returns
    /// true at the first match and false if there is none.
    /// </summary>
    bool SetEnemySkillTarget(Monster monster)
    {
        foreach (Transform TChara in BattleManager.INSTANCE.T_CharaList)
        {
            Character target = TChara.GetComponent<CharacterInstance>().Me;
            if (target == monster.NextSkill.Target
                && target.GetDistance(monster) <= monster.B_Move + monster.B_Range
                )
            {
                HexGrid TargetGrid = HexManager.INSTANCE.Find(target.B_location);
                TargetGrid.SetShowingType(HexGrid.ShowingType.Enemy_SkillTarget);
                Direction Angle = monster.GetDirection(monster.NextSkill.Target);
                foreach (Location location in monster.NextSkill.TargetLocations)
                {
                    HexGrid AffectedGrid = TargetGrid.GetWorldHexGrid(Angle, location);
                    // Offsets that fall off the field come back null and are skipped. Cells on the
                    // field are added to MonsterRangeGrid so that the next click clears them.
                    if (AffectedGrid != null)
                    {
                        AffectedGrid.SetShowingType(HexGrid.ShowingType.Enemy_SkillTarget);
                        MonsterRangeGrid.Add(AffectedGrid);
                    }
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows the notification panel at full opacity at once, holds it for 0.8 seconds, then fades
    /// the image and text over 0.5 seconds. A caller that yields on this coroutine resumes about
    /// 1.3 seconds later. Both components stay enabled at zero alpha afterwards.
    /// </summary>
    public IEnumerator ShowNotification(string Noti)
    {
        float FadeTime = 0.5f;
        Transform NotiPanel = transform.Find("/Canvas/NotificaionPanel");
        NotiPanel.GetComponent<Image>().enabled = true;
        NotiPanel.GetComponentInChildren<Text>().enabled = true;
        // A cross-fade of duration 0 restores full alpha immediately, which makes a panel faded
        // out by an earlier call visible again.
        NotiPanel.GetComponent<Image>().CrossFadeAlpha(1, 0f, false);
        NotiPanel.GetComponentInChildren<Text>().CrossFadeAlpha(1, 0f, false);
        NotiPanel.GetComponentInChildren<Text>().text = Noti;
        yield return new WaitForSeconds(0.8f);
        NotiPanel.GetComponent<Image>().CrossFadeAlpha(0, FadeTime, false);
        NotiPanel.GetComponentInChildren<Text>().CrossFadeAlpha(0, FadeTime, false);
        yield return new WaitForSeconds(FadeTime);
    }
}
