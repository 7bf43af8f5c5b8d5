/*
 * Finds the marker cell where a trade caravan should gather and supports the one-marker-per-map
 * checks. TryFindGatherCell resolves the caravan's map, takes the first live marker on it and the
 * first able caravan member, then accepts the marker only if IsUsableSpot passes every test.
 * FindActiveSpot and FindOtherActiveSpot scan the map's things of the marker def and return the
 * first spawned, undestroyed marker; the second skips a given instance. IsMapReady guards the
 * lookups against a null map or one missing any of the grids these checks read.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;
using Verse.AI.Group;

namespace TradeCaravanSpot
{
    internal static class TradeCaravanSpotUtility
    {
        private const string SpotDefName = "TCSpot_TradeGatheringMarker";

        public static bool TryFindGatherCell(LordJob_TradeWithColony job, out IntVec3 cell)
        {
            // Set before any return, so callers get an invalid cell on every false result.
            cell = IntVec3.Invalid;

            Map map = ResolveMap(job);
            if (!IsMapReady(map))
            {
                return false;
            }

            // Only the first live marker is considered; if it fails the checks, no other marker is
            // tried.
            Building_TradeCaravanSpot spot = FindActiveSpot(map);
            Pawn representative = ResolveRepresentativePawn(job, map);
            if (!IsUsableSpot(spot, map, representative))
            {
                return false;
            }

            cell = spot.Position;
            return true;
        }

        public static Building_TradeCaravanSpot FindActiveSpot(Map map)
        {
            if (!IsMapReady(map))
            {
                return null;
            }

            ThingDef spotDef = DefDatabase<ThingDef>.GetNamedSilentFail(SpotDefName);
            if (spotDef == null)
            {
                return null;
            }

            // Markers are found by def, so a thing of another class with this def is skipped by
            // the type test.
            List<Thing> things = map.listerThings.ThingsOfDef(spotDef);
            for (int i = 0; i < things.Count; i++)
            {
                if (things[i] is Building_TradeCaravanSpot spot)
                {
                    if (!spot.Destroyed && spot.Spawned && spot.Map == map)
                    {
                        return spot;
                    }
                }
            }

            return null;
        }

        public static Building_TradeCaravanSpot FindOtherActiveSpot(Map map, Building_TradeCaravanSpot ignoredSpot)
        {
            if (!IsMapReady(map))
            {
                return null;
            }

            ThingDef spotDef = DefDatabase<ThingDef>.GetNamedSilentFail(SpotDefName);
            if (spotDef == null)
            {
                return null;
            }

            List<Thing> things = map.listerThings.ThingsOfDef(spotDef);
            for (int i = 0; i < things.Count; i++)
            {
                // Skipping the given instance lets a marker that is already listed check for
                // others without finding itself.
                if (things[i] is Building_TradeCaravanSpot spot && ReferenceEquals(spot, ignoredSpot) == false)
                {
                    if (!spot.Destroyed && spot.Spawned && spot.Map == map)
                    {
                        return spot;
                    }
                }
            }

            return null;
        }

        private static Map ResolveMap(LordJob_TradeWithColony job)
        {
            // Prefers the lord manager's map; if that is unset, falls back to the map of the first
            // spawned member.
            Lord lord = job?.lord;
            if (lord != null && lord.lordManager != null && lord.lordManager.map != null)
            {
                return lord.lordManager.map;
            }

            List<Pawn> ownedPawns = lord?.ownedPawns;
            if (ownedPawns == null)
            {
                return null;
            }

            for (int i = 0; i < ownedPawns.Count; i++)
            {
                Pawn pawn = ownedPawns[i];
                if (pawn != null && pawn.Spawned && pawn.Map != null)
                {
                    return pawn.Map;
                }
            }

            return null;
        }

        public static bool IsMapReady(Map map)
        {
            return map != null
                && map.listerThings != null
                && map.thingGrid != null
                && map.edificeGrid != null
                && map.terrainGrid != null
                && map.fogGrid != null
                && map.reachability != null;
        }

        private static Pawn ResolveRepresentativePawn(LordJob_TradeWithColony job, Map map)
        {
            Lord lord = job?.lord;
            List<Pawn> ownedPawns = lord?.ownedPawns;
            if (ownedPawns == null)
            {
                return null;
            }

            for (int i = 0; i < ownedPawns.Count; i++)
            {
                Pawn pawn = ownedPawns[i];
                // The first spawned, living, conscious member on the target map stands in for the
                // caravan in the danger and path checks; with no such member, the spot is
                // rejected.
                if (pawn != null && pawn.Spawned && pawn.Map == map && pawn.Dead == false && pawn.Downed == false)
                {
                    return pawn;
                }
            }

            return null;
        }

        private static bool IsUsableSpot(Building_TradeCaravanSpot spot, Map map, Pawn representative)
        {
            if (spot == null || !IsMapReady(map) || spot.Destroyed || !spot.Spawned || spot.Map != map)
            {
                return false;
            }

            IntVec3 cell = spot.Position;
            if (!cell.IsValid || !cell.InBounds(map) || cell.Fogged(map) || !cell.Standable(map))
            {
                return false;
            }

            Faction faction = Faction.OfPlayer;
            if (faction == null || spot.IsForbidden(faction))
            {
                return false;
            }

            // The marker must connect to some map edge, passing through doors; for example, a cell
            // in a walled room with no door fails.
            TraverseParms mapParms = TraverseParms.For(TraverseMode.PassDoors);
            if (!map.reachability.CanReachMapEdge(cell, mapParms))
            {
                return false;
            }

            if (representative == null)
            {
                return false;
            }

            // Only deadly danger for this pawn rejects the cell; lesser danger still passes.
            if (cell.GetDangerFor(representative, map) == Danger.Deadly)
            {
                return false;
            }

            // Pathing uses the pawn's own abilities, accepts up to deadly danger, passes doors,
            // and must end on the marker cell itself.
            TraverseParms representativeParms = TraverseParms.For(representative, Danger.Deadly, TraverseMode.PassDoors);
            return map.reachability.CanReach(representative.Position, cell, PathEndMode.OnCell, representativeParms);
        }
    }
}
