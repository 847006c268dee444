/*
 * Runs the store scene, which sells gold for gems, gem packs through Android in-app purchase, and
 * characters. Start selects the tab remembered in CPlayerSetting, opens a wait dialog with a
 * seven-second countdown and initialises the Android store. AfterProudctInit closes the wait
 * dialog and builds the item buttons from GameData.StoreItems. Each item button is renamed to its
 * store item id, so click handlers find the item from UIButton.current.name. _storeItem holds the
 * item behind the open confirm dialog and is cleared on OK or cancel; GiveProduct applies a
 * completed purchase by parsing the product id.
 */
using System;
using TalsaVan;
using UnityEngine;

public class CStore : CCommonScene
{
	/// <summary>
	/// Tab toggles: index 0 is gold, 1 is gem and 2 is character, matching the StoreCategory switch
	/// in Start.
	/// </summary>
	public UIToggle[] toggle;
	public Transform GemGrid;
	public Transform GoldGrid;
	public AudioClip CoinClip;
	public static CStore Instance;
	public GameObject WaitDlgPrefab;
	public GameObject BuyDlgPrefab;
	private GameObject waitDlg;
	
	/// <summary>
	/// Item shown in the open confirm dialog; null when no purchase is pending. OnClickBuyGem
	/// ignores clicks while it is set.
	/// </summary>
	CStoreItem _storeItem = null;
	
	public GameObject RestoreButton;

	public GameObject CharacterGrid;
	public GameObject CharacterPrefab;
	public GameObject NewCharacterDialog;
	/// <summary>
	/// Seconds left on the wait dialog; countdownWait decrements it once per second and gives up at
	/// zero.
	/// </summary>
	int countdown = 7;
	/// <summary>
	/// Scroll position computed by InitItemButtons and applied later by SetScrollValue.
	/// </summary>
	float firstScrollValue = 0;
	public UIScrollBar SlotScrollBar;
	
	
	protected override void Start ()
	{
		base.Start();
		
		RestoreButton.SetActive(false);

		// Static handle that RefillGem uses to play the coin sound and refresh the money display.
		Instance = this;
		
		switch( CMonoSingleton<CPlayerSetting>.Instance.StoreSelect )
		{
		case StoreCategory.Gold:
			toggle[0].value = true;
			break;
		case StoreCategory.Gem:
			toggle[1].value = true;
			break;
		case StoreCategory.Character:
			toggle[2].value = true;
			break;
		}

		// The wait dialog stays up until AfterProudctInit closes it or the countdown reaches zero.
		StartWaitDlg();
		CAndroidStore.init();
	}
	
	/// <summary>
	/// Repeated every second by StartWaitDlg; after seven ticks without a product list it shows a
	/// store error and closes the wait dialog.
	/// </summary>
	void countdownWait() 
	{
		if( waitDlg != null )
		{
			countdown --;
			waitDlg.SetChildLabel( "CountDown", countdown.ToString() );
			if( countdown <= 0 )
			{
				CDialogMgr.Instance.ShowCommon( Localization.Get("Information"), Localization.Get("Error") + " " + Localization.Get("Store") );
				DestroyWaitDlg();
			}
		}
	}
	
	public void StartWaitDlg() 
	{
		waitDlg = CDialogMgr.Instance.AddModal(WaitDlgPrefab, 1f).gameObject;
		waitDlg.gameObject.SetChildActive( "OkButton", false );
		waitDlg.gameObject.SetChildLabel("Message", Localization.Get("StoreRequest") );
		waitDlg.SetChildLabel("CountDown", countdown.ToString() );
		
		// First tick after one second, then every second, until DestroyWaitDlg cancels it.
		InvokeRepeating("countdownWait", 1, 1);
	}
	
	public void DestroyWaitDlg()
	{
		// Cancelled first so no tick can run against a dialog that is being closed.
		CancelInvoke( "countdownWait" );
		if( waitDlg != null )
		{
			waitDlg.GetComponent<CDialog>().OnButtonCancelClick();
			waitDlg = null;
		}		
	}
	
