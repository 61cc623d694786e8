/*
 * A scoop whose flavour setter also tints its sprite; Overlap tests its centre against a collider.
 */
using UnityEngine;

public class Ball : MonoBehaviour {
	Flavour m_flavour;

	public Flavour flavour { get { return m_flavour; } set { m_flavour = value; GetComponent<SpriteRenderer>().color = ConeDescription.FlavourToColor(m_flavour); } }

	public bool Overlap(Collider2D col) {
		return col.OverlapPoint(new Vector2(transform.position.x, transform.position.y));
	}
}
