using DrunkLib.Input;

internal sealed partial class SortedMoveList
{
    /// <summary>
    /// Longer sequences come first, so a move is matched before the shorter moves it ends with.
    /// </summary>
    private static int GetOrderKey(Move move)
    {
        return move.Sequence.Length;
    }
}
