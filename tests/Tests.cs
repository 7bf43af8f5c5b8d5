/*
 * Tests of the mod's jobs as the host joins them, then of the placement refusals and of the
 * cases where the caravan keeps its own gathering spot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HarmonyLib;
using RimWorld;
using Verse;
using Verse.AI.Group;
using Xunit;

namespace TradeCaravanSpot.Tests
{
    public class Tests
    {
        /// <summary>
        /// Static, so the mod folder is loaded once and every test shares this one tool instance
        /// and the def registry it filled.
        /// </summary>
        private static readonly Designator Tool = ModLoader.LoadMod(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", ".."))[0];
        /// <summary>
        /// Null if the mod's Defs lack this defName, which would make every test that spawns a
        /// marker fail.
        /// </summary>
        private static readonly ThingDef SpotDef = DefDatabase<ThingDef>.GetNamedSilentFail("TCSpot_TradeGatheringMarker");

        /// <summary>
        /// Rows are separated by '/', the first being z = 0, so "..../...." is a 4 by 2 floor;
        /// setting CurrentMap is what points the shared Tool at this map.
        /// </summary>
        private static Map MakeMap(string rows, out List<Pawn> caravan)
        {
            Map map = Map.FromText(rows.Split('/'), out caravan);
            Find.CurrentMap = map;
            return map;
        }

        [Fact]
        public void LoadingResolvesTheDefRegistersTheToolAndPatchesTheTradeJob()
        {
            Assert.Equal("TradeCaravanSpot.Building_TradeCaravanSpot", SpotDef.thingClass.FullName);
            Assert.NotNull(SpotDef.uiIcon);
            Assert.Equal("TradeCaravanSpot.Designator_PlaceTradeCaravanSpot", Tool.GetType().FullName);
            Assert.Equal("Trade caravan spot", Tool.defaultLabel);
            // Harmony lists the ids of every owner patching CreateGraph; the mod's id must be
            // among them for caravans to be redirected.
            Patches patches = Harmony.GetPatchInfo(AccessTools.Method(typeof(LordJob_TradeWithColony), "CreateGraph"));
            Assert.Contains("quavero.tradecaravanspot", patches.Owners);
        }

        [Fact]
        public void ToolSpawnsOnePlayerOwnedMarkerOnAGoodCell()
        {
            Map map = MakeMap("..../....", out _);
            Tool.DesignateSingleCell(new IntVec3(2, 0, 1));
            Thing spot = Assert.Single(map.listerThings.ThingsOfDef(SpotDef));
            Assert.Equal(new IntVec3(2, 0, 1), spot.Position);
            Assert.Same(Faction.OfPlayer, spot.Faction);
        }

        [Fact]
        public void SecondMarkerOnAMapVanishesAndTheFirstStays()
        {
            Map map = MakeMap("..../....", out _);
            Thing first = GenSpawn.Spawn(ThingMaker.MakeThing(SpotDef), new IntVec3(0, 0, 0), map);
            // Both spawns bypass the tool; the test expects the marker's own code to destroy the
            // later one and keep only the first registered.
            Thing second = GenSpawn.Spawn(ThingMaker.MakeThing(SpotDef), new IntVec3(3, 0, 1), map);
            Assert.True(second.Destroyed);
            Assert.Same(first, Assert.Single(map.listerThings.ThingsOfDef(SpotDef)));
        }

        [Fact]
        public void TradeCaravanGathersAtTheMarker()
        {
            Map map = MakeMap("c.../..../....", out List<Pawn> caravan);
            Tool.DesignateSingleCell(new IntVec3(3, 0, 2));
            // The job gets the pawn's cell (0,0) as its spot, so a FlagLoc of (3,2) shows the
            // patched graph put the marker there instead.
            Lord lord = LordMaker.MakeNewLord(new LordJob_TradeWithColony(caravan[0].Position), map, caravan);
            Assert.Equal(new IntVec3(3, 0, 2), lord.Graph.StartingToil.FlagLoc);
        }

        [Theory]
        [InlineData(9, 9, false, null)]
        [InlineData(1, 1, true, "Only one trade caravan spot can be active on a map.")]
        [InlineData(0, 0, false, "Cannot place in unexplored areas.")]
        [InlineData(2, 0, false, "Must be placed on a standable cell.")]
        [InlineData(3, 0, false, "Cannot place on a building.")]
        public void ToolRefusesBadCellsWithTheirReasonAndSpawnsNothing(int x, int z, bool markerExists, string reason)
        {
            // Row z = 0 is fog, floor, wall, door; row z = 1 is floor. (9,9) is off the map and
            // expects no reason; (1,1) is refused only for the marker at (0,1); the door is
            // standable here but holds a building.
            Map map = MakeMap("?.#+/....", out _);
            if (markerExists)
            {
                GenSpawn.Spawn(ThingMaker.MakeThing(SpotDef), new IntVec3(0, 0, 1), map);
            }

            int before = map.listerThings.ThingsOfDef(SpotDef).Count;
            AcceptanceReport report = Tool.CanDesignateCell(new IntVec3(x, 0, z));
            // Called even after a refusal; the unchanged count checks that designating spawns
            // nothing on its own.
            Tool.DesignateSingleCell(new IntVec3(x, 0, z));
            Assert.False(report.Accepted);
            Assert.Equal(reason, report.Reason);
            Assert.Equal(before, map.listerThings.ThingsOfDef(SpotDef).Count);
        }

        [Theory]
        [InlineData("c.../..../....", 2, 1, "forbidden")]
        [InlineData("....../.####./.#c.#./.####./......", 3, 2, "")]
        [InlineData("c.../.!../....", 1, 1, "")]
        [InlineData("c.../..../....", 2, 1, "downed")]
        [InlineData("c.../..../....", 2, 1, "dead")]
        [InlineData("...../.###./.#c#./.###./.....", 0, 0, "")]
        public void CaravanKeepsItsOwnSpotWhenTheMarkerIsNotUsable(string rows, int x, int z, string change)
        {
            // Each row makes the marker unusable and expects the pawn's own cell: a forbidden
            // marker; a marker at (3,2) walled in with the pawn, so it cannot reach the map edge;
            // a marker on deadly terrain; a downed or dead pawn; a pawn at (2,2) walled off from
            // the marker at (0,0).
            Map map = MakeMap(rows, out List<Pawn> caravan);
            Thing spot = GenSpawn.Spawn(ThingMaker.MakeThing(SpotDef), new IntVec3(x, 0, z), map);
            spot.SetForbidden(change == "forbidden");
            caravan[0].Downed = change == "downed";
            caravan[0].Dead = change == "dead";
            Lord lord = LordMaker.MakeNewLord(new LordJob_TradeWithColony(caravan[0].Position), map, caravan);
            Assert.Equal(caravan[0].Position, lord.Graph.StartingToil.FlagLoc);
        }
    }
}
