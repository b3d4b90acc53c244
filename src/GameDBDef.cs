/// <summary>
/// One level record: its id string, solution text and slice of the best-moves byte table.
/// </summary>
public class GameDBDef
{
    public string Name;
    public string Id;
    public string Solution;
    public int WorldID;
    public string Comment;
    public int BestMovesOffset;
    public int BestMovesLen;
}
