/*
 * Builds the menu scene in a fixed order: map buttons, shop and purchases, inventory, cases and
 * wheel, config, lobby, platform and rank panels, cloud save, sync, and settings. Later builders
 * use earlier results, and cloudsaveManager is handed every manager made before it, so moving its
 * block earlier would leave those fields unset. Each button and toggle is tied by name to a method
 * on its manager through a persistent call.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Make;

namespace Host {
    public static partial class Scenes {
        /// <summary>
        /// Each of the knife and glove lists gets this many toggles, check marks and images.
        /// </summary>
        public const int InventorySlots = 50;
        /// <summary>
        /// These pack names serve both as the "cash_N" button ids and as the purchaser's product
        /// ids.
        /// </summary>
        static readonly string[] CashPacks = { "1000", "5000", "10000", "25000" };
        static readonly string[] CaseOffers = { "Knife", "Glove", "Elite", "Firearms" };

        /// <summary>The menu scene; menuManager comes first, so that its Awake loads the saved
        /// values before the other scripts read them.</summary>
        static void Menu() {
            Transform ui = Obj("menuCanvas").transform;
            menuManager menu = Obj("menuManager").AddComponent<menuManager>();
            menu.map_names = Maps;
            Transform maps = Obj("maps", ui).transform, speedMaps = Obj("speedmaps", ui).transform;
            // Groups 0-2 go under maps and groups 3-5 under speedmaps. Each is named group0 to
            // group2 by g % 3, so speed group k is map_groups[k + 3].
            menu.map_groups = Array(6, g => Obj("group" + g % 3, g < 3 ? maps : speedMaps));
            menu.online_mp = new Text[Maps.Length];
            menu.online_mpsp = new Text[Maps.Length];
            menu.records = new Text[Maps.Length];
            menu.records_speed = new Text[Maps.Length];
            for (int i = 0; i < Maps.Length; i++) {
                // Maps 0-21 go to group 0, maps 22-40 to group 1 and maps from 41 on to group 2.
                // For example, map 30 lands in maps/group1 and speedmaps/group1.
                int group = i > 40 ? 2 : i > 21 ? 1 : 0;
                for (int speed = 0; speed < 2; speed++) {
                    // Both buttons of a map pass the same index i to playMap; they differ only in
                    // which group tree holds them.
                    Transform slot = Button(Maps[i], menu.map_groups[group + 3 * speed].transform, menu, "playMap", i).transform;
                    Image("image", slot, Maps[i]);
                    (speed == 0 ? menu.records : menu.records_speed)[i] = Text("record", slot);
                    (speed == 0 ? menu.online_mp : menu.online_mpsp)[i] = Text("online", slot);
                }
            }
            modeManager modes = Obj("modeManager").AddComponent<modeManager>();

            shopManager shop = Obj("shop", ui).AddComponent<shopManager>();
            shop.bpoints_text = Text("bp", shop.transform);
            shop.success_panel = Obj("success", shop.transform, false);
            shop.notenough_panel = Obj("notenough", shop.transform, false);
            Button("ok", shop.success_panel.transform, shop.success_panel, "SetActive", false);
            Button("ok", shop.notenough_panel.transform, shop.notenough_panel, "SetActive", false);
            foreach (string offer in CaseOffers)
                foreach (int n in new[] { 1, 5, 10, 25 })
                    Button(offer.ToLower() + "_" + n, shop.transform, shop, "buy" + offer + "Cases_" + n);
            NoAdsHandler noAds = Obj("noads").AddComponent<NoAdsHandler>();
            // Cash packs have no error handler. The no-ads button reports both success and failure
            // to NoAdsHandler.
            foreach (string pack in CashPacks) IAP("cash_" + pack, shop.transform, shop, "addCash_" + pack, null);
            noAds.removeads_btn1 = IAP("no_ads", shop.transform, noAds, "subscribeSuccess", "subscribeFailed").gameObject;
            noAds.restore_btn1 = Obj("restore", shop.transform);
            // The product ids are cash_1000 to cash_25000 followed by no_ads, the same ids the IAP
            // buttons carry.
            Obj("purchaser").AddComponent<Marketplace.Purchaser>().productIDs = CashPacks.Select(p => "cash_" + p).Append("no_ads").ToArray();

            invManager inv = Inventory(ui, shop);
            menu.inv_manager = inv;
            CaseManager cases = Cases(ui, shop, inv);
            roulleteManager wheel = Obj("wheel", ui).AddComponent<roulleteManager>();
            wheel.shop_manager = shop;
            wheel.parent_panel = Obj("parent", wheel.transform);
            // The wheel gets the shop, a parent panel and the prefab that WheelPanel builds.
            wheel.wheelOpen_panel = WheelPanel();
            Button("open", wheel.transform, wheel, "openWheel");

            GameObject config = Obj("config");
            ExcelParser parser = config.AddComponent<ExcelParser>();
            parser.mapparser = false;
            // The scene's stored config, kept until the server's is read.
            parser.configkeys.Add(new ExcelParser.configvals("Versions", new[] { "42" }.ToList()));
            parser.configkeys.Add(new ExcelParser.configvals("TitleConstraints", new[] { "idiot&loser&cheater" }.ToList()));
            UpdatesCheker updates = config.AddComponent<UpdatesCheker>();
            updates.curVersion = 42;
            // The update notice starts hidden.
            updates.message = Obj("update", ui, false);
            Text("text", updates.message.transform, "A new version of the game is out: update it in the store.");

            // Lobby needs the parser built just above.
            multiplayerManager mp = Lobby(ui, menu, parser);
            platformManager gpgs = Obj("gpgs", ui).AddComponent<platformManager>();
            gpgs.using_text = Text("using", gpgs.transform);
            gpgs.descr_text = Text("descr", gpgs.transform);
            gpgs.error1_text = Text("error1", gpgs.transform);
            gpgs.error2_text = Text("error2", gpgs.transform);
            RanksManager ranks = Obj("rank", ui).AddComponent<RanksManager>();
            ranks._rankUI = ranks.gameObject.AddComponent<Image>();
            // 24 rank sprites, rank_0 to rank_23.
            ranks.ranks_img = Sprites("rank_", 24);

            cloudsaveManager cloud = Obj("cloud", ui).AddComponent<cloudsaveManager>();
            cloud.url = "https://save.example/savegame";
            cloud.secretKey = "bhop";
            cloud.defaultValue = "0";
            cloud._panel = Obj("panel", cloud.transform);
            cloud._progr = Text("progress", cloud._panel.transform);
            // cloudsaveManager takes every manager built so far, so this block has to come after
            // all of them.
            cloud._invManager = inv; cloud._caseManager = cases; cloud._roulleteManager = wheel; cloud._shopManager = shop;
            cloud._multiplayerManager = mp; cloud._platformManager = gpgs; cloud._modeManager = modes; cloud._ranksManager = ranks;
            Button("save", cloud.transform, cloud, "Save");
            Button("load", cloud.transform, cloud, "Load");

            Transform errors = Obj("syncErrors", ui).transform;
            Sunchronization sync = Obj("sync", ui).AddComponent<Sunchronization>();
            sync.SyncValueText = Text("value", sync.transform, "0%");
            sync.ErrorObj = new[] { Obj("notsigned", errors, false), Obj("syncing", errors, false) };
            // Each map id, then each one again with "_speed", so the list is twice as long as
            // Maps. mapnames is the same array object.
            sync.mapids = Maps.Concat(Maps.Select(m => m + "_speed")).ToArray();
            sync.mapnames = sync.mapids;

            Settings(ui, menu);
            Obj("ACManager").AddComponent<ACManager>();
            Obj("AppMetrica").AddComponent<AppMetrica>();
            Obj("metrica").AddComponent<AppMetricaStratum.am_Stratum>();
        }

        static IAPButtonBhop IAP(string id, Transform parent, Object target, string success, string error) {
            // A plain button with an IAPButtonBhop on it. The title text shows the id, and the
            // cost text starts empty.
            Button b = Button(id, parent);
            IAPButtonBhop iap = b.gameObject.AddComponent<IAPButtonBhop>();
            iap.id = id;
            iap.title = Text("title", b.transform, id);
            iap.cost = Text("cost", b.transform);
            iap.onSuccess.AddPersistent(target, success);
            // onError is linked up only when an error method is given.
            if (error != null) iap.onError.AddPersistent(target, error);
            return iap;
        }

        static void Settings(Transform ui, menuManager menu) {
            Transform settings = Obj("settings", ui).transform;
            // Every settings toggle calls saveSettings whenever its value changes.
            menu.chat_toggle = Toggle("chat", settings, menu, "saveSettings");
            menu.autoR_toggle = Toggle("autorespawn", settings, menu, "saveSettings");
            menu.sound_toggle = Toggle("sounds", settings, menu, "saveSettings");
            menu.gpgs_toggle = Toggle("gpgs", settings, menu, "saveSettings");
            menu.joystick_toggle = Toggle("joystick", settings, menu, "saveSettings");
        }

        /// <summary>The item catalogue: knives 0-19 and gloves 0-11, classes by case with their
        /// subclasses, rarest last, and each subclass's sell price. The last class is one that only
        /// knives use, as invManager's lookup reads gloves up to the class before it.</summary>
        static invManager Inventory(Transform ui, shopManager shop) {
            invManager inv = Obj("inventory", ui).AddComponent<invManager>();
            // Each IndexClass entry is a comma list of item indices, and costs[j] is the price of
            // IndexClass[j]. For example, knife 15 falls in the second subclass of Elite knives,
            // priced 500.
            inv.ClassCostValues = new[] {
                new invManager.ClassCosts { name = "Knives", IndexClass = new[] { "0,1,2,3,4", "5,6,7", "8,9" }, costs = new[] { "50", "150", "400" } },
                new invManager.ClassCosts { name = "Elite knives", IndexClass = new[] { "10,11,12,13", "14,15,16", "17,18,19" }, costs = new[] { "200", "500", "1200" } },
                new invManager.ClassCosts { name = "Gloves", IndexClass = new[] { "0,1,2,3", "4,5" }, costs = new[] { "80", "300" } },
                new invManager.ClassCosts { name = "Elite gloves", IndexClass = new[] { "6,7,8", "9,10,11" }, costs = new[] { "250", "900" } },
                new invManager.ClassCosts { name = "Starter knife", IndexClass = new[] { "0" }, costs = new[] { "0" } } };
            // 20 knife sprites and 12 glove sprites, matching the index ranges 0-19 and 0-11
            // above.
            inv.knives_image = Sprites("knife_", 20);
            inv.gloves_image = Sprites("gloves_", 12);
            inv._shM = shop;
            inv.cost_texts = Array(4, i => Text("cost" + i, inv.transform));
            foreach (string kind in new[] { "knives", "gloves" }) {
                Transform list = Obj(kind, inv.transform).transform;
                string select = kind == "knives" ? "selectSlot_knives" : "selectSlot_gloves";
                // Each slot toggle calls selectSlot_knives or selectSlot_gloves with its own
                // index, 0 to 49. The check marks start hidden.
                Toggle[] slots = Array(InventorySlots, i => Toggle("slot" + i, list, inv, select, i));
                GameObject[] checks = Array(InventorySlots, i => Obj("check", slots[i].transform, false));
                Image[] images = Array(InventorySlots, i => Image("image", slots[i].transform));
                Button equip = Button("equip", list, inv, kind == "knives" ? "EquipItem" : "EquipItemGloves");
                Button sell = Button("sell", list, inv, kind == "knives" ? "SellItem" : "SellItemGloves");
                // The first pass fills the knife fields and the second pass the glove fields.
                if (kind == "knives") {
                    inv.knives_slots = slots; inv.knives_checks = checks; inv.knives_images = images;
                    inv.equipitem_btn = equip; inv.sellitem_btn = sell;
                } else {
                    inv.gloves_slots = slots; inv.gloves_checks = checks; inv.gloves_images = images;
                    inv.equipitem_btnGloves = equip; inv.sellitem_btnGloves = sell;
                }
            }
            return inv;
        }

        static CaseManager Cases(Transform ui, shopManager shop, invManager inv) {
            CaseManager cases = Obj("cases", ui).AddComponent<CaseManager>();
            // Four case toggles call selectSlot with 0 to 3. The count texts below follow slot
            // order: knives, elite knives, gloves, elite gloves.
            cases.cases_slots = Array(4, i => Toggle("slot" + i, cases.transform, cases, "selectSlot", i));
            cases.knivesCase_text = Text("count", cases.cases_slots[0].transform);
            cases.eliteknivesCase_text = Text("count", cases.cases_slots[1].transform);
            cases.glovesCase_text = Text("count", cases.cases_slots[2].transform);
            cases.eliteglovesCase_text = Text("count", cases.cases_slots[3].transform);
            cases.openCase_btn = Button("open", cases.transform, cases, "openCase");
            // Both open buttons call the same openCase.
            cases.openCase_btn2 = Button("open2", cases.transform, cases, "openCase");
            cases.parent_panel = Obj("parent", cases.transform);
            cases.inv_manager = inv;
            cases.shop_manager = shop;
            cases.dropPan = Obj("drop", cases.transform, false);
            cases.finalDrop = Image("item", cases.dropPan.transform);
            Button("ok", cases.dropPan.transform, cases.dropPan, "SetActive", false);

            GameObject panel = Engine.Prefab("casepanel", typeof(RectTransform));
            CaseScript cs = panel.AddComponent<CaseScript>();
            Transform strip = Obj("strip", panel.transform).transform;
            // Twenty items spaced 150 apart on x, with item i at 150·i, so item19 sits at 2850.
            // Each ScrollScript points back at the panel's CaseScript.
            cs.strip = Array(20, i => {
                Image item = Image("item" + i, strip);
                item.transform.localPosition = new Vector3(i * 150f, 0, 0);
                item.gameObject.AddComponent<ScrollScript>().cs = cs;
                return item;
            });
            cases.opencase_panel = panel;
            // The casesMenu button calls CaseManager.Start by that name.
            Button("casesMenu", ui, cases, "Start");
            return cases;
        }

        /// <summary>The wheel panel: ten 2D boxes round the wheel's centre, the arrow above.</summary>
        static GameObject WheelPanel() {
            GameObject panel = Engine.Prefab("wheelpanel", typeof(RectTransform));
            RouletteScript rs = panel.AddComponent<RouletteScript>();
            rs.spin_btn = Button("spin", panel.transform, rs, "startSpin");
            rs.spin_waitTime = Text("text", rs.spin_btn.transform);
            rs.back_btn = Button("back", panel.transform, rs, "closeSpin");
            // Spin also makes the back button non-interactable through its set_interactable
            // setter.
            rs.spin_btn.onClick.AddPersistent(rs.back_btn, "set_interactable", false);
            rs.wheel_tr = (RectTransform)Obj("wheel", panel.transform).transform;
            for (int k = 1; k <= 10; k++) {
                GameObject seg = Obj("roulette (" + k + ")", rs.wheel_tr);
                // Segment k sits (k-1)·36° clockwise from the top on a radius of 100. So k=1 is at
                // (0,100), and k=4 at 108° is near (95.1, -30.9).
                float a = (k - 1) * 36f * Mathf.Deg2Rad;
                seg.transform.localPosition = new Vector3(100f * Mathf.Sin(a), 100f * Mathf.Cos(a), 0);
                seg.AddComponent<BoxCollider2D>().size = new Vector2(50, 50);
            }
            rs.center_arrow = Obj("arrow", panel.transform);
            // The arrow is at (0,100), over segment 1.
            rs.center_arrow.transform.localPosition = new Vector3(0, 100f, 0);
            return panel;
        }
    }
}
