/*
 * Stand-in for the one HarmonyX member the plugin calls that Lib.Harmony lacks: PatchAll(Type)
 * applies the patch methods of one class. It hands on to Lib.Harmony's class processor.
 */
using System;

namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();
    }
}
