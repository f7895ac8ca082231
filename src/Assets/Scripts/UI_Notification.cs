/*
 * Configures a dialog in Start according to NotiType. Type 1 hides Yes and No, shrinks the text
 * and changes the bottom offset of the text's parent; type 2 keeps both buttons; any other value
 * throws. Yes runs Event, clears its listeners and closes the dialog, while Leave just closes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_Notification : MonoBehaviour
{
    public Text Title;
    public Text Notification;
    public Button Yes;
    public Button No;
    public Button Leave;
    public UnityEngine.Events.UnityEvent Event;
    public int NotiType = 2;

    // Start is called before the first frame update
    void Start()
    {
        switch (NotiType)
        {
            case 1:
                Yes.gameObject.SetActive(false);
                No.gameObject.SetActive(false);
                Title.text = "公告";
                Notification.fontSize = 14;
                RectTransform rt = Notification.transform.parent.GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(0, 10);
                break;
            case 2:
                Title.text = "通知";
                break;
            default:
                // Thrown from Start, so a bad NotiType surfaces when the dialog first runs, after
                // its creator has had the chance to set the field.
                throw new Exception("错误的NotiType识别码：" + NotiType);

        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClickButton_Leave()
    {
        Destroy(gameObject);
    }

    public void OnClickButton_Yes()
    {
        Event.Invoke();
        Event.RemoveAllListeners();
        Destroy(gameObject);
    }
}
