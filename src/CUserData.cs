using System.Collections.Generic;

/// <summary>
/// One character's records.
/// </summary>
public class CCharacterPlayInfo {
	public int Win;
	public int Lose;
	/// <summary>
	/// Arcade leagues cleared, 0 to 3.
	/// </summary>
	public int ArcadeLeage;
	/// <summary>
	/// Arcade stages cleared in each league.
	/// </summary>
	public int[] ArcadeStage = new int[CGameData.TOTAL_LEAGUE];
	public int TournamentWin;
	public int SurvivalWin;
	public int SurvivalBestRound;
}

/// <summary>
/// The saved profile. Gold and Gem are properties, so the serializer skips them; Save copies
/// them into tempGold and tempGem, which travel in the JSON.
/// </summary>
public class CUserData {
	public int Gold { get; set; }
	public int Gem { get; set; }
	public int tempGold;
	public int tempGem;

	public float MusicVolume;
	public float SoundVolume;
	public string Langugae;

	public bool ArcadeUnlock;
	public bool TournamentUnlock;
	public bool SurvivalUnlock;
	public bool QuickUnlock;

	public bool PostFacebook;
	public bool GooglePlayAutoLogin;
	public bool TutorialFinish;
	public int TutorialRewardCount;
	public bool ShowUpgradeTip;
	public int RateCount;

	public string SelectedUserCharacter;
	public List<CUserCharacter> UserCharacter;
	public List<string> Costumes;
	public List<TournamentTeam> TournamentTeams;
	public int TournamentRound;
	public Dictionary<string, CCharacterPlayInfo> PlayInfo;

	public CUserData() {
		Clear();
	}

	/// <summary>
	/// A fresh profile: no money, only arcade open, and four tutorial rewards, one for each
	/// tutorial stage that IsTutorial counts.
	/// </summary>
	public void Clear() {
		Gold = Gem = tempGold = tempGem = 0;
		MusicVolume = SoundVolume = 1f;
		Langugae = string.Empty;
		ArcadeUnlock = true;
		TournamentUnlock = SurvivalUnlock = QuickUnlock = false;
		PostFacebook = GooglePlayAutoLogin = TutorialFinish = ShowUpgradeTip = false;
		TutorialRewardCount = 4;
		RateCount = 0;
		SelectedUserCharacter = string.Empty;
		UserCharacter = new List<CUserCharacter>();
		Costumes = new List<string>();
		TournamentTeams = new List<TournamentTeam>();
		TournamentRound = 1;
		PlayInfo = new Dictionary<string, CCharacterPlayInfo>();
	}

	public CCharacterPlayInfo GetPlayInfo(string name) {
		CCharacterPlayInfo info;
		if (!PlayInfo.TryGetValue(name, out info)) {
			info = new CCharacterPlayInfo();
			PlayInfo.Add(name, info);
		}
		return info;
	}

	private void addResult(CCharacterPlayInfo info, int scoreA, int scoreB) {
		// A tie counts as neither.
		info.Win += scoreA > scoreB ? 1 : 0;
		info.Lose += scoreA < scoreB ? 1 : 0;
	}

	/// <summary>
	/// A clear raises the league's cleared stage count to the stage played; a league clear also
	/// raises the cleared league count.
	/// </summary>
	public void AddArcadePlay(string name, int scoreA, int scoreB, bool isSuddenDeath, CArcadeClearType clearType, int league, int stageNo) {
		CCharacterPlayInfo info = GetPlayInfo(name);
		addResult(info, scoreA, scoreB);
		if (clearType == CArcadeClearType.NONE) {
			return;
		}
		if (info.ArcadeStage[league - 1] < stageNo) {
			info.ArcadeStage[league - 1] = stageNo;
		}
		if ((clearType == CArcadeClearType.LEAGUE || clearType == CArcadeClearType.ALL_LEAGE) && info.ArcadeLeage < league) {
			info.ArcadeLeage = league;
		}
	}

	/// <summary>
	/// A win in the last round is a championship.
	/// </summary>
	public void AddTournamentPlay(string name, int scoreA, int scoreB, bool isSuddenDeath, int round) {
		CCharacterPlayInfo info = GetPlayInfo(name);
		addResult(info, scoreA, scoreB);
		if (scoreA > scoreB && round == CPlayerSetting.MAX_TOURNAMENT_ROUND) {
			info.TournamentWin++;
		}
	}

	/// <summary>
	/// scoreA is the number of nations beaten; beating them all wins the run.
	/// </summary>
	public void AddSurvivalPlay(string name, int scoreA, int scoreB, int survivalBall) {
		CCharacterPlayInfo info = GetPlayInfo(name);
		if (info.SurvivalBestRound < scoreA) {
			info.SurvivalBestRound = scoreA;
		}
		if (CPlayerSetting.Instance.SurvivalNations.Count <= scoreA) {
			info.SurvivalWin++;
		}
	}

	public int GetTournamentWinCount(string name) {
		return GetPlayInfo(name).TournamentWin;
	}

	public int GetSurvivalWinCount(string name) {
		return GetPlayInfo(name).SurvivalWin;
	}

	public int GetSurvivalBestRound(string name) {
		return GetPlayInfo(name).SurvivalBestRound;
	}

	private int countCharacters(System.Predicate<CCharacterPlayInfo> match) {
		int n = 0;
		foreach (CCharacterPlayInfo info in PlayInfo.Values) {
			n += match(info) ? 1 : 0;
		}
		return n;
	}

	public int GetTournamentWinCharacter() {
		return countCharacters(info => 0 < info.TournamentWin);
	}

	public int GetSurvivalWinCharacter() {
		return countCharacters(info => 0 < info.SurvivalWin);
	}

	public int GetMaxUpgradeCount() {
		int n = 0;
		foreach (CUserCharacter u in UserCharacter) {
			n += u.IsFullUpgrade() ? 1 : 0;
		}
		return n;
	}

	/// <summary>
	/// Quick opens when the tutorial is finished, Tournament with one arcade league cleared and
	/// Survival with two.
	/// </summary>
	public void UnlockGameMode() {
		int leagues = 0;
		foreach (CCharacterPlayInfo info in PlayInfo.Values) {
			if (leagues < info.ArcadeLeage) {
				leagues = info.ArcadeLeage;
			}
		}
		QuickUnlock |= TutorialFinish;
		TournamentUnlock |= 1 <= leagues;
		SurvivalUnlock |= 2 <= leagues;
	}

	/// <summary>
	/// Grants each character whose condition holds, as CCommonScene.OnClickBuyCharacter states it:
	/// the character at index n below 4 needs n characters with every arcade league cleared, the
	/// others n characters with a survival win.
	/// </summary>
	public void UnlockChacracter(string name) {
		int arcadeClear = countCharacters(info => CGameData.TOTAL_LEAGUE <= info.ArcadeLeage);
		int survivalWin = GetSurvivalWinCharacter();

		List<CCharacter> characters = CPlayerSetting.Instance.GameData.Characters;
		for (int idx = 0; idx < characters.Count; idx++) {
			int have = idx < 4 ? arcadeClear : survivalWin;
			if (idx <= have && CPlayerSetting.FindUserCharacter(characters[idx].code) == null) {
				CPlayerSetting.Instance.BuyCharacter(characters[idx].code, true);
			}
		}
	}
}
