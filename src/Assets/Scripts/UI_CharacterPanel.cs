/*
 * Fills a character info panel once in Start from the CharacterInstance it was given, appending
 * each stat to its label's existing text. SetText and SetHealth format base values against
 * in-battle values. SetPassiveSkillInfo adds progress notes for some passive skills, read from the
 * character's custom values.
 */
using UnityEngine;
using UnityEngine.UI;
using GameData;

public class UI_CharacterPanel : MonoBehaviour
{
    public GameObject Chara_Instance;

    // Start is called before the first frame update
    void Start()
    {
        // The cast requires Me to be a Hero: CharacterID, Move and Draws come through the Hero
        // view, and the other stats come from the same object as a Character.
        Hero hero = (Hero)Chara_Instance.GetComponent<CharacterInstance>().Me;
        Character charactor = Chara_Instance.GetComponent<CharacterInstance>().Me;
        transform.Find("Panel/CharacterInset/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Characters/" + hero.CharacterID.ToString());
        transform.Find("Panel/CharacterName/Text").GetComponent<Text>().text = hero.Name;
        // These labels use +=, so the prefab's own label text stays in front of each value.
        transform.Find("Panel/Text_Borad/Energy").GetComponent<Text>().text += charactor.Energy;
        transform.Find("Panel/Text_Borad/Range").GetComponent<Text>().text += SetText(charactor.Range, charactor.B_Range);
        transform.Find("Panel/Text_Borad/Move").GetComponent<Text>().text += hero.Move;
        transform.Find("Panel/Text_Borad/Draw").GetComponent<Text>().text += hero.Draws.ToString();
        transform.Find("Panel/Text_Borad/Health").GetComponent<Text>().text += SetHealth(charactor.Health, charactor.B_CurrentHP);
        transform.Find("Panel/Text_Borad/Speed").GetComponent<Text>().text += SetText(charactor.Speed, charactor.B_Speed);
        transform.Find("Panel/Text_Borad/Strength").GetComponent<Text>().text += SetText(charactor.Strength, charactor.B_Strength);

        transform.Find("Panel/Text_Borad/Faith").GetComponent<Text>().text += SetText(charactor.Faith, charactor.B_Faith);
        transform.Find("Panel/Text_Borad/Volition").GetComponent<Text>().text += SetText(charactor.Volition, charactor.B_Volition);
        transform.Find("Panel/Text_Borad/Wisdom").GetComponent<Text>().text += SetText(charactor.Wisdom, charactor.B_Wisdom);
        transform.Find("Panel/Text_Talent/Talent").GetComponent<Text>().text = SetPassiveSkillInfo(charactor);
        transform.Find("Panel/Describe").GetComponent<Text>().text = charactor.ActorLine;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClickButton_Leave()
    {
        Destroy(gameObject);
    }

    private string SetText(int Property, int BattleProperty)
    {
        string Text = Property.ToString();
        // Shows the base value with the battle difference as a signed suffix: base 5 and battle 7
        // give "5 + 2", battle 3 gives "5 - 2", and equal values give just "5".
        int temp = BattleProperty - Property;
        if (temp > 0)
        {
            Text = Text + " + " + temp.ToString();
        }
        else if (temp < 0)
        {
            Text = Text + " - " + Mathf.Abs(temp).ToString();
        }
        return Text;
    }

    private string SetHealth(int hp, int Bhp)
    {
        string Text = Bhp.ToString();
        // Shows current over max only while current HP is above zero: 12 and 30 give "12 / 30",
        // while 0 or below shows the current value alone.
        if (Bhp > 0)
        {
            Text = Text + " / " + hp.ToString();
        }
        return Text;
    }

    private string SetPassiveSkillInfo(Character charactor)
    {
        string Text = charactor.PassiveSkillInfo;
        // Only passive IDs 6, 2 and 4 get a progress note, read from the custom value named after
        // the ID; a missing value or any other ID leaves the description unchanged.
        switch (charactor.PassiveSkillID)
        {
            case 6:
                CustomValue civ = charactor.customValues.GetCustomValue("PassiveSkill_6");
                if (civ != null)
                {
                    Text = Text + " （已获得" + civ.Value + "点体质）";
                }
                break;

            case 2:
                civ = charactor.customValues.GetCustomValue("PassiveSkill_2");
                if (civ != null)
                {
                    Text = Text + " （目前已使用" + civ.Value + "张金色卡牌）";
                }
                break;

            case 4:
                civ = charactor.customValues.GetCustomValue("PassiveSkill_4");
                if (civ != null)
                {
                    Text = Text + " （已获得" + civ.Value + "点意志）";
                }
                break;
        }
        return Text;
    }

}
