// Stand-in for Unity's WWW and WWWForm (UnityEngine). There is no network: every request is answered at once,
// in-process, by GameServer, the stand-in of the game's web server (stubs/GameServer.cs).
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		public readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string field, string value) { fields[field] = value; }
		public void AddField(string field, int value) { fields[field] = value.ToString(); }
	}

	public class WWW
	{
		public readonly string url;
		public string text = "", error;
		public bool isDone = true;
		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			try { text = GameServer.Answer(url, form == null ? new Dictionary<string, string>() : form.fields); }
			catch (System.Exception e) { error = e.Message; }
		}
	}
}
