/*
 * Decides whether the marker tool may act on a cell. It tests, in order: the map is ready and the
 * cell is in bounds; no live marker is already on the map; the cell is explored; it is standable;
 * and it holds no building. Each failure after the first carries a reason text, while the first
 * returns a bare refusal.
 */
using Verse;

namespace TradeCaravanSpot
{
    internal static class TradeCaravanSpotPlacementUtility
    {
        public static AcceptanceReport CanPlaceAt(IntVec3 cell, Map map)
        {
            if (!TradeCaravanSpotUtility.IsMapReady(map) || !cell.IsValid || !cell.InBounds(map))
            {
                return false;
            }

            if (TradeCaravanSpotUtility.FindActiveSpot(map) != null)
            {
                return "Only one trade caravan spot can be active on a map.";
            }

            if (cell.Fogged(map))
            {
                return "Cannot place in unexplored areas.";
            }

            if (!cell.Standable(map))
            {
                return "Must be placed on a standable cell.";
            }

            if (cell.GetEdifice(map) != null)
            {
                return "Cannot place on a building.";
            }

            return true;
        }
    }
}
