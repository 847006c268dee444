/*
 * Runs the character upgrade scene: it spins the selected player model, lists costumes in four
 * grids, and shows a cell per stat with its upgrade price. Start builds the costume items, selects
 * the player, caches userCharacter, draws stats, shows the tip on the first visit only and starts
 * a periodic kick animation. A costume click equips the costume if owned, otherwise opens the
 * detail panel for buying; buying equips it too. Upgrade button names carry the stat index in
 * their first character and a localization key from the third character on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TalsaVan;

public class CharacterUpgrade : CCommonScene
{
	public float Speed;

	// Core
	public Transform[] CostumeGrid	= new Transform[4];
	public Transform StatGrid;			// 능력치 표시 오브젝트
	public GameObject[] StatCell;
	public GameObject CostumeDetail;
	public GameObject CostumeItemPrefab;
	private GameObject selectedItem;

	private CUserCharacter	userCharacter;
	private CCostume selectedCostume;
	private CCostume currentCostume;
	private Vector3[] scrollPos	= new Vector3[4];
	private Vector3[] gridPos	= new Vector3[4];
	public UILabel CommentLabel;
	public GameObject UpgradeTip;

	protected override void Start()
	{
		base.Start();

		// 아이템 생성
		refreshItems();

		// SelectPlayer puts the model into Player[0], which Update rotates and the kick and equip
		// triggers drive.
		CCharacter 	Character		= CPlayerSetting.FindCharacter(CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0]);	// 캐릭터 속성
		CUserCharacter UserCharacter	= CPlayerSetting.FindUserCharacter(Character.code);	// 유저가 가지고 있는 캐릭터 데이터
		SelectPlayer(CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0], Character, UserCharacter, 0);
		// Cached for OnButtonUpgrade, which does nothing while it is null.
		userCharacter	= CPlayerSetting.FindUserCharacter(CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0]);

		// stat
		refreshStat(-1);
		
		// The flag is cleared and saved at once, so the tip appears on the first visit only.
		if (CMonoSingleton<CPlayerSetting>.Instance.UserData.ShowUpgradeTip)
		{
			UpgradeTip.SetActive(true);
			CMonoSingleton<CPlayerSetting>.Instance.UserData.ShowUpgradeTip = false;
			CMonoSingleton<CPlayerSetting>.Instance.Save();
		}

		StartCoroutine(jobPlayKickAnimation());
	}

	private void refreshItems()
	{
		for (int ii = 0; ii < 4; ++ii)
		{
			foreach (KeyValuePair<string, CCostume> kv in CMonoSingleton<CPlayerSetting>.Instance.CostumeData.Costumes[ii])
			{
				CCostume costume = kv.Value;

				// 특정 캐릭터만 착용하는 의상인 경우, 캐릭터코드 체크
				if (costume.code.CompareTo("all") != 0 && costume.code.CompareTo(CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0]) != 0)
					continue;

				GameObject GO		= NGUITools.AddChild(CostumeGrid[ii].gameObject, CostumeItemPrefab);
				// The item's name is the costume id; onButtonSelectCostume and refreshCostumeCheck
				// read it back from the name.
				GO.name				= costume.id;
				GO.SetChildSprite("Icon", costume.file);
				GO.SetChildLabel("Name", costume.name);
				GO.SetChildLabel("Level", "LV." + costume.level);
				GO.SetChildLabel("Back/A", costume.price.ToString());
				GO.SetChildLabel("Back/B", costume.price.ToString());

				if (CPlayerSetting.HasCostume(costume.id))
				{
					GO.SetChildActive("Back", true);	// 보유중은 밝게
					GO.SetChildActive("GrayBack", true);
					GO.SetChildActive("Lock", false);
				}
				else
				{
					GO.SetChildActive("Back", false);	// 미보유중은 어둡게 + 잠금모양
					GO.SetChildActive("GrayBack", true);
					GO.SetChildActive("Lock", true);
				}

                // The grid is re-laid out after each added item, not once per category.
                UIGrid grid = CostumeGrid[ii].GetComponent<UIGrid>();
                if (grid != null)
                {
                    grid.Reposition();
                }	
			}

            if (CostumeGrid[ii].parent != null)
            {
    			// The grid's parent is expected to carry a UIScrollView, reset so the list starts
    			// from its first item.
    			CostumeGrid[ii].parent.GetComponent<UIScrollView>().ResetPosition();
            }
		}

		// 장착 체크
		refreshCostumeCheck();

		// EventDelegate
		for (int ii = 0; ii < 4; ++ii)
		{
			// Click handlers are attached in a separate pass over every child; refreshItems runs
			// only from Start, so each button gets one handler.
			for (int jj = 0; jj < CostumeGrid[ii].childCount; ++jj)
			{
				Transform trans = CostumeGrid[ii].GetChild(jj);
				trans.GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "onButtonSelectCostume"));
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnClickBack();
		}

		// Speed is in degrees per second around the Y axis, scaled by frame time.
		Player[0].transform.Rotate(0, Time.deltaTime * Speed, 0);
	}

	private IEnumerator jobPlayKickAnimation()
	{
		while (true)
		{
			// Fires the Kick trigger every 30 seconds for as long as this component's coroutines
			// run.
			yield return new WaitForSeconds(30f);
			Player[0]._anim.SetTrigger("Kick");
		}
	}

	// [능력치]
	private void refreshStat(int statNo)
	{
		// 캐릭터
		CUserCharacter userCharacter = CPlayerSetting.FindUserCharacter(CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0]);
		if (userCharacter == null)
			return ;

		CCharacter character = CPlayerSetting.FindCharacter(CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0]);
		if (character == null)
			return ;

		CStatInfo stat;
		if (CPlayerSetting.GetStat(CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0], out stat) == false)
			return ;

		for (int ii = 0; ii < CStatDefine.MAX_STAT; ++ii)
		{
			// The price depends on the stat type and its current upgrade level, not on the
			// displayed stat value.
			int price = CMonoSingleton<CPlayerSetting>.Instance.GetUpgradePrice((STAT_TYPE)ii, userCharacter.upgrade.values[ii]);

			Transform cellStat	= StatCell[ii].transform;
			if (cellStat == null)
				continue;

			UISlider progress	= cellStat.FindChild("Progress").GetComponent<UISlider>();
			if (progress != null)
			{
				// The float cast avoids integer division: a value of 6 with max 10 gives 0.6.
				progress.value		= (float)stat.values[ii] / character.maxStat[ii];

				// Progress 의 길이를 최대스탯에 맞게 변경
				int startOffset		= -120 - 10 * (11 - character.maxStat[ii]);
				progress.GetComponent<UIWidget>().rightAnchor.Set(1, startOffset);
			}

			if (ii == statNo)
			{
				// Only the stat just upgraded is punched; refreshStat(-1) from Start punches none.
				iTween.PunchScale(cellStat.FindChild("Value").gameObject, 1.3f * Vector3.one, 0.6f);
			}

			cellStat.gameObject.SetChildLabel("Value", stat.values[ii].ToString() + "/" + character.maxStat[ii].ToString());

			// At max level the price is hidden, MaxLabel is shown and the button is disabled.
			if (userCharacter.upgrade.values[ii] < character.maxStat[ii])	// 최대단계가 이니면..
			{
				cellStat.gameObject.SetChildLabel("Button/Label", price.ToString());
				cellStat.gameObject.SetChildActive("Button/Label", true);
				cellStat.gameObject.SetChildActive("Button/MaxLabel", false);
				cellStat.gameObject.SetChildButtonEnable("Button", true);
				cellStat.gameObject.SetChildActive("Button/Icon", true);
			}
			else
			{
				cellStat.gameObject.SetChildActive("Button/Label", false);
				cellStat.gameObject.SetChildActive("Button/MaxLabel", true);
				cellStat.gameObject.SetChildButtonEnable("Button", false);
				cellStat.gameObject.SetChildActive("Button/Icon", false);
			}
		}
	}

	public void OnButtonUpgrade(GameObject button)
	{
		if (userCharacter == null)
			return ;

		// A name such as "3_Speed" gives stat index 2; int.Parse throws if the first character is
		// not a digit.
		int upgradeType		= int.Parse(button.name.Substring(0, 1)) - 1;
		
		// Taken before UpgradeStat so RefreshMoney receives the balances from before the spend.
		int priorGold		= CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold;
		int priorGem		= CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem;

		CUserCharacter.UpgradeResultType result	= userCharacter.UpgradeStat((STAT_TYPE)upgradeType);

		UpgradeTip.SetActive(false);

		switch (result)
		{
		case CUserCharacter.UpgradeResultType.Ok		:
			refreshStat(upgradeType);
			RefreshMoney(priorGold, priorGem);

			break;
		case CUserCharacter.UpgradeResultType.MaxUpgrade:
			break;
		case CUserCharacter.UpgradeResultType.NotEnough	:
			CSingleton<CDialogMgr>.Instance.ShowCommon(Localization.Get("Information"), Localization.Get("StoreNotEnoughGold"),
                this.OnClickRefillGold, null, CDialog.ButtonType.YES_NO);
			break;
		}

		// The comment label is updated and data saved whatever the result, including MaxUpgrade
		// and NotEnough.
		OnClickStatBack(button.name);

		CMonoSingleton<CPlayerSetting>.Instance.Save();
	}

	private void onButtonSelectCostume()
	{
		if (UIButton.current == null)
		{
			return ;
		}

		string id	= UIButton.current.name;
		// Kept so OnClickBuyCostume can switch this item to its owned look after a purchase.
		selectedItem = UIButton.current.gameObject;
		selectedCostume = CPlayerSetting.FindCostume(id);
		if (selectedCostume == null)
			return ;

		// An owned costume is equipped at once; an unowned one opens the detail panel with a buy
		// button.
		if (CPlayerSetting.HasCostume(selectedCostume.id))
		{
			equipCostume();
		}
		else
		{
			ShowCostumeDetail();
		}
	}

	public void ShowCostumeDetail()
	{
		if (selectedCostume == null)
			return ;

		CUserCharacter userCharacter = CPlayerSetting.FindUserCharacter(CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0]);
		if (userCharacter == null)
			return ;

		// 상세 레이아웃
		if (CPlayerSetting.HasCostume(selectedCostume.id))
		{
		}
		else
		{
			CostumeDetail.SetActive(true);

			CostumeItemDetail itemDetail = CostumeDetail.GetComponent<CostumeItemDetail>();

			itemDetail.SetMessage(selectedCostume);

			CostumeDetail.SetChildLabel("Price/Label", selectedCostume.price.ToString());
			// Each currency icon is shown only when that cost is above zero.
			CostumeDetail.SetChildActive("Price/Gold", selectedCostume.gold	> 0 ? true : false);
			CostumeDetail.SetChildActive("Price/Gem", selectedCostume.gem	> 0 ? true : false);

			itemDetail.BuyButton.SetActive(true);
		}

		// 목록 리스트
		for (int ii = 0; ii < 4; ++ii)
		{
			// The grids are hidden while the detail panel is open; HideCostumeDetail makes all
			// four active again.
			if (CostumeGrid[ii].gameObject.activeSelf)
			{
				scrollPos[ii]		= CostumeGrid[ii].transform.localPosition;
				gridPos[ii]			= CostumeGrid[ii].localPosition;
				CostumeGrid[ii].gameObject.SetActive(false);
			}
		}
	}

	public void HideCostumeDetail()
	{
		CostumeDetail.SetActive(false);

		// 목록 리스트
		for (int ii = 0; ii < 4; ++ii)
		{
			CostumeGrid[ii].gameObject.SetActive(true);
		}
	}

	// 장착 체크 갱신
	private void refreshCostumeCheck()
	{
		// 옷 목록
		for (int ii = 0; ii < 4; ++ii)
		{
			for (int jj = 0; jj < CostumeGrid[ii].childCount; ++jj)
			{
				Transform item = CostumeGrid[ii].GetChild(jj);

                GameObject GO = item.FindChild("Check").gameObject;
					if (GO == null)
						continue;

				// HasEquip is looked up by the item name, that is the costume id, and every
				// equipped check is punched again on each refresh.
				if (CPlayerSetting.HasEquip(item.name))
				{
					GO.SetActive(true);
					iTween.PunchScale(GO, 2 * Vector3.one, 0.8f);
				}
				else
				{
					GO.SetActive(false);
				}
			}
		}
	}

	public void equipCostume()
	{
		// The model and checks change only if CPlayerSetting accepts the equip for the selected
		// character.
		if (CPlayerSetting.EquipCostume(selectedCostume, CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0]))
		{
			Player[0].EquipCostume(selectedCostume);
			Player[0]._anim.SetTrigger("Equip");		// 장착 애니메이션
			refreshCostumeCheck();
		}
	}

	public void OnClickBuyCostume()
	{
		if (selectedCostume == null)
			return ;

		int priorGold	= CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold;
		int priorGem	= CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem;

		// Gold is checked before gem, and only one dialog is shown; both balances must cover the
		// cost before BuyCostume is tried.
		if (CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold < selectedCostume.gold)
		{
			CSingleton<CDialogMgr>.Instance.ShowCommon(Localization.Get("Information"), Localization.Get("StoreNotEnoughGold"), 
                this.OnClickRefillGold, null, CDialog.ButtonType.YES_NO);
		}
		else if (CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem < selectedCostume.gem)
		{
			CSingleton<CDialogMgr>.Instance.ShowCommon(Localization.Get("Information"), Localization.Get("StoreNotEnoughGem"), 
                this.OnClickRefillGem, null, CDialog.ButtonType.YES_NO);
		}
		else
		{
            if (CMonoSingleton<CPlayerSetting>.Instance.BuyCostume(selectedCostume, false))
            {
                RefreshMoney(priorGold, priorGem);

                equipCostume();
                HideCostumeDetail();

                // 구입하면 Back 으로 변경
                selectedItem.SetChildActive("Lock", false);
                selectedItem.SetChildActive("Back", true);
                selectedItem.SetChildActive("GrayBack", false);
            }
		}
	}

	public void OnTabChange()
	{
		HideCostumeDetail();
	}

	public void OnClickBack()
	{
		Application.LoadLevel(CMonoSingleton<CPlayerSetting>.Instance.PrevUpgradeScene);
	}

	// -------------------------------
	// OnStat
	// -------------------------------
	public void OnClickStatBack(string name)
	{
		// Drops the first two characters, so "3_Speed" becomes the localization key "Speed".
		name = name.Substring(2);
		CommentLabel.GetComponent<UILocalize>().value	= Localization.Get(name);
	}
}
