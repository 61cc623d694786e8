/*
 * Acts as a draggable source of ice-cream balls of one flavour. A drag spawns a ball only when the
 * desk has an active cone, and the ball then follows the mouse. On release, the ball joins that
 * cone if the cone is not full and overlaps the ball; otherwise it slides back to the pot and is
 * destroyed.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode]
public class Pot : MonoBehaviour {
	public SpriteRenderer fg;
	public SpriteRenderer top;

	public Ball template;

	public Flavour startFlavour;
	Flavour m_flavour;
	Ball ball;
	DraggableObject drag;
    Vector3 scale;

    /// <summary>
    /// Setting the flavour also recolours the front sprite to match it.
    /// </summary>
    public Flavour flavour { get { return m_flavour; } set { m_flavour = value; fg.color = ConeDescription.FlavourToColor(m_flavour); } }
	public bool available { set {
			drag.enabled = value;
			fg.enabled = value;
			top.enabled = value;
		}
	}

	public void StartAnim() {
		transform.DOScale(scale.x*1.25f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }

	public void StopAnim() {
		transform.DOKill();
		transform.localScale = scale;
	}

	void Awake() {
		drag = GetComponent<DraggableObject>();
		drag.layerMask = LayerMask.NameToLayer("Desk");
	}
	// Use this for initialization
	void Start () {
        scale = transform.localScale;
		flavour = startFlavour;

		DeskManager desk = GetComponentInParent<DeskManager>();
		// Returning false refuses the drag, so no ball is ever created while no cone is active.
		drag.OnDragBegin += delegate {
			if (desk.activeCone != null) {
				ball = Component.Instantiate(template);
				ball.transform.SetParent(transform.parent);
				ball.flavour = flavour;
				return true;
			}
			return false;
		};
		drag.OnDrag += delegate {
			Vector3 newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			newPos.z = 0;
			ball.transform.position = newPos;
		};
		drag.OnDragEnded += delegate(Collider2D[] cols) {
			if (desk.activeCone != null && !desk.activeCone.isFull && ball.Overlap(desk.activeCone.col)) {
				desk.activeCone.AddBall(ball);
				// Only a successful drop stops the pot's pulse.
				StopAnim();
			}
			else {
				GameObject ballGo = ball.gameObject;
				ball.transform.DOMove(transform.position, 0.5f).OnComplete(() => {
					Destroy(ballGo);
				});
			}
			// The field is cleared so the next drag starts fresh; ballGo keeps the returning ball
			// for its delayed Destroy.
			ball = null;
		};
	}
}
