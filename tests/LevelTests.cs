/*
 * Plays levels through the host. Each test opens the menu, may edit progress in memory, saves it,
 * picks a climber and a rock, and waits for the scene to load. It then drives stick axes,
 * collisions, triggers and buttons as text commands and checks springs, hands, health, sounds,
 * particles, the end screen and the progress file. Menu marks the tutorial as seen, Enter saves
 * and loads the level, Climb places the climber at a height, and Field reads or writes private
 * fields by reflection.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : Game
{
    /// <summary>
    /// Both properties look up the first active instance on every use instead of caching it, so
    /// they follow whichever level is loaded.
    /// </summary>
    static PlayerController Player => Get<PlayerController>();
    static UI Ui => Get<UI>();

    /// <summary>
    /// Looks up the private instance field on the runtime type of target, so fields declared only
    /// on a base class are not found. A non-null value is written first and then read back; passing
    /// null only reads, so this helper cannot set a field to null.
    /// </summary>
    static T Field<T>(object target, string name, object value = null)
    {
        FieldInfo f = target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        if (value != null) f.SetValue(target, value);
        return (T)f.GetValue(target);
    }

    /// <summary>Opens the menu; change the progress there, then enter the level.</summary>
    void Menu()
    {
        Start();
        // Marks the tutorial as seen so levels entered from this menu skip it; the tutorial test
        // calls Start alone to see it.
        PlayerPrefs.SetInt("Tutorial", 1);
    }

    void Enter(int people = 0, int rock = 0)
    {
        // Saves first so progress edited in memory is written before the level starts.
        Get<XML>().Save();
        // Opens the climber list, picks the climber and then the rock; the seven seconds cover the
        // loading screen, and rock index 0 loads scene Rock1.
        Do("MainMenu.OpenPeople", $"PeopleItem#{people}.SelectPeople", $"RockItem#{rock}.SelectRock", "wait 7");
        Assert.Equal("Rock" + (rock + 1), Engine.scene);
    }

    /// <summary>
    /// The 0.62 offset places the spine so the meter reads exactly the given height: Climb(10)
    /// shows 10.00m.
    /// </summary>
    void Climb(float height) => Player.spineRB.transform.position = new Vector3(0, height - 0.62f, 0);

    [Fact]
    public void ALevelStartsWithTheChosenClimberHisInjuriesAndTheVolumes()
    {
        Menu();
        People anna = Progress.people[1];
        anna.unlocked = true;
        anna.health = 75;
        anna.hitTime = System.DateTime.Now.ToString();
        anna.RHandBone = anna.LFootBone = true;
        PlayerPrefs.SetFloat("NatureVol", 0.5f);
        Enter(1, 1);

        PlayerController p = Player;
        Assert.Same(p.skinMeshs[1], p.playerSkin.sharedMesh);
        Assert.Same(p.skinMats[1], p.playerSkin.material);
        // 75 health out of the 150 a healed climber has gives a half-full bar.
        Assert.Equal(0.5f, p.healthBar.fillAmount);
        Assert.True(p.rightHand.cracked);
        // A broken bone shows as a red icon and a full meter, and its limb loses its spring: the
        // right hand here, and both left-leg springs below.
        Assert.Equal(Color.red, p.rhandMeter.color);
        Assert.Equal(1, p.rhandMeter.fillAmount);
        Assert.False(p.rightSpringHand.useSpring);
        Assert.Equal(Color.red, p.lfootIcon.color);
        Assert.False(p.leftSpringUp.useSpring || p.leftSpringDown.useSpring);
        Assert.True(p.rightSpringUp.useSpring && p.leftSpringHand.useSpring);
        // 3.25 s is the grip time that the 3.5 s wait in the grip test outlasts.
        Assert.Equal(3.25f, Field<float>(p.leftHand, "timetodropMax"));
        Assert.Equal(0.5f, Field<float>(p, "bonecrackChance"), 3);
        Assert.Same(p.jumpsW, p.jumps);
        // 36.8 is the height of the second rock, the one entered.
        Assert.Equal(36.8f, Field<float>(p, "rockHeight"));
        Ui.natureMixer.GetFloat("Vol", out float nature);
        // −12.04 dB equals 20·log10(0.5²) for the stored nature volume of 0.5.
        Assert.Equal(-12.04f, nature, 2);
        Assert.DoesNotContain("tutorial", shown);
    }

    [Fact]
    public void TheFirstRockShowsTheTutorialFrozenUntilItIsClosedOnce()
    {
        // With no Menu call the Tutorial pref is unset, so the first rock shows the tutorial with
        // the time scale at 0.
        Start();
        Enter();
        Assert.Contains("tutorial: Get the climber up to the cup", shown);
        Assert.Equal(0, Time.timeScale);
        Do("UI.CloseTutorial");
        Assert.Equal(1, Time.timeScale);
        // Quitting and entering Rock1 again must not bring the tutorial back once it has been
        // closed.
        Do("UI.OpenPause", "UI.Quit", "wait 7", "MainMenu.OpenRocks", "RockItem#0.SelectRock", "wait 7");
        Assert.Equal("Rock1", Engine.scene);
        Assert.DoesNotContain("tutorial", shown);
    }

    [Fact]
    public void TheStickBendsTheLimbsReadiesAHandAndJumps()
    {
        Menu();
        Enter();
        PlayerController p = Player;
        // Stick x −1, y 1 bends the left limbs (upper spring 90, hand spring 120) and readies only
        // the left hand.
        Do("axis -1 1");
        Assert.Equal(90, p.leftSpringUp.spring.targetPosition);
        Assert.Equal(120, p.leftSpringHand.spring.targetPosition);
        Assert.True(p.leftHand.isActive);
        Assert.False(p.rightHand.isActive);

        // With a foot grounded, pulling down bends the right leg; pushing up then frees both
        // hands, leaves the ground and gives the spine velocity (1, 2).
        Do("FootCollision#0.OnCollisionEnter Rock1_mesh", "axis 0.5 -1");
        Assert.Equal(90, p.rightSpringDown.spring.targetPosition);
        Assert.Equal(-45, p.rightSpringUp.spring.targetPosition);
        Do("axis 0.5 1");
        Assert.False(p.leftHand.isActive || p.rightHand.isActive);
        Assert.False(p.lFootCollision.grounded);
        Assert.Equal((1f, 2f), (p.spineRB.velocity.x, p.spineRB.velocity.y));
        Assert.Contains(p.sound.played, c => c.name.StartsWith("jumps"));

        // With the right foot cracked, its upper spring stays at −45 and the next jump is expected
        // at velocity (2, 3).
        p.rFootCollision.cracked = true;
        Do("axis 1 -1", "axis 1 1");
        Assert.Equal(-45, p.rightSpringUp.spring.targetPosition);
        Assert.Equal((2f, 3f), (p.spineRB.velocity.x, p.spineRB.velocity.y));

        Climb(10);
        Assert.Contains("meter: 10.00m\n", Do("wait 1"));
        Climb(100);
        // Even at height 100 the meter reads 26.20m, Rock1's height, so it stops at the rock's
        // top; the camera follows above 20.
        Assert.Contains("meter: 26.20m\n", Do("wait 1"));
        Assert.True(p.cameraTransform.position.y > 20);
        Assert.Matches("timer: 00:0[2-3]\\.\\d\\d\n", shown);
    }

    [Fact]
    public void AReadyHandHoldsTheRockForItsGripTime()
    {
        Menu();
        Enter();
        PlayerController p = Player;
        // A hand that has not been readied touches the rock without grabbing it.
        Do("HandCollision#0.OnCollisionEnter Rock1_mesh");
        Assert.False(p.leftHand.taked);

        Do("axis -1 1", "HandCollision#0.OnCollisionEnter Rock1_mesh");
        Assert.True(p.leftHand.taked);
        Assert.Same(GameObject.Find("Rock1_mesh").GetComponent<Rigidbody>(), p.leftHand.GetComponent<SpringJoint>().connectedBody);
        // Grabbing fills the meter, which starts draining at once, so it reads just under 1.
        Assert.InRange(p.lhandMeter.fillAmount, 0.98f, 0.995f);
        // 3.5 s outlasts the 3.25 s grip, so the hand lets go and its joint is removed.
        Do("wait 3.5");
        Assert.False(p.leftHand.taked);
        Assert.Null(p.leftHand.GetComponent<SpringJoint>());
        Assert.Equal(0, p.lhandMeter.fillAmount);

        // A breaking joint also releases the hand and empties the meter.
        Do("HandCollision#0.OnCollisionEnter Rock1_mesh", "HandCollision#0.OnJointBreak 800");
        Assert.False(p.leftHand.taked);
        Assert.Equal(0, p.lhandMeter.fillAmount);
        p.leftHand.cracked = true;
        p.lhandMeter.fillAmount = 1;
        // A cracked hand keeps its meter full at 1 through the same grab and break.
        Do("HandCollision#0.OnCollisionEnter Rock1_mesh", "HandCollision#0.OnJointBreak 800");
        Assert.False(p.leftHand.taked);
        Assert.Equal(1, p.lhandMeter.fillAmount);
    }

    [Fact]
    public void FeetStandOnlyOnTheRock()
    {
        Menu();
        Enter();
        PlayerController p = Player;
        // Water does not count as ground.
        Do("FootCollision#1.OnCollisionEnter Water");
        Assert.False(p.rFootCollision.grounded);
        // Each of the 12 touches plays one footstep sound, and the dust or stone emitter puts out
        // particles.
        for (int i = 0; i < 12; i++) Do("FootCollision#1.OnCollisionEnter Rock1_mesh");
        Assert.True(p.rFootCollision.grounded);
        Assert.Equal(12, p.sound.played.Count(c => c.name.StartsWith("footsteps")));
        Assert.True(p.dustEmitter.emitted + p.stonesEmitter.emitted > 0);
        Do("FootCollision#1.OnCollisionExit Rock1_mesh");
        Assert.False(p.rFootCollision.grounded);
    }

    [Fact]
    public void FallsHurtBreakLimbsAndEndInDeathAtNoHealth()
    {
        Menu();
        Progress.people[0].health = 9;
        Progress.people[0].hitTime = System.DateTime.Now.ToString();
        // 98 cracks plus the two bones broken below make 100, which saves the fifth achievement.
        Progress.cracks = 98;
        Enter();
        PlayerController p = Player;
        // A chance of 1 makes every hard hit break a bone.
        Field<float>(p, "bonecrackChance", 1f);
        Do("BodyCollision#4.OnCollisionEnter Rock1_mesh");
        // Without falling speed, a body hit does no harm.
        Assert.Equal(9, p.health);

        // A downward speed of 10 starts a fall, which turns off the force and the springs.
        Do("Rigidbody#1.velocity = 0 -10 0", "wait 0.1");
        Assert.True(p.isFalling);
        Assert.False(p.force.enabled || p.leftSpringUp.useSpring || p.rightSpringHand.useSpring);
        Do("BodyCollision#4.OnCollisionEnter Rock1_mesh", "BodyCollision#14.OnCollisionEnter Rock1_mesh");
        // Two fast hits take 9 health to 0 and crack the left hand and right foot. The result is
        // saved at once, with the hit time.
        Assert.Equal(0, p.health);
        Assert.True(p.leftHand.cracked && p.rFootCollision.cracked);
        Assert.True(Field<bool>(p, "shaking"));
        RocksXML saved = Saved();
        Assert.True(saved.people[0].LHandBone && saved.people[0].RFootBone && saved.ach5complete);
        Assert.Equal(100, saved.cracks);
        Assert.Equal(0, saved.people[0].health);
        Assert.NotEmpty(saved.people[0].hitTime);
        // Two broken limbs are not enough for the four-limb achievement.
        Assert.False(saved.ach4complete);

        // Stopping ends the fall and restores the force and springs, except those of the cracked
        // limbs; at zero health the end screen shows the too-hurt header.
        Do("Rigidbody#1.velocity = 0 0 0");
        Assert.False(p.isFalling);
        Assert.True(p.force.enabled && p.leftSpringUp.useSpring && p.rightSpringHand.useSpring);
        Assert.False(p.leftSpringHand.useSpring || p.rightSpringUp.useSpring);
        Assert.Contains("endHeader: TOO HURT TO GO ON\n", shown);
    }

    [Fact]
    public void SlowHitsDoNoHarmAndAllFourBrokenLimbsGiveTheAchievement()
    {
        Menu();
        Enter();
        PlayerController p = Player;
        Field<float>(p, "bonecrackChance", 1f);
        // At these speeds the hit counts as slow and health stays at 150.
        Do("Rigidbody#1.velocity = 0 -4.5 0", "Rigidbody#1.velocity = 0 -0.5 0", "BodyCollision#0.OnCollisionEnter Rock1_mesh");
        Assert.Equal(150, p.health);

        Do("Rigidbody#1.velocity = 0 -8 0");
        // Each hit at speed −8 on these four limbs takes 4 health (150 − 16 = 134) and breaks a
        // bone, which completes the fourth achievement.
        foreach (int part in new[] { 4, 7, 11, 14 }) Do($"BodyCollision#{part}.OnCollisionEnter Rock1_mesh");
        Assert.Equal(134, p.health);
        Assert.True(Saved().ach4complete);
    }

    [Fact]
    public void WaterPushesThePelvisUpAndSplashes()
    {
        Menu();
        Enter();
        WaterContact water = Get<WaterContact>();
        // The head entering leaves the upward force at 50; only the pelvis raises it to 120, and
        // its leaving drops it back.
        Do("WaterContact.OnTriggerEnter Bip01 Head");
        Assert.Equal(50, Player.force.force.y);
        Do("WaterContact.OnTriggerEnter Bip01 Pelvis");
        Assert.Equal(120, Player.force.force.y);
        Do("WaterContact.OnTriggerExit Bip01 Pelvis");
        Assert.Equal(50, Player.force.force.y);
        // Only the pelvis events splash and play sounds: in on entering, out on leaving.
        Assert.Equal(2, water.splash.plays);
        Assert.Equal(new[] { water.waterIn, water.waterOut }, water.sound.played);
    }

    [Fact]
    public void TheCupWinsOnceWithCoinsARecordAndAPictureToShare()
    {
        Menu();
        Enter();
        CupController cup = Get<CupController>();
        // The win shows Rock1's full 26.20m. Its 139 coins, like 15 for 10 m and 30 for 20 m in
        // the tests below, fit 1.5 coins per metre, with 100 more for winning.
        Do("wait 2", "CupController.OnTriggerEnter Bip01 Pelvis");
        Assert.Matches("endHeader: YOU MADE IT!\nendHeight: 26.20m\nendTimer: 00:02.\\d\\d\nendCoins: 139\n", shown);
        Assert.True(Ui.endNewRecord.activeSelf);
        Assert.Equal(256, Ui.sharedPic.sprite.texture.width);
        // Triggering the cup a second time must not pay again, so coins stay at 100 + 139 = 239.
        Engine.Call(cup, "OnTriggerEnter", GameObject.Find("Bip01 Pelvis").GetComponent<Collider>());
        RocksXML saved = Saved();
        Assert.Equal(239, saved.coins);
        Assert.Equal(26.2f, saved.rocks[0].recordHeight);
        Assert.Equal(Player.GetPlayTime(), saved.rocks[0].recordTime);
        Assert.True(saved.rocks[0].newrecord);

        // Sharing writes share.png to the folder and sends its file URI with the height climbed.
        Do("UI.Share");
        string picture = Path.Combine(folder, "share.png");
        Assert.True(File.Exists(picture));
        Assert.Contains($"android.net.Uri.parse(file://{picture})", console.ToString());
        Assert.Contains("EXTRA_TEXT, I climbed 26.20m up the rock! Can you beat it? https://", console.ToString());
    }

    [Fact]
    public void AWinAtTheRecordHeightIsARecordOnlyWhenFaster()
    {
        Menu();
        Progress.rocks[0].recordHeight = 26.2f;
        // A stored record of the full height in 0.1 s cannot be beaten, so the win is no record
        // and the stored time stays.
        Progress.rocks[0].recordTime = 0.1f;
        Enter();
        Do("CupController.OnTriggerEnter Bip01 Pelvis");
        Assert.False(Ui.endNewRecord.activeSelf);
        Assert.Equal(0.1f, Saved().rocks[0].recordTime);

        Do("UI.CloseEnd", "wait 7");
        // With the old time raised to 100 s, the same height reached faster becomes a record.
        Progress.rocks[0].recordTime = 100;
        Enter();
        Do("CupController.OnTriggerEnter Bip01 Pelvis");
        Assert.True(Ui.endNewRecord.activeSelf);
        Assert.True(Saved().rocks[0].recordTime < 100);
    }

    [Fact]
    public void GivingUpKeepsTheHeightReachedAndItsCoins()
    {
        Menu();
        Enter();
        Do("UI.OpenLoseAsk");
        // Asking to give up pauses the game, and declining resumes it.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Ui.loseAskPanel.activeSelf);
        Do("UI.CloseLoseAsk");
        Assert.Equal(1, Time.timeScale);

        Climb(10);
        // Giving up at 10 m pays 15 coins (100 + 15 = 115 saved) and keeps 10 m as the record.
        Do("wait 0.1", "UI.OpenLoseAsk", "UI.OpenEnd Lose");
        Assert.Contains("endHeader: YOU GAVE UP\nendHeight: 10.00m\n", shown);
        Assert.Contains("endCoins: 15\n", shown);
        Assert.False(Ui.loseAskPanel.activeSelf);
        Assert.Equal(10f, Saved().rocks[0].recordHeight, 3);
        Assert.Equal(115, Saved().coins);
    }

    [Fact]
    public void PauseFreezesSwapsWithSettingsAndQuitKeepsTheRecord()
    {
        Menu();
        Enter();
        Do("UI.OpenPause");
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("PauseHeader: PAUSE\n", shown);
        Do("UI.OpenSettings");
        Assert.True(Ui.settingsPanel.activeSelf && !Ui.pausePanel.activeSelf);
        Do("UI.sfxSlider = 0", "UI.CloseSettings");
        // A slider at 0 puts the mixer at −80 dB.
        Assert.True(Ui.sfxMixer.GetFloat("Vol", out float sfx) && sfx == -80);
        Assert.True(Ui.pausePanel.activeSelf && !Ui.settingsPanel.activeSelf);
        Do("UI.ClosePause");
        Assert.Equal(1, Time.timeScale);

        Climb(20);
        // Quitting from pause at 20 m still saves 20 m and pays 30 coins.
        Do("wait 0.1", "UI.OpenPause", "UI.Quit", "wait 7");
        Assert.Equal("MainMenu", Engine.scene);
        Assert.Equal(20f, Saved().rocks[0].recordHeight, 3);
        Assert.Equal(130, Saved().coins);
    }

    [Fact]
    public void BackFromTheEndAnAdShowsAtTimesUnlessNoAdsWasBought()
    {
        Menu();
        // With no-ads bought, closing the end screen loads the menu without an ad.
        Get<Loader>().SetNoAds();
        Enter();
        Do("UI.OpenEnd Lose", "UI.CloseEnd");
        Assert.True(Ui.loadingPanel.activeSelf);
        Do("wait 7");
        Assert.Equal("MainMenu", Engine.scene);
        Assert.Equal(1, Time.timeScale);
        Assert.DoesNotContain("Ad shown", console.ToString());

        // Clearing the flag lets ads come back; six rounds are expected to show between 2 and 10
        // video ads.
        PlayerPrefs.SetInt("NoAds", 0);
        for (int i = 0; i < 6; i++)
        {
            Enter();
            Do("UI.OpenEnd Lose", "UI.CloseEnd", "wait 7");
        }
        Assert.InRange(Ads("video"), 2, 10);
    }

    [Fact]
    public void TheBackgroundScrollsLeftAndRepeats()
    {
        Menu();
        Enter();
        Parallax background = Get<Parallax>();
        // The position is −(time × 0.5 mod 20): it moves left at 0.5 units a second and wraps
        // every 20.
        Assert.Equal(-(Time.time * 0.5f % 20), background.transform.localPosition.x, 3);
        // With a 0.2 tile, the position wraps within [−0.2, 0].
        Do("Parallax.tileSizeZ = 0.2", "wait 1");
        Assert.InRange(background.transform.localPosition.x, -0.2f, 0);
    }

    [Fact]
    public void EachStoneHitSparksTwoToFourTimesWhereItHit()
    {
        Menu();
        Enter();
        ParticlesCollision stones = Get<ParticlesCollision>();
        // Each of two collision points sparks two to four times, giving 4 to 8 sparks, at x = 1
        // and x = 4.
        Do("ParticleSystem#0.collisions = 1 2 3", "ParticleSystem#0.collisions = 4 5 6", "ParticlesCollision.OnParticleCollision Rock1_mesh");
        Assert.InRange(stones.collisionParticle.emitted, 4, 8);
        Assert.Equal(new[] { 1f, 4f }, stones.collisionParticle.emits.Select(e => e.position.x).Distinct());

        int sparks = stones.collisionParticle.emitted;
        Do("ParticleSystem#0.collisions = 0 0 0");
        // With no base particle system, a collision sparks nothing.
        stones.baseParticle = null;
        Do("ParticlesCollision.OnParticleCollision Rock1_mesh");
        Assert.Equal(sparks, stones.collisionParticle.emitted);
    }

    [Fact]
    public void AnimationsPlayTheirSounds()
    {
        Menu();
        Enter();
        UIEvents events = Get<UIEvents>();
        // Each animation event plays its own clip, in call order.
        Do("UIEvents.SwipeSound", "UIEvents.BingSound", "UIEvents.FinishSound");
        Assert.Equal(new[] { events.swipe, events.bing, events.finish }, events.sound.played);
    }
}
