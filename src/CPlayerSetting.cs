/*
 * Holds the game's settings and every loaded table in one singleton. Awake fills the tables from
 * CSV and JSON text resources and restores saved progress. The Process methods turn each match
 * result into progress, gold, leaderboard submissions and achievement unlocks. Load must call its
 * loaders in order, since loadCostume rewrites the characters loadNation built and loadUserData's
 * free grant needs those costume ids. UserData reaches storage only through Save, which writes one
 * JSON string to ObscuredPrefs, while GameCenterScores stays in memory. Static lookups and the
 * per-character data classes reach all this state through Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class CPlayerSetting : CMonoSingleton<CPlayerSetting>
{
    //set at runtime
    public CQuickLevel SelectedQuick = null;
    public bool IsSuddenDeath = false;
    public bool GameCenterInit = false;
    public CArcadeClearType ArcadeClearType;
    public int ClearArcadeStageNo = 0;
    public bool SurvivalShowReward = false;
    public int SurvivalReward = 0;
    public StoreCategory StoreSelect;

    public bool AdmobInit = false;
    public CUserData UserData = new CUserData();
    public CGameData GameData = new CGameData();
    public CCostumeData CostumeData = new CCostumeData();
    /// <summary>
    /// Maps a lowercase three-letter code to a leaderboard ID, plus the "tot" entry for the total
    /// board; loadGameData fills it and reportGameCenterScore reads it.
    /// </summary>
    private Dictionary<string, string> leaderBoardID = new Dictionary<string, string>();
    public static int MAX_TOURNAMENT_ROUND = 3;
    //public status to set

    public GameMode Mode = GameMode.QuickMode;
    public int TimeIndex = 1;
    public int GameTimeMinute = 2;    
    //0:red 1:blue TIE is binded 0
    public int[,] Statics = new int[2, 6];
    public string PrevUpgradeScene = "StartScene";
    public string PrevStoreScene = "StartScene";    
    /// <summary>
    /// InitPlayer resets only row 1 to true; row 0 keeps whatever was set.
    /// </summary>
    public bool[,] PlayerEnable = new bool[,]{
        {true, true}, 
        {true, true}
    };
	public int AILevel = 1;
    public bool[] ButtonEnable = new bool[]{true, true, true};
    public int[] MPIncreaseType = new int[2];
    /// <summary>
    /// Running totals per leaderboard ID built up by reportGameCenterScore; they are not part of
    /// UserData, so Save does not store them.
    /// </summary>
    public Dictionary<string, long> GameCenterScores = new Dictionary<string, long>();
    public Dictionary<string, bool> GameCenterAchievement = new Dictionary<string, bool>();    
    
    //ARCADE STATUS
    public int SelectedArcadeLeague = 1;
    public int SelectedArcadeStage = 1;
    
    //SURVIVAL
    public List<string> SurvivalNations = new List<string>();
    public List<int> SurvivalStat = new List<int>();
    public int SurvivalRound = 1;
    
    /// <summary>
    /// ProcessTounament indexes this by teams[0].Win, so it holds the championship gold for 0 to 3
    /// wins.
    /// </summary>
    public int[] TournamentReward = new int[]{10, 30, 50, 100};

    



    public string[] SelectedCharacter = new string[2];

    public string StoreProduct = string.Empty;

    public bool IsFirst = true;




    /// <summary>
    /// The achievement table is built before Load. Its delegates read the UserData field only when
    /// they run, so loadUserData replacing that object does not leave them on a stale one. Load
    /// also puts SelectedCharacter[0] back to kor.
    /// </summary>
    void Awake()
    {
        SelectedCharacter[0] = "kor";
        SelectedCharacter[1] = "usa";
        buildAchieveCheck();
        Load();
    }

    // Use this for initialization
    void Start()
    {
        CSingleton<CAudioMgr>.Instance.PlayMusic();
        CSingleton<CAudioMgr>.Instance.ApplyMusicVolume();
        CSingleton<CAudioMgr>.Instance.ApplySoundVolume();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Load()
    {
        loadNation();
        loadGameData();
        loadCostume();
        loadArcade();
        loadQuick();
        loadWeapon();
        loadUserData();
    }

    /// <summary>
    /// Clear leaves an empty record when nothing is saved. Saved JSON replaces the whole object,
    /// and gold and gem come back from tempGold and tempGem, which Save fills just before
    /// serializing.
    /// </summary>
    private void loadUserData()
    {
        UserData.Clear();
        string data = ObscuredPrefs.GetString("UserData");

        if (string.IsNullOrEmpty(data) == false)
        {
            UserData = JSONSerializer.Deserialize<CUserData>(data);
            UserData.Gold = UserData.tempGold;
            UserData.Gem = UserData.tempGem;
        }

        // if there are no characters, add basic ones.
        string[] free_characters = {"kor"};

        // Grants each free character at no cost if it is not owned, which also gives and equips
        // its default costumes, so this needs loadCostume to have run. BuyCharacter saves, so a
        // first launch writes the record right away.
        for (int i = 0; i < free_characters.Length; i++)
        {
            if (FindUserCharacter(free_characters[i]) == null)
            {
                CPlayerSetting.Instance.BuyCharacter(free_characters[i], true);
            }
        }
        // Whatever was selected before, loading selects the free character.
        SelectedCharacter[0] = "kor";
    }

    /// <summary>
    /// The text resource must parse into CCostumeData. The four per-type dictionaries are created
    /// fresh, replacing the array slots, and are then filled from the four lists.
    /// </summary>
    private void loadCostume()
    {
        TextAsset t = Resources.Load("Data/CostumeData") as TextAsset;
        CostumeData = JSONSerializer.Deserialize<CCostumeData>(t.ToString());

        for (int i = 0; i < 4; i++)
        {
            CostumeData.Costumes[i] = new Dictionary<string, CCostume>();
        }

        // The type comes from the list an item sits in, and the id is built from it: level 2,
        // HEAD_ITEM, name abc gives LV2_HEAD_ITEM_abc. Dictionary.Add throws if two items of one
        // type share name and level.
        foreach (CCostume c in CostumeData.HeadItems)
        {                   
            c.type = CostumeType.HEAD_ITEM;
            c.id = GetCostumeId(c.type, c.name, c.level);
            CostumeData.Costumes[(int)c.type].Add(c.id, c);
        }
        foreach (CCostume c in CostumeData.GloveItems)
        {          
            c.type = CostumeType.GLOVE_ITEM;
            c.id = GetCostumeId(c.type, c.name, c.level);
            CostumeData.Costumes[(int)c.type].Add(c.id, c);
        }
        foreach (CCostume c in CostumeData.BodyItems)
        {
            c.type = CostumeType.BODY_ITEM;
            c.id = GetCostumeId(c.type, c.name, c.level);
            CostumeData.Costumes[(int)c.type].Add(c.id, c);
        }
        foreach (CCostume c in CostumeData.FootItems)
        {
            c.type = CostumeType.FOOT_ITEM;
            c.id = GetCostumeId(c.type, c.name, c.level);
            CostumeData.Costumes[(int)c.type].Add(c.id, c);
        }

        //업데이트시 enable=false인 캐릭터를 지운다.
        foreach (CCharacter c in new List<CCharacter>(GameData.Characters))
        {
            if (!c.enable)
                GameData.Characters.Remove(c);
        }
        // Head and body ids are found by matching a costume's code to the character's code at
        // level 1, giving an empty string if none matches. Glove and foot hold names read from the
        // Nation file and are turned straight into level-1 ids without a lookup.
        foreach (CCharacter c in GameData.Characters)
        {
            c.head = FindCostumeId(CostumeType.HEAD_ITEM, c.code, 1);
            c.body = FindCostumeId(CostumeType.BODY_ITEM, c.code, 1);
            c.glove = GetCostumeId(CostumeType.GLOVE_ITEM, c.glove, 1);
            c.foot = GetCostumeId(CostumeType.FOOT_ITEM, c.foot, 1);
        }
    }

    /// <summary>
    /// Orders by category first, then by ascending price within a category.
    /// </summary>
    public void SortStoreItems()
    {
        GameData.StoreItems.Sort(
            delegate(CStoreItem x, CStoreItem y)
            {
                if (x.category != y.category)
                {
                    return x.category < y.category ? -1 : 1;
                }
                return x.price < y.price ? -1 : 1;
            });
    }

    /// <summary>
    /// An item with an existing id replaces the old one and moves to the end of the list. no is
    /// taken from the count before that removal, so replacing one of five items gives no 6 while
    /// the count stays 5.
    /// </summary>
    public void addStoreItem(string id, string name, float price, StoreCategory category, int reward, int bonus, string localPrice, string code = "", string type = "")
    {
        CStoreItem item = new CStoreItem();
        item.id = id;
        item.no = GameData.StoreItems.Count + 1;
        item.category = category;
        item.reward = reward;
        item.name = name;
        item.bonus = bonus;
        item.price = price;
        item.localPrice = localPrice;
        item.code = code;
        item.type = type;

        CStoreItem dup = GameData.StoreItems.Find(obj => { return obj.id == id; });
        if (dup != null)
        {
            GameData.StoreItems.Remove(dup);
        }

        GameData.StoreItems.Add(item);
    }
    private void loadGameData()
    {
        // UpgradePrice[k] is the cost of raising a stat from level k+1, as GetUpgradePrice reads
        // it. The nine entries cover levels 1 through 9, since 10 is MAX_UPGRADE.
        int sn = 0;
        GameData.UpgradePrice[sn++] = 10;
        GameData.UpgradePrice[sn++] = 30;
        GameData.UpgradePrice[sn++] = 50;
        GameData.UpgradePrice[sn++] = 70;
        GameData.UpgradePrice[sn++] = 100;
        GameData.UpgradePrice[sn++] = 140;
        GameData.UpgradePrice[sn++] = 200;
        GameData.UpgradePrice[sn++] = 300;
        GameData.UpgradePrice[sn++] = 500;

        // Store entries go through addStoreItem, so loading again replaces them by id instead of
        // adding copies.
        addStoreItem("ID_GOLD2000", "GOLD 2000", 20, StoreCategory.Gold, 2000, 0, "20", string.Empty, string.Empty);
        addStoreItem("ID_GOLD3000", "GOLD 3000", 30, StoreCategory.Gold, 3000, 0, "30", string.Empty, string.Empty);
        addStoreItem("ID_GOLD4000", "GOLD 5000", 50, StoreCategory.Gold, 5000, 0, "50", string.Empty, string.Empty);
        addStoreItem("ID_GOLD10000", "GOLD 10000", 100, StoreCategory.Gold, 10000, 0, "100", string.Empty, string.Empty);
        addStoreItem("ID_GOLD20000", "GOLD 20000", 200, StoreCategory.Gold, 20000, 0, "200", string.Empty, string.Empty);

        //GameCenter

        leaderBoardID.Clear();
        // The dictionary is cleared just above, so running this again does not make Dictionary.Add
        // throw on a repeated key.
        leaderBoardID.Add("arg", "LEADERBOARD_ID_ARG");
        leaderBoardID.Add("bra", "LEADERBOARD_ID_BRA");
        leaderBoardID.Add("chn", "LEADERBOARD_ID_CHN");
        leaderBoardID.Add("egy", "LEADERBOARD_ID_EGY");
        leaderBoardID.Add("esp", "LEADERBOARD_ID_ESP");
        leaderBoardID.Add("fra", "LEADERBOARD_ID_FRA");
        leaderBoardID.Add("ger", "LEADERBOARD_ID_GER");
        leaderBoardID.Add("ita", "LEADERBOARD_ID_ITA");
        leaderBoardID.Add("jpn", "LEADERBOARD_ID_JPN");
        leaderBoardID.Add("kor", "LEADERBOARD_ID_KOR");
        leaderBoardID.Add("ksa", "LEADERBOARD_ID_KSA");
        leaderBoardID.Add("mex", "LEADERBOARD_ID_MEX");
        leaderBoardID.Add("nor", "LEADERBOARD_ID_NOR");
        leaderBoardID.Add("rsa", "LEADERBOARD_ID_RSA");
        leaderBoardID.Add("usa", "LEADERBOARD_ID_USA");
        leaderBoardID.Add("tot", "LEADERBOARD_ID_TOTAL");
    }

    private void loadNation()
    {
        TextAsset t = Resources.Load("Data/Nation") as TextAsset;
        char[] delimiterChars = { '\r', '\n' };
        string[] lines = t.text.Split(delimiterChars);

        // The first row is a header. Splitting on both \r and \n leaves an empty string inside
        // each CRLF pair, which the length check skips. A row needs at least 20 columns: eight
        // fixed fields, MAX_STAT (8) maxima, two skipped columns, then glove and foot.
        for (int i = 1; i < lines.Length; ++i)
        {
            if (lines[i].Length == 0)
            {
                continue;
            }
            string[] words = lines[i].Split(new char[] { ',' });
            CCharacter c = new CCharacter();
            if (words.Length < 20)
            {
                continue;
            }
            int wn = 0;

            // Convert.ToInt32 and ToSingle throw on a non-numeric cell, which stops the whole
            // load.
            c.no = System.Convert.ToInt32(words[wn++]);
            c.code = words[wn++].ToLower();
            c.fullname = words[wn++];
            // Only the exact text 1 enables a character; loadCostume later removes the disabled
            // ones.
            c.enable = words[wn++] == "1" ? true : false;
            c.gem = System.Convert.ToInt32(words[wn++]);
            c.scale = System.Convert.ToSingle(words[wn++]);
            c.weight = System.Convert.ToSingle(words[wn++]);
            c.weapon = words[wn++];
            for (int k = 0; k < CStatDefine.MAX_STAT; k++)
                c.maxStat[k] = System.Convert.ToInt32(words[wn++]);
            //hair, eyeshadow
            wn++;
            wn++;
            c.glove = words[wn++];
            c.foot = words[wn++];

			GameData.Characters.Add(c);
        }
    }

    private void loadArcade()
    {
        TextAsset t = Resources.Load("Data/Arcade") as TextAsset;
        int stage = 1;
        int league = -1;
        char[] delimiterChars = { '\r', '\n' };
        string[] lines = t.text.Split(delimiterChars);

        for (int i = 1; i < lines.Length; ++i)
        {
            if (lines[i].Length == 0)
            {
                continue;
            }
            string[] words = lines[i].Split(new char[] { ',' });
            CArcadeStage cs = new CArcadeStage();
            cs.statInfo = new CStatInfo();

            if (words.Length < 12)
            {
                continue;
            }
            int wn = 0;
            cs.no = System.Convert.ToInt32(words[wn++]);
            cs.league = System.Convert.ToInt32(words[wn++]);
            cs.nation = words[wn++];

            // A row needs 12 columns: number, league, nation, eight stats and gold. stageNo counts
            // from 1 within each run of rows sharing a league, so rows must be grouped by league.
            // A league that appears again later restarts at 1, and Dictionary.Add then throws on
            // the repeated key.
            if (cs.league != league)
            {
                league = cs.league;
                stage = 1;
            }

            cs.stageNo = stage;
            stage++;

            for (int k = 0; k < CStatDefine.MAX_STAT; k++)
                cs.statInfo.values[k] = System.Convert.ToInt32(words[wn++]);

            cs.gold = System.Convert.ToInt32(words[wn++]);

            // Packs league and stage into one key, so league 2 stage 3 gives 2003;
            // GetCurrentArcadeStage builds the same key.
            int key = cs.league * 1000 + cs.stageNo;

            GameData.ArcadeStage.Add(key, cs);
        }
        // Counts stages per league into slot league-1. Leagues outside 1 to TOTAL_LEAGUE stay in
        // ArcadeStage but are not counted. ProcessArcadeStage uses these counts to spot a league's
        // last stage.
        foreach (CArcadeStage s in GameData.ArcadeStage.Values)
        {
            int index = s.league - 1;
            if (index < 0 || CGameData.TOTAL_LEAGUE <= index)
            {
                continue;
            }
            GameData.LeageStageCount[index]++;
        }
    }

    //it was for career mode..
    private void loadStage()
    {
        // Uses the same 12-column layout and per-league stage numbering as loadArcade, but appends
        // to a list instead of keying by league and stage.
        TextAsset t = Resources.Load("Data/Stage") as TextAsset;
        int stage = 1;
        int league = -1;
        char[] delimiterChars = { '\r', '\n' };
        string[] lines = t.text.Split(delimiterChars);

        for (int i = 1; i < lines.Length; ++i)
        {
            if (lines[i].Length == 0)
            {
                continue;
            }
            string[] words = lines[i].Split(new char[] { ',' });
            CStage d = new CStage();
            d.statInfo = new CStatInfo();

            if (words.Length < 12)
            {
                continue;
            }
            int wn = 0;
            d.no = System.Convert.ToInt32(words[wn++]);
            d.league = System.Convert.ToInt32(words[wn++]);
            d.nation = words[wn++];

            if (d.league != league)
            {
                league = d.league;
                stage = 1;
            }

            d.stageNo = stage;
            stage++;

            for (int k = 0; k < CStatDefine.MAX_STAT; k++)
                d.statInfo.values[k] = System.Convert.ToInt32(words[wn++]);

            d.gold = System.Convert.ToInt32(words[wn++]);
            GameData.Stage.Add(d);
        }
    }

    private void loadQuick()
    {
        TextAsset t = Resources.Load("Data/Quick") as TextAsset;
        char[] delimiterChars = { '\r', '\n' };
        string[] lines = t.text.Split(delimiterChars);

        for (int i = 1; i < lines.Length; ++i)
        {
            if (lines[i].Length == 0)
            {
                continue;
            }
            string[] words = lines[i].Split(new char[] { ',' });
            CQuickLevel q = new CQuickLevel();
            q.statInfo = new CStatInfo();

            // A row needs 11 columns: name, gold, level and eight stats. Rows are kept in file
            // order.
            if (words.Length < 11)
            {
                continue;
            }
            int wn = 0;
            q.name = words[wn++];
            q.gold = System.Convert.ToInt32(words[wn++]);
            q.level = System.Convert.ToInt32(words[wn++]);

            for (int k = 0; k < CStatDefine.MAX_STAT; k++)
                q.statInfo.values[k] = System.Convert.ToInt32(words[wn++]);

            GameData.QuickLevel.Add(q);
        }
    }

    private void loadWeapon()
    {
        TextAsset t = Resources.Load("Data/Weapon") as TextAsset;
        char[] delimiterChars = { '\r', '\n' };
        string[] lines = t.text.Split(delimiterChars);

        for (int i = 1; i < lines.Length; ++i)
        {
            if (lines[i].Length == 0)
            {
                continue;
            }
            string[] words = lines[i].Split(new char[] { ',' });
            CWeaponInfo w = new CWeaponInfo();

            // A row needs nine columns; the second one is stepped over without being read.
            if (words.Length < 9)
            {
                continue;
            }
            int wn = 0;
            w.no = System.Convert.ToInt32(words[wn++]);
            wn++;
            w.level = System.Convert.ToInt32(words[wn++]);
            w.bulletCount = System.Convert.ToInt32(words[wn++]);
            w.bulletlife = System.Convert.ToSingle(words[wn++]);
            w.bulletSpeed = System.Convert.ToSingle(words[wn++]);
            w.bulletScaleTime = System.Convert.ToSingle(words[wn++]);
            w.bulletStunForce = System.Convert.ToSingle(words[wn++]);
            w.bulletStunRange = System.Convert.ToSingle(words[wn++]);

            GameData.Weapons.Add(w);
        }
    }

    /// <summary>
    /// Copies the balances into tempGold and tempGem first, because loadUserData restores Gold and
    /// Gem from those fields.
    /// </summary>
    public void Save()
    {
        UserData.tempGold = UserData.Gold;
        UserData.tempGem = UserData.Gem;
        string data = JSONSerializer.Serialize<CUserData>(UserData);
        ObscuredPrefs.SetString("UserData", data);
    }

    /// <summary>
    /// Linear, case-sensitive search by code. loadNation lowercases codes, so a name must be passed
    /// in lowercase to match.
    /// </summary>
    public static CCharacter FindCharacter(string name)
    {
        foreach (CCharacter c in CPlayerSetting.Instance.GameData.Characters)
        {
            if (c.code == name)
            {
                return c;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches by name in the owned list; null means the character is not owned.
    /// </summary>
    public static CUserCharacter FindUserCharacter(string name)
    {
        foreach (CUserCharacter c in CPlayerSetting.Instance.UserData.UserCharacter)
        {
            if (c.name == name)
            {
                return c;
            }
        }
        return null;
    }

    public static bool GetStat(string name, out CStatInfo stat)
    {
        CUserCharacter u = FindUserCharacter(name);
        stat = new CStatInfo();
        if (u == null)
        {
            return true;
        }

        // Copies into a fresh array so callers can change stat without touching the saved
        // upgrades. An unowned character yields a fresh record, every stat at 1, and the result
        // is true either way.
        System.Array.Copy(u.upgrade.values, stat.values, stat.values.Length);
        return true;
    }

    /// <summary>
    /// Searches the four type dictionaries in index order and returns the first hit, or null. It
    /// needs loadCostume to have created all four.
    /// </summary>
    public static CCostume FindCostume(string id)
    {
        for (int i = 0; i < 4; i++)
        {
            CCostume c;
            if (CPlayerSetting.Instance.CostumeData.Costumes[i].TryGetValue(id, out c))
            {
                return c;
            }
        }
        return null;
    }

    /// <summary>
    /// List.Find returns null when the id is absent, so ownership means a non-empty match.
    /// </summary>
    public static bool HasCostume(string id)
    {
        string c = CPlayerSetting.Instance.UserData.Costumes.Find(s => { return s == id; });
        return string.IsNullOrEmpty(c) == false;
    }
    /// <summary>
    /// An empty character means the current first selection. The result is true only when that
    /// character is owned, the item is owned, and the item sits in any of the four slots.
    /// </summary>
    public static bool HasEquip(string item, string character = "")
    {
        if (string.IsNullOrEmpty(character))
        {
            character = CPlayerSetting.Instance.SelectedCharacter[0];
        }
        CUserCharacter user = CPlayerSetting.FindUserCharacter(character);
        if (user == null)
        {
            return false;
        }

        if (CPlayerSetting.HasCostume(item) == false)
        {
            return false;
        }
        return ((user.Body == item || user.Head == item || user.Glove == item || user.Foot == item));
    }
    /// <summary>
    /// Puts the id into the slot that matches the costume's type, without checking ownership, then
    /// saves. An unowned character or an unknown type returns false and saves nothing.
    /// </summary>
    public static bool EquipCostume(CCostume costume, string character)
    {
        CUserCharacter user = CPlayerSetting.FindUserCharacter(character);
        if (user == null)
        {
            return false;
        }
        switch (costume.type)
        {
            case CostumeType.HEAD_ITEM:
                user.Head = costume.id;
                break;
            case CostumeType.BODY_ITEM:
                user.Body = costume.id;
                break;
            case CostumeType.GLOVE_ITEM:
                user.Glove = costume.id;
                break;
            case CostumeType.FOOT_ITEM:
                user.Foot = costume.id;
                break;
            default:
                return false;
        }
        CPlayerSetting.Instance.Save();
        return true;
    }

    /// <summary>
    /// Returns the first match in dictionary order, or an empty string; FindCostume then finds
    /// nothing for that empty id.
    /// </summary>
    public string FindCostumeId(CostumeType type, string code, int level)
    {
        foreach (KeyValuePair<string, CCostume> v in CostumeData.Costumes[(int)type])
        {
            if (v.Value.code == code && v.Value.level == level)
            {
                return v.Value.id;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Builds the id used as the key throughout: level 1, GLOVE_ITEM, name abc gives
    /// LV1_GLOVE_ITEM_abc.
    /// </summary>
    public static string GetCostumeId(CostumeType type, string name, int level)
    {
        return "LV" + level + "_" + type.ToString() + "_" + name;
    }

    public enum BuyCharacterResult : int
    {
        OK,
        NotEnough,
        NotFound,
        Duplicate,
    }

    /// <summary>
    /// Checks run in the order NotFound, Duplicate, NotEnough. A paid purchase needs enough gold
    /// and enough gem and takes both. A free grant leaves showUnlock false.
    /// </summary>
    public BuyCharacterResult BuyCharacter(string name, bool isFree = false)
    {
        CCharacter c = CPlayerSetting.FindCharacter(name);
        if (c == null)
        {
            return BuyCharacterResult.NotFound;
        }
        if (UserData.UserCharacter.Find(delegate(CUserCharacter item) { return name == item.name; }) != null)
        {
            return BuyCharacterResult.Duplicate;
        }
        if (isFree == false)
        {
            if (CPlayerSetting.Instance.UserData.Gold < c.gold
                || CPlayerSetting.Instance.UserData.Gem < c.gem)
            {
                return BuyCharacterResult.NotEnough;
            }
        }
        CUserCharacter u = new CUserCharacter(name);
        UserData.UserCharacter.Add(u);

        if (isFree == false)
        {
            CPlayerSetting.Instance.UserData.Gold -= c.gold;
            CPlayerSetting.Instance.UserData.Gem -= c.gem;
            u.showUnlock = true;
        }

        // Gives each of the four default costumes for free if not yet owned and equips it. Slots
        // whose id FindCostume cannot resolve, such as an empty head id, are skipped. c.code
        // equals name here, since FindCharacter matched on it.
        for (int i = 0; i < 4; i++)
        {
            string id = string.Empty;
            if (i == 0)
            {
                id = c.head;
            }
            else if (i == 1)
            {
                id = c.body;
            }
            else if (i == 2)
            {
                id = c.glove;
            }
            else if (i == 3)
            {
                id = c.foot;
            }
            else
            {
                continue;
            }
            CCostume cost = CPlayerSetting.FindCostume(id);
            if (cost == null)
            {
                continue;
            }
            if (CPlayerSetting.HasCostume(id) == false)
            {
                BuyCostume(cost, true);
            }
            CPlayerSetting.EquipCostume(cost, c.code);
        }
        CPlayerSetting.Instance.Save();
        return BuyCharacterResult.OK;
    }

    /// <summary>
    /// Returns false for null or an already owned id. Otherwise it records ownership, takes the
    /// gold and gem cost unless forFree, and saves.
    /// </summary>
    public bool BuyCostume(CCostume c, bool forFree)
    {
        if (c == null)
        {
            return false;
        }
        if (CPlayerSetting.HasCostume(c.id))
        {
            return false;
        }
        UserData.Costumes.Add(c.id);
        if (forFree == false)
        {
            CPlayerSetting.Instance.UserData.Gold -= c.gold;
            CPlayerSetting.Instance.UserData.Gem -= c.gem;
        }
        CPlayerSetting.Instance.Save();
        return true;
    }

    /// <summary>
    /// stat is the current 1-based level: 1 costs UpgradePrice[0] = 10 and 9 costs 500. Level 10 or
    /// more yields int.MaxValue, which no balance can pay. A type past MAX_STAT costs 0.
    /// </summary>
    public int GetUpgradePrice(STAT_TYPE type, int stat)
    {
        if (CStatDefine.MAX_STAT <= (int)type)
        {
            return 0;
        }
        if (CStatDefine.MAX_UPGRADE <= stat)
        {
            return int.MaxValue;
        }
        return GameData.UpgradePrice[stat - 1];
    }

    /// <summary>
    /// The scores are not used; the method only saves.
    /// </summary>
    public bool ProcessQuickStage(int scoreA, int scoreB)
    {
        Save();
        return true;
    }

    public bool ProcessArcadeStage(int scoreA, int scoreB, bool isSuddenDeath)
    {
        int league = CPlayerSetting.Instance.SelectedArcadeLeague;
        CArcadeStage curStage = GetCurrentArcadeStage();
        string name = CPlayerSetting.Instance.SelectedCharacter[0];
        CUserCharacter u = FindUserCharacter(name);
        if (u != null)
        {
            // A tie counts as neither a win nor a loss and leaves ArcadeClearType at NONE.
            u.TotalWin += scoreA > scoreB ? 1 : 0;
            u.TotalLose += scoreA < scoreB ? 1 : 0;
        }

        ArcadeClearType = CArcadeClearType.NONE;
        // Winning a league's last stage moves to stage 1 of the next league. In the final league
        // it marks ALL_LEAGE and keeps the selection. Any other win selects the next stage. With
        // five stages in league 1, winning stage 5 selects league 2 stage 1.
        if (scoreA > scoreB)
        {
            int stageNo = curStage.stageNo;
            if (GameData.LeageStageCount[league - 1] <= curStage.stageNo)
            {
                if (CGameData.TOTAL_LEAGUE <= league)
                {
                    ArcadeClearType = CArcadeClearType.ALL_LEAGE;
                }
                else
                {
                    SelectedArcadeLeague = Mathf.Clamp(league + 1, 1, CGameData.TOTAL_LEAGUE);
                    stageNo = 1;
                    ArcadeClearType = CArcadeClearType.LEAGUE;
                }
            }
            else
            {
                stageNo = curStage.stageNo + 1;
                ArcadeClearType = CArcadeClearType.STAGE;
                ClearArcadeStageNo = curStage.stageNo;
            }

            SelectedArcadeStage = stageNo;
            // Winning stage 3 or later in league 1 sets the tutorial as finished.
            if (3 <= curStage.stageNo && league == 1)
            {
                UserData.TutorialFinish = true;
            }
        }
        // league and curStage were read before the selection moved, so the record names the stage
        // just played.
        UserData.AddArcadePlay(name, scoreA, scoreB, isSuddenDeath, ArcadeClearType, league, curStage.stageNo);
        UserData.UnlockChacracter(name);
        UserData.UnlockGameMode();
        Save();

        // Each win in the final league adds 1 to the character's leaderboard and to the total.
        if (scoreB < scoreA && league == CGameData.TOTAL_LEAGUE)
        {
            this.reportGameCenterScore(name.ToUpper(), 1);
        }

        return true;
    }

    /// <summary>
    /// The code is lowercased for the lookup, and an unknown code reports nothing, not even to the
    /// total board. Submitted values are running sums kept in GameCenterScores, so two calls adding
    /// 1 submit 1 and then 2.
    /// </summary>
    void reportGameCenterScore(string code, long add)
    {
        if (leaderBoardID.ContainsKey(code.ToLower()) == false)
        {
            return;
        }
        string id = leaderBoardID[code.ToLower()];

        if (this.GameCenterScores.ContainsKey(id))
        {
            this.GameCenterScores[id] += add;
        }
        else
        {
            this.GameCenterScores.Add(id, add);
        }

        SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(id, this.GameCenterScores[id]);

        //total
        id = leaderBoardID["tot"];
        if (this.GameCenterScores.ContainsKey(id))
        {
            this.GameCenterScores[id] += add;
        }
        else
        {
            this.GameCenterScores.Add(id, add);
        }
        SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(id, this.GameCenterScores[id]);
    }

    delegate bool AchieveDel();
    /// <summary>
    /// Achievement id mapped to a check that reads UserData when called; built once in Awake.
    /// </summary>
    Dictionary<string, AchieveDel> AchieveCheck = new Dictionary<string, AchieveDel>();


    void buildAchieveCheck()
    {
        AchieveCheck.Clear();

        // Three counters with thresholds of 1, 5 and 10 make nine achievements.
        AchieveCheck.Add("ACHIEVEMENT_ID_1", delegate() { return UserData.GetMaxUpgradeCount() >= 1 ? true : false; });
        AchieveCheck.Add("ACHIEVEMENT_ID_2", delegate() { return UserData.GetMaxUpgradeCount() >= 5 ? true : false; });
        AchieveCheck.Add("ACHIEVEMENT_ID_3", delegate() { return UserData.GetMaxUpgradeCount() >= 10 ? true : false; });
        AchieveCheck.Add("ACHIEVEMENT_ID_4", delegate() { return UserData.GetTournamentWinCharacter() >= 1 ? true : false; });
        AchieveCheck.Add("ACHIEVEMENT_ID_5", delegate() { return UserData.GetTournamentWinCharacter() >= 5 ? true : false; });
        AchieveCheck.Add("ACHIEVEMENT_ID_6", delegate() { return UserData.GetTournamentWinCharacter() >= 10 ? true : false; });
        AchieveCheck.Add("ACHIEVEMENT_ID_7", delegate() { return UserData.GetSurvivalWinCharacter() >= 1 ? true : false; });
        AchieveCheck.Add("ACHIEVEMENT_ID_8", delegate() { return UserData.GetSurvivalWinCharacter() >= 5 ? true : false; });
        AchieveCheck.Add("ACHIEVEMENT_ID_9", delegate() { return UserData.GetSurvivalWinCharacter() >= 10 ? true : false; });
    }

    /// <summary>
    /// Skips achievements that GooglePlayManager already reports as unlocked. One it returns null
    /// for is still checked, and it is unlocked when its condition holds.
    /// </summary>
    public void CheckAchievement()
    {
        foreach (KeyValuePair<string, AchieveDel> a in AchieveCheck)
        {
            GPAchievement ga = SA_Singleton<GooglePlayManager>.instance.GetAchievement(a.Key);
            if (ga != null && ga.state == GPAchievementState.STATE_UNLOCKED)
            {
                continue;
            }
            if (a.Value() == false)
            {
                continue;
            }
            SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(a.Key);
        }
    }

    /// <summary>
    /// Returns null when no stage exists for the selected league and stage.
    /// </summary>
    public CArcadeStage GetCurrentArcadeStage()
    {
        int league = SelectedArcadeLeague;
        int stage = SelectedArcadeStage;
        int key = league * 1000 + stage;
        if (GameData.ArcadeStage.ContainsKey(key) == false)
        {
            return null;
        }
        else
        {
            return GameData.ArcadeStage[key];
        }
    }
    /// <summary>
    /// Resets match options to defaults; row 0 of PlayerEnable is left unchanged.
    /// </summary>
    public void InitPlayer()
    {
        CPlayerSetting.Instance.GameTimeMinute = 2;
        CPlayerSetting.Instance.PlayerEnable[1, 0] = true;
        CPlayerSetting.Instance.PlayerEnable[1, 1] = true;
        CPlayerSetting.Instance.ButtonEnable[0] = true;
        CPlayerSetting.Instance.ButtonEnable[1] = true;
        CPlayerSetting.Instance.ButtonEnable[2] = true;
        CPlayerSetting.Instance.MPIncreaseType[0] = 0;
        CPlayerSetting.Instance.MPIncreaseType[1] = 0;
    }

    public bool ProcessSurvival(int scoreA, int scoreB, int survivalBall)
    {
        string name = CPlayerSetting.Instance.SelectedCharacter[0];
        UserData.AddSurvivalPlay(name, scoreA, scoreB, survivalBall);
        // The reward is RewardGold at scoreA clamped into the array: with five entries, a score of
        // 7 gives the last one. It is added to Gold at once. When scoreA reaches
        // SurvivalNations.Count, 5 is added to the leaderboards, and an empty list makes every run
        // qualify.
        int rewardIndex = Mathf.Clamp(scoreA, 0, CSurvival.RewardGold.Length - 1);
        SurvivalReward = CSurvival.RewardGold[rewardIndex];
        SurvivalRound = scoreA;
        CPlayerSetting.Instance.UserData.Gold += SurvivalReward;
        if (CPlayerSetting.Instance.SurvivalNations.Count <= scoreA)
        {
            this.reportGameCenterScore(name.ToUpper(), 5);
        }

        UserData.UnlockChacracter(name);
        UserData.UnlockGameMode();
        this.CheckAchievement();
        CPlayerSetting.Instance.Save();

        return true;
    }

    public bool ProcessTounament(int scoreA, int scoreB, bool isSuddenDeath, bool isHumanTeam)
    {
        List<TournamentTeam> teams = CPlayerSetting.Instance.UserData.TournamentTeams;
        
        int round = CPlayerSetting.Instance.UserData.TournamentRound;

        string name = CPlayerSetting.Instance.SelectedCharacter[0];

        //여기는 진출한 팀만 있다.

        List<TournamentTeam> encounter = new List<TournamentTeam>();
        // Teams whose Win equals round-1 are still in, since each round adds one win to every
        // match winner. Round 1 takes the teams with 0 wins.
        for (int i = 0; i < teams.Count; i++)
        {
            if (teams[i].Win == round - 1)
            {
                encounter.Add(teams[i]);
            }
        }

        int[] score = new int[2];

        // Pairs run 0 against 1, 2 against 3 and so on, and an odd last team gets no match. Only
        // the first team of a pair is compared with the player's selection, and that pair takes
        // the real scores.
        for (int i = 0; i < encounter.Count - 1; i += 2)
        {
            if (encounter[i].Code == CPlayerSetting.Instance.SelectedCharacter[0])
            {
                score[0] = scoreA;
                score[1] = scoreB;
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so each side gets 0 to 5. A tie
                // goes to the first team by adding 1.
                score[0] = Random.Range(0, 6);
                score[1] = Random.Range(0, 6);
                if (score[0] == score[1])
                {
                    score[0]++;
                }
            }

            // Both teams store the same pair, the first team's score first, in slot 2*(round-1)
            // and the next one. Round 2 writes slots 2 and 3.
            encounter[i].Score[2 * (round - 1)] = score[0];
            encounter[i].Score[2 * (round - 1) + 1] = score[1];

            encounter[i + 1].Score[2 * (round - 1)] = score[0];
            encounter[i + 1].Score[2 * (round - 1) + 1] = score[1];

            bool home = score[0] > score[1] ? true : false;

            encounter[i].Win += home ? 1 : 0;
            encounter[i + 1].Win += home ? 0 : 1;
        }

        if (isHumanTeam)
        {
            if (MAX_TOURNAMENT_ROUND == CPlayerSetting.Instance.UserData.TournamentRound)  //championship
            {
                // At the last round the championship pays TournamentReward at teams[0].Win and
                // reports 3 to the leaderboards.
                int b = CPlayerSetting.Instance.TournamentReward[teams[0].Win];
                CPlayerSetting.Instance.UserData.Gold += b;
                CPlayerSetting.Instance.Save();
                this.reportGameCenterScore(name.ToUpper(), 3);
            }

            UserData.AddTournamentPlay(name, scoreA, scoreB, isSuddenDeath, round);
            UserData.UnlockGameMode();
            UserData.UnlockChacracter(name);
            this.CheckAchievement();
            CPlayerSetting.Instance.Save();
        }

        // The round advances on every call, whether or not the human team played.
        CPlayerSetting.Instance.UserData.TournamentRound++;
        return true;
    }

    /// <summary>
    /// True only in arcade mode at league 1, stages 1 to 4.
    /// </summary>
    public bool IsTutorial()
    {
        if (CPlayerSetting.Instance.Mode != GameMode.ArcadeMode)
        {
            return false;
        }
        CArcadeStage cs = this.GetCurrentArcadeStage();
        if (cs.league == 1 && cs.stageNo <= 4)
        {
            return true;
        }
        return false;
    }
}
