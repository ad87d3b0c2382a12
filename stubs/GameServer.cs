// Stand-in for the game's web server behind Util.GetURL (playthroughs, level timers, deaths, mailing list).
// In-process, reached only through the stand-in WWW: nothing leaves the machine. What it records can be read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public static class GameServer
{
	public class Record
	{
		public string service, answer;
		public Dictionary<string, string> fields;
		public string this[string key] { get { string v; return fields.TryGetValue(key, out v) ? v : null; } }
	}
	public static readonly List<Record> records = new List<Record>();
	static int nextId = 1;

	public static string Answer(string url, Dictionary<string, string> form)
	{
		int q = url.IndexOf('?');
		string service = (q < 0 ? url : url.Substring(0, q));
		service = service.Substring(service.LastIndexOf('/') + 1);
		var fields = new Dictionary<string, string>(form);
		if (q >= 0)
			foreach (string pair in url.Substring(q + 1).Split('&'))
			{
				string[] kv = pair.Split(new[] { '=' }, 2);
				fields[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
			}
		var record = new Record { service = service, fields = fields };
		switch (service)
		{
			case "playthroughService.php":
				records.Add(record);
				return record.answer = (nextId++).ToString();
			case "levelTimer.php":
				records.Add(record);
				return record.answer = record["status"] == "start" ? (nextId++).ToString() : "";
			case "levelDeathLocation.php":
			case "developmentDeath.php":
			case "addToMailingList.php":
				records.Add(record);
				return "";
			case "getDeathLocations.php":
				return string.Concat(records.Where(r => r.service == "levelDeathLocation.php" && r["level"] == record["level"])
					.Select(r => r["deathx"] + "," + r["deathy"] + "<br>"));
			default:
				throw new InvalidOperationException("404 Not Found");
		}
	}
}
