/*
 * Waits each frame until the ExcelParser on this object has read its data, then compares the first
 * "Versions" value with curVersion once and shows the message if it is newer.
 */
using UnityEngine;

public class UpdatesCheker : MonoBehaviour
{
    public int curVersion;
    public GameObject message;
    private ExcelParser EP;
    private bool check;

    // Use this for initialization
    void Start()
    {
        EP = GetComponent<ExcelParser>();
    }

    // Update is called once per frame
    void Update()
    {
        if(EP.readstate && !check)
        {
            if (int.Parse(EP.GetValueByKey("Versions", 0)) > curVersion)
            {
                message.SetActive(true);
            }
            check = true;
        }
    }
}
