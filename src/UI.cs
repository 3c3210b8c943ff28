/*
 * Drives the in-game panels of a climbing run: tutorial, pause, settings, lose confirmation,
 * end-of-run results and loading. Panels pause play by setting Time.timeScale to 0 and resume it
 * at 1. OpenEnd writes the outcome into the shared XML progress object (record height, record
 * time, coins), renders a snapshot through the share camera to share.png, saves progress, then
 * reads that file back as the end-panel sprite; Share sends the same file through an Android share
 * sheet. CloseEnd and Quit both end in the Loading coroutine, which returns to the MainMenu scene.
 */
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;

public class UI : MonoBehaviour{
	[Header("Objects")]
	public GameObject pausePanel;
	public GameObject settingsPanel;
	public GameObject endPanel;
	public GameObject loseAskPanel;
	public GameObject loadingPanel;
	public GameObject tutorialPanel;
	public Text endHeader;
	public Text endHeight;
	public Text endTimer;
	public Text endCoins;
	public Text tutorial;
	public GameObject endNewRecord;
	public Slider natureSlider;
	public Slider sfxSlider;
	[Header("Audio")]
	public AudioSource sound;
	public AudioSource nature;
	public AudioClip click;
	public AudioMixer natureMixer;
	public AudioMixer sfxMixer;
	public AudioClip loseClip;
	public AudioClip winClip;
	public AudioClip dieClip;
	public AudioClip makePhoto;
	[Header("Share")]
	public Transform shareCamera;
	public Text shareRock;
	public Text shareHeight;
	public Text shareTime;
	public Image sharedPic;
	[Header("Misc")]
	public Animator anim;
	public XML xml;
	public PlayerController player;
	public Ads ads;	
	/// <summary>
	/// Found by the "Loader" tag in Start; its rockID picks which entry of xml.rocksxml.rocks this
	/// run reads and updates.
	/// </summary>
	Loader loader;

	void Start()
	{
		// Needs an object tagged "Loader" carrying a Loader component; if none is found this
		// throws and the rest of Start does not run.
		loader=GameObject.FindGameObjectWithTag("Loader").GetComponent<Loader>();
		// Only NatureVol is tested; SFXVol is read on the assumption that it was written alongside
		// it, as the first-run branch does.
		if(PlayerPrefs.HasKey("NatureVol"))
		{
			natureSlider.value=PlayerPrefs.GetFloat("NatureVol");
			sfxSlider.value=PlayerPrefs.GetFloat("SFXVol");
		}
		else
		{
			// First run: both sliders start at full volume and both keys are saved, so later
			// starts take the branch above.
			natureSlider.value=1;
			sfxSlider.value=1;
			PlayerPrefs.SetFloat("NatureVol",1f);
			PlayerPrefs.SetFloat("SFXVol",1f);
			PlayerPrefs.Save();
		}
		// The tutorial appears only on rock 0 and only until CloseTutorial writes the Tutorial
		// key; the single & evaluates both sides, which changes nothing here.
		if(loader.rockID==0 & PlayerPrefs.HasKey("Tutorial")==false)
		{
			tutorial.text=Locale.GetDescription("tutorial1")+"\r\n\r\n"+
				Locale.GetDescription("tutorial2")+"\r\n\r\n"+
				Locale.GetDescription("tutorial3")+"\r\n"+
				Locale.GetDescription("tutorial4")+"\r\n"+
				Locale.GetDescription("tutorial5")+"\r\n"+
				Locale.GetDescription("tutorial6")+"\r\n\r\n"+
				Locale.GetDescription("tutorial7")+"\r\n\r\n"+
				Locale.GetDescription("tutorial8")+"\r\n\r\n"+
				Locale.GetDescription("tutorial9");
			tutorialPanel.SetActive(true);
			// Freezes time-scaled play behind the tutorial until CloseTutorial sets the scale back
			// to 1.
			Time.timeScale=0;
		}
	}

	public void CloseTutorial()
	{
		sound.PlayOneShot(click);
		// Marks the tutorial as seen, so Start skips it on later runs of rock 0.
		PlayerPrefs.SetInt("Tutorial",1);
		PlayerPrefs.Save();
		tutorialPanel.SetActive(false);
		Time.timeScale=1f;
	}

    public void OpenPause()
    {
		sound.PlayOneShot(click);
		Time.timeScale=0f;
        pausePanel.SetActive(true);
    }

