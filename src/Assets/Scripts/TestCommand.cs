/*
 * Debug console for a battle scene. Text submitted in the linked input field is read as a command.
 * "1" shakes every character under "/CharacterList", and "card<id>" adds a copy of that card to
 * the hand. Any other text is split on spaces and calls a public method of this class by name,
 * with one integer argument.
 */
using System.Collections.Generic;
using GameData;
using UnityEngine;
using UnityEngine.UI;

public class TestCommand : MonoBehaviour {

    public GameObject InputFieldGO;
    // Use this for initialization
    void Start()
    {
        InputField Inputfield = InputFieldGO.GetComponentInChildren<InputField>();
        // onEndEdit fires when editing of the field ends, so each submitted string is handled
        // once.
        Inputfield.onEndEdit.AddListener(OnInputTestCommand);
    }

    public void OnInputTestCommand(string command)
    {
        Debug.Log(command);
        if (command == "1")
        {
            foreach (Transform child in gameObject.transform.Find("/CharacterList"))
            {
                StartCoroutine(child.GetComponent<GameData.CharacterInstance>().SetModelShake(-1));
            }
            
        }

        else if (command.StartsWith("card") || command.StartsWith("Card"))
        {
            // Strips the four-letter prefix, so "card12" leaves "12". int.TryParse allows
            // surrounding spaces, so "card 12" also works. Non-numeric text is ignored.
            command = command.Substring(4);
            Debug.Log(command);
            int cardId;
            if (int.TryParse(command, out cardId))
            {
                List<GameData.Card> cardlist = GameData.StaticData.GetCardList();
                CardManager.INSTANCE.CreateCardToHandpanel(new GameData.Card(StaticData.GetCard(cardlist, cardId, false)));
            }
        }
        else
        {
            string[] strArrays = command.Split(' ');
            Debug.Log(this.GetType());
            // GetMethod by name alone finds only public methods, so "SetEnergy 3" runs
            // SetEnergy(3). A name with no match, or no argument, returns quietly.
            System.Reflection.MethodInfo method = this.GetType().GetMethod(strArrays[0]);
            if (method == null || strArrays.Length < 2) return;
            // int.Parse throws a FormatException on a non-numeric argument such as "SetEnergy x".
            int param1 = int.Parse(strArrays[1]);
            Debug.Log(strArrays[0]);
            Debug.Log(method);
            method.Invoke(this, new object[] { param1 });
        }
    }

    public void SetEnergy(int nEnergy)
    {
        // Acts on the character whose turn it is. It sets the energy value directly and then
        // redraws that character's energy UI.
        if (BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>() != null)
        {
            BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().Me.B_Energy = nEnergy;
            BattleManager.INSTANCE.T_ActChara.GetComponent<CharacterInstance>().SetEnergeUI();
        }
    }

    public void GetBuff(int buffID)
    {
        Transform Tf_Act = BattleManager.INSTANCE.T_ActChara;
        // Applies the buff with the active character as both source and target.
        BattleRules.DealBuff(Tf_Act, Tf_Act, buffID, 2);
    }

    private void Lesson1()
    {
        for (int i = 1; i < 100; i++)
        {
            UnityEngine.Debug.Log(i);
        }
        //示范：输出1—100之间的偶数
        //解法：偶数是能被2整除的整数。可以用 “取模”(%)运算符判断一个数是否为偶数
        for (int x= 1; x < 100; x++)
        {
            if (x % 2 == 0)
            {
                UnityEngine.Debug.Log(x);
            }
        }
        //示范：输出1—100之间的奇数
        //解法：奇数是不能被2整除的整数。可以用 “取模”(%)运算符判断一个数是否为奇数
        for (int index = 1; index < 100; index++)
        {
            if (index % 2 == 1)
            {
                UnityEngine.Debug.Log(index);
            }
        }
        //示范：输出100以内的质数。(质数是指在大于1的整数中，除了1和它本身以外不再有其他因数的数)
        //解法：双重循环；除数从2开始到被除数，当余数为0，结束循环
        for (int i = 2; i < 100; i++)
        {
            bool isZhiShu = true;
            for (int j = 2; j <= i; j++)
            {
                if (i % j == 0 && i != j)
                {
                    isZhiShu = false;
                    break;
                }
            }
            if (isZhiShu)
            {
                UnityEngine.Debug.Log(i);
            }
        }

        //示范：打印出1到100乘积大于50的偶数
        //解法：与运算(&&)，非常简单的的用法；
        for (int i = 1; i < 100; i++)
        {
            if (i * i > 50 && i % 2 == 0)
            {
                UnityEngine.Debug.Log(i);
            }
        }

        //示范：打印出1到100乘积大于50或者为偶数
        //解法：或运算(||)，定要注意，这里或运算符前后两个条件只要有一个条件满足，则进入判断内部。
        //注意：在C#中，“&&”与“&”是不等价的。“&&”运算符在它的第一个操作数为false时，已经能够判断出整个表达式的结果为false了，不继续执行第二个操作数；而使用“&”则会继续执行第二个操作数。
        for (int i = 1; i < 100; i++)
        {
            if (i * i > 50 || i % 2 == 0)
            {
                UnityEngine.Debug.Log( i);
            }
        }

        //示范：输出1-100的正整数之和
        //解法：定义一个变量，保存当前循环的和，这样循环完后的得到结果就是 1到100 的综合了。
        int total = 0;
        for (int p = 1; p <= 100; p++)
        {
            total += p;
        }
        // After p runs from 1 to 100 inclusive, total is 5050.
        UnityEngine.Debug.Log(total);

        for (int i = 100; i > 1; i--)
        {
            if (i * i < 100)
            {
                UnityEngine.Debug.Log(i);
                break;
            }
        }

        //示范：输出结果为“232.35222”的值
        UnityEngine.Debug.Log(232.35222f);

        // i / 10 is the tens digit, so 1 plus it is even only for odd tens digits. That prints
        // 10–19, 30–39, 50–59, 70–79 and 90–99.
        for (int i = 10; i <= 99; i++)
        {
            if ((1 + i / 10) % 2 == 0)
            {
                UnityEngine.Debug.Log(i);
            }
        }
    }
}
