/*
 * CRewardItem is one reward row. CReward's JobReward coroutine lists the items in a grid and plays
 * a sound per row. It pays the totals into the profile only after the last wait.
 */
using UnityEngine;
using System.Collections;
using TalsaVan;

public class CRewardItem
{
	public int no;
	public string name;
	public int gold;
	public int gem;

	public CRewardItem(string name, int gold, int gem)
	{
		this.name = name;
		this.gold = gold;
		this.gem = gem;
	}
}

public partial class CReward
{
	/// <summary>
	/// Shows the items one by one, ItemInterval apart, keeping the totals current, then pays the
	/// totals into the profile.
	/// </summary>
	IEnumerator JobReward()
	{
		int gold = 0, gem = 0;
		// Clears rows from an earlier run so the list and the totals start from zero.
		itemGrid.transform.DestroyChildren();
		TotalGold.text = "0";
		TotalGem.text = "0";

		foreach (CRewardItem item in items)
		{
			GameObject go = NGUITools.AddChild(itemGrid, itemRewardPrefab);
			go.name = "Item" + item.no;
			go.SetChildLabel("Name", item.name);
			go.SetChildLabel("Gold", item.gold.ToString("N0"));
			go.SetChildLabel("Gem", item.gem.ToString("N0"));
			itemGrid.GetComponent<UIGrid>().Reposition();

			gold += item.gold;
			gem += item.gem;
			TotalGold.text = gold.ToString("N0");
			TotalGem.text = gem.ToString("N0");
			CSingleton<CAudioMgr>.Instance.PlaySound(ItemClip);

			yield return new WaitForSeconds(ItemInterval);
		}

		// If the coroutine is stopped before this point, nothing is paid.
		_p.UserData.Gold += gold;
		_p.UserData.Gem += gem;
		_p.Save();
	}
}
