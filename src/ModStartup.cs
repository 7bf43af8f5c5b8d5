/*
 * Applies all Harmony patches in this assembly at game startup; any exception is logged, and
 * the game then runs unpatched.
 */
using HarmonyLib;
using Verse;

namespace TradeCaravanSpot
{
    [StaticConstructorOnStartup]
    public static class ModStartup
    {
        static ModStartup()
        {
            try
            {
                new Harmony("quavero.tradecaravanspot").PatchAll();
            }
            catch (System.Exception exception)
            {
                // Startup integration stays best effort if RimWorld changes around us.
                Log.Error("TradeCaravanSpot: " + exception);
            }
        }
    }
}
