/*
 * Switches the game between play modes by rewriting a fixed set of static flags on Globals, so
 * whichever method ran last decides the combination that other code reads. Offline-style modes
 * also turn Photon's offlineMode on, and the multiplayer modes turn it off. Start clears every
 * flag but leaves Photon's setting as it was. isMP_Shadows and isMP_SpectatorView are set to false
 * by every method here. setDifficulty only stores a number.
 */
using UnityEngine;

public class modeManager : MonoBehaviour
{
    /// <summary>
    /// Resets all seven flags to false, isOffline included, but does not touch
    /// PhotonNetwork.offlineMode, so Photon keeps whatever value an earlier call set.
    /// </summary>
    public void Start()
    {
        Globals.isRace = false;
        Globals.isOffline = false;
        Globals.isSpeedrun = false;
        Globals.isSurfMode = false;
        Globals.isMP_Shadows = false;
        Globals.isMP_SpectatorHost = false;
        Globals.isMP_SpectatorView = false;
    }
    public void setMode_Offline()
    {
        Globals.isRace = false;
        Globals.isOffline = true;
        Globals.isSpeedrun = false;
        Globals.isSurfMode = false;        
        Globals.isMP_Shadows = false;
        Globals.isMP_SpectatorHost = false;
        Globals.isMP_SpectatorView = false;
        // With Photon's offline mode on, PUN runs room calls locally without a server connection.
        PhotonNetwork.offlineMode = true;
        print("set setMode_Offline");
    }
    public void setMode_Speedrun()
    {
        Globals.isRace = false;
        Globals.isOffline = true;
        Globals.isSpeedrun = true;
        Globals.isSurfMode = false;        
        Globals.isMP_Shadows = false;
        Globals.isMP_SpectatorHost = false;
        Globals.isMP_SpectatorView = false;
        PhotonNetwork.offlineMode = true;        
        print("set setMode_Speedrun");
    }
    /// <summary>
    /// Surf also sets isSpeedrun, so any code that checks only isSpeedrun treats surf as a speedrun
    /// as well.
    /// </summary>
    public void setMode_Surf()
    {
        Globals.isRace = false;
        Globals.isOffline = true;
        Globals.isSurfMode = true;
        Globals.isSpeedrun = true;        
        Globals.isMP_Shadows = false;
        Globals.isMP_SpectatorHost = false;
        Globals.isMP_SpectatorView = false;
        PhotonNetwork.offlineMode = true;        
        print("set setMode_Surf");
    }    
    public void setMode_MP_Spectator()
    {
        Globals.isRace = false;
        Globals.isOffline = false;
        Globals.isSpeedrun = false;
        Globals.isSurfMode = false;        
        Globals.isMP_Shadows = false;
        Globals.isMP_SpectatorHost = true;
        Globals.isMP_SpectatorView = false;
        PhotonNetwork.offlineMode = false;
        print("set setMode_MP_Spectator");
    }
    /// <summary>
    /// Differs from setMode_MP_Spectator only in setting isSpeedrun to true.
    /// </summary>
    public void setMode_MP_SpectatorWatch()
    {
        Globals.isRace = false;
        Globals.isOffline = false;
        Globals.isSpeedrun = true;
        Globals.isSurfMode = false;
        Globals.isMP_Shadows = false;
        Globals.isMP_SpectatorHost = true;
        Globals.isMP_SpectatorView = false;
        PhotonNetwork.offlineMode = false;
        print("set setMode_MP_SpectatorWatch");
    }
    /// <summary>
    /// Same flags as setMode_MP_SpectatorWatch, with isSurfMode added.
    /// </summary>
    public void setMode_SurfMP()
    {
        Globals.isRace = false;
        Globals.isOffline = false;
        Globals.isSurfMode = true;
        Globals.isSpeedrun = true;        
        Globals.isMP_Shadows = false;
        Globals.isMP_SpectatorHost = true;
        Globals.isMP_SpectatorView = false;
        PhotonNetwork.offlineMode = false;
        print("set setMode_SurfMP");
    }
    /// <summary>
    /// The race modes set isRace. RaceSpeed and RaceSurf set isSpeedrun, but RaceBhop does not.
    /// </summary>
    public void setMode_MP_RaceSpeed()
    {
        Globals.isRace = true;
        Globals.isOffline = false;
        Globals.isSpeedrun = true;
        Globals.isSurfMode = false;
        Globals.isMP_Shadows = false;
        Globals.isMP_SpectatorHost = true;
        Globals.isMP_SpectatorView = false;
        PhotonNetwork.offlineMode = false;
        print("set setMode_MP_RaceSpeed");
    }
    /// <summary>
    /// Same flags as setMode_MP_RaceSpeed, with isSurfMode added.
    /// </summary>
    public void setMode_MP_RaceSurf()
    {
        Globals.isRace = true;
        Globals.isOffline = false;
        Globals.isSurfMode = true;
        Globals.isSpeedrun = true;
        Globals.isMP_Shadows = false;
        Globals.isMP_SpectatorHost = true;
        Globals.isMP_SpectatorView = false;
        PhotonNetwork.offlineMode = false;
        print("set setMode_MP_RaceSpeed");
    }



    /// <summary>
    /// Differs from setMode_MP_Spectator only in setting isRace.
    /// </summary>
    public void setMode_MP_RaceBhop()
    {
        Globals.isRace = true;
        Globals.isOffline = false;
        Globals.isSpeedrun = false;
        Globals.isSurfMode = false;
        Globals.isMP_Shadows = false;
        Globals.isMP_SpectatorHost = true;
        Globals.isMP_SpectatorView = false;
        PhotonNetwork.offlineMode = false;        
        print("set setMode_MP_RaceBhop");
    }
    /// <summary>
    /// Stores id as given. No range is enforced here.
    /// </summary>
    public void setDifficulty(int id)
    {
        Globals.difficulty = id;
    } 
}
