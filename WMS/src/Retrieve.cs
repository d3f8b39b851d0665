using System;
using System.Data;
using XmlCommunicator;

namespace WMS
{
	/// <summary>
	/// Pojmenovaný dotaz na server (RUN 22680/22264 s parametrem code), výsledkem je tabulka.
	/// </summary>
	public class Retrieve
	{
		private XMLRunArgs _Args = new XMLRunArgs(22680, 22264);

		public Retrieve(string code)
		{
			_Args.Parametry.Add("code", code);
		}

		public void AddParameter(string name, object value)
		{
			_Args.Parametry[name] = value;
		}

		/// <summary>
		/// Uživatelská data dotazu (USERDATA), jen mají-li nějaký parametr
		/// </summary>
		public void AddUserData(UserDataParams data)
		{
			if (data != null && data.Columns.Count > 0)
				_Args.UserData.Add(data);
		}

		/// <summary>
		/// Výsledná tabulka (bez výstupu prázdná). Chybu serveru už ukázal XML.RunFunction, dál jde
		/// jen tiché FSilentException.
		/// </summary>
		public DataTable RetrieveDT()
		{
			DataTable dt;
			if (!_Run(out dt)) throw new FSilentException();
			return dt;
		}

		/// <summary>
		/// true, když dotaz uspěl a vrátil aspoň jeden řádek.
		/// </summary>
		public bool RetrieveDT(out DataTable dt)
		{
			return _Run(out dt) && dt.Rows.Count > 0;
		}

		private bool _Run(out DataTable dt)
		{
			XmlResult result;
			bool ok = XML.RunFunction(_Args, out result);
			dt = result.OutputParams ?? new DataTable(_Args.Parametry["code"].ToString());
			return ok;
		}
	}
}
