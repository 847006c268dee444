using UnityEngine;
using TalsaVan;

/// <summary>
/// The detail view of a costume that is not owned yet.
/// </summary>
public class CostumeItemDetail : MonoBehaviour
{
	public GameObject BuyButton;

	public void SetMessage(CCostume costume)
	{
		gameObject.SetChildSprite("Icon", costume.file);
		gameObject.SetChildLabel("Name", costume.name);
		gameObject.SetChildLabel("Level", "LV." + costume.level);
	}
}
