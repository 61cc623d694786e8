/*
 * Describes a kid's order: a cone template and how many scoops of each flavour, summing to that
 * cone's capacity. Generate reads Game.instance's desk providers.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConeDescription {
	public Cone coneTemplate;
	public Dictionary<Flavour, int> flavours = new Dictionary<Flavour, int>();

	// Picks one of the desk's cones and fills its capacity with scoops of random flavours.
	public void Generate() {
		List<ConeProvider> providers = Game.instance.desk.coneProviders;
		coneTemplate = providers[Random.Range(0, providers.Count)].template;
		flavours.Clear();
		for (int i = 0; i < coneTemplate.capacity; ++i) {
			// Each scoop draws evenly from all Flavour values, e.g. capacity 3 could give Vanilla
			// 2, Strawberry 1.
			Flavour flavour = (Flavour)Random.Range(0, System.Enum.GetValues(typeof(Flavour)).Length);
			int count;
			flavours.TryGetValue(flavour, out count);
			flavours[flavour] = count + 1;
		}
	}

	public static Color FlavourToColor(Flavour flavour) {
		switch (flavour) {
		case Flavour.Chocolate :
			return new Color(0.45f, 0.25f, 0.1f);
		case Flavour.Strawberry :
			return new Color(1f, 0.5f, 0.6f);
		default :
			return new Color(1f, 0.95f, 0.8f);
		}
	}
}
