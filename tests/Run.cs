using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in and the project keep their scene and state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host's frames for the tests.</summary>
static class Run
{
	/// <summary>A host whose app has started: avatar set, hand shapes in.</summary>
	public static Host Started()
	{
		Host host = new Host();
		Until(host, () => host.activity.ready && !host.Busy);
		return host;
	}

	public static void Until(Host host, Func<bool> done)
	{
		for (int i = 0; i < 5000 && !done(); i++)
		{
			host.Frame();
			if (PlayerLoop.Busy) Thread.Sleep(1);
		}
		Assert.True(done(), "the host did not get there");
	}

	public static void Idle(Host host) { Until(host, () => !host.Busy); }

	/// <summary>Sends each line, then runs until the app is idle again.</summary>
	public static void Send(Host host, params string[] lines)
	{
		foreach (string line in lines) host.Send(line);
		Idle(host);
	}

	/// <summary>Sends a line and runs until the sign has played for the given seconds.</summary>
	public static void PlayFor(Host host, string line, float seconds)
	{
		host.Send(line);
		Until(host, () => host.activity.playing);
		Frames(host, (int)Math.Round(seconds / Host.FrameTime));
	}

	public static void Frames(Host host, int count)
	{
		for (int i = 0; i < count; i++) host.Frame();
	}

	/// <summary>Runs the action as on a device in Brazil, whose culture writes decimals with ','.</summary>
	public static void InBrazil(Action action)
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
		try { action(); }
		finally { CultureInfo.CurrentCulture = culture; }
	}

	public static Transform Bone(Host host, string name) { return host.avatar.transform.FindDeepChild(name); }

	/// <summary>A file of the shipped data in stubs/data, or of the tests' own in tests/data.</summary>
	public static string Data(string path)
	{
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "data"))) dir = dir.Parent;
		return File.ReadAllText(Path.Combine(dir.FullName, path)).Trim();
	}

	public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
	{
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected.ToString("F4") + ", got " + actual.ToString("F4"));
	}

	public static void Near(float expected, float actual, float tolerance = 1e-3f)
	{
		Assert.True(Math.Abs(expected - actual) < tolerance, "expected " + expected + ", got " + actual);
	}
}
