using System;
using System.Data;

namespace WMS
{
	/// <summary>
	/// Pojmenovaný dotaz na server (RUN 22680/22264 s parametrem code), výsledkem je tabulka.
	/// </summary>
	public class Retrieve
	{
		public Retrieve(string code) { throw new NotImplementedException(); }
		public void AddParameter(string name, object value) { throw new NotImplementedException(); }
		public DataTable RetrieveDT() { throw new NotImplementedException(); }
		public bool RetrieveDT(out DataTable dt) { throw new NotImplementedException(); }
	}
}
