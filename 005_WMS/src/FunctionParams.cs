using System;

namespace WMS
{
	/// <summary>
	/// Parametry funkce WMS načtené ze serveru.
	/// </summary>
	public class FunctionParams
	{
		public FunctionParams(int funkce) { throw new NotImplementedException(); }
		public string GetStringValue(string name, string def) { throw new NotImplementedException(); }
		public string GetStringValue(string name, int index, string def) { throw new NotImplementedException(); }
		public int GetInt32Value(string name, int def) { throw new NotImplementedException(); }
	}
}
