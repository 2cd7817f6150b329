/*
 * Tests in-game chat and maps fetched as asset bundles, run through the Play driver, whose Run
 * takes text commands such as tap, set, call and wait. The chat tests put a second Photon Chat
 * client, Listener, on a channel, and each check on its got list follows a call to its
 * client.Service(). The map tests read the newest entry of Play's log, where each scene load
 * appears as "scene NAME". They cut the network by setting Application.internetReachability, which
 * makes the web requests fail.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Xunit;

namespace Tests {
    public class ChatAndMapTests {
        /// <summary>Another player's chat client on the Photon Chat stand-in.</summary>
        class Listener : IChatClientListener {
            public ChatClient client;
            public string channel;
            public readonly List<string> got = new List<string>();
            public Listener(string appId, string channel) {
                this.channel = channel;
                client = new ChatClient(this);
                client.Connect(appId, "1.0", new AuthenticationValues("other"));
                client.Service();
            }
            public void OnConnected() { client.Subscribe(new[] { channel }); }
            public void OnDisconnected() { }
            public void OnSubscribed(string[] channels, bool[] results) { }
            public void OnGetMessages(string channelName, string[] senders, object[] messages) { got.Add(senders[0] + ": " + messages[0]); }
        }

        [Fact]
        public void ChatOpensOnPauseSendsReceivesAndLeaves() {
            // Play(false) lets prefs be written before Start; without enableChat at 1 no chat
            // manager is made, as the next test shows. The 0.1 s wait comes before the listener
            // connects.
            Play p = new Play(false).Prefs("enableChat", 1).Start().Level("setMode_Offline").Run("wait 0.1");
            // Offline mode on bhop_blocks chats under YOUR_CHAT_APP_ID_1 on channel bhop_blocks,
            // the map's name.
            Listener other = new Listener("YOUR_CHAT_APP_ID_1", "bhop_blocks");
            p.Run("tap gameCanvas/pause");
            Assert.True(p.Active("CanvasChat/chat"));
            p.Run("set CanvasChat/chat/input hello", "tap CanvasChat/chat/send", "wait 0.1");
            // Sending echoes the line into the game's own message list, with a trailing newline.
            Assert.Equal(Globals.nickname + ": hello\n", p.Text("CanvasChat/chat/messages"));
            // The other client sees the message only after it is serviced.
            other.client.Service();
            Assert.Equal(new[] { Globals.nickname + ": hello" }, other.got);
            other.client.PublishMessage("bhop_blocks", "hi");
            // The game needs the 0.1 s of play to take in the reply, which is added after the
            // earlier lines.
            p.Run("wait 0.1");
            Assert.EndsWith("other: hi\n", p.Text("CanvasChat/chat/messages"));
            p.Run("tap gameCanvas/pauseScreen/resume");
            // Resume hides the chat that pause opened.
            Assert.False(p.Active("CanvasChat/chat"));
            // After leaving the level, a new message on the channel must not reach the chat text.
            p.Run("tap gameCanvas/pause", "tap gameCanvas/pauseScreen/exit", "wait 0.1");
            other.client.PublishMessage("bhop_blocks", "anyone?");
            p.Run("wait 0.1");
            Assert.DoesNotContain("anyone?", Play.One<ChatNewGui>().chat_text.text);
        }

        [Fact]
        public void ChatIsOffUnlessThePrefIsOne() {
            Play p = new Play().Level("setMode_Offline").Run("tap gameCanvas/pause");
            // With no enableChat pref, no chat manager exists and pausing shows no chat.
            Assert.Null(Play.One<gameManager>().chatManager);
            Assert.False(p.Active("CanvasChat/chat"));
        }

        [Fact]
        public void ChatAppIdFollowsTheMode() {
            Play p = new Play(false).Prefs("enableChat", 1).Start().Level("setMode_Speedrun").Run("wait 0.1");
            // Two listeners share a channel under different app ids; Speedrun mode must send only
            // under YOUR_CHAT_APP_ID_2.
            Listener speed = new Listener("YOUR_CHAT_APP_ID_2", "bhop_blocks"), plain = new Listener("YOUR_CHAT_APP_ID_1", "bhop_blocks");
            p.Run("tap gameCanvas/pause", "set CanvasChat/chat/input go", "tap CanvasChat/chat/send");
            speed.client.Service();
            plain.client.Service();
            Assert.Single(speed.got);
            Assert.Empty(plain.got);
            // A multiplayer race titled cup on bhop_blocks chats under YOUR_CHAT_APP_ID_3 on
            // channel test_cup, the title with test_ before it.
            p = new Play(false).Prefs("enableChat", 1).Start().ToMenu().Run("tap lobby/enter", "wait 0.1", "call modeManager setMode_MP_RaceBhop",
                "tap lobby/newrace", "set lobby/racewin/title cup", "tap maps/group0/bhop_blocks", "wait 0.2");
            Listener race = new Listener("YOUR_CHAT_APP_ID_3", "test_cup");
            p.Run("tap gameCanvas/pause", "set CanvasChat/chat/input go", "tap CanvasChat/chat/send");
            race.client.Service();
            Assert.Single(race.got);
        }

        [Fact]
        public void DownloadableMapLoadsAfterItsBundle() {
            // One 0.0167 s step, about one frame at 60 per second, is not enough: the last log
            // entry is still the mode change, so the scene waits for the map's bundle.
            Play p = new Play().ToMenu().Run("call modeManager setMode_Offline", "tap maps/group0/bhop_iceberg", "wait 0.0167");
            Assert.Equal("set setMode_Offline", p.log[p.log.Count - 1]);
            // By 0.1 s the bundle is in, bhop_iceberg has loaded, and the map object from the
            // bundle exists as bhop_iceberg(Clone).
            p.Run("wait 0.1");
            Assert.Equal("scene bhop_iceberg", p.log[p.log.Count - 1]);
            Assert.NotNull(GameObject.Find("bhop_iceberg(Clone)"));
            // Chosen a second time, the map loads within that same single step, its bundle being
            // already there.
            p.Run("call gameCanvas gameExit", "wait 0.1", "call modeManager setMode_Offline", "tap maps/group0/bhop_iceberg", "wait 0.0167");
            Assert.Equal("scene bhop_iceberg", p.log[p.log.Count - 1]);
        }

        [Fact]
        public void MapAfterAFailedDownloadAndAskedForTwiceLoads() {
            Play p = new Play().ToMenu().Run("call modeManager setMode_Offline");
            // With no network the download fails and the game stays on the menu.
            Application.internetReachability = NetworkReachability.NotReachable;
            p.Run("tap maps/group0/bhop_iceberg", "wait 0.1");
            Assert.Equal("scene menu", p.log.FindLast(l => l.StartsWith("scene")));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            MapsUpdater mu = Play.One<ChatNewGui>().GetComponent<MapsUpdater>();
            // With the network back, the map is asked for directly and then again by tap; the
            // second request must still load it.
            mu.LoadMap("maps/bhop_iceberg", mu);
            p.Run("tap maps/group0/bhop_iceberg", "wait 0.1");
            Assert.Equal("scene bhop_iceberg", p.log[p.log.Count - 1]);
        }

        [Fact]
        public void BundlesLoadOneAfterAnotherInTheirQueue() {
            new Play().ToMenu();
            MapsUpdater mu = Play.One<ChatNewGui>().GetComponent<MapsUpdater>();
            // Two bundles queued back to back: after two frames only the first is in loaded_objs
            // and the second slot is still null; two more frames bring the second.
            mu.LoadMap("maps/bhop_iceberg", mu);
            mu.LoadMap("maps/jro_snowcrate", mu);
            Engine.Frame(Host.Game.FrameTime);
            Engine.Frame(Host.Game.FrameTime);
            Assert.Equal("bhop_iceberg", mu.loaded_objs[0].name);
            Assert.Null(mu.loaded_objs[1]);
            Engine.Frame(Host.Game.FrameTime);
            Engine.Frame(Host.Game.FrameTime);
            Assert.Equal("jro_snowcrate", mu.loaded_objs[1].name);
        }
    }
}
