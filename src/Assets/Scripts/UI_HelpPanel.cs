using UnityEngine;
using UnityEngine.UI;

public class UI_HelpPanel : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    public void OnClick_Label(Transform T_Button)
    {
        // The content page must have the same name as the button, and moving both last draws them
        // above the other tabs.
        Transform Content = transform.Find("ContentPanel/" + T_Button.name);
        T_Button.SetAsLastSibling();
        Content.SetAsLastSibling();
    }

    public void OnClick_Leave()
    {
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
