// Stand-in for the one overload that HarmonyX has and Lib.Harmony lacks: patching the patches of one class.
using System;

namespace HarmonyLib
{
	public static class HarmonyExtensions
	{
		public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();
	}
}
