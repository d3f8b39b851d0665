using System;

namespace WMS
{
	/// <summary>
	/// Režim editace pole formuláře (nástupce RichBoxDefaults).
	/// </summary>
	public struct EditMode
	{
		public bool ReadOnly;
		public bool Potvrzovany;
		public bool Protekovany;
		public string DefaultText;
		public string EditText;
		public int DefaultSubject;
	}
}
