/*
 * Builds a dispatch WMS document from shipments. The form has an Info tab, a tab of selected
 * shipments, an optional planned tab and a barcode input box. A scanned or typed code opens a
 * shipment selector, filtered by the document's expedition, and the chosen shipment is added to
 * PodrizenaBaleni and saved through Globals.InsertUpdateDokladWMS. When "filtrovat_druh_prepravy"
 * is "A", the transport type of the expedition and of the shipments is tracked so that only
 * shipments of one type are added. Realization is refused until the document has a transport type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Drawing;
using System.Windows.Forms;

using Base;
using Message = Base.Message;
using Trace = Base.Trace;
using static WMS.Globals;
using XmlCommunicator;

using BarCodeScanner;

namespace WMS
{
	class F22035 : FFunction
	{
		private InfoTabPage _InfoPage;
		private GridTabPage _VybraneZasilky;
		private GridTabPage _PlanovaneZasilky;
		private TextBox _InputBox;

		/// <summary>
		/// Transport type of the document's expedition; 0 when there is none, when the lookup is
		/// not unique or when filtering is off.
		/// </summary>
		private int _DruhPrepravyExpedice = 0;
		/// <summary>
		/// Transport type that added shipments must match; it starts from the expedition's type and
		/// can be taken from the first added shipment.
		/// </summary>
		private int _DruhPrepravy = 0;
		#region Constructors
		public F22035(FFunction.FunctionInfo fi, Hashtable param)
			: base(fi, param)
		{ }
		#endregion Constructors

		#region Methods
		protected override void AddControls()
		{
			// Info
			string name = Params.GetStringValue(PAR_NAME_TAB, 0, "Info");
			// The Info tab's transport-type button is shown by default ("A"), while the remove
			// button on the shipments tab is hidden by default ("N").
			this._InfoPage = new InfoTabPage(name, 0);
			this._InfoPage.SuspendLayout();
			if (Params.GetStringValue("tl_nastaveni_druhu_prepravy", "A") == "A")
			{
				WmsButton btn = new WmsButton(Message.GetMessage("Nastavení Druhu přepravy"));
				btn.Click += new EventHandler(this._BtnDruhPrepravy);
				this._InfoPage.AddButtons(btn);
			}
			this.TabControl.TabPages.Add(this._InfoPage);
			this._InfoPage.ResumeLayout(false);

			// Vybrané zásilky
			name = Params.GetStringValue(PAR_NAME_TAB, 1, Message.GetMessage("Zásilky"));
			this._VybraneZasilky = new GridTabPage(name, 1);
			this._VybraneZasilky.SuspendLayout();
			if (Params.GetStringValue("tl_pridat_odebrat", "N") == "A")
			{
				WmsButton editButton1 = new WmsButton(Message.GetMessage("Odebrat"));
				editButton1.Click += new EventHandler(this._Btn_EditDoc_Click);
				this._VybraneZasilky.AddButtons(editButton1);
			}
			this.TabControl.TabPages.Add(this._VybraneZasilky);
			this._VybraneZasilky.ResumeLayout(false);

			// Plánované
			name = Params.GetStringValue(PAR_NAME_TAB, 2, string.Empty);
			// The planned tab exists only when a name is configured for tab 2, whose default is
			// empty.
			if (!string.IsNullOrEmpty(name))
			{
				this._PlanovaneZasilky = new GridTabPage(name, 2);
				this.TabControl.TabPages.Add(this._PlanovaneZasilky);
			}
			// BarCode TexBox
			this._InputBox = new TextBox();
			this._InputBox.SuspendLayout();
			// Applies the app's font scaling so that the input box matches the other controls.
			this._InputBox.Font = Base.Others.ApplyFontScale(this._InputBox.Font);
			this._InputBox.Dock = DockStyle.Top;
			this._InputBox.Location = new Point(0, 0);
			// Enter in the box sends its text through the same path as a scanned barcode.
			this._InputBox.KeyPress += new KeyPressEventHandler(_InputBox_KeyPress);
			this.Controls.Add(this._InputBox);
			this._InputBox.ResumeLayout(false);
		}

		protected override bool ShowStornoOnClosing()
		{
			return true;
		}

		protected override void LoadNewFormAfter()
		{
			base.LoadNewFormAfter();

			// When an existing document is loaded with filtering on, both type fields start from
			// the expedition's transport type.
			if (!DokladWMSArgs.Expedice.IsNull && DokladWMSArgs.Expedice.Value > 0
					&& Params.GetStringValue("filtrovat_druh_prepravy", "N") == "A")
			{
				Retrieve rt = new Retrieve("wms_expedice_druh_prepravy");
				rt.AddParameter("cislo_subjektu", DokladWMSArgs.Expedice);
				DataTable dt = rt.RetrieveDT();
				if (dt.Rows.Count == 1)
				{
					this._DruhPrepravy = this._DruhPrepravyExpedice = Convert.ToInt32(dt.Rows[0]["druh_prepravy"]);
				}
			}	
		}

		private void _Btn_EditDoc_Click(object sender, EventArgs e)
		{
			try
			{
				// Only the document, the function and the shipment list are filled, so the save
				// changes just the shipment relations.
				DokladWMSArgs dokladArgs = new DokladWMSArgs();
				dokladArgs.DokladWMS = this.DokladWMSArgs.DokladWMS;
				dokladArgs.FunkceWMS = this.DokladWMSArgs.FunkceWMS;
				dokladArgs.PodrizenaBaleni = this.DokladWMSArgs.PodrizenaBaleni;

				List<int> values = this._VybraneZasilky.SelectedValues;
				// Nothing is removed unless rows are selected and the user answers 0, which is the
				// confirming choice.
				if (values.Count > 0 && QuestionForm.Show(Message.AnoNe, 0, Message.GetMessage("Opravdu smazat označené položky?")) == 0)
				{
					foreach (int subject in values)
						dokladArgs.PodrizenaBaleni.Remove(subject);

					// Pokud bude seznam smazán, díky Rozhraničení vezme pouze hlavičku dokladu
					if (dokladArgs.PodrizenaBaleni.Count == 0)
						dokladArgs.PodrizenaBaleni.AddRelation(0, "");

					int newVal;
					Globals.InsertUpdateDokladWMS(dokladArgs, out newVal);
				}
			}
			catch (Exception ex)
			{
				Globals.CatchEx(ex);
			}
			finally
			{
				// Runs even after an error or a refusal, so the tab always shows the stored state.
				this.DokladWMSArgs.Refresh();
				this.RefreshTabPage(this._VybraneZasilky);
			}
		}

		private void _BtnDruhPrepravy(object sender, EventArgs e)
		{
			if (this._NastavDruhPrepravy())
				this.RefreshTabPage(this._InfoPage);
		}

		protected override int CreateNewWmsDocument(DokladWMSArgs dokladArgs)
		{
			// With the default "N" the new document must be tied to an existing expedition chosen
			// by the user; any other value creates it without one.
			if (Params.GetStringValue("nova_wms_expedice", "N") == "N")
			{
				int expedice = this._VyberExpedice();
				// A selection of 0 stops creation with an error.
				if (expedice == 0)
					throw new FFunctionException("Nepodařilo se dohledat expedici k předání.");
				dokladArgs.Expedice = expedice;

				// Same preload as in LoadNewFormAfter, because a newly created document has its
				// expedition only from this point on.
				if (!dokladArgs.Expedice.IsNull && dokladArgs.Expedice.Value > 0
					&& Params.GetStringValue("filtrovat_druh_prepravy", "N") == "A")
				{
					Retrieve rt = new Retrieve("wms_expedice_druh_prepravy");
					rt.AddParameter("cislo_subjektu", dokladArgs.Expedice);
					DataTable dt = rt.RetrieveDT();
					if (dt.Rows.Count == 1)
					{
						this._DruhPrepravy = this._DruhPrepravyExpedice = Convert.ToInt32(dt.Rows[0]["druh_prepravy"]);
					}
				}
			}

			// Returns the number of the new WMS document.
			return Globals.InsertUpdateDokladWMS(dokladArgs);
		}
		
		private int _VyberExpedice()
		{
			int subject = 0;

			// Modal selection; GetIntValue is read before the form is disposed.
			FSelect.Config config = new FSelect.Config("wms_expedice", FSelect.ButtonsEnum.OkStorno, true, true, Message.GetMessage("Výběr expedice"));
			using (FSelect f = new FSelect(config))
			{
				subject = f.GetIntValue;
			}

			return subject;
		}

		private int _VyberDruhuPrepravy()
		{
			int subject = 0;

			FSelect.Config config = new FSelect.Config("druh_prepravy", FSelect.ButtonsEnum.OkStorno, true, true, Message.GetMessage("Výběr druhu přepravy"));
			using (FSelect f = new FSelect(config))
			{
				subject = f.GetIntValue;
			}

			return subject;
		}

		private int _VyberZasilky(SqlInt32 expedice, string code, out string cisloZasilky)
		{
			int subject = 0;

			UserDataParams udp = new UserDataParams(Finfo.Funkce);

			// The shipment list is narrowed to the expedition only when one is set; otherwise no
			// expedition filter is passed.
			if (!expedice.IsNull && expedice.Value > 0)
			{
				udp.AddParameter("expedice", expedice.Value);
			}

			FSelect.Config config = new FSelect.Config("zasilky_pro_expedici", FSelect.ButtonsEnum.OkStorno, udp, false, true, Message.GetMessage("Výběr zásilky"));
			// Presets the selector's search with the scanned code.
			config.Reference = code;
			using (FSelect f = new FSelect(config))
			{
				subject = f.GetIntValue;

				// musí se vracet i cislo zasilky, aby se poznalo, jestli už není naskladněna
				cisloZasilky = f.SelectedRow == null ? string.Empty : f.SelectedRow[1].ToString();
			}

			return subject;
		}

		private void _Selector_OnItemSelectBefore(FMultiSelect sender, ref FMultiSelect.ItemMovedArgs e)
		{
			// A move of several rows is blocked; the transport-type check below still runs.
			if (e.Count > 1)
			{
				e.MoveItem = false;
				Message.Error("Nelze vybírat více záznamů najednou.");
			}

			if (Params.GetStringValue("filtrovat_druh_prepravy", "N") == "A")
			{
				// The check applies to additions once a shipment is already present or the
				// expedition has a type. Example: expedition type 3 and shipment type 5 give a
				// warning and a blocked move. A shipment whose lookup is not unique counts as type
				// 0.
				if ((e.SourceItems.Count > 0 || this._DruhPrepravyExpedice > 0) && e.MoveDirection == FMultiSelect.MoveDirection.Add)
				{
					int ndruh = 0;
					Retrieve rt = new Retrieve("zasilka_druh_prepravy");
					rt.AddParameter("cislo_subjektu", e.RowToMove[0]);
					DataTable dt = rt.RetrieveDT();
					if (dt.Rows.Count == 1)
					{
						ndruh = Convert.ToInt32(dt.Rows[0]["druh_prepravy"]);
					}

					if ((ndruh != this._DruhPrepravy))
					{
						Message.Warning("Vybraný doklad má odlišný druh přepravy.");
						e.MoveItem = false;
					}
				}
			}

		}

		private void _Selector_OnItemSelectAfter(FMultiSelect sender, ref FMultiSelect.ItemMovedArgs e)
		{
			if (Params.GetStringValue("filtrovat_druh_prepravy", "N") == "A"
				&& e.MoveDirection == FMultiSelect.MoveDirection.Add && e.SourceItems.Count == 1 && this._DruhPrepravyExpedice == 0 )
			{
				Retrieve rt = new Retrieve("zasilka_druh_prepravy");
				rt.AddParameter("cislo_subjektu", e.RowToMove[0]);
				DataTable dt = rt.RetrieveDT();
				if (dt.Rows.Count == 1)
				{
					this._DruhPrepravy = Convert.ToInt32(dt.Rows[0]["druh_prepravy"]);
				}
			}
			// Pokud jsou vybrané dokumenty smazané, vezmeme si Prednastavené hodnoty
			else if (e.SourceItems.Count == 0)
			{
				this._DruhPrepravy = this._DruhPrepravyExpedice;
			}

		}

		private bool _NastavDruhPrepravy()
		{
			bool bReturn = false;
			try
			{
				DokladWMSArgs dokladArgs = new DokladWMSArgs();
				dokladArgs.DokladWMS = this.DokladWMSArgs.DokladWMS;
				dokladArgs.FunkceWMS = this.DokladWMSArgs.FunkceWMS;
				dokladArgs.PodrizenaBaleni = this.DokladWMSArgs.PodrizenaBaleni;

				// A result of 0 means the user cancelled, so nothing is saved and the method
				// returns false.
				int druh = this._VyberDruhuPrepravy();
				if (druh > 0)
				{
					dokladArgs.DruhPrepravy = druh;

					int newVal;
					bReturn = Globals.InsertUpdateDokladWMS(dokladArgs, out newVal);
				}
			}
			catch (Exception ex)
			{
				Globals.CatchEx(ex);
			}
			finally
			{
				this.DokladWMSArgs.Refresh();
				// The title shows the transport type, so it is rebuilt after every attempt.
				this.SetFormTitle();
			}
			return bReturn;
		}

		protected override bool RealizeCheck()
		{
			// A null or zero transport type blocks realization.
			if (this.DokladWMSArgs.DruhPrepravy.IsNull || this.DokladWMSArgs.DruhPrepravy.Value == 0)
			{
				Message.Error("Druh přepravy musí být zadán.");
				return false;
			}
			return true;
		}

		protected override void SetFormTitle()
		{
			// Title format is "function name: transport type reference".
			this.Text = this.Finfo.Nazev + ": " + this.DokladWMSArgs.DruhPrepravyRefer;
		}
		#endregion Methods

		#region _InputBox_Events
		private void _InputBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (FBase.IsPressedEnter(e))
				this._ProcessBarcode(_InputBox.Text, BarCodeScanner.BarCodeTypes.KeyBoardInput);
		}

		protected override void OnRetrievedBarCode(object sender, BarCodeScanner.BarCodeReaderEventArgs e)
		{
			this._ProcessBarcode(e.BarCode, e.CodeType);
		}

		private bool _ProcessBarcode(string barcode, BarCodeScanner.BarCodeTypes CodeType)
		{
			bool bReturn = false;

			using (Trace.TraceScope ts = Base.Others.Trace.CreateScope("_ProcessBarcode", this))
			{
				try
				{
					// Puts a scanned code into the box, so the box always shows what was
					// processed.
					if (this._InputBox != null)
						this._InputBox.Text = barcode;

					if (!string.IsNullOrEmpty(barcode))
					{
						String cisloZasilky;
						int subject = this._VyberZasilky(this.DokladWMSArgs.Expedice, barcode, out cisloZasilky);

						if (subject > 0)
						{
							// A shipment that is already on the document is rejected with its
							// number.
							if (this.DokladWMSArgs.PodrizenaBaleni.Contains(subject))
								throw new FFunctionException("Zásilka {0} již byla jednou přidána.", cisloZasilky);

							DokladWMSArgs dokladArgs = new DokladWMSArgs();
							dokladArgs.DokladWMS = this.DokladWMSArgs.DokladWMS;
							dokladArgs.FunkceWMS = this.DokladWMSArgs.FunkceWMS;
							// uložit předchozí, abych je nesmazal
							dokladArgs.PodrizenaBaleni = this.DokladWMSArgs.PodrizenaBaleni;
							// přidat nové
							dokladArgs.PodrizenaBaleni.AddRelation(subject, "");

							int newVal;
							// The result becomes true only when the save reports success.
							bReturn = Globals.InsertUpdateDokladWMS(dokladArgs, out newVal);
						}
						else
							throw new FFunctionException("Nebyl vybrán žádný doklad.");
					}
				}
				catch (Exception ex)
				{
					Globals.CatchEx(ex, ts);
				}
				finally
				{
					this.DokladWMSArgs.Refresh();
					this.RefreshVisibleTabPage();
					if (this._InputBox != null)
					{
						// The text is cleared only on success; otherwise it stays selected for
						// correction or a rescan.
						if (bReturn == true) this._InputBox.Text = "";
						this._InputBox.SelectAll();
						this._InputBox.Focus();
					}
				}
			}
			return bReturn;
		}
		#endregion _InputBox_Events
	}
}
