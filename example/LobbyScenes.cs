// The host's part: the lobby scenes after StartScene, each with what its script finds or reads.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The names come in the enum's declaration order. The stat loops below read indices 0 to 7, so
	/// STAT_TYPE needs at least eight names.
	/// </summary>
	static readonly string[] statNames = System.Enum.GetNames(typeof(STAT_TYPE));

	/// <summary>The UI every CCommonScene looks up: the money labels and the refill and home buttons.</summary>
	static GameObject CommonUI()
	{
		// Button skips the delegate when onClick is null, so the refill and home buttons carry
		// only their names and labels.
		Managers();
		GameObject ui = UIRoot();
		Label(ui, "GoldLabel");
		Label(ui, "GemLabel");
		Button(ui, "RefillGold", null, "+");
		Button(ui, "RefillGem", null, "+");
		Button(ui, "HomeButton", null, "Home");
		return ui;
	}

	/// <summary>The preview of one character: its mesh with the parts CBody dresses, flag and name.</summary>
	static void Preview(CCommonScene scene, GameObject ui)
	{
		// Each part that CBody dresses is a child named after that part. Only Body gets a
		// SkinnedMeshRenderer. The scene's arrays each hold this single preview.
		GameObject go = Obj("Player", ui);
		go.AddComponent<Animator>();
		CBody body = go.AddComponent<CBody>();
		body.Head = Obj("Head", go).transform;
		body.Body = Obj("Body", go).transform;
		body.Body.gameObject.AddComponent<SkinnedMeshRenderer>();
		body.LeftHand = Obj("LeftHand", go).transform;
		body.RightHand = Obj("RightHand", go).transform;
		body.LeftShoe = Obj("LeftShoe", go).transform;
		body.RightShoe = Obj("RightShoe", go).transform;
		scene.Player = new CPlayerMesh[] { go.AddComponent<CPlayerMesh>() };
		scene.PlayerFlag = new UISprite[] { Sprite(ui, "PlayerFlag") };
		scene.PlayerFullName = new UILabel[] { Label(ui, "PlayerFullName") };
		scene.FxBuyCharacter = Obj("FxBuyCharacter", ui).AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// A CDialog under the given templates with a single OK button and Face, Name and Reason
	/// children.
	/// </summary>
	static GameObject NewCharacterDialog(GameObject templates)
	{
		CDialog dialog = Dialog<CDialog>(templates, "NewCharacterDialog", "OkButton");
		Sprite(dialog.gameObject, "Face");
		Label(dialog.gameObject, "Name");
		Label(dialog.gameObject, "Reason");
		return dialog.gameObject;
	}

	static GameObject RewardPanel(GameObject templates)
	{
		GameObject go = Dialog<CDialog>(templates, "RewardPanel", "OkButton").gameObject;
		// The three trophy sprites, trophy1 to trophy3, start hidden. The Round label sits under
		// the Medal sprite, not directly on the panel.
		for (int i = 1; i <= 3; i++) Sprite(go, "Trophy" + i, "trophy" + i).gameObject.SetActive(false);
		Label(Sprite(go, "Medal", "medal").gameObject, "Round");
		Label(go, "Label");
		Label(go, "Gold");
		return go;
	}

	/// <summary>A flag, face and name card, as the survival and store slots show a nation.</summary>
	static GameObject NationCard(GameObject parent, string name, string faceParent)
	{
		GameObject go = Obj(name, parent);
		// When faceParent is null, Face and Label sit on the card itself. Otherwise they sit under
		// a child of that name, as survival passes "Back". The Flag sprite is always a child of
		// Label.
		GameObject back = faceParent == null ? go : Obj(faceParent, go);
		Sprite(back, "Face");
		Sprite(Label(back, "Label").gameObject, "Flag");
		return go;
	}

	static void CharacterScene()
	{
		GameObject ui = CommonUI();
		GameObject templates = Templates();
		CharacterSelect scene = Obj("CharacterSelect").AddComponent<CharacterSelect>();
		scene.Speed = 30f;
		Preview(scene, ui);

		GameObject slots = Obj("PlayerSlots", ui);
		// The centring component goes on the slot container, and PlayerSlot points at the grid
		// inside it.
		scene.CenterOn = slots.AddComponent<UICenterOnChild>();
		scene.PlayerSlotGrid = Obj("PlayerSlotGrid", slots).AddComponent<UIGrid>();
		scene.PlayerSlot = scene.PlayerSlotGrid.transform;
		GameObject slot = NationCard(templates, "PlayerSlot", null);
		// Every slot shares toggle group 1, so only one is checked at a time. The click names
		// onClickToggleSlot as a string, so renaming that method breaks the link without a build
		// error.
		slot.AddComponent<UIToggle>().group = 1;
		slot.AddComponent<UIButton>().onClick.Add(new EventDelegate(scene, "onClickToggleSlot"));
		Sprite(slot, "Lock", "lock");
		Sprite(slot, "Back");
		Sprite(slot, "Check", "check");
		scene.PlayerSlotPrefab = slot;

		GameObject stat = Obj("PlayerStat", ui);
		// This builds eight cells, StatCell_1 to StatCell_8. Cell i shows statNames[i - 1] and has
		// a Bar child carrying the progress bar.
		for (int i = 1; i <= 8; i++)
		{
			GameObject bar = Obj("Bar", Label(stat, "StatCell_" + i, statNames[i - 1]).gameObject);
			bar.AddComponent<UIProgressBar>();
			bar.AddComponent<UIWidget>();
		}
		scene.PlayerStat = stat.transform;
		GameObject score = Obj("PlayerScore", ui);
		// Each score row is a child object holding its own "Label" child.
		foreach (string row in new[] { "Arcade", "Tournament", "Survival", "Score" }) Label(Obj(row, score), "Label");
		scene.PlayerScore = score.transform;

		scene.RoomButton = Button(ui, "RoomButton", scene.OnButtonRoom, "Room");
		scene.BuyButton = Button(ui, "BuyButton", scene.OnClickBuyCharacter, "Buy");
		scene.Lock = Sprite(ui, "Lock", "lock").gameObject;
		Button(ui, "NextButton", scene.OnClickNext, "Next");
		Button(ui, "BackButton", scene.OnClickBack, "Back");
		scene.NewCharacterDialog = NewCharacterDialog(templates);
		scene.UpgradeTip = Label(ui, "UpgradeTip", "Upgrade your player in the Room").gameObject;
		scene.UpgradeTip.SetActive(false);

		// OK and Cancel go to the dialog. The extra Store button calls onOkBuyCharacterStore on
		// the scene by name.
		CDialog unlock = Dialog<CDialog>(templates, "UnlockDialog", "OkButton", "CancelButton");
		Button(unlock.gameObject, "StoreButton", scene, "onOkBuyCharacterStore", "Store");
		Label(unlock.gameObject, "Price");
		Sprite(unlock.gameObject, "Face");
		scene.UnlockDlgPrefab = unlock.gameObject;
	}

	static void UpgradeScene()
	{
		GameObject ui = CommonUI();
		GameObject templates = Templates();
		CharacterUpgrade scene = Obj("CharacterUpgrade").AddComponent<CharacterUpgrade>();
		scene.Speed = 30f;
		Preview(scene, ui);

		string[] slots = { "Head", "Body", "Glove", "Foot" };
		// CostumeGrid is written by index here but not created here, so the scene must already
		// hold an array of at least four entries. Index 0 is Head, 1 is Body, 2 is Glove and 3 is
		// Foot.
		for (int i = 0; i < 4; i++)
		{
			GameObject view = Obj(slots[i] + "View", ui);
			view.AddComponent<UIScrollView>();
			scene.CostumeGrid[i] = Obj(slots[i] + "Grid", view).AddComponent<UIGrid>().transform;
		}
		GameObject item = Obj("CostumeItem", templates);
		item.AddComponent<UIButton>();
		Sprite(item, "Icon");
		Label(item, "Name");
		Label(item, "Level");
		GameObject back = Obj("Back", item);
		Label(back, "A");
		Label(back, "B");
		Sprite(item, "GrayBack");
		Sprite(item, "Lock", "lock");
		Sprite(item, "Check", "check");
		scene.CostumeItemPrefab = item;

		GameObject statGrid = Obj("StatGrid", ui);
		scene.StatGrid = statGrid.transform;
		// StatCell, unlike CostumeGrid, is created here with exactly the eight cells filled below.
		scene.StatCell = new GameObject[8];
		for (int i = 0; i < 8; i++)
		{
			// Cell names join the 1-based position and the stat name, such as "1_" followed by the
			// first STAT_TYPE name.
			GameObject cell = Obj((i + 1) + "_" + statNames[i], statGrid);
			GameObject bar = Obj("Progress", cell);
			bar.AddComponent<UISlider>();
			bar.AddComponent<UIWidget>();
			Label(cell, "Value");
			// cell is declared inside the loop body, so each lambda captures its own cell, and
			// each upgrade button passes the row it belongs to.
			GameObject button = Button(cell, "Button", () => scene.OnButtonUpgrade(cell), "");
			Label(button, "MaxLabel", "MAX");
			Sprite(button, "Icon", "gold");
			scene.StatCell[i] = cell;
		}

		GameObject detail = Obj("CostumeDetail", ui);
		CostumeItemDetail itemDetail = detail.AddComponent<CostumeItemDetail>();
		Sprite(detail, "Icon");
		Label(detail, "Name");
		Label(detail, "Level");
		GameObject price = Obj("Price", detail);
		Label(price, "Label");
		Sprite(price, "Gold", "gold");
		Sprite(price, "Gem", "gem");
		itemDetail.BuyButton = Button(detail, "BuyButton", scene.OnClickBuyCostume, "Buy");
		Button(detail, "CloseButton", scene.HideCostumeDetail, "Close");
		// The detail panel starts hidden. Its Close button calls HideCostumeDetail, and its Buy
		// button calls the scene's costume purchase.
		detail.SetActive(false);
		scene.CostumeDetail = detail;

		scene.CommentLabel = Label(ui, "CommentLabel");
		scene.CommentLabel.gameObject.AddComponent<UILocalize>();
		CCostumeProgress costumeProgress = Obj("CostumeProgress", ui).AddComponent<UIProgressBar>().gameObject.AddComponent<CCostumeProgress>();
		// The costume progress is given a range of 0.1 to 0.9.
		costumeProgress.MinValue = 0.1f;
		costumeProgress.MaxValue = 0.9f;
		scene.UpgradeTip = Label(ui, "UpgradeTip", "Tap + to raise a stat").gameObject;
		scene.UpgradeTip.SetActive(false);
		Button(ui, "BackButton", scene.OnClickBack, "Back");
	}

	/// <summary>The products the store's console lists: gem packs and the characters but the free one and "boy".</summary>
	static void StoreProducts()
	{
		// The product list is filled only once. A later visit finds Count above zero and returns,
		// so entries are never duplicated.
		var products = AndroidInAppPurchaseManager.instance.inventory.products;
		if (products.Count > 0) return;
		// Each tuple is gems, bonus and price in cents. The SKU number is Count + 1 before the
		// add, so the packs become id1 to id5. For example, (20, 0, 199) gives "id1_gem_20_0",
		// "US$1.99" and 1,990,000 micros, because a cent is 10,000 micros.
		foreach (var gem in new[] { (20, 0, 199), (33, 10, 299), (60, 20, 499), (130, 30, 999), (300, 50, 1999) })
			products.Add(new GoogleProductTemplate
			{
				SKU = "id" + (products.Count + 1) + "_gem_" + gem.Item1 + "_" + gem.Item2,
				title = "GEM " + gem.Item1,
				price = "US$" + (gem.Item3 / 100f).ToString("0.00"),
				priceAmountMicros = gem.Item3 * 10000L,
			});
		// The first character and any character with the code "boy" are skipped. Each remaining
		// character is listed at 0.99, which is 990,000 micros.
		foreach (CCharacter c in CPlayerSetting.Instance.GameData.Characters.Skip(1).Where(c => c.code != "boy"))
			products.Add(new GoogleProductTemplate { SKU = "id_chr_" + c.code + "_1", title = c.code.ToUpper(), price = "US$0.99", priceAmountMicros = 990000 });
	}

	static void StoreScene()
	{
		// The products are in place before any store object is built.
		StoreProducts();
		GameObject ui = CommonUI();
		GameObject templates = Templates();
		CStore scene = Obj("Store").AddComponent<CStore>();
		GameObject tabs = Obj("Tabs", ui);
		// The three tabs share toggle group 2, so one tab is selected at a time.
		scene.toggle = new[] { "GoldTab", "GemTab", "CharacterTab" }.Select(n => Obj(n, tabs).AddComponent<UIToggle>()).ToArray();
		foreach (UIToggle t in scene.toggle) t.group = 2;

		scene.GoldGrid = Obj("GoldGrid", ui).transform;
		scene.GemGrid = Obj("GemGrid", ui).transform;
		// This builds five items per kind, StoreGoldItem1 to StoreGoldItem5 and StoreGemItem1 to
		// StoreGemItem5. Each is a button without a callback, with a Price/Label, a label named
		// after its kind and a Bonus label.
		for (int i = 1; i <= 5; i++)
			foreach (var (grid, kind) in new[] { (scene.GoldGrid, "Gold"), (scene.GemGrid, "Gem") })
			{
				GameObject item = Button(grid.gameObject, "Store" + kind + "Item" + i, null);
				Label(Obj("Price", item), "Label");
				Label(item, kind);
				Label(item, "Bonus");
			}
		scene.CoinClip = new AudioClip { name = "Coin" };
		CDialog wait = Dialog<CDialog>(templates, "WaitDialog", "OkButton");
		Label(wait.gameObject, "CountDown");
		scene.WaitDlgPrefab = wait.gameObject;
		CDialog buy = Dialog<CDialog>(templates, "BuyDialog", "OkButton", "CancelButton");
		Label(buy.gameObject, "GemPrice");
		Label(buy.gameObject, "Price");
		scene.BuyDlgPrefab = buy.gameObject;
		scene.RestoreButton = Button(ui, "RestoreButton", scene.OnClickRestore, "Restore");

		scene.CharacterGrid = Obj("CharacterGrid", ui);
		scene.CharacterGrid.AddComponent<UIGrid>();
		// The character item is a template button without a callback. The scale effect and the
		// Lock sprite travel with every copy.
		GameObject character = Button(templates, "CharacterItem", null);
		character.AddComponent<UIButtonScale>();
		Sprite(Label(character, "Label").gameObject, "Flag");
		Sprite(Obj("Pattern", character), "Face");
		Label(Obj("Price", character), "Label");
		Sprite(character, "Lock", "lock");
		scene.CharacterPrefab = character;
		scene.NewCharacterDialog = NewCharacterDialog(templates);
		scene.SlotScrollBar = Obj("SlotScrollBar", ui).AddComponent<UIScrollBar>();
		Button(ui, "BackButton", scene.OnButtonPrev, "Back");
	}

	static void LeagueScene()
	{
		GameObject ui = CommonUI();
		CSelectLeague scene = Obj("SelectLeague").AddComponent<CSelectLeague>();
		GameObject buttons = Obj("Buttons", ui);
		// name is declared inside the loop, so each lambda passes its own value, "League1" to
		// "League3". Toggle group 3 keeps one league selected.
		for (int i = 1; i <= 3; i++)
		{
			string name = "League" + i;
			GameObject button = Button(buttons, name, () => scene.OnClickSelectLeague(name), "League " + i);
			button.AddComponent<UIToggle>().group = 3;
			Sprite(button, "Lock", "lock");
			Label(button, "Stage");
		}
		scene.Buttons = buttons.transform;
		Button(ui, "NextButton", scene.OnClickNext, "Next");
		Button(ui, "BackButton", scene.OnClickBack, "Back");
	}

	static void ArcadeScene()
	{
		GameObject ui = CommonUI();
		CArcadeScene scene = Obj("Arcade").AddComponent<CArcadeScene>();
		scene.StageLabel = Label(ui, "StageLabel");
		scene.OpponentFlag = Sprite(ui, "OpponentFlag");
		scene.OpponentLabel = Label(scene.OpponentFlag.gameObject, "Label");
		Button(ui, "NextButton", scene.OnClickNext, "Play");
		Button(ui, "BackButton", scene.OnClickBack, "Back");
	}

	static void QuickScene()
	{
		GameObject ui = CommonUI();
		GameObject templates = Templates();
		CQuickScene scene = Obj("Quick").AddComponent<CQuickScene>();
		scene.Grid = Obj("QuickGrid", ui).AddComponent<UIGrid>();
		GameObject item = Button(templates, "QuickItem", null);
		Label(item, "Name");
		Label(item, "Level");
		scene.ItemPrefab = item;
		Button(ui, "BackButton", scene.OnClickBack, "Back");
	}

	static void HelpScene()
	{
		CommonUI();
		Obj("Help").AddComponent<CCommonScene>();
	}

	static void SurvivalScene()
	{
		GameObject ui = CommonUI();
		GameObject templates = Templates();
		CSurvival scene = Obj("Survival").AddComponent<CSurvival>();
		// The player slot and the item prefab share the NationCard layout under a "Back" child.
		// Only the item adds a GoldLabel.
		scene.PlayerSlot = NationCard(ui, "PlayerSlot", "Back");
		scene.Grid = Obj("SurvivalGrid", ui).AddComponent<UIGrid>();
		scene.ItemPrefab = NationCard(templates, "SurvivalItem", "Back");
		Label(scene.ItemPrefab, "GoldLabel");
		scene.WinPrefab = Label(templates, "WinItem", "WIN").gameObject;
		// Button returns the GameObject, so the UIButton is fetched from it.
		scene.SpinButton = Button(ui, "SpinButton", scene.OnClickSpin, "Spin").GetComponent<UIButton>();
		scene.NextButton = Button(ui, "NextButton", scene.OnClickNext, "Play").GetComponent<UIButton>();
		scene.RecordLabel = Label(ui, "RecordLabel");
		scene.NationLabel = Label(ui, "NationLabel");
		scene.WinLabel = Label(ui, "WinLabel");
		scene.MedalScore = Label(ui, "MedalScore");
		scene.RewardPanelPrefab = RewardPanel(templates);
		Button(ui, "BackButton", scene.OnClickBack, "Back");
	}

	/// <summary>The bracket: each leaf's parent is its next round's node, up to the final.</summary>
	static GameObject BracketNode(GameObject parent, string name, bool leaf)
	{
		// A leaf shows a Label and an inner node shows a Score. Every node carries three line
		// sprites.
		GameObject go = Sprite(parent, name).gameObject;
		Label(go, leaf ? "Label" : "Score");
		foreach (string line in new[] { "LineH", "LineV1", "LineV2" }) Sprite(go, line, "line");
		return go;
	}

	static void Tournament()
	{
		GameObject ui = CommonUI();
		GameObject templates = Templates();
		CTournament scene = Obj("Tournament").AddComponent<CTournament>();
		// The bracket runs Final, then two Semi nodes, then two Quarter nodes each, then two Item
		// leaves each, for eight leaves. For example, s = 1, q = 0 and i = 1 give n = 4 + 0 + 1 =
		// 5, stored as Items[5] and named Item6 under Quarter3.
		GameObject final = BracketNode(Obj("Bracket", ui), "Final", false);
		scene.Items = new Transform[8];
		for (int s = 0; s < 2; s++)
		{
			GameObject semi = BracketNode(final, "Semi" + (s + 1), false);
			for (int q = 0; q < 2; q++)
			{
				GameObject quarter = BracketNode(semi, "Quarter" + (s * 2 + q + 1), false);
				for (int i = 0; i < 2; i++)
				{
					int n = s * 4 + q * 2 + i;
					scene.Items[n] = BracketNode(quarter, "Item" + (n + 1), true).transform;
				}
			}
		}
		scene.BackButton = Button(ui, "BackButton", scene.OnClickBack, "Back").GetComponent<UIButton>();
		scene.NextButton = Button(ui, "NextButton", scene.OnClickNext, "Play").GetComponent<UIButton>();
		scene.RewardPanelPrefab = RewardPanel(templates);
		scene.CheckCurrent = Sprite(ui, "CheckCurrent", "check").transform;
		// The three round anchors sit at x = 0, 100 and 200.
		scene.CheckParent = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			scene.CheckParent[i] = Obj("Round" + (i + 1), ui).transform;
			scene.CheckParent[i].localPosition = new Vector3(100 * i, 0, 0);
		}
		scene.WinLabel = Label(ui, "WinLabel");
		scene.NationLabel = Label(ui, "NationLabel");
		scene.PrizeLabel = Enumerable.Range(1, 3).Select(i => Label(ui, "Prize" + i)).ToArray();
	}
}
