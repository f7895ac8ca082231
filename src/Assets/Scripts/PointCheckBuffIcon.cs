/*
 * Shows a hover tooltip panel listing a character's buffs, debuffs or intention cards. Which list
 * it shows depends on the name of the GameObject this component sits on. Pointer enter activates
 * ContentPanel, fills it with one BuffContentUI prefab instance per entry and sizes the panel to
 * fit. Pointer exit destroys those instances and hides the panel, so each hover starts from an
 * empty panel. The character comes from the nearest CharacterInstance among the parents.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class PointCheckBuffIcon : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
{
    public GameObject ContentPanel;

    /// <summary>
    /// Semi-transparent tints with alpha 208 of 255: green for buff panels and entries, blue for
    /// intention entries.
    /// </summary>
    private Color32 Green = new Color32( 226, 240, 217,208 );
    private Color32 Blue = new Color32(189,215,238, 208 );
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        ContentPanel.SetActive( true );
        GameData.Character Charainfo = GetComponentInParent < GameData.CharacterInstance >().Me;
        List<GameData.Buff> list = new List<GameData.Buff>();
        // The GameObject name selects the mode; any other name only activates the panel.
        switch (transform.name)
        {
            case "Buff":
                
                
                foreach ( GameData.Buff buff in Charainfo.BuffList)
                {
                  
                    // White cards count as buffs here and black cards as debuffs in the next case;
                    // other colours appear in neither list.
                    if(buff.BuffCard.Card_Color == GameData.Clique_Color.White )
                    {
                       
                        list.Add(buff);
                    }
                }

                ContentPanel.GetComponent<Image>().color = Green;
                SetBuffPanel(Charainfo, list);
                break;
            case "Debuff":
            
                foreach (GameData.Buff buff in Charainfo.BuffList)
                {
                    if (buff.BuffCard.Card_Color == GameData.Clique_Color.Black)
                    {
                        list.Add(buff);
                    }
                }

            
           
                SetBuffPanel(Charainfo, list);
                break;
            case "HeroIntention":
                float Height = 0;
                foreach(GameData.Card card in Charainfo.B_TiggerCards)
                {
                    GameObject Hero_Buff = (GameObject)Instantiate(Resources.Load("Prefabs/CharacterInstance/BuffContentUI"), ContentPanel.transform);
                    Hero_Buff.GetComponent<Image>().color = Blue;
                    Hero_Buff.GetComponentInChildren<Image>().color = Blue;
                    Hero_Buff.transform.Find("Text_Title").GetComponent<Text>().text = card.CardTitle;
                    Hero_Buff.transform.Find("Text_Info").GetComponent<Text>().text = card.bUpdated ? card.UpdatedIntro : card.CardIntro;

                    
                    // Height grows by 32 for each started block of 8 characters in the shown
                    // intro, e.g. 20 characters give ceil(2.5) = 3 blocks, so 96.
                    float Hero_BuffHeight = Mathf.CeilToInt( Hero_Buff.transform.Find("Text_Info").GetComponent<Text>().text.Length / 8f) * 32;
                    Hero_Buff.GetComponent<RectTransform>().sizeDelta = new Vector2(Hero_Buff.GetComponent<RectTransform>().sizeDelta.x, Hero_BuffHeight );
                    Height += Hero_BuffHeight;

                }
                // Panel height is the sum of all entry heights; with no trigger cards it becomes
                // 0.
                ContentPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ContentPanel.GetComponent<RectTransform>().sizeDelta.x, Height);
                break;
            default:break;
        }
    }

    void SetBuffPanel(GameData.Character me,List<GameData.Buff> buffs)
    {
        // Ends up as the height of the last created entry, read from its RectTransform, and the
        // panel sizing treats every entry as that height; it stays 1 for an empty list.
        float Height = 1;
        int Debuff_Num = 0;
        int Buff_Num = 0;
        foreach (GameData.Buff buff in buffs)
        {
            GameObject Instance_Buff = (GameObject)Instantiate(Resources.Load("Prefabs/CharacterInstance/BuffContentUI"), ContentPanel.transform);
       
            if (transform.name == "Buff")
            {
                Instance_Buff.GetComponent<Image>().color = Green;
                Instance_Buff.GetComponentInChildren<Image>().color = Green;
            }
            // A stack count above 0 is appended to the title, e.g. stack 3 adds "( 3层)".
            string Title = buff.BuffCard.CardTitle + ( buff.stack>0?"( "+buff.stack +"层)" : string.Empty) ;
            string Intro = buff.BuffCard.CardIntro;


            Instance_Buff.transform.Find("Text_Title").GetComponent<Text>().text = Title;
            Instance_Buff.transform.Find("Text_Info").GetComponent<Text>().text = Intro;
            Height = Instance_Buff.GetComponent<RectTransform>().rect.height;


         

        }

        foreach (GameData.Buff buff in buffs)
        {
            if (buff.BuffCard.Card_Color == GameData.Clique_Color.Black)
            {
                Debuff_Num ++;
                continue;
            }
                
            else 
            {
                Buff_Num++;
               

            }
        }

        // Callers pass a list already filtered by colour, so the matching count equals
        // buffs.Count; e.g. 3 entries of height 40 make the panel 120 tall.
        float Panel_Num = transform.name == "Buff" ? Buff_Num : Debuff_Num;



        ContentPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ContentPanel.GetComponent<RectTransform>().sizeDelta.x, Panel_Num * Height);
    }

   public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Removes every entry created by OnPointerEnter so the next hover does not add to
        // leftovers.
        foreach (Transform t in ContentPanel.transform)
        {
            Destroy(t.gameObject);
        }

        ContentPanel.SetActive(false);
    }
}
