/*
 * Gives an administrator extra controls: showing the save button, asking the server for the full
 * brainstorm data over the socket client, and storing that data locally.
 */
using UnityEngine;

public class Administrator : MonoBehaviour
{
    GameManager gameManager;
    WS_Client ws;

    public GameObject saveBtn;

    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        ws = FindObjectOfType<WS_Client>();
    }

    public void BeAdministrator()
    {
        if (!saveBtn.activeSelf)
        {
            saveBtn.SetActive(true);
        }

    }
    public void GetFullBrainstormInfo()
    {
        // Without the userRole flag no request is sent.
        if (!gameManager.userRole)
        {
            return;
        }

        ws.CreateRequest("get full json", "");
    }

    public void SaveBrainstormInfo(string brainstormInfo)
    {
        PlayerPrefs.SetString("brainstorm QUADARIA", brainstormInfo);
        PlayerPrefs.Save();
    }

    [System.Serializable]
    private class DataObjectWrapper
    {
        public NewNoteProperties[] dataObjects;
    }

    public static NewNoteProperties[] FromJson<T>(string json)
    {
        // JsonUtility can't parse a top-level array, so the array text is wrapped as the
        // dataObjects field; for example [a,b] becomes {"dataObjects": [a,b]}.
        string newJson = "{\"dataObjects\": " + json + "}";
        DataObjectWrapper wrapper = JsonUtility.FromJson<DataObjectWrapper>(newJson);
        return wrapper.dataObjects;
    }
}
