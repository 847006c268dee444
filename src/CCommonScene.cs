/*
 * Provides the shared base for menu scenes, covering the money labels, the navigation and store
 * buttons, character display with theme music, and the character-unlock purchase flow. Start finds
 * UI objects by name, wires their click handlers, shows the current gold and gem, and loads one
 * theme clip per character code from Resources. Subclasses set selectedName and override
 * selectChracter and refreshCharacterButton. OnClickBuyCharacter opens an unlock dialog whose OK
 * button runs onOkBuyCharacter, which buys through the player settings and then refreshes the
 * labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TalsaVan;

public class CCommonScene : MonoBehaviour
{
    // 출력용
    public Vector3 MeshRotation = new Vector3(0.0f, 160.0f, 0.0f);

    public float MeshScale = 100.0f;

    // UI
    protected UILabel GoldLabel;
    protected UILabel GemLabel;

    public GameObject OptionDialogPrefab;
    public CPlayerMesh[] Player;
    public UISprite[] PlayerFlag;
    public UILabel[] PlayerFullName;
    public ParticleSystem FxBuyCharacter;
    public GameObject UnlockDlgPrefab;

    // Charactor
    // 선택된 캐릭터
    protected string selectedName;

    // Theme Sound corresponding to character code
    private Dictionary<string, AudioClip> themeSound = new Dictionary<string, AudioClip>();


    protected virtual void Start()
    {
        CSingleton<CDialogMgr>.Instance.ClearDialog();

        GameObject a = GameObject.Find("RefillGem");
        if (a != null)
        {
            a.GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnClickRefillGem"));
        }

        a = GameObject.Find("RefillGold");
        if (a != null)
        {
            a.GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnClickRefillGold"));
        }


        a = GameObject.Find("HomeButton");
        if (a != null)
        {
            a.GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnClickHome"));
        }

        a = GameObject.Find("GoldLabel");
        if (a != null)
        {
            GoldLabel = a.GetComponent<UILabel>();
        }

        a = GameObject.Find("GemLabel");
        if (a != null)
        {
            GemLabel = a.GetComponent<UILabel>();
        }

        int gold = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold;
        int gem = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem;

        // Passing the current values as the old ones makes both flags false, so the labels show no
        // punch effect on entry.
        RefreshMoney(gold, gem);

        if (themeSound.Count == 0)
        {
            foreach (var c in CMonoSingleton<CPlayerSetting>.Instance.GameData.Characters)
            {
                AudioClip themeMusic = Resources.Load("Theme/theme_" + c.code) as AudioClip;

                if (themeMusic == null) { continue; }
                themeSound.Add(c.code, themeMusic);
            }
        }
    }

    protected virtual void Update()
    {
    }

    protected void SelectPlayer(string selectedName, CCharacter c, CUserCharacter user, int team)
    {
        if (!Player[team].gameObject.activeSelf)
        {
            Player[team].gameObject.SetActive(true);
        }
        // Only team 0 passes true for this flag, and both sides are loaded as goalkeepers.
        Player[team].LoadCharacter3(c.code, c, user,
            (team == 0) ? (true) : (false), CPlayerRole.goal_keeper);
        Player[team].transform.rotation = Quaternion.Euler(MeshRotation);

        // update flag
        PlayerFlag[team].spriteName = selectedName;

        PlayerFullName[team].text = Localization.Get(selectedName.ToUpper());
        if (themeSound.ContainsKey(c.code))
        {
            // The "theme" tag with stopSameTag stops the previous character's theme, and muteMusic
            // fades the background music under it.
            CSingleton<CAudioMgr>.Instance.PlaySound(themeSound[c.code], "theme", true, true);
        }
    }

    protected void RefreshMoney(int oldGold, int oldGem)
    {
        int gold = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold;
        int gem = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem;

        // A label punches only when its value differs from the snapshot taken before the change.
        bool bShowGold = (gold != oldGold) ? true : false;
        bool bShowGem = (gem != oldGem) ? true : false;

        // N0 adds group separators and no decimals, e.g. 12345 shows as "12,345" in an English
        // culture.
        GoldLabel.text = string.Format("{0:N0}", gold);
        GemLabel.text = string.Format("{0:N0}", gem);

        if (bShowGold == true)
            iTween.PunchScale(GoldLabel.gameObject, Vector3.one * 1.5f, 0.7f);

        if (bShowGem == true)
            iTween.PunchScale(GemLabel.gameObject, Vector3.one * 1.5f, 0.7f);
    }
    
    IEnumerator jobRefreshMoney(int oldGold, int oldGem)
    {
        int gold = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold;
        int gem = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem;
        // Unity's Mathf.Sign returns 1 for zero, so an unchanged value still steps up and is then
        // clamped straight back to its target.
        int goldSign = (int)Mathf.Sign(gold - oldGold);
        int gemSign = (int)Mathf.Sign(gem - oldGem);
        bool showGold = (gold != oldGold) ? true : false;
        bool showGem = (gem != oldGem) ? true : false;

        while (true)
        {
            // Counts toward the target by 1000 gold and 10 gems per 0.05 s. Example: gold from 500
            // to 2700 shows 1500, 2500, then 2700 after clamping.
            oldGold += 1000 * goldSign;
            oldGem += 10 * gemSign;

            if (goldSign < 0 && oldGold < gold) oldGold = gold;
            if (0 < goldSign && gold < oldGold) oldGold = gold;
            if (gemSign < 0 && oldGem < gem) oldGem = gem;
            if (0 < gemSign && gem < oldGem) oldGem = gem;

            GoldLabel.text = string.Format("{0:N0}", oldGold);
            GemLabel.text = string.Format("{0:N0}", oldGem);
            // The loop ends only when both values reach their targets, and the punch effect plays
            // once at the end.
            if (oldGem == gem && oldGold == gold)
            {
                if (showGold == true)
                    iTween.PunchScale(GoldLabel.gameObject, Vector3.one * 1.5f, 0.7f);
                if (showGem == true)
                    iTween.PunchScale(GemLabel.gameObject, Vector3.one * 1.5f, 0.7f);
                break;
            }
            
            yield return new WaitForSeconds(0.05f);
        }
        yield return null;
    }
    /// <summary>
    ///   <para>버튼 마우스 Click Event - Functions</para>
    /// </summary>
    public void OnClickHome()
    {
         Application.LoadLevel("StartScene");
	}

    public void OnClickPaidVersion(CDialog dlg)
    {
        Application.OpenURL("http://itunes.com/apps/ManOfSoccer");
    }

    public void OnClickRefillGold(CDialog dlg)
    {
        // Shows the paid-version prompt and then still switches to the gold store; the dialog's
        // YES opens the paid store page.
        CSingleton<CDialogMgr>.Instance.ShowCommon(
            Localization.Get("Information"),
            Localization.Get("PaidVersionOnly")+"\n"+ Localization.Get("MoveToPaidVersion"),
            OnClickPaidVersion,
            null,
            CDialog.ButtonType.YES_NO);

        
        if (Application.loadedLevelName.CompareTo("StoreScene") != 0)
        {
            // Stores the current scene so that the store can return to it, and an empty product
            // means no item is preselected.
            CMonoSingleton<CPlayerSetting>.Instance.PrevStoreScene = Application.loadedLevelName;
            CMonoSingleton<CPlayerSetting>.Instance.StoreSelect = StoreCategory.Gold;
            CMonoSingleton<CPlayerSetting>.Instance.StoreProduct = string.Empty;
            Application.LoadLevel("StoreScene");
        }
    }
    
    public void OnClickRefillGem(CDialog dlg)
    {

        if (Application.loadedLevelName.CompareTo("StoreScene") != 0)
        {
            CMonoSingleton<CPlayerSetting>.Instance.PrevStoreScene = Application.loadedLevelName;
            CMonoSingleton<CPlayerSetting>.Instance.StoreSelect = StoreCategory.Gem;
            CMonoSingleton<CPlayerSetting>.Instance.StoreProduct = string.Empty;
            Application.LoadLevel("StoreScene");
        }
    }

    
    public void OnClickBuyCharacter()
    {
        // Character codes are matched in lower case, so selectedName may use any letter case.
        string s = selectedName.ToLower();

        int ord;
        int idx = -1;
        CCharacter _char = null;
        for (ord = 0; ord < CMonoSingleton<CPlayerSetting>.Instance.GameData.Characters.Count; ++ord)
        {
            _char = CMonoSingleton<CPlayerSetting>.Instance.GameData.Characters[ord];
            if (_char.code == s)
            {
                idx = ord;
                break;
            }
        }
        string buyCondition = string.Empty;

        if (idx == -1) return;
        // The first four characters in the list are unlocked in arcade mode and the rest in
        // survival mode. The list index is passed to the localized format string.
        if (idx < 4)
        {
            buyCondition = Localization.Get("UnlockCondition") + " : " + string.Format(Localization.Get("ArcadeWinCharacterN"), idx.ToString()) + "\n";
        }
        else
        {
            buyCondition = Localization.Get("UnlockCondition") + " : \n" + string.Format(Localization.Get("SurvivalWinCharacterN"), idx.ToString()) + "\n";
        }

        CDialog dlg = CSingleton<CDialogMgr>.Instance.AddModal(UnlockDlgPrefab);
        dlg.gameObject.SetChildLabel("Message", buyCondition);
        dlg.gameObject.SetChildLabel("Price", _char.gem.ToString());
        dlg.gameObject.SetChildSprite("Face", "L1_" + s.ToLower() + "_hair");
        dlg.gameObject.SetChildLabel("Title/Label", Localization.Get(s.ToUpper()));

        // The handler is virtual, so a subclass may replace the purchase step.
        dlg.eventButtonOk += onOkBuyCharacter;
    }

    protected virtual void selectChracter(string code)
    {
    }

    protected virtual void refreshCharacterButton()
    {
    }

    protected void onOkBuyCharacterStore(CDialog dlg)
    {
        if (Application.loadedLevelName.CompareTo("StoreScene") != 0)
        {
            CMonoSingleton<CPlayerSetting>.Instance.PrevStoreScene = Application.loadedLevelName;
            CMonoSingleton<CPlayerSetting>.Instance.StoreSelect = StoreCategory.Character;

            // Builds the store product ID from the name, e.g. "abc" gives "id_chr_abc_1" after
            // lower-casing.
            string s = "ID_CHR_" + selectedName + "_1";
            CMonoSingleton<CPlayerSetting>.Instance.StoreProduct = s.ToLower();
            Application.LoadLevel("StoreScene");
        }
    }

    protected virtual void onOkBuyCharacter(CDialog dlg)
    {
        // Balances are saved before the purchase so that RefreshMoney can punch the labels that
        // changed.
        int oldGold = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold;
        int oldGem = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem;

        CPlayerSetting.BuyCharacterResult bcr = CMonoSingleton<CPlayerSetting>.Instance.BuyCharacter(selectedName);
        if (bcr == CPlayerSetting.BuyCharacterResult.OK)
        {
            selectChracter(selectedName);
            refreshCharacterButton();
            RefreshMoney(oldGold, oldGem);
            FxBuyCharacter.Play();
        }
        else if (bcr == CPlayerSetting.BuyCharacterResult.NotEnough)
        {
            // YES in this dialog goes to the gem store through OnClickRefillGem. Other results
            // close the dialog with no message.
            CSingleton<CDialogMgr>.Instance.ShowCommon(
                Localization.Get("Information"),
                Localization.Get("StoreNotEnoughGem"),
                OnClickRefillGem, null, CDialog.ButtonType.YES_NO);
                return;
        }
    }
}