	public void ClosePause()
	{
		sound.PlayOneShot(click);
		Time.timeScale=1f;
		pausePanel.SetActive(false);
	}

	/// <summary>
	/// Settings replaces the pause panel without touching Time.timeScale, so the game stays frozen;
	/// CloseSettings swaps the two panels back.
	/// </summary>
	public void OpenSettings()
	{
		sound.PlayOneShot(click);
		pausePanel.SetActive(false);
		settingsPanel.SetActive(true);
	}

	public void CloseSettings()
	{
		sound.PlayOneShot(click);
		pausePanel.SetActive(true);
		settingsPanel.SetActive(false);
	}

	/// <summary>
	/// Freezes play while the player confirms giving up; CloseLoseAsk resumes, and the "Lose" case
	/// of OpenEnd hides this panel instead.
	/// </summary>
	public void OpenLoseAsk()
	{
		sound.PlayOneShot(click);
		Time.timeScale=0;
		loseAskPanel.SetActive(true);
	}

	public void CloseLoseAsk()
	{
		sound.PlayOneShot(click);
		loseAskPanel.SetActive(false);
		Time.timeScale=1;
	}

	/// <summary>
	/// status must be exactly "Win", "Lose" or "Die"; any other string skips the switch and leaves
	/// the end texts as they were, but the snapshot, save and photo steps still run.
	/// </summary>
	public void OpenEnd(string status)
	{
		Time.timeScale=0;
		switch(status)
		{
			case "Win":
				endHeader.text=Locale.GetDescription("winHeader");
				// A win shows the rock's full height rather than the player's reached height, with
				// two decimals: rock 0 at 26.2 displays "26.20m".
				endHeight.text=xml.rocksxml.rocks[loader.rockID].rockHeight.ToString("F2")+"m";
				endTimer.text=player.FormatSeconds(player.GetPlayTime());
				endCoins.text=player.CalculateCoins(true,xml.rocksxml.rocks[loader.rockID].rockHeight).ToString();
				sound.PlayOneShot(winClip);
				// A win sets a new record when the rock height beats the stored height, e.g.
				// stored 20.5 from an earlier fall, win on 26.2 gives height 26.2 plus this run's
				// time; on an equal height only a faster time counts, e.g. 80 s against a stored
				// 95 s replaces the time.
				if(xml.rocksxml.rocks[loader.rockID].rockHeight>xml.rocksxml.rocks[loader.rockID].recordHeight)
				{
					endNewRecord.SetActive(true);
					xml.rocksxml.rocks[loader.rockID].newrecord=true;
					xml.rocksxml.rocks[loader.rockID].recordHeight=xml.rocksxml.rocks[loader.rockID].rockHeight;
					xml.rocksxml.rocks[loader.rockID].recordTime=player.GetPlayTime();
				}
				else if(xml.rocksxml.rocks[loader.rockID].rockHeight==xml.rocksxml.rocks[loader.rockID].recordHeight && 
					player.GetPlayTime()<xml.rocksxml.rocks[loader.rockID].recordTime)
				{
					endNewRecord.SetActive(true);
					xml.rocksxml.rocks[loader.rockID].newrecord=true;
					xml.rocksxml.rocks[loader.rockID].recordTime=player.GetPlayTime();
				}
				// Coins are added after display through a second CalculateCoins call with the same
				// arguments as the one shown in endCoins.
				xml.rocksxml.coins=xml.rocksxml.coins+player.CalculateCoins(true,xml.rocksxml.rocks[loader.rockID].rockHeight);
				break;
			case "Lose":
				loseAskPanel.SetActive(false);
				endHeader.text=Locale.GetDescription("loseHeader");
				endHeight.text=player.GetMaxHeight().ToString("F2")+"m";
				endTimer.text=player.FormatSeconds(player.GetPlayTime());
				endCoins.text=player.CalculateCoins(false,player.GetMaxHeight()).ToString();
				sound.PlayOneShot(loseClip);
				// Lose and Die update only the record height, never recordTime, so the
				// tie-on-height time check in the Win case compares against a time stored by a
				// win.
				if(player.GetMaxHeight()>xml.rocksxml.rocks[loader.rockID].recordHeight)
				{
					xml.rocksxml.rocks[loader.rockID].newrecord=true;
					xml.rocksxml.rocks[loader.rockID].recordHeight=player.GetMaxHeight();
					endNewRecord.SetActive(true);
				}
				xml.rocksxml.coins=xml.rocksxml.coins+player.CalculateCoins(false,player.GetMaxHeight());
				break;
			case "Die":
				endHeader.text=Locale.GetDescription("dieHeader");
				endHeight.text=player.GetMaxHeight().ToString("F2")+"m";
				endTimer.text=player.FormatSeconds(player.GetPlayTime());
				endCoins.text=player.CalculateCoins(false,player.GetMaxHeight()).ToString();
				sound.PlayOneShot(dieClip);
				if(player.GetMaxHeight()>xml.rocksxml.rocks[loader.rockID].recordHeight)
				{
					xml.rocksxml.rocks[loader.rockID].newrecord=true;
					xml.rocksxml.rocks[loader.rockID].recordHeight=player.GetMaxHeight();
					endNewRecord.SetActive(true);
				}
				xml.rocksxml.coins=xml.rocksxml.coins+player.CalculateCoins(false,player.GetMaxHeight());
				break;
		}
		// Localization key is "rockName" followed by the id, e.g. "rockName3" for rock 3.
		shareRock.text=Locale.GetDescription("rockName"+loader.rockID);
		shareHeight.text=endHeight.text;
		shareTime.text=endTimer.text;
		// The share camera moves to the spine's x and y at z -10 so the snapshot frames the
		// player's body where the run ended.
		Vector3 pos=player.spineRB.transform.position;
		pos.z=-10;
		shareCamera.position=pos;
		// The camera is active only around the synchronous render in SaveSharePic and disabled
		// right after, so it does not keep rendering every frame.
		shareCamera.gameObject.SetActive(true);
		SaveSharePic(shareCamera.GetComponent<Camera>());
		shareCamera.gameObject.SetActive(false);
		endPanel.SetActive(true);
		// Saving comes after every record and coin change above, so one write stores the whole
		// outcome.
		xml.Save();
		// Reads back the PNG that SaveSharePic wrote a few lines earlier.
		sharedPic.sprite=LoadSharePic();
		sound.PlayOneShot(makePhoto);
		anim.SetTrigger("Photo");
	}

