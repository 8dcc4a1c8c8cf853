/*
 * Maps nine HttpVerbNames keys to colour space names such as DeviceRGB, with HttpVerbNames.D
 * mapped to an empty string.
 */
using System;
using System.Collections.Generic;

internal static class FontAliasTable
{
	private readonly static Dictionary<String, String> aliases = new Dictionary<String, String>()
	{
		{HttpVerbNames.arz, "DeviceRGB"},
		{HttpVerbNames.asa, "DeviceGray"},
		{HttpVerbNames.C, "DeviceCMYK"},
		{HttpVerbNames.D, string.Empty},
		{HttpVerbNames.t, "DeviceRGB"},
		{HttpVerbNames.M, "DeviceGray"},
		{HttpVerbNames.k, "DeviceGray"},
		{HttpVerbNames.e, "DeviceCMYK"},
		{HttpVerbNames.m, "DeviceColorantSep"},
	};

	public static String ResolveAlias(String name)
	{
		// An unknown name leaves result null, so the caller gets null and no exception.
		FontAliasTable.aliases.TryGetValue(name, out String result);
		return result;
	}
}
