/*
 * Builds the post-match reward screen: on start it hides the close and ad buttons, sets up and
 * loads an interstitial ad, and computes the list of reward items from the match statistics before
 * starting the reward coroutine. Ad callbacks registered in Start may reveal an optional ad
 * button, which pays a fixed gold sum. OnDestroy removes those callbacks. After a short delay the
 * close button appears, and closing loads the scene that matches the current game mode. The reward
 * rules depend on tutorial state, the score of team 0 against team 1, AI level, sudden death and
 * per-character league flags.
 */
using UnityEngine;
using System.Collections.Generic;
using TalsaVan;


public partial class CReward : MonoBehaviour
{
    private CPlayerSetting _p;
    private List<CRewardItem> items = new List<CRewardItem>();
    public GameObject itemGrid;
    public GameObject itemRewardPrefab;
    public UILabel TotalGold;
    public UILabel TotalGem;
    public UIScrollView scrollView;
    public float ItemInterval = 0.1f;
    private int _idx;

    public GameObject CloseButton;
    public GameObject ShowAdsButton;
    public AudioClip ItemClip;

    void Start()
    {
        _p = CPlayerSetting.Instance;

		// Both buttons start hidden, so the player cannot leave for 3 seconds (showButtons) and
		// sees the ad button only if an ad loads and wins the random roll.
		CloseButton.SetActive(false);
		ShowAdsButton.SetActive(false);

        Invoke("admobTimeOut", 11f);
			// Setup and ad targeting run only when the controller is not yet initialised; loading
			// the ad and adding listeners happen on every Start.
			if (!SA_Singleton<AndroidAdMobController>.instance.IsInited)
			{
				string targets = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
				
				SA_Singleton<AndroidAdMobController>.instance.Init(targets);
				
				SA_Singleton<AndroidAdMobController>.instance.SetGender(GoogleGender.Male);
				SA_Singleton<AndroidAdMobController>.instance.AddKeyword("soccer");
				SA_Singleton<AndroidAdMobController>.instance.AddKeyword("football");
				SA_Singleton<AndroidAdMobController>.instance.AddKeyword("worldcup");
				SA_Singleton<AndroidAdMobController>.instance.SetBirthday(1980, AndroidMonth.MARCH, 18);
				SA_Singleton<AndroidAdMobController>.instance.TagForChildDirectedTreatment(false);
			}

			SA_Singleton<AndroidAdMobController>.instance.LoadInterstitialAd();
		
			// These four listeners are removed in OnDestroy with the same names and handlers.
			SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_loaded", OnInterstisialsLoaded);
			SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_opened", OnInterstisialsOpen);
			SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_failed_loading", OnInterstisialsFailed);
			SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_closed", OnInterstisialsClose);
        Invoke("showButtons", 3f);

        // CalcReward fills items before the JobReward coroutine is started.
        CalcReward();
        StartCoroutine(JobReward());
    }

    void admobTimeOut()
    {
    }

    public void OnClickShowAds()
    {
			SA_Singleton<AndroidAdMobController>.instance.ShowInterstitialAd();
            // The gold is added as soon as the button is clicked, not in any ad callback. The button
            // goes, so one screen pays once.
            CPlayerSetting.Instance.UserData.Gold += 100;
            ShowAdsButton.SetActive(false);
    }

	void OnInterstisialsLoaded() 
	{
        // Random.Range with ints excludes the upper bound, giving 1..99, so values 1..19 pass: 19
        // of 99, about 19%.
        if (UnityEngine.Random.Range(1, 100) < 20)
        {
            ShowAdsButton.SetActive(true);
        }
	}
	
	void OnInterstisialsFailed() 
    {
	}
	
	void OnInterstisialsOpen ()	
    {
	}
	
	void OnInterstisialsClose() 
    {
	}

    void showButtons()
    {
        CloseButton.SetActive(true);
    }

    void iAdTimeOut()
    {
    }

    void OnInterstitialAdDidLoadAction()
    {
        if (UnityEngine.Random.Range(1, 100) < 20)
        {
            ShowAdsButton.SetActive(true);
        }
    }

