using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.Make;

namespace Host {
    /// <summary>
    /// The build list: 0 the start scene, 1 "auth", 2 "menu", 3 to 52 the maps in the order of
    /// multiplayerManager.MPMap_sprite's sprite indexes. Each scene holds just the objects and
    /// fields that its scripts look up or bind.
    /// </summary>
    public static partial class Scenes {
        public static readonly string[] Maps = {
            "bhkz_bronzebhop", "bhop_aeonflux", "bhop_avantura", "bhop_blocks", "bhop_bloody", "bhop_brk", "bhop_cave",
            "bhop_colorhop", "bhop_continuous", "bhop_csr", "bhop_darkstars", "bhop_desert", "bhop_easyaztec", "bhop_fabrit",
            "bhop_first", "bhop_flyblocks", "bhop_gamebox", "bhop_iceberg", "bhop_india", "bhop_max", "bhop_molwiz",
            "bhop_pedreiro", "bhop_platinum", "bhop_poolday", "bhop_sand", "bhop_tatueugen", "bhop_terrainhop", "bhop_training",
            "bhop_turm", "bhop_walls", "bkz_bhopaztec", "bkz_goldbhop", "bkz_nightlife", "bkz_noob", "bkz_volcanobhop",
            "cg_coldbhop", "clintmo_bhopriver", "clintmo_bhoptoon", "cnd_flasherhop", "fu_plainhop", "infrahealth_bhop",
            "jro_snowcrate", "kzarg_longbhop", "kzbr_cartoonbhop", "kzeed_prohop", "kzm_fatalisbhop", "mtd_mazebhop",
            "py_bunnz", "shtkz_bhoprun", "tundra_bhop" };
        /// <summary>The maps whose level comes from an asset bundle (the loading MapsUpdater's list).</summary>
        public static readonly string[] Downloadable = { "bhop_iceberg", "jro_snowcrate" };

        public static void Register() {
            SceneManager.buildList.Clear();
            SceneManager.buildList.Add(("start", Start));
            SceneManager.buildList.Add(("auth", Auth));
            SceneManager.buildList.Add(("menu", Menu));
            foreach (string map in Maps) SceneManager.buildList.Add((map, () => Level(map)));
            Prefabs();
        }

        /// <summary>The start scene: chatOn, the lasting "timer", and the lasting "CanvasChat" with
        /// the chat, the loading MapsUpdater and LoadBundle.</summary>
        static void Start() {
            Obj("chatOn").AddComponent<chatOn>();
            Obj("timer").AddComponent<TimerController>();
            GameObject canvas = Obj("CanvasChat");
            ChatNewGui chat = canvas.AddComponent<ChatNewGui>();
            chat.chat_panel = Obj("chat", canvas.transform, false);
            chat.chat_text = Text("messages", chat.chat_panel.transform);
            chat.chat_input = Add<InputField>("input", chat.chat_panel.transform);
            Button("send", chat.chat_panel.transform, chat, "sendMessage");
            MapsUpdater mu = canvas.AddComponent<MapsUpdater>();
            mu.maps_names = Downloadable.Select(m => "maps/" + m).ToArray();
            mu.loaded_objs = new AssetBundle[mu.maps_names.Length];
            canvas.AddComponent<LoadBundle>();
        }

        static void Auth() {
            authManager auth = Obj("authManager").AddComponent<authManager>();
            auth.phrases = new[] { "Hold jump and strafe in the air to gain speed.", "Checkpoints keep your time.", "Open cases for knives and gloves.", "Spin the wheel every 8 hours." };
            auth._phrase = Text("phrase", Obj("authCanvas").transform);
        }
    }
}
