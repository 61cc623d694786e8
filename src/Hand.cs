/*
 * Tracks the Kid objects currently inside this trigger and lets a mouse click catch them one at a
 * time, oldest first. The sprite is shown and pulses while the list holds any kid, and is hidden
 * and reset to its starting alpha and scale once it empties.
 */
using UnityEngine;
using DG.Tweening;

public class Hand : MonoBehaviour {

	SpriteRenderer sprite;
	Collider2D col;

	System.Collections.Generic.List<Kid> kids;
	float alpha;
	Vector3 scale;

	// Use this for initialization
	void Start () {
		kids = new System.Collections.Generic.List<Kid>();
		col = GetComponent<Collider2D>();
		sprite = GetComponent<SpriteRenderer>();
		// Starting alpha and scale are saved so StopAnim can restore them after the looping tweens
		// are killed.
		alpha = sprite.color.a;
		scale = transform.localScale;
		sprite.enabled = false;
	}
	
	void StartAnim () {
		// A loop count of -1 repeats forever: alpha swings between the start value and 1.5 times
		// it, for example 0.4 to 0.6, and each half-cycle lasts 0.5 seconds.
		sprite.DOFade(alpha*1.5f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
		sprite.transform.DOScale(scale.x*1.25f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
	}

	void StopAnim() {
		sprite.DOKill();
		sprite.transform.DOKill();
		Color c = sprite.color;
		c.a = alpha;
		sprite.color = c;
		transform.localScale = scale;
	}
	
	void OnTriggerEnter2D (Collider2D coll) {
		kids.Add(coll.gameObject.GetComponent<Kid>());
        sprite.enabled = kids.Count > 0;
		if (kids.Count > 0)
			StartAnim();
	}

	void OnTriggerExit2D (Collider2D coll) {
		kids.Remove(coll.gameObject.GetComponent<Kid>());
        sprite.enabled = kids.Count > 0;
		if (kids.Count == 0)
			StopAnim();
	}

	// Update is called once per frame
	void Update () {
		if (kids.Count > 0 && Input.GetMouseButtonDown(0)) {
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector2 pos2D = new Vector2(pos.x, pos.y);
			// The click counts only if the collider found at the cursor on the Outside layer is
			// this hand's own collider.
			if (Physics2D.OverlapPoint(pos2D, 1 << LayerMask.NameToLayer("Outside")) == col) {
				// kids[0] is the earliest entry still inside; once it is removed here, a later
				// exit event for it removes nothing.
				kids[0].Catch();
				kids.RemoveAt(0);
                sprite.enabled = kids.Count > 0;
				if (kids.Count == 0)
					StopAnim();
			}
		}
	}
}
