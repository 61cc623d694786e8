/// <summary>
/// Which action earned points: Catch pays CatchPoints, Ice IcePoints.
/// </summary>
public enum ScoreSource {
	Catch,
	Ice
}