    void OnInterstitialAdDidFinishAction()
    {
    }

    void OnInterstitialAdWillLoadAction()
    {
    }

    void OnInterstitialDidFailWithErrorAction()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }
    void OnDestroy()
    {
        // Removes the handlers added in Start so the controller keeps no references to this
        // destroyed component.
        SA_Singleton<AndroidAdMobController>.instance.removeEventListener("on_interstitial_ad_loaded", OnInterstisialsLoaded);
        SA_Singleton<AndroidAdMobController>.instance.removeEventListener("on_interstitial_ad_opened", OnInterstisialsOpen);
        SA_Singleton<AndroidAdMobController>.instance.removeEventListener("on_interstitial_ad_failed_loading", OnInterstisialsFailed);
        SA_Singleton<AndroidAdMobController>.instance.removeEventListener("on_interstitial_ad_closed", OnInterstisialsClose);
    }

    public void OnClickClose()
    {
        // A mode with no case here loads no scene. In survival mode, SurvivalShowReward is set
        // before the scene loads.
        switch (CPlayerSetting.Instance.Mode)
        {
            case GameMode.ArcadeMode:
                if (CPlayerSetting.Instance.ArcadeClearType == CArcadeClearType.STAGE)
                {
                    Application.LoadLevel("ArcadeScene");
                }
                else
                {
                    Application.LoadLevel("LeagueScene");
                }
                break;
            case GameMode.QuickMode:
                Application.LoadLevel("QuickScene");
                break;
            case GameMode.SurvivalMode:
                CPlayerSetting.Instance.SurvivalShowReward = true;
                Application.LoadLevel("SurvivalScene");
                break;
            case GameMode.Tournament:
                Application.LoadLevel("Tournament");
                break;
        }
    }

    int GetData(int team, int param)
    {
        // Reads one statistic (such as SCORE, ATTACK or JUMP) for a team from the shared settings
        // table; index 0 is the player's side in CalcReward.
        return _p.Statics[team, param];
    }

    void TestReward1()
    {
        for (int i = 0; i < 6; ++i)
        {
            addItem("승리 보너스1", 10, 0);
        }
        StartCoroutine(JobReward());
    }

    void CalcReward()
    {
        // The index and list are reset so item numbering restarts at 0 for each calculation.
        _idx = 0;
        items.Clear();

        int gold = 0, coin = 0;
        int[] so = new int[] { GetData(0, CStatics.SCORE), GetData(1, CStatics.SCORE) };

        if (CPlayerSetting.Instance.IsTutorial())
        {
            // When no tutorial rewards remain, the method returns and the list stays empty.
            if (CPlayerSetting.Instance.UserData.TutorialRewardCount == 0){
                return;
            }

            CPlayerSetting.Instance.UserData.TutorialRewardCount--;
            gold = 500;
            addItem(Localization.Get("RewardTutorial"), gold, coin);
            CPlayerSetting.Instance.UserData.ShowUpgradeTip = true;
        }
        else if (so[0] > so[1] || CPlayerSetting.Instance.Mode == GameMode.SurvivalMode)
        {
            // Higher AI level gives a smaller divisor and larger bonuses, e.g. AILevel 3 gives 6-3
            // = 3, while AILevel 6 or more clamps to 1.
            int divisor = Mathf.Clamp(6 - CPlayerSetting.Instance.AILevel, 1, 5);
            var user = CPlayerSetting.FindUserCharacter(CPlayerSetting.Instance.SelectedCharacter[0]);
            if (user != null)
            {
                // League rewards are paid once per character; the flag set after each addItem
                // blocks repeats.
                if (CPlayerSetting.Instance.ArcadeClearType == CArcadeClearType.ALL_LEAGE)
                {
                    if (!user.League3RewardGet)
                    {
                        addItem(Localization.Get("RewardAracdeAllClear"), 2000, 0);
                        user.League3RewardGet = true;
                    }
                }
                else if (CPlayerSetting.Instance.ArcadeClearType == CArcadeClearType.LEAGUE)
                {
                    if (!user.League1RewardGet
                        && CPlayerSetting.Instance.SelectedArcadeLeague == 2)
                    {
                        addItem(Localization.Get("RewardAracdeClear"), 500, 0);
                        user.League1RewardGet = true;
                    }
                    else if (!user.League2RewardGet
                            && CPlayerSetting.Instance.SelectedArcadeLeague == 3)
                    {
                        addItem(Localization.Get("RewardAracdeClear"), 500, 0);
                        user.League2RewardGet = true;
                    }
                }
            }

            // In survival the win bonus is paid only on the last round, when the round equals the
            // number of nations.
            if (CPlayerSetting.Instance.Mode != GameMode.SurvivalMode
                || CPlayerSetting.Instance.SurvivalRound == CPlayerSetting.Instance.SurvivalNations.Count)
            {
                // Integer math, e.g. AILevel 3 gives 50*3/5 = 30 gold.
                gold = 50 * CPlayerSetting.Instance.AILevel / 5;
                addItem(Localization.Get("RewardWinBonus"), gold, coin);
            }

            // Score 4-1 with divisor 3 gives 3*2/3 = 2 gold; integer division can drop small
            // bonuses to 0, which the check below skips.
            gold = (so[0] - so[1]) * 2 / divisor;
            if (0 < gold)
            {
                addItem(Localization.Get("RewardGoalBonus"), gold, coin);
            }

            if (CPlayerSetting.Instance.IsSuddenDeath)
            {
                gold = 20 / divisor;
                if (0 < gold)
                {
                    addItem(Localization.Get("RewardSuddenDeathBonus"), gold, coin);
                }
            }

            if (so[1] == 0)
            {
                gold = 10 / divisor;
                if (0 < gold)
                {
                    addItem(Localization.Get("RewardNoScoreBonus"), gold, coin);
                }
            }

            if (GetData(0, CStatics.ATTACK) == 0)
            {
                gold = 50 / divisor;
                if (0 < gold)
                {
                    addItem(Localization.Get("RewardNoAttackBonus"), gold, coin);
                }
            }

            if (GetData(0, CStatics.JUMP) == 0)
            {
                gold = 20 / divisor;
                if (0 < gold)
                {
                    addItem(Localization.Get("RewardNoJumpBonus"), gold, coin);
                }
            }

            if (0 < GetData(0, CStatics.ATTACK))
            {
                // Divided by 2, then by the divisor, e.g. 9 attacks with divisor 3 gives 4/3 = 1
                // gold.
                gold = GetData(0, CStatics.ATTACK) / 2 / divisor;
                if (0 < gold)
                {
                    addItem(Localization.Get("RewardAttackBonus"), gold, coin);
                }
            }
        }
        else
        {
            // A loss outside survival mode pays a flat 10 gold.
            gold = 10;
            addItem(Localization.Get("RewardLoseBonus"), gold, coin);
        }
    }

	void onRatePopUpCloseAndroid(AndroidDialogResult result) {

		switch(result) {
		case AndroidDialogResult.RATED:
			break;
		case AndroidDialogResult.REMIND:
			break;
		case AndroidDialogResult.DECLINED:
			break;
		}
		
		AN_PoupsProxy.showMessage("Result", result.ToString() + " button pressed");
	}

    void onRatePopUpCloseIOS(IOSDialogResult result)
    {
        switch (result)
        {
            case IOSDialogResult.RATED:
                // RATED and DECLINED both set RateCount to 41, while REMIND sets it to 20.
                CPlayerSetting.Instance.UserData.RateCount = 41;
                break;
            case IOSDialogResult.REMIND:
                CPlayerSetting.Instance.UserData.RateCount = 20;
                break;
            case IOSDialogResult.DECLINED:
                CPlayerSetting.Instance.UserData.RateCount = 41;
                break;
        }
    }
    
    private void addItem(string name, int gold, int gem)
    {
        items.Add(new CRewardItem(name, gold, gem));
        // Each item gets the next sequential number, matching its position in the list after
        // CalcReward's reset.
        items[items.Count - 1].no = _idx++;
    }
}
