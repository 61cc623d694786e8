using UnityEngine;
using System.Collections.Generic;

public class DeskManager : MonoBehaviour {
	// The cone being made, on the desk, or null.
	public Cone activeCone;
	public List<ConeProvider> coneProviders = new List<ConeProvider>();
	public List<Pot> pots = new List<Pot>();
	// Where the cone being made stands.
	public Transform conePlace;
}
