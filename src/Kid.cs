/*
 * Drives one customer from spawn to exit. On Start it picks a random skin, generates the cone it
 * wants, builds a display copy of that cone, and sets its patience and exit duration from the
 * flavour count and the current score. While InLine, Update walks it slot by slot along the shared
 * WaitingLine, and at the last slot it counts down its patience. A given cone, a timeout or Catch
 * ends the visit; LeaveLine frees the slot, scores the result and sends the kid along a named path
 * before destroying it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;

public class Kid : MonoBehaviour {
	public float Speed = 10;
	public float ExitDuration = 10;
	public float TimeoutWaitingIceCream = 3;
	public float TimeoutWaitingIceCream2 = 3;
	public float TimeoutWaitingIceCream3 = 3;
	/// <summary>
	/// Seconds of patience left at the counter; it is set in Start and counted down only in
	/// WaitingIceCream, and the timeout is ignored while the tutorial flag is on.
	/// </summary>
	float waitTimer;

	public GameObject IceCreamPos;

	enum State {
		InLine,
		WaitingIceCream,
		LeavingWithIceCream,
		LeavingWithoutIceCream
	}
    enum AskMode
    {
        WhenWaiting,
        LastPoint
    }

	State m_state;

	public ConeDescription coneDesc;
	public int coneSize = 1;

	Cone cone;
	WaitingLine m_pLine;
	int m_slot;
	Tweener m_movementTween = null;
	public List<Sprite> Skins = new List<Sprite>();
	int m_gender;
	int m_head;
	int m_shirt;
	int m_skin;
	public GameObject bubble;
	public GameObject coneHolder;
	public GameObject bubbleHappy;
	public GameObject bubbleUnhappy;
    /// <summary>
    /// How long the order bubble stays visible once counting starts; Start overwrites it with a
    /// random value from 4 to 6 seconds.
    /// </summary>
    float askTimer = 5.0f ;

    AskMode m_askMode;


	void Start () {
		m_pLine = Game.instance.waitingLine;
		// Every kid spawns at slot 0, which matches the default value of m_slot.
		transform.position = m_pLine.GetSlotPosition(0).position;

		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		sprite.sprite = Skins[UnityEngine.Random.Range(0, Skins.Count)];

		coneDesc = new ConeDescription();
		coneDesc.Generate();
		cone = Instantiate(coneDesc.coneTemplate);
		// Each flavour key is added as many times as its count, so the display cone matches the
		// order.
		foreach(KeyValuePair<Flavour, int> kv in coneDesc.flavours) {
			for (int i=0; i< kv.Value; ++i)
				cone.AddBall(kv.Key);
		}
		cone.transform.SetParent(coneHolder.transform, false);

		bubble.SetActive(false);
		bubbleHappy.SetActive(false);
		bubbleUnhappy.SetActive(false);

		// This counts distinct flavours, not balls: three flavours use the third timeout, two use
		// the second, and any other count uses the first.
		if (coneDesc.flavours.Count == 3)
			waitTimer = TimeoutWaitingIceCream3;
		else if (coneDesc.flavours.Count == 2)
			waitTimer = TimeoutWaitingIceCream2;
		else
			waitTimer = TimeoutWaitingIceCream;


		// Lower scores loosen the timing. Below 15000, waitTimer gains 2 and ExitDuration gains 5,
		// so an ExitDuration of 10 becomes 15. At a score of 30000, waitTimer is unchanged and
		// ExitDuration becomes 13.
		if (Game.instance.GetScore() < 15000) {
			waitTimer++;
			ExitDuration++;
		}
		if (Game.instance.GetScore() < 25000) {
			waitTimer++;
			ExitDuration++;
		}
		if (Game.instance.GetScore() < 40000) {
			ExitDuration++;
		}
		if (Game.instance.GetScore() < 75000) {
			ExitDuration++;
		}
		if (Game.instance.GetScore() < 120000) {
			ExitDuration++;
		}

        m_askMode = AskMode.LastPoint;

        askTimer = UnityEngine.Random.Range(4.0f, 6.0f);
	}

	// Update is called once per frame
	void Update () {
		switch (m_state) {
		case State.InLine :
			// A null tween means there is no move in progress, either at spawn or after a search
			// found no free slot, so the search is retried each frame.
			if (m_movementTween == null) {
				GoToNextAvailableSlot();
			}
                if (m_askMode == AskMode.LastPoint && bubble.activeSelf && !Game.instance.tutorial)
                {
                    askTimer -= Time.deltaTime ; 
                    if( askTimer <= 0.0f )
                    {
                        bubble.SetActive(false);
                    }
                }
			break;
		case State.WaitingIceCream :
			waitTimer -= Time.deltaTime;
			// Both ask modes count down here, continuing from any time already spent in line; the
			// bubble hides when the timer runs out, but only outside the tutorial.
			if ((m_askMode == AskMode.WhenWaiting || m_askMode == AskMode.LastPoint) && !Game.instance.tutorial) {
					askTimer -= Time.deltaTime;
					if (askTimer <= 0.0f) {
						bubble.SetActive(false);
					}
				}
			if (!Game.instance.tutorial) {
				if (waitTimer <= 0) {
					LeaveLine (false);
				}
			}
			break;
		case State.LeavingWithIceCream :
			break;
		case State.LeavingWithoutIceCream :
			break;
		}
	}

	public void GiveCone(Cone _cone) {
		// Handing over any cone ends the tutorial, even when this kid is not yet waiting.
		Game.instance.tutorial = false;
		// A cone given before the kid reaches the counter is destroyed, and the kid keeps its
		// state.
		if (m_state != State.WaitingIceCream) {
			Destroy(_cone.gameObject);
			return ;
		}
		bool hasIceCream = _cone.IsValid(coneDesc);
		if (hasIceCream) {
			_cone.transform.localPosition = Vector3.zero;
			_cone.transform.SetParent(IceCreamPos.transform, false);
		}
		else {
			Destroy(_cone.gameObject);
		}
		LeaveLine(hasIceCream);
	}

	public void Catch() {
		// Stops the line movement before the kid flies into the truck; the object is destroyed
		// only when the 0.5-second move finishes.
		m_movementTween.Kill();
		bubbleHappy.SetActive(false);
		transform.DOMove(Game.instance.truck.transform.position, 0.5f).OnComplete(() => {
			Destroy(gameObject);
		});
		Game.instance.truck.KidCatched();
		// The catch score, like the score for a served cone, is based on the capacity of the
		// ordered cone.
		Game.instance.AddScore (ScoreSource.Catch, coneDesc.coneTemplate.capacity);
		Game.instance.AddMonsterScore ();
        if (AudioScreams.Count > 0)
		GameAudio.GetGameAudio().PlayScream(AudioScreams[Random.Range(0, AudioScreams.Count)]);
	}

	void GoToNextAvailableSlot() {
		if (m_state != State.InLine)
			return;
		
		int slot;
		// When a slot is available, the path holds one waypoint per slot from m_slot+1 to slot.
		// For example, a move from 2 to 5 visits slots 3, 4 and 5, and its duration is Speed times
		// 3.
		if (m_pLine.GetNextAvailableSlot(m_slot, out slot)) {
			Vector3[] pathEnd = new Vector3[slot - m_slot];
			for (int i = (m_slot + 1); i < (slot + 1); ++i) {
				Transform tSlot = m_pLine.GetSlotPosition(i);
				pathEnd[i-m_slot-1] = tSlot.position;
			}
			m_movementTween = transform.DOPath(pathEnd, Speed * (slot - m_slot)).OnWaypointChange (
				(int index) => {
					// m_slot already holds the target slot here, because it is reassigned right
					// after the tween is built. The bubble shows at the waypoint whose index is
					// one less than the last slot index.
					if (m_askMode == AskMode.LastPoint && m_slot == m_pLine.GetLastSlotIndex() && index == (m_pLine.GetLastSlotIndex() - 1))
						bubble.SetActive(true);
				}).OnUpdate(() => {
				}
			).OnComplete(() => {
				// On arrival, reaching the last slot starts the wait, while any other slot
				// triggers another search so the kid keeps advancing.
				if (m_slot == (m_pLine.GetLastSlotIndex()))
				{
					m_state = State.WaitingIceCream;
					OnStartWaitingIceCream();
				}
				else
				{
					GoToNextAvailableSlot();
				}
			}).SetEase (Ease.Linear);
			if (m_askMode == AskMode.LastPoint && m_slot == (m_pLine.GetLastSlotIndex() - 1))
				bubble.SetActive(true);

			// The old slot is freed and the new one claimed before the move plays, so a kid behind
			// can start moving into the freed slot at once.
			m_pLine.SetFreeSlot (m_slot);
			m_slot = slot;
			m_pLine.SetUsedSlot(m_slot, this);
		}
		else {
			m_movementTween = null;
		}
	}

	void OnStartWaitingIceCream() {
		Game game = Game.instance;
		if (game.tutorial && game.desk.activeCone == null)
		{
			game.desk.coneProviders.First().StartAnim();
		}
        if (m_askMode == AskMode.WhenWaiting)
            bubble.SetActive(true);
	}
	/// <summary>
	/// Collects the world positions of the direct children named WayPoint under the named scene
	/// object, in child order.
	/// </summary>
	List<Vector3> GetPath(string name) {
		List<Vector3> result = new List<Vector3> ();
		GameObject pathObject = GameObject.Find (name);
		Transform parent = pathObject.GetComponent<Transform> ();
		foreach (Transform child in parent) {
			if (child.name == "WayPoint")
				result.Add (child.position);
		}
		return result;
	}

	void LeaveLine(bool hasIceCream) {
		bubble.SetActive (false);
		// The slot is freed at once, so the line can advance while this kid walks off.
		m_pLine.SetFreeSlot(m_slot);
		List<Vector3> path;
		if (hasIceCream) {
			m_state = State.LeavingWithIceCream;
			path = GetPath ("LeavingPathSuccess");

			bubbleHappy.SetActive(true);
			bubbleHappy.transform.DOShakeScale(Random.Range(1f, 5f), 2f, Random.Range (2, 5), 90).SetDelay(Random.Range(0f, 2f)).OnComplete(() => {
				bubbleHappy.SetActive(false);
			});

			Game.instance.AddScore (ScoreSource.Ice, coneDesc.coneTemplate.capacity);
		}
		else {
			m_state = State.LeavingWithoutIceCream;
			path = GetPath ("LeavingPathFailure");

			bubbleUnhappy.SetActive(true);
			bubbleUnhappy.transform.DOShakePosition(Random.Range(3f, 5f), 1.5f).OnComplete(() => {
				bubbleUnhappy.SetActive(false);
			});

			// A failed visit counts one loss instead of adding score.
			Game.instance.AddLoss(1);
		}
		// Replaces any movement tween; the kid is destroyed when the exit path finishes after
		// ExitDuration seconds.
		m_movementTween = transform.DOPath(path.ToArray(), ExitDuration).OnComplete(() => {
			Destroy (gameObject);
		}).SetEase (Ease.Linear);
	}

	// Sons
    public List<AudioClip> AudioScreams = new List<AudioClip>() ;
}
