using UnityEngine;

using System.Collections.Generic;

using UnityEngine.UI;

/// <summary>
/// The map editor's master: keeps the map's objects and applies the editor's transform fields to
/// the selected one.
/// </summary>
public class MapMaster : MonoBehaviour
{
	public static MapMaster MM;

	public List<MapCube> mapObjects;

	public float valueChanger = 1f;

	public MapCube SelectedObject;

	public InputField[] Position;

	public InputField[] Rotation;

	public InputField[] Scale;

	private void Awake()
	{
		MM = this;
	}

	public void UpdateTransform()
	{
		SelectedObject.transform.position = ReadVector(Position);
		SelectedObject.transform.rotation = Quaternion.Euler(ReadVector(Rotation));
		SelectedObject.transform.localScale = ReadVector(Scale);
	}

	private Vector3 ReadVector(InputField[] fields)
	{
		// Text that does not parse counts as 0, as EditorValueChanger reads it.
		float.TryParse(fields[0].text, out var x);
		float.TryParse(fields[1].text, out var y);
		float.TryParse(fields[2].text, out var z);
		return new Vector3(x, y, z);
	}
}
