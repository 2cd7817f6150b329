/*
 * Passes this trigger's respawnID and the entering object's PhotonView to gameManager.setRespawn.
 */
using UnityEngine;

public class respawnTrigger : MonoBehaviour
{
    public int respawnID;

    void OnTriggerEnter(Collider other)
    {
            FindObjectOfType<gameManager>().setRespawn(respawnID, other.gameObject.GetComponent<PhotonView>());
    }
}
