// The phone: starts the app's launcher activity on the stand-in device (stubs/android, StandIn.Device) and
// runs input commands from stdin, one per line, printing the screen after each.
using System;
using System.Globalization;
using System.IO;
using StandIn;

/// <summary>
/// Builds the device from --data and --location and launches the app. It then runs each stdin line
/// through Run and prints the screen after it. Errors are printed unwrapped, and the loop ends on
/// quit, at end of input, or when the app finishes.
/// </summary>
static class Program
{
	const string Usage = "commands: tap ID | tap LIST/POS/ID | type ID TEXT | item LIST POS | scroll LIST POS | slide ID N | dialog TEXT | back | location LAT LNG | picture FILE | wait [S] | screen | quit";

	static int Main(string[] args)
	{
		string data = "data";
		double? lat = null, lng = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--location" && i + 1 < args.Length)
			{
				var p = args[++i].Split(',');
				lat = double.Parse(p[0], CultureInfo.InvariantCulture);
				lng = double.Parse(p[1], CultureInfo.InvariantCulture);
			}
			else { Console.Error.WriteLine("usage: device [--data DIR] [--location LAT,LNG]\n" + Usage); return 2; }
		}
		var device = new Device(data, lat, lng);
		device.Launch(typeof(garmetec.Activity99Start).Assembly);
		Console.Write(device.Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			try { Run(device, line); }
			catch (Exception e)
			{
				while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message.Replace('\n', ' '));
			}
			Console.Write(device.Screen());
			if (device.Finished) break;
		}
		device.Quit();
		Environment.Exit(0);
		return 0;
	}

	static void Run(Device d, string line)
	{
		var w = line.Split(' ', 2);
		string rest = w.Length > 1 ? w[1].Trim() : "";
		string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var ci = CultureInfo.InvariantCulture;
		switch (w[0])
		{
			case "tap": d.Tap(rest); break;
			case "type": d.Type(a[0], rest.Length > a[0].Length ? rest.Substring(a[0].Length + 1) : ""); break;
			case "item": d.Item(a[0], int.Parse(a[1])); break;
			case "scroll": d.Scroll(a[0], int.Parse(a[1])); break;
			case "slide": d.Slide(a[0], int.Parse(a[1])); break;
			case "dialog": d.Dialog(rest); break;
			case "back": d.Back(); break;
			case "location": d.Location(double.Parse(a[0], ci), double.Parse(a[1], ci)); break;
			case "picture": d.Picture(rest); break;
			case "wait": d.Wait(a.Length > 0 ? double.Parse(a[0], ci) : 2); break;
			case "screen": d.RunQueued(); break;
			default: throw new ArgumentException("unknown command; " + Usage);
		}
	}
}
