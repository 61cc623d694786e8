using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The static lists are never filled or read.
/// </summary>
public class GenderManager : MonoBehaviour {
	public static List<GameObject> Heads;
	public static List<GameObject> Shirts;
	public static List<GameObject> Skins;

	void Start () {
	
	}

	void Update () {
	
	}
}
