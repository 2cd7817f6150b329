/*
 * Tests that play levels through the Play driver: Level picks a mode and optionally a map, input
 * comes from call and drag commands, and wait advances game time. After each step the tests check
 * Globals, the player's position, the controller's fields, active UI paths and Play's log. With
 * only a mode given the map is bhop_blocks, as the best time saved under that key shows. The
 * figures used, such as 16 s to the finish, z 41 at a checkpoint and z 21 in the spectator case,
 * come from that map as the game plays it.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
    public class LevelTests {
        [Fact]
        public void PlayerRunsThroughCheckpointsDiesRespawnsAndFinishes() {
            Play p = new Play().Level("setMode_Offline");
            Assert.True(p.Active("gameCanvas/startText") && p.Active("gameCanvas/buttons"));
            // Before the first touch the start text and buttons show and the game stands frozen,
            // with timeScale near zero.
            Assert.True(Time.timeScale < 0.001f);
            // AddTouch starts the run; after 3.5 s the player is past z 20 and the respawn splash
            // shows.
            p.Run("call gameCanvas AddTouch", "wait 3.5");
            Assert.True(p.Active("gameCanvas/respSplash"));
            Assert.True(Play.Player.position.z > 20);
            p.Run("wait 4");
            // Four seconds later the latest checkpoint id is 2.
            Assert.Equal(2, Play.One<gameManager>().lastrespID);
            // A drag of 450 followed by 3 s ends with the player dead and the dead screen up.
            p.Run("drag 450 0", "wait 3");
            Assert.True(Globals.Dead && p.Active("gameCanvas/dead"));
            float dead = Globals.Time;
            p.Run("tap gameCanvas/dead/respawn");
            // Respawning puts the player at the last checkpoint's z of 41 and leaves the timer
            // where death stopped it.
            Assert.Equal(41f, Play.Player.position.z);
            Assert.Equal(dead, Globals.Time);
            p.Run("wait 9");
            Assert.True(Globals.Finish && p.Active("gameCanvas/finish"));
            // Times are shown with three decimals (F3), so 12.3456 would read 12.346.
            Assert.Equal("Your time: " + Globals.Time.ToString("F3"), p.Text("gameCanvas/finish/yourtime"));
            // The finish time is saved as the best time under the map's name; with nothing better
            // on record it is also the best and the world record, and the first finish pays 50 BP.
            Assert.Equal(Globals.Time, PlayerPrefs.GetFloat("bhop_blocks"));
            Assert.Equal("Best time: " + Globals.Time.ToString("F3"), p.Text("gameCanvas/finish/besttime"));
            Assert.Equal("+50 BP", p.Text("gameCanvas/finish/reward"));
            Assert.Equal("World record: " + Globals.Time.ToString("F3"), p.Text("gameCanvas/finish/wr"));
            Assert.Equal(50, (int)Globals.points);
            // Finishing logs a request for an interstitial ad.
            Assert.Contains("interstitial ad YOUR_AD_UNIT_ID", p.log);
        }

        [Fact]
        public void ARunAfterAFinishAndExitOrARestOnTheDeadScreenPlaysAsTheFirst() {
            // Sixteen seconds from the first touch is enough to finish.
            Play p = new Play().Level("setMode_Offline").Run("call gameCanvas AddTouch", "wait 16");
            Assert.True(Globals.Finish);
            // The second run dies, rests 20 s on the dead screen, respawns and still finishes in
            // 16 s with Dead cleared.
            p.Run("tap gameCanvas/finish/exit").Level("setMode_Offline").Run("call gameCanvas AddTouch", "drag 450 0", "wait 3");
            Assert.True(Globals.Dead && p.Active("gameCanvas/dead"));
            p.Run("wait 20", "tap gameCanvas/dead/respawn", "wait 16");
            Assert.True(Globals.Finish && !Globals.Dead);
        }

        [Fact]
        public void SettingsGiveAutoRespawnAndTheJoystick() {
            Play p = new Play(false).Prefs("enableAutoR", 1).Prefs("useJoystick", 1).Start().Level("setMode_Offline");
            Assert.True(p.Active("gameCanvas/joystick") && !p.Active("gameCanvas/buttons"));
            // With enableAutoR set, the same drag that kills in the first test leaves the player
            // alive with no dead screen, and the joystick replaces the buttons.
            p.Run("call gameCanvas joystickJump", "drag 450 0", "wait 3");
            Assert.Contains("U", p.log);
            Assert.False(Globals.Dead || p.Active("gameCanvas/dead"));
        }

        [Fact]
        public void CheckpointsOnlyMoveForwardAndRespawnWithoutOneResetsTheTimer() {
            Play p = new Play().Level("setMode_Offline").Run("call gameCanvas AddTouch", "wait 2");
            gameManager gm = Play.One<gameManager>();
            // After 2 s no checkpoint is reached yet, so respawning goes back to the start with
            // the timer at zero.
            p.Run("call gameManager playerRespawn");
            Assert.Equal(0f, Globals.Time);
            Assert.Equal(0f, Play.Player.position.z);
            p.Run("wait 7.5");
            // After checkpoint 2 is reached, setting checkpoint 1 is ignored: lastrespID and
            // Globals.lastRespawn stay 2.
            gm.setRespawn(1, Play.Player.GetComponent<PhotonView>());
            Assert.Equal(2, gm.lastrespID);
            Assert.Equal(2, Globals.lastRespawn);
        }

        [Fact]
        public void PauseRestartNextAndExit() {
            Play p = new Play().Level("setMode_Offline").Run("call gameCanvas AddTouch", "wait 1", "tap gameCanvas/pause");
            // Pause freezes time, and the player's z stays the same to two decimals over a further
            // second.
            Assert.True(Time.timeScale < 0.001f && p.Active("gameCanvas/pauseScreen"));
            float z = Play.Player.position.z;
            p.Run("wait 1");
            Assert.Equal(z, Play.Player.position.z, 2);
            p.Run("tap gameCanvas/pauseScreen/resume");
            // Resume sets timeScale back to exactly 1; restart puts the player and the timer back
            // at zero.
            Assert.Equal(1f, Time.timeScale);
            p.Run("wait 1", "tap gameCanvas/pause", "tap gameCanvas/pauseScreen/restart");
            Assert.Equal(0f, Play.Player.position.z);
            Assert.Equal(0f, Globals.Time);
            // gameNext loads bhop_bloody, the map after bhop_blocks; gameExit returns to the menu.
            p.Run("call gameCanvas gameNext", "wait 0.1");
            Assert.Equal("scene bhop_bloody", p.log[p.log.Count - 1]);
            p.Run("call gameCanvas gameExit", "wait 0.1");
            Assert.Equal("scene menu", p.log[p.log.Count - 1]);
        }

        [Fact]
        public void NextAfterTheLastMapWrapsToTheFirst() {
            // tundra_bhop is the last map, so gameNext wraps to bhkz_bronzebhop.
            Play p = new Play().Level("setMode_Offline", "tundra_bhop").Run("call gameCanvas gameNext", "wait 0.1");
            Assert.Equal("scene bhkz_bronzebhop", p.log[p.log.Count - 1]);
        }

        [Fact]
        public void BackFromViewingResumesFromTheCheckpointOncePaused() {
            // Spectator mode is entered through the lobby; changeMode on gameCanvas and then on
            // viewCanvas makes one round trip to viewing and back.
            Play p = new Play().ToMenu().Run("tap lobby/enter", "wait 0.1").Level("setMode_MP_Spectator").Run("call gameCanvas AddTouch", "wait 4");
            float saved = Globals.lastTime;
            p.Run("call gameCanvas changeMode", "wait 0.2", "call viewCanvas changeMode", "wait 0.2");
            // After the first round trip the timer is restored from Globals.lastTime and the
            // player stands at z 21, paused and not in game, with lastRespawn 0.
            Assert.Equal(saved, Globals.Time, 3);
            Assert.Equal(21f, Play.Player.position.z);
            Assert.True(Time.timeScale < 0.001f);
            Assert.False(Globals.inGame);
            Assert.Equal(0, Globals.lastRespawn);
            // A second round trip restarts from zero, so the resume from the checkpoint happens
            // only once.
            p.Run("call gameCanvas changeMode", "wait 0.2", "call viewCanvas changeMode", "wait 0.2");
            Assert.Equal(0f, Globals.Time);
            Assert.Equal(0f, Play.Player.position.z);
        }

        [Fact]
        public void LiftSoundTeleportAndSettings() {
            // With enableSoundSp1 set, the log gets "sound impressive" exactly once in the first
            // 10.5 s; the touch is dropped at once.
            Play p = new Play(false).Prefs("enableSoundSp1", 1).Start().Level("setMode_Offline")
                .Run("call gameCanvas AddTouch", "call gameCanvas DropTouch", "wait 10.5");
            Assert.True(Play.Player.position.z > 75);
            Assert.Single(p.log.FindAll(l => l == "sound impressive"));
            p.Run("wait 1");
            // The lift sets gravity to -1, and a second later it is back to 15.
            Assert.Equal(-1f, Play.Controller.gravity);
            p.Run("wait 1");
            Assert.Equal(15f, Play.Controller.gravity);
            // Pause-screen sliders set gravity, surfcoef and sensivity; they take effect after
            // restart, and the run after it logs the sound a second time.
            p.Run("tap gameCanvas/pause", "set gameCanvas/pauseScreen/gravity 20", "set gameCanvas/pauseScreen/surfcoef 0.7",
                "set gameCanvas/pauseScreen/sensivity 0.5", "tap gameCanvas/pauseScreen/restart", "wait 6");
            Assert.Equal(20f, Play.Controller.gravity);
            Assert.Equal(0.7f, Play.Controller.surfcoef);
            Assert.Equal(0.5f, Play.Controller.sensivity);
            Assert.Equal(2, p.log.FindAll(l => l == "sound impressive").Count);
            // Tapping gyro turns the device gyro on; Slash turns the knife to 270 degrees on z,
            // and it is back at 0 half a second later.
            p.Run("tap gameCanvas/gyro", "call gameCanvas Slash");
            Assert.True(Input.gyro.enabled);
            Assert.Equal(270f, Play.Controller.knife.transform.localEulerAngles.z, 1);
            p.Run("wait 0.5");
            Assert.Equal(0f, Play.Controller.knife.transform.localEulerAngles.z, 1);
        }

        [Fact]
        public void SpeedrunLiftRestoresTwelveAndSurfSlides() {
            Play p = new Play().Level("setMode_Surf").Run("call gameCanvas AddTouch", "call gameCanvas rightStrafeOn");
            // Surf mode plays with gravity 12; MenuTests shows it also sets the speedrun flag.
            Assert.Equal(12f, Play.Controller.gravity);
            float top = 0f;
            // Sixty steps of 0.0167 s, about one second, holding right strafe: the highest y
            // reached must exceed 3.5 and the speed must rise above defSpeed.
            for (int i = 0; i < 60; i++) {
                p.Run("wait 0.0167");
                top = Mathf.Max(top, Play.Player.position.y);
            }
            Assert.True(top > 3.5f, "surf top " + top);
            Assert.True(Play.Controller.speed > Play.Controller.defSpeed);
            // After the strafe ends and 11.5 s pass, gravity is 12 again, not the 15 of the plain
            // mode.
            p.Run("call gameCanvas rightStrafeOff", "wait 11.5");
            Assert.Equal(12f, Play.Controller.gravity);
        }

        [Fact]
        public void InterstitialIsRequestedAtSpawnAndNeverWithNoAds() {
            // A death logs the interstitial request too.
            Play p = new Play().Level("setMode_Offline").Run("wait 0.1", "call gameCanvas AddTouch", "drag 450 0", "wait 3");
            Assert.True(Globals.Dead);
            Assert.Contains("interstitial ad YOUR_AD_UNIT_ID", p.log);
            // With the subcribeTime pref set, the same death logs no interstitial request.
            p = new Play(false).Prefs("subcribeTime", "1/1/2030").Start().Level("setMode_Offline").Run("call gameCanvas AddTouch", "drag 450 0", "wait 3");
            Assert.True(Globals.Dead);
            Assert.DoesNotContain("interstitial ad YOUR_AD_UNIT_ID", p.log);
        }

        [Fact]
        public void HudShowsFpsFacesTheCameraAndSpinsTheLoader() {
            Play p = new Play().Level("setMode_Offline").Run("call gameCanvas AddTouch", "wait 1.1");
            // After 1.1 s of play the fps label reads 59 or 60.
            Assert.InRange(int.Parse(p.Text("gameCanvas/pause/fps")), 59, 60);
            // The sign matches the camera's forward direction on z, to three decimals.
            Assert.Equal(Camera.main.transform.forward.z, GameObject.Find("sign").transform.forward.z, 3);
            p.Run("add fistmerightround", "wait 0.1");
            // The added fistmerightround component turns its object to -15 degrees on z within 0.1
            // s, read back as 360 - 15 = 345.
            Assert.Equal(360f - 15f, Play.One<fistmerightround>().transform.eulerAngles.z, 1);
        }
    }
}
