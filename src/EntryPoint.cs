/*
 * Hooks assembly resolution before starting the app. Both the static constructor and Main call
 * Register, and repeat calls are ignored.
 */
using System;
using System.Diagnostics;
using RenraDex.Base;

internal sealed class EntryPoint
{
	[STAThread]
	[DebuggerNonUserCode]
	public static void Main()
	{
		AssemblyResolver.Register();
		RenraDex.App.Main();
	}

	static EntryPoint()
	{
		AssemblyResolver.Register();
	}
}