	/// <summary>
	/// Builds a four-part id such as "ID_CHR_abc_1", the shape GetProductType and GiveProduct split
	/// on '_' and OnClickBuyCharacterItem cuts with Substring(7, 3).
	/// </summary>
	static void addStoreCharacter(string code)
	{
		CMonoSingleton<CPlayerSetting>.Instance.addStoreItem( "ID_CHR_" + code + "_1", code, 0.99f, StoreCategory.Character, 0, 0, "US$0.99", code, "1" );
	}
	
	/// <summary>
	/// A non-empty StoreProduct names a product to offer as soon as the list is ready; it is
	/// cleared so the dialog opens only once.
	/// </summary>
	public void AfterProudctInit()
	{
		DestroyWaitDlg();
		CMonoSingleton<CPlayerSetting>.Instance.SortStoreItems();
		InitItemButtons();
		
		if( 0 < CMonoSingleton<CPlayerSetting>.Instance.StoreProduct.Length )
		{
			showBuyCharacterItem( CMonoSingleton<CPlayerSetting>.Instance.StoreProduct );
			CMonoSingleton<CPlayerSetting>.Instance.StoreProduct = "";
		}
	}
	
	/// <summary>
	/// Fills five sample gem packs and finishes the same way a real product list does.
	/// </summary>
	void OnProductInitEditor()
	{
		CMonoSingleton<CPlayerSetting>.Instance.addStoreItem( "ID1_GEM_20_0", "GEM 20", 1.99f, StoreCategory.Gem, 20, 0, "US$1.99" );
		CMonoSingleton<CPlayerSetting>.Instance.addStoreItem( "ID2_GEM_33_10", "GEM 33", 2.99f, StoreCategory.Gem, 33, 10, "US$2.99" );
		CMonoSingleton<CPlayerSetting>.Instance.addStoreItem( "ID3_GEM_60_20", "GEM 60", 4.99f, StoreCategory.Gem, 60, 20, "US$4.99" );
		CMonoSingleton<CPlayerSetting>.Instance.addStoreItem( "ID4_GEM_130_30", "GEM 130", 9.99f, StoreCategory.Gem, 130, 30, "US$9.99" );
		CMonoSingleton<CPlayerSetting>.Instance.addStoreItem( "ID5_GEM_300_50", "GEM 300", 19.99f, StoreCategory.Gem, 300, 50, "US$19.99" );
		AfterProudctInit();
	}

