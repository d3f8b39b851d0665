using System;

namespace WMS
{
	/// <summary>
	/// Přerušení činnosti bez hlášení uživateli.
	/// </summary>
	public class FSilentException : Exception
	{
		public FSilentException() { }
	}
}
