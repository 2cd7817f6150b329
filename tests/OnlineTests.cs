/*
 * Drives whole game runs through Play command scripts against rooms and players placed directly on
 * PhotonServer, covering the lobby room list, sign-in gating, race listing and creation, spectator
 * hosting and viewing, and race timing. Helpers build a room with a map property and a creation
 * time in "val", add bare players, or spawn another player's prefab so its PhotonView can send and
 * receive RPCs. Tests that need rooms before the game connects construct Play with false and call
 * Start later. Assertions read UI text by scene path, PhotonNetwork state, Globals and the RPC
 * strings PhotonServer records.
 */
using System.Globalization;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
    /// <summary>The lobby, spectators and races, with other clients put on the Photon stand-in.</summary>
    public class OnlineTests {
        /// <summary>
        /// Capacity is 100, and "val" is the current PhotonNetwork.time written with the invariant
        /// culture so every client parses it the same way. Each nick becomes a player with no
        /// spawned object.
        /// </summary>
        static Room AddRoom(string name, string map, params string[] nicks) {
            Room room = PhotonServer.AddRoom(name, new Hashtable { { "map", map }, { "val", PhotonNetwork.time.ToString(System.Globalization.CultureInfo.InvariantCulture) } }, 100);
            foreach (string nick in nicks) PhotonServer.AddPlayer(room, nick);
            return room;
        }
        /// <summary>
        /// Spawns the prefab at (3, 1, 0) for a new player. The null-conditional yields null if
        /// nothing was instantiated, otherwise the PhotonView whose viewID leads each RPC string
        /// recorded for it.
        /// </summary>
        static PhotonView Join(Room room, string nick, string prefab) {
            return PhotonServer.Instantiate(room, PhotonServer.AddPlayer(room, nick), prefab, new Vector3(3, 1, 0), Quaternion.identity)?.GetComponent<PhotonView>();
        }
        /// <summary>
        /// Connects through the lobby first, then Play.Level picks the mode and map, so the level
        /// loads online.
        /// </summary>
        static Play Online(string mode, string map = "bhop_blocks") {
            return new Play().ToMenu().Run("tap lobby/enter", "wait 0.1").Level(mode, map).Run("wait 0.1");
        }

        [Fact]
        public void LobbyListsRoomsAndSortsPerMapCountsInTheirGroups() {
            // Play(false) resets static state without starting, so all four rooms exist before the
            // game connects.
            Play p = new Play(false);
            AddRoom("bhop_blocks", "bhop_blocks", "a", "b");
            AddRoom("bhop_sand", "bhop_sand", "a", "b", "c");
            AddRoom("bhop_platinum", "bhop_platinum", "a");
            // The room name differs from its map: the lobby entry is keyed by the name, while the
            // _speed suffix puts its count under speedmaps.
            AddRoom("bhop_cave_speed", "bhop_cave", "a");
            p.Start().ToMenu().Run("tap lobby/enter");
            // The room list has not arrived straight after entering, so the loading marker is
            // still up.
            Assert.True(p.Active("lobby/loading"));
            p.Run("wait 0.1", "tap lobby/refresh");
            Assert.False(p.Active("lobby/loading"));
            Assert.Equal("Players: 2", p.Text("maps/group0/bhop_blocks/online"));
            Assert.Equal("bhop_blocks", GameObject.Find("maps/group0").transform.GetChild(0).name);
            // Within group1, maps with more players come first: bhop_sand with 3 ahead of
            // bhop_platinum with 1.
            Assert.Equal(new[] { "bhop_sand", "bhop_platinum" }, Enumerable.Range(0, 2).Select(i => GameObject.Find("menuCanvas/maps").transform.Find("group1").GetChild(i).name));
            Assert.Equal("Players: 1", p.Text("speedmaps/group0/bhop_cave/online"));
            // Player count over the capacity of 100 set by AddRoom.
            Assert.Equal("3/100", p.Text("lobby/rooms/bhop_sand/room_play"));
            Assert.Equal("bhop_sand", Play.Find<Image>("lobby/rooms/bhop_sand/Image").sprite.name);
            Assert.True(p.Active("lobby/rooms/bhop_cave_speed/bhop_cave"));
            // The search text filters room entries, and an empty query shows them all again.
            p.Run("set lobby/search/input cave");
            Assert.False(p.Active("lobby/rooms/bhop_sand"));
            Assert.True(p.Active("lobby/rooms/bhop_cave_speed"));
            p.Run("set lobby/search/input ");
            Assert.True(p.Active("lobby/rooms/bhop_sand"));
            // Leaving the lobby also disconnects from Photon.
            p.Run("tap lobby/exit", "wait 0.1");
            Assert.False(PhotonNetwork.connected);
        }

        [Fact]
        public void LobbyNeedsSignIn() {
            // Prefs writes useGPGS = 0 to the data file before Start, so entering the lobby shows
            // an error and never connects.
            Play p = new Play(false).Prefs("useGPGS", 0).Start().ToMenu().Run("tap lobby/enter", "wait 0.1");
            Assert.True(p.Active("lobby/error"));
            Assert.False(PhotonNetwork.connected);
        }

        [Fact]
        public void RaceListCensorsTitlesShowsPasswordsAndJoins() {
            // races_none shows while no race room exists.
            Play p = new Play().ToMenu().Run("tap lobby/enter", "wait 0.1");
            Assert.True(p.Active("lobby/races_none"));
            // Race rooms are named "test_" plus the title. The map value is colon-separated: with
            // a password, the second part has "private" appended and a third part holds the
            // password, while an open race has only two parts.
            AddRoom("test_idiot cup", "bhop_cave:bhop_caveprivate:secret", "a");
            AddRoom("test_open", "bhop_blocks:bhop_blocks", "b");
            // Rooms added after entering appear after a short wait, without a refresh tap.
            p.Run("wait 0.1");
            Assert.False(p.Active("lobby/races_none"));
            // Race entries begin at child 1, in the order the rooms were added.
            Transform first = GameObject.Find("lobby/races").transform.GetChild(1);
            Assert.Equal("idiot cup", first.Find("mapinf/title").GetComponent<Text>().text);
            // The censored copy masks "idiot" with one star per letter, giving five stars.
            Assert.Equal("***** cup", first.Find("mapinf/title/censored").GetComponent<Text>().text);
            Assert.Equal("bhop_cave", first.Find("roommap").GetComponent<Text>().text);
            Assert.Equal("secret", first.Find("password/text").GetComponent<Text>().text);
            // The open race has only two map parts, so its password field is hidden.
            Assert.False(GameObject.Find("lobby/races").transform.GetChild(2).Find("password").gameObject.activeSelf);
            // Sets the race mode first, then invokes the join button directly.
            p.Run("call modeManager setMode_MP_RaceBhop");
            first.Find("join").GetComponent<Button>().onClick.Invoke();
            p.Run("wait 0.2");
            Assert.Equal("test_idiot cup", PhotonNetwork.room.Name);
            Assert.Equal("bhop_cave:bhop_caveprivate:secret", PhotonNetwork.room.CustomProperties["map"]);
            // Joining makes the local client the second player, after "a".
            Assert.Equal(2, PhotonNetwork.room.PlayerCount);
        }

        [Fact]
        public void NewRaceIsMadeOnTheChosenMap() {
            // Title and password are set before the map is tapped, and the tap creates the room,
            // so both end up in its name and map value.
            Play p = new Play().ToMenu().Run("tap lobby/enter", "wait 0.1", "call modeManager setMode_MP_RaceSpeed", "tap lobby/newrace",
                "set lobby/racewin/title cup", "set lobby/racewin/password pw", "tap maps/group0/bhop_blocks", "wait 0.2");
            Assert.Equal("test_cup", PhotonNetwork.room.Name);
            Assert.Equal("bhop_blocks:bhop_blocksprivate:pw", PhotonNetwork.room.CustomProperties["map"]);
        }

        [Fact]
        public void WatchingARoomLoadsItsMapAsAViewer() {
            Play p = new Play(false);
            Room room = AddRoom("bhop_cave", "bhop_cave");
            Join(room, "host", "FPSControllerBhop");
            // Watching loads the room's map scene and spawns a local spectator, which announces
            // itself with RPC_Connect carrying the local nickname.
            p.Start().ToMenu().Run("tap lobby/enter", "wait 0.1", "tap lobby/refresh", "tap lobby/rooms/bhop_cave/watch", "wait 0.2");
            Assert.Equal("scene bhop_cave", p.log.Last(l => l.StartsWith("scene")));
            Assert.Equal(room, PhotonNetwork.room);
            Assert.NotNull(GameObject.Find("spectator_local"));
            Assert.Contains(PhotonServer.rpcs, r => r.Contains(" RPC_Connect " + Globals.nickname));
        }

        [Fact]
        public void WatchingARaceRoomLoadsItsSceneAsARace() {
            Play p = new Play(false);
            // From the map value, the first part names the scene and the last part becomes
            // Globals.racePass.
            Room room = AddRoom("test_cup", "bhop_cave:bhop_caveprivate:pw");
            Join(room, "racer", "FPSControllerBhop");
            p.Start().ToMenu().Run("tap lobby/enter", "wait 0.1", "tap lobby/refresh", "tap lobby/rooms/test_cup/watch", "wait 0.2");
            Assert.Equal("scene bhop_cave", p.log.Last(l => l.StartsWith("scene")));
            Assert.True(Globals.isRace && Globals.isMP_SpectatorView);
            Assert.Equal(room, PhotonNetwork.room);
            Assert.Equal(("bhop_cave", "pw"), (Globals.raceMap, Globals.racePass));
        }

        [Fact]
        public void DiagnosticsConnectAndJoinOrMakeARoom() {
            // Adding PhotonTest connects and joins or creates a room whose name starts with
            // bhop_aeonflux_.
            Play p = new Play().ToMenu().Run("add PhotonTest", "wait 0.2");
            Assert.Contains("Joined Room", p.log);
            Assert.StartsWith("bhop_aeonflux_", PhotonNetwork.room.Name);
            // A second run with one pre-made room checks that checkCCUs logs "name - count" per
            // room and a line holding 1.
            p = new Play(false);
            AddRoom("bhop_blocks", "bhop_blocks", "a");
            p.Start().ToMenu().Run("add checkCCUs", "wait 0.1");
            Assert.Contains("bhop_blocks - 1", p.log);
            Assert.Contains("1", p.log);
        }

        [Fact]
        public void SpectatorHostListsItsSpectatorsAndPushesTimeAndSpeed() {
            // A spectator host creates a room named after its map.
            Play p = Online("setMode_MP_Spectator");
            Assert.Equal("bhop_blocks", PhotonNetwork.room.Name);
            Assert.True(p.Active("gameCanvas/hostViewers"));
            PhotonView me = Play.Player.GetComponent<PhotonView>();
            PhotonView viewer = Join(PhotonNetwork.room, "viewer", "FPSControllerSpectator");
            // The same nick and viewID are connected twice and both are counted, so duplicates are
            // not merged. A single RPC_Disconnect below removes only one of them.
            me.RPC("RPC_Connect", PhotonNetwork.player, "viewer", viewer.viewID);
            me.RPC("RPC_Connect", PhotonNetwork.player, "viewer", viewer.viewID);
            Assert.Equal("Spectators: 2", p.Text("gameCanvas/hostViewers"));
            Assert.Equal("viewer\nviewer\n", p.Text("gameCanvas/hostVList"));
            me.RPC("RPC_Disconnect", PhotonNetwork.player, "viewer", viewer.viewID);
            Assert.Equal("Spectators: 1", p.Text("gameCanvas/hostViewers"));
            // AddTouch starts the run. Within a second the host sends the viewer the spectator
            // list and RPC_TimeStart 0.
            p.Run("call gameCanvas AddTouch", "wait 1");
            Assert.Contains(viewer.viewID + " RPC_PListSync 1 viewer", PhotonServer.rpcs);
            Assert.Contains(viewer.viewID + " RPC_TimeStart 0", PhotonServer.rpcs);
            // A restart sends RPC_TimeStart 0 again, making two in all.
            p.Run("call gameCanvas gameRestart", "wait 0.1");
            Assert.Equal(2, PhotonServer.rpcs.Count(r => r == viewer.viewID + " RPC_TimeStart 0"));
            Assert.Contains(PhotonServer.rpcs, r => r.StartsWith(viewer.viewID + " RPC_SyncSpeed 6"));
        }

        [Fact]
        public void ViewerFollowsHostsSwitchesViewsAndLeaves() {
            Play p = Online("setMode_MP_Spectator");
            // Two hosts are present so that the next button has another target to switch to.
            PhotonView host = Join(PhotonNetwork.room, "host", "FPSControllerBhop");
            Join(PhotonNetwork.room, "other", "FPSControllerBhop");
            // changeMode turns the local spectator into a viewer of a host.
            p.Run("call gameCanvas AddTouch", "call gameCanvas changeMode", "wait 0.2");
            Assert.True(Globals.isMP_SpectatorView);
            BHopSpectator spec = GameObject.Find("spectator_local").GetComponent<BHopSpectator>();
            Transform target = spec.spec_cam.target;
            Assert.NotNull(target);
            // Switching target sends RPC_Disconnect with the local nickname.
            p.Run("tap viewCanvas/next");
            Assert.NotSame(target, spec.spec_cam.target);
            Assert.Contains(PhotonServer.rpcs, r => r.Contains("RPC_Disconnect " + Globals.nickname));
            // A time start of 2 plus the one-second wait gives "Time: 3.0"; the speed is shown as
            // sent.
            spec.photonView.RPC("RPC_TimeStart", PhotonNetwork.player, 2f);
            spec.photonView.RPC("RPC_SyncSpeed", PhotonNetwork.player, 9f);
            p.Run("wait 1");
            Assert.StartsWith("Time: 3.0", p.Text("viewCanvas/hostTime"));
            Assert.Equal("Speed: 9.0", p.Text("viewCanvas/hostSpeed"));
            // changeView brings the camera distance to 0, after which a horizontal drag turns the
            // spectator itself.
            p.Run("tap viewCanvas/changeView", "wait 1.5");
            Assert.Equal(0f, spec.spec_cam.distance);
            Quaternion before = spec.transform.rotation;
            p.Run("drag 10 0", "wait 0.1");
            Assert.NotEqual(before.y, spec.transform.rotation.y);
            // Counting before exit proves that exit sends exactly one more RPC_Disconnect before
            // returning to the menu.
            int sent = PhotonServer.rpcs.Count(r => r.Contains("RPC_Disconnect"));
            p.Run("tap viewCanvas/exit", "wait 0.1");
            Assert.Equal(sent + 1, PhotonServer.rpcs.Count(r => r.Contains("RPC_Disconnect")));
            Assert.Equal("scene menu", p.log.Last(l => l.StartsWith("scene")));
        }
    
        [Fact]
        public void SpeedrunHostRoomsEndInSpeed() {
            // In SpectatorWatch mode the host's room takes a _speed suffix and the controller's
            // gravity is 12.
            Online("setMode_MP_SpectatorWatch");
            Assert.Equal("bhop_blocks_speed", PhotonNetwork.room.Name);
            Assert.Equal(12f, Play.Controller.gravity);
        }

        /// <summary>
        /// Creates an open race named "test_" plus title on bhop_blocks in RaceBhop mode, with no
        /// password.
        /// </summary>
        static Play Race(string title) {
            return new Play().ToMenu().Run("tap lobby/enter", "wait 0.1", "call modeManager setMode_MP_RaceBhop", "tap lobby/newrace",
                "set lobby/racewin/title " + title, "tap maps/group0/bhop_blocks", "wait 0.2");
        }

        [Fact]
        public void RaceCountsDownRestartsAloneFreezesStartsAndIsWon() {
            Play p = Race("cup");
            // The countdown starts at 30.
            Assert.Equal("Race starts in: 30", p.Text("gameCanvas/race0"));
            // Alone, the countdown restarts: 30 s run out, it begins again, and 1 s later it shows
            // 29.
            p.Run("wait 31");
            Assert.Equal("Race starts in: 29", p.Text("gameCanvas/race0"));
            // Once a rival is present, 24 s more take 29 down to 5, where time freezes (timeScale
            // 0) and the digits grow to size 150.
            Join(PhotonNetwork.room, "rival", "FPSControllerBhop");
            p.Run("wait 24");
            Assert.Equal("5", p.Text("gameCanvas/race0"));
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(150, Play.Find<Text>("gameCanvas/race0").fontSize);
            // The last seconds still tick while timeScale is 0, and START is shown.
            p.Run("wait 4.7");
            Assert.Equal("START", p.Text("gameCanvas/race0"));
            // A touch right after START leaves racebegan false, but time is unfrozen.
            p.Run("wait 0.2", "call gameCanvas AddTouch");
            Assert.False(Play.One<raceController>().racebegan);
            Assert.Equal(1f, Time.timeScale);
            // The finished run wins 10 points, shown in race1, and leaves racebegan true and
            // Globals.Finish cleared.
            p.Run("wait 15");
            Assert.Equal(10, (int)Globals.points);
            Assert.StartsWith("You win!!!\nTime: ", p.Text("gameCanvas/race1"));
            Assert.EndsWith("You earned: 10 BP", p.Text("gameCanvas/race1"));
            Assert.True(Play.One<raceController>().racebegan);
            Assert.False(Globals.Finish);
        }

        [Fact]
        public void RaceTellsOthersWinAndEveryoneLeft() {
            Play p = Race("cup");
            Room room = PhotonNetwork.room;
            PhotonView rival = Join(room, "rival", "FPSControllerBhop");
            // After the run starts, the room command and then the rival's RaceFinish with 12.5
            // arrive, and race1 reports the rival's win.
            p.Run("wait 30.5", "call gameCanvas AddTouch", "wait 2", "room test_cup bhop_blocks:bhop_blocks", "rpc raceController RaceFinish rival 12.5", "wait 0.2");
            Assert.Equal("rival wins!!!\nTime: 12.5", p.Text("gameCanvas/race1"));
            // A new countdown cycle runs, with the race not yet begun.
            p.Run("wait 30.5", "call gameCanvas AddTouch", "wait 2");
            Assert.False(Play.One<raceController>().racebegan);
            // Removing the only rival wins by default, with no points awarded.
            PhotonServer.RemovePlayer(room, rival.owner);
            p.Run("wait 0.2");
            Assert.Equal("You win!\nEveryone left the map.", p.Text("gameCanvas/race1"));
            Assert.Equal(0, (int)Globals.points);
            // A room added before exiting is listed on return to the lobby, its roommap being the
            // first part of the map value.
            AddRoom("test_next", "bhop_blocks:bhop_blocks", "dan");
            p.Run("call gameCanvas gameExit", "wait 0.5");
            Assert.Equal("bhop_blocks", GameObject.Find("lobby/races").transform.GetChild(1).Find("roommap").GetComponent<Text>().text);
        }

        [Fact]
        public void RaceCountdownFromAClientWithAnotherDecimalSeparator() {
            Play p = Race("cup");
            // The decimal separator becomes a comma and the group separator a dot, so a
            // culture-bound parse of the invariant "val" would go wrong. The countdown must still
            // read 30.
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            p.Run("wait 10", "room test_cup bhop_blocks:bhop_blocks", "wait 0.2");
            // Restored before asserting, so later code and tests run with invariant formatting.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal("Race starts in: 30", p.Text("gameCanvas/race0"));
        }

        [Fact]
        public void RaceCheatsAreTold() {
            // A touch before the race begins, followed by 15 s of play, shows "Wait for start!".
            Play p = Race("cup").Run("call gameCanvas AddTouch", "wait 15");
            Assert.Equal("Wait for start!", p.Text("gameCanvas/race1"));
            p.Run("wait 0.2");
            // The timer is held under 2 s and no finish is recorded.
            Assert.True(Globals.Time < 2f && !Globals.Finish);
            Join(PhotonNetwork.room, "rival", "FPSControllerBhop");
            // With a rival, the race starts, and a respawn mid-run makes the finish time rejected
            // with no points.
            p.Run("wait 17.5", "call gameCanvas playerRespawn", "wait 15");
            Assert.Equal("Unreal time, try again!", p.Text("gameCanvas/race1"));
            Assert.Equal(0, (int)Globals.points);
        }

        [Fact]
        public void RaceChosenBeforeEnteringTheLobbyShowsItsTextsWithoutARoom() {
            // Choosing a race mode straight from the menu loads with no room, yet race2 shows and
            // no IndexOutOfRangeException is logged.
            Play p = new Play().Level("setMode_MP_RaceBhop").Run("wait 0.5");
            Assert.Null(PhotonNetwork.room);
            Assert.True(p.Active("gameCanvas/race2"));
            Assert.DoesNotContain(p.log, l => l.StartsWith("IndexOutOfRangeException"));
        }

        [Fact]
        public void MissedRaceStartSwitchesToViewer() {
            Play p = new Play(false);
            Room room = AddRoom("test_late", "bhop_blocks:bhop_blocks", "a");
            // A "val" of -40 puts the room's start time far in the past, so joining switches to
            // viewer instead of racing.
            room.CustomProperties["val"] = "-40";
            p.Start().ToMenu().Run("tap lobby/enter", "wait 0.1", "call modeManager setMode_MP_RaceBhop");
            GameObject.Find("lobby/races").transform.GetChild(1).Find("join").GetComponent<Button>().onClick.Invoke();
            p.Run("wait 0.5");
            Assert.True(Globals.isMP_SpectatorView);
            Assert.NotNull(GameObject.Find("spectator_local"));
            Assert.Equal(room, PhotonNetwork.room);
        }
    }
}
