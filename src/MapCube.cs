/*
 * Registers each cube in MapMaster.MM.mapObjects from Start until it is destroyed; the other
 * fields hold that cube's settings.
 */
using UnityEngine;

using System.Collections.Generic;

public class MapCube : MonoBehaviour
{
	public float smoothness;

	public float metallic;

	public bool visible;

	public bool transparent;

	public bool hasCollider;

	public bool physics;

	public bool isDuplicate;

	private void Start()
	{
		MapMaster.MM.mapObjects.Add(this);
	}

	private void OnDestroy()
	{
		MapMaster.MM.mapObjects.Remove(this);
	}
}
