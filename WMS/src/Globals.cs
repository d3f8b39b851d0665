using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Base;
using BarCodeScanner;
using XmlCommunicator;
using Message = Base.Message;

namespace WMS
{
	/// <summary>
	/// Společné pomocné metody a datové třídy funkcí WMS.
	/// </summary>
	public static class Globals
	{
		/// <summary>
		/// Třída záznamu dokladu WMS na serveru (INSERTUPDATE/RETRIEVE); stav dokladu je v jeho atributu "stav".
		/// </summary>
		public const int TRIDA_DOKLAD_WMS = 22265;
		/// <summary>
		/// Třída zásilky (tisk štítku RUN 22933 ji posílá v RECORD).
		/// </summary>
		public const int TRIDA_ZASILKA = 22351;
		/// <summary>
		/// Třída položky dokladu WMS.
		/// </summary>
		public const int TRIDA_POLOZKA_WMS = 22266;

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
		/// Seznam vazeb dokladu WMS (id subjektů s jejich referencemi). Neprázdný seznam při uložení
		/// nahradí vazby dokladu, prázdný je nechá; id 0 samo znamená "bez vazeb".
		/// </summary>
		public class RelationList : List<SqlInt32>
		{
			private Dictionary<int, string> _Reference = new Dictionary<int, string>();

			public void AddRelation(SqlInt32 id, string reference)
			{
				Add(id);
				if (!id.IsNull)
					_Reference[id.Value] = reference;
			}

			public void AddRelations(List<SqlInt32> ids)
			{
				AddRange(ids);
			}

			public string Reference(SqlInt32 id)
			{
				string reference;
				if (!id.IsNull && _Reference.TryGetValue(id.Value, out reference))
					return reference;
				return string.Empty;
			}

			internal void Nacti(DataRow[] vazby)
			{
				Clear();
				_Reference.Clear();
				foreach (DataRow dr in vazby)
					AddRelation(Others.ConvertToInt(dr["SUBJECTID"], 0), dr["REFERENCE"].ToString());
			}
		}

		/// <summary>
		/// Hlavička dokladu WMS. Při uložení se posílají jen vyplněná pole (null a prázdné zůstávají
		/// na serveru beze změny), Refresh ji celou načte ze serveru.
		/// </summary>
		public class DokladWMSArgs
		{
			public int DokladWMS;
			public int FunkceWMS;
			public int Sklad2;
			public SqlInt32 Umisteni1 = SqlInt32.Null, Umisteni2 = SqlInt32.Null, Utvar = SqlInt32.Null,
				NakladovyOkruh = SqlInt32.Null, Zakazka = SqlInt32.Null, Podklad = SqlInt32.Null,
				Expedice = SqlInt32.Null, DruhPrepravy = SqlInt32.Null, Zdroj = SqlInt32.Null;
			public string Umisteni1Refer = "", Umisteni2Refer = "", UtvarRefer = "", NakladovyOkruhRefer = "", ZakazkaRefer = "",
				PodkladRefer = "", ExpedicePodklad = "", SkladRefer = "", Sklad2Refer = "", DruhPrepravyRefer = "", ZdrojRefer = "";
			public RelationList VyrobniPrikazy = new RelationList();
			public RelationList Operace_VP = new RelationList();
			public RelationList PodrizenaBaleni = new RelationList();
			public RelationList PodkladoveDoklady = new RelationList();

			public DokladWMSArgs() { }

