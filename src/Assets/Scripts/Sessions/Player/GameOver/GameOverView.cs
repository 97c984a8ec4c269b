/*
 * Runs the end-of-run screen for both normal and daily-challenge modes. Initialise must come
 * first: it records the gauge size, hides panels, buttons and stars, and builds the loot and
 * challenge panels. PlayGameOverAnimation or PlayGameOverAnimation_Daily then fills the texts and
 * starts a coroutine that chains reports, counters, the death tip and the button reveal. Update
 * sets m_skiped on a tap while m_inAnimation is true; the coroutines read it to cut count loops
 * short and skip waits, and some steps clear it so that the tap closing a popup does not also skip
 * what follows. Restart and Continue go through ads when required, then reload the first loaded
 * scene or resume the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Diagnostics;

public class GameOverView : MonoBehaviour 
{
    public GameObject RestartBtn;
    public ToShopButton ShopButton;
    public GameObject AdButton;
    public GameObject BestRun;
    /// <summary>
    /// Full size of ProgressGauge, captured in Initialise before any animation changes it; the
    /// daily gauge width is scaled from its x.
    /// </summary>
    Vector2 m_defaultProgressGauge;
    public GameObject PanelRoot;
    public ParticleSystem FXBestDistance;

    [Header("Ttitle")]
    public Text BotCount;
    [Header("Coin")]
    public Text coinRunText;
    public Text CoinTotalText;
    public GoldMultiplierFeedback multiplierFeedback;
    [Header("Meters")]
    public Text MeterProgression;
    public Text BestMeterText;
    public Text BestFixText;
    [Header("Death")]
    public Text DeathReason;
    public GameObject DeathRoot;
    public GameObject TutoFuel;
    
    [Header("Loot")]
    public LootboxPanel LootPanelPrefab;
    [Header("Challenge")]
    public ChallengeViewPanel Challenge;

    [Header("DailyChallenge")]
    public CanvasGroup SuccesGroup;
    public Text coinRunText_Daily;
    public Text boulonText_Daily;
    public Text CoinTotalText_Daily;
    public RectTransform ProgressGauge;
    public List<GameObject> Stars;
    public Text MidText;
    public Text FullText;
    public GameObject RestartBtn_daily;
    public GameObject AdButton_daily;
    public Text DeathReason_Daily;
    public GameObject DeathRoot_Daily;
    public GameObject PanelRoot_Daily;

    [Header("Card")]
    public GameObject CardRoot;
    public LootboxCard Card;
    public Text CardTitle;
    public Image SkinVisual;
    public Image EyeSkinCard;
    public Image CardLocker;
    public CalendarController Calendar;
    Player m_player;
    /// <summary>
    /// Set by Update on a tap during the animation; count loops break on it and jump to final
    /// values, and optional waits are skipped.
    /// </summary>
    bool m_skiped;
    bool m_inAnimation;
    float m_bestRun;
    List<Vector3> m_waveToPos;
    LootboxPanel m_lootPanel;
    /// <summary>
    /// Distance of the last run, kept so ContinueAccepted can restore the music progression for the
    /// matching wave.
    /// </summary>
    int m_runMeter;

    public void Awake()
    {
        this.BestFixText.text = "最佳距离";

        for ( int i =0;i< Stars.Count;i++)
        {
            Stars[i].SetActive(false);
        }

    }

    /// <summary>
    /// Shows an interstitial first unless ad removal is owned or no interstitial can be shown;
    /// RestartValidate is passed as the callback, so the reload waits for the ad.
    /// </summary>
    public void Restart()
    {
        if ( !PurchaseSaver.HasAdCleaner() && AdManager.Instance != null && AdManager.Instance.CanHaveInterstitial() )
        {
            AdManager.Instance.ShowInterstitial(RestartValidate);
        }
        else
        {
            RestartValidate();
        }
        
    }

    public void RestartValidate()
    {
        // Reloads whatever scene is at index 0 of the loaded scenes; the tutorial scene is swapped
        // for the endless scene, so a restart from the tutorial does not replay it.
        string restartScene = SceneManager.GetSceneAt(0).name;

        if (restartScene == "Tuto")
        {
            restartScene = "Endless";
        }

        AudioControler.instance.StopMusic();
        LoadingScene.instance.LoadScene(restartScene,"UI_LOADING");

        FMODUnity.RuntimeManager.PlayOneShot("event:/SD/UI/SFX_UI_Button_ClickOn_01");
    }
    
    /// <summary>
    /// With ads removed the run resumes at once; otherwise ContinueAccepted is passed as the
    /// rewarded-video callback, so the player is only revived when the video calls it back.
    /// </summary>
    public void Continue()
    {
        UnityEngine.Debug.Log("CONTINUE "+this.gameObject.name);
        UnityEngine.Debug.Log(new StackTrace().ToString());
        if (PurchaseSaver.HasAdCleaner() || AdUtils.getIsRemoveAd() )
        {
            ContinueAccepted();
        }
        else
        {
            AdManager.Instance.ShowRewardedVideo(ContinueAccepted,null,AdUtils.AdType.Restart.ToString());
        }
    }

    /// <summary>
    /// Hides this view, revives the player, and replaces m_lootPanel with a fresh instance so that
    /// loot from the continued run gets its own panel.
    /// </summary>
    public void ContinueAccepted()
    {
        UnityEngine.Debug.Log(new StackTrace().ToString());
        this.gameObject.SetActive(false);

        m_player.OnContinue();
        m_lootPanel = Instantiate(LootPanelPrefab);
        m_lootPanel.Initialise(m_player);
        m_lootPanel.forceAd = true;
        AudioControler.instance.PlayMusic("event:/MUSIC/MUS_Cosmobot_01"
        ,0);
        // The wave index for the stored distance, plus one, sets the music progression level.
        AudioControler.instance.SetProgression(PlanetTools.WaveFromMeter(m_runMeter)+1);
    }

    /// <summary>
    /// Must run before either animation method, because it captures m_defaultProgressGauge and
    /// creates the loot and challenge panels they use.
    /// </summary>
    public void Initialise(Player player)
    {
        m_player = player;
        m_defaultProgressGauge = ProgressGauge.sizeDelta;

        string lang = TranslationBase.LanguageCode();
        // For these language codes the death reason uses a larger auto-size range of 45 to 50.
        if ( string.Equals(lang,"JP",System.StringComparison.OrdinalIgnoreCase) || string.Equals(lang,"ZH-CN",System.StringComparison.OrdinalIgnoreCase) || string.Equals(lang,"ZH-TW",System.StringComparison.OrdinalIgnoreCase) || string.Equals(lang,"RU",System.StringComparison.OrdinalIgnoreCase) || string.Equals(lang,"KO",System.StringComparison.OrdinalIgnoreCase) || string.Equals(lang,"AR",System.StringComparison.OrdinalIgnoreCase) )
        {
            this.DeathReason.resizeTextMinSize = 45;
            this.DeathReason.resizeTextMaxSize = 50;
        }
        int count = ObscuredPrefs.GetInt("BotCount",0);
        // {0:D4} pads the count to four digits; for example, 7 shows as 0007.
        BotCount.text = string.Format("机甲编号: {0:D4}",count);
        // Both panels start at zero scale and the whole view is transparent; the animation
        // routines tween them in.
        PanelRoot.transform.localScale = Vector3.zero;
        PanelRoot_Daily.transform.localScale = Vector3.zero;
        this.GetComponent<CanvasGroup>().alpha = 0.0f;

        m_bestRun = ObscuredPrefs.GetFloat("BestRun",0);
        // With no bots counted yet there is no best run, so a dash is shown.
        if ( count == 0 )
        {
            BestMeterText.text = "-";
        }
        else
        {
            BestMeterText.text = m_bestRun+" m";
        }
        RestartBtn.SetActive(false);
        AdButton.SetActive(false);
        RestartBtn_daily.SetActive(false);
        AdButton_daily.SetActive(false);
        ShopButton.transform.gameObject.SetActive(false);
        BestRun.SetActive(false);
        ShopButton.Initialise(player);
        DeathReason.text = string.Empty;
        m_lootPanel = Instantiate(LootPanelPrefab);
        m_lootPanel.Initialise(player);
        m_lootPanel.forceAd = true;
        // The Challenge field is replaced by its own instance, and all later calls go to that
        // copy.
        Challenge = Instantiate(Challenge);
        Challenge.Initialise(player);
        CardRoot.SetActive(false);
        // Stars start inactive, at four times scale and with zero alpha; the daily routine only
        // calls SetActive(true) on them.
        Stars[0].transform.localScale = 4f * Vector3.one;
        Stars[1].transform.localScale = 4f * Vector3.one;
        Stars[2].transform.localScale = 4f * Vector3.one;
        Stars[0].GetComponent<Image>().color = new Color(1f,1f,1f,0f);
        Stars[1].GetComponent<Image>().color = new Color(1f,1f,1f,0f);
        Stars[2].GetComponent<Image>().color = new Color(1f,1f,1f,0f);

        for ( int i =0;i< Stars.Count;i++)
        {
            Stars[i].SetActive(false);
        }

    }

    /// <summary>
    /// Normal-mode entry point. The total coin text starts without the run's gold, so the count-up
    /// appears to add it back.
    /// </summary>
    public void PlayGameOverAnimation(LevelControler world, int run, int goldRun, int totalgold, string deathreason,Player player)
    {
        PanelRoot.SetActive(true);
        PanelRoot_Daily.SetActive(false);
        m_runMeter = run;
        m_inAnimation = true;
        coinRunText.text = "0";
        // For example, a total of 500 with 120 from this run shows 380 before counting.
        CoinTotalText.text = (totalgold-goldRun).ToString();

        if ( deathreason == null )
        {
            DeathReason.text = ". . .";
        }
        else
        {
            DeathReason.text = deathreason;
        }
        // The coroutine runs up to its first yield before the lines below execute; the buttons it
        // reveals later already carry the interactable states set here.
        StartCoroutine(this.AnimationRoutine(player,run,goldRun,totalgold));

        ShopButton.Initialise(player);
        int botcount = ObscuredPrefs.GetInt("BotCount",0);
        // Each threshold is reported on its own, so a count of 60 reports the 15, 30 and 50
        // achievements.
        if ( botcount >= 15 )
        {
            SocialManager.Instance.ReportAchievement("ACHIEVEMENT_ID_BOTS_15", 100f);
        }
        if ( botcount >= 30 )
        {
            SocialManager.Instance.ReportAchievement("ACHIEVEMENT_ID_BOTS_30", 100f);
        }
        if ( botcount >= 50 )
        {
            SocialManager.Instance.ReportAchievement("ACHIEVEMENT_ID_BOTS_50", 100f);
        }
        if ( botcount >= 100 )
        {
            SocialManager.Instance.ReportAchievement("ACHIEVEMENT_ID_BOTS_100", 100f);
        }

        
        // Continuing is offered when an ad can play, or when ad removal is owned and more than two
        // bots have been used.
        bool hasAd = (AdManager.Instance != null && AdManager.Instance.IsAdAvailable()) || (PurchaseSaver.HasAdCleaner() && botcount>2);

        // Even with an ad available, both continue buttons stay disabled when the run does not
        // allow a continue.
        AdButton.GetComponent<Button>().interactable =  player.RunInformation.CanContinue ? hasAd : false;
        AdButton_daily.GetComponent<Button>().interactable =  player.RunInformation.CanContinue ? hasAd : false;
       
        if (  LocalSaveData.instance.GameMode != LevelState.DailyChallenge )
        {
            // Restart is disabled when the player lacks the first upgrade but has more gold than
            // the fuel upgrade at index 1 costs, or needs a start jump and can afford it. The fuel
            // check uses > and the jump check >=, so with a cost of 100 and 100 gold only the jump
            // rule disables it.
            bool hasFirstUpgrade = player.Charac.HasFirstUpgrade();
            int gasCost = player.Charac.GetUpgradesInfo(UpgradeButtonType.FUEL_TANKER)[1].Cost;
            if ( !hasFirstUpgrade && totalgold > gasCost )
            {
                RestartBtn.GetComponent<Button>().interactable = false;
            }

            bool needMoreJump = player.Charac.NeedStartJump();
            int jumpCost = player.Charac.GetUpgradesInfo(UpgradeButtonType.STARTJUMP)[1].Cost;
            if ( needMoreJump && totalgold >= jumpCost )
            {
                RestartBtn.GetComponent<Button>().interactable = false;
            }

        }
        else
        {
            // In daily-challenge mode the shop button is disabled instead.
            ShopButton.GetComponent<Button>().interactable = false;
        }
       
    }

    IEnumerator AnimationRoutine(Player player,int run, int goldRun, int totalgold)
    {
        // Read before anything else, so later steps see the value from before this routine writes
        // 2.
        int previousProgression = ObscuredPrefs.GetInt("StoryProgression",0);


        int playcount = ObscuredPrefs.GetInt("BotCount",0);
        // On the first bot the death reason is replaced with a tutorial key.
        if ( playcount == 1 )
        {
            DeathReason.text = "TUTO_UPGRADE";
        }
        
        ShopButton.transform.parent.gameObject.SetActive(true);
        
        // At story progression 1, shows the tutorial tip canvas if one exists, advances
        // progression to 2 and then waits for a click.
        if ( previousProgression == 1 )
        {
            TweenAlpha.AddTween(this.gameObject,0,1,0.2f);
            TutoCanvas canvas = null;
            if ( GameObject.FindGameObjectWithTag("TutoCanvas") != null )
            {
                canvas = GameObject.FindGameObjectWithTag("TutoCanvas").GetComponent<TutoCanvas>();
                canvas.Tips.text = "TUTO_FIN_ASTEROID";
                canvas.Appears();
            }
            yield return new WaitForSecondsRealtime(0.3f);
            SaveManager.instance.SetInt("StoryProgression",2);

            // Exits on a new press, or after a frame on a held button, which also hides the
            // canvas. If no canvas was found, it does not wait.
            while ( !Input.GetMouseButtonDown(0) && canvas != null)
            {
                yield return new WaitForEndOfFrame();
                if ( Input.GetMouseButton(0))
                {
                    if ( canvas.gameObject != null )
                    {
                        canvas.gameObject.SetActive(false);
                    }
                    break;
                }
            }

            // Clears the tap that dismissed the tip so it does not skip the counters that follow.
            m_skiped = false;
            TweenScale.AddTween(this.TutoFuel,Vector3.one,Vector3.zero,0.2f,TweenTools.GetBumpOutFrames());
            yield return new WaitForSecondsRealtime(0.3f);
            canvas = null;
        }


        // In normal mode, the challenge report and then the loot report each block until their
        // panel closes.
        if ( LocalSaveData.instance.GameMode != LevelState.DailyChallenge )
        {
            yield return this.PlayChallengeReport(previousProgression);
            yield return this.PlayLootReport(player);
        }
        

        float scale = 1f;
        // The panel grows to 0.9 scale instead of 1 on devices that IsIphoneX reports.
        if ( PlanetTools.IsIphoneX() )
        {
            scale = 0.9f;
        }
        TweenScale.AddTween(this.PanelRoot,Vector3.zero,Vector3.one*scale,0.2f,TweenTools.GetBumpFrames());
        TweenAlpha.AddTween(this.gameObject,0,1,0.2f);
        MeterProgression.text = string.Empty;
        DeathRoot.transform.localScale = Vector3.zero;
        DeathRoot.GetComponent<CanvasGroup>().alpha = 0f;
        DeathReason.color =  Color.white;
        // The distance counter only plays from the second bot on; the first run shows dashes.
        if ( playcount > 1 )
        {
            var xpSound = FMODUnity.RuntimeManager.CreateInstance("event:/SD/UI/SFX_UI_Count_Lp_01");
            xpSound.start();

            for ( int i = 0 ; i < 30 ; i++ )
            {
                // Integer steps of i*run/30; for example, run 1000 at i=15 shows 500. The loop
                // ends at i=29, so the exact value is written after it.
                MeterProgression.text = PlanetTools.GetReadableInt(i*run/30)+" m";
                if ( m_skiped )
                {
                    break;
                }
                yield return new WaitForSeconds(1f/60f);
            }
            xpSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            MeterProgression.text = PlanetTools.GetReadableInt(run)+" m";
        }
        else
        {
            MeterProgression.text = "-";
            BestMeterText.text = "-";
        }
      
        yield return new WaitForSecondsRealtime(0.2f);

        // The best run is compared with the value loaded in Initialise, and the best text copies
        // the formatted distance already on screen.
        if ( run > m_bestRun )
        {
            BestRun.SetActive(true);
            FXBestDistance.Play();

            // Set new best as current
            BestMeterText.text = MeterProgression.text;
            BestFixText.text = "最佳距离";
            FMODUnity.RuntimeManager.PlayOneShot("event:/SD/UI/SFX_UI_NewBestScore_01");
            if ( !m_skiped )
            {
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        if ( goldRun > 0 )
        {

            var xpSound = FMODUnity.RuntimeManager.CreateInstance("event:/SD/UI/SFX_UI_Count_Lp_01");
            xpSound.start();

            for ( int i = 0 ; i < 30 ; i++ )
            {
                coinRunText.text = PlanetTools.GetReadableInt(i*goldRun / 30);
                if ( m_skiped )
                {
                    break;
                }
                yield return new WaitForSeconds(1f/60f);
            }

            xpSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            coinRunText.text = PlanetTools.GetReadableInt(goldRun);

            // With the gold boost owned, the total first leaves out the run gold; for example,
            // current gold 600 and run gold 100 shows 500 until the boost step shows totalgold.
            int normalTotal = player.Charac.CurrentGold - (PurchaseSaver.HasGoldBoot()?goldRun:0);
            CoinTotalText.text = PlanetTools.GetReadableInt(normalTotal);

            if ( !m_skiped )
            {
                yield return new WaitForSeconds(0.25f);
            } 
        }

        // For the gold boost, the multiplier feedback plays and the run coins count from goldRun
        // toward double; for example, 100 counts 100 to 196 and then ends on 200.
        if ( PurchaseSaver.HasGoldBoot())
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/SD/UI/SFX_UI_CosmoPoule_01");
            yield return this.multiplierFeedback.PlayAnimation();

            var xpSound = FMODUnity.RuntimeManager.CreateInstance("event:/SD/UI/SFX_UI_Count_Lp_01");
            xpSound.start();

            for ( int i = 0 ; i < 30 ; i++ )
            {
                coinRunText.text = PlanetTools.GetReadableInt(goldRun + i*goldRun/30);
                if ( m_skiped )
                {
                    break;
                }
                yield return new WaitForSeconds(1f/60f);
            }

            xpSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            coinRunText.text = PlanetTools.GetReadableInt(goldRun*2);
            CoinTotalText.text = PlanetTools.GetReadableInt(totalgold);
        } 

        // The death tip and then the buttons end the sequence.
        yield return this.DeathTipsRoutine();
        
        yield return this.ShowButtonRoutine();
    }

    /// <summary>
    /// Daily entry point. MidText shows half the collectibles, rounded down (7 shows 3), and
    /// FullText shows the full count; these are the second and third star thresholds.
    /// </summary>
    public void PlayGameOverAnimation_Daily(LevelControler world, int goldRun, int totalgold, string deathreason,Player player,int collectibleCount,bool win)
    {
        SuccesGroup.alpha = 0;
        MidText.text = (collectibleCount/2).ToString();
        FullText.text = collectibleCount.ToString();
        PanelRoot.SetActive(false);
        PanelRoot_Daily.SetActive(true);
        
        m_inAnimation = true;
        coinRunText_Daily.text = "0";
        CoinTotalText_Daily.text = (totalgold-goldRun).ToString();

        if ( deathreason == null )
        {
            DeathReason_Daily.text = ". . .";
        }
        else
        {
            DeathReason_Daily.text = deathreason;
        }
        StartCoroutine(this.AnimationRoutine_daily(player,goldRun,totalgold,collectibleCount,win));


        int botcount = ObscuredPrefs.GetInt("BotCount",0);
        // Same continue rule as normal mode, but only the daily ad button is set.
        bool hasAd = (AdManager.Instance != null && AdManager.Instance.IsAdAvailable()) || (PurchaseSaver.HasAdCleaner() && botcount>2);

        AdButton_daily.GetComponent<Button>().interactable =  player.RunInformation.CanContinue ? hasAd : false;
    }
/// <summary>
/// Counts the coins, then on a win shows stars, the gauge and any unlocked skin card; on a loss it
/// shows the death tip. Both paths end with the buttons.
/// </summary>
IEnumerator AnimationRoutine_daily(Player player,int goldRun, int totalgold,int collectibleCount,bool win)
    {

        int playcount = ObscuredPrefs.GetInt("BotCount",0);
        if ( playcount == 1 )
        {
            DeathReason.text = "TUTO_UPGRADE";
        }

        float scale = 1f;
        if ( PlanetTools.IsIphoneX() )
        {
            scale = 0.9f;
        }
        TweenScale.AddTween(this.PanelRoot_Daily,Vector3.zero,Vector3.one*scale,0.2f,TweenTools.GetBumpFrames());

        TweenAlpha.AddTween(this.gameObject,0,1,0.2f);
        DeathRoot_Daily.transform.localScale = Vector3.zero;
        DeathRoot_Daily.GetComponent<CanvasGroup>().alpha = 0f;
        DeathReason_Daily.color =  Color.white;

        if ( goldRun > 0 )
        {
            var coinSound = FMODUnity.RuntimeManager.CreateInstance("event:/SD/UI/SFX_UI_Count_Lp_01");
            coinSound.start();

            for ( int i = 0 ; i < 30 ; i++ )
            {
                coinRunText_Daily.text = PlanetTools.GetReadableInt(i*goldRun/30);
                if ( m_skiped )
                {
                    break;
                }
                yield return new WaitForSeconds(1f/60f);
            }

            coinSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            coinRunText_Daily.text = PlanetTools.GetReadableInt(goldRun);

            CoinTotalText_Daily.text =PlanetTools.GetReadableInt(totalgold);

            if ( !m_skiped )
            {
                yield return new WaitForSeconds(0.25f);
            }

            coinSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

        }

        // Resets the skip so the star sequence still plays after a skipped coin count.
        m_skiped = false;
        if ( win )
        {
            yield return new WaitForSeconds(0.5f);
             // The first star is awarded for winning at all.
             Stars[0].SetActive(true);
             TweenAlpha.AddTween(SuccesGroup.gameObject,0,1,0.2f);
             
            var xpSound = FMODUnity.RuntimeManager.CreateInstance("event:/SD/UI/SFX_UI_Count_Lp_01");
            xpSound.start();

           

            // Share of the available collectibles that were gathered; the gauge width grows to
            // that share in steps of i/30.
            float collectibleRatio = (float)player.DailyCollectibleCount/collectibleCount;

            for ( int i = 0 ; i < 30 ; i++ )
            {
                boulonText_Daily.text = PlanetTools.GetReadableInt(i*player.DailyCollectibleCount/30);
                ProgressGauge.sizeDelta = new Vector2(collectibleRatio*m_defaultProgressGauge.x*i/30f,m_defaultProgressGauge.y);
                

                // The second star lights once the interpolated count reaches half; for example,
                // with 10 available and 8 collected, i=19 gives (int)5.06 = 5, which is at least
                // 5.
                if ( (int)((float)i/30*player.DailyCollectibleCount) >= collectibleCount/2 )
                {
                    Stars[1].SetActive(true);
                }
                if ( m_skiped )
                {
                    break;
                }
                yield return new WaitForSeconds(1f/60f);
            }

            xpSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            // After the loop, the stars are set again from the final count, so a skipped loop
            // still awards them: half for the second star, all for the third.
            if ( player.DailyCollectibleCount >= collectibleCount/2 )
            {
                Stars[1].SetActive(true);
            }
            if ( player.DailyCollectibleCount >= collectibleCount )
            {
                Stars[2].SetActive(true);
            }

            boulonText_Daily.text = PlanetTools.GetReadableInt(player.DailyCollectibleCount);
            ProgressGauge.sizeDelta = new Vector2(m_defaultProgressGauge.x*((float)player.DailyCollectibleCount/collectibleCount),m_defaultProgressGauge.y);


            yield return new WaitForSeconds(0.5f);

            // Unlocks the skin the calendar returns and shows it on a card. The locker stops
            // catching raycasts during the reveal, catches them again after 0.5s, and is destroyed
            // once the card is inactive or gone.
            Skin UnlockedSkin = Calendar.GetUnlockedSkin();
            if ( UnlockedSkin != null )
            {
                PurchaseSaver.UnlockSkin(UnlockedSkin.ProductName);
                CardLocker.raycastTarget = false;

                yield return new WaitForSecondsRealtime(0.3f);
                SkinVisual.sprite = UnlockedSkin.IdlePSprite[0];
                EyeSkinCard.color = UnlockedSkin.EyeColor;

                Card.Initialise(0);
                CardRoot.SetActive(true);
                CardTitle.text = TranslationBase.Instance.GetTranslationFor("NEW_SKIN");
                Card.Reveal(true);

                yield return new WaitForSecondsRealtime(0.5f);
                CardLocker.raycastTarget = true;
                while (Card != null && Card.gameObject.activeInHierarchy )
                {
                    yield return new WaitForEndOfFrame();
                }
                
                Destroy(this.CardLocker.gameObject);
            }
            
        }
        else
        {
            yield return this.DeathTipsRoutine();
        }

        yield return this.ShowButtonRoutine();
    }

    /// <summary>
    /// Destroys the card after 0.3s; the daily routine's wait loop ends when the card is gone.
    /// </summary>
    public void OnCloseCard()
    {
        Card.Reset();
        GameObject.Destroy(Card.gameObject,0.3f);
    }

    /// <summary>
    /// Opens the loot panel with the run's box count when there is at least one, then waits while
    /// it is active, clearing the skip every frame so taps inside the panel do not carry over.
    /// </summary>
    IEnumerator PlayLootReport(Player player)
    {
        if ( player.RunInformation.HasLootbox() > 0 )
        {
            m_lootPanel.SetBoxCount(player.RunInformation.HasLootbox());
            m_lootPanel.Open(true);
        }

        while ( m_lootPanel != null && m_lootPanel.isActiveAndEnabled )
        {
            yield return new WaitForEndOfFrame();
            m_skiped = false;
        }
    }

    /// <summary>
    /// Rebuilds the challenge cards. Past story progression 2, it opens the panel without a close
    /// button and triggers collection after 0.35s, then waits until the panel is closed, disabled
    /// or destroyed.
    /// </summary>
    IEnumerator PlayChallengeReport(int previousProgression)
    {
         Challenge.ChallengeRoot.RebuildCards(true);

         if ( previousProgression > 2 )
         {
            Challenge.CloseBtn.SetActive(false);
             Challenge.Open(false);
             yield return new WaitForSecondsRealtime(0.35f);
             Challenge.OnChallengeCollect();
         }

         while (Challenge != null && Challenge.isActiveAndEnabled && !Challenge.IsClosed)
         {
             yield return new WaitForEndOfFrame();
         }

        m_skiped = false;
    }

    /// <summary>
    /// When not yet rated and story progression is at least 3, loads an additive scene and waits
    /// frame by frame until a rating is recorded.
    /// </summary>
    IEnumerator RatePopup()
    {
        if ( !SaveManager.instance.HasRated() && ObscuredPrefs.GetInt("StoryProgression") >= 3)
        {
            SceneManager.LoadScene("null",LoadSceneMode.Additive);

            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            while (!SaveManager.instance.HasRated())
            {   
                yield return wait;
            } 
        }
    }

    public void Update()
    {
        // Taps only count as skips while an animation has been started.
        if ( !m_inAnimation ) return;

        if ( Input.GetMouseButtonDown(0) )
        {
            m_skiped = true;
        }
    }

    /// <summary>
    /// Buttons pop from three times scale to normal over 0.2s along a linear curve from (0,0) to
    /// (1,1). Daily mode shows restart then the ad button; normal mode shows shop, restart, then
    /// ad, with 0.25s gaps unless skipped.
    /// </summary>
    IEnumerator ShowButtonRoutine()
    {
        List<Keyframe> frames = new List<Keyframe>();
        frames.Add(new Keyframe(0,0,0,1));
        frames.Add(new Keyframe(1,1,0,1));

        if ( LocalSaveData.instance.GameMode == LevelState.DailyChallenge )
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/SD/UI/SFX_UI_Button_Apparition_01");
            TweenScale.AddTween(this.RestartBtn_daily.gameObject,Vector3.one*3,Vector3.one,0.2f,frames.ToArray());
            this.RestartBtn_daily.gameObject.SetActive(true);  
            if ( !m_skiped )
            {
                yield return new WaitForSecondsRealtime(0.25f);
            }
            AdButton_daily.gameObject.SetActive(true);
            TweenScale.AddTween(this.AdButton_daily.gameObject,Vector3.one*3,Vector3.one,0.2f,frames.ToArray());
            FMODUnity.RuntimeManager.PlayOneShot("event:/SD/UI/SFX_UI_Button_Apparition_01");
        }
        else
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/SD/UI/SFX_UI_Button_Apparition_01");
                ShopButton.gameObject.SetActive(true);
                TweenScale.AddTween(this.ShopButton.gameObject,Vector3.one*3,Vector3.one,0.2f,frames.ToArray());
            if ( !m_skiped )
            {
                yield return new WaitForSecondsRealtime(0.25f);
            }
            FMODUnity.RuntimeManager.PlayOneShot("event:/SD/UI/SFX_UI_Button_Apparition_01");
            TweenScale.AddTween(this.RestartBtn.gameObject,Vector3.one*3,Vector3.one,0.2f,frames.ToArray());
            RestartBtn.gameObject.SetActive(true);
            if ( !m_skiped )
            {
                yield return new WaitForSecondsRealtime(0.25f);
            }
            // The ad button is only activated when ads are not removed; its scale tween is added
            // either way.
            if ( !AdUtils.getIsRemoveAd() )
            {
                 AdButton.gameObject.SetActive(true);
            }
            
            TweenScale.AddTween(this.AdButton.gameObject,Vector3.one*3,Vector3.one,0.2f,frames.ToArray());
            FMODUnity.RuntimeManager.PlayOneShot("event:/SD/UI/SFX_UI_Button_Apparition_01");
        }
    }

    /// <summary>
    /// Waits 0.3s unless skipped, pops in the death panel for the current mode, then holds 0.75s
    /// unless skipped.
    /// </summary>
    IEnumerator DeathTipsRoutine()
    {
        if ( !m_skiped )
        {
            yield return new WaitForSecondsRealtime(0.3f);
        }

        FMODUnity.RuntimeManager.PlayOneShot("event:/SD/UI/SFX_UI_TutoBox_On_01");
        if (  LocalSaveData.instance.GameMode != LevelState.DailyChallenge )
        {
            TweenScale.AddTween(this.DeathRoot,Vector3.zero,Vector3.one,0.2f,TweenTools.GetBumpFrames());
            TweenAlpha.AddTween(this.DeathRoot.gameObject,0,1,0.2f);
        }
        else
        {
            DeathRoot_Daily.SetActive(true);
            TweenScale.AddTween(this.DeathRoot_Daily,Vector3.zero,Vector3.one,0.2f,TweenTools.GetBumpFrames());
            TweenAlpha.AddTween(this.DeathRoot_Daily.gameObject,0,1,0.2f);
        }
       
        if ( !m_skiped )
        {
            yield return new WaitForSeconds(0.75f);
        }
    }

    public void Start()
    {
        AdUtils.finishSession();
    }


}
