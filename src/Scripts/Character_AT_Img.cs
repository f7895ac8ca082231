/*
 * Sets up a character's icon from the CharacterInstance on T_charactor: loads its sprite, names
 * the object after the character and makes its button select that character. ShowIcon toggles the
 * direct children.
 */
using GameData;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Character_AT_Img : MonoBehaviour
{
    public Transform T_charactor;

    // Use this for initialization
    void Start()
    {
        Character C = T_charactor.GetComponent<CharacterInstance>().Me;
        // Resources.Load returns null when no sprite exists at this path, which leaves the image
        // empty.
        transform.Find("GroundMask/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Characters/" + C.InsetID);
        name = C.Name;
        transform.GetComponentInChildren<Button>().onClick.AddListener(() => { OnClick_Character_AT_Img(); });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClick_Character_AT_Img()
    {
        T_charactor.GetComponent<CharacterInstance>().SelectedCharacter(true);
    }

    //控制显示
    public void ShowIcon(bool enable)
    {
        foreach (Transform T in transform)
        {
            T.gameObject.SetActive(enable);
        }
    }
}
