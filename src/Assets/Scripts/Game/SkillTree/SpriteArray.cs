/*
 * A serializable sprite list whose GetSprite returns null instead of throwing when the array is
 * missing or empty, or the index is out of range.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteArray {
	public Sprite[] sprites;

	public Sprite GetSprite (int index) {
		if (sprites == null || sprites.Length == 0 || index < 0 || index >= sprites.Length) {
			return null;
		}

		return sprites [index];
	}
}