			/// <summary>
			/// Znovu načte doklad DokladWMS ze serveru (RETRIEVE záznamu).
			/// </summary>
			public void Refresh()
			{
				string xml = XmlCommunicator.XmlCommunicator.XmlRetrieveXml(XML.XC, TRIDA_DOKLAD_WMS, 0, DokladWMS);
				_Zkontroluj(new XmlResult(xml));
				NInstance doklad = new NInstance();
				doklad.FillInstance(xml);
				DataRow r = doklad.Master.Rows[0];

				FunkceWMS = _Int(r, "funkce").IsNull ? 0 : _Int(r, "funkce").Value;
				Sklad2 = _Int(r, "sklad2").IsNull ? 0 : _Int(r, "sklad2").Value;
				Umisteni1 = _Int(r, "umisteni1"); Umisteni1Refer = _Text(r, "umisteni1_refer");
				Umisteni2 = _Int(r, "umisteni2"); Umisteni2Refer = _Text(r, "umisteni2_refer");
				Utvar = _Int(r, "utvar"); UtvarRefer = _Text(r, "utvar_refer");
				NakladovyOkruh = _Int(r, "nakladovy_okruh"); NakladovyOkruhRefer = _Text(r, "nakladovy_okruh_refer");
				Zakazka = _Int(r, "zakazka"); ZakazkaRefer = _Text(r, "zakazka_refer");
				Podklad = _Int(r, "podklad"); PodkladRefer = _Text(r, "podklad_refer");
				Expedice = _Int(r, "expedice"); ExpedicePodklad = _Text(r, "expedice_podklad");
				DruhPrepravy = _Int(r, "druh_prepravy"); DruhPrepravyRefer = _Text(r, "druh_prepravy_refer");
				Zdroj = _Int(r, "zdroj"); ZdrojRefer = _Text(r, "zdroj_refer");
				SkladRefer = _Text(r, "sklad_refer");
				Sklad2Refer = _Text(r, "sklad2_refer");

				VyrobniPrikazy.Nacti(doklad.MasterRelations.Select("RELNAME='" + VAZBA_VYROBNI_PRIKAZY + "'"));
				Operace_VP.Nacti(doklad.MasterRelations.Select("RELNAME='" + VAZBA_OPERACE_VP + "'"));
				PodrizenaBaleni.Nacti(doklad.MasterRelations.Select("RELNAME='" + VAZBA_PODRIZENA_BALENI + "'"));
				PodkladoveDoklady.Nacti(doklad.MasterRelations.Select("RELNAME='" + VAZBA_PODKLADOVE_DOKLADY + "'"));
			}

			private static SqlInt32 _Int(DataRow r, string sloupec)
			{
				int i;
				if (r.Table.Columns.Contains(sloupec) && int.TryParse(r[sloupec].ToString(), out i))
					return i;
				return SqlInt32.Null;
			}

			private static string _Text(DataRow r, string sloupec)
			{
				return r.Table.Columns.Contains(sloupec) ? r[sloupec].ToString() : string.Empty;
			}

			/// <summary>
			/// Záznam pro INSERTUPDATE: vyplněná pole jako atributy, neprázdné seznamy jako vazby.
			/// </summary>
			internal Record VytvorZaznam()
			{
				Record zaznam = new Record(TRIDA_DOKLAD_WMS, DokladWMS);
				// nový doklad patří přihlášenému uživateli na aktuálním skladu
				if (DokladWMS <= 0)
				{
					_Atribut(zaznam, "sklad", Cache.Sklad);
					_Atribut(zaznam, "uzivatel", Cache.UserId);
				}
				if (FunkceWMS > 0) _Atribut(zaznam, "funkce", FunkceWMS);
				if (Sklad2 > 0) _Atribut(zaznam, "sklad2", Sklad2);
				_Atribut(zaznam, "umisteni1", Umisteni1, "umisteni1_refer", Umisteni1Refer);
				_Atribut(zaznam, "umisteni2", Umisteni2, "umisteni2_refer", Umisteni2Refer);
				_Atribut(zaznam, "utvar", Utvar, "utvar_refer", UtvarRefer);
				_Atribut(zaznam, "nakladovy_okruh", NakladovyOkruh, "nakladovy_okruh_refer", NakladovyOkruhRefer);
				_Atribut(zaznam, "zakazka", Zakazka, "zakazka_refer", ZakazkaRefer);
				_Atribut(zaznam, "podklad", Podklad, "podklad_refer", PodkladRefer);
				_Atribut(zaznam, "expedice", Expedice, "expedice_podklad", ExpedicePodklad);
				_Atribut(zaznam, "druh_prepravy", DruhPrepravy, "druh_prepravy_refer", DruhPrepravyRefer);
				_Atribut(zaznam, "zdroj", Zdroj, "zdroj_refer", ZdrojRefer);

				_Vazba(zaznam, VAZBA_VYROBNI_PRIKAZY, VyrobniPrikazy);
				_Vazba(zaznam, VAZBA_OPERACE_VP, Operace_VP);
				_Vazba(zaznam, VAZBA_PODRIZENA_BALENI, PodrizenaBaleni);
				_Vazba(zaznam, VAZBA_PODKLADOVE_DOKLADY, PodkladoveDoklady);
				return zaznam;
			}

			private static void _Atribut(Record zaznam, string nazev, object hodnota)
			{
				zaznam.Attributes.Add(new XmlCommunicator.Attribute(nazev, hodnota.ToString(), false));
			}

