/*
 * Shows and starts the picking start, or the cooperation start, for one source document and one
 * dispatch position. BeforeLoadFunction takes the document and position from the passed
 * parameters, and _DotazeniHodnot fills in whatever is still missing by prompting or by lookup.
 * _DotazeniHodnot also reads the goods and location group expressions from the move function's
 * settings. OnLoad presses OK by itself when both values arrived as parameters. BtnOK_Click runs
 * the server function, gets the new WMS document number and offers to open the module function
 * named by that document's header, then closes the form.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using Base;
using Message = Base.Message;
using Trace = Base.Trace;
using XmlCommunicator;

using BarCodeScanner;

namespace WMS
{
	/// <summary>
	/// Zahájení vychystání i kooperace
	/// </summary>
	class F22012 : FInfo
	{
		/// <summary>
		/// Id of the move function from the "funkce_pro_presun" setting; its function parameters
		/// supply the group settings, and it is sent to the server call.
		/// </summary>
		private int _FunkceProPresun;
		private int _PrepravniZarizeni = 0;
		/// <summary>
		/// Dispatch position; 0 means not yet known, and every resolving step checks for a value
		/// greater than 0.
		/// </summary>
		private int _Pozice = 0;
		/// <summary>
		/// Null means the group has not been asked for yet; string.Empty means no group is
		/// configured, so nothing is sent for it.
		/// </summary>
		private string VyrazSkupinaZbozi = null;
		private string VyrazSkupinaMisto = null;

		#region Constructors

		/// <summary>
		/// Konstruktor pro potomky
		/// </summary>
		public F22012(FFunction.FunctionInfo fi, Hashtable ht)
			: base(fi, ht)
		{
		}

		#endregion Constructors

		protected override void BeforeLoadFunction()
		{
			if (this.Parametry != null)
			{
				// A value from the parameters is used only while the field is still 0, so a value
				// that is already set wins.
				if (this.Parametry.Contains(HT_KEY_PODKLAD) && this.Subject == 0)
					this.Subject = Others.ConvertToInt(this.Parametry[HT_KEY_PODKLAD], 0);
				if (this.Parametry.Contains(HT_POZICE_VYDEJ) && this._Pozice == 0)
					this._Pozice = Others.ConvertToInt(this.Parametry[HT_POZICE_VYDEJ], 0);
			}

			// Runs before base.BeforeLoadFunction, so Subject and _Pozice are resolved, or the
			// user is prompted for them, before the base load.
			this._DotazeniHodnot();
			base.BeforeLoadFunction();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Starts at once only when both keys were passed in and both values resolved above 0;
			// when opened by hand, the user confirms with OK.
			if (this._Pozice > 0 && this.Subject > 0
				&& this.Parametry != null
				&& this.Parametry.Contains(HT_KEY_PODKLAD) && this.Parametry.Contains(HT_POZICE_VYDEJ))
			{
				// pokud se funkce volá jiná, tak ihned spustit
				this.BtnOK_Click();
			}
		}

		#region Methods

		/// <summary>
		/// Číslo třídy pro Informace
		/// </summary>
		/// <returns>Číslo třídy</returns>
		protected override int InfoClassNumber()
		{
			// The class number comes from the current document, so it changes with Subject.
			return this.GetClassFromPodklad(this.Subject);
		}

		/// <summary>
		/// Specifické nastavení pro jednotlivé funkce
		/// </summary>
		/// <param name="fi">Informace o funkci</param>
		/// <param name="par">Parametry předané do funkce</param>
		protected override void SetShortCutParams(FFunction.FunctionInfo fi, ref Hashtable par)
		{
			switch (fi.StdFunkce)
			{
				// The status shortcut gets the current document as its subject; every other
				// function goes on to the base handling.
				case WMSFunkce.StavVychystani:
					par.Add(HT_KEY_PODKLAD, this.Subject);
					return;
			}

			base.SetShortCutParams(fi, ref par);
		}

		protected override void BtnOK_Click()
		{
			using (Trace.TraceScope ts = Others.Trace.CreateScope("BtnOK_Click", this))
			{
				try
				{
					// A result of 0 means the server returned no record; the form then stays open
					// and nothing is started.
					int cisloDokladuWms = this._ZahajeniVychystani();
					if (cisloDokladuWms > 0)
					{
						this._StartFunctionFromHeader(cisloDokladuWms);
						this.Close();
					}
				}
				catch (Exception ex)
				{
					Globals.CatchEx(ex, ts);
				}
			}
		}

		protected override bool ShowButtons()
		{
			return true;
		}

		protected override bool ShowInputBox()
		{
			return false;
		}

		protected override void ProcessParameters(Hashtable ht)
		{
			// Fields that are already set are not asked for again, because every step in
			// _DotazeniHodnot checks for 0 or null first.
			this._DotazeniHodnot();

			if (this.Subject > 0)
			{
				// :misto is set only for a known position; the document parameter is always set
				// when Subject is positive.
				if (this._Pozice > 0)
					this.SetSqlParam(":misto", this._Pozice);

				this.SetSqlParam(this.GetParameterName(), this.Subject);

				this.RefreshVisibleTabPage();
			}
			else
				this.VymazInformace();
		}

		protected override string GetParameterName()
		{
			return ":podklad";
		}

		protected override bool RealizeCheck()
		{
			return true;
		}

		protected override int GetParameterValue(string barcode, BarCodeTypes CodeType)
		{
			// Exactly one matching row gives the document id; no rows or several rows give 0.
			Retrieve ret = new Retrieve("doklad_barcode");
			ret.AddParameter("doklad_refer", barcode);

			DataTable dt = ret.RetrieveDT();
			if (dt.Rows.Count == 1)
				return Convert.ToInt32(dt.Rows[0][0]);
			else
				return 0;
		}

		/// <summary>
		/// Dotázání hodnot pro funkci
		/// </summary>
		private void _DotazeniHodnot()
		{
			// načtení parametru s funkcí pro přesun
			this._FunkceProPresun = Params.GetInt32Value("funkce_pro_presun", 0);

			// With no document yet, the user picks one, and the result goes to TestReturnValue
			// with a "no document found" message.
			if (!(this.Subject > 0))
			{
				string refer;
				UserDataParams data = new UserDataParams(this.Finfo.Funkce, this.PodkladClassNumber);
				this.Subject = Globals.VyberDokladu(PAR_PODKLAD, data, this, out refer);
				this.TestReturnValue(this.Subject, Message.GetMessage("Nebyl nalezen žádný doklad ke zpracování."));
				// When all warehouses are allowed, the current warehouse is switched to match the
				// chosen document.
				if (this.BratVsechnySklady)
					this.ZmenaSkladuPodlePodkladu(this.Subject);
			}

			if (!(this._Pozice > 0))
			{
				// A position linked to the document is used only when the lookup returns exactly
				// one row.
				Retrieve ret = new Retrieve("navazana_pozice");
				ret.AddParameter(PAR_PODKLAD, this.Subject);

				DataTable dt = ret.RetrieveDT();
				if (dt.Rows.Count == 1)
				{
					this._Pozice = Convert.ToInt32(dt.Rows[0]["cislo_subjektu"]);
				}

				// With no linked position, only picking start may ask the user; cooperation cannot
				// go on without a position.
				if (!(this._Pozice > 0))
				{
					// Pouze výdejová pozice pro zahájení
					if (this.Finfo.StdFunkce == WMSFunkce.ZahajeniVychystani)
					{
						this._Pozice = Globals.VyberVydejovePozice(true);
					}
					else
					{
						throw new FFunctionException("Výdejová pozice musí být zadána!");
					}

					// Sets :misto straight away, because the position was only just found.
					this.SetSqlParam(":misto", this._Pozice);
				}
			}

			// Runs once: after the first pass both strings are non-null, so later calls skip these
			// prompts. Example: when SkVyrazZbozi is 0, VyrazSkupinaZbozi becomes string.Empty and
			// no "skupina_zbozi" is sent.
			if(this.VyrazSkupinaMisto == null || this.VyrazSkupinaZbozi == null)
			{
				FunctionParams fp = new FunctionParams(this._FunkceProPresun);
				
				int skupinaZbozi = fp.GetInt32Value(Param.SkVyrazZbozi, 0);
				int skupinaUmisteni = fp.GetInt32Value(Param.SkVyrazUmisteni, 0);

				this.VyrazSkupinaZbozi = (skupinaZbozi > 0) ?
					this.VyberSkupinuZboziMisto(skupinaZbozi, this.Subject, Message.GetMessage("Výběr skupiny zboží")) :
					string.Empty;
				this.VyrazSkupinaMisto = (skupinaUmisteni > 0) ?
					this.VyberSkupinuZboziMisto(skupinaUmisteni, this.Subject, Message.GetMessage("Výběr skupiny umístění")) :
					string.Empty;
			}
		}

		private int _ZahajeniVychystani()
		{
			XMLRunArgs args = new XMLRunArgs();

			// All values are passed to the server as strings.
			args.Parametry.Add("funkce_pro_presun", this._FunkceProPresun.ToString());
			args.Parametry.Add("operator", Cache.UserId.ToString());

			if (this._PrepravniZarizeni > 0)
				args.Parametry.Add("prepravni_zarizeni", this._PrepravniZarizeni.ToString());
			// The target position is sent only for picking start; cooperation start does not send
			// it.
			if (this.Finfo.StdFunkce == WMSFunkce.ZahajeniVychystani)
				args.Parametry.Add("umisteni_2", this._Pozice.ToString());
			if (!string.IsNullOrEmpty(this.VyrazSkupinaZbozi))
				args.Parametry.Add("skupina_zbozi", this.VyrazSkupinaZbozi);
			if (!string.IsNullOrEmpty(this.VyrazSkupinaMisto))
				args.Parametry.Add("skupina_umisteni", this.VyrazSkupinaMisto);

			// The server function name follows the standard function of this form: picking start
			// or cooperation start.
			args.FunctionName = this.Finfo.StdFunkce == WMSFunkce.ZahajeniVychystani ? "ZahajeniVychystani" : "ZahajeniKooperace";
			args.ClassID = this.InfoClassNumber();
			args.SubjectID.Add(this.Subject);

			XmlResult result;
			XML.RunFunction(args, out result);

			// The first returned record is taken as the new WMS document number.
			if (result.ResultedRecords.Count < 1)
				return 0;
			else
				return Convert.ToInt32(result.ResultedRecords[0]);
		}

		private void _StartFunctionFromHeader(int cisloDokladuWms)
		{
			// The header row of the new WMS document names the function to open next; it is used
			// only when exactly one row comes back.
			Retrieve ret = new Retrieve(Func22012.STORED_TO_WMS_HEADER_START);
			ret.AddParameter("wms_doklad", cisloDokladuWms);
			DataTable dt = ret.RetrieveDT();
			if (dt.Rows.Count == 1)
			{
				int wmsfunkce = Others.ConvertToInt(dt.Rows[0][Func22012.ROW_WMS_FUNKCE], 0);
				// Only the first module function with a matching number is offered, because the
				// method returns after asking; with no match, nothing happens.
				for (int i = 0; i < Cache.ModulFIs.Length; i++)
				{
					if (Cache.ModulFIs[i].Funkce == wmsfunkce)
					{
						// An answer of 0 is taken as consent; any other answer only ends the
						// search.
						if (Base.QuestionForm.Show(Message.AnoNe, 0, Message.GetMessage("Přejete si spustit funkci {0}?", Cache.ModulFIs[i].Nazev)) == 0)
						{
							Hashtable data = new Hashtable();
							data.Add(HT_KEY_DOKLAD_WMS, cisloDokladuWms);
							// The new document is passed directly, with searching among in-process
							// documents turned off.
							data.Add(HT_KEY_FIND_IN_PROCESS_DOCUMENTS, false);

							FModul.MenuAction(Cache.ModulFIs[i], data);
						}
						return;
					}
				}
			}
		}
		#endregion Methods

		#region Constants
		/// <summary>
		/// Names of the stored query and of its result column that are used when reading the
		/// header.
		/// </summary>
		class Func22012
		{
			public const string STORED_TO_WMS_HEADER_START = "22012_headerstart";

			public const string ROW_WMS_FUNKCE = "wms_funkce";
		}

		/// <summary>
		/// Names of the move function's settings that hold the goods and location group numbers.
		/// </summary>
		class Param
		{
			public const string SkVyrazZbozi = "skupina_zbozi_vyraz";
			public const string SkVyrazUmisteni = "skupina_umisteni_vyraz";
		}
		#endregion Constants
	}
}
