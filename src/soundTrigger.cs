/*
 * Plays praise sounds once when the local player enters this trigger, if sounds are enabled and no
 * speedrun is active.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class soundTrigger : MonoBehaviour
{
    public bool isEnabled;
    public bool isPlayed;

    public AudioClip audio_Impressive;
    public bool isImpressive;
    public AudioClip audio_Perfect;
    public bool isPerfect;
    public AudioClip audio_Godlike;
    public bool isGodlike;

    public AudioSource audio_source;

    void Start()
    {
        // Only a stored 1 enables sounds; a missing key reads as 0.
        if(PlayerPrefs.GetInt("enableSoundSp1") == 1)
        {
            isEnabled = true;
        }
        else
        {
            isEnabled = false;
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if(isEnabled && !Globals.isSpeedrun)
        {
            // Only the locally owned object counts. Every flagged clip plays, so several can
            // overlap, and isPlayed blocks later entries.
            if (other.gameObject.GetComponent<PhotonView>().isMine && !isPlayed)
            {
                if (isImpressive)
                {
                    audio_source.PlayOneShot(audio_Impressive);
                }
                if (isPerfect)
                {
                    audio_source.PlayOneShot(audio_Perfect);
                }
                if (isGodlike)
                {
                    audio_source.PlayOneShot(audio_Godlike);
                }

                isPlayed = true;
            }
        }
    }
}
