/*
 * Handles the settings panel's buttons. Leave destroys the panel, save-and-quit loads the
 * StartMenu scene, and help creates a help panel under the Canvas and activates it.
 */
using GameData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class UI_Setting : MonoBehaviour
{
    public Button SaveQuit;
    public Button Leave;
    public UnityEvent Event;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void OnClickButton_Leave()
    {
        Destroy(gameObject);
    }
    public void OnClickButton_SaveQuit()
    {
        SceneManager.LoadScene("StartMenu");
    }
    public void OnClickButton_Help()
    {
        Transform CanvasTransform = transform.Find("/Canvas");
        Object HelpPanel = Resources.Load("UI/UI_HelpPanel");
        GameObject Instance = (GameObject)Instantiate(HelpPanel, CanvasTransform.transform);
        Instance.SetActive(true);
    }
}
