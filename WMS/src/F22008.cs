using System;
using System.Data;
using System.Windows.Forms;
using System.Collections;

using Base;
using Message = Base.Message;

namespace WMS
{
	/// <summary>
	/// Kontrola pozice
	/// </summary>
	internal class F22008 : FFunction
	{
		private FormTabPage _TabSber;
		private GridTabPage _TabNasnimane;
		private GridTabPage _TabPozice;
		private GridTabPage _TabRozdil;
		
		protected WmsButton _BtnOK;

		public F22008(FunctionInfo fi, Hashtable ht) : base(fi, ht)
		{}

		//***********************************************************************
		/// <summary>
		/// Přidání ovládacích prvků do formuláře
		/// </summary>
		protected override void AddControls()
		{
			SuspendLayout();

			_BtnOK = new WmsButton("OK");
			_BtnOK.Dock = DockStyle.Bottom;
			_BtnOK.TabIndex = 0;
			// události tlačítka
			_BtnOK.Click += new EventHandler(_BtnOK_Click);

			// záložka pro sběr
			TabControl.Controls.Add(_TabSber = new FormTabPage(Message.GetMessage("Sběr"), this, "K"));
			_TabSber.SuspendLayout();
			// událost pro načtení čárového kódu
			_TabSber.ProcessBarCodeZbozi += new FormTabPage.OnProcessBarCodeZbozi(_TabSber_ProcessBarCodeZbozi);
			// událost pro zobrazení textboxu
			_TabSber.ShowTextBox += new FormTabPage.OnShowTextBox(_TabSber_ShowTextBox);
			// událost pro po validaci
			_TabSber.ValidateStateChanged += new FormTabPage.ValidateStateChangedEvent(_TabSber_ValidateStateChanged);
			_TabSber.Controls.Add(_BtnOK);
			_TabSber.ResumeLayout(false);
			// záložka pro nasnímané záznamy
			TabControl.Controls.Add(_TabNasnimane = new GridTabPage(Message.GetMessage("Nasnímané"), 0));
			_TabNasnimane.SuspendLayout();
			// událost pro editaci záznamu
			_TabNasnimane.DoubleClickEnterKeyDownEvent += new GridTabPage.DoubleClickEnterKeyDownEventHandler(_TabNasnimane_DoubleClickEnterKeyDownEvent);
			AddButtonToNasnimane();
			_TabNasnimane.ResumeLayout(false);
			// přidám další stránky kvůli dědičnosti
			CreatePagePoziceRozdil();
			// Subclasses may override CreatePagePoziceRozdil and leave either page null, so each
			// is added only when created.
			if (_TabPozice != null)
				TabControl.Controls.Add(_TabPozice);
			if (_TabRozdil != null)
				TabControl.Controls.Add(_TabRozdil);
			ResumeLayout(true);
		}

		/// <summary>
		/// Vytvoří záložky na pozice a rozdíl
		/// </summary>		
		protected virtual void CreatePagePoziceRozdil()
		{
			_TabPozice = new GridTabPage(Message.GetMessage("Na pozici"), 1);
			_TabRozdil = new GridTabPage(Message.GetMessage("Rozdíl"), 2);
		}

		//***********************************************************************
		/// <summary>
		/// Přidá tlačítko na záložku nasnímané
		/// </summary>
		protected virtual void AddButtonToNasnimane()
		{
			AddEntryButtons(_TabNasnimane, true);
		}

		/// <summary>
		/// Nastavení titulku formuláře
		/// </summary>
		protected override void SetFormTitle()
		{
			if (DokladWMSArgs.Umisteni1.IsNull)
			{
				Text = Finfo.Nazev;
			}
			else
			{
				Text = string.Format("({0}) {1}", DokladWMSArgs.Umisteni1Refer, Finfo.Nazev);
			}
		}

		//**********************************************************************
		/// <summary>
		/// Událost volaná při validaci controlu na obrazovce,
		/// v této funkci slouží ke kontrole a načtení pozice a položek
		/// </summary>
		/// <param name="sender">instance FormTabPage</param>
		/// <param name="arg">parametry se staví v FormTabPage volání okamžitě po validaci před změnou focusu</param>
		protected virtual void _TabSber_ValidateStateChanged(FormTabPage sender, FormTabPage.ValidateStateArgs arg)
		{
			// Only the first validation of a new entry is handled; once a WMS item is loaded for
			// editing (PolozkaWMS non-zero), scanning steps are left to the base flow.
			if (arg.Validated && sender.PolozkaWMS == 0)
			{
				if (arg.Key == WMSTextBoxesEnum.umisteni1)
				{
					if (_TabSber.umisteni1 > 0)
					{
						// The location is fixed only once per document: when no WMS document
						// exists yet and no location was taken, the scanned one becomes the
						// document's location.
						if (!DWMSExists && DokladWMSArgs.Umisteni1.IsNull)
						{
							// první naskenovaný doklad pro funkci
							DokladWMSArgs.Umisteni1 = sender.umisteni1;
							// pokud je funkce kontrola pozice, načíst doklad pro editaci a přeskočit
							if (Finfo.StdFunkce == WMSFunkce.KontrolaPozice)
							{
								try
								{
									// For a position check the document is looked up or created
									// right away and focus is not moved to goods; on failure the
									// page is reset so the operator can scan the location again.
									DohledejNeboZalozDokladWMS();
								}
								catch (Exception ex)
								{
									Globals.CatchEx(ex);
									ResetFormTabPage(sender);
								}
								return;
							}							
						}
						// jump to zbozi textbox
						RichBox rb = sender.CreateWMSBox(WMSTextBoxesEnum.zbozi);
						if (rb != null)
							rb.Focus();
					}
				}
			}
		}