	/// <summary>
	/// Gold and gem items fill prebuilt slots named StoreGoldItem1, StoreGoldItem2 and so on in
	/// list order, skipping items that have no slot. Character items are created fresh under
	/// CharacterGrid.
	/// </summary>
	public void InitItemButtons()
	{
		int goldItemIndex = 1;
		int gemItemIndex = 1;
		int selectedChildIndex = 0;
		int characterChildIndex = 0;
		
		CharacterGrid.transform.DestroyChildren();
		foreach( CStoreItem storeItem in CMonoSingleton<CPlayerSetting>.Instance.GameData.StoreItems )
		{
			if( storeItem.category == StoreCategory.Gold )
			{
				Transform itemObject = GoldGrid.FindChild( "StoreGoldItem" + goldItemIndex );
				if( itemObject == null )
					continue;

				EventDelegate.Add( itemObject.GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnClickBuyGold) );
				// The slot takes the store item id as its name, so OnClickBuyGold and
				// OnClickBuyGem can look the item up by button name.
				itemObject.name = storeItem.id;
				itemObject.gameObject.SetChildLabel( "Price/Label", storeItem.localPrice.ToString() );
				// "N0" adds group separators and no decimals; a reward of 1500 shows as "1,500" in
				// an English culture.
				itemObject.gameObject.SetChildLabel( "Gold", storeItem.reward.ToString("N0") );
				if( 0 < storeItem.bonus )
				{
					itemObject.gameObject.SetChildLabel( "Bonus", string.Format("+{0}%", storeItem.bonus ) );
				}
				else
				{
					itemObject.gameObject.SetChildActive( "Bonus", false );
				}
				++goldItemIndex;
			}
			else if( storeItem.category == StoreCategory.Gem )
			{
				Transform itemObject = GemGrid.FindChild( "StoreGemItem" + gemItemIndex );
				if( itemObject == null )
					continue;

				EventDelegate.Add( itemObject.GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnClickBuyGem) );
				itemObject.name = storeItem.id;
				itemObject.gameObject.SetChildLabel( "Price/Label", storeItem.localPrice.ToString() );
				itemObject.gameObject.SetChildLabel( "Gem", storeItem.reward.ToString("N0") );
				if( 0 < storeItem.bonus )
				{
					itemObject.gameObject.SetChildLabel( "Bonus", string.Format("+{0}%", storeItem.bonus ) );
				}
				else
				{
					itemObject.gameObject.SetChildActive( "Bonus", false );
				}
				++gemItemIndex;
			}
			else if( storeItem.category == StoreCategory.Character )
			{
				GameObject itemObject = NGUITools.AddChild( CharacterGrid, CharacterPrefab );
				itemObject.name = storeItem.id;
				
				itemObject.SetChildSprite( "Label/Flag", storeItem.code.ToLower() );
				itemObject.SetChildLabel( "Label", storeItem.code.ToUpper() );
				itemObject.SetChildSprite( "Pattern/Face", "L1_" + storeItem.code.ToLower() + "_hair" );
				itemObject.SetChildLabel( "Price/Label", storeItem.localPrice );
				
				CUserCharacter character = CPlayerSetting.FindUserCharacter( storeItem.code.ToLower() );
				// Owned characters get their lock hidden and their button and scale effect
				// disabled, so they cannot be bought again.
				if( character != null )
				{
					itemObject.SetChildActive( "Lock", false );
					itemObject.GetComponent<UIButtonScale>().enabled = false;
					itemObject.GetComponent<UIButton>().enabled = false;
				}
				else
				{
					itemObject.SetChildActive( "Lock", true );
					itemObject.GetComponent<UIButton>().enabled = true;
					
					EventDelegate.Add( itemObject.GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnClickBuyCharacterItem) );
				}
				
