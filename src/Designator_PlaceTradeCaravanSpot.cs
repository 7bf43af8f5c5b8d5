/*
 * Provides the map tool that places the marker. The constructor takes the label, description and
 * icon from the marker def when that def loads, and uses fallback text otherwise. Each click
 * passes the shared placement rules before a player-owned marker is spawned. While the tool is
 * selected, the cell under the mouse is outlined.
 */
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse;

namespace TradeCaravanSpot
{
    public class Designator_PlaceTradeCaravanSpot : Designator
    {
        /// <summary>
        /// The def is looked up on every access without throwing, so a missing def yields null and
        /// disables the tool instead of failing.
        /// </summary>
        private static ThingDef SpotDef
        {
            get
            {
                return DefDatabase<ThingDef>.GetNamedSilentFail("TCSpot_TradeGatheringMarker");
            }
        }

        public Designator_PlaceTradeCaravanSpot()
        {
            ThingDef spotDef = SpotDef;
            defaultLabel = spotDef != null ? spotDef.LabelCap.ToString() : "trade caravan spot";
            defaultDesc = spotDef != null ? spotDef.description : "Marks a clear place for visiting trade caravans to gather.";
            icon = TryGetIcon(spotDef);
            useMouseIcon = true;
            soundSucceeded = DefDatabase<SoundDef>.GetNamedSilentFail("Designate_PlaceBuilding");
        }

        public override AcceptanceReport CanDesignateCell(IntVec3 cell)
        {
            if (SpotDef == null)
            {
                return false;
            }

            return TradeCaravanSpotPlacementUtility.CanPlaceAt(cell, Map);
        }

        public override void DesignateSingleCell(IntVec3 cell)
        {
            ThingDef spotDef = SpotDef;
            // Repeats the placement check so nothing spawns when the def, the map or the cell is
            // not acceptable, for example when a marker already exists.
            if (spotDef == null || Map == null || !CanDesignateCell(cell).Accepted)
            {
                return;
            }

            Thing spotThing = ThingMaker.MakeThing(spotDef);
            if (spotThing != null)
            {
                spotThing.SetFaction(Faction.OfPlayer);
                GenSpawn.Spawn(spotThing, cell, Map);
            }
        }

        public override void SelectedUpdate()
        {
            Map map = Map;
            IntVec3 mouseCell = UI.MouseCell();
            if (map != null && mouseCell.IsValid && mouseCell.InBounds(map))
            {
                List<IntVec3> cells = new List<IntVec3> { mouseCell };
                GenDraw.DrawFieldEdges(cells);
            }
        }

        private static Texture2D TryGetIcon(ThingDef spotDef)
        {
            if (spotDef == null)
            {
                return null;
            }

            // Any exception while reading the icon leaves the tool without one instead of breaking
            // construction.
            try
            {
                return spotDef.uiIcon;
            }
            catch
            {
                return null;
            }
        }
    }
}
