/*
 * The example host: loads the mod folder as RimWorld would, then plays the game's side on a map
 * read from a text file, with the actions the README lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RimWorld;
using Verse;
using Verse.AI.Group;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Climbs four folders from the build output, e.g. from example/bin/Debug/<framework>/
            // to the folder that holds example/, which LoadMod then reads for Assemblies, Defs,
            // Patches and Textures.
            string modFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", ".."));
            // Only the first designator the patches register is used; if they register none,
            // indexing [0] throws.
            Designator tool = ModLoader.LoadMod(modFolder)[0];
            Console.WriteLine("Tool: " + tool.defaultLabel + ": " + tool.defaultDesc + " Icon: " + (tool.icon != null));

            // args[0] is the map file; each 'c' cell becomes a pawn in caravan, ordered row by row
            // from z = 0 and left to right within a row.
            Map map = Map.FromText(File.ReadAllLines(args[0]), out List<Pawn> caravan);
            // Must be set before any tool call, because Designator.Map reads Find.CurrentMap.
            Find.CurrentMap = map;
            ThingDef spotDef = DefDatabase<ThingDef>.GetNamedSilentFail("TCSpot_TradeGatheringMarker");
            for (int i = 1; i < args.Length; i++)
            {
                // Each later argument is an action such as place:2,1, split into [place, 2, 1]; a
                // bare action like arrive has one part and gets IntVec3.Invalid.
                string[] parts = args[i].Split(':', ',');
                IntVec3 cell = parts.Length == 3 ? new IntVec3(int.Parse(parts[1]), 0, int.Parse(parts[2])) : IntVec3.Invalid;
                if (parts[0] == "place")
                {
                    UI.mouseCell = cell;
                    // Reset so the printed outline holds only what this SelectedUpdate drew; if it
                    // draws nothing, an empty outline prints.
                    GenDraw.lastFieldEdges = new List<IntVec3>();
                    tool.SelectedUpdate();
                    AcceptanceReport report = tool.CanDesignateCell(cell);
                    Console.WriteLine("Outlined " + string.Join(" ", GenDraw.lastFieldEdges) + "; place at " + cell + ": "
                        + (report.Accepted ? "accepted" : "refused " + report.Reason));
                    if (report.Accepted)
                    {
                        tool.DesignateSingleCell(cell);
                    }
                }
                else if (parts[0] == "spawn")
                {
                    // Spawns straight onto the map without the tool's checks, so whether a second
                    // marker stays is decided by the marker's own spawn code.
                    Thing other = GenSpawn.Spawn(ThingMaker.MakeThing(spotDef), cell, map);
                    Console.WriteLine("Spawned a marker at " + cell + ": " + (other.Spawned ? "stayed" : "vanished"));
                }
                else if (parts[0] == "forbid")
                {
                    // Forbids the first listed marker; with no marker on the map this throws.
                    map.listerThings.ThingsOfDef(spotDef)[0].SetForbidden(true);
                }
                else if (parts[0] == "arrive")
                {
                    // The caravan's first pawn cell is handed to the job as its gathering spot, so
                    // FlagLoc differs from it only when the mod redirects the graph.
                    Lord lord = LordMaker.MakeNewLord(new LordJob_TradeWithColony(caravan[0].Position), map, caravan);
                    Console.WriteLine("A trade caravan arrives at " + caravan[0].Position + " and gathers at " + lord.Graph.StartingToil.FlagLoc);
                }
            }
        }
    }
}
