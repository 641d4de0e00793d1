/// <summary>
/// Two integer components, x and y, with no other members.
/// </summary>
public struct IntVector2 {
	public int x;
	public int y;
}