			private static void _Atribut(Record zaznam, string nazev, SqlInt32 hodnota, string nazevRefer, string refer)
			{
				if (hodnota.IsNull)
					return;
				_Atribut(zaznam, nazev, hodnota.Value);
				if (!string.IsNullOrEmpty(refer))
					_Atribut(zaznam, nazevRefer, refer);
			}

			private static void _Vazba(Record zaznam, string nazev, RelationList seznam)
			{
				if (seznam == null || seznam.Count == 0)
					return;
				// id 0 (bez vazeb) se neposílá: vazba pak zůstane prázdná
				List<SqlInt32> ids = seznam.FindAll(delegate(SqlInt32 id) { return !id.IsNull && id.Value > 0; });
				Relation vazba = new Relation(0, RelationSide.Right, false, 0, 0, ids);
				vazba.RelName = nazev;
				zaznam.Relations.Add(vazba);
			}
		}

		private const string VAZBA_VYROBNI_PRIKAZY = "vyrobni_prikazy";
		private const string VAZBA_OPERACE_VP = "operace_vp";
		private const string VAZBA_PODRIZENA_BALENI = "podrizena_baleni";
		private const string VAZBA_PODKLADOVE_DOKLADY = "podkladove_doklady";

		#region CatchEx

		public static void CatchEx(Exception ex)
		{
			CatchEx(ex, null, null);
		}

		public static void CatchEx(Exception ex, Base.Trace.TraceScope scope)
		{
			CatchEx(ex, scope, null);
		}

		/// <summary>
		/// Ohlásí zachycenou chybu: FSilentException mlčky, FFunctionException jejím textem, jinou
		/// chybu do auditlogu a uživateli s podrobnostmi (s textem msg, je-li zadán).
		/// </summary>
		public static void CatchEx(Exception ex, Base.Trace.TraceScope scope, string msg)
		{
			if (ex is FSilentException)
				return;
			if (scope != null)
				scope.WriteCaughtException(ex);
			if (ex is FFunction.FFunctionException && string.IsNullOrEmpty(msg))
			{
				Message.Error(ex.Message);
				return;
			}
			if (string.IsNullOrEmpty(msg))
				msg = ex.Message;
			Auditlog.AddToAuditlog(msg + "\r\n" + ex.ToString());
			Message.DetailError(msg, ex.ToString());
		}

		#endregion

		public static void Beep()
		{
			MobileDevice.Notification.BeepVibrate(MobileDevice.SoundType.Warning);
		}

		/// <summary>
		/// Uloží doklad WMS (hlavičku a vazby) a vrátí jeho číslo.
		/// </summary>
		public static int InsertUpdateDokladWMS(DokladWMSArgs args)
		{
			int doklad;
			InsertUpdateDokladWMS(args, out doklad);
			return doklad;
		}

		/// <summary>
		/// Uloží doklad WMS (INSERTUPDATE); nový dostane číslo od serveru. Chybu serveru hlásí výjimkou.
		/// </summary>
		public static bool InsertUpdateDokladWMS(DokladWMSArgs args, out int doklad)
		{
			doklad = _Uloz(args.VytvorZaznam());
			if (doklad <= 0)
				doklad = args.DokladWMS;
			args.DokladWMS = doklad;
			return doklad > 0;
		}

		/// <summary>
		/// INSERTUPDATE jednoho záznamu, vrací číslo subjektu z odpovědi (0, nevrátil-li žádné).
		/// </summary>
		private static int _Uloz(Record zaznam)
		{
			XmlInsertUpdate zprava = new XmlInsertUpdate();
			zprava.Records.Add(zaznam);
			XmlResult vysledek = zprava.Process(XML.XC);
			_Zkontroluj(vysledek);
			return vysledek.ResultedRecords.Count > 0 ? Others.ConvertToInt(vysledek.ResultedRecords[0], 0) : 0;
		}

		private static void _Zkontroluj(XmlResult vysledek)
		{
			if (vysledek.STATE == XmlResult.ResultState.FAIL)
				throw new XmlCommunicator.XmlCommunicator.UnsuccessfulXmlDataException(vysledek.Messages.message, vysledek.Messages.Detail, null);
		}

		/// <summary>
		/// Smaže položku dokladu WMS (DELETE záznamu).
		/// </summary>
		public static void SmazPolozkuWMS(int polozka)
		{
			XmlDelete zprava = new XmlDelete();
			zprava.Records.Add(new Record(TRIDA_POLOZKA_WMS, polozka));
			_Zkontroluj(zprava.Process(XML.XC));
		}

