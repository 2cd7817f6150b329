/*
 * Builds the menu's online lobby and links it to menuManager in both directions. The lobby's own
 * buttons call multiplayerManager, while the room and race slot prefabs call menuManager.
 * menu.multiplayer is set before the manager is returned to Menu. The two RectTransform prefabs,
 * roomslot and raceslot, are handed to the manager as multiplayer_slot and race_slot.
 */
using UnityEngine;
using UnityEngine.UI;
using static Host.Make;

namespace Host {
    public static partial class Scenes {
        /// <summary>The online lobby of the menu: "multiplayerManager" (spectatorConnect finds it
        /// by name) with its room slots, map search and race panel.</summary>
        static multiplayerManager Lobby(Transform ui, menuManager menu, ExcelParser parser) {
            Transform lobby = Obj("lobby", ui).transform;
            multiplayerManager mp = Obj("multiplayerManager").AddComponent<multiplayerManager>();
            mp._mmanager = menu;
            mp.EP = parser;
            // One sprite per map name in Maps order, so sprite i belongs to map i.
            mp.MPMap_sprites = System.Array.ConvertAll(Maps, m => new Sprite(m));
            mp.loading_panel = Obj("loading", lobby);
            // error_func shows the error panel, which starts hidden.
            mp.error_func.AddPersistent(Obj("error", lobby, false), "SetActive", true);
            mp.pl_online = Text("online", lobby);
            mp.content_slot = Obj("rooms", lobby).transform;
            mp.mapsearch_h = Obj("search", lobby).AddComponent<mapsearchHandler>();
            // Typing in the search input calls mapsearchHandler.updateSearch.
            Add<InputField>("input", mp.mapsearch_h.transform).onValueChanged.AddPersistent(mp.mapsearch_h, "updateSearch");
            Button("enter", lobby, mp, "multiplayerEnter");
            Button("refresh", lobby, mp, "multiplayerRefresh");
            Button("exit", lobby, mp, "multiplayerExit");

            GameObject slot = Engine.Prefab("roomslot", typeof(RectTransform));
            Text("room_name", slot.transform);
            Text("room_play", slot.transform);
            GameObject map = Text("room_map", slot.transform).gameObject;
            Image("Image", slot.transform);
            Button watch = Button("watch", slot.transform);
            spectatorConnect sc = slot.AddComponent<spectatorConnect>();
            sc.map_name = map;
            // Watch first calls setTargetConnect on the slot, then menuManager.watchRoom.
            watch.onClick.AddPersistent(sc, "setTargetConnect");
            watch.onClick.AddPersistent(menu, "watchRoom");
            mp.multiplayer_slot = slot;

            mp.race_panel = Obj("races", lobby);
            Text("header", mp.race_panel.transform, "Races");
            GameObject race = Engine.Prefab("raceslot", typeof(RectTransform));
            Transform info = Obj("mapinf", race.transform).transform;
            // Nested texts give the paths mapinf/title/censored, mapinf/racemap/text and, below,
            // password/text.
            Text("censored", Text("title", info).transform);
            Text("text", Obj("racemap", info).transform);
            Text("roommap", race.transform);
            Image("image", race.transform);
            Text("text", Obj("password", race.transform).transform);
            Text("playercount", race.transform);
            // Join passes the raceslot object itself to joinRace.
            Button("join", race.transform, menu, "joinRace", race);
            mp.race_slot = race;
            mp.race_notrooms = Obj("races_none", lobby, false);
            mp.race_joinwin = Obj("racewin", lobby, false);
            // newrace only shows racewin. That window's title input goes to the manager and its
            // password input to the menu.
            Button("newrace", lobby, mp.race_joinwin, "SetActive", true);
            mp.race_joinwinname = Add<InputField>("title", mp.race_joinwin.transform);
            menu.race_pass = Add<InputField>("password", mp.race_joinwin.transform);
            menu.multiplayer = mp;
            return mp;
        }
    }
}
