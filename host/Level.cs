/*
 * Builds the play scene for a given map: a short course of box colliders along z with respawn
 * points, and two canvases whose buttons and sliders call obmanka and obmanka2 through persistent
 * calls. It also builds the race and game managers, which are given the same UI objects. Prefabs
 * registers the player and spectator prefabs in Resources.prefabs under the names that network
 * instantiation uses.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Make;

namespace Host {
    public static partial class Scenes {
        /// <summary>One builder for the 50 maps: the level's scripts, their HUD and a short course
        /// of boxes along z: floor, checkpoints 1 and 2, a sound spot, a lift, a teleport, the
        /// finish, and a death zone below the floor.</summary>
        static void Level(string map) {
            Add<Camera>("sceneCamera");
            GameObject player = Obj("player");
            // (0,1,0) is also points[0], the starting respawn.
            player.transform.position = new Vector3(0, 1, 0);
            // A centre at z 50 with length 120 spans z -10 to 110. A centre at y -0.5 with height
            // 1 puts the top of the floor at y 0.
            Box("floor", new Vector3(0, -0.5f, 50), new Vector3(10, 1, 120), false);
            // A trigger slab ten units down, spanning x -200 to 200 and z -150 to 250, far past
            // the 10-wide floor.
            Box("dead", new Vector3(0, -10, 50), new Vector3(400, 2, 400), true);
            // The root objects named "dead" and "finish" are these boxes. The screens with the
            // same names are gameCanvas/dead and gameCanvas/finish.
            Box("finish", new Vector3(0, 2, 100), new Vector3(10, 4, 2), true);
            GameObject[] points = { player, Obj("respawn1"), Obj("respawn2") };
            for (int id = 1; id <= 2; id++) {
                // respawnID k indexes points, and respawn k sits one unit past checkpoint k. So
                // checkpoint1 at z 20 returns the player to z 21, and checkpoint2 at z 40 to z 41.
                // Index 0 is the player's start.
                Box("checkpoint" + id, new Vector3(0, 2, 20 * id), new Vector3(10, 4, 1), true).AddComponent<respawnTrigger>().respawnID = id;
                points[id].transform.position = new Vector3(0, 1, 20 * id + 1);
            }
            GameObject sound = Box("sound", new Vector3(0, 2, 30), new Vector3(10, 4, 1), true);
            // The sound trigger gets its own AudioSource and a clip that has only a name.
            soundTrigger st = sound.AddComponent<soundTrigger>();
            st.audio_source = sound.AddComponent<AudioSource>();
            st.audio_Impressive = new AudioClip { name = "impressive" };
            st.isImpressive = true;
            Box("lift", new Vector3(0, 5, 85), new Vector3(10, 10, 4), true).AddComponent<liftTrigger>();
            GameObject tp = Box("teleport", new Vector3(0, 2, 60), new Vector3(10, 4, 1), true);
            // The teleport at z 60 sends the player to a separate root object, "destination",
            // placed at z 75, before the lift at z 85.
            tp.AddComponent<tpHandler>().dest_point = Obj("destination").transform;
            tp.GetComponent<tpHandler>().dest_point.position = new Vector3(0, 1, 75);
            Obj("sign").AddComponent<LookAt>();
            // Only maps listed in Downloadable get a MapsUpdater, which is given "maps/" plus the
            // map name.
            if (Downloadable.Contains(map)) Obj("map").AddComponent<MapsUpdater>().local_loadname = "maps/" + map;

            GameObject canvas = Obj("gameCanvas");
            Transform ui = canvas.transform;
            obmanka ob = canvas.AddComponent<obmanka>();
            Obj("respSplash", ui);
            Text("hostViewers", ui);
            Text("hostVList", ui);
            // The pause button calls PauseOn and, through the persistent call added below, also
            // shows the pause screen. The fps text sits under it.
            Button pause = Button("pause", ui, ob, "PauseOn");
            pause.gameObject.AddComponent<Image>();
            fpsView fps = Obj("fps", pause.transform).AddComponent<fpsView>();
            fps.fpsText = fps.gameObject.AddComponent<Text>();
            fps.pauseChanged = new Sprite("pause");
            ob.countFPS = fps.gameObject;
            ob.startText = Text("startText", ui, "Tap to start", false).gameObject;
            ob.blackScreen = Obj("black", ui, false);
            ob.deadScreen = Obj("dead", ui, false);
            ob.respButton = Button("respawn", ob.deadScreen.transform, ob, "playerRespawn");
            ob.pauseSceen = Obj("pauseScreen", ui, false);
            pause.onClick.AddPersistent(ob.pauseSceen, "SetActive", true);
            // Resume and restart hide the pause screen as well as making their obmanka call; exit
            // leaves it as it is.
            Button("resume", ob.pauseSceen.transform, ob, "PauseOff").onClick.AddPersistent(ob.pauseSceen, "SetActive", false);
            Button("restart", ob.pauseSceen.transform, ob, "gameRestart").onClick.AddPersistent(ob.pauseSceen, "SetActive", false);
            Button("exit", ob.pauseSceen.transform, ob, "gameExit");
            foreach (string s in new[] { "Surfcoef", "Gravity", "Sensivity" }) {
                Slider slider = Add<Slider>(s.ToLower(), ob.pauseSceen.transform);
                slider.maxValue = s == "Gravity" ? 30f : 1f;
                // Each slider calls obmanka's SetSurfcoef, SetGravity or SetSensivity with the
                // slider itself as the argument. Gravity reaches 30 and the other two reach 1. The
                // objects are named in lower case, such as gameCanvas/pauseScreen/gravity.
                slider.onValueChanged.AddPersistent(ob, "Set" + s, slider);
            }
            ob.finishScreen = Obj("finish", ui, false);
            ob.yourtimeUI = Text("yourtime", ob.finishScreen.transform);
            ob.besttimeUI = Text("besttime", ob.finishScreen.transform);
            ob.rewardUI = Text("reward", ob.finishScreen.transform);
            ob.wrUI = Text("wr", ob.finishScreen.transform);
            Button("next", ob.finishScreen.transform, ob, "gameNext");
            Button("restart", ob.finishScreen.transform, ob, "gameRestart").onClick.AddPersistent(ob.finishScreen, "SetActive", false);
            Button("exit", ob.finishScreen.transform, ob, "gameExit");
            ob.useButtons_panel = Obj("buttons", ui, false);
            ob.useJoystick_panel = Obj("joystick", ui, false);
            Button("gyro", ui, ob, "resetGyro");
            ob.slash_btn = Button("slash", ui, ob, "Slash").gameObject;
            ob.chMode_btn = Button("changeMode", ui, ob, "changeMode").gameObject;
            ob.loading_panel = Obj("loading", ui);
            Obj("loader", ob.loading_panel.transform).AddComponent<fistmerightround>();
            // Five inactive texts, race0 to race4. The same array is given to raceController
            // below.
            ob.raceUIs = Array(5, i => Text("race" + i, ui, "", false));

            GameObject view = Obj("viewCanvas");
            obmanka2 ob2 = view.AddComponent<obmanka2>();
            // viewCanvas repeats several names from gameCanvas (loader, hostViewers, next, exit,
            // changeMode), so the canvas name at the start of a path tells them apart.
            Obj("loader", Obj("loading_panel", view.transform).transform).AddComponent<fistmerightround>();
            Text("hostTime", view.transform);
            Text("hostSpeed", view.transform);
            Text("hostViewers", view.transform);
            Button("next", view.transform, ob2, "nextTarget");
            Button("changeView", view.transform, ob2, "changeView");
            // Exit holds two persistent calls on obmanka2, sendExit added first and then gameExit.
            Button("exit", view.transform, ob2, "sendExit").onClick.AddPersistent(ob2, "gameExit");
            ob2.chMode_btn = Button("changeMode", view.transform, ob2, "changeMode").gameObject;
            ob2.raseUIs = Array(5, i => Text("race" + i, view.transform, "", false));

            GameObject race = Obj("raceController");
            race.AddComponent<PhotonView>().viewID = 1;
            // obmanka's cheatInf event calls raceController.CheaterInform with the argument 0.
            ob.cheatInf.AddPersistent(race.AddComponent<raceController>(), "CheaterInform", 0);
            race.GetComponent<raceController>().animatespeed = 0.5f;
            race.GetComponent<raceController>().raceUIs = ob.raceUIs;

            // gameManager is given the same player, respawn points, start text and dead screen
            // that obmanka and the checkpoints use, so both scripts act on one set of objects.
            gameManager gm = Obj("gameManager").AddComponent<gameManager>();
            gm.player = player;
            gm.respawn_point = points;
            gm.startText = ob.startText;
            gm.deadScreen = ob.deadScreen;
        }

        /// <summary>
        /// The size is the full extent around the position, so a box spans position ± size/2. A
        /// trigger box detects entry without blocking movement.
        /// </summary>
        static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger) {
            GameObject go = Obj(name);
            go.transform.position = position;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return go;
        }

        /// <summary>The Resources prefabs: the player and the spectator.</summary>
        static void Prefabs() {
            GameObject bhop = Engine.Prefab("FPSControllerBhop");
            bhop.AddComponent<PhotonView>();
            bhop.AddComponent<CharacterController>().size = new Vector3(1, 2, 1);
            BHopController c = bhop.AddComponent<BHopController>();
            bhop.AddComponent<RPCHandler>();
            bhop.AddComponent<AdMobManager>();
            c.playa_cam = Add<Camera>("cam", bhop.transform);
            c.playa_cam2 = Add<Camera>("cam2", c.playa_cam.transform);
            // Both cameras start disabled on the prefab. cam2 is a child of cam, and so is the
            // knife; the AudioListener on cam is also switched off.
            c.playa_cam.enabled = c.playa_cam2.enabled = false;
            c.playa_audio = c.playa_cam.gameObject.AddComponent<AudioListener>();
            c.playa_audio.enabled = false;
            c.player_body = Obj("body", bhop.transform);
            c.knife = Obj("knife", c.playa_cam.transform);
            // Stored under the same name that Room and Join instantiate by.
            Resources.prefabs["FPSControllerBhop"] = bhop;

            GameObject spec = Engine.Prefab("FPSControllerSpectator");
            spec.AddComponent<PhotonView>();
            BHopSpectator s = spec.AddComponent<BHopSpectator>();
            s.spec_cam = spec.AddComponent<SpectatorCamera>();
            spec.AddComponent<Camera>();
            // The spectator prefab carries a PhotonView, a BHopSpectator linked to its
            // SpectatorCamera, and a Camera.
            Resources.prefabs["FPSControllerSpectator"] = spec;
        }
    }
}
