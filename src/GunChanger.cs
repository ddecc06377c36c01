/*
 * Keeps one object of a set active, chosen by the name saved in PlayerPrefs under the Type key.
 * The Next and Previous methods step through the array and save the newly active name.
 */
using UnityEngine;

public class GunChanger : MonoBehaviour
{
	public GameObject[] Objects;

	public string Type;

	public string DefaultValue;

	public int id;

	private bool done;

	private void Start()
	{
		Debug.Log(PlayerPrefs.GetString(Type, DefaultValue));
		foreach (GameObject obj in Objects)
		{
			if (obj.name == PlayerPrefs.GetString(Type, DefaultValue))
			{
				done = true;
				obj.SetActive(true);
			}
			else
			{
				// Once the saved object is found, done stops the count, so id (starting from 0)
				// ends at its index; a match at Objects[2] leaves id at 2.
				if (!done)
				{
					id++;
				}
				obj.SetActive(false);
			}
		}
	}

	public void NextWeapon()
	{
		// Stops at the last object instead of wrapping; PreviousWeapon likewise stops at 0.
		if (id < Objects.Length - 1)
		{
			id++;
			foreach (GameObject obj in Objects)
			{
				if (obj == Objects[id])
				{
					obj.SetActive(true);
					PlayerPrefs.SetString(Type, obj.name);
				}
				else
				{
					obj.SetActive(false);
				}
			}
		}
	}

	public void PreviousWeapon()
	{
		if (id != 0)
		{
			id--;
			foreach (GameObject obj in Objects)
			{
				if (obj == Objects[id])
				{
					obj.SetActive(true);
					PlayerPrefs.SetString(Type, obj.name);
				}
				else
				{
					obj.SetActive(false);
				}
			}
		}
	}
}