		//**********************************************************************
		/// <summary>
		/// Událost volaná z FormTabPage, vyvolává se před zobrazením textboxu
		/// </summary>
		/// <param name="sender">instance FormTabPage</param>
		/// <param name="e">parametry zobrazení textboxu</param>
		protected virtual void _TabSber_ShowTextBox(FormTabPage sender, ref FormTabPage.ShowTextBoxEventArgs e)
		{
			switch (e.Key)
			{
				// when you use an existing document, you must not show display and change place number
				case WMSTextBoxesEnum.umisteni1:
					e.ShowBox = true;
					break;
				default:
					// Until a document exists only the location and note boxes are shown, so goods
					// cannot be scanned before the location has created the document.
					if(!DWMSExists && e.Key != WMSTextBoxesEnum.note)
						e.ShowBox = false;
					break;
			}
			// Load default values and lock textbox
			LoadDefaults(sender, e.Key, ref e.EditMode);
		}

		protected void _TabSber_ProcessBarCodeZbozi(FormTabPage sender, ref FormTabPage.ProcessBarCodeZboziEventArgs e)
		{
			// Object number, pending WMS items and dimensions are cleared before the lookup so
			// values from the previous scan never carry over to the new goods.
			sender.CisloObjektu = 0;
			sender.ResetPolozkyWMS();
			sender.SmazDimenze();
			// Get zboží info
			sender.GetZboziInfo(ref e.Zbozi, e.Zdroj, GetParamMJ(Globals.TypMerneJednotky.Dokladova), false, DokladWMSArgs.DokladWMS, Finfo.Funkce);
			sender.VykresliDimenze();
		}

		private void _TabNasnimane_DoubleClickEnterKeyDownEvent(GridTabPage sender, int value)
		{
			_TabSber.NactiPolozkuWMSkEditaci(value, Finfo.Funkce);
			VyberTabPage(_TabSber);
		}

		private void _BtnOK_Click(object sender, EventArgs e)
		{
			NewEntryCreate(_TabSber, true, KontrolaStavuVC.BezKontroly);
		}

		protected override bool ShowStornoOnClosing()
		{
			// Cancel on closing is offered only when the parameter is "A" (case-insensitive);
			// missing defaults to "N".
			return Params.GetStringValue("povolit_storno", "N").ToUpper().Equals("A");
		}
		//**********************************************************************
		/// <summary>
		/// Set default values
		/// </summary>
		/// <param name="tabPage">tab page with controls</param>
		/// <param name="key">textbox key</param>
		/// <param name="mode">edit mode of the textbox</param>
		protected override void LoadDefaults(FormTabPage tabPage,
											WMSTextBoxesEnum key, ref EditMode mode)
		{
			base.LoadDefaults(tabPage, key, ref mode);

			// set position number if exists
			if (key == WMSTextBoxesEnum.umisteni1 && !DokladWMSArgs.Umisteni1.IsNull && DokladWMSArgs.Umisteni1 > 0)
			{
				mode.ReadOnly = true;
				mode.DefaultText = DokladWMSArgs.Umisteni1Refer;
				mode.DefaultSubject = DokladWMSArgs.Umisteni1.Value;
			}
			// zdroj nastavujeme jen pokud existuje
			if (key == WMSTextBoxesEnum.zbozi && !DokladWMSArgs.Zdroj.IsNull && DokladWMSArgs.Zdroj > 0)
			{
				mode.ReadOnly = true;
				mode.DefaultText = DokladWMSArgs.ZdrojRefer;
				mode.DefaultSubject = DokladWMSArgs.Zdroj.Value;
			}
		}

		protected override bool RealizeCheck()
		{
			Retrieve ret = new Retrieve("kontrola_zbozi_pozice");
			ret.AddParameter("wms_doklad", DokladWMSArgs.DokladWMS);
			ret.AddParameter("funkceWMS", Finfo.Funkce);

			DataTable dt;

			if (ret.RetrieveDT(out dt))
			{
				// The first cell of the first row is a mismatch flag or count; any non-zero value
				// asks the operator to confirm. If the retrieve fails, realization goes ahead
				// without asking.
				if (Convert.ToInt32(dt.Rows[0][0]) != 0)
				{
					// Any answer other than the first option (index 0) cancels realization.
					if (QuestionForm.Show(Message.AnoNe, 0, Message.GetMessage("Načtený stav na pozici není shodný se stavem v systému. Chcete přesto realizovat doklad?")) != 0)
						return false;
				}
			}
			return true;
		}

		protected override void CreatePageControls(FormTabPage tabpage)
		{
			tabpage.CreateWMSBox(WMSTextBoxesEnum.umisteni1);
		}

		protected override bool HledatDalsiRozpracovane()
		{
			return false;
		}
	}
}
