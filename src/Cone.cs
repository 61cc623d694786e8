using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Cone : MonoBehaviour {
	public int capacity = 1;
	public Ball ballTemplate;
	public float ballSpacing = 0.5f;
	public Collider2D col;

	List<Ball> balls = new List<Ball>();

	public bool isFull { get { return balls.Count >= capacity; } }

	void Awake() {
		col = GetComponent<Collider2D>();
	}

	public void AddBall(Flavour flavour) {
		Ball ball = Instantiate(ballTemplate);
		ball.flavour = flavour;
		AddBall(ball);
	}

	// The scoops are stacked on top of the cone.
	public void AddBall(Ball ball) {
		ball.transform.SetParent(transform, false);
		ball.transform.localPosition = new Vector3(0, ballSpacing * (balls.Count + 1), 0);
		balls.Add(ball);
	}

	// The same capacity and the same number of scoops of each flavour.
	public bool IsValid(ConeDescription desc) {
		return capacity == desc.coneTemplate.capacity && balls.Count == desc.flavours.Values.Sum()
			&& desc.flavours.All(kv => balls.Count(b => b.flavour == kv.Key) == kv.Value);
	}
}
