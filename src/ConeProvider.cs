using UnityEngine;
using DG.Tweening;

public class ConeProvider : MonoBehaviour {
	public Cone template;

	DeskManager desk;
	Collider2D col;
	Vector3 scale;

	void Start () {
		desk = GetComponentInParent<DeskManager>();
		col = GetComponent<Collider2D>();
		scale = transform.localScale;
	}

	public void StartAnim() {
		transform.DOScale(scale.x*1.25f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
	}

	public void StopAnim() {
		transform.DOKill();
		transform.localScale = scale;
	}

	// A click with no cone on the desk puts a cone of this provider there.
	void Update () {
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if (!Input.GetMouseButtonDown(0) || desk.activeCone != null || !col.OverlapPoint(new Vector2(pos.x, pos.y)))
			return;
		Cone cone = Instantiate(template);
		cone.transform.SetParent(desk.transform);
		cone.transform.position = desk.conePlace.position;
		desk.activeCone = cone;
		foreach (ConeProvider provider in desk.coneProviders)
			provider.StopAnim();

		// Only the desk's cone is dragged: dropped on a kid it leaves the desk, elsewhere it goes back.
		DraggableObject drag = cone.GetComponent<DraggableObject>();
		drag.OnDragBegin += delegate {
			return desk.activeCone == cone;
		};
		drag.OnDrag += delegate {
			Vector3 newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			newPos.z = 0;
			cone.transform.position = newPos;
		};
		drag.OnDragEnded += delegate(Collider2D[] cols) {
			foreach (Collider2D c in cols) {
				Kid kid = c.GetComponent<Kid>();
				if (kid != null) {
					desk.activeCone = null;
					kid.GiveCone(cone);
					return;
				}
			}
			cone.transform.position = desk.conePlace.position;
		};

		// In the tutorial the pots of the flavours that the kid at the counter asked for pulse.
		Kid counterKid = Game.instance.waitingLine.GetKid(Game.instance.waitingLine.GetLastSlotIndex());
		if (Game.instance.tutorial && counterKid != null) {
			foreach (Pot pot in desk.pots)
				if (counterKid.coneDesc.flavours.ContainsKey(pot.flavour))
					pot.StartAnim();
		}
	}
}
