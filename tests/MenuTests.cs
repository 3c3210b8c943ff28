/*
 * Drives the main menu through the host and checks it against the progress file and prefs. The
 * tests cover language, sign-in and the store at start, timed free coins, rewarded ads and
 * settings. They also cover unlocking, picking and healing climbers and rocks, list swipes,
 * purchases, ads between games, achievement and leaderboard reports, the feedback prompt, the
 * other buttons and the falling climber in the menu scene. Menu fetches the live menu, and Store
 * reads its private static store controller by reflection.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests : Game
{
    static MainMenu Menu => Get<MainMenu>();
    /// <summary>
    /// The Game constructor clears this static field before each test, so each test sees a store
    /// set up by its own start.
    /// </summary>
    static IStoreController Store =>
        (IStoreController)typeof(MainMenu).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    [Fact]
    public void TheMenuOpensInTheSystemLanguageSignedInWithTheStoreReady()
    {
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        Start();
        Assert.Contains("Title: СКАЛОЛАЗЫ И СКАЛЫ\n", shown);
        // Index 1 of the language list is Russian, matching the culture.
        Assert.Equal(1, Menu.langDrop.value);
        bool signedIn = false;
        // A true result from the score callback is taken to mean the player was signed in at
        // start.
        Social.ReportScore(1, "board", ok => signedIn = ok);
        Assert.True(signedIn);
        Assert.NotNull(Store.products.WithID("noads"));

        // The feedback panel stays hidden on the second start and appears on the third.
        Start();
        Assert.False(Menu.feedPanel.activeSelf);
        Start();
        Assert.True(Menu.feedPanel.activeSelf);
    }

    [Fact]
    public void FreeCoinsComeEveryFiveHours()
    {
        Start();
        // At first the coins are not due: pressing shows a timer near 5 hours and leaves 100
        // coins.
        Assert.Matches("coinTimer: 04:59:5\\d\n", Do("MainMenu.GetCoins"));
        Assert.Equal(100, Progress.coins);
        // Moving the due time 3 s ahead and restarting makes the button appear after the wait.
        Progress.newCoinTime = DateTime.Now.AddSeconds(3).ToString();
        Get<XML>().Save();

        Start();
        Do("wait 3");
        Assert.True(Menu.coinButton.activeSelf);
        Assert.DoesNotContain("coinTimer", shown);
        // Collecting adds 10 coins, hides the button and sets the next time five hours ahead.
        Assert.Matches("coinTimer: 04:59:5\\d\ncoinCounter: 110\n", Do("MainMenu.GetCoins"));
        Assert.False(Menu.coinButton.activeSelf);
        Assert.InRange(DateTime.Parse(Saved().newCoinTime) - DateTime.Now, TimeSpan.FromHours(4.99), TimeSpan.FromHours(5));
    }

    [Fact]
    public void AFinishedRewardedAdGivesTenToTwentyNineCoins()
    {
        Start();
        Assert.True(Menu.awardButton.activeSelf);
        Do("MainMenu.GetAward");
        Assert.True(Menu.awardAsk.activeSelf);
        // Declining closes the question without showing an ad.
        Do("MainMenu.GetAwardNo");
        Assert.False(Menu.awardAsk.activeSelf);
        Assert.Equal(0, Ads("rewardedVideo"));

        Do("MainMenu.GetAward", "MainMenu.GetAwardYes");
        Assert.Equal(1, Ads("rewardedVideo"));
        // Watching the ad adds 10 to 29 coins to the 100 and hides the button.
        Assert.InRange(Saved().coins, 110, 129);
        Assert.Contains($"coinCounter: {Saved().coins}\n", shown);
        Assert.False(Menu.awardButton.activeSelf);
    }

    [Fact]
    public void SettingsSwitchTheLanguageAtOnceAndKeepTheVolumes()
    {
        Start();
        Assert.True(Menu.natureMixer.GetFloat("Vol", out float nature) && nature == 0);
        // Changing the dropdown switches the title to Russian right away.
        Do("MainMenu.OpenSettings", "MainMenu.langDrop = 1");
        Assert.Contains("Title: СКАЛОЛАЗЫ И СКАЛЫ\n", shown);
        Do("MainMenu.natureSlider = 0.5", "MainMenu.sfxSlider = 0", "MainMenu.CloseSettings");
        Assert.False(Menu.settingsPanel.activeSelf);
        Menu.natureMixer.GetFloat("Vol", out nature);
        // Nature at 0.5 gives −12.04 dB, which is 20·log10(0.5²); SFX at 0 gives −80.
        Assert.Equal(-12.04f, nature, 2);
        Assert.True(Menu.sfxMixer.GetFloat("Vol", out float sfx) && sfx == -80);

        Start();
        Assert.Contains("Title: СКАЛОЛАЗЫ И СКАЛЫ\n", shown);
        // After a restart the language and slider value remain, and the mixer is set from them
        // again.
        Assert.Equal(0.5f, Menu.natureSlider.value);
        Assert.True(Menu.natureMixer.GetFloat("Vol", out nature) && nature < -12);
    }

    [Fact]
    public void ClimbersAreUnlockedWithCoinsAndPicked()
    {
        Start();
        Do("MainMenu.OpenPeople");
        Assert.Equal(10, Engine.Active(typeof(PeopleItem)).Count());
        Assert.Contains("peopleName: Tom\npeopleName: Anna\nunlockCost: 100\n", shown);
        Assert.Equal(0.75f, Get<PeopleItem>(1).healthRating.fillAmount);

        // With 100 coins only climber 1 (cost 100) can be bought; climber 2 costs 150 and stays
        // locked, leaving 0 coins.
        Do("PeopleItem#1.UnlockPeople", "PeopleItem#2.UnlockPeople");
        Assert.Equal(new[] { true, true, false }, Saved().people.Take(3).Select(p => p.unlocked));
        Assert.Equal(0, Saved().coins);
        Assert.True(Get<PeopleItem>(1).selectButton.activeSelf);

        // Picking a climber stores its index in the Loader and moves on to the rocks panel.
        Do("PeopleItem#1.SelectPeople");
        Assert.Equal(1, Get<Loader>().peopleID);
        Assert.True(Menu.rocksPanel.activeSelf);
        Assert.False(Menu.peoplePanel.activeSelf);
        Do("MainMenu.CloseRocks", "MainMenu.ClosePeople");
        Assert.False(Menu.peoplePanel.activeSelf);
    }

    [Fact]
    public void HurtClimbersHealWithTimeOrCoinsAndBonesAreMended()
    {
        Start();
        People tom = Progress.people[0];
        tom.health = 50;
        tom.hitTime = DateTime.Now.ToString();
        tom.LHandBone = true;
        Get<XML>().Save();

        Start();
        Do("MainMenu.OpenPeople");
        PeopleItem card = Get<PeopleItem>();
        // 100 of 150 health is missing; at 10 s per point that is 1000 s, or 16:40, shown as 16:3x
        // once a few seconds have passed. Healing costs 25.
        Assert.Matches("peopleName: Tom\nhealTimer: 00:16:3\\d\n", shown);
        Assert.Equal("25", card.healCost.text);
        Assert.Equal(Color.red, card.lhIcon.color);
        Assert.True(card.lhBoneButton.activeSelf);

        Do("PeopleItem.HealBone LH");
        Assert.False(Saved().people[0].LHandBone);
        Assert.False(card.lhBoneButton.activeSelf);
        Do("PeopleItem.HealPeople");
        Assert.Equal(150, Saved().people[0].health);
        // Mending the bone cost 7 and full healing 25: 100 − 7 − 25 = 68.
        Assert.Equal(100 - 7 - 25, Saved().coins);
        Assert.DoesNotContain("healTimer", shown);
    }

    [Fact]
    public void AClimberWithNoHealthCantBePickedAndHealingDoneWhileAwayIsRestored()
    {
        Start();
        Progress.people[0].health = 0;
        // Hit 1498 s ago at 0 health, the climber is 2 s short of a full heal (150 × 10 s = 1500
        // s), so it cannot be picked yet.
        Progress.people[0].hitTime = DateTime.Now.AddSeconds(-1498).ToString();
        Progress.people[1].unlocked = true;
        Progress.people[1].health = 10;
        // A day away is far longer than any heal, so climber 1 opens fully healed and the file is
        // updated.
        Progress.people[1].hitTime = DateTime.Now.AddDays(-1).ToString();
        Get<XML>().Save();

        Start();
        Do("MainMenu.OpenPeople");
        Assert.False(Get<PeopleItem>(0).selectButton.activeSelf);
        Assert.True(Get<PeopleItem>(1).selectButton.activeSelf);
        Assert.Equal(1, Get<PeopleItem>(1).healthBar.fillAmount);
        Assert.Equal(150, Saved().people[1].health);

        // After 3 s the first climber finishes healing and becomes selectable.
        Do("wait 3");
        Assert.True(Get<PeopleItem>(0).selectButton.activeSelf);
        Assert.Equal(150, Saved().people[0].health);
    }

    [Fact]
    public void RocksShowTheirRecordsAndAreUnlockedAndPicked()
    {
        Start();
        Progress.rocks[0].recordHeight = 26.2f;
        Progress.rocks[0].recordTime = 75.5f;
        Progress.rocks[1].recordHeight = 10;
        Do("MainMenu.OpenRocks");
        Assert.Equal(7, Engine.Active(typeof(RockItem)).Count());
        Assert.Contains("rockName: Boulder Bay\nrockHeight: 26.20m\nrecordHeight: 26.20m\nrecordTime: 01:15.50\n" +
            "rockName: Grey Wall\nrockHeight: 36.80m\nunlockCost: 100\nrecordHeight: 10.00m\nrecordTime: --:--:--\n", shown);
        // The cup is lit where the record equals the rock's height (26.20 of 26.20) and dim where
        // it does not (10.00 of 36.80).
        Assert.Equal(Get<RockItem>(0).enabledColor, Get<RockItem>(0).cup.color);
        Assert.Equal(Get<RockItem>(1).disabledColor, Get<RockItem>(1).cup.color);

        // Rock 1 costs 100 and uses all the coins, so rock 2 (150) stays locked.
        Do("RockItem#1.UnlockRock", "RockItem#2.UnlockRock");
        Assert.Equal(new[] { true, true, false }, Saved().rocks.Take(3).Select(r => r.unlocked));
        Assert.Equal(0, Saved().coins);

        // Closing rocks goes back to the people panel.
        Do("MainMenu.CloseRocks");
        Assert.True(Menu.peoplePanel.activeSelf);
        Do("MainMenu.OpenRocks", "RockItem#1.SelectRock");
        Assert.Equal(1, Get<Loader>().rockID);
        Assert.True(Menu.loadingPanel.activeSelf);
        Do("wait 7");
        Assert.Equal("Rock2", Engine.scene);
    }

    [Fact]
    public void SwipesMoveTheListsAndHideTheArrowAtEachEnd()
    {
        Start();
        Do("MainMenu.OpenPeople");
        // Ten climbers: after 8 right swipes both arrows show, and the 9th reaches the last one
        // and hides the right arrow.
        for (int i = 0; i < 8; i++) Do("MainMenu.SwipePeopleRight");
        Assert.True(Menu.peopleLeft.activeSelf && Menu.peopleRight.activeSelf);
        Do("MainMenu.SwipePeopleRight");
        Assert.False(Menu.peopleRight.activeSelf);
        // Reopening the list starts again from the first item.
        Do("MainMenu.ClosePeople", "MainMenu.OpenPeople");
        Assert.True(Menu.peopleRight.activeSelf);
        for (int i = 0; i < 9; i++) Do("MainMenu.SwipePeopleRight");
        // Nine left swipes back to the first item hide the left arrow.
        for (int i = 0; i < 9; i++) Do("MainMenu.SwipePeopleLeft");
        Assert.False(Menu.peopleLeft.activeSelf);
        Assert.True(Menu.peopleRight.activeSelf);

        Do("MainMenu.OpenRocks");
        // Seven rocks: 6 right swipes reach the last one.
        for (int i = 0; i < 6; i++) Do("MainMenu.SwipeRocksRight");
        Assert.False(Menu.rocksRight.activeSelf);
        Do("MainMenu.CloseRocks", "MainMenu.OpenRocks");
        Assert.True(Menu.rocksRight.activeSelf);
        for (int i = 0; i < 6; i++) Do("MainMenu.SwipeRocksRight");
        Do("MainMenu.SwipeRocksLeft");
        Assert.True(Menu.rocksLeft.activeSelf && Menu.rocksRight.activeSelf);
    }

    [Fact]
    public void TheShopSellsOnlyWhatTheStoreLetsThrough()
    {
        Start();
        Store.products.WithID("coins300").metadata.localizedPriceString = "2.99";
        Assert.Contains("coins300Cost: 2.99\n", Do("MainMenu.OpenShop"));
        // The buy buttons only start a purchase; neither coins nor the no-ads flag change until
        // the store processes it.
        Do("MainMenu.BuyNoAds", "MainMenu.Buy100Coins", "MainMenu.Buy300Coins", "MainMenu.Buy500Coins");
        Assert.Equal(100, Saved().coins);
        Assert.False(Get<Loader>().CheckNoAds());

        // A processed 300-coin purchase raises 100 coins to 400.
        Menu.ProcessPurchase(new PurchaseEventArgs(Store.products.WithID("coins300")));
        Assert.Equal(400, Saved().coins);
        // The processed no-ads purchase disables its button after the shop reopens and lasts over
        // a restart.
        Menu.ProcessPurchase(new PurchaseEventArgs(Store.products.WithID("noads")));
        Do("MainMenu.CloseShop", "MainMenu.OpenShop");
        Assert.False(Menu.noadsButton.enabled);
        Start();
        Assert.True(Get<Loader>().CheckNoAds());
    }

    [Fact]
    public void AdsShowAtTimesUntilANoAdsReceiptIsFound()
    {
        Start();
        // Ten game starts are expected to show 2 to 8 video ads.
        for (int i = 0; i < 10; i++) Menu.StartGame();
        int shownAds = Ads("video");
        Assert.InRange(shownAds, 2, 8);

        // Once the product has a receipt, further starts show no ads and the no-ads flag is set.
        Store.products.WithID("noads").receipt = "bought";
        for (int i = 0; i < 10; i++) Menu.StartGame();
        Assert.Equal(shownAds, Ads("video"));
        Assert.True(Get<Loader>().CheckNoAds());
    }

    [Fact]
    public void DoneAchievementsAndNewRecordsAreReportedAtTheStart()
    {
        Start();
        // With every climber unlocked and achievement 4 done, both achievements are reported at
        // start together with the new records.
        foreach (People p in Progress.people) p.unlocked = true;
        Progress.ach4complete = true;
        Progress.rocks[0].newrecord = true;
        Progress.rocks[0].recordHeight = 10.04f;
        Progress.rocks[2].newrecord = true;
        Progress.rocks[2].recordHeight = 42.7f;
        Progress.rocks[2].recordTime = 100;
        Get<XML>().Save();

        Start();
        Do("MainMenu.OpenAchivs");
        string[] reported = console.ToString().Split('\n').Where(l => l.StartsWith("Play Games")).ToArray();
        // The total of 927 is the sum of the two rock scores, 100 + 827.
        Assert.Equal(new[] { "Play Games ACHIEVEMENT_ID_1: 100", "Play Games ACHIEVEMENT_ID_4: 100", "Play Games LEADERBOARD_ID_1: 100",
            "Play Games LEADERBOARD_ID_3: 827", "Play Games LEADERBOARD_ID_TOTAL: 927" }, reported);
        RocksXML saved = Saved();
        // Reported achievements are marked as sent, and a reported record's new flag is cleared.
        Assert.True(saved.ach1sent && saved.ach4sent && !saved.ach2sent);
        Assert.False(saved.rocks[2].newrecord);
    }

    [Fact]
    public void FeedbackIsAskedUntilAnsweredYesOrNever()
    {
        Start();
        Start();
        Start();
        // Not now hides the panel for this start only; Yes opens the store page and stops the
        // asking.
        Do("MainMenu.FeedbackNotNow");
        Assert.False(Menu.feedPanel.activeSelf);
        Start();
        Do("MainMenu.FeedbackYes");
        Assert.Contains("OpenURL market://details?id=", console.ToString());
        Start();
        Assert.False(Menu.feedPanel.activeSelf);

        // Resetting the pref brings the question back, and Never stops it again.
        PlayerPrefs.SetInt("Feedback", 0);
        Start();
        Do("MainMenu.FeedbackNever");
        Start();
        Assert.False(Menu.feedPanel.activeSelf);
    }

    [Fact]
    public void OtherButtonsAnimateOpenPagesAndQuit()
    {
        Start();
        Do("MainMenu.OpenMenu");
        Assert.Equal("Open", Menu.anim.lastTrigger);
        Do("MainMenu.MoreGames", "MainMenu.VK");
        Assert.Equal(2, console.ToString().Split('\n').Count(l => l.StartsWith("OpenURL ")));
        Do("MainMenu.Exit");
        // Exit sets the engine's quitting flag.
        Assert.True(Engine.quitting);
    }

    [Fact]
    public void TheMenuClimberFallsAndLandsOnce()
    {
        Start();
        // At 1.9 s the climber still hangs kinematic with no stones; by 13.9 s it has fallen,
        // throwing 5 to 40 stones.
        Do("wait 1.9");
        Assert.Equal(0, Menu.stoneEmitter.emitted);
        Assert.True(Menu.pelvisRB.isKinematic);
        Do("wait 12");
        Assert.False(Menu.pelvisRB.isKinematic);
        Assert.InRange(Menu.stoneEmitter.emitted, 5, 40);

        // Hitting the rock puts out one dust puff and plays one crack or voice sound.
        Do("BodyCollisionMM.OnCollisionEnter Rock");
        Assert.Equal(1, Menu.dustEmitter.emitted);
        Assert.Equal(1, Menu.sound.played.Concat(Menu.hitsound.played).Count(c => c.name.StartsWith("bonescracks") || c.name.StartsWith("hitvoices")));
        // Landing on the ground turns off the force and puts out more dust, 3 to 6 puffs in all.
        Do("BodyCollisionMM.OnCollisionEnter Ground");
        Assert.False(Menu.force.enabled);
        int dust = Menu.dustEmitter.emitted;
        Assert.InRange(dust, 3, 6);
        // Later hits add no dust, so the landing happens only once.
        Do("BodyCollisionMM.OnCollisionEnter Rock", "BodyCollisionMM.OnCollisionEnter Ground");
        Assert.Equal(dust, Menu.dustEmitter.emitted);
    }
}
