/*
 * Tests of the menu's features, each started from a fresh Play and driven by tap, set, call and
 * wait commands. They cover mode and difficulty choice, the BP shop and case opening, inventory
 * sales, the prize wheel, remote config, cloud save, score sync, settings, the away timer and an
 * analytics user profile. Store purchases go through UnityPurchasing, which declines each purchase
 * unless PayNext is called first, and network loss is made by setting
 * Application.internetReachability. Prefs given before Start seed the saved state, and BP is read
 * through (int)Globals.points and the shop's bp label.
 */
using System.Linq;
using Marketplace;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests {
    public class MenuTests {
        [Fact]
        public void ModesSetTheirFlagsAndDifficultyShowsItsMaps() {
            // setMode_Surf sets the offline, surf and speedrun flags, not race, and turns on
            // Photon's offline mode; difficulty 1 shows the group1 maps and hides group0.
            Play p = new Play().ToMenu().Run("call modeManager setMode_Surf", "call modeManager setDifficulty 1", "wait 0.1");
            Assert.True(Globals.isOffline && Globals.isSurfMode && Globals.isSpeedrun && !Globals.isRace);
            Assert.True(PhotonNetwork.offlineMode);
            Assert.True(p.Active("maps/group1/bhop_platinum"));
            Assert.False(p.Active("maps/group0/bhkz_bronzebhop"));
        }

        [Fact]
        public void BuyingCasesSpendsBPAndAnalyticsSendOneEventASecond() {
            // Starting with 500 BP, five knife cases leave 50, so they cost 450; the count of 6
            // means one case was already held.
            Play p = new Play(false).Prefs("bpoints", 500).Start().ToMenu().Run("tap shop/knife_5", "wait 0.1");
            Assert.Equal(50, (int)Globals.points);
            Assert.Equal(6, (int)Globals.CasesI_count);
            Assert.Equal("50 BP", p.Text("shop/bp"));
            Assert.True(p.Active("shop/success"));
            // With 50 BP left, an elite case is refused with the notenough panel and its count
            // stays 1.
            p.Run("tap shop/success/ok", "tap shop/elite_1", "wait 0.1");
            Assert.True(p.Active("shop/notenough"));
            Assert.Equal(1, (int)Globals.CasesII_count);
            // Shop analytics events go out at most one a second: a second's wait sends exactly one
            // more, and the failed purchase's event is out within three more seconds.
            int sent = p.log.Count(l => l.StartsWith("AppMetrica event Shop"));
            p.Run("wait 1");
            Assert.Equal(sent + 1, p.log.Count(l => l.StartsWith("AppMetrica event Shop")));
            p.Run("wait 3");
            Assert.Contains("AppMetrica event Shop ErrorBuyCase=Elite:1", p.log);
        }

        [Fact]
        public void PurchasesShowStorePricesAndPayOnlyWhenTheStorePays() {
            Play p = new Play().ToMenu();
            // The price shown is the store's price for cash_1000.
            Assert.Equal("$0.99", p.Text("shop/cash_1000/cost"));
            // Unpaid by default, the first purchase adds nothing; after PayNext the same tap adds
            // 1000 BP.
            p.Run("tap shop/cash_1000");
            Assert.Equal(0, (int)Globals.points);
            UnityPurchasing.PayNext("cash_1000");
            p.Run("tap shop/cash_1000");
            Assert.Equal(1000, (int)Globals.points);
            p.Run("tap shop/no_ads");
            // no_ads logs purchase_failed when declined and purchase_success once paid.
            Assert.Contains("purchase_failed", p.log);
            UnityPurchasing.PayNext("no_ads");
            p.Run("tap shop/no_ads");
            Assert.Contains("purchase_success", p.log);
        }

        [Fact]
        public void DuplicateTransactionCountsAsBought() {
            new Play().ToMenu();
            Product product = Purchaser.Instance.GetProductInfo("cash_5000");
            // A DuplicateTransaction failure is handled as a completed purchase, so cash_5000 adds
            // 5000 BP.
            Purchaser.Instance.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
            Assert.Equal(5000, (int)Globals.points);
        }

        [Fact]
        public void NoAdsShowsRestoreOnceSubscribed() {
            Play p = new Play().ToMenu();
            Assert.True(p.Active("shop/no_ads") && !p.Active("shop/restore"));
            UnityPurchasing.PayNext("no_ads");
            // After a paid no_ads and a restart, noAds holds and the shop shows restore in place
            // of no_ads, so the purchase survives the restart.
            p.Run("tap shop/no_ads").Restart().ToMenu();
            Assert.True(Globals.noAds);
            Assert.True(!p.Active("shop/no_ads") && p.Active("shop/restore"));
        }

        [Fact]
        public void OpeningACaseRollsTheStripAndAddsAnItemOfThatCase() {
            // Starts with 900 BP; slot2 holds the gloves case, as the checks below show. After 0.5
            // s of rolling, the strip's item moves further left over the next 0.5 s.
            Play p = new Play(false).Prefs("bpoints", 900).Start().ToMenu().Run("tap cases/slot2", "tap cases/open", "wait 0.5");
            ScrollScript item = Play.One<ScrollScript>();
            Vector3 before = item.transform.position;
            p.Run("wait 0.5");
            Assert.True(item.transform.position.x < before.x);
            // When the roll ends, gloves slot 1 is filled and invGloves_count is 2. The stored id
            // is one above the item's index: a stored 5 names sprite gloves_4, and that index must
            // be among the IndexClass entries of ClassCostValues[2].
            p.Run("wait 2");
            int[] gloves = PlayerPrefsX.GetIntArray("gloves_slotsID");
            Assert.Equal(2, PlayerPrefs.GetInt("invGloves_count"));
            Assert.Contains((gloves[1] - 1).ToString(), string.Join(",", Play.One<invManager>().ClassCostValues[2].IndexClass).Split(','));
            Assert.True(p.Active("cases/drop"));
            Assert.Equal("gloves_" + (gloves[1] - 1), Play.Find<Image>("cases/drop/item").sprite.name);
            Assert.Equal("gloves_" + (gloves[1] - 1), Play.Find<Image>("inventory/gloves/slot1/image").sprite.name);
            // The one gloves case is used up, so open is disabled and no CaseScript remains;
            // buying five more shows 5 and enables open again.
            Assert.Equal(0, (int)Globals.CasesIII_count);
            Assert.False(Play.Find<Button>("cases/open").interactable);
            Assert.Null(Play.One<CaseScript>());
            p.Run("tap shop/glove_5", "tap menuCanvas/casesMenu");
            Assert.Equal("5", p.Text("cases/slot2/count"));
            Assert.True(Play.Find<Button>("cases/open").interactable);
        }

        [Fact]
        public void InventoryEquipsAndSellsButNeverSlotZeroOrTheEquippedSlot() {
            // Fifty-slot lists: knives hold ids 1 and 7, gloves 1 and 10, the rest 0, with two
            // items each. Slot 0 can never be sold.
            Play p = new Play(false).Prefs("knives_slotsID", "1,7," + string.Join(",", new int[48])).Prefs("invKnives_count", 2)
                .Prefs("gloves_slotsID", "1,10," + string.Join(",", new int[48])).Prefs("invGloves_count", 2).Start().ToMenu().Run("tap inventory/knives/slot0");
            Assert.False(Play.Find<Button>("inventory/knives/sell").interactable);
            p.Run("tap inventory/knives/slot1", "tap inventory/knives/equip");
            // Equipping slot 1 saves its id, 7, as curr_invID, marks it with check and keeps it
            // from being sold while equipped.
            Assert.Equal(7, PlayerPrefs.GetInt("curr_invID"));
            Assert.True(p.Active("inventory/knives/slot1/check"));
            p.Run("tap inventory/knives/slot1");
            Assert.False(Play.Find<Button>("inventory/knives/sell").interactable);
            // Once slot 0 is equipped again, slot 1 sells for 150 BP; selling zeroes its id in the
            // saved list and hides the slot.
            p.Run("tap inventory/knives/slot0", "tap inventory/knives/equip", "tap inventory/knives/slot1");
            Assert.Equal("Sell\n\n\n150 BP", p.Text("inventory/cost2"));
            p.Run("tap inventory/knives/sell");
            Assert.Equal(150, (int)Globals.points);
            Assert.Equal("150 BP", p.Text("shop/bp"));
            Assert.Equal(0, PlayerPrefsX.GetIntArray("knives_slotsID")[1]);
            Assert.False(p.Active("inventory/knives/slot1"));
            p.Run("tap inventory/gloves/slot1");
            // The gloves item with id 10 sells for 900, bringing BP to 150 + 900 = 1050.
            Assert.Equal("Sell\n\n\n900 BP", p.Text("inventory/cost2"));
            p.Run("tap inventory/gloves/sell");
            Assert.Equal(1050, (int)Globals.points);
        }

        [Fact]
        public void WheelSpinsToAPrizeThenWaitsEightHours() {
            Play p = new Play().ToMenu().Run("tap wheel/open", "wait 0.1");
            Assert.Equal("Spin", p.Text("wheel/parent/wheelpanel(Clone)/spin/text"));
            // Seeds Unity's Random so the spin lands the same way on each run.
            Random.InitState(3);
            p.Run("tap wheel/parent/wheelpanel(Clone)/spin", "wait 1");
            Assert.NotEqual(0f, Play.One<RouletteScript>().wheel_tr.eulerAngles.z);
            // Back stays disabled while the wheel turns and is enabled by 30 s.
            Assert.False(Play.Find<Button>("wheel/parent/wheelpanel(Clone)/back").interactable);
            p.Run("wait 30");
            Assert.True(Play.Find<Button>("wheel/parent/wheelpanel(Clone)/back").interactable);
            string wait = p.Text("wheel/parent/wheelpanel(Clone)/spin/text");
            // A prize shows as BP above 0 or a case count above the one held at start; then the
            // spin label is a countdown of more than 7.9 hours, otherwise it still reads Spin.
            bool prize = Globals.points > 0 || Globals.CasesI_count > 1 || Globals.CasesIII_count > 1;
            Assert.True(prize ? System.TimeSpan.Parse(wait).TotalHours > 7.9 : wait == "Spin", wait);
        }

        [Fact]
        public void WheelFreeSpinAndNoConnection() {
            Play p = new Play().ToMenu().Run("tap wheel/open", "wait 0.1");
            RouletteScript wheel = Play.One<RouletteScript>();
            // The private dropitem_id is called through reflection with "roulette (1)", the free
            // spin, and the label stays Spin.
            typeof(RouletteScript).GetMethod("dropitem_id", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(wheel, new object[] { "roulette (1)" });
            p.Run("wait 0.1");
            Assert.Equal("Spin", p.Text("wheel/parent/wheelpanel(Clone)/spin/text"));
            p = new Play(false);
            // The network is cut before Start, so opening the wheel shows No connection and spin
            // is disabled.
            Application.internetReachability = NetworkReachability.NotReachable;
            p.Start().ToMenu().Run("tap wheel/open", "wait 0.1");
            Assert.Equal("No connection", p.Text("wheel/parent/wheelpanel(Clone)/spin/text"));
            Assert.False(Play.Find<Button>("wheel/parent/wheelpanel(Clone)/spin").interactable);
        }

        [Fact]
        public void RemoteConfigIsReadKeptAndShowsTheUpdate() {
            Play p = new Play().ToMenu();
            ExcelParser ep = Play.One<ExcelParser>();
            // Versions gives 43 at index 0 and at index 5, and an unknown key gives an empty
            // string. The value is kept as the CK_Versions pref, the update panel shows, and
            // GetServTime is within a minute of the machine's clock.
            Assert.Equal("43", ep.GetValueByKey("Versions", 0));
            Assert.Equal("43", ep.GetValueByKey("Versions", 5));
            Assert.Equal("", ep.GetValueByKey("NoSuchKey", 0));
            Assert.Equal("43", PlayerPrefs.GetString("CK_Versions"));
            Assert.True(p.Active("menuCanvas/update"));
            Assert.True((System.DateTime.Now - System.Convert.ToDateTime(ep.GetServTime())).TotalMinutes < 1);
        }

        [Fact]
        public void ConfigThatFailsToDownloadKeepsTheCache() {
            // A cached config names CK_Versions with 41, and the network is cut after one second.
            // After the failed download the cached key list is unchanged and TitleConstraints
            // still gives its value.
            Play p = new Play(false).Prefs("ConfigKeysCount", "CK_Versions").Prefs("CK_Versions", "41").Start().Run("wait 1");
            Application.internetReachability = NetworkReachability.NotReachable;
            p.Run("wait 1.5");
            Assert.Equal("CK_Versions", PlayerPrefs.GetString("ConfigKeysCount"));
            Assert.Equal("idiot&loser&cheater", Play.One<ExcelParser>().GetValueByKey("TitleConstraints", 0));
        }

        [Fact]
        public void CloudSaveKeepsTheFourteenValuesAndLoadsThemBack() {
            // addCash_1000 and a save report 14/14 values written and close the panel;
            // buyKnifeCases_10 then spends 850, leaving 150.
            Play p = new Play().ToMenu().Run("call shop addCash_1000", "tap cloud/save", "wait 1");
            Assert.Equal("14/14", Play.One<cloudsaveManager>()._progr.text);
            Assert.False(p.Active("cloud/panel"));
            p.Run("call shop buyKnifeCases_10", "wait 0.1");
            Assert.Equal(150, (int)Globals.points);
            // Loading brings back the saved 1000 BP and the single knife case, and the shop and
            // case labels follow.
            p.Run("tap cloud/load", "wait 3");
            Assert.Equal(1000, (int)Globals.points);
            Assert.Equal(1, (int)Globals.CasesI_count);
            Assert.Equal("1000 BP", p.Text("shop/bp"));
            Assert.Equal("1", p.Text("cases/slot0/count"));
            // With no network the save reports Save failed, and the panel closes two seconds
            // later.
            Application.internetReachability = NetworkReachability.NotReachable;
            p.Run("tap cloud/save", "wait 1");
            Assert.Equal("Save failed", Play.One<cloudsaveManager>()._progr.text);
            p.Run("wait 2");
            Assert.False(p.Active("cloud/panel"));
        }

        [Fact]
        public void CloudLoadOfNothingSavedKeepsTheLocalValues() {
            // With nothing saved, loading keeps 5000 BP and the starting knives list, whose first
            // two slots are 1 and 0.
            Play p = new Play().ToMenu().Run("call shop addCash_5000", "tap cloud/load", "wait 3");
            Assert.Equal(5000, (int)Globals.points);
            Assert.Equal("1,0", string.Join(",", PlayerPrefsX.GetIntArray("knives_slotsID").Take(2)));
        }

        [Fact]
        public void SyncFetchesBestScoresAndShowsRecords() {
            Play p = new Play().ToMenu();
            // Reports 65432 for bhop_blocks_speed, with no callback.
            Social.ReportScore(65432, "bhop_blocks_speed", null);
            p.Run("call sync Sync", "wait 0.5");
            // Half a second in, the sync panel shows progress as a two-digit percent from 10% to
            // 99%.
            Assert.Matches("^[1-9][0-9]%$", p.Text("menuCanvas/sync/value"));
            p.Run("wait 1.5");
            // Scores are kept in thousandths: 65432 becomes the time 65.432, shown on the speed
            // map's record while the plain map still shows -.
            Assert.Equal(65.432f, PlayerPrefs.GetFloat("bhop_blocks_speed"));
            Assert.False(p.Active("menuCanvas/sync"));
            Assert.Equal("65.432", p.Text("speedmaps/group0/bhop_blocks/record"));
            Assert.Equal("-", p.Text("maps/group0/bhop_blocks/record"));
        }

        [Fact]
        public void SyncWhenNotSignedInShowsTheError() {
            // With useGPGS 0 nothing signs in, so Sync shows the notsigned error and no progress
            // panel.
            Play p = new Play(false).Prefs("useGPGS", 0).Start().ToMenu().Run("call sync Sync");
            Assert.False(Social.localUser.authenticated);
            Assert.True(p.Active("syncErrors/notsigned"));
            Assert.False(p.Active("menuCanvas/sync"));
        }

        [Fact]
        public void RankBadgeAndGooglePlayNotice() {
            // Rank 30 shows the rank_2 badge, and with no sign-in the Google Play notice is shown.
            Play p = new Play(false).Prefs("rank", 30).Start().ToMenu();
            Assert.Equal("rank_2", Play.Find<Image>("menuCanvas/rank").sprite.name);
            Assert.Equal("You are not connected to Google Play Game Services.", p.Text("gpgs/error1"));
        }

        [Fact]
        public void SettingsAreWrittenAndReadBack() {
            // Each toggle writes its pref, chat and sounds to 1 and gpgs to 0, and autorespawn
            // sets Globals.AutoR; after a restart the toggles read back on and the user is not
            // signed in.
            Play p = new Play().ToMenu().Run("tap settings/chat", "tap settings/autorespawn", "tap settings/sounds", "tap settings/gpgs");
            Assert.Equal(1, PlayerPrefs.GetInt("enableChat"));
            Assert.Equal(1, PlayerPrefs.GetInt("enableSoundSp1"));
            Assert.Equal(0, PlayerPrefs.GetInt("useGPGS"));
            Assert.True(Globals.AutoR);
            p.Restart().ToMenu();
            Assert.True(Play.Find<Toggle>("settings/chat").isOn && Play.Find<Toggle>("settings/autorespawn").isOn);
            Assert.False(Social.localUser.authenticated);
        }

        [Fact]
        public void TimeAwayCountsFromTheSavedTick() {
            Play p = new Play().ToMenu();
            TimerController timer = Play.One<TimerController>();
            // Just after the menu opens there is no time away, so UpdateTimer gives false; a tick
            // saved 5000 ms back gives 5 to 6 s.
            Assert.False(timer.UpdateTimer());
            PlayerPrefs.SetInt("LastSTime", System.Environment.TickCount - 5000);
            Assert.True(timer.UpdateTimer());
            Assert.InRange(timer.GetTimerValue().TotalSeconds, 5, 6);
            // A saved tick above the current one gives the time since TickCount's zero. TickCount
            // is an int that turns negative after about 24.9 days of uptime, so the uint cast
            // keeps it counting up.
            PlayerPrefs.SetInt("LastSTime", int.MaxValue);
            timer.UpdateTimer();
            Assert.InRange(timer.GetTimerValue().TotalMilliseconds, (uint)System.Environment.TickCount - 1000, (uint)System.Environment.TickCount);
            System.TimeSpan uptime = System.TimeSpan.FromMilliseconds((uint)System.Environment.TickCount);
            // With a small saved tick and a saved date an hour before that zero, the result still
            // stays within a second of the uptime.
            PlayerPrefs.SetInt("LastSTime", 5000);
            PlayerPrefs.SetString("LastSDate", (System.DateTime.UtcNow - uptime - System.TimeSpan.FromHours(1)).Ticks.ToString());
            timer.UpdateTimer();
            Assert.InRange(timer.GetTimerValue(), uptime - System.TimeSpan.FromSeconds(1), uptime + System.TimeSpan.FromSeconds(1));
        }

        [Fact]
        public void UserProfileKeepsUpdatesInOrderAndReturnsACopy() {
            // Applies a name and then a gender; clearing the list that GetUserProfileUpdates
            // returned leaves the profile's own two updates in order, with gender kept as OTHER.
            YandexAppMetricaUserProfile profile = new YandexAppMetricaUserProfile()
                .Apply(new YandexAppMetricaNameAttribute().WithValue("playa"))
                .Apply(new YandexAppMetricaGenderAttribute().WithValue(YandexAppMetricaGenderAttribute.Gender.OTHER));
            var updates = profile.GetUserProfileUpdates();
            updates.Clear();
            Assert.Equal(new[] { "name", "gender" }, profile.GetUserProfileUpdates().Select(u => u.AttributeName));
            Assert.Equal("OTHER", profile.GetUserProfileUpdates()[1].Values[0]);
        }
    }
}
