using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Base;
using Message = Base.Message;

namespace WMS
{
	/// <summary>
	/// Společné pomocné metody a datové třídy funkcí WMS.
	/// </summary>
	public static class Globals
	{
		public enum TypMerneJednotky { Camo, Zbozi, Dokladova }

		public class Rozpad
		{
			public string VyrobniCislo;
		}

		public class MnozstviRozpad
		{
			public decimal Stavem;
			public decimal Navic;
		}

		public class PolozkaWMSArgs
		{
		}

		/// <summary>
		/// Seznam vazeb dokladu WMS (id subjektů s jejich referencemi).
		/// </summary>
		public class RelationList : List<SqlInt32>
		{
			private Dictionary<int, string> _Reference = new Dictionary<int, string>();

			public void AddRelation(SqlInt32 id, string reference) { throw new NotImplementedException(); }
			public void AddRelations(List<SqlInt32> ids) { throw new NotImplementedException(); }
			public string Reference(SqlInt32 id) { throw new NotImplementedException(); }
		}

		public class DokladWMSArgs
		{
			public int DokladWMS;
			public int FunkceWMS;
			public int Sklad2;
			public SqlInt32 Umisteni1 = SqlInt32.Null, Umisteni2 = SqlInt32.Null, Utvar = SqlInt32.Null,
				NakladovyOkruh = SqlInt32.Null, Zakazka = SqlInt32.Null, Podklad = SqlInt32.Null,
				Expedice = SqlInt32.Null, DruhPrepravy = SqlInt32.Null, Zdroj = SqlInt32.Null;
			public string Umisteni1Refer, Umisteni2Refer, UtvarRefer, NakladovyOkruhRefer, ZakazkaRefer,
				PodkladRefer, ExpedicePodklad, SkladRefer, Sklad2Refer, DruhPrepravyRefer, ZdrojRefer;
			public RelationList VyrobniPrikazy = new RelationList();
			public RelationList Operace_VP = new RelationList();
			public RelationList PodrizenaBaleni = new RelationList();
			public RelationList PodkladoveDoklady = new RelationList();

			public DokladWMSArgs() { }

			public void Refresh() { throw new NotImplementedException(); }
		}

		public static void CatchEx(Exception ex) { throw new NotImplementedException(); }
		public static void CatchEx(Exception ex, Base.Trace.TraceScope scope) { throw new NotImplementedException(); }
		public static void CatchEx(Exception ex, Base.Trace.TraceScope scope, string msg) { throw new NotImplementedException(); }
		public static void Beep() { throw new NotImplementedException(); }
		public static int InsertUpdateDokladWMS(DokladWMSArgs args) { throw new NotImplementedException(); }
		public static bool InsertUpdateDokladWMS(DokladWMSArgs args, out int doklad) { throw new NotImplementedException(); }
		public static void PrevzetiUkolu(int ukol) { throw new NotImplementedException(); }
		public static int VyberDokladu(string param, UserDataParams userData, Form owner, out string refer) { throw new NotImplementedException(); }
		public static int VyberSkladu2() { throw new NotImplementedException(); }
		public static int VyberVydejovePozice(bool kontrola) { throw new NotImplementedException(); }
		public static int VytvorNovouZasilku(int poradac, int vzor, int druhPrepravy) { throw new NotImplementedException(); }
		public static void MnozstviNaRozpadu(Rozpad rozpad, out MnozstviRozpad mnozstvi) { throw new NotImplementedException(); }
	}
}
