/*
 * Runs the main menu scene: the settings, language and volume, the timed free-coin reward, the
 * rewarded-ad bonus, the people and rock pickers, the in-app shop, and the Play Games achievements
 * and leaderboards, plus a ragdoll and falling-stone scene in the background. Awake sets up the
 * locale, one persistent Loader, the Play Games sign-in and Unity Purchasing. Start then reads the
 * prefs and the xml save data and reports any pending achievements and scores. Coin and purchase
 * handlers change xml.rocksxml, save it and refresh coinCounter. StartGame loads the chosen rock
 * scene, which the Loader's rockID selects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class MainMenu : MonoBehaviour, IStoreListener
{
	public AudioSource sound;
	public AudioClip click, swipe;
	public GameObject feedPanel, loadingPanel;
	public Animator anim;
	public Loader loader;
	public Ads ads;
	public XML xml;

	[Header("Settings")]
	public GameObject settingsPanel;
	public AudioMixer sfxMixer, natureMixer;
	public Slider sfxSlider, natureSlider;
	public Dropdown langDrop;

	[Header("Ragdoll")]
	public AudioSource hitsound;
	public AudioClip[] bonescracks, hitvoices, stonedrops, bodydrops;
	public ParticleSystem dustEmitter, stoneEmitter;
	public Transform spine;
	public Rigidbody pelvisRB;
	public ConstantForce force;
	/// <summary>
	/// Set by the final TakeHit call, after which every later hit is ignored.
	/// </summary>
	bool isDead;

	[Header("Coins")]
	public Text coinTimer, coinCounter;
	public GameObject coinButton;
	public AudioClip getcoinSound, havecoinSound;
	/// <summary>
	/// While false, Update counts coinSeconds down and shows it in coinTimer. When it becomes true,
	/// the collect button is shown.
	/// </summary>
	bool haveCoins;
	/// <summary>
	/// Seconds left until newCoinTime. It can be negative when Start finds the time already passed.
	/// </summary>
	float coinSeconds;
	/// <summary>
	/// Handle to the AdsWait polling coroutine, so Loading can stop it before the scene changes.
	/// </summary>
	Coroutine adsWait;

	[Header("Award")]
	public GameObject awardButton, awardAsk;

	//MENU PANELS ------------------------

	[Header("People")]
	public GameObject peoplePanel;
	public Sprite[] peopleIcons;
	public GameObject peopleItem;
	public Transform peopleContent;
	public GameObject peopleLeft, peopleRight;
	public ScrollRect peopleScroll;

	[Header("Rocks")]
	public GameObject rocksPanel;
	public Sprite[] rocksIcons;
	public GameObject rocksItem;
	public Transform rocksContent;
	public GameObject rocksLeft, rocksRight;
	public ScrollRect rocksScroll;

	[Header("Shop")]
	public GameObject shopPanel;
	public Button noadsButton;
	public Text noadsCost, coins100Cost, coins300Cost, coins500Cost;

	//---------------------------

	//IN-APP PURCHASES ---------
    private static string kProductIDNoAds = "noads";
	/// <summary>
	/// The coin products are registered as Consumable and the no-ads product as NonConsumable in
	/// InitializePurchasing. ProcessPurchase matches these exact ids.
	/// </summary>
	private static string kProductIDCoins100 = "coins100";
	private static string kProductIDCoins300 = "coins300";
	private static string kProductIDCoins500 = "coins500";
    private static string kProductNameGooglePlayConsumable = "com.unity3d.test.services.purchasing.consumable";
    private static string kProductNameGooglePlayNonConsumable = "com.unity3d.test.services.purchasing.nonconsumable";
    /// <summary>
    /// Static so the controller outlives a reload of this scene; Awake only initializes purchasing
    /// again while it is still null.
    /// </summary>
    private static IStoreController m_StoreController; // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
	//---------------------------

	void Awake(){
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 30;

		Locale.Init();

		// The Langbase JSON resource is parsed into DescriptionsData and handed to Locale after
		// Locale.Init.
		string langtext = Resources.Load<TextAsset>("Langbase").text;
		DescriptionsData langdata = JsonUtility.FromJson<DescriptionsData>(langtext);
		Locale.LoadLocalDescriptionData(langdata);

		// Syncs the dropdown with the current language: index 0 is EN and 1 is RU. Any other
		// language falls back to index 0.
		switch (Locale.currentLanguage)
		{
			case Locale.Lang.EN:
				langDrop.value = 0;
				break;
			
			case Locale.Lang.RU:
				langDrop.value = 1;
				break;

			default:
				langDrop.value = 0;
				break;
		}

		// Keeps a single Loader across scenes. If none tagged "Loader" exists yet, the serialized
		// one is activated and made persistent. Otherwise the existing one replaces the reference.
		GameObject loaderGo = GameObject.FindGameObjectWithTag("Loader");
		
		if(!loaderGo){
			loader.gameObject.SetActive(true);
			DontDestroyOnLoad(loader.gameObject);
		}else{
			loader = loaderGo.GetComponent<Loader>();
		}

		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesPlatform.Activate();

		// The sign-in result is ignored; later Social calls report success or failure through
		// their own callbacks.
		Social.localUser.Authenticate((bool success)=>{});

		if (m_StoreController == null)
		{
			InitializePurchasing();
		}
	}

	// Use this for initialization
	void Start () {
		// The NatureVol key serves as the first-run marker. Launch one only stores default
		// volumes. Launch two finds no Feedback key and stores 0. From launch three, the feedback
		// panel appears while Feedback is still 0.
		if(PlayerPrefs.HasKey("NatureVol")){
			natureSlider.value = PlayerPrefs.GetFloat("NatureVol");
			sfxSlider.value = PlayerPrefs.GetFloat("SFXVol");

			if(PlayerPrefs.HasKey("Feedback")){
				if(PlayerPrefs.GetInt("Feedback") == 0){
					feedPanel.SetActive(true);
				}
			}else{
				PlayerPrefs.SetInt("Feedback",0);
				PlayerPrefs.Save();
			}
		}else{
			natureSlider.value = 1f;
			sfxSlider.value = 1f;

			PlayerPrefs.SetFloat("NatureVol",1f);
			PlayerPrefs.SetFloat("SFXVol",1f);
			PlayerPrefs.Save();
		}

		if(!xml.isLoaded) xml.Load();

		coinCounter.text = xml.rocksxml.coins.ToString();

		// newCoinTime is stored as a DateTime string and parsed back here. For example, a stored
		// time two hours ahead gives about 7200 seconds.
		coinSeconds = (float)(System.Convert.ToDateTime(xml.rocksxml.newCoinTime) - System.DateTime.Now).TotalSeconds;

		if(coinSeconds <= 0){
			haveCoins = true;
			anim.SetTrigger("HaveCoins");
			sound.PlayOneShot(havecoinSound);
			coinButton.SetActive(true);
			coinTimer.gameObject.SetActive(false);
		}else{
			// Before any coins are ready, the award button shows at once if a rewarded ad is
			// ready. Otherwise AdsWait keeps polling.
			if(ads.HaveReward()){
				awardButton.SetActive(true);
			}else{
				adsWait = StartCoroutine(AdsWait());
			}
		}

		// Ach1 needs the first ten people unlocked. Setting i to 10 ends the loop at the first
		// locked one.
		if(!xml.rocksxml.ach1complete){
			bool success = true;
			for(int i = 0; i < 10; i++){
				if(!xml.rocksxml.people[i].unlocked){
					success = false;
					i = 10;
				}
			}

			if(success) xml.rocksxml.ach1complete = true;
		}

		// Ach2 needs all seven rocks unlocked; assigning 10 to i exits the loop early.
		if(!xml.rocksxml.ach2complete){
			bool success = true;
			for(int i = 0; i < 7; i++){
				if(!xml.rocksxml.rocks[i].unlocked){
					success = false;
					i = 10;
				}
			}

			if(success) xml.rocksxml.ach2complete = true;
		}

		// Ach3 needs every one of the seven rocks to have a recordHeight at least equal to its
		// rockHeight.
		if(!xml.rocksxml.ach3complete){
			bool success = true;
			for(int i = 0; i < 7; i++){
				if(xml.rocksxml.rocks[i].recordHeight < xml.rocksxml.rocks[i].rockHeight){
					success = false;
					i = 10;
				}
			}

			if(success) xml.rocksxml.ach3complete = true;
		}

		//Ach1 ----------
		if(xml.rocksxml.ach1complete & !xml.rocksxml.ach1sent){
			Social.ReportProgress ("ACHIEVEMENT_ID_1", 100.0f, (bool success) => {
				if(success) xml.rocksxml.ach1sent = true;
			});
		}

		//Ach2 ----------
		if(xml.rocksxml.ach2complete & !xml.rocksxml.ach2sent){
			Social.ReportProgress ("ACHIEVEMENT_ID_2", 100.0f, (bool success) => {
				if(success) xml.rocksxml.ach2sent = true;
			});
		}

		//Ach3 ----------
		if(xml.rocksxml.ach3complete & !xml.rocksxml.ach3sent){
			Social.ReportProgress ("ACHIEVEMENT_ID_3", 100.0f, (bool success) => {
				if(success) xml.rocksxml.ach3sent = true;
			});
		}

		//Ach4 ----------
		if(xml.rocksxml.ach4complete & !xml.rocksxml.ach4sent){
			Social.ReportProgress ("ACHIEVEMENT_ID_4", 100.0f, (bool success) => {
				if(success) xml.rocksxml.ach4sent = true;
			});
		}

		//Ach5 ----------
		if(xml.rocksxml.ach5complete & !xml.rocksxml.ach5sent){
			Social.ReportProgress ("ACHIEVEMENT_ID_5", 100.0f, (bool success) => {
				if(success) xml.rocksxml.ach5sent = true;
			});
		}

		//Score ----------
		bool updateFullScore = false;

		for(int i = 0; i < 7; i++){
			if(xml.rocksxml.rocks[i].newrecord){
				updateFullScore = true;
				// Copies i, because the lambda would otherwise capture the shared loop variable
				// and see its final value.
				int rockIndex = i;
				Social.ReportScore(CalculateScore(i), GetLeaderboardID(i), (bool success) => {
					if(success) xml.rocksxml.rocks[rockIndex].newrecord = false;
				});
			}
		}

		// The total is reported only when at least one rock had a new record. It sums
		// CalculateScore over all seven rocks.
		if(updateFullScore){
			int fullScore = 0;
			for(int i = 0; i < 7; i++){
				fullScore += CalculateScore(i);
			}

			Social.ReportScore(fullScore, "LEADERBOARD_ID_TOTAL", (bool success) => {});
		}
		//----------
		xml.Save();

		// Restores the no-ads flag from an existing store receipt, for example after a reinstall.
		// This needs the store to be initialized already.
		if(IsInitialized() && !loader.CheckNoAds() && m_StoreController.products.WithID(kProductIDNoAds).hasReceipt){
			loader.SetNoAds();
		}

		StartCoroutine(BodyDrop());
	}

	/// <summary>
	/// Polls every five seconds until a rewarded ad is ready, then shows the award button.
	/// </summary>
	IEnumerator AdsWait(){
		while(!ads.HaveReward()){
			yield return new WaitForSeconds(5.0f);
		}

		awardButton.SetActive(true);
		yield return null;
	}
	
	// Update is called once per frame
	void Update () {
		if(!haveCoins){
			coinSeconds -= Time.deltaTime;
			coinTimer.text = FormatSeconds(coinSeconds);

			if(coinSeconds <= 0){
				haveCoins = true;
				anim.SetTrigger("HaveCoins");
				sound.PlayOneShot(havecoinSound);
				coinButton.SetActive(true);
				coinTimer.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// GetAward opens the confirmation panel and GetAwardYes plays the rewarded ad. AwardPlus then
	/// adds a random 10 to 29 coins, because the int Random.Range upper bound is exclusive.
	/// </summary>
	public void GetAward(){
		sound.PlayOneShot(click);
		awardAsk.SetActive(true);
	}

	public void GetAwardYes(){
		sound.PlayOneShot(click);
		awardAsk.SetActive(false);
		ads.ShowReward();
	}

	public void AwardPlus(){
		xml.rocksxml.coins += Random.Range(10,30);
		xml.Save();

		coinCounter.text = xml.rocksxml.coins.ToString();

		anim.SetTrigger("GetCoins");
		sound.PlayOneShot(getcoinSound);
		awardButton.SetActive(false);
	}

	public void GetAwardNo(){
		sound.PlayOneShot(click);
		awardAsk.SetActive(false);
	}

	/// <summary>
	/// Does nothing until the countdown has finished. It then grants 10 coins and restarts a
	/// five-hour wait from now, giving coinSeconds of about 18000.
	/// </summary>
	public void GetCoins(){
		if(haveCoins){
			xml.rocksxml.coins += 10;
			xml.rocksxml.newCoinTime = System.DateTime.Now.AddHours(5).ToString();
			xml.Save();

			coinCounter.text = xml.rocksxml.coins.ToString();

			coinSeconds = (float)(System.Convert.ToDateTime(xml.rocksxml.newCoinTime) - System.DateTime.Now).TotalSeconds;
			haveCoins = false;

			anim.SetTrigger("GetCoins");
			sound.PlayOneShot(getcoinSound);
			coinButton.SetActive(false);
			coinTimer.text = FormatSeconds(coinSeconds);
			coinTimer.gameObject.SetActive(true);
		}
	}

	public void VolumeNature(){
		// Squares the linear slider value and converts it to decibels. A value of 1 gives 0 dB and
		// 0.5 gives 20·log10(0.25) ≈ -12 dB. A value of 0 gives -Infinity, which is clamped to
		// -80.
		float V = 20f * Mathf.Log10(natureSlider.value * natureSlider.value);

		if(float.IsInfinity(V))	V = -80f;

		natureMixer.SetFloat ("Vol", V);
	}

	public void VolumeSFX(){
		float V = 20f * Mathf.Log10(sfxSlider.value * sfxSlider.value);

		if(float.IsInfinity(V))	V = -80f;

		sfxMixer.SetFloat ("Vol", V);
	}

	public void OpenSettings(){
		sound.PlayOneShot(click);
		settingsPanel.SetActive(true);
	}

	/// <summary>
	/// Closing commits the dropdown language to the Lang pref and saves both volumes. ChangeLang
	/// only previews a language without storing it.
	/// </summary>
	public void CloseSettings(){
		sound.PlayOneShot(click);
		settingsPanel.SetActive(false);

		switch (langDrop.value)
		{
			case 0:
				PlayerPrefs.SetString("Lang","EN");
				Locale.ReloadLang(Locale.Lang.EN);
				break;
			
			case 1:
				PlayerPrefs.SetString("Lang","RU");
				Locale.ReloadLang(Locale.Lang.RU);
				break;

			default:
				break;
		}

		PlayerPrefs.SetFloat("NatureVol",natureSlider.value);
		PlayerPrefs.SetFloat("SFXVol",sfxSlider.value);
		PlayerPrefs.Save();
	}

	public void ChangeLang(){
		switch (langDrop.value){
			case 0:
				Locale.ReloadLang(Locale.Lang.EN);
				break;
			case 1:
				Locale.ReloadLang(Locale.Lang.RU);
				break;
			default:
				break;
		}
	}

	public void OpenMenu(){
		sound.PlayOneShot(click);
		anim.SetTrigger("Open");
	}

	//People ---------------------

	public void OpenPeople(){
		sound.PlayOneShot(click);
		anim.SetTrigger("Close");

		// Rebuilds the list on every open. It destroys the old items, then creates ten PeopleItem
		// entries with ids 0 to 9 that link back to this menu.
		foreach(Transform child in peopleContent) Destroy(child.gameObject);

		// Resets the scroll to the far left, so only the right arrow is shown.
		peopleScroll.horizontalNormalizedPosition = 0f;
		peopleLeft.SetActive(false);

		for(int i = 0; i < 10; i++){
			PeopleItem item = Instantiate(peopleItem, peopleContent).GetComponent<PeopleItem>();
			item.peopleID = i;
			item.mm = this;
		}

		peopleRight.SetActive(true);

		peoplePanel.SetActive(true);
	}

	public void ClosePeople(){
		sound.PlayOneShot(click);
		peoplePanel.SetActive(false);
	}

	//Rocks ----------------------

	public void OpenRocks(){
		sound.PlayOneShot(click);

		// Builds seven RockItem entries with ids 0 to 6 and swaps the people panel for the rocks
		// panel.
		foreach(Transform child in rocksContent) Destroy(child.gameObject);

		rocksScroll.horizontalNormalizedPosition = 0f;
		rocksLeft.SetActive(false);

		for(int i = 0; i < 7; i++){
			RockItem item = Instantiate(rocksItem, rocksContent).GetComponent<RockItem>();
			item.rockID = i;
			item.mm = this;
		}

		rocksRight.SetActive(true);

		peoplePanel.SetActive(false);
		rocksPanel.SetActive(true);
	}

	/// <summary>
	/// Going back from rocks reopens the people panel, which is rebuilt from scratch.
	/// </summary>
	public void CloseRocks(){
		rocksPanel.SetActive(false);
		OpenPeople();
	}

	//Swipes ---------------------

	public void SwipePeopleLeft(){
		sound.PlayOneShot(click);
		sound.PlayOneShot(swipe);

		// Moves by a tenth of the normalized range. The left arrow hides below 0.05 and the right
		// arrow shows again below 0.85.
		peopleScroll.horizontalNormalizedPosition -= 0.1f;

		if(peopleScroll.horizontalNormalizedPosition < 0.05f){
			peopleLeft.SetActive(false);
		}

		if(peopleScroll.horizontalNormalizedPosition < 0.85f){
			peopleRight.SetActive(true);
		}
	}

	public void SwipePeopleRight(){
		sound.PlayOneShot(click);
		sound.PlayOneShot(swipe);

		peopleScroll.horizontalNormalizedPosition += 0.1f;

		if(peopleScroll.horizontalNormalizedPosition > 0.05f){
			peopleLeft.SetActive(true);
		}

		if(peopleScroll.horizontalNormalizedPosition > 0.85f){
			peopleRight.SetActive(false);
		}
	}

	public void SwipeRocksLeft(){
		sound.PlayOneShot(click);
		sound.PlayOneShot(swipe);

		// Moves by one seventh of the normalized range, one step for each of the seven rocks. The
		// arrows use the same 0.05 and 0.85 thresholds as the people list.
		rocksScroll.horizontalNormalizedPosition -= 0.14285715f;

		if(rocksScroll.horizontalNormalizedPosition < 0.05f){
			rocksLeft.SetActive(false);
		}

		if(rocksScroll.horizontalNormalizedPosition < 0.85f){
			rocksRight.SetActive(true);
		}
	}

	public void SwipeRocksRight(){
		sound.PlayOneShot(click);
		sound.PlayOneShot(swipe);

		rocksScroll.horizontalNormalizedPosition += 0.14285715f;

		if(rocksScroll.horizontalNormalizedPosition > 0.05f){
			rocksLeft.SetActive(true);
		}

		if(rocksScroll.horizontalNormalizedPosition > 0.85f){
			rocksRight.SetActive(false);
		}
	}

	public void StartGame(){
		if(IsInitialized() && !loader.CheckNoAds() && m_StoreController.products.WithID(kProductIDNoAds).hasReceipt){
			loader.SetNoAds();
		}

		// Without no-ads, an interstitial is shown on about half of all game starts.
		if(!loader.CheckNoAds() && Random.value <= 0.5f){
			ads.ShowAds();
		}
		
		rocksPanel.SetActive(false);
		loadingPanel.SetActive(true);
		anim.SetTrigger("Loading");

		StartCoroutine(Loading());
	}

	IEnumerator Loading(){
		if(adsWait != null) StopCoroutine(adsWait);
		
		// Scene names are 1-based, so rockID 0 loads "Rock1". Activation is held back for 200
		// frames so the loading animation can play.
		AsyncOperation asyncLevelLoad = SceneManager.LoadSceneAsync("Rock" + (loader.rockID + 1));
		asyncLevelLoad.allowSceneActivation = false;

		for(int i = 0; i < 200; i++) yield return new WaitForEndOfFrame();

		asyncLevelLoad.allowSceneActivation = true;
	}

	//Shop
	public void OpenShop(){
		sound.PlayOneShot(click);

		// Prices are filled in only when the store is initialized; otherwise the labels keep their
		// current text.
		if(IsInitialized()){
			noadsCost.text = m_StoreController.products.WithID(kProductIDNoAds).metadata.localizedPriceString;
			coins100Cost.text = m_StoreController.products.WithID(kProductIDCoins100).metadata.localizedPriceString;
			coins300Cost.text = m_StoreController.products.WithID(kProductIDCoins300).metadata.localizedPriceString;
			coins500Cost.text = m_StoreController.products.WithID(kProductIDCoins500).metadata.localizedPriceString;
		}

		// The no-ads button is disabled once no-ads is owned.
		if(loader.CheckNoAds()) noadsButton.enabled = false;
		
		shopPanel.SetActive(true);
	}

	public void CloseShop(){
		sound.PlayOneShot(click);
		shopPanel.SetActive(false);
	}

	public void BuyNoAds(){
		sound.PlayOneShot(click);
		BuyProductID(kProductIDNoAds);
	}

	public void Buy100Coins(){
		sound.PlayOneShot(click);
		BuyProductID(kProductIDCoins100);
	}

	public void Buy300Coins(){
		sound.PlayOneShot(click);
		BuyProductID(kProductIDCoins300);
	}

	public void Buy500Coins(){
		sound.PlayOneShot(click);
		BuyProductID(kProductIDCoins500);
	}

	public void OpenAchivs(){
		sound.PlayOneShot(click);
		Social.ShowAchievementsUI();
	}

	public void OpenRecords(){
		sound.PlayOneShot(click);
		Social.ShowLeaderboardUI();
	}

	public void Exit(){
		Application.Quit();
	}

	public void MoreGames(){
		sound.PlayOneShot(click);
		Application.OpenURL("market://search?q=pub:Example Developer");
	}

	public void VK(){
		sound.PlayOneShot(click);
		Application.OpenURL("https://vk.com/examplestudio");
	}

	/// <summary>
	/// Yes and Never store 1, so the prompt never returns. NotNow stores 0, so Start shows it again
	/// next launch.
	/// </summary>
	public void FeedbackYes(){
		sound.PlayOneShot(click);
		PlayerPrefs.SetInt("Feedback",1);
		PlayerPrefs.Save();
		feedPanel.SetActive(false);
		Application.OpenURL("market://details?id=com.example.sevenrocks");
	}

	public void FeedbackNotNow(){
		sound.PlayOneShot(click);
		PlayerPrefs.SetInt("Feedback",0);
		PlayerPrefs.Save();
		feedPanel.SetActive(false);
	}

	public void FeedbackNever(){
		sound.PlayOneShot(click);
		PlayerPrefs.SetInt("Feedback",1);
		PlayerPrefs.Save();
		feedPanel.SetActive(false);
	}

	/////////BodyDrop////////
	IEnumerator BodyDrop(){
		// After two seconds, 3 to 8 stones fall, each emitting 1 to 5 particles at volume 0.51 to
		// 0.81. Then the pelvis turns non-kinematic so the ragdoll drops, and 2 to 5 more stones
		// follow.
		yield return new WaitForSeconds(2.0f);
		
		int stonesCount = Random.Range(3, 9);

		for(int i = 0; i < stonesCount; i++){
			stoneEmitter.Emit(Random.Range(1, 6));
			sound.PlayOneShot(stonedrops[Random.Range(0,stonedrops.Length)], Random.Range(0.51f, 0.81f));
			yield return new WaitForSeconds(Random.Range(0.51f, 1.51f));
		}

		pelvisRB.isKinematic = false;

		yield return new WaitForSeconds(Random.Range(0.51f, 1.51f));
			
		stonesCount = Random.Range(2, 6);
		for(int i = 0; i < stonesCount; i++){
			stoneEmitter.Emit(Random.Range(1, 6));
			sound.PlayOneShot(stonedrops[Random.Range(0,stonedrops.Length)], Random.Range(0.51f, 0.81f));
			yield return new WaitForSeconds(Random.Range(0.51f, 1.51f));
		}
	}

	/// <summary>
	/// A non-final hit plays a sound only when hitsound is idle. There is a 25% chance of a bone
	/// crack through sound; otherwise a voice plays through hitsound. Dust is placed just above the
	/// spine. The final hit turns off the constant force and puffs 2 to 5 dust particles at ground
	/// height -4.05.
	/// </summary>
	public void TakeHit(bool isFinal){
		if(!isDead){
			if(!isFinal){
				if(!hitsound.isPlaying){
					if(Random.value <= 0.25f){
						sound.PlayOneShot(bonescracks[Random.Range(0,bonescracks.Length)]);
					}else{
						hitsound.PlayOneShot(hitvoices[Random.Range(0,hitvoices.Length)]);
					}
				}

				dustEmitter.transform.position = spine.position + new Vector3(0,0.02f,0);
				dustEmitter.Emit(1);
			}else{
				isDead = true;
				force.enabled = false;

				sound.PlayOneShot(bodydrops[Random.Range(0,bodydrops.Length)]);
				
				Vector3 pos = spine.position;
				pos.y = -4.05f;
				dustEmitter.transform.position = pos;
				dustEmitter.Emit(Random.Range(2, 6));
			}
		}
	}

	/// <summary>
	/// Truncates to whole seconds. For example, 3725.9 gives d = 3725, which becomes 1 hour, 2
	/// minutes and 5 seconds, shown as "01:02:05".
	/// </summary>
	string FormatSeconds(float elapsed){
     
		int d = (int)elapsed;
		int hours = d / 3600;
		int minutes = (d-hours*3600) / 60;
		int seconds = (d-hours*3600) % 60;
		return string.Format ("{0:00}:{1:00}:{2:00}", hours,minutes,seconds);
     }

	public void PlayClick(){
		sound.PlayOneShot(click);
	}

	/////////Google Play Games/////////

	string GetLeaderboardID(int rockID)
	{
		var result = string.Empty;
		
		// Maps rock index 0 to 6 to its leaderboard id. Any other index returns the initial empty
		// string.
		switch (rockID)
		{
			case 0:
				result = "LEADERBOARD_ID_1";
				break;
			
			case 1:
				result = "LEADERBOARD_ID_2";
				break;
			
			case 2:
				result = "LEADERBOARD_ID_3";
				break;
			
			case 3:
				result = "LEADERBOARD_ID_4";
				break;
			
			case 4:
				result = "LEADERBOARD_ID_5";
				break;
			
			case 5:
				result = "LEADERBOARD_ID_6";
				break;
			
			case 6:
				result = "LEADERBOARD_ID_7";
				break;
			
			default:
				break;
		}

		return result;
	}

	/// <summary>
	/// Below rockHeight, the score is recordHeight × 10, so 12.34 gives 123. Once the height is
	/// reached, rockHeight × 10 is added to a time bonus of 500 − recordTime, clamped to 0 to 500.
	/// For example, rockHeight 20 and recordTime 120.4 give 200 + 380 = 580.
	/// </summary>
	int CalculateScore(int rockID){
		int result = 0;

		if(xml.rocksxml.rocks[rockID].recordHeight < xml.rocksxml.rocks[rockID].rockHeight){
			result = Mathf.RoundToInt(xml.rocksxml.rocks[rockID].recordHeight * 10);
		}else{
			result = Mathf.RoundToInt(xml.rocksxml.rocks[rockID].rockHeight * 10);
			result = result + Mathf.Clamp(Mathf.RoundToInt(500 - xml.rocksxml.rocks[rockID].recordTime), 0, 500);
		}

		return result;
	}

	void ClearAllSettings(){
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}

	//IN-APP PURCHASES---------
	public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
		builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		// The no-ads product is NonConsumable so its receipt stays queryable, which Start and
		// StartGame rely on through hasReceipt.
		builder.AddProduct(kProductIDNoAds, ProductType.NonConsumable);
		builder.AddProduct(kProductIDCoins100, ProductType.Consumable);
		builder.AddProduct(kProductIDCoins300, ProductType.Consumable);
		builder.AddProduct(kProductIDCoins500, ProductType.Consumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// A purchase starts only when the store is initialized and the product exists and is
    /// available. Any exception is swallowed.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        try{
			if (IsInitialized())
			{
				// ... look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				Product product = m_StoreController.products.WithID(productId);

				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (product != null && product.availableToPurchase)
				{
					// ... buy the product.
					m_StoreController.InitiatePurchase(product);
				}
			}
		}catch(System.Exception){}
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }


    /// <summary>
    /// Grants the reward matching the product id. Coin packs add 100, 300 or 500 coins, save, and
    /// refresh the counter. An unknown id is still returned as Complete, so it is finished without
    /// any reward.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
		if (string.Equals(args.purchasedProduct.definition.id, kProductIDNoAds, System.StringComparison.Ordinal))
        {
			loader.SetNoAds();
        }
		else if (string.Equals(args.purchasedProduct.definition.id, kProductIDCoins100, System.StringComparison.Ordinal))
        {
            xml.rocksxml.coins += 100;
			xml.Save();

			coinCounter.text = xml.rocksxml.coins.ToString();

			anim.SetTrigger("GetCoins");
			sound.PlayOneShot(getcoinSound);
        }
		else if (string.Equals(args.purchasedProduct.definition.id, kProductIDCoins300, System.StringComparison.Ordinal))
        {
			xml.rocksxml.coins += 300;
			xml.Save();

			coinCounter.text = xml.rocksxml.coins.ToString();

			anim.SetTrigger("GetCoins");
			sound.PlayOneShot(getcoinSound);
        }
		else if (string.Equals(args.purchasedProduct.definition.id, kProductIDCoins500, System.StringComparison.Ordinal))
        {
			xml.rocksxml.coins += 500;
			xml.Save();

			coinCounter.text = xml.rocksxml.coins.ToString();

			anim.SetTrigger("GetCoins");
			sound.PlayOneShot(getcoinSound);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
    }
}
