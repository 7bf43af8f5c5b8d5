/*
 * Uses reflection to write a cell into the private gathering-spot field of a trade job; the field
 * is looked up once, when the class is first used. TrySet returns false when the job, the cell or
 * the field is missing, or when the write throws.
 */
using System;
using System.Reflection;
using HarmonyLib;
using RimWorld;
using Verse;

namespace TradeCaravanSpot
{
    internal static class TradeCaravanLordJobSpotAccess
    {
        private static readonly FieldInfo ChillSpotField = AccessTools.Field(typeof(LordJob_TradeWithColony), "chillSpot");

        public static bool TrySet(LordJob_TradeWithColony job, IntVec3 cell)
        {
            if (job == null || !cell.IsValid || ChillSpotField == null)
            {
                return false;
            }

            try
            {
                ChillSpotField.SetValue(job, cell);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
