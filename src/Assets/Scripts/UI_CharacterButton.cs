/*
 * A character button caches its character's data in Start and greys its inset image once current
 * HP is at or below zero. On click, it opens a character panel under the root Canvas, bound to the
 * same instance.
 */
using UnityEngine;
using UnityEngine.UI;
using GameData;

public class UI_CharacterButton : MonoBehaviour
{
    public GameObject Chara_Instance;
    private Character charactor;

    // Start is called before the first frame update
    void Start()
    {
        charactor = Chara_Instance.GetComponent<CharacterInstance>().Me;
    }

    // Update is called once per frame
    void Update()
    {
        if (charactor.B_CurrentHP <= 0)
        {
            transform.Find("Image_Inset").GetComponent<Image>().color = new Color(80f / 255f, 80f / 255f, 80f / 255f);
        }

    }

    public void OnClick_CharacterButton()
    {
        Transform C_Canvas = transform.Find("/Canvas");

        GameObject panel = (GameObject)Instantiate(Resources.Load("UI/CharacterInfo/CharacterPanel"), C_Canvas);
        // Assigned right after Instantiate, before the panel's Start reads it.
        panel.GetComponent<UI_CharacterPanel>().Chara_Instance = Chara_Instance;

    }
}
