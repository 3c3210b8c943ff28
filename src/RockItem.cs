/*
 * Builds one rock card in the main menu from mm.xml.rocksxml.rocks[rockID]. It shows the name,
 * icon, height, best height and, if the top was reached, the best time, plus a cup that lights up
 * for reaching the top. SelectRock stores rockID in the shared loader for PlayerController.Start
 * and starts the game, and UnlockRock spends coins and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RockItem : MonoBehaviour {

    public int rockID;
    public Text rockName;
    public Image icon, cup;
    public Text rockHeight;
    public GameObject selectButton, unlockButton;
    public Text unlockCost, recordHeight, recordTime;

    public Color disabledColor, enabledColor;

    public MainMenu mm;

	void Start () {
        rockName.text = Locale.GetDescription("rockName" + rockID);
        icon.sprite = mm.rocksIcons[rockID];
        rockHeight.text = mm.xml.rocksxml.rocks[rockID].rockHeight.ToString("F2") + "m";

        // The cup lights up only when the best height reached the full rock height.
        if (mm.xml.rocksxml.rocks[rockID].recordHeight >= mm.xml.rocksxml.rocks[rockID].rockHeight) {
            cup.color = enabledColor;
        } else {
            cup.color = disabledColor;
        }

        if (mm.xml.rocksxml.rocks[rockID].unlocked) {
            selectButton.SetActive(true);
            unlockButton.SetActive(false);
        } else {
            unlockButton.SetActive(true);
            unlockCost.text = mm.xml.rocksxml.rocks[rockID].unlockCost.ToString();
            selectButton.SetActive(false);
        }

        // A record of zero means no attempt was saved, so a placeholder is shown.
        if (mm.xml.rocksxml.rocks[rockID].recordHeight > 0) {
            recordHeight.text = mm.xml.rocksxml.rocks[rockID].recordHeight.ToString("F2") + "m";
        } else {
            recordHeight.text = "---";
        }

        // The time is shown only for a completed climb, using the same test as the cup.
        if (mm.xml.rocksxml.rocks[rockID].recordHeight >= mm.xml.rocksxml.rocks[rockID].rockHeight) {
            recordTime.text = FormatSeconds(mm.xml.rocksxml.rocks[rockID].recordTime);
        } else {
            recordTime.text = "--:--:--";
        }
	}

    public void SelectRock() {
        mm.PlayClick();
        mm.loader.rockID = rockID;
        mm.StartGame();
    }

    public void UnlockRock() {
        mm.PlayClick();
        // With too few coins only the click plays, and nothing changes or is saved.
        if (mm.xml.rocksxml.coins >= mm.xml.rocksxml.rocks[rockID].unlockCost) {
            mm.sound.PlayOneShot(mm.havecoinSound);
            unlockButton.SetActive(false);
            selectButton.SetActive(true);
            mm.xml.rocksxml.rocks[rockID].unlocked = true;
            mm.xml.rocksxml.coins -= mm.xml.rocksxml.rocks[rockID].unlockCost;
            mm.coinCounter.text = mm.xml.rocksxml.coins.ToString();
            mm.xml.Save();
        }
    }

    private string FormatSeconds(float elapsed) {
        // Hundredths let this show minutes:seconds.hundredths. For example, 125.25 s becomes 12525
        // and shows "02:05.25".
        Int32 intHundredths =   (Int32)(elapsed * 100);
        int minutes         =   intHundredths / 6000;
        int seconds         =  (intHundredths % 6000) / 100;
        int hundredths      =   intHundredths % 100;
        return String.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, hundredths);           
    }
}
