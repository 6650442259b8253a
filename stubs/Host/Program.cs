// Stand-in for the host program's start: about 30 frames a second; each input line "Method argument"
// goes to the app once it is ready and idle; after the input ends it runs until nothing plays or
// downloads.
using System;
using System.Collections.Concurrent;
using System.Threading;

public static class Program
{
	public static void Main()
	{
		Host host = new Host();
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) if (line.Trim().Length > 0) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		while (!(host.activity.ready && !host.Busy && lines.IsCompleted))
		{
			string line;
			if (host.activity.ready && !host.Busy && lines.TryTake(out line)) host.Send(line);
			host.Frame();
			Thread.Sleep(TimeSpan.FromSeconds(Host.FrameTime));
		}
	}
}
