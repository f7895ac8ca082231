/*
 * Toggles a card's selected highlight when the pointer is released. A plain click flips the
 * Card_Selected child Image on or off. A release that ends a drag is ignored, so dragging never
 * changes the selection. Turning the highlight on also requires bCanLightedUp.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CardSelectedJudge : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
{
    private bool bChooseState;
    private bool bOnDrag;
    public bool bCanLightedUp = true;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Unity's input module sends pointer-up before end-drag. So bOnDrag is still true here
        // when the press was a drag, and the selection stays as it was.
        if (bOnDrag)
        {
            return;
        }
        if (bChooseState)
        {
            bChooseState = false;
            transform.Find("Card_Selected").GetComponent<Image>().enabled = false;
        }
        else
        {
            if (bCanLightedUp)
            {
                bChooseState = true;
                transform.Find("Card_Selected").GetComponent<Image>().enabled = true;
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        bOnDrag = true;
        Debug.Log(bOnDrag);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        bOnDrag = false;
        Debug.Log(bOnDrag);
    }
}
