using UnityEngine;

public class DraggableObject : MonoBehaviour {
	// Filters the colliders handed to OnDragEnded.
	public int layerMask = ~0;

	// A handler returns false to refuse the drag; with no handler there is no drag.
	public event System.Func<bool> OnDragBegin;
	public event System.Action OnDrag;
	public event System.Action<Collider2D[]> OnDragEnded;

	bool dragging;

	void Update () {
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector2 pos2D = new Vector2(pos.x, pos.y);
		if (Input.GetMouseButtonDown(0) && OnDragBegin != null && GetComponent<Collider2D>().OverlapPoint(pos2D))
			dragging = OnDragBegin();
		if (!dragging)
			return;
		if (Input.GetMouseButtonUp(0)) {
			dragging = false;
			if (OnDragEnded != null)
				OnDragEnded(Physics2D.OverlapPointAll(pos2D, layerMask));
		}
		else if (OnDrag != null)
			OnDrag();
	}
}
