/*
 * Shows the persistent data path plus TargetFolder in a UI text each time this is enabled.
 */
using UnityEngine;

using UnityEngine.UI;

public class DirectoryShower : MonoBehaviour
{
	public Text _text;
	public string TargetFolder;
	public void OnEnable()
	{
		_text.text = Application.persistentDataPath + TargetFolder;
	}
}
