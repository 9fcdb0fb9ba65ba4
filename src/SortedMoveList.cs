using System.Collections.Generic;
using System.Linq;
using DrunkLib.Input;

/// <summary>
/// Holds a set of moves ordered from the highest to the lowest key.
/// </summary>
internal sealed partial class SortedMoveList
{
    private Move[] moves;

    public SortedMoveList(IEnumerable<Move> source)
    {
        // Moves are sorted once here, highest key first, and the order is kept for the life of the
        // list.
        moves = source.OrderByDescending(GetOrderKey).ToArray();
    }
}
