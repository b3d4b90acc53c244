/// <summary>
/// One player's cell and colour, as the solution table's key is built from them.
/// </summary>
public class PlayerData
{
	public int posX;
	public int posY;
	public GameBoardItem.ItemColour color;
}
