/*
 * After a marker spawns, it removes itself without a trace if another live marker is already on
 * the same map.
 */
using Verse;

namespace TradeCaravanSpot
{
    public class Building_TradeCaravanSpot : Building
    {
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);

            if (TradeCaravanSpotUtility.FindOtherActiveSpot(map, this) != null)
            {
                Destroy(DestroyMode.Vanish);
            }
        }
    }
}
