/// <summary>
/// Layer numbers of the two sides (heroes and allies on PLAYER, villains on ENEMY), and the
/// ignore mask for ground queries (Utils.GetHeightAt), which leaves out the figure layers.
/// </summary>
public enum Layers
{
	PLAYER = 9,
	ENEMY = 10,
	PLAYER_QUERY = 62982,
}
