/*
 * Builds the lobby character preview. Awake caches the Animator and the CBody; LoadCharacter3 then
 * scales the model and looks up each costume id through CPlayerSetting.FindCostume, and
 * EquipCostume places each costume it finds on the CBody slots for its type. EquipCostume needs
 * Awake to have run first, because it uses _body.
 */
using UnityEngine;

/// <summary>
/// The character preview in the lobby: sized from the character and dressed through its CBody.
/// </summary>
public class CPlayerMesh : MonoBehaviour
{
	public Animator _anim;
	private CBody _body;

	void Awake()
	{
		_anim = GetComponent<Animator>();
		_body = GetComponent<CBody>();
		_body.SetBodyPart(_body.Body.gameObject, _body.Body.GetComponent<SkinnedMeshRenderer>());
	}

	/// <summary>
	/// An owned character wears what it has equipped, any other its default costumes.
	/// </summary>
	public void LoadCharacter3(string code, CCharacter character, CUserCharacter user, bool flag, CPlayerRole role)
	{
		transform.localScale = Vector3.one * character.scale;

		string[] ids = (user != null)
			? new string[] { user.Head, user.Body, user.Glove, user.Foot }
			: new string[] { character.head, character.body, character.glove, character.foot };
		foreach (string id in ids) {
			// A null id is looked up as an empty string, and an id that finds no costume is
			// skipped.
			CCostume costume = CPlayerSetting.FindCostume(id ?? string.Empty);
			if (costume != null) {
				EquipCostume(costume);
			}
		}
	}

	public void EquipCostume(CCostume costume)
	{
		// Any other costume type leaves the model unchanged.
		switch (costume.type) {
		case CostumeType.HEAD_ITEM:
			_body.AddPart(_body.Head, PlayerPart.HEAD_PART, costume.code, costume.file);
			break;
		case CostumeType.BODY_ITEM:
			// A body item is swapped in by name, while head, glove and foot items are added by
			// code.
			_body.ChangePart(_body.Body, PlayerPart.BODY_PART, costume.name, costume.file);
			break;
		case CostumeType.GLOVE_ITEM:
			// Gloves and shoes put the same file on both the left and the right part.
			_body.AddPart(_body.LeftHand, PlayerPart.LEFT_HAND_PART, costume.code, costume.file);
			_body.AddPart(_body.RightHand, PlayerPart.RIGHT_HAND_PART, costume.code, costume.file);
			break;
		case CostumeType.FOOT_ITEM:
			_body.AddPart(_body.LeftShoe, PlayerPart.LEFT_SHOE_PART, costume.code, costume.file);
			_body.AddPart(_body.RightShoe, PlayerPart.RIGHT_SHOE_PART, costume.code, costume.file);
			break;
		}
	}
}
