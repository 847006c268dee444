/*
 * Builds one grid button per quick level from the game data and routes every click to
 * OnClickLevel. OnClickLevel finds the level by the clicked button's object name, stores it as the
 * selected quick level, initialises the player and loads GameScene. Escape or the back button
 * loads StartScene.
 */
using UnityEngine;
using TalsaVan;

/// <summary>
/// One button per quick level; choosing one starts the match against it.
/// </summary>
public class CQuickScene : CCommonScene
{
	public UIGrid Grid;
	public GameObject ItemPrefab;

	protected override void Start()
	{
		base.Start();

		foreach (CQuickLevel level in CMonoSingleton<CPlayerSetting>.Instance.GameData.QuickLevel) {
			GameObject item = NGUITools.AddChild(Grid.gameObject, ItemPrefab);
			// This name is the key OnClickLevel matches on; with duplicate level names, Find picks
			// the first.
			item.name = level.name;
			item.SetChildLabel("Name", level.name);
			item.SetChildLabel("Level", "LV." + level.level);
			EventDelegate.Add(item.GetComponent<UIButton>().onClick, OnClickLevel);
		}
		Grid.Reposition();
	}

	protected override void Update()
	{
		base.Update();

		if (Input.GetKeyUp(KeyCode.Escape)) {
			OnClickBack();
		}
	}

	public void OnClickBack()
	{
		Application.LoadLevel("StartScene");
	}

	void OnClickLevel()
	{
		CPlayerSetting setting = CMonoSingleton<CPlayerSetting>.Instance;
		setting.SelectedQuick = setting.GameData.QuickLevel.Find(q => q.name == UIButton.current.name);
		setting.InitPlayer();
		Application.LoadLevel("GameScene");
	}
}
