using System;

namespace WMS
{
	/// <summary>
	/// Doručená zpráva WMS.
	/// </summary>
	public class StavZpravy
	{
		public int RecordNumber;
		public string TextZpravy;
		public string Odesilatel;
	}
}
