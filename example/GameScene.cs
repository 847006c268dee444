// The host's part: the match scene, with the pitch, both teams, the ball, the cameras and the match UI.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The layer the keepers' JumpBox sits on; shot prediction casts against it.</summary>
	const int JumpBoxLayer = 8;

	/// <summary>
	/// Builds on Player's kinematic base. It adds a solid body box 2 high, the capture and drop
	/// effects, a trigger JumpBox child and a hand-height CatchCollider child.
	/// </summary>
	static CGoalKeeper Keeper(CSoccerTeam team, string name, float x, GameObject templates)
	{
		GameObject go = Player(name, x);
		BoxCollider body = go.AddComponent<BoxCollider>();
		body.center = new Vector3(0, 1, 0);
		body.size = new Vector3(1, 2, 0.6f);
		CGoalKeeper keeper = go.AddComponent<CGoalKeeper>();
		// The effect objects are placed under the templates root, which is inactive, so they are
		// built without running where they stand.
		keeper.FxKeeperCapture = Obj(name + "Capture", templates).AddComponent<CParticleObject>();
		keeper.FxKeeperDrop = Obj(name + "Drop", templates).AddComponent<CParticleObject>();
		// The chained assignment gives both effects a duration of 1 second.
		keeper.FxKeeperCapture.Duration = keeper.FxKeeperDrop.Duration = 1f;
		keeper.CatchRange = 1f;

		// JumpBox is a trigger 8 wide, 3 high and 1 deep, centred 1.5 up. Its layer must equal
		// JumpBoxLayer for shot prediction's casts to meet it.
		GameObject jumpBox = Obj("JumpBox", go);
		jumpBox.layer = JumpBoxLayer;
		BoxCollider box = jumpBox.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0, 1.5f, 0);
		box.size = new Vector3(8, 3, 1);

		GameObject hands = Obj("CatchCollider", go);
		hands.transform.localPosition = new Vector3(0, 1, 0.5f);
		hands.AddComponent<SphereCollider>().isTrigger = true;
		// CatchCollider starts switched off, 0.5 in front of the keeper at height 1.
		hands.SetActive(false);
		return keeper;
	}

	/// <summary>
	/// Every player stands on the x axis at ground level. Its Rigidbody is kinematic, so physics
	/// does not move it.
	/// </summary>
	static GameObject Player(string name, float x)
	{
		GameObject go = Obj(name);
		go.transform.position = new Vector3(x, 0, 0);
		go.AddComponent<Animator>();
		go.AddComponent<Rigidbody>().isKinematic = true;
		return go;
	}

	/// <summary>
	/// side is -1 or +1. The field player stands at side*10 and the keeper at side*22. For example,
	/// side -1 puts them at -10 and -22, on the GoalPostA half at -25. Players holds the keeper at
	/// index 0 and the field player at index 1, which CGameUI's human() relies on.
	/// </summary>
	static CSoccerTeam Team(string name, CSoccerTeam.SoccerColor color, float side, GameObject templates, bool human)
	{
		CSoccerTeam team = Obj(name).AddComponent<CSoccerTeam>();
		team.TeamColor = color;
		string tag = color.ToString();
		CFieldPlayer field = Player("Player" + tag, side * 10).AddComponent<CFieldPlayer>();
		field.IsHuman = human;
		team.Players = new CPlayerBase[] { Keeper(team, "Keeper" + tag, side * 22, templates), field };
		return team;
	}

	/// <summary>
	/// The managers, UI root and templates come first because later objects are parented under
	/// them.
	/// </summary>
	static void GameScene()
	{
		Managers();
		GameObject ui = UIRoot();
		GameObject templates = Templates();

		Camera main = Obj("MainCamera").AddComponent<Camera>();
		NewCameraWork cameraWork = main.gameObject.AddComponent<NewCameraWork>();
		Camera jump = Obj("JumpCamera").AddComponent<Camera>();
		// The jump camera starts disabled. Both cameras go to CGameUI, which publishes them
		// through its static fields in Awake.
		jump.enabled = false;
		jump.gameObject.AddComponent<CJumpCamera>();

		Obj("FieldArea", Obj("Stadium")).transform.localScale = new Vector3(48, 1, 28);
		GameObject ground = Obj("Ground");
		// Two trigger goal boxes are placed at x = -25 and x = 25. Each is 3 high and centred at
		// 1.5, so it rises from the ground, and spans 7.5 along z.
		foreach (var (post, x) in new[] { ("GoalPostA", -25f), ("GoalPostB", 25f) })
		{
			GameObject goalBox = Obj("GoalBox", Obj(post, ground));
			goalBox.transform.position = new Vector3(x, 1.5f, 0);
			goalBox.transform.localScale = new Vector3(2, 3, 7.5f);
			goalBox.AddComponent<BoxCollider>().isTrigger = true;
		}

		// Team A is the human side and is listed first. The pitch and the UI both read it as index
		// 0.
		CSoccerTeam teamA = Team("TeamA", CSoccerTeam.SoccerColor.A, -1, templates, true);
		CSoccerTeam teamB = Team("TeamB", CSoccerTeam.SoccerColor.B, 1, templates, false);

		GameObject ball = Obj("Ball");
		ball.transform.position = new Vector3(0, 0.2f, 0);
		// The ball's centre starts at its own radius of 0.2, so it rests on the ground.
		ball.AddComponent<Rigidbody>().drag = 0.2f;
		ball.AddComponent<SphereCollider>().radius = 0.2f;
		ball.AddComponent<CSoccerBall>();

		CGameUI game = Obj("GameUI", ui).AddComponent<CGameUI>();
		game.MainView = main;
		game.JumpView = jump;
		game.NameA = Label(ui, "NameA");
		game.FlagA = Sprite(game.NameA.gameObject, "Flag");
		game.NameB = Label(ui, "NameB");
		game.FlagB = Sprite(game.NameB.gameObject, "Flag");
		game.ScoreLabel = Label(ui, "ScoreLabel");
		game.TimeLabel = Label(ui, "TimeLabel");
		game.MessageLabel = Label(ui, "MessageLabel");
		game.BallLabel = Label(ui, "BallLabel");
		// Each button calls a CGameUI handler, and those handlers do nothing unless pitch.GameOn
		// is set.
		game.ShootButton = Button(ui, "ShootButton", game.OnClickShoot, "Shoot");
		game.AttackButton = Button(ui, "AttackButton", game.OnClickAttack, "Attack");
		game.JumpButton = Button(ui, "JumpButton", game.OnClickJump, "Jump");

		GameObject panel = Obj("RewardPanel", ui);
		CReward reward = panel.AddComponent<CReward>();
		GameObject view = Obj("ItemView", panel);
		reward.scrollView = view.AddComponent<UIScrollView>();
		reward.itemGrid = Obj("ItemGrid", view);
		reward.itemGrid.AddComponent<UIGrid>().vertical = true;
		GameObject item = Obj("RewardItem", templates);
		foreach (string label in new[] { "Name", "Gold", "Gem" }) Label(item, label);
		reward.itemRewardPrefab = item;
		reward.TotalGold = Label(panel, "TotalGold");
		reward.TotalGem = Label(panel, "TotalGem");
		reward.CloseButton = Button(panel, "CloseButton", reward.OnClickClose, "Close");
		reward.ShowAdsButton = Button(panel, "ShowAdsButton", reward.OnClickShowAds, "Watch an ad +100");
		reward.ItemClip = new AudioClip { name = "Item" };
		// The reward panel starts hidden. CGameUI.endMatch shows it when the match ends.
		panel.SetActive(false);
		game.Reward = reward;

		Camera uiCamera = Obj("UICamera", ui).AddComponent<Camera>();
		uiCamera.orthographic = true;
		// The "YOU" tag follows team A's field player, the human one, 2.5 above it.
		CNGUIObject nameTag = Label(uiCamera.gameObject, "NameTag", "YOU").gameObject.AddComponent<CNGUIObject>();
		nameTag.Target = teamA.Players[1];
		nameTag.offset = new Vector3(0, 2.5f, 0);

		GameObject ballCamera = Obj("BallCamera");
		ballCamera.transform.position = new Vector3(0, 20, -8);
		ballCamera.AddComponent<Camera>().gameObject.AddComponent<CBallCamera>().Target = ball.transform;
		GameObject goalCamera = Obj("GoalCamera");
		goalCamera.transform.position = new Vector3(30, 3, 0);
		goalCamera.AddComponent<Camera>().gameObject.AddComponent<CGoalCamera>().target = ball.transform;

		Obj("HUDFPS").AddComponent<GUIText>().gameObject.AddComponent<HUDFPS>();
		Obj("TestShoot").AddComponent<TestShoot>();

		// The order of _team must stay A then B, because CGameUI reads scores and players as
		// _team[0] and _team[1].
		CSoccerPitch pitch = Obj("Pitch").AddComponent<CSoccerPitch>();
		pitch.RegionX = 12;
		pitch.RegionZ = 7;
		pitch._team = new[] { teamA, teamB };
		pitch.GameUI = game;
		pitch.MainCamera = cameraWork;
	}
}
