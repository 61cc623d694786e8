using UnityEngine;

public class Game : MonoBehaviour {
	public static Game instance;

	public WaitingLine waitingLine;
	public IceTruck truck;
	public DeskManager desk;
	public Kid kidTemplate;
	public float SpawnInterval = 8;
	public int IcePoints = 1000;
	public int CatchPoints = 2000;

	public bool tutorial = true;
	public int monsterScore;
	public int losses;

	int score;
	float spawnTimer;

	void Awake () {
		instance = this;
	}

	void Start () {
		GameAudio.GetGameAudio().PlayNextMusic();
		GameAudio.GetGameAudio().PlayAmbiant();
	}

	// A kid appears at each interval while the first slot of the line is free.
	void Update () {
		spawnTimer -= Time.deltaTime;
		int slot;
		if (spawnTimer <= 0 && waitingLine.GetNextAvailableSlot(0, out slot)) {
			Instantiate(kidTemplate);
			spawnTimer = SpawnInterval;
		}
	}

	public int GetScore() {
		return score;
	}

	// The points of the source times the capacity of the kid's cone.
	public void AddScore(ScoreSource source, int capacity) {
		score += (source == ScoreSource.Catch ? CatchPoints : IcePoints) * capacity;
	}

	public void AddMonsterScore() {
		monsterScore++;
	}

	public void AddLoss(int count) {
		losses += count;
	}
}
