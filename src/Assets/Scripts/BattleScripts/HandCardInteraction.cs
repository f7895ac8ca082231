/*
 * Handles mouse input on a card in the hand during the player's turn. Hovering enlarges,
 * straightens and raises the card, and leaving restores the transform saved on entry. Pressing
 * recolors the hex grids in the card's range, and point cards also build an arrow UI. Dragging
 * either moves a drag card or redraws the arrow and marks the target under the cursor. Releasing
 * plays the card through CardManager when a valid drop height or target was reached, then clears
 * the range. The parent HandLayoutManager's bOnDragCard flag is set on press and cleared on
 * release, so hover effects on other cards pause while a card is held.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameData;
using System.Collections.Generic;
using System.Collections;

/* 本类是一个各种鼠标行为的事件响应，包括点击，拖行，移入等，是可以满足功能需求的集合。*/
//事件响应必须继承 MonoBehaviour 以及其他对应事件类型的接口

public class HandCardInteraction : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler,
    IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Sibling index, scale, rotation and local position are saved on hover so OnPointerExit can
    /// return the card exactly to where the hand layout placed it.
    /// </summary>
    private int imgNormalIndex;
    private Vector3 imgNormalScale;
    private Quaternion imgNormalAngle;
    private Vector3 imgNormalPos;
    /// <summary>
    /// Hover pose: scale 0.8, no tilt, raised 10 units above the saved position.
    /// </summary>
    private Vector3 imgLookScale = new Vector3(0.8f, 0.8f, 0.8f);
    private Quaternion imgLookAngle = Quaternion.Euler(0, 0, 0);
    private Vector3 imgLookoffsetPos = new Vector3(0, 10, 0);

    /// <summary>
    /// Grids recolored by SetCardRange when the card is pressed. They are kept so the same grids
    /// can be scanned by CheckSelectTarget and reset to Normal on release.
    /// </summary>
    private List<HexGrid> CardRangeGrid = new List<HexGrid>();

    /// <summary>
    /// Arrow root built by CreateArrow and destroyed on pointer up. StartPos is the card's position
    /// when the arrow was made and serves as the arrow's tail.
    /// </summary>
    private GameObject Arrow;
    private Vector2 StartPos;
    /// <summary>
    /// Set on enter, so that OnPointerExit restores only a pose that was actually saved.
    /// </summary>
    private bool bPointEnter;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// These guards match OnDrag and OnPointerUp, so an unplayable card, or a press outside the
    /// player's turn, shows no range or arrow. Character selection is turned off while the card is
    /// held and back on at the end of OnPointerUp.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (BattleManager.INSTANCE.bPlayerTurn == false) return;
        if (transform.GetComponent<CardInstance>().bPlayable == false) return;
        // While this flag is set, other cards' OnPointerEnter does not lift them.
        transform.GetComponentInParent<HandLayoutManager>().bOnDragCard = true;
        Card card = transform.GetComponent<CardInstance>().theCard;
        SetCardRange(card, true);
        if (card.Use_Type == Card.UseType.point) CreateArrow(eventData);
        BattleManager.INSTANCE.bCanSelectCharacter = false;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        // The arrow is destroyed before the guards, so it disappears even when the turn ended
        // mid-drag.
        Destroy(Arrow);        
        if (BattleManager.INSTANCE.bPlayerTurn == false) return;
        if (transform.GetComponent<CardInstance>().bPlayable == false) return;
        transform.GetComponentInParent<HandLayoutManager>().bOnDragCard = false;
        // bOnDragCard was cleared just above, so this call restores the hover pose saved when the
        // pointer entered.
        OnPointerExit(eventData);
        Card card = gameObject.GetComponent<CardInstance>().theCard;
        Transform T_ActChara = BattleManager.INSTANCE.T_ActChara;
        switch (card.Use_Type)
        {
            case Card.UseType.drag:
                // A drag card is played only when released higher than the hand panel's y plus its
                // rect height. For example, a panel at y=100 with height 200 needs a release above
                // y=300. The acting character is both caster and target.
                if (eventData.position.y > transform.parent.position.y + transform.parent.GetComponent<RectTransform>().rect.height)
                {
                    CardManager.INSTANCE.PlayACard(transform, T_ActChara,T_ActChara);
                }
                break;
            case Card.UseType.point:
                HexGrid hex;
                // A point card first accepts the hex under the cursor, if CheckSelectTarget marked
                // it Ally_MovingTarget and it holds a character. Otherwise it raycasts onto a
                // character model and checks that character's grid instead. The caster turns to
                // face the target before the card is played.
                if(HexManager.INSTANCE.CheckMouse_Raycast(out hex)
                    && hex.showingType == HexGrid.ShowingType.Ally_MovingTarget && hex.T_Character != null)
                {
                    T_ActChara.GetComponent<CharacterInstance>().FaceTo(hex.T_Character);
                    CardManager.INSTANCE.PlayACard(transform, T_ActChara, hex.T_Character);
                }
                else
                {
                    Transform T_Target = GetTarget(eventData);
                    if(T_Target!=null &&
                        HexManager.INSTANCE.Find(T_Target.GetComponent<CharacterInstance>().Me.B_location).showingType
                        == HexGrid.ShowingType.Ally_MovingTarget)
                    {
                        T_ActChara.GetComponent<CharacterInstance>().FaceTo(T_Target);
                        CardManager.INSTANCE.PlayACard(transform, T_ActChara, T_Target);
                    }
                }
                break;
        }
        // The range highlight is cleared whether or not the card was played.
        SetCardRange(card, false);
        BattleManager.INSTANCE.bCanSelectCharacter = true;
    }

    IEnumerator RecoverCardInteractable()
    {
        yield return new WaitForSeconds(0.1f);
        transform.GetComponentInParent<HandLayoutManager>().bOnDragCard = false;
    }
    /// <summary>
    /// Drag cards follow the pointer. Other use types redraw the arrow and refresh the target
    /// marking on each drag event.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (BattleManager.INSTANCE.bPlayerTurn == false) return;
        if (transform.GetComponent<CardInstance>().bPlayable == false) return;
        Card.UseType cardType = gameObject.GetComponent<CardInstance>().theCard.Use_Type;
        switch (cardType)
        {
            case Card.UseType.drag:
                DragCards(eventData);
                break;
            default:
                SetArrowPosition(eventData);
                CheckSelectTarget(eventData);
                break;
        }
    }

    

    /// <summary>
    /// Returns early when the card has no HandLayoutManager above it. While any card is held, the
    /// pose is neither saved nor changed, but bPointEnter is still set.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if(transform.GetComponentInParent<HandLayoutManager>() == null) 
            return;
        if (!transform.GetComponentInParent<HandLayoutManager>().bOnDragCard)
        {
            this.imgNormalScale = transform.localScale;
            this.imgNormalAngle = transform.localRotation;
            this.imgNormalIndex = transform.GetSiblingIndex();
            this.imgNormalPos = transform.localPosition;
            transform.localScale = imgLookScale;
            transform.localRotation = imgLookAngle;
            // Moving the card to the last sibling draws it above its neighbors. Its old index is
            // put back on exit.
            transform.SetAsLastSibling();
            transform.localPosition += imgLookoffsetPos;
        }
        bPointEnter = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        // The pose is restored only if entry was recorded and no card is held. While a card is
        // held, bPointEnter stays true so the restore can happen later, as OnPointerUp does.
        if (transform.GetComponentInParent<HandLayoutManager>() == null
            || bPointEnter == false) return;
        if(!transform.GetComponentInParent<HandLayoutManager>().bOnDragCard)
        {
            transform.localScale = this.imgNormalScale;
            transform.localRotation = this.imgNormalAngle;
            transform.SetSiblingIndex(this.imgNormalIndex);
            transform.localPosition = this.imgNormalPos;
            bPointEnter = false;
        }
    }
    /// <summary>
    /// Builds the arrow under the root /Canvas. The head Image is pivoted at its right edge (1,
    /// 0.5), so its tip sits on the pointer. Twenty hidden body segments are parented to the head,
    /// so SetArrowPosition only has to toggle and move them.
    /// </summary>
    private void CreateArrow(PointerEventData eventData)
    {
        Arrow = new GameObject("Arrow");
        Arrow.transform.SetParent(transform.Find("/Canvas"));
        GameObject Arrowhead = new GameObject("Arrowhead", new System.Type[] { typeof(Image) });
        Arrowhead.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/UI_Image/Arrowhead");
        Arrowhead.GetComponent<Image>().SetNativeSize();
        Arrowhead.GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
        Arrowhead.transform.SetParent(Arrow.transform);
        Arrowhead.transform.position = eventData.position;
        StartPos = transform.position;
        for (int i = 0; i< 20; ++i)
        {
            GameObject Arrowbody = new GameObject("Arrowbody", new System.Type[] { typeof(Image) });
            Arrowbody.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/UI_Image/Arrowbody");
            Arrowbody.GetComponent<Image>().SetNativeSize();
            Arrowbody.transform.SetParent(Arrowhead.transform);
            Arrowbody.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Rotates the head to the angle from StartPos to the pointer and shows one body segment per 60
    /// pixels of distance, up to the 20 created. For example, a pointer 250 pixels away gives
    /// (int)(250/60) = 4 segments.
    /// </summary>
    private void SetArrowPosition(PointerEventData eventData)
    {
        float angle = Vector2.SignedAngle(new Vector2(1, 0), eventData.position - StartPos);
        Transform Arrowhead = Arrow.transform.Find("Arrowhead");
        Arrowhead.eulerAngles = new Vector3(0, 0, angle);
        Arrowhead.position = eventData.position;
        float distance = Vector2.Distance(eventData.position, StartPos);
        int numofArrow = (int)(distance/60);
        int numofArrowU = 0;
        foreach(Transform item in Arrowhead)
        {
            if (item.gameObject.activeSelf) numofArrowU++;
        }
        // These two loops toggle only the difference between shown and needed segments, so
        // segments already shown keep their state between drag events.
        if(numofArrowU > numofArrow)
        {
            foreach (Transform item in Arrowhead)
            {
                if (item.gameObject.activeSelf)
                {
                    item.gameObject.SetActive(false);
                    if (--numofArrowU == numofArrow) break;
                }
            }
        }
        if (numofArrowU < numofArrow)
        {
            foreach (Transform item in Arrowhead)
            {
                if (!item.gameObject.activeSelf)
                {
                    item.gameObject.SetActive(true);
                    if (++numofArrowU == numofArrow) break;
                }
            }
        }
        // Active segments are placed at fractions 0.1/n, 1.1/n, 2.1/n and so on of the line. With
        // n=4 they sit at 2.5%, 27.5%, 52.5% and 77.5% of the way to the pointer, and the loop
        // stops once lerp reaches 4.1.
        float lerp = 0.1f;
        foreach (Transform item in Arrowhead)
        {
            if (item.gameObject.activeSelf)
            {
                float r = lerp++ / numofArrow;
                Vector2 p = Vector2.Lerp(StartPos, eventData.position, r);
                item.position = p;
                item.eulerAngles = new Vector3(0, 0, angle);
            }
            if (lerp > numofArrow)
            {
                break;
            }
        }    
    }
    private void DragCards(PointerEventData eventData)
    {
        transform.position = eventData.position;
    }
    /// <summary>
    /// Raycasts 3D physics from the main camera through the pointer. It returns the hit transform
    /// only when that transform carries a CharacterInstance; a miss or any other collider gives
    /// null.
    /// </summary>
    private Transform GetTarget(PointerEventData eventData)
    {
        Transform hitTransform = null;
        Ray ray = Camera.main.ScreenPointToRay(eventData.position);
        if (Physics.Raycast(ray, out RaycastHit hit))
        {
            hitTransform = hit.collider.transform;
            if (hitTransform.GetComponent<CharacterInstance>() != null)
                return hitTransform;
        }
        return null;
    }

    /// <summary>
    /// With enable true, recolors grids around the active character and records them in
    /// CardRangeGrid. Self cards mark only the caster's grid as a target. Other cards mark every
    /// grid within GetCardRangeType distance as range, then upgrade the grids of valid targets to
    /// Ally_SkillTarget. With enable false, every recorded grid returns to Normal and its
    /// occupant's highlight is set to 0.
    /// </summary>
    private void SetCardRange(Card card, bool enable)
    {
        Character Caster = BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().Me;
        if (enable == true)
        {
            if (card.Target_Type == TargetType.self)
            {
                HexGrid caster_hexGrid = HexManager.INSTANCE.Find(Caster.B_location);
                caster_hexGrid.SetShowingType(HexGrid.ShowingType.Ally_SkillTarget);
                CardRangeGrid.Add(caster_hexGrid);
            }
            else
            {
                int CardRange = card.GetCardRangeType(Caster);
                // Every grid in HexManager.hexGrids is checked, not only those near the caster.
                foreach (HexGrid item in HexManager.INSTANCE.hexGrids)
                {
                    if (item.GetDistance(Caster.B_location) <= CardRange)
                    {
                        item.SetShowingType(HexGrid.ShowingType.Ally_SkillRange);
                        CardRangeGrid.Add(item);
                    }
                }
                if (card.Target_Type == TargetType.ally)
                {
                    foreach (HexGrid item in CardRangeGrid)
                    {
                        if (item.T_Character != null
                            && item.T_Character.GetComponent<CharacterInstance>().Me.Chara_Camp == Caster.Chara_Camp)
                        {
                            item.SetShowingType(HexGrid.ShowingType.Ally_SkillTarget);
                        }
                    }
                }
                else if (card.Target_Type == TargetType.enemy)
                {
                    // Opposing characters in range are the candidates. If any of them has buff 32,
                    // only those are targetable. For example, three enemies in range with one
                    // carrying buff 32 leaves only that one marked.
                    List<Character> buffTargets = new List<Character>();
                    List<Character> buffTargetsInRange = new List<Character>();
                    foreach (HexGrid HexGrid in CardRangeGrid)
                    {
                        if (HexGrid.T_Character != null 
                            && HexGrid.T_Character.GetComponent<CharacterInstance>().Me.Chara_Camp != Caster.Chara_Camp)
                        {
                            Character character = HexGrid.T_Character.GetComponent<CharacterInstance>().Me;
                            if (character.HaveBuff(32))
                            {
                                buffTargetsInRange.Add(character);
                            }
                            buffTargets.Add(character);
                        }
                    } 
                    if (buffTargetsInRange.Count > 0) buffTargets = buffTargetsInRange;

                    foreach (Character item in buffTargets)
                    {
                        HexGrid hexGrid = HexManager.INSTANCE.Find(item.B_location);
                        hexGrid.SetShowingType(HexGrid.ShowingType.Ally_SkillTarget);
                    }
                }
                else if (card.Target_Type == TargetType.characters)
                {
                    foreach (HexGrid item in CardRangeGrid)
                    {
                        if (item.T_Character != null)
                        {
                            item.SetShowingType(HexGrid.ShowingType.Ally_SkillTarget);
                        }
                    }
                }
            }
        }
        else
        {
            foreach (HexGrid item in CardRangeGrid)
            {
                item.SetShowingType(HexGrid.ShowingType.Normal);
                if (item.T_Character != null) 
                    item.T_Character.GetComponent<CharacterInstance>().SetModelHighlight(0);
            }
            // A fresh list makes the next press start with no leftover grids.
            CardRangeGrid = new List<HexGrid>();
        }
    }

    /// <summary>
    /// Promotes the grid under the cursor, or under the hovered character model, from
    /// Ally_SkillTarget to Ally_MovingTarget. That is the state OnPointerUp requires before it
    /// plays a point card. When neither hit is a target, any promoted grid in range is set back to
    /// Ally_SkillTarget.
    /// </summary>
    private void CheckSelectTarget(PointerEventData eventData)
    {
        if(HexManager.INSTANCE.CheckMouse_Raycast(out HexGrid hexGrid)
            &&hexGrid.showingType == HexGrid.ShowingType.Ally_SkillTarget)
        {
            hexGrid.SetShowingType(HexGrid.ShowingType.Ally_MovingTarget);
            return;
        }
        Transform T_Target = GetTarget(eventData);
        if(T_Target!=null)
        {
            hexGrid = HexManager.INSTANCE.Find(T_Target.GetComponent<CharacterInstance>().Me.B_location);
            if (hexGrid != null && hexGrid.showingType == HexGrid.ShowingType.Ally_SkillTarget)
            {
                hexGrid.SetShowingType(HexGrid.ShowingType.Ally_MovingTarget);
                return;
            }
        }
        foreach(HexGrid item in CardRangeGrid)
        {
            if(item.showingType == HexGrid.ShowingType.Ally_MovingTarget)
            {
                item.SetShowingType(HexGrid.ShowingType.Ally_SkillTarget);
            }
        }
    }
}
