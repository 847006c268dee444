/*
 * Attaches costume parts (head, gloves, shoes) under a given parent and swaps part textures loaded
 * from Resources. Each attached object is kept in parts, in the slot given by the PlayerPart value
 * cast to int, so a new AddPart replaces what was in that slot. setPartTexture builds the texture
 * path from the part type. For the body it writes to the SkinnedMeshRenderer given by SetBodyPart,
 * so SetBodyPart must run before body textures are changed.
 */
using UnityEngine;

public class CBody : MonoBehaviour
{
	// 일반적으로 gameobject 의 이름의 다음과 같다 할때
	// son
	//		daughter
	//			granddaughter	<- 37664의 Mesh 저장되고
	public Transform Head;
	public Transform Body;
	public Transform LeftShoe;
	public Transform RightShoe;
	public Transform LeftHand;
	public Transform RightHand;

	/// <summary>
	/// Set only by SetBodyPart; body-part textures are applied to this renderer instead of one
	/// found on the part.
	/// </summary>
	private SkinnedMeshRenderer _smr;		// Header 용으로 만듬

	/// <summary>
	/// Indexed by (int)PlayerPart, so each part type holds at most one attached object; SetBodyPart
	/// writes slot 0.
	/// </summary>
	private GameObject[] parts	= new GameObject[6];	// 부착할 부위

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Only the head path uses code, e.g. code "A01" gives "Head/A01_head"; glove and shoe prefabs
	/// are fixed, and every other type gets an empty path.
	/// </summary>
	private string getPartMesh(PlayerPart part, string code = "")
	{
		switch (part)
		{
		case PlayerPart.HEAD_PART		:
            return "Head/" + code + "_head";
		case PlayerPart.LEFT_HAND_PART	:
            return "Player/GLOVE_LEFT";
		case PlayerPart.RIGHT_HAND_PART	:
            return "Player/GLOVE_RIGHT";
		case PlayerPart.LEFT_SHOE_PART	:
            return "Player/SHOE_LEFT";
		case PlayerPart.RIGHT_SHOE_PART	:
            return "Player/SHOE_RIGHT";
		default							:
			return string.Empty;
		}
	}

	public void SetBodyPart(GameObject part, SkinnedMeshRenderer smr)
	{
		parts[0]	= part;
		_smr	= smr;
	}

	/// <summary>
	/// 사람 폴더에 있는 부위를 부착한다.
	/// </summary>
	/// <param name="parent1">부모 트랜스폼</param>
	/// <param name="partType">부위 종류</param>
	/// <param name="code">부위의 코드</param>
	/// <param name="textureName">텍스쳐 이름</param>
	public bool AddPart(Transform parent1, PlayerPart partType, string code, string textureName = "")
	{
		string partPath	= getPartMesh(partType, code);

		// 원래 있는것 삭제
		Object.Destroy(parts[(int)partType]);

        GameObject prefab = Resources.Load(partPath, typeof(GameObject)) as GameObject;
		if (prefab == null)
			return false;

		GameObject part	= Instantiate(prefab) as GameObject;
        if (part == null)
        {
            return false;
        }

		// Local position, rotation and scale are reset so the part sits exactly on parent1's
		// origin, whatever the prefab held.
		part.transform.parent			= parent1;
		part.transform.localPosition	= Vector3.zero;
		part.transform.localRotation	= Quaternion.identity;
		part.transform.localScale		= new Vector3(1f, 1f, 1f);
		part.layer						= parent1.gameObject.layer;	// Layer 를 설정해주지 않으면 카메라에 보이지 않는다.

		// The texture result is not checked, so AddPart returns true even when textureName is
		// empty and the prefab keeps its own texture.
		setPartTexture(part, partType, textureName);
		parts[(int)partType]			= part;

		return true;
	}

	/// <summary>
	/// 코스튬이 없는 원래 상태로 복귀
	/// </summary>
	/// <param name="parent1"></param>
	/// <param name="partType"></param>
	/// <param name="partName"></param>
	/// <param name="texture"></param>
	/// <returns></returns>
	public bool ChangePart(Transform parent1, PlayerPart partType, string partName, string texture)
	{
		// Only partType and texture are used: the part already in the slot is re-textured, and
		// nothing is loaded or attached.
		GameObject part		= parts[(int)partType];	// 조정할 바디의 파츠

		return setPartTexture(part, partType, texture);
	}

	/// <summary>
	/// 부위의 텍스쳐를 변경
	/// </summary>
	/// <param name="part">부착된 부위</param>
	/// <param name="partType">부위 타입</param>
	/// <param name="textureName">텍스쳐 이름</param>
	/// <returns> textureName 에 문자열이 없거나, renderer 를 찾을 수 없는 경우 </returns>
	private bool setPartTexture(GameObject part, PlayerPart partType, string textureName)
	{
		if (string.IsNullOrEmpty(textureName))
		{
			return false;
		}

		Renderer _renderer	= part.renderer;
		if (part.renderer == null)
		{
			// Falls back to the first Renderer found by GetComponentInChildren when the root
			// object has none.
			_renderer	= part.GetComponentInChildren<Renderer>();		// 첫째 자식
		}

		// 패스 조정
		switch (partType)
		{
		case PlayerPart.HEAD_PART	:
			textureName	= "Texture/Head/" + textureName;
			break;
		case PlayerPart.BODY_PART	:
			textureName = "Texture/Body/" + textureName;
			_renderer		= _smr;								// 몸통에 한해 _smr을 참조해야함.. (머리)
			break;
		case PlayerPart.LEFT_HAND_PART	:
			textureName	= "Texture/Glove/" + textureName;
			break;
		case PlayerPart.RIGHT_HAND_PART	:
			textureName	= "Texture/Glove/" + textureName;
			break;
		case PlayerPart.LEFT_SHOE_PART	:
			textureName	= "Texture/Foot/" + textureName;
			break;
		case PlayerPart.RIGHT_SHOE_PART	:
			textureName	= "Texture/Foot/" + textureName;
			break;
		}

		if (_renderer != null)
		{
			// Renderer.material gives this renderer its own material instance, so other objects
			// sharing the material keep their texture.
			_renderer.material.mainTexture		= Resources.Load(textureName) as Texture;
			return true;
		}

		return false;
	}
}
