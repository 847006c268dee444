/*
 * Extension helpers for NGUI objects: each finds a child by name or slash path with
 * Transform.FindChild and sets a label, sprite, button, colour, depth or active state on it. A
 * missing child or component is skipped without error; only the label and sprite setters report
 * success, returning true just when they set something.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalsaVan
{
	static class CExtension
	{
		public static string Right(this string value, int length)
		{
			// Returns the last length characters, e.g. "abcdef".Right(2) gives "ef"; a length
			// above the string length throws ArgumentOutOfRangeException.
			return value.Substring(value.Length - length);
		}

		public static bool SetChildLabel(this GameObject obj, string name, string text)
		{
			// name may be a path such as "Back/A", searched below obj.
			Transform child	= obj.transform.FindChild(name);
			if (child != null)
			{
				UILabel label	= child.GetComponent<UILabel>();
				if (label != null)
				{
					label.text	= text;
					return true;
				}
			}
			else
			{
			}

			return false;
		}

		public static bool SetChildSprite(this GameObject obj, string name, string spriteName)
		{
			Transform child	= obj.transform.FindChild(name);
			if (child != null)
			{
				UISprite sprite	= child.GetComponent<UISprite>();
				if (sprite != null)
				{
					sprite.spriteName	= spriteName;
					return true;
				}
			}
			else
			{
			}

			return false;
		}

		public static void SetChildButtonEnable(this GameObject obj, string name, bool isEnable)
		{
			Transform child = obj.transform.FindChild(name);
			if (child != null)
			{
				UIButton button = child.GetComponent<UIButton>();
				if (button != null)
				{
					// Sets UIButton.isEnabled, which changes the button's state, unlike
					// SetButtonEnable, which only toggles components.
					button.isEnabled = isEnable;
				}
			}
			else
			{
			}
		}

		public static void SetChildActive(this GameObject obj, string name, bool isActive)
		{
			Transform child = obj.transform.FindChild(name);
			if (child != null)
			{
                child.gameObject.SetActive(isActive);
			}
			else
			{
			}
		}

		public static void SetChildColor(this GameObject obj, string name, Color color)
		{
			Transform child = obj.transform.FindChild(name);
			if (child != null)
			{
				UIWidget widget = child.GetComponent<UIWidget>();
				if (widget != null)
				{
					widget.color = color;
				}
			}
			else
			{
			}
		}

		public static void SetChildDepth(this GameObject obj, string name, int depth)
		{
			Transform child = obj.transform.FindChild(name);
			if (child != null)
			{
				UIWidget widget = child.GetComponent<UIWidget>();
				if (widget != null)
				{
					widget.depth = depth;
				}
			}
			else
			{
			}
		}

		public static void ResetTransformation(this Transform trans)
		{
			// Position is reset in world space, while rotation and scale are reset in local space.
			trans.position			= Vector3.zero;
			trans.localRotation		= Quaternion.identity;
			trans.localScale		= new Vector3(1, 1, 1);
		}

		public static void DestroyChildren(this Transform trans)
		{
			// Children are copied to a list first so destroying them does not change the transform
			// being enumerated; Destroy also takes effect only at the end of the frame.
			List<GameObject> lstChild = new List<GameObject>();
			foreach (Transform child in trans.transform)
			{
				lstChild.Add(child.gameObject);
			}
			foreach (GameObject child in lstChild)
			{
				UnityEngine.Object.Destroy(child);
			}
		}

		public static void SetButtonEnable(this GameObject obj, bool active)
		{
			// Toggles the enabled flag of UIButton, UIButtonScale and UIButtonColor, each only if
			// present on obj itself.
			UIButton btn = obj.GetComponent<UIButton>();
			if (btn != null)
			{
				btn.enabled = active;
			}

			UIButtonScale btnScale = obj.GetComponent<UIButtonScale>();
			if (btnScale != null)
			{
				btnScale.enabled = active;
			}

			UIButtonColor btnColor = obj.GetComponent<UIButtonColor>();
			if (btnColor != null)
			{
				btnColor.enabled = active;
			}
		}
	}
}
