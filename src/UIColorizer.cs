using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives every image under it the current world's theme colour.
/// </summary>
public class UIColorizer : MonoBehaviour {
	public void Colorize() {
		foreach (Image image in GetComponentsInChildren<Image>()) {
			GridLogic.ApplyWorldThemeToImage(image);
		}
	}
}
