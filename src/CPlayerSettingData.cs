/*
 * Plain data classes for the settings tables: stat blocks, costumes, characters, stages, weapons
 * and store items. CPlayerSetting's loaders or the saved user record fill most of them.
 * CUserCharacter also spends gold on stat upgrades through the CPlayerSetting singleton and checks
 * its own upgrade progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class CStatDefine {
	public const int MAX_STAT = 8;
	public const int MAX_UPGRADE = 10;

	public const float MAX_STAT_VALUE = 10;
}

public class CStatInfo {
	public int[] values = new int[CStatDefine.MAX_STAT];

	/// <summary>
	/// Every stat starts at 1, the base level. GetUpgradePrice counts from that level, and GetStat
	/// returns it for unowned characters.
	/// </summary>
	public CStatInfo() {
		for(int i=0; i<CStatDefine.MAX_STAT; i++) {
			values[i] = 1;
		}
	}

	/// <summary>
	/// Each value is followed by a comma and a space, the last one included.
	/// </summary>
	public override string ToString ()
	{
		string str = "[StatInfo] ";
		foreach(int v in values) {
			str += v + ", ";
		}
		return str;
	}

	/// <summary>
	/// Adds element by element into a new block, so 1 and 3 give 4. The sum is not capped at
	/// MAX_STAT_VALUE.
	/// </summary>
	public static CStatInfo operator + (CStatInfo s1, CStatInfo s2) {
		CStatInfo statInfo = new CStatInfo ();
		for (int i = 0; i < CStatDefine.MAX_STAT; i++) {
			statInfo.values[i] = s1.values[i] + s2.values[i];
		}
		return statInfo;
	}
}

public class CCostume {
	public string id;
	public string name;
	public CostumeType type;
	public string file;
	public int level;
	public int gem;
	public int gold;
	public CStatInfo statInfo;
	public string code;

	/// <summary>
	/// The larger of gem and gold, so gem 0 and gold 300 give 300.
	/// </summary>
	public int price  {
		get {
			return gem > gold ? gem : gold;
		}
	}
}

public class CCharacter {
	public int no;
	public string code;
	public string fullname;
	public bool enable;
	public int gem;
	public int gold;

	public string weapon;
	public float weight;
	public float scale;

	public string head;
	public string body;
	public string foot;
	public string glove;

	public int[] maxStat = new int[CStatDefine.MAX_STAT];

	/// <summary>
	/// The same larger-of rule as CCostume.price.
	/// </summary>
	public int Price {
		get {
			return gem > gold ? gem : gold;
		}
	}
}

public class CUserCharacter {
	public string name;
	public string Head;
	public string Glove;
	public string Body;
	public string Foot;

	public bool showUnlock = false;

	// for shoot off start
	public int TotalWin = 0;
	public int TotalLose = 0;
	public int SurvivalRank = 0;
	public int TournamentRank = 0;
	public bool League1RewardGet = false;
	public bool League2RewardGet = false;
	public bool League3RewardGet = false;

	// for shoot off end


	public enum UpgradeResultType {
		Ok,
		NotEnough,
		MaxUpgrade
	}

	public CStatInfo upgrade = new CStatInfo ();

	public CUserCharacter() {
	}
	
	public CUserCharacter(string name) {
		this.name = name;
	}

	/// <summary>
	/// Checks the cap, looks up the price, checks the balance, then raises the level and takes the
	/// gold. A stat at 3 costs UpgradePrice[2] = 50 and needs Gold of at least 50. Achievements are
	/// checked afterwards, but nothing is saved here.
	/// </summary>
	public UpgradeResultType UpgradeStat(STAT_TYPE type) {
		int index = (int)type;
		if (CStatDefine.MAX_UPGRADE <= upgrade.values[index]) {
			return UpgradeResultType.MaxUpgrade;
		}
		int price = CPlayerSetting.Instance.GetUpgradePrice (type, upgrade.values[index]);
		if (CPlayerSetting.Instance.UserData.Gold < price) {
			return UpgradeResultType.NotEnough;
		}
		upgrade.values[index]++;
		CPlayerSetting.Instance.UserData.Gold -= price;

		CPlayerSetting.Instance.CheckAchievement();	

		return UpgradeResultType.Ok;
	}

	/// <summary>
	/// Full means every stat is at or above the character's maxStat from the Nation file; an
	/// unknown character is never full.
	/// </summary>
	public bool IsFullUpgrade() {
		CCharacter character = CPlayerSetting.FindCharacter (this.name);
		if (null == character) {
			return false;
		}
		for (int i = 0; i < CStatDefine.MAX_STAT; i++) {
			if (upgrade.values[i] < character.maxStat[i]) {
				return false;
			}
		}
		return true;
	}
}

public class CArcadeNation {
	public string nation;
	public int stageNo;
	public int scoreA;
	public int scoreB;
	public int star;

	public CArcadeNation() {
		
	}
	public CArcadeNation(string nation1, int stageNo1, int score1, int score2, int star1) {
		nation = nation1;
		stageNo = stageNo1;
		scoreA = score1;
		scoreB = score2;
		star = star1;
	}
}

public class CStage {
	public int no;
	public int stageNo;
	public int league;
	public string nation;
	public CStatInfo statInfo;
	public int gold;
}

public class CArcadeStage {
	public int no;
	public bool keeperB;
	public bool playerB;
		public int stageNo;
	public int league;
	public string nation;
	public CStatInfo statInfo;
	public int gold;
}

public class CQuickLevel {
	public string name;
	public int level;
	public int gold;
	public CStatInfo statInfo;
}

public class CWeaponInfo {
	public int no;
	public int level;
	public int bulletCount;
	public float bulletlife;
	public float bulletSpeed;
	public float bulletScaleTime;
	public float bulletStunForce;
	public float bulletStunRange;
}

public class CCostumeData {
	public List<CCostume> HeadItems = new List<CCostume>();
	public List<CCostume> BodyItems = new List<CCostume>();
	public List<CCostume> GloveItems = new List<CCostume>();
	public List<CCostume> FootItems = new List<CCostume>();
	/// <summary>
	/// Indexed by (int)CostumeType and mapping id to costume; the slots stay null until loadCostume
	/// creates them.
	/// </summary>
	public Dictionary<string, CCostume>[] Costumes = new Dictionary<string, CCostume>[4];
}

public class CStoreItem {
	public string id;
	public string name;
	public int no;
	public float price;
	public StoreCategory category;
	public int reward;
	public int bonus;
	public string localPrice;
	public string code;
	public string type;
}

public class CGameData {
	public const int TOTAL_LEAGUE = 3;
	
	public List<CCharacter> Characters = new List<CCharacter> ();
	
	/// <summary>
	/// Cost per level step, set by loadGameData and read by GetUpgradePrice at index level-1.
	/// </summary>
	public int[] UpgradePrice = new int[9];
	
	/// <summary>
	/// Keyed by league*1000 + stageNo.
	/// </summary>
	public Dictionary<int, CArcadeStage> ArcadeStage = new Dictionary<int, CArcadeStage>();
	
	public List<CStage> Stage = new List<CStage>();
	
	public List<CQuickLevel> QuickLevel = new List<CQuickLevel>();
	
	/// <summary>
	/// Stage count per league at index league-1, used to detect a league's last stage.
	/// </summary>
	public int[] LeageStageCount = new int[TOTAL_LEAGUE];
	
	public List<CWeaponInfo> Weapons = new List<CWeaponInfo>();
	
	public List<CStoreItem> StoreItems = new List<CStoreItem>();
}

/// <summary>
/// MAX_COUNT is 6, the same as the second dimension of CPlayerSetting.Statics.
/// </summary>
public class CStatics {
	public const int SCORE = 0;
	public const int SHOOT = 1;
	public const int ATTACK = 2;
	public const int TACKLE = 3;
	public const int JUMP = 4;
	public const int DASH = 5;
	public const int MAX_COUNT = 6;
}
