/*
 * Runs before a trade caravan's gathering graph is built and, when a usable marker exists, writes
 * its cell into the job's gathering spot first; any error is swallowed.
 */
using HarmonyLib;
using RimWorld;

namespace TradeCaravanSpot.Patches
{
    [HarmonyPatch(typeof(LordJob_TradeWithColony), "CreateGraph")]
    internal static class LordJob_TradeWithColony_CreateGraph_Patch
    {
        private static void Prefix(LordJob_TradeWithColony __instance)
        {
            try
            {
                if (TradeCaravanSpotUtility.TryFindGatherCell(__instance, out var cell))
                {
                    TradeCaravanLordJobSpotAccess.TrySet(__instance, cell);
                }
            }
            catch
            {
                // This mod must never crash the vanilla trade flow.
            }
        }
    }
}