	public void CloseEnd()
	{
		// Random.value lies in [0, 1], so ads appear on about half of the closes unless the loader
		// reports no-ads.
		if(!loader.CheckNoAds() && Random.value<=0.5f)
		{
			ads.ShowAds();
		}
		endPanel.SetActive(false);
		loadingPanel.SetActive(true);
		anim.SetTrigger("Loading");
		sound.PlayOneShot(click);
		StartCoroutine(Loading());
	}

	/// <summary>
	/// Hides the player's model and disables its controller, resets Time.timeScale to 1 (it is
	/// global and carries into the next scene), then holds the loaded scene for 200 end-of-frame
	/// waits, about 3.3 s at 60 fps, before letting it activate.
	/// </summary>
	IEnumerator Loading()
	{
		player.playerSkin.transform.parent.gameObject.SetActive(false);
		player.enabled=false;
		Time.timeScale=1;
		AsyncOperation loading=SceneManager.LoadSceneAsync("MainMenu");
		// With activation off, the async load stops short of switching scenes until the flag is
		// set true after the wait.
		loading.allowSceneActivation=false;
		for(int i=0; i<200;i++)
		{
			yield return new WaitForEndOfFrame();
		}
		loading.allowSceneActivation=true;
	}

	/// <summary>
	/// Quitting is scored like a loss without the end screen: the reached height can raise the
	/// record, coins are added from it, progress is saved, and no snapshot is taken.
	/// </summary>
	public void Quit()
	{
		if(player.GetMaxHeight()>xml.rocksxml.rocks[loader.rockID].recordHeight)
		{
			xml.rocksxml.rocks[loader.rockID].newrecord=true;
			xml.rocksxml.rocks[loader.rockID].recordHeight=player.GetMaxHeight();
		}
		xml.rocksxml.coins=xml.rocksxml.coins+player.CalculateCoins(false,player.GetMaxHeight());
		xml.Save();
		pausePanel.SetActive(false);
		loadingPanel.SetActive(true);
		anim.SetTrigger("Loading");
		sound.PlayOneShot(click);
		StartCoroutine(Loading());
	}

