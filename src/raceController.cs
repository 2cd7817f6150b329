/*
 * Runs the countdown, start and finish of a networked race and the race texts, all driven from
 * Update each frame. The countdown's origin is a start time shared through the room property
 * "val". A new value restarts the wait for every client, and OnPhotonCustomRoomPropertiesChanged
 * copies it into racetimer. One client publishes a new value when the countdown times out with a
 * lone player, or in RaceWinnerSet. racebegan is true during the countdown and false during the
 * race: RaceBegin clears it and the RaceFinish RPC sets it again. Finish and cheat messages arm
 * short timers that Update runs down before restarting the game through gameManager.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class raceController : Photon.MonoBehaviour
{
    /// <summary>
    /// Racer nicknames joined with '~', rebuilt every frame; empty when no BHopController exists.
    /// </summary>
    public string curplayers;
    public string curspectators;
    /// <summary>
    /// Alpha the fading message in raceUIs[1] loses per second; at 2, a fully opaque message is
    /// gone in half a second.
    /// </summary>
    public float animatespeed;

    /// <summary>
    /// Used by position: 0 countdown, 1 fading message, 2 player count, 3 name list, 4 a panel
    /// hidden when the countdown ends; five entries are read.
    /// </summary>
    public UnityEngine.UI.Text[] raceUIs;
    /// <summary>
    /// Seconds since the race itself started, held at 0 during the countdown.
    /// </summary>
    public float racingtimemain;

    /// <summary>
    /// Countdown length in seconds, counted from the shared start time.
    /// </summary>
    double maxtime = 30;

    /// <summary>
    /// Shared start time in PhotonNetwork.time seconds; racetimer2 holds how long ago it was.
    /// </summary>
    double racetimer = 0;
    double racetimer2 = 0;

    /// <summary>
    /// Set only by RaceWinnerSet on the client that reported the win and cleared by RaceBegin;
    /// picks which finish text is shown.
    /// </summary>
    bool thisWinner;
    int WinnerBP;

    public bool racebegan;

    gameManager gm;

    /// <summary>
    /// Seconds left before a restart asked for by CheaterInform; negative means none is pending.
    /// </summary>
    float localresettimer = -1f;
    /// <summary>
    /// Drops to 0 after the spectator's "Race started!" message so it shows once.
    /// </summary>
    int racestartedwinact = 1;

    void Start()
    {
        gm = FindObjectOfType<gameManager>();
        // Race scenes open in the countdown phase.
        racebegan = Globals.isRace;

        if (Globals.isRace && Globals.isMP_SpectatorView)
            Time.timeScale = 1f;
    }

    public void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        // The start time travels as an invariant-culture string, so it parses the same on clients
        // whose locale uses a decimal comma.
        if (propertiesThatChanged.ContainsKey("val"))
            racetimer = Double.Parse(propertiesThatChanged["val"].ToString(), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Starts above 1 so the first Update fills the player list at once.
    /// </summary>
    float updateinfotimer = 1f;

    void Update()
    {
        // The room's racers and spectators, by their nicknames.
        curplayers = string.Join("~", FindObjectsOfType<BHopController>().Select(c => c.photonView.owner.NickName));
        curspectators = string.Join("~", FindObjectsOfType<BHopSpectator>().Select(c => c.photonView.owner.NickName));

        if (Globals.isRace && raceUIs[2] != null && !raceUIs[2].gameObject.activeInHierarchy)
        {
            raceUIs[2].gameObject.SetActive(true);
        }

        if (Globals.isRace && Globals.isMP_SpectatorHost && racebegan && raceUIs[0] != null && !raceUIs[0].gameObject.activeInHierarchy)
        {
            raceUIs[0].gameObject.SetActive(true);
        }

        if (Globals.isRace)
        {
            if (Globals.isMP_SpectatorView && racestartedwinact > 0 && raceUIs[1] != null && !raceUIs[1].gameObject.activeInHierarchy)
            {
                gm.startText.SetActive(false);
                raceUIs[1].gameObject.SetActive(true);
                raceUIs[1].text = "Race started!";
                raceUIs[1].color = new Color(raceUIs[1].color.r, raceUIs[1].color.g, raceUIs[1].color.b, 1f);
                racestartedwinact = 0;
            }

            if (PhotonNetwork.room != null && raceUIs[2] != null)
            {
                updateinfotimer += Time.deltaTime;

                // Roughly once a second; the timer is reset only when someone is listed, so with
                // nobody found the refresh runs every frame.
                if (updateinfotimer > 1)
                {
                    string[] players = new string[0];
                    string[] spectators = new string[0];

                    // Splitting an empty string yields one empty name, so empty lists are kept at
                    // length zero.
                    if (curplayers.Length > 0)
                        players = curplayers.Split('~');
                    if (curspectators.Length > 0)
                        spectators = curspectators.Split('~');

                    int pllen = players.Length + spectators.Length;

                    raceUIs[2].text = "Players: " + pllen;

                    // Each name line ends in a newline, so n names split into n + 1 parts: two
                    // racers and one spectator give four. The list is rebuilt only when that count
                    // changes.
                    if (raceUIs[3].text.Split('\n').Length != pllen + 1)
                    {
                        raceUIs[3].text = string.Empty;

                        for (int i = 0; i < players.Length; i++)
                        {
                            raceUIs[3].text += players[i] + "\n";
                        }

                        for (int i = 0; i < spectators.Length; i++)
                        {
                            raceUIs[3].text += spectators[i] + " (spectator)\n";
                        }
                    }
                    if (curplayers.Length > 0 || curspectators.Length > 0)
                        updateinfotimer = 0f;
                }
            }

            // Runs down only on the spectator host; starting from CheaterInform's 1.1, it drops
            // under 1 after about 0.1 s and the game restarts.
            if (localresettimer > 0f && Globals.isMP_SpectatorHost)
            {
                localresettimer -= Time.deltaTime;

                if (localresettimer < 1f)
                {
                    gm.gameRestart();
                    localresettimer = -1f;
                }
            }

            // Same pattern for a finish: RaceFinish sets 1.1, and after about 0.1 s the result
            // text is shown and the local player restarted.
            if (Globals.raceresettime > 0f && Globals.isMP_SpectatorHost && raceUIs[0] != null)
            {
                // Undoes the freeze RaceReady applies in the last seconds of the countdown.
                Time.timeScale = 1f;

                Globals.raceresettime -= Time.deltaTime;

                if (Globals.raceresettime < 1f)
                {
                    raceUIs[0].gameObject.SetActive(true);
                    raceUIs[1].gameObject.SetActive(true);
                    raceUIs[1].color = new Color(raceUIs[1].color.r, raceUIs[1].color.g, raceUIs[1].color.b, 1f);
                    if (thisWinner)
                    {
                        if (WinnerBP > 0)
                        {
                            raceUIs[1].text = "You win!!!\nTime: " + Globals.raceWTime + "\nYou earned: " + WinnerBP + " BP";
                        }
                        else
                        {
                            raceUIs[1].text = "You win!\nEveryone left the map.";
                        }
                    }
                    else
                    {
                        raceUIs[1].text = Globals.raceWName + " wins!!!\nTime: " + Globals.raceWTime;
                    }

                    gm.startText.SetActive(false);

                    if (gm.playerLocal != null)
                    {
                        gm.gameRestart();
                    }
                    Globals.raceresettime = -1f;
                }
            }
        }
        // Fades the message by lowering alpha each frame and hides it once transparent; every
        // place that shows it first resets alpha to 1.
        if (Globals.isRace && raceUIs[1] != null && raceUIs[1].gameObject.activeInHierarchy)
        {
            if (raceUIs[1].color.a > 0.0f)
                raceUIs[1].color -= new Color(0, 0, 0, Time.deltaTime * animatespeed);
            else
                raceUIs[1].gameObject.SetActive(false);
        }

        if (Globals.isMP_SpectatorHost)
        {
            if (racebegan)
            {
                racingtimemain = 0f;

                if (PhotonNetwork.room != null)
                {
                    racetimer2 = PhotonNetwork.time - racetimer;

                    if (raceUIs[0] != null)
                    {
                        // The last five seconds form a frozen, large-print count, shown only with
                        // at least two players. With 12 s elapsed the text reads "Race starts in:
                        // 18"; with 26 s elapsed it reads "4" and time freezes; under 0.2 s left
                        // it reads "START". The count reads PhotonNetwork.time, not frame time.
                        bool isReady = (maxtime - racetimer2 < 5 && PhotonNetwork.playerList.Length > 1);
                        RaceReady(isReady);

                        raceUIs[0].text = (isReady ? string.Empty : "Race starts in: ")
                            + ((maxtime - racetimer2) < 0.2 && isReady ? "START" : Math.Ceiling((maxtime - racetimer2)).ToString());
                    }

                    // Within the first second past the countdown, a race starts if there are two
                    // or more players, and a lone player gets a fresh start time so the countdown
                    // repeats. More than a second late, obmanka's changeMode is called instead.
                    if (racetimer2 > maxtime)
                    {
                        if (racetimer2 - maxtime > 1)
                        {
                            if (Globals.isMP_SpectatorHost)
                            {
                                FindObjectOfType<obmanka>().changeMode();
                            }
                        }
                        else if (PhotonNetwork.playerList.Length > 1)
                        {
                            RaceBegin();
                        }
                        else
                        {
                            racetimer = PhotonNetwork.time;

                            if (PhotonNetwork.room != null)
                            {
                                PhotonNetwork.room.SetCustomProperties(new Hashtable()
                                {
                                    {"map",(Globals.isRace? SceneManager.GetActiveScene().name+":" +Globals.raceMap  + (Globals.racePass.Length>0? "private:" + Globals.racePass : String.Empty) : SceneManager.GetActiveScene().name)},
                                    {"val",PhotonNetwork.time.ToString(CultureInfo.InvariantCulture)}
                                });
                            }
                        }
                    }
                }
            }
            else if (Globals.isRace)
            {
                // An empty racer list also splits into one element. With one racer or none left,
                // that name is reported with BP -1, which awards nothing and selects the "Everyone
                // left the map" text.
                if (curplayers.Split('~').Length == 1)
                {
                    RaceWinnerSet(curplayers.Split('~')[0], Globals.Time.ToString(), -1);
                }

                // Now minus start time minus the countdown: with a start of 100 and a 30 s
                // countdown, at 145 this gives 15.
                racingtimemain = (float)(PhotonNetwork.time - racetimer - maxtime);
            }
        }
    }

    /// <summary>
    /// When v is true, it hides the death and message screens, puts the local player back at the
    /// start pose, enlarges the countdown text and freezes time. When false, it unfreezes time and
    /// restores the small bottom-aligned label.
    /// </summary>
    void RaceReady(bool v)
    {
        if (v)
        {
            if (gm.deadScreen.activeInHierarchy) gm.deadScreen.SetActive(false);
            if (raceUIs[4] != null && raceUIs[4].gameObject.activeInHierarchy) raceUIs[4].gameObject.SetActive(false);
            if (raceUIs[1] != null && raceUIs[1].gameObject.activeInHierarchy) raceUIs[1].gameObject.SetActive(false);

            if (gm.playerLocal != null)
            {
                gm.playerLocal.transform.position = gm.playerStartPos;
                gm.playerLocal.transform.rotation = gm.playerStartRot;
            }

            raceUIs[0].alignment = TextAnchor.MiddleCenter;
            raceUIs[0].fontSize = 150;

            if (Time.timeScale > 0) Time.timeScale = 0f;
        }
        else
        {
            if (Time.timeScale == 0) Time.timeScale = 1f;
            raceUIs[0].alignment = TextAnchor.LowerCenter;
            raceUIs[0].fontSize = 50;
        }
    }

    /// <summary>
    /// Hides the countdown and message texts and restarts the game so racers begin together;
    /// clearing thisWinner keeps a later result from being shown as this client's win.
    /// </summary>
    void RaceBegin()
    {
        racebegan = false;
        thisWinner = false;
        raceUIs[0].gameObject.SetActive(false);
        raceUIs[1].gameObject.SetActive(false);
        raceUIs[4].gameObject.SetActive(false);
        gm.gameRestart();
    }

    /// <summary>
    /// inftype 0 shows the bad-time text and any other value the early-start text; either way, a
    /// restart follows through localresettimer about 0.1 s later on the spectator host.
    /// </summary>
    public void CheaterInform(int inftype)
    {
        raceUIs[1].gameObject.SetActive(true);
        raceUIs[1].color = new Color(raceUIs[1].color.r, raceUIs[1].color.g, raceUIs[1].color.b, 1f);
        if (inftype == 0)
        {
            raceUIs[1].text = "Unreal time, try again!";
        }
        else
        {
            raceUIs[1].text = "Wait for start!";
        }
        
        localresettimer = 1.1f;
    }

    /// <summary>
    /// On the winning client, BP above 0 is credited and a new start time is published, so every
    /// client's next countdown begins now. The RaceFinish RPC then tells all clients, this one
    /// included, who won and in what time.
    /// </summary>
    public void RaceWinnerSet(string winnername, string winnertime, int BP)
    {
        thisWinner = true;
        WinnerBP = BP;
        if (BP > 0)
        {
            Globals.receivePoints(BP);
        }

        racetimer = PhotonNetwork.time;
        PhotonNetwork.room.SetCustomProperties(new Hashtable()
        {
            {"map",(Globals.isRace? SceneManager.GetActiveScene().name+":" +Globals.raceMap + (Globals.racePass.Length>0? "private:" + Globals.racePass : String.Empty) : SceneManager.GetActiveScene().name)},
            {"val",PhotonNetwork.time.ToString(CultureInfo.InvariantCulture)}
        });
        GetComponent<PhotonView>().RPC("RaceFinish", PhotonTargets.All,  winnername, winnertime);
    }

    /// <summary>
    /// Runs on every client: stores the result for the text Update shows once raceresettime runs
    /// down, and returns to the countdown phase. In spectator view it also calls sendExit, then
    /// changeMode, on obmanka2.
    /// </summary>
    [PunRPC]
    public void RaceFinish(string winnername, string winnertime)
    {
        Globals.raceWName = winnername;
        Globals.raceWTime = winnertime;
        Globals.raceresettime = 1.1f;
        racebegan = true;
        if(Globals.isMP_SpectatorView)
        {
            FindObjectOfType<obmanka2>().sendExit();
            FindObjectOfType<obmanka2>().changeMode();
        }
    }
}
