/// <summary>
/// Values 0 to 3 index CStart.SelectButton and ModePrice. ArcadeMode is the free one.
/// </summary>
public enum GameMode {
	ArcadeMode = 0,
	Tournament,
	SurvivalMode,
	QuickMode,
}

/// <summary>
/// SortStoreItems orders by this value.
/// </summary>
public enum StoreCategory {
	Gold,
	Gem,
	Character,
}

/// <summary>
/// Values 0 to 3 index CCostumeData.Costumes; the names are part of saved costume ids.
/// </summary>
public enum CostumeType {
	HEAD_ITEM,
	BODY_ITEM,
	GLOVE_ITEM,
	FOOT_ITEM,
}

/// <summary>
/// The eight stats, in the order of CStatInfo.values and the Nation.csv columns.
/// </summary>
public enum STAT_TYPE {
	SPEED,
	SHOOT,
	DRIBBLE,
	TACKLE,
	JUMP,
	ATTACK,
	INTERRUPT,
	STAMINA,
}

public enum CArcadeClearType {
	NONE,
	STAGE,
	LEAGUE,
	ALL_LEAGE,
}

public enum CPlayerRole {
	goal_keeper,
	single,
}

/// <summary>
/// Values 0 to 5 index CBody's parts.
/// </summary>
public enum PlayerPart {
	BODY_PART,
	HEAD_PART,
	LEFT_HAND_PART,
	RIGHT_HAND_PART,
	LEFT_SHOE_PART,
	RIGHT_SHOE_PART,
}

public enum CGameState {
	GAME_READY,
}

public enum BallControl {
	None,
	Dribble,
	Catch,
}

/// <summary>
/// What NeedCatchBall answers: no catch, a side step (1) or a dive (2).
/// </summary>
public enum enIsCatch {
	JUMP_NO = 0,
	JUMP_WALK = 1,
	JUMP_JUMP = 2,
}
