/*
 * Builds and drives one character card in the main menu from that character's saved record in
 * mm.xml.rocksxml.people[peopleID]. Start fills in the name, icon, ratings, broken-bone buttons,
 * health bar and unlock/select buttons, and starts a heal countdown if health is below max. Update
 * runs that countdown. The button handlers HealPeople, HealBone, UnlockPeople and SelectPeople
 * spend coins or pick the character, then update the saved record, the shared coin counter and
 * call mm.xml.Save().
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PeopleItem : MonoBehaviour {

    public int peopleID;
    public Text peopleName;
    public Image icon;
    public Image healthBar;
    public GameObject selectButton, unlockButton;
    public Text unlockCost;
    public Text healTimer, healCost;
    public GameObject healButton;
    public GameObject lhBoneButton, rhBoneButton, lfBoneButton, rfBoneButton;
    public Image lhIcon, rhIcon, lfIcon, rfIcon;
    public Image healthRating, handsRating, bonesRating;
    public Color greenColor, redColor;

    /// <summary>
    /// Heal countdown state, set once in Start from the saved hit time. Update counts healSeconds
    /// down while needHeal is true, and HealPeople charges healCoins to end it early.
    /// </summary>
    private float healSeconds;
    private int healCoins;
    private bool needHeal;

    public MainMenu mm;

    void Start() {
        peopleName.text = Locale.GetDescription("peopleName" + peopleID);
        icon.sprite = mm.peopleIcons[peopleID];

        // A set bone flag shows that limb's heal button and turns its icon red. HealBone clears
        // the flag and turns the icon green.
        if (mm.xml.rocksxml.people[peopleID].LHandBone) {            
            lhBoneButton.SetActive(true);
            lhIcon.color = redColor;
        }

        if (mm.xml.rocksxml.people[peopleID].LFootBone) {
            lfBoneButton.SetActive(true);
            lfIcon.color = redColor;
        }

        if (mm.xml.rocksxml.people[peopleID].RHandBone) {
            rhBoneButton.SetActive(true);
            rhIcon.color = redColor;
        }

        if (mm.xml.rocksxml.people[peopleID].RFootBone) {
            rfBoneButton.SetActive(true);
            rfIcon.color = redColor;
        }

        // Ratings are scaled by 0.25, so a rating of 4 fills the image and a rating of 2 fills
        // half of it.
        healthRating.fillAmount = mm.xml.rocksxml.people[peopleID].healthRating * 0.25f;
        handsRating.fillAmount = mm.xml.rocksxml.people[peopleID].handsRating * 0.25f;
        bonesRating.fillAmount = mm.xml.rocksxml.people[peopleID].bonesRating * 0.25f;

        healthBar.fillAmount = mm.xml.rocksxml.people[peopleID].health / mm.xml.rocksxml.people[peopleID].maxhealth;

        // hitTime is the string that PlayerController.TakeHit writes with DateTime.Now.ToString(),
        // and it is parsed back here.
        if (healthBar.fillAmount < 1f) {
            // Go Heal
            DateTime dtHeal = Convert.ToDateTime(mm.xml.rocksxml.people[peopleID].hitTime);
            // Full recovery comes 10 seconds per missing health point after the last hit. For
            // example, maxhealth 100 and health 60 give 400 seconds after hitTime.
            dtHeal = dtHeal.AddSeconds((mm.xml.rocksxml.people[peopleID].maxhealth - mm.xml.rocksxml.people[peopleID].health) * 10);

            // This is the time left from now. If it is already zero or below, the else branch
            // restores full health and saves, so the countdown never starts.
            healSeconds = (float)(dtHeal - DateTime.Now).TotalSeconds;

            if (healSeconds > 0) {
                needHeal = true;                
                healTimer.text = FormatSeconds(healSeconds);
                // The cost is one coin per 40 seconds left, rounded and clamped to 1..5000. For
                // example, 400 s costs 10 coins, and 20 s rounds to 0 but is clamped up to 1.
                healCoins = Mathf.Clamp(Mathf.RoundToInt(healSeconds / 40), 1, 5000);
                healCost.text = healCoins.ToString();
                healButton.SetActive(true);
                healTimer.gameObject.SetActive(true);
            } else {
                mm.xml.rocksxml.people[peopleID].health = mm.xml.rocksxml.people[peopleID].maxhealth;
                healthBar.fillAmount = mm.xml.rocksxml.people[peopleID].health / mm.xml.rocksxml.people[peopleID].maxhealth;
                mm.xml.Save();
            }
        }

        // An unlocked character with zero health gets no select button until healing restores
        // health.
        if (mm.xml.rocksxml.people[peopleID].unlocked) {
            if (mm.xml.rocksxml.people[peopleID].health > 0) {
                selectButton.SetActive(true);
            } else {
                selectButton.SetActive(false);
            }
            unlockButton.SetActive(false);
        } else {
            unlockButton.SetActive(true);
            unlockCost.text = mm.xml.rocksxml.people[peopleID].unlockCost.ToString();
            selectButton.SetActive(false);
        }
    }

    void Update() {
        if (needHeal) {
            // The countdown uses frame time, so it keeps going only while this card is active. On
            // reaching zero it does the same restore-and-save as Start's expired branch.
            healSeconds -= Time.deltaTime;
            healTimer.text = FormatSeconds(healSeconds);

            if (healSeconds <= 0) {
                needHeal = false;
                healButton.SetActive(false);
                healTimer.gameObject.SetActive(false);
                mm.xml.rocksxml.people[peopleID].health = mm.xml.rocksxml.people[peopleID].maxhealth;
                healthBar.fillAmount = mm.xml.rocksxml.people[peopleID].health / mm.xml.rocksxml.people[peopleID].maxhealth;
                // Select appears only if the character is already unlocked, because a locked card
                // keeps its unlock button instead.
                selectButton.SetActive(mm.xml.rocksxml.people[peopleID].unlocked);
                mm.xml.Save();
            }
        }
    }

    public void HealPeople() {
        mm.PlayClick();
        // With too few coins only the click plays, and the timer and health stay unchanged.
        if (mm.xml.rocksxml.coins >= healCoins) {
            mm.sound.PlayOneShot(mm.havecoinSound);
            needHeal = false;
            healButton.SetActive(false);
            healTimer.gameObject.SetActive(false);

            if (!selectButton.activeSelf) {
                selectButton.SetActive(true);
            }

            // The bar is refilled from the saved values, so the card matches what
            // PlayerController.Start will load.
            mm.xml.rocksxml.people[peopleID].health = mm.xml.rocksxml.people[peopleID].maxhealth;
            healthBar.fillAmount = mm.xml.rocksxml.people[peopleID].health / mm.xml.rocksxml.people[peopleID].maxhealth;

            mm.xml.rocksxml.coins -= healCoins;
            mm.coinCounter.text = mm.xml.rocksxml.coins.ToString();
            mm.xml.Save();
        }
    }

    public void HealBone(string bone) {
        mm.PlayClick();

        // Every bone heal costs a flat 7 coins. The bone code comes from the button as "LH", "RH",
        // "LF" or "RF".
        if (mm.xml.rocksxml.coins >= 7) {
            mm.sound.PlayOneShot(mm.havecoinSound);                

            switch (bone) {
                case "LH":
                    lhBoneButton.SetActive(false);
                    lhIcon.color = greenColor;
                    mm.xml.rocksxml.people[peopleID].LHandBone = false;
                break;
                case "RH":
                    rhBoneButton.SetActive(false);
                    rhIcon.color = greenColor;
                    mm.xml.rocksxml.people[peopleID].RHandBone = false;
                break;
                case "LF":
                    lfBoneButton.SetActive(false);
                    lfIcon.color = greenColor;
                    mm.xml.rocksxml.people[peopleID].LFootBone = false;
                break;
                case "RF":
                    rfBoneButton.SetActive(false);
                    rfIcon.color = greenColor;
                    mm.xml.rocksxml.people[peopleID].RFootBone = false;
                break;
            }

            mm.xml.rocksxml.coins -= 7;
            mm.coinCounter.text = mm.xml.rocksxml.coins.ToString();
            mm.xml.Save();
        }
    }

    public void SelectPeople() {
        // PlayerController.Start reads this peopleID from the tagged Loader object to pick the
        // skin, health and voice set.
        mm.loader.peopleID = peopleID;
        mm.OpenRocks();
    }

    public void UnlockPeople() {
        mm.PlayClick();
        // The unlock price comes from the saved record. Coins are only deducted when the balance
        // covers it.
        if (mm.xml.rocksxml.coins >= mm.xml.rocksxml.people[peopleID].unlockCost) {
            mm.sound.PlayOneShot(mm.havecoinSound);
            unlockButton.SetActive(false);
            selectButton.SetActive(true);
            mm.xml.rocksxml.people[peopleID].unlocked = true;
            mm.xml.rocksxml.coins -= mm.xml.rocksxml.people[peopleID].unlockCost;
            mm.coinCounter.text = mm.xml.rocksxml.coins.ToString();
            mm.xml.Save();
        }
    }

    private string FormatSeconds(float elapsed) {
        // The value is truncated to whole seconds and shown as hours:minutes:seconds. For example,
        // 3725.9 becomes 3725 and shows "01:02:05".
        Int32 intSeconds = (Int32)elapsed;
        int hours      = intSeconds / 3600;
        int minutes    = (intSeconds - hours * 3600) / 60;
        int seconds    = (intSeconds - hours * 3600) % 60;
        return String.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
    }
}
