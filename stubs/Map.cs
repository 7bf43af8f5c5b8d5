/*
 * Stand-in for RimWorld, not the game: cells, a map with its grids, the cell queries the mod
 * reads, and reachability as a flood fill over standable cells. FromText reads one character a
 * cell, row n being z = n: '.' floor, '#' wall, '+' door, '?' fog, '!' deadly, 'c' a caravan pawn.
 */
using System;
using System.Collections.Generic;
using Verse.AI;

namespace Verse
{
    public struct IntVec3
    {
        public static readonly IntVec3 Invalid = new IntVec3(-1000, -1000, -1000);

        public int x;
        public int y;
        public int z;

        public IntVec3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public bool IsValid { get { return y >= 0; } }

        public override string ToString()
        {
            // Prints only x and z, e.g. (2, 1); RimWorld's IntVec3 prints all three coordinates.
            return "(" + x + ", " + z + ")";
        }
    }

    public enum Danger
    {
        None,
        Deadly
    }

    public enum TraverseMode
    {
        PassDoors
    }

    // Every caller passes doors and accepts deadly danger, as the flood fill does.
    public struct TraverseParms
    {
        public static TraverseParms For(TraverseMode mode)
        {
            return default;
        }

        public static TraverseParms For(Pawn pawn, Danger maxDanger, TraverseMode mode)
        {
            return default;
        }
    }

    public class ListerThings
    {
        internal readonly Dictionary<ThingDef, List<Thing>> byDef = new Dictionary<ThingDef, List<Thing>>();

        public List<Thing> ThingsOfDef(ThingDef def)
        {
            return byDef.TryGetValue(def, out List<Thing> things) ? things : new List<Thing>();
        }
    }

    public class Map
    {
        private static readonly Dictionary<char, ThingDef> Defs = new Dictionary<char, ThingDef>
        {
            { '#', new ThingDef { thingClass = typeof(Building), passability = Traversability.Impassable } },
            { '+', new ThingDef { thingClass = typeof(Building), passability = Traversability.PassThroughOnly } },
            { 'c', new ThingDef { thingClass = typeof(Pawn) } }
        };

        public readonly IntVec3 Size;
        public readonly ListerThings listerThings = new ListerThings();
        public readonly List<Thing>[] thingGrid;
        public readonly Building[] edificeGrid;
        public readonly bool[] terrainGrid;
        public readonly bool[] fogGrid;
        public readonly Reachability reachability;
        public readonly AI.Group.LordManager lordManager = new AI.Group.LordManager();

        public Map(int width, int height)
        {
            Size = new IntVec3(width, 1, height);
            thingGrid = new List<Thing>[width * height];
            edificeGrid = new Building[width * height];
            terrainGrid = new bool[width * height];
            fogGrid = new bool[width * height];
            reachability = new Reachability(this);
            lordManager.map = this;
        }

        public static Map FromText(string[] rows, out List<Pawn> caravan)
        {
            Map map = new Map(rows[0].Length, rows.Length);
            caravan = new List<Pawn>();
            for (int i = 0; i < map.thingGrid.Length; i++)
            {
                IntVec3 cell = new IntVec3(i % map.Size.x, 0, i / map.Size.x);
                char c = rows[cell.z][cell.x];
                map.thingGrid[i] = new List<Thing>();
                map.fogGrid[i] = c == '?';
                map.terrainGrid[i] = c == '!';
                if (Defs.TryGetValue(c, out ThingDef def) && GenSpawn.Spawn(ThingMaker.MakeThing(def), cell, map) is Pawn pawn)
                {
                    caravan.Add(pawn);
                }
            }

            return map;
        }

        public int CellToIndex(IntVec3 cell)
        {
            return cell.z * Size.x + cell.x;
        }

        internal void Register(Thing thing, bool add)
        {
            if (!listerThings.byDef.TryGetValue(thing.def, out List<Thing> things))
            {
                listerThings.byDef[thing.def] = things = new List<Thing>();
            }

            int index = CellToIndex(thing.Position);
            if (add)
            {
                things.Add(thing);
                thingGrid[index].Add(thing);
                edificeGrid[index] = thing as Building ?? edificeGrid[index];
            }
            else
            {
                things.Remove(thing);
                thingGrid[index].Remove(thing);
                edificeGrid[index] = edificeGrid[index] == thing ? null : edificeGrid[index];
            }
        }
    }

    public static class GridsUtility
    {
        public static bool InBounds(this IntVec3 cell, Map map)
        {
            return cell.x >= 0 && cell.z >= 0 && cell.x < map.Size.x && cell.z < map.Size.z;
        }

        public static bool Fogged(this IntVec3 cell, Map map)
        {
            return map.fogGrid[map.CellToIndex(cell)];
        }

        public static bool Standable(this IntVec3 cell, Map map)
        {
            // Only an impassable thing blocks here, so a door cell counts as standable; in
            // RimWorld any thing whose passability is not Standable, doors included, makes the
            // cell not standable.
            return cell.InBounds(map) && !map.thingGrid[map.CellToIndex(cell)].Exists(t => t.def.passability == Traversability.Impassable);
        }

        public static Building GetEdifice(this IntVec3 cell, Map map)
        {
            return map.edificeGrid[map.CellToIndex(cell)];
        }

        public static Danger GetDangerFor(this IntVec3 cell, Pawn pawn, Map map)
        {
            return map.terrainGrid[map.CellToIndex(cell)] ? Danger.Deadly : Danger.None;
        }
    }

    public class Reachability
    {
        private readonly Map map;

        public Reachability(Map map)
        {
            this.map = map;
        }

        public bool CanReachMapEdge(IntVec3 cell, TraverseParms traverseParams)
        {
            return Flood(cell, c => c.x == 0 || c.z == 0 || c.x == map.Size.x - 1 || c.z == map.Size.z - 1);
        }

        public bool CanReach(IntVec3 start, IntVec3 dest, PathEndMode peMode, TraverseParms traverseParams)
        {
            return Flood(start, c => c.Equals(dest));
        }

        private bool Flood(IntVec3 start, Func<IntVec3, bool> goal)
        {
            HashSet<IntVec3> seen = new HashSet<IntVec3> { start };
            Queue<IntVec3> open = new Queue<IntVec3>(seen);
            while (open.Count > 0)
            {
                IntVec3 cell = open.Dequeue();
                if (goal(cell))
                {
                    return true;
                }

                for (int i = 0; i < 4; i++)
                {
                    IntVec3 next = new IntVec3(cell.x + (i == 0 ? 1 : i == 1 ? -1 : 0), 0, cell.z + (i == 2 ? 1 : i == 3 ? -1 : 0));
                    if (next.Standable(map) && seen.Add(next))
                    {
                        open.Enqueue(next);
                    }
                }
            }

            return false;
        }
    }
}

namespace Verse.AI
{
    public enum PathEndMode
    {
        OnCell
    }
}
