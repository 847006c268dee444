/*
 * Drives the arcade league selection screen. It maps child buttons named League1 to League3 to
 * league numbers, unlocks each league up to one past the character's highest cleared league, and
 * shows cleared stages out of total stages. It then preselects the stored league if its button is
 * enabled, or else falls back to League1. Choosing a league saves it at once; Back or Escape
 * returns to character selection, and Next loads the arcade scene.
 */
using TalsaVan;
using System.Collections.Generic;
using UnityEngine;


public class CSelectLeague : CCommonScene
{
    public Transform Buttons;
    /// <summary>
    /// Keys must match the button child names; children with other names are skipped.
    /// </summary>
    private Dictionary<string, int> levels = new Dictionary<string, int>();
    protected override void Start()
    {
        base.Start();

        levels.Add("League1", 1);
        levels.Add("League2", 2);
        levels.Add("League3", 3);

        var charName = CPlayerSetting.Instance.SelectedCharacter[0];
        for (int ii = 0; ii < Buttons.childCount; ii++)
        {
            var child = Buttons.GetChild(ii);

            int league;
            if (!levels.TryGetValue(child.name, out league))
                continue;

            int stageCount = 0;
            int clearStage = 0;
            // League numbers start at 1, so arrays are indexed with league - 1.
            stageCount = CPlayerSetting.Instance.GameData.LeageStageCount[league - 1];
            var playInfo = CPlayerSetting.Instance.UserData.GetPlayInfo(charName);

            // E.g. with ArcadeLeage 1, leagues 1 and 2 are unlocked and league 3 stays locked,
            // showing 0 cleared stages.
            if (league <= playInfo.ArcadeLeage + 1)
            {
                child.gameObject.SetChildActive("Lock", false);
                child.gameObject.GetComponent<UIButton>().isEnabled = true;
                clearStage = playInfo.ArcadeStage[league - 1];
            }
            else
            {
                clearStage = 0;
                child.gameObject.SetChildActive("Lock", true);
                child.gameObject.GetComponent<UIButton>().isEnabled = false;
            }

            // Produces a label such as "2 / 5".
            child.gameObject.SetChildLabel("Stage", clearStage.ToString() + " / " + stageCount);
        }

        var found = false;
        foreach (var lvInfo in levels)
        {
            if (lvInfo.Value == CPlayerSetting.Instance.SelectedArcadeLeague)
            {
                var tr = Buttons.FindChild(lvInfo.Key);
                // The null check covers a missing child; a locked league is not preselected even
                // if it is stored as selected.
                if (tr && tr.GetComponent<UIButton>().isEnabled == true)
                {
                    tr.GetComponent<UIToggle>().value = true;
                    found = true;
                    break;
                }
            }
        }
        if (!found)
        {
            // The stored league is reset to 1 so the setting matches the toggled button.
            Buttons.FindChild("League1").GetComponent<UIToggle>().value = true;
            CPlayerSetting.Instance.SelectedArcadeLeague = 1;
        }

    }

    protected override void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickBack();
        }
    }

    public void OnClickSelectLeague(string buttonName)
    {
        int league = -1;
        // Names outside the map are ignored, and a valid choice is saved right away.
        if (levels.TryGetValue(buttonName, out league))
        {
            CPlayerSetting.Instance.SelectedArcadeLeague = league;
            CPlayerSetting.Instance.Save();
        }
    }

    public void OnClickBack()
    {
        Application.LoadLevel("CharacterScene");
    }

    public void OnClickNext()
    {
        Application.LoadLevel("ArcadeScene");

    }
}
