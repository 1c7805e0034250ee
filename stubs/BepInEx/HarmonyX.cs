/*
 * Stand-in for the two HarmonyX calls that Lib.Harmony lacks (BepInEx ships HarmonyX, which is not served); each
 * hands on to Lib.Harmony.
 */
using System;
using HarmonyLib;

public static class HarmonyXExtensions
{
    // Applies the patch methods that the type declares with their own [HarmonyPatch] attributes.
    public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();

    public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
