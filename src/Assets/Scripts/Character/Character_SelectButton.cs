/*
 * Shows a buff panel over a character while the mouse points at its model. Each frame, Update
 * raycasts from the main camera through the mouse and calls ShowCharacterBuff, which acts only
 * when the shown state changes. Turning it on fills Canvas/Name/StateDiscribe with one
 * BuffContentUI entry per buff and per trigger card. Turning it off destroys those entries.
 */
using  UnityEngine;
using GameData;
using UnityEngine.UI;

public class Character_SelectButton : MonoBehaviour
{
    private Transform CharacterModel;
    private bool bEnableBuffPanel = false;
    private Color32 Green = new Color32(226, 240, 217, 208);
    private Color32 Blue = new Color32(189, 215, 238, 208);
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The Model child is looked up lazily and retried each frame until it is found.
        if(CharacterModel == null)
        {
            CharacterModel = transform.Find("Model");
        }
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if(Physics.Raycast(ray, out RaycastHit hit))
        {
            Transform hitTransform = hit.collider.transform;
            if(hitTransform == CharacterModel)
            {
                ShowCharacterBuff(true);
                return;
            }
        }
        ShowCharacterBuff(false);
    }

    private void ShowCharacterBuff(bool enable)
    {
        // This early return keeps the entries from being rebuilt every frame while the pointer
        // stays on the model.
        if (bEnableBuffPanel == enable) return;
        bEnableBuffPanel = enable;
        Transform StateDiscribe = transform.Find("Canvas/Name/StateDiscribe");
        if (enable == true)
        {
            // Sorting order 1 while shown draws this canvas above canvases with a lower order.
            transform.Find("Canvas").GetComponent<Canvas>().sortingOrder = 1;
            Character Me = GetComponentInParent<CharacterInstance>().Me;
            foreach (Buff buff in Me.BuffList)
            {
                CreateBuffDiscribe(StateDiscribe, buff);
            }
            foreach(Card item in Me.B_TiggerCards)
            {
                CreateCardDiscribe(StateDiscribe, item);
            }
        }
        else
        {
            transform.Find("Canvas").GetComponent<Canvas>().sortingOrder = 0;
            foreach (Transform item in StateDiscribe)
            {
                Destroy(item.gameObject);
            }
        }
    }

    private void CreateBuffDiscribe(Transform StateDiscribe, Buff buff)
    {
        GameObject buffContent = (GameObject)Instantiate(Resources.Load("Prefabs/CharacterInstance/BuffContentUI"), StateDiscribe);
        buffContent.name = buff.BuffCard.CardTitle;
        // The stack count is appended only when it is above zero.
        string title = buff.BuffCard.CardTitle + (buff.stack > 0 ? ("( " + buff.stack + "层)") : string.Empty);
        string info = buff.BuffCard.CardIntro;
        buffContent.transform.Find("Text_Title").GetComponent<Text>().text = title;
        buffContent.transform.Find("Text_Info").GetComponent<Text>().text = info;
        // White buffs get the green tint; other colors keep the prefab's color.
        if (buff.BuffCard.Card_Color == Clique_Color.White)
        {
            buffContent.GetComponent<Image>().color = Green;
            buffContent.GetComponentInChildren<Image>().color = Green;
        }
    }

    private void CreateCardDiscribe(Transform StateDiscribe, Card card)
    {
        GameObject cardContent = (GameObject)Instantiate(Resources.Load("Prefabs/CharacterInstance/BuffContentUI"), StateDiscribe);
        cardContent.name = card.CardTitle;
        cardContent.GetComponent<Image>().color = Blue;
        cardContent.GetComponentInChildren<Image>().color = Blue;
        cardContent.transform.Find("Text_Title").GetComponent<Text>().text = card.CardTitle;
        cardContent.transform.Find("Text_Info").GetComponent<Text>().text = card.bUpdated ? card.UpdatedIntro : card.CardIntro;
        // Height grows by 32 for each started block of 8 characters of intro text. For example, 20
        // characters give ceil(2.5) = 3 blocks, so the height is 96.
        float height = Mathf.CeilToInt(cardContent.transform.Find("Text_Info").GetComponent<Text>().text.Length / 8.0f)*32;
        cardContent.GetComponent<RectTransform>().sizeDelta = new Vector2(cardContent.GetComponent<RectTransform>().sizeDelta.x,height);
    }
}
