/*
 * Every frame, rebuilds two text columns from input: each line's text before its last space goes
 * in the first, and the rest goes in the second, right-aligned by padding to 30 characters.
 */
using System;

using UnityEngine;

[Serializable]
public class PaddingTest : MonoBehaviour
{
	public string input = "Robin 1381\nSome other guy 761\ncat 12\n";

	public GUIText guiText1;
	public GUIText guiText2;

	public virtual void Update() {
		guiText1.text = string.Empty;
		guiText2.text = string.Empty;

		// Dropping the final character removes the trailing newline, so Split yields no empty last
		// line.
		var arr = input.Substring(0, input.Length-1).Split('\n');
		for (int i = 0, n = arr.Length; i < n; ++i) {
			guiText1.text += arr[i].Substring(0, arr[i].LastIndexOf(" ")) + "\n";
			guiText2.text += arr[i].Substring(arr[i].LastIndexOf(" ")).PadLeft(30) + "\n";
		}
	}
}
