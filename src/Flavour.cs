/// <summary>
/// Scoop flavours; Host casts pot indices 0 to 2 into them.
/// </summary>
public enum Flavour {
	Vanilla,
	Chocolate,
	Strawberry
}
