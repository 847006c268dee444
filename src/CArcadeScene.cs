using UnityEngine;

/// <summary>
/// The arcade stage to play next in the selected league, and its opponent.
/// </summary>
public class CArcadeScene : CCommonScene
{
	public UILabel StageLabel;
	public UILabel OpponentLabel;
	public UISprite OpponentFlag;

	protected override void Start()
	{
		base.Start();

		CPlayerSetting setting = CMonoSingleton<CPlayerSetting>.Instance;
		int league = setting.SelectedArcadeLeague;
		CCharacterPlayInfo info = setting.UserData.GetPlayInfo(setting.SelectedCharacter[0]);
		// The stage after the last one cleared; a finished league replays its last stage.
		setting.SelectedArcadeStage = Mathf.Clamp(info.ArcadeStage[league - 1] + 1, 1, setting.GameData.LeageStageCount[league - 1]);

		CArcadeStage stage = setting.GetCurrentArcadeStage();
		setting.SelectedCharacter[1] = stage.nation;
		StageLabel.text = string.Format(Localization.Get("ArcadeScore"), league, stage.stageNo);
		OpponentLabel.text = Localization.Get(stage.nation.ToUpper());
		OpponentFlag.spriteName = stage.nation;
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
		Application.LoadLevel("LeagueScene");
	}

	public void OnClickNext()
	{
		CMonoSingleton<CPlayerSetting>.Instance.InitPlayer();
		Application.LoadLevel("GameScene");
	}
}
