/*
 * Stand-in for RimWorld, not the game: the player's faction and forbidding, the trade caravan's
 * job whose graph starts at its gathering spot, and lords that own pawns, made as the game
 * makes them, which builds the job's graph.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI.Group;

namespace RimWorld
{
    public class Faction
    {
        public static readonly Faction OfPlayer = new Faction();
    }

    public static class ForbidUtility
    {
        public static bool IsForbidden(this Thing thing, Faction faction)
        {
            return faction == Faction.OfPlayer && thing.forbidden;
        }

        public static void SetForbidden(this Thing thing, bool value)
        {
            thing.forbidden = value && thing.def.forbiddable;
        }
    }

    public class LordJob_TradeWithColony : LordJob
    {
        private IntVec3 chillSpot;

        public LordJob_TradeWithColony(IntVec3 chillSpot)
        {
            this.chillSpot = chillSpot;
        }

        public override StateGraph CreateGraph()
        {
            return new StateGraph { StartingToil = new LordToil { FlagLoc = chillSpot } };
        }
    }
}

namespace Verse.AI.Group
{
    public abstract class LordJob
    {
        public Lord lord;

        public abstract StateGraph CreateGraph();
    }

    public class LordToil
    {
        public IntVec3 FlagLoc;
    }

    public class StateGraph
    {
        public LordToil StartingToil;
    }

    public class LordManager
    {
        public Map map;
    }

    public class Lord
    {
        public LordManager lordManager;
        public List<Pawn> ownedPawns = new List<Pawn>();
        public StateGraph Graph;
    }

    public static class LordMaker
    {
        public static Lord MakeNewLord(LordJob lordJob, Map map, IEnumerable<Pawn> startingPawns)
        {
            Lord lord = new Lord { lordManager = map.lordManager };
            lord.ownedPawns.AddRange(startingPawns);
            lordJob.lord = lord;
            lord.Graph = lordJob.CreateGraph();
            return lord;
        }
    }
}