	public void VolumeNature()
	{
		// Maps the 0–1 slider to decibels as 20·log10(v²) = 40·log10(v): 1 gives 0 dB and 0.5
		// gives about -12 dB; at 0 the log is negative infinity, so -80 dB is used instead.
		float vol=20f*Mathf.Log10(natureSlider.value*natureSlider.value);
		if(float.IsInfinity(vol))
		{
			vol=-80;
		}
		// Each mixer needs an exposed parameter named "Vol" for this to have any effect.
		natureMixer.SetFloat("Vol",vol);
	}

	public void VolumeSFX()
	{
		float vol=20f*Mathf.Log10(sfxSlider.value*sfxSlider.value);
		if(float.IsInfinity(vol))
		{
			vol=-80;
		}
		sfxMixer.SetFloat("Vol",vol);
	}

	/// <summary>
	/// The camera must have a targetTexture. The currently active render texture is saved, the
	/// camera renders into its target, ReadPixels copies from the active texture into tex2d, and
	/// the previous active texture is restored. The PNG goes to dataPath, or to persistentDataPath
	/// on Android, the same rule LoadSharePic and Share use.
	/// </summary>
	public void SaveSharePic(Camera rttCamera)
	{
		RenderTexture currentActiveRT=RenderTexture.active;
		Texture2D tex2d=new Texture2D(rttCamera.targetTexture.width,rttCamera.targetTexture.height);
		RenderTexture.active=rttCamera.targetTexture;
		rttCamera.Render();
		tex2d.ReadPixels(new Rect(0,0,rttCamera.targetTexture.width,rttCamera.targetTexture.height),0,0);
		// Apply uploads the pixels that ReadPixels copied into the texture.
		tex2d.Apply();
		RenderTexture.active=currentActiveRT;
		if(Application.platform!=RuntimePlatform.Android)
		{
			File.WriteAllBytes(Application.dataPath+"/share.png",tex2d.EncodeToPNG());
		}
		else
		{
			File.WriteAllBytes(Application.persistentDataPath+"/share.png",tex2d.EncodeToPNG());
		}
	}

	/// <summary>
	/// ReadAllBytes throws if share.png is absent. LoadImage resizes the 2x2 texture to the PNG's
	/// own size, and a failed decode returns null. The sprite covers the whole image with a centred
	/// pivot.
	/// </summary>
	public Sprite LoadSharePic()
	{
		string path=string.Empty;
		if(Application.platform!=RuntimePlatform.Android)
		{
			path=Application.dataPath+"/share.png";
		}
		else
		{
			path=Application.persistentDataPath+"/share.png";
		}
		byte[] fileData;
		Texture2D tex2d;
	
		fileData=File.ReadAllBytes(path);
		tex2d=new Texture2D(2,2);
		if(tex2d.LoadImage(fileData))
		{
			return Sprite.Create(tex2d,new Rect(0,0,tex2d.width,tex2d.height),new Vector2(0.5f,0.5f));
		}
		else
		{
			return null;
		}
	}

	public void Share()
	{
		sound.PlayOneShot(click);
		string message=Locale.GetDescription("shareText1")+" "+endHeight.text+" "+Locale.GetDescription("shareText2")+
			" https://play.google.com/store/apps/details?id=com.norravo.sevenrocks";
		string imagePath=string.Empty;
		if(Application.platform!=RuntimePlatform.Android)
		{
			imagePath=Application.dataPath+"/share.png";
		}
		else
		{
			imagePath=Application.persistentDataPath+"/share.png";
		}
		string sheetTitle="";

	    AndroidJavaClass intentClass=new AndroidJavaClass("android.content.Intent");
	    AndroidJavaObject intentObject=new AndroidJavaObject("android.content.Intent");
	    intentObject.Call<AndroidJavaObject>("setAction",intentClass.GetStatic<string>("ACTION_SEND"));
	    AndroidJavaClass uriClass=new AndroidJavaClass("android.net.Uri");
	    AndroidJavaObject uriObject=uriClass.CallStatic<AndroidJavaObject>("parse","file://"+imagePath);
	    intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_STREAM"),uriObject);
	    intentObject.Call<AndroidJavaObject>("setType","image/png");
	    intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_TEXT"),message);
	    AndroidJavaClass unity=new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	    AndroidJavaObject currentActivity=unity.GetStatic<AndroidJavaObject>("currentActivity");
	    AndroidJavaObject chooser=intentClass.CallStatic<AndroidJavaObject>("createChooser",intentObject,sheetTitle);
	    currentActivity.Call("startActivity",chooser);
	}

}
