/// <summary>
/// The next move of a board item; GameBoardItem.Clone copies its public fields.
/// </summary>
public class MoveStep
{
}
