// Stand-in for the Unity player's scenes: Unity scenes are not written as files here, so each of the four scenes
// is built in code with just what the game's scripts look up, bind or are called from.
using System;
using System.Linq;
using GameData;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Scenes
    {
        public static void Build(string scene)
        {
            switch (scene)
            {
                case "StartMenu": StartMenu(); break;
                case "SelectCharacter": SelectCharacter(); break;
                case "Prepare": Prepare(); break;
                case "HexBattle": HexBattle(); break;
                default: throw new ArgumentException("no scene " + scene);
            }
        }

        static GameObject Obj(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static GameObject UI(string name, Transform parent, float x = 0, float y = 0, params Type[] components)
        {
            var go = Obj(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
        {
            var t = UI(name, parent, x, y, typeof(Text)).GetComponent<Text>();
            t.text = text;
            return t;
        }

        // a button with a label, its click wired as the inspector wires it (a persistent call)
        static Button Btn(string name, Transform parent, string label, float x, float y, Object target = null, string method = null)
        {
            var b = UI(name, parent, x, y, typeof(Image), typeof(Button)).GetComponent<Button>();
            Label("Text", b.transform, label);
            if (target != null) b.onClick.AddPersistentCall(target, method);
            return b;
        }

        static void Camera(float x, float y, float z, params Type[] components)
        {
            var cam = Obj("Main Camera", null, new[] { typeof(Camera) }.Concat(components).ToArray());
            cam.transform.localPosition = new Vector3(x, y, z);
            cam.transform.localEulerAngles = new Vector3(90, 0, 0);
            cam.GetComponent<Camera>().fieldOfView = 50;
        }

        // a screen-space canvas: its children's positions are screen pixels
        static Transform Canvas()
        {
            // The canvas is fixed at 1920 by 1080 with its centre at (960, 540). In Unity, a
            // screen-space canvas follows the real screen size. A child placed at (0, 300), such
            // as the start menu's title, therefore sits at screen point (960, 840) whatever the
            // window size is.
            var canvas = UI("Canvas", null, 1920 / 2f, 1080 / 2f, typeof(Canvas)).transform;
            ((RectTransform)canvas).sizeDelta = new Vector2(1920, 1080);
            return canvas;
        }

        static void StartMenu()
        {
            Camera(0, 10, 0);
            var canvas = Canvas();
            var menu = Obj("StartMenu", null, typeof(StartMenu)).GetComponent<StartMenu>();
            Label("Title", canvas, "杀戮小队", 0, 300);
            Btn("Button_NewGame", canvas, "新游戏", 0, 100, menu, nameof(global::StartMenu.OnClickButton_NewGame));
            Btn("Button_Continue", canvas, "继续游戏", 0, 0, menu, nameof(global::StartMenu.OnClickButton_Continue));
            Btn("Button_Info", canvas, "信息", 0, -100, menu, nameof(global::StartMenu.OnClickButton_Info));
            Btn("Button_Help", canvas, "帮助", 0, -200, menu, nameof(global::StartMenu.OnClickButton_HelpPanel));
        }

        static readonly string[] HeroFields = { "Health", "Speed", "Strength", "Faith", "Volition", "Wisdom", "Energy", "Draws", "Move", "Range" };
        static readonly string[] HeroLabels = { "生命：", "速度：", "力量：", "信仰：", "意志：", "智慧：", "能量：", "抽牌：", "移动：", "射程：" };

        static void SelectCharacter()
        {
            Camera(0, 10, 0);
            var canvas = Canvas();
            var view = UI("ViewCardPile", canvas);
            Btn("Button_Leave", view.transform, "离开", 800, 450);
            UI("Content", UI("ViewPanel", UI("ScrollRect", UI("CardPanel", view.transform).transform).transform).transform);
            view.SetActive(false);

            var scene = UI("SelectCharacter", canvas, 0, 0, typeof(Scene_SelectCharacter)).transform;
            var panel = UI("CharacterPanel", scene, -500, 0).transform;
            foreach (var group in StaticData.AllHeros.GroupBy(h => h.Chara_Class))
            {
                var buttons = UI("CharacterButton", UI(group.Key.ToString(), panel, 0, 300 - 200 * panel.childCount).transform).transform;
                foreach (var hero in group)
                {
                    var b = Btn("Character_" + hero.CharacterID, buttons, hero.Name, 120 * buttons.childCount, 0);
                    UI("Image_Inset", b.transform, 0, 0, typeof(Image));
                    UI("Image_Frame", b.transform, 0, 0, typeof(Image)).GetComponent<Image>().color = new Color32(214, 175, 55, 255);
                }
            }
            Btn("Button_Start", scene, "开始游戏", 700, -450).interactable = false;

            var info = UI("CharacterInfo", scene, 300, 100).transform;
            Label("Text", UI("CharacterName", info, 0, 350).transform, "");
            Label("Text", UI("CharacterClass", info, 0, 310).transform, "");
            UI("Image", UI("CharacterInset", info, -200, 300).transform, 0, 0, typeof(Image));
            Label("Talent", UI("Text_Talent", info, 0, 250).transform, "");
            Btn("Button_CardPile", info, "查看卡组", 0, -300);
            var board = UI("Text_Borad", info, 200, 0).transform;
            for (int i = 0; i < HeroFields.Length; i++) Label(HeroFields[i], board, HeroLabels[i], 0, 200 - 40 * i);
            UI("Model", UI("ModelPanel", info, -200, 0).transform);
            info.gameObject.SetActive(false);

            var team = UI("TeamPanel", UI("Team", scene, 0, -350).transform).transform;
            for (int i = 0; i < 3; i++)
            {
                var slot = UI("Character_unSelect", team, -150 + 150 * i, 0, typeof(Image), typeof(Button));
                UI("Image_Inset", slot.transform, 0, 0, typeof(Image));
                UI("Image_Frame", slot.transform, 0, 0, typeof(Image));
            }
        }

        static void Prepare()
        {
            Camera(-1.07f, 8, 1.86f);
            Obj("HexManager", null, typeof(HexManager));
            Obj("CharacterList", null);
            var canvas = Canvas();
            Label("Text", UI("Panel_Title", canvas, 0, 480).transform, "");
            var finish = UI("FinishPanel", canvas);
            Label("Text", finish.transform, "恭喜通关！");
            finish.SetActive(false);
            UI("CharacterColumn", canvas, -900, 200);
            var tips = Btn("Button", canvas, "提示", 880, 480).transform;
            var prepare = Obj("Scene_Prepare", null, typeof(Scene_Prepare)).GetComponent<Scene_Prepare>();
            tips.GetComponent<Button>().onClick.AddPersistentCall(prepare, nameof(Scene_Prepare.OnClickButton_Tips));
            Label("Text", UI("Panel", tips).transform, "拖动英雄可以交换阵型位置。");
            tips.Find("Panel").gameObject.SetActive(false);
            prepare.StartFight = Btn("StartFight", canvas, "开始战斗", 800, -450, prepare, nameof(Scene_Prepare.OnClickButton_StartFight));
            prepare.Setting = Btn("Setting", canvas, "设置", 880, 400, prepare, nameof(Scene_Prepare.OnClickButton_Setting));
            prepare.CardPile = Btn("CardPile", canvas, "卡组", -800, -450, prepare, nameof(Scene_Prepare.OnClickButton_CardPile));
        }

        static void HexBattle()
        {
            Camera(-3.2f, 14, 4.34f, typeof(CameraController));
            Obj("HexManager", null, typeof(HexManager));
            Obj("CharacterList", null);
            var canvas = Canvas();
            var hand = UI("HandPanel", canvas, 0, -420, typeof(HandLayoutManager));
            ((RectTransform)hand.transform).sizeDelta = new Vector2(1000, 250);
            Btn("DrawPile", canvas, "0", -850, -450);
            Btn("DiscardPile", canvas, "0", 850, -450);
            Btn("ExilePile", canvas, "0", 850, -350);
            Btn("Button_Move", canvas, "移动", 650, -300);
            Btn("Button_EndAction", canvas, "结束行动", 800, -250);
            Btn("Setting", canvas, "设置", 880, 480);
            var noti = UI("NotificaionPanel", canvas, 0, 200, typeof(Image));
            Label("Text", noti.transform, "");
            var bar = UI("AT_Bar", canvas, 400, 480);
            ((RectTransform)bar.transform).sizeDelta = new Vector2(800, 80);
            Label("Text", UI("Mana", canvas, -850, -300).transform, "");
            UI("CharacterColumn", canvas, -900, 200);
            var input = UI("InputField", canvas, -700, 480, typeof(InputField));
            Obj("BattleManager", null, typeof(BattleManager), typeof(CardManager), typeof(SkillManager), typeof(Scene_Battlefield));
            Obj("TestCommand", null, typeof(TestCommand)).GetComponent<TestCommand>().InputFieldGO = input;
        }
    }
}
