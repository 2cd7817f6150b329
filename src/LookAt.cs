/*
 * Copies the main camera's forward to this object after every frame's updates.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
    void LateUpdate()
    {
        transform.forward = Camera.main.transform.forward;
    }
}