				if( 0 == CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0].CompareTo( storeItem.code.ToLower() ) )
				{
					// The child count just after adding the selected character's row gives that
					// row's position in the grid, used for the scroll value.
					selectedChildIndex = CharacterGrid.transform.childCount;
				}
				++characterChildIndex;
			}
		}
		CharacterGrid.GetComponent<UIGrid>().Reposition();
		
		// Example: the selected character is the third of 10 character rows, so (3 - 1) / 10 =
		// 0.2.
		firstScrollValue = (float)(selectedChildIndex - 1) / characterChildIndex;
		// The scroll bar is set 0.2 seconds later through SetScrollValue.
		Invoke( "SetScrollValue", 0.2f );
	}
		
	/// <summary>
	/// Adds the reward of the gem pack whose id matches and saves. The balances from before the
	/// change go to RefreshMoney, and Instance must already be set by Start.
	/// </summary>
	private static void RefillGem( string productIdentifier )
	{
		foreach( CStoreItem item in CMonoSingleton<CPlayerSetting>.Instance.GameData.StoreItems )
		{
			if( item.id == productIdentifier )
			{
				int gold = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold;
				int gem = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem;
				CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem += item.reward;
				CMonoSingleton<CPlayerSetting>.Instance.Save();
				CSingleton<CAudioMgr>.Instance.PlaySound( Instance.CoinClip );
				Instance.RefreshMoney( gold, gem );
				break;
			}
		}
	}
	
	/// <summary>
	/// Needs exactly four '_' parts and returns the second one in upper case: "ID1_GEM_20_0" gives
	/// "GEM", and any other part count gives an empty string.
	/// </summary>
	public static string GetProductType(string productID)
	{
		string[] buffers = productID.ToUpper().Split('_');
		if( buffers.Length != 4 )
			return "";
		return buffers[1];
	}
	
	/// <summary>
	/// Ids without exactly four '_' parts are ignored. "GEM" ids add gems; "CHR" ids unlock the
	/// character named by the third part, in lower case.
	/// </summary>
	public void GiveProduct( string id )
	{
		string[] buffers = id.Split('_');
		if( buffers.Length != 4 )
			return;
		
		if( 0 == buffers[1].ToUpper().CompareTo("GEM") )
		{
			RefillGem(id);
		}
		else if( 0 == buffers[1].ToUpper().CompareTo("CHR") )
		{
			string code = buffers[2].ToLower();
			// The rest runs only when BuyCharacter reports OK: a new-character dialog appears and
			// the matching grid button is locked out.
			if( CPlayerSetting.BuyCharacterResult.OK == CMonoSingleton<CPlayerSetting>.Instance.BuyCharacter( code, true ) )
			{
				CDialog dlg = CDialogMgr.Instance.AddModal(NewCharacterDialog);
				dlg.gameObject.SetChildSprite( "Face", "L1_" + code + "_hair" );
				dlg.gameObject.SetChildLabel( "Name", Localization.Get( code.ToUpper() ) );
				dlg.gameObject.SetChildLabel( "Reason", "" );
				CUserCharacter character = CPlayerSetting.FindUserCharacter( code );
				if( character != null )
					character.showUnlock = true;
				
				// The grid row is found by the product id because InitItemButtons named it that
				// way.
				CharacterGrid.SetChildActive( id + "/Lock", false );
				Transform itemButton = CharacterGrid.transform.FindChild( id );
				if( itemButton != null )
				{
					itemButton.gameObject.GetComponent<UIButtonScale>().enabled = false;
					itemButton.gameObject.GetComponent<UIButton>().enabled = false;
				}
			}
		}
	}

	private void SetScrollValue()
	{
		SlotScrollBar.value = firstScrollValue;
	}
	
	protected override void Update ()
	{
		base.Update();
		
		if( Input.GetKeyUp(KeyCode.Escape) )
		{
			OnButtonPrev();
		}
	}
	
	/// <summary>
	/// Dialog callback that switches to the gold tab and drops the pending item.
	/// </summary>
	public void OnClickRefillGold( CDialog dlg )
	{
		toggle[0].value = true;
		_storeItem = null;
	}
	
	/// <summary>
	/// Dialog callback that switches to the gem tab and drops the pending item; OnClickBuyGold
	/// offers it when gems run short.
	/// </summary>
	public void OnClickRefillGem( CDialog dlg )
	{
		toggle[1].value = true;
		_storeItem = null;
	}
	
	/// <summary>
	/// Gold is paid for in gems: the item's price, cast to int, is compared with the gem balance
	/// before a confirm dialog is shown.
	/// </summary>
	public void OnClickBuyGold()
	{
		_storeItem = CMonoSingleton<CPlayerSetting>.Instance.GameData.StoreItems.Find( obj => { return obj.id == UIButton.current.name; } );
		if( _storeItem == null )
		{
			return;
		}
		
		// Not enough gems: the pending item is dropped and a yes/no dialog offers to switch to the
		// gem tab.
		if( CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem < (int)_storeItem.price )
		{
			_storeItem = null;
			CDialogMgr.Instance.ShowCommon( Localization.Get("Information"), Localization.Get("StoreNotEnoughGem"), OnClickRefillGem, null, CDialog.ButtonType.YES_NO );
			return;
		}
	
		CDialog dlg = CDialogMgr.Instance.AddModal(BuyDlgPrefab);
		dlg.gameObject.SetActive(true);
		
		string message = string.Format( Localization.Get("StoreBuyConfirm"), _storeItem.name );
		dlg.gameObject.SetChildLabel("Title/Label", Localization.Get("Store") );
		dlg.gameObject.SetChildLabel("Message", message );
		// Gold offers show the gem price label instead of the money price.
		dlg.gameObject.SetChildActive( "GemPrice", true );
		dlg.gameObject.SetChildActive( "Price", false );
		dlg.gameObject.SetChildLabel( "GemPrice", _storeItem.localPrice );
		dlg.eventButtonOk += onOkBuyGold;
		dlg.eventButtonCancel += onCancelBuyItem;
	}
	
	public void OnClickBuyGem()
	{
		if( _storeItem != null )
		{
			// buying.
			return;
		}
		_storeItem = CMonoSingleton<CPlayerSetting>.Instance.GameData.StoreItems.Find( obj => { return obj.id == UIButton.current.name; } );
		if( _storeItem == null )
		{
			return;
		}
		
		CDialog dlg = CDialogMgr.Instance.AddModal(BuyDlgPrefab);
		string message = string.Format( Localization.Get("StoreBuyConfirm"), _storeItem.name );
		dlg.gameObject.SetChildLabel("Message", message );
		dlg.gameObject.SetActive(true);
		dlg.gameObject.SetChildActive( "GemPrice", false );
		dlg.gameObject.SetChildActive( "Price", true );
		dlg.gameObject.SetChildLabel( "Price", _storeItem.localPrice );
		dlg.eventButtonOk += onOkBuyItem;
		dlg.eventButtonCancel += onCancelBuyItem;
	}
	
	/// <summary>
	/// Credits the gold reward and takes price (cast to int) gems, saves, then passes the old
	/// balances to RefreshMoney.
	/// </summary>
	void onOkBuyGold( CDialog dlg )
	{
		int gold = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold;
		int gem = CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem;
		CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold += _storeItem.reward;
		CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem -= (int)_storeItem.price;
		CMonoSingleton<CPlayerSetting>.Instance.Save();
		CSingleton<CAudioMgr>.Instance.PlaySound( CoinClip );
		RefreshMoney( gold, gem );
		_storeItem = null;
	}
	
	/// <summary>
	/// Characters 7 to 9 of the button name, after the "ID_CHR_" prefix, are the character code;
	/// "ID_CHR_abc_1" gives "abc".
	/// </summary>
	public void OnClickBuyCharacterItem()
	{
		string code = UIButton.current.name.Substring( 7, 3 ).ToLower();
		CUserCharacter character = CPlayerSetting.FindUserCharacter( code );
		if( character != null )
		{
			CDialogMgr.Instance.ShowCommon( Localization.Get("Information"), Localization.Get("Buy") + " " + Localization.Get("Completed") );
			return;
		}
		showBuyCharacterItem( UIButton.current.name );
	}
	
	/// <summary>
	/// Shared by the character buttons and AfterProudctInit; does nothing when no store item has
	/// that id.
	/// </summary>
	void showBuyCharacterItem( string productId )
	{
		_storeItem = CMonoSingleton<CPlayerSetting>.Instance.GameData.StoreItems.Find( obj => { return obj.id == productId; } );
		if( _storeItem == null )
		{
			return;
		}
		
		CDialog dlg = CDialogMgr.Instance.AddModal(BuyDlgPrefab);
		string message = string.Format( Localization.Get("StoreBuyConfirm"), _storeItem.name );
		dlg.gameObject.SetChildLabel("Message", message );
		dlg.gameObject.SetActive(true);
		dlg.gameObject.SetChildActive( "GemPrice", false );
		dlg.gameObject.SetChildActive( "Price", true );
		dlg.gameObject.SetChildLabel( "Price", _storeItem.localPrice );
		dlg.eventButtonOk += onOkBuyItem;
		dlg.eventButtonCancel += onCancelBuyItem;
	}

	void onCancelBuyItem(CDialog dlg)
	{
		_storeItem = null;
	}
	
	/// <summary>
	/// Only starts the Android purchase for the pending id and clears it; no reward is given here.
	/// </summary>
	void onOkBuyItem(CDialog dlg)
	{
		AndroidInAppPurchaseManager.instance.purchase( _storeItem.id );
		_storeItem = null;
	}
	
	public void OnClickRestore()
	{
	}
	
	/// <summary>
	/// Escape in Update also comes here.
	/// </summary>
	public void OnButtonPrev()
	{
		Application.LoadLevel( CMonoSingleton<CPlayerSetting>.Instance.PrevStoreScene );
	}	
}
