/*
 * Turns its object by -150 degrees per second about Z, and can set its rotation back to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class fistmerightround : MonoBehaviour {

    // Update is called once per frame
    void Update()
    {
        transform.Rotate (0, 0, -150*Time.deltaTime);
    }

    public void ResetRotatiom(){
        GetComponent<RectTransform>().eulerAngles = new Vector3 (0,0,0);
    }


}