		/// <summary>
		/// Převzetí úkolu: server z úkolu založí doklad WMS jeho funkce pro přihlášeného uživatele.
		/// </summary>
		public static void PrevzetiUkolu(int ukol)
		{
			XMLRunArgs args = new XMLRunArgs();
			args.FunctionName = "PrevzetiUkolu";
			args.ClassID = 22264;
			args.Parametry.Add("operator", Cache.UserId.ToString());
			args.Parametry.Add("sklad", Cache.Sklad.ToString());
			args.SubjectID.Add(ukol);
			XmlResult result;
			// neúspěch už ukázal RunFunction
			if (!XML.RunFunction(args, out result))
				throw new FSilentException();
			if (result.ResultedRecords.Count < 1)
				throw new FFunction.FFunctionException("Úkol {0} se nepodařilo převzít.", ukol);
		}

		/// <summary>
		/// Výběr dokladu ze seznamu param; vrací jeho číslo (0 nic nevybráno) a v refer jeho referenci.
		/// </summary>
		public static int VyberDokladu(string param, UserDataParams userData, Form owner, out string refer)
		{
			FSelect.Config cfg = new FSelect.Config(param, FSelect.ButtonsEnum.OkStorno, userData, true, true, Message.GetMessage("Výběr dokladu"));
			using (FSelect sel = new FSelect(cfg))
			{
				if (owner != null && owner.Visible)
					sel.Owner = owner;
				int doklad = Math.Max(0, sel.GetIntValue);
				refer = (doklad > 0 && sel.SelectedRow != null) ? sel.SelectedRow[1].ToString() : string.Empty;
				return doklad;
			}
		}

		/// <summary>
		/// Výběr cílového skladu (mimo aktuální); 0 nic nevybráno.
		/// </summary>
		public static int VyberSkladu2()
		{
			FSelect.Config cfg = new FSelect.Config("vyber_skladu2", FSelect.ButtonsEnum.OkStorno, true, true, Message.GetMessage("Výběr cílového skladu"));
			using (FSelect sel = new FSelect(cfg))
				return Math.Max(0, sel.GetIntValue);
		}

		/// <summary>
		/// Výběr výdejové pozice skladu; s kontrolou jen pozice, které nejsou cílem jiného rozpracovaného
		/// dokladu WMS. 0 nic nevybráno.
		/// </summary>
		public static int VyberVydejovePozice(bool kontrola)
		{
			UserDataParams udp = new UserDataParams("parametry");
			udp.AddParameter("kontrola", kontrola ? "A" : "N");
			FSelect.Config cfg = new FSelect.Config("vydejove_pozice", FSelect.ButtonsEnum.OkStorno, udp, true, true, Message.GetMessage("Výběr výdejové pozice"));
			using (FSelect sel = new FSelect(cfg))
				return Math.Max(0, sel.GetIntValue);
		}

		/// <summary>
		/// Založí novou zásilku v pořadači poradac podle vzorového dokladu; vrací její číslo.
		/// </summary>
		public static int VytvorNovouZasilku(int poradac, int vzor, int druhPrepravy)
		{
			Record zasilka = new Record(TRIDA_ZASILKA, 0);
			zasilka.FolderID = poradac;
			zasilka.Attributes.Add(new XmlCommunicator.Attribute("sklad", Cache.Sklad.ToString(), false));
			if (vzor > 0)
				zasilka.Attributes.Add(new XmlCommunicator.Attribute("vzor", vzor.ToString(), false));
			if (druhPrepravy > 0)
				zasilka.Attributes.Add(new XmlCommunicator.Attribute("druh_prepravy", druhPrepravy.ToString(), false));
			return _Uloz(zasilka);
		}

		/// <summary>
		/// Množství výrobního čísla rozpadu na aktuálním skladu: stavem a evidované navíc.
		/// </summary>
		public static void MnozstviNaRozpadu(Rozpad rozpad, out MnozstviRozpad mnozstvi)
		{
			mnozstvi = new MnozstviRozpad();
			Retrieve ret = new Retrieve("mnozstvi_na_rozpadu");
			ret.AddParameter("vyrobni_cislo", rozpad.VyrobniCislo);
			ret.AddParameter("sklad", Cache.Sklad);
			foreach (DataRow r in ret.RetrieveDT().Rows)
			{
				mnozstvi.Stavem += Others.ConvertToDecimal(r["stavem"]);
				mnozstvi.Navic += Others.ConvertToDecimal(r["navic"]);
			}
		}
	}
}
