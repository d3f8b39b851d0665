/*
 * Builds the main window of the warehouse client. It is a tab control: the menu tab holds one
 * button per function the server lists for the current module, and other tabs cover work in
 * progress, optional tasks and delivered messages, module and warehouse switching, and an info
 * page. Every tab switch and every return from a function goes through _RefreshActualPage, which
 * first checks for a pending update and then reloads only the selected tab. Functions start
 * through the static MenuAction, which picks a form by the function's standard kind and shows it
 * modally. After the form closes, MenuAction hands the warehouse saved beforehand to ZmenaSkladu.
 * Cache holds the shared state: module, warehouse, user and the function list built by
 * _CreateMenu.
 */
using System;
using System.Text;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Threading;
using Base;
using BarCodeScanner;
using XmlCommunicator;
using Message = Base.Message;


namespace WMS
{
	public class FModul : FBase
	{
		private TabControl _TabControl;
        private TabPage _TabFunkce;
        private TabPage _TabAkce;
        private TabPage _TabInfo;
		/// <summary>
		/// Created, together with _GridZpravy, only when Cache.IntervalKontrolyZpravWMS is above
		/// zero; otherwise both stay null.
		/// </summary>
		private TabPage _TabZpravy;
		/// <summary>
		/// A double click or Enter on this grid hands the integer key of the chosen row to the
		/// handler.
		/// </summary>
		private GridTabPage _TabRozprac;
		/// <summary>
		/// Created only when Cache.ZobrazovatUkoly is set and null otherwise, which both
		/// _RefreshActualPage and _RefreshTabUkoly check before use.
		/// </summary>
		private GridTabPage _TabUkoly;
		private WmsButton _BtnModul, _BtnSklad, _BtnShowAuditlog, _BtnSendAuditlog;
		/// <summary>
		/// Read-only text of the Info tab, filled by _ShowInfo; _BtnSendAuditlog_Click also uses
		/// its current text as the start of the mail body.
		/// </summary>
		private TextBox _TextBox;
		private AdvancedDataGrid _GridZpravy;
		private ControlPanel _PanelMenu, _PanelAkce, _PanelInfo;

        /// <summary>
        /// Window title made of localized labels plus Cache.ModulName and Cache.SkladRefer; it is
        /// reread after every module or warehouse change, including from the static ZmenaSkladu.
        /// </summary>
        public static string NazevSkladuModulu
        {
            get { return Message.GetMessage("Modul") + " " + Cache.ModulName + ", " + Message.GetMessage("Sklad") + " " + Cache.SkladRefer; }
        }

		public FModul() : base(false)
		{			
			InitializeComponent();
		}

		/// <summary>
		/// Tabs are added in this order: menu, work in progress, tasks if enabled, messages if
		/// enabled, options, info. Index 0 is therefore always the menu tab, which _ChangeStock and
		/// _ChangeModul rely on when they set SelectedIndex to 0. A failure in _CreateMenu goes to
		/// Globals.CatchEx, so the window still opens with an empty menu.
		/// </summary>
		private void InitializeComponent()
        {
            this.SuspendLayout();

            #region -- _TabControl --

            this._TabControl = new TabControl();
            this._TabControl.SuspendLayout();
            this._TabControl.Dock = DockStyle.Fill;
			this._TabControl.SelectedIndexChanged += new System.EventHandler(this._TabControl_SelectedIndexChanged);

            #region -- _TabFunkce --
            this._TabFunkce = new TabPage();
            this._TabFunkce.SuspendLayout();
            this._TabFunkce.AutoScroll = true;
            this._TabFunkce.Text = Message.GetMessage("Menu");
            this._PanelMenu = new ControlPanel(DockStyle.Left, false);
            this._PanelMenu.SuspendLayout();
            this._TabFunkce.Controls.Add(this._PanelMenu);
            this._PanelMenu.ResumeLayout(false);

            this._TabControl.Controls.Add(this._TabFunkce);
            this._TabFunkce.ResumeLayout(false);
            #endregion _TabFunkce --

            #region -- _TabRozprac --
            this._TabRozprac = new GridTabPage();
            this._TabRozprac.SuspendLayout();
            this._TabRozprac.Text = Message.GetMessage("Rozpr.");
            this._TabRozprac.DoubleClickEnterKeyDownEvent += new GridTabPage.DoubleClickEnterKeyDownEventHandler(this._TabRozprac_DoubleClickEnterKeyDownEvent);
            this._TabControl.Controls.Add(this._TabRozprac);
            this._TabRozprac.ResumeLayout(false);
            #endregion --

			#region -- _TabUkoly --
            if (Cache.ZobrazovatUkoly)
            {
				this._TabUkoly = new GridTabPage();
				this._TabUkoly.SuspendLayout();
				this._TabUkoly.Text = Message.GetMessage("Úkoly");
				this._TabUkoly.DoubleClickEnterKeyDownEvent += new GridTabPage.DoubleClickEnterKeyDownEventHandler(this._TabUkoly_DoubleClickEnterKeyDownEvent);				
				this._TabControl.Controls.Add(this._TabUkoly);
				this._TabUkoly.ResumeLayout(false);
			}
			#endregion --

			#region -- _TabZpravy --
            if (Cache.IntervalKontrolyZpravWMS > 0)
            {           
				this._TabZpravy = new TabPage();
				this._TabZpravy.SuspendLayout();
				this._TabZpravy.Text = Message.GetMessage("Zprávy");
				this._GridZpravy = new AdvancedDataGrid();
				this._GridZpravy.SuspendLayout();
				this._GridZpravy.Dock = DockStyle.Fill;
				this._GridZpravy.DoubleClick += new EventHandler(this._GridZpravy_DoubleClick);				
				this._TabZpravy.Controls.Add(this._GridZpravy);
				this._GridZpravy.ResumeLayout(false);
				this._TabControl.TabPages.Add(this._TabZpravy);
				this._TabZpravy.ResumeLayout(false);
			}
            #endregion --

            #region -- _TabAkce --
            this._TabAkce = new TabPage();
            this._TabAkce.SuspendLayout();
            this._TabAkce.AutoScroll = true;
            this._TabAkce.Text = Message.GetMessage("Možnosti");
            this._PanelAkce = new ControlPanel(DockStyle.Left, false);
            this._PanelAkce.SuspendLayout();
            this._BtnModul = new WmsButton(Message.GetMessage("Změna modulu"));
			this._BtnModul.Click += new EventHandler(this._BtnModul_Click);
            this._BtnSklad = new WmsButton(Message.GetMessage("Změna skladu"));
			this._BtnSklad.Click += new EventHandler(this._BtnSklad_Click);            
            this._TabAkce.Controls.Add(this._PanelAkce);
            this._PanelAkce.ResumeLayout(false);
            
            this._TabControl.Controls.Add(this._TabAkce);
            this._TabAkce.ResumeLayout(false);
            #endregion _TabAkce --

            #region -- _TabInfo --
            this._TabInfo = new TabPage();
            this._TabInfo.SuspendLayout();
            this._TabInfo.Text = "Info";
            this._TextBox = new TextBox();
            this._TextBox.SuspendLayout();
            this._TextBox.AcceptsTab = true;
            this._TextBox.BackColor = System.Drawing.SystemColors.Control;
            this._TextBox.BorderStyle = BorderStyle.None;
            this._TextBox.Dock = DockStyle.Fill;
            this._TextBox.Enabled = true;
            this._TextBox.Location = new System.Drawing.Point(0, 0);
            this._TextBox.Multiline = true;
            this._TextBox.ReadOnly = true;
            this._TextBox.TabIndex = 0;
            this._TextBox.ScrollBars = ScrollBars.Both;
            this._TabInfo.Controls.Add(this._TextBox);
            this._TextBox.ResumeLayout(false);

            this._PanelInfo = new ControlPanel(DockStyle.Bottom, true);
            this._PanelInfo.SuspendLayout();
            this._BtnShowAuditlog = new WmsButton(Message.GetMessage("Zobraz auditlog"));
            this._BtnShowAuditlog.Click += new EventHandler(_BtnShowAuditlog_Click);

            this._BtnSendAuditlog = new WmsButton(Message.GetMessage("Odešli auditlog"));
            this._BtnSendAuditlog.Click += new EventHandler(_BtnSendAuditlog_Click);
            this._PanelInfo.AddControls(_BtnShowAuditlog, _BtnSendAuditlog);

            this._TabInfo.Controls.Add(this._PanelInfo);
            this._PanelInfo.ResumeLayout(false);

            this._TabControl.Controls.Add(this._TabInfo);
            this._TabInfo.ResumeLayout(false);
            #endregion _TabInfo --

            this.Controls.Add(this._TabControl);
            this._TabControl.ResumeLayout(false);
            #endregion _TabControl --

			// Control
			this.Text = NazevSkladuModulu;

            this.ResumeLayout(false);

			this._PanelAkce.AddControls(this._BtnSklad, this._BtnModul);

			try
			{
				_CreateMenu();
			}
			catch (Exception ex)
			{
				Globals.CatchEx(ex);
			}
		}		

        #region -- _GridZpravy_DoubleClick ----------------------------------------------------------------------


		private void _GridZpravy_DoubleClick(object sender, EventArgs e)
		{
			// A negative CurrentRowIndex means no row is selected, so there is nothing to show.
			if (_GridZpravy.CurrentRowIndex < 0)
				return;

			DataRow dr = _GridZpravy.DView[_GridZpravy.CurrentRowIndex].Row;

            StavZpravy zprava = new StavZpravy();

            // The record number is read from the first column by position, while the text and
            // sender are read by column name.
            zprava.RecordNumber = Convert.ToInt32(dr[0]);
            zprava.TextZpravy = dr["wms_zprava"].ToString();
            zprava.Odesilatel = dr["odesilatel_nazev"].ToString();

			// ZpravaWMSForm takes a list, so the single message is wrapped in one.
			System.Collections.Generic.List<StavZpravy> list = new System.Collections.Generic.List<StavZpravy>();
			list.Add(zprava);
            using (ZpravaWMSForm znovuZobrazit = new ZpravaWMSForm(list))
			{
                // After the dialog closes, the selected page is reloaded from the server through
                // _RefreshActualPage.
                znovuZobrazit.ShowDialog();

				//refresh page
				_RefreshActualPage();
			}
		}

		#endregion --
		
		#region -- _TabRozprac_DoubleClickEnterKeyDownEvent ----------------------------------------------------------------------

		/// <summary>
		/// Looks up which function handles the chosen work-in-progress document and, after the user
		/// confirms, runs it with the document number as a parameter.
		/// </summary>
		private void _TabRozprac_DoubleClickEnterKeyDownEvent(GridTabPage sender, int dokladWms)
		{							
			using (Base.Trace.TraceScope ts = Base.Others.Trace.CreateScope("VyberRozpracovanyDoklad", this))
			{	
				try
				{
					//find function
					Retrieve retr = new Retrieve("klik_rozpracovano");
					retr.AddParameter("wms_doklad", dokladWms);
					DataTable dt = retr.RetrieveDT();

					// Any result other than exactly one row, whether none or several, is reported
					// as a lookup error and nothing runs.
					if (dt.Rows.Count == 1)
					{						
                        FFunction.FunctionInfo fi = new FFunction.FunctionInfo();
						fi.Funkce = Convert.ToInt32(dt.Rows[0]["funkce"]);
                        fi.StdFunkce = (WMSFunkce)Convert.ToInt32(dt.Rows[0]["standardni_funkce"]);
						fi.Nazev = dt.Rows[0]["funkce_nazev"].ToString();

						// Index 0 of the yes/no choice is yes; any other answer leaves the page as
						// it is.
						if (QuestionForm.Show(Message.AnoNe, 0, Message.GetMessage("Přejete si spustit funkci {0}?", fi.Nazev)) == 0)
						{														

							//param
							Hashtable ht = new Hashtable();
							// The document travels under FFunction.HT_KEY_DOKLAD_WMS; no
							// find-in-process flag is set here, so MenuAction may add one
							// depending on the function kind.
							ht.Add(FFunction.HT_KEY_DOKLAD_WMS, dokladWms);

							MenuAction(fi, ht);

							//refresh page
							_RefreshActualPage();
						}
					}
					else
						Message.Info("Chyba při dohledávání informací o funkci.");

				}

				catch (Exception ex)
				{
					Globals.CatchEx(ex, ts);
				}
			}
		}

		#endregion --

		#region -- _TabUkoly_DoubleClickEnterKeyDownEvent --

		/// <summary>
		/// Hands the task number to Globals.PrevzetiUkolu; the finally block reloads the page
		/// whether the hand-over succeeded or failed.
		/// </summary>
		private void _TabUkoly_DoubleClickEnterKeyDownEvent(GridTabPage sender, int wmsUkol)
		{
			try
			{
				Globals.PrevzetiUkolu(wmsUkol);
			}
			catch (Exception ex)
			{
				Globals.CatchEx(ex);
			}
			finally
			{
				_RefreshActualPage();
			}
		}
		#endregion --

		#region -- _TabControl_SelectedIndexChanged --

		/// <summary>
		/// Also fires when code changes SelectedIndex, as _ChangeStock, _ChangeModul and OnKeyDown
		/// do, so those paths reload the new page here as well.
		/// </summary>
		private void _TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			_RefreshActualPage();
		}

		#endregion --

		#region -- _RefreshActualPage --

		/// <summary>
		/// Reloads the selected tab. The menu and options tabs only get focus on their first
		/// control, while the work, tasks, info and message tabs fetch fresh data. Any exception
		/// goes to Globals.CatchEx, so a failed reload does not leave the event handler.
		/// </summary>
		private void _RefreshActualPage()
		{				
			try
			{
                string url = XML.GetActiveServer(Cache.Config_UrlWs);
                // A pending update can close the main window from here. Every tab switch, and
                // every return from a function, runs this check.
                // The answer is kept in FLogin.Instalovat: Program installs after the window closes.
                if (FLogin.UpdateCheck(url))
                    if (FLogin.Instalovat = QuestionForm.Show(Message.AnoNe, 0, Message.GetMessage("Nová verze aplikace je připravena k instalaci. Odhlásit a instalovat?")) == 0)
                        this.Close();

				// Tabs are matched by their current position in TabPages rather than fixed
				// numbers, because the optional tasks and messages tabs shift the later ones;
				// those two are tested for null before IndexOf.
				if (_TabControl.SelectedIndex == _TabControl.TabPages.IndexOf(_TabFunkce))
				{
					_PanelMenu.FocusToFirst(); // horni levy focus = 0
				} 
				else if (_TabControl.SelectedIndex == _TabControl.TabPages.IndexOf(_TabRozprac))
				{
					_RefreshTabRozprac();
				}                
				else if (_TabControl.SelectedIndex == _TabControl.TabPages.IndexOf(_TabAkce))
				{
					_PanelAkce.FocusToFirst(); // horni levy focus = 0
				}
				else if (_TabControl.SelectedIndex == _TabControl.TabPages.IndexOf(_TabInfo))
				{
					_ShowInfo();
				}
				else if (_TabUkoly != null && _TabControl.SelectedIndex == _TabControl.TabPages.IndexOf(_TabUkoly))
				{
					_RefreshTabUkoly();
				}
				else if (_TabZpravy != null && _TabControl.SelectedIndex == _TabControl.TabPages.IndexOf(_TabZpravy))
					 _LoadDeliveredMessagesWMS();
			}
			catch (Exception ex)
			{
				Globals.CatchEx(ex);
			}	
		}

		/// <summary>
		/// Fills the messages grid with rows for the current user in state D, using the browse
		/// template from Cache.SablonaKontrolyZpravWMS.
		/// </summary>
		private void _LoadDeliveredMessagesWMS()
		{
			using (Base.Trace.TraceScope ts = Base.Others.Trace.CreateScope("LoadDeliveredMessagesWMS", this))
			{
				try
				{	
                    BrowseRequest request = new BrowseRequest(22264, BrowseLookUp.All,
                        new BrowseID(BrowseType.Browse, Cache.SablonaKontrolyZpravWMS));
                    // The total row count is not requested, but column information is, along with
                    // the rows.
                    request.includeTotalRowCount = false;
                    request.IncludeColumnInfo = true;
                    request.RowFilter.RowFilterItems.Add(new RowFilterItem("uzivatel", new CompareFilterCondition(XmlCommunicator.CompareOperator.Equal, Cache.UserId)));
                    request.RowFilter.RowFilterItems.Add(new RowFilterItem("stav", new CompareFilterCondition(XmlCommunicator.CompareOperator.Equal, "D")));
					
                    BrowseResponse browseResp = XML.ProcessBrowse(request);

					_GridZpravy.DView = browseResp.Table.DefaultView;
				}

				catch(Exception ex)
				{
					Globals.CatchEx(ex, ts);
				}
			}
		}

		#endregion --

		#region -- _BtnSklad_Click --
		private void _BtnSklad_Click(object sender, EventArgs e)
		{
			_ChangeStock();
		}
		#endregion

		#region -- _BtnModul_Click --
		private void _BtnModul_Click(object sender, EventArgs e)
		{
			_ChangeModul();
		}
		#endregion

		private void _BtnShowAuditlog_Click(object sender, EventArgs e)
		{
			Auditlog.ShowAuditlog();
		}

		/// <summary>
		/// Odesle auditlog na konkretni email vcetne obsahu controlu
		/// </summary>
		private void _BtnSendAuditlog_Click(object sender, EventArgs e)
		{
			// Sends the auditlog by running a server function. The body is the text the Info tab
			// currently shows, two separator lines and then the full auditlog.
			XMLRunArgs args = new XMLRunArgs(23094, 22264);
						
			//funkce running sends the email
			args.Parametry.Add("email_to", "auditlog@support.example");
			args.Parametry.Add("from", "auditlog@support.example");
			args.Parametry.Add("subject", "WMS klient auditlog");
			string textBody = this._TextBox.Text;
			textBody += "********************************************************************************************\r\n";

			textBody += "********************************************************************************************\r\n";
			textBody += Base.Auditlog.GetAuditlog();
			args.Parametry.Add("body", textBody);
			try
			{
				XmlResult xmlRes;
				// Success is reported only when RunFunction returns true; a false result shows
				// nothing, and exceptions go to Globals.CatchEx.
				if(XML.RunFunction(args, out xmlRes))
					Message.Info("Auditlog byl úspěšně odeslán.");
			}
			catch(Exception ex)
			{
				Globals.CatchEx(ex);
			}			
		}

		#region -- _ButtonFunkce_Click --
        /// <summary>
        /// Each menu button carries its FunctionInfo in Tag, set by _CreateMenu, so this one
        /// handler serves all of them.
        /// </summary>
        private void _ButtonFunkce_Click(object sender, System.EventArgs e)
		{
            MenuAction((FFunction.FunctionInfo)((Control)sender).Tag, null);

			//refresh page
			_RefreshActualPage();
		}

		#endregion --
		
		#region -- OnClosing --

        /// <summary>
        /// Asks whether to log the user out. Answer 0 (yes) lets the window close, while 1 (no) and
        /// -1 cancel it; any other value leaves e.Cancel as it was. This also runs when
        /// _RefreshActualPage closes the window for an update, so the user is asked there too.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			switch (QuestionForm.Show(Message.AnoNe, 0, Message.GetMessage("Odhlásit uživatele {0}?", Cache.UserName)))
			{
				case 0:
					break;
				case 1:
				case -1:
					e.Cancel = true;
					break;
			}
			
			base.OnClosing(e);
		}

		#endregion --

		protected override void LoadNewFormAfter()
		{
			base.LoadNewFormAfter();
			// The null check guards against the menu panel not yet existing when the base form
			// calls this.
			if (_PanelMenu != null) _PanelMenu.FocusToFirst();
		}

		/// <summary>
		/// Shift+Right and Shift+Left cycle through the tabs with wrap-around. Ctrl+F1 shows the
		/// auditlog, and any other key is tried as a function shortcut. base.OnKeyDown runs in
		/// every case, after the handling here.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// next tab
			if (e.Shift && e.KeyCode == Keys.Right)
			{
				// Wraps from the last tab to the first. Handled, so a focused tab strip does not move on too.
				e.Handled = true;
				// With 5 tabs and index 4 selected, (4 + 1) % 5 gives 0, the first tab.
				int idx = (_TabControl.SelectedIndex + 1) % _TabControl.TabPages.Count;
				_TabControl.SelectedIndex = idx;
			}
				// prev tab
			else if (e.Shift && e.KeyCode == Keys.Left)
			{
				e.Handled = true;
				int idx = _TabControl.SelectedIndex - 1;
				// From index 0 the step gives -1, which is replaced by Count - 1, the last tab.
				idx = (idx < 0) ? _TabControl.TabPages.Count - 1 : idx;
				_TabControl.SelectedIndex = idx;
			}
				// auditlog
			else if (e.Control && e.KeyCode == Keys.F1)
			{
				e.Handled = true;
				Auditlog.ShowAuditlog();
				_RefreshActualPage();
			}
			else
			{
				// funkce
                FFunction.FunctionInfo fi;
                if (FFunction.DecodeShortcut(e, out fi))
				{
					// A recognized shortcut starts the function without parameters, the same way a
					// menu button does, and then the page is reloaded.
					MenuAction(fi, null);
					_RefreshActualPage();
				}
			}

			base.OnKeyDown(e);
		}

		#region -- _RefreshTabRozprac . _RefreshTabUkoly --

		/// <summary>
		/// Points the work-in-progress grid at the server view rozpracovano_view for the current
		/// warehouse and user, then reloads it. SelectArgs must be set before RefreshView. All
		/// parameters are sent as strings, with reference left empty.
		/// </summary>
		private void _RefreshTabRozprac()
		{
			if (_TabRozprac != null)
			{
				XMLRunArgs xmlArgs = new XMLRunArgs();
				xmlArgs.FunctionID = 22680;
				xmlArgs.ClassID = 22264;
				xmlArgs.Parametry.Add("code", "rozpracovano_view");					
				xmlArgs.Parametry.Add("sklad", Cache.Sklad.ToString());
				xmlArgs.Parametry.Add("userid", Cache.UserId.ToString());
				xmlArgs.Parametry.Add("reference", string.Empty);

				_TabRozprac.SelectArgs = xmlArgs;
				_TabRozprac.RefreshView();
			}
		}

		/// <summary>
		/// Makes the same call as _RefreshTabRozprac with code wms_ukoly, and does nothing when the
		/// tasks tab was not created.
		/// </summary>
		private void _RefreshTabUkoly()
		{
			if (_TabUkoly != null)
			{
				XMLRunArgs xmlArgs = new XMLRunArgs();
				xmlArgs.FunctionID = 22680;
				xmlArgs.ClassID = 22264;
				xmlArgs.Parametry.Add("code", "wms_ukoly");					
				xmlArgs.Parametry.Add("sklad", Cache.Sklad.ToString());
				xmlArgs.Parametry.Add("userid", Cache.UserId.ToString());
				xmlArgs.Parametry.Add("reference", string.Empty);

				_TabUkoly.SelectArgs = xmlArgs;
				_TabUkoly.RefreshView();
			}
		}

		#endregion --

		#region -- public

		#region -- _CreateMenu

		/// <summary>
		/// Asks the server for the functions of Cache.Modul and rebuilds Cache.ModulFIs with one
		/// slot per returned row. A button is added only for rows marked A in both zobrazit_v_menu
		/// and zobrazit_na_sklade. The method also runs after a module or warehouse change, which
		/// is why the panel is cleared first.
		/// </summary>
		private void _CreateMenu()
		{			
			Retrieve ret = new Retrieve("create_menu");
			ret.AddParameter("modul", Cache.Modul);
			System.Data.DataTable dt = ret.RetrieveDT();

			_PanelMenu.SmazControly();

			// The array keeps the row positions: a row with a null funkce is skipped and leaves a
			// null slot at its index.
			Cache.ModulFIs = new FFunction.FunctionInfo[dt.Rows.Count];
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				if (dt.Rows[i].IsNull("funkce")) continue;

				FFunction.FunctionInfo fi = new FFunction.FunctionInfo();
				fi.Funkce = Convert.ToInt32(dt.Rows[i]["funkce"]);
                fi.Hotkey = dt.Rows[i]["hotkey"].ToString();
                fi.StdFunkce = (WMSFunkce)Convert.ToInt32(dt.Rows[i]["standardni_funkce"]);
				fi.Nazev = dt.Rows[i]["funkce_nazev"].ToString();
				Cache.ModulFIs[i] = fi;

				if (dt.Rows[i]["zobrazit_v_menu"].ToString() == "A" &&
					dt.Rows[i]["zobrazit_na_sklade"].ToString() == "A")
				{
					// button
					Button btn = new WmsButton("");
					// TabIndex follows the row index, so tab order matches server order even where
					// skipped rows leave gaps.
					btn.TabIndex = i;
					btn.Click += new EventHandler(_ButtonFunkce_Click);
					// button: text
					if (string.IsNullOrEmpty(fi.Hotkey))
						btn.Text = fi.Nazev;
					else
					{
						string s = "";
						// The hotkey is a number. A value above 256 adds CTRL+ and drops 256;
						// above 111 it is a function key counted from 112, and otherwise a digit
						// counted from 48. For example, 368 gives CTRL+ and then 112, which
						// becomes F1, so the text reads 'Name (CTRL+F1)'; 50 gives '2'.
						int key = Convert.ToInt32(fi.Hotkey);
						if (key > 256)
						{
							s = "CTRL+";
							key -= 256;
						}
						if (key > 111)
						{
							s += "F";
							key -= 111;
						}
						else
						{
							key -= 48;
						}
						s += key.ToString();
						btn.Text = fi.Nazev + " (" + s + ")";
					}
					// button: tag
					btn.Tag = fi;
					// znovu add controls
					_PanelMenu.AddControl(btn);
				}
			}

			Barvicky(_PanelMenu);
		}
		#endregion --

		#region -- MenuAction --
		/// <summary>
		/// Static entry point for starting any function. Missing parameters become an empty table,
		/// and the listed information and picking kinds get a find-in-process flag of false unless
		/// the caller already set one. The standard kind then picks the form class. A kind without
		/// a case gets a plain FFunction, which is only announced as not fully implemented and
		/// never shown.
		/// </summary>
		public static void MenuAction(FFunction.FunctionInfo fi, Hashtable param)
		{
            try
            {
                if(param==null)
					param = new Hashtable();
                // nutny findInProcessDocuments, jinak by se zobrazovaly akce na aktualnim skladu (asi by to ani nejelo)
                if (!(param.Contains(FFunction.HT_KEY_FIND_IN_PROCESS_DOCUMENTS)))
                {
                    switch (fi.StdFunkce)
                    {
                        case WMSFunkce.InfoZbozi:
                        case WMSFunkce.InfoPozice:
                        case WMSFunkce.ZahajeniVychystani:
                        case WMSFunkce.StavVychystani:
                        case WMSFunkce.InfoDoklad:
                        case WMSFunkce.InfoSubjekt:
                        case WMSFunkce.ObecnaFunkce:
                        case WMSFunkce.IntelekZahajeniVychystani:
                        case WMSFunkce.IntelekUzavreniZasilky:
                            param.Add(FFunction.HT_KEY_FIND_IN_PROCESS_DOCUMENTS, false);
                            break;
                    }
                }

                FFunction fwu;
                switch (fi.StdFunkce)
                {
                    #region funkce

                    case WMSFunkce.VydejZbozi:
                        fwu = new F22002(fi, param);
                        break;

                    case WMSFunkce.PodkladProPresun:
                        fwu = new F22007(fi, param);
                        break;

                    case WMSFunkce.KontrolaPozice:
                        fwu = new F22008(fi, param);
                        break;

                    case WMSFunkce.ZahajeniVychystani:
                    case WMSFunkce.ZahajeniKooperace:
                        fwu = new F22012(fi, param);
                        break;

                    case WMSFunkce.Zapujcka:
                        fwu = new F22020(fi, param);
                        break;

                    case WMSFunkce.InfoDoklad:
                        fwu = new F22021(fi, param);
                        break;

					case WMSFunkce.MeziskladovyPrevod:
						fwu = new F22023(fi, param);
						break;

					case WMSFunkce.VytvoreniPoptavky:
						fwu = new F22027(fi, param);
						break;
					
					case WMSFunkce.VraceniZapujcky:
						fwu = new F22030(fi, param);
						break;

					case WMSFunkce.PrevzetiUkolu:
						fwu = new F22031(fi, param);
						break;

					case WMSFunkce.BaleniZasilkyHlavickove:
						fwu = new F22032(fi, param);
						break;

					case WMSFunkce.PredaniZasilek:
						fwu = new F22035(fi, param);
						break;

					default:
                        fwu = new FFunction(fi, param);
                        Message.Info("Funkce {0},  číslo {1}, není zatím zcela implementována.", fi.Nazev, fi.Funkce);
                        break;
                    #endregion
                }
				
				// kontrola zmeny skladu
				int sklad = Cache.Sklad;
				// The warehouse in force before the function runs is saved here, because the
				// function may change Cache.Sklad while its dialog is open.
				string skladRefer = Cache.SkladRefer;
				
					using (fwu)
					{
						
						try
						{
							// Only subclasses are shown; the plain FFunction from the default case
							// is disposed without a dialog.
							if (fwu.GetType() != typeof(FFunction))
							{
								
								fwu.ShowDialog();
								
							}
						}

						catch (ThreadAbortException) // z MyExit
						{
							// ThreadAbortException is rethrown rather than logged, so an exit
							// started inside the function keeps unwinding past every handler.
							throw;
						}

						catch (Exception ex)
						{
							Globals.CatchEx(ex);
						}
						finally
						{
							// uvolneni objektu
							FSelect.ParametryFunkci.Remove(fi.Funkce);
						}
					}
				
				
				// Because the saved values are passed, a warehouse switched by the function is set
				// back to the saved one and the title is updated. If nothing changed, or the saved
				// number is not positive, nothing happens.
				ZmenaSkladu(sklad, skladRefer);
			}

            catch (ThreadAbortException) // z MyExit
            {
                throw;
            }

            catch (Exception ex)
            {
                Globals.CatchEx(ex);
            }
			finally
			{
				// uvolneni objektu
				FSelect.ParametryFunkci.Remove(fi.Funkce);
			}
		}
		#endregion --

		#region -- ZmenaSkladu --
		/// <summary>
		/// Switches the current warehouse only when the new number is positive and differs from
		/// Cache.Sklad. Being static, it retitles the form held in Program.Modul rather than this,
		/// and it reports the old and new references only when Cache.OznamovatZmenySkladu is set.
		/// </summary>
		public static void ZmenaSkladu(int novySklad, string novySkladRefer)
		{
			if(novySklad != Cache.Sklad && novySklad > 0)
			{
				string stareSkladRefer = Cache.SkladRefer;

				Cache.Sklad = novySklad;
				Cache.SkladRefer = novySkladRefer;

                Program.Modul.Text = FModul.NazevSkladuModulu;

				if(Cache.OznamovatZmenySkladu)
					Message.Info("Aktuální sklad byl změněn z {0} na {1}.", stareSkladRefer, Cache.SkladRefer);
			}
		}
		#endregion --

		#endregion --

		#region -- private

		#region -- _ChangeStock ----------------------------------------------------------------------

		/// <summary>
		/// Lets the user pick a warehouse in an FSelect dialog. A positive choice updates Cache,
		/// rebuilds the menu, retitles the window and returns to the menu tab. A result of 0 or
		/// less is reported as the user having no warehouse assigned.
		/// </summary>
		private void _ChangeStock()
		{	
			using (Base.Trace.TraceScope ts = Base.Others.Trace.CreateScope("_ChangeStock", this))
			{
				try
				{
					int newSklad = 0;
					
					FSelect.Config cfg = new FSelect.Config("select_skladu");
					cfg.AlwaysShowDialog = true;
					cfg.Nadpis = Message.GetMessage("Výběr skladu");
					cfg.Buttons = FSelect.ButtonsEnum.OkStorno;

					using (FSelect sel = new FSelect(cfg))
					{						
						newSklad = sel.GetIntValue;

						if (newSklad > 0)
						{
							Cache.Sklad = newSklad;
							// The reference is read from column 1 of the chosen row, or left empty
							// when there is no selected row.
							Cache.SkladRefer = sel.SelectedRow == null ? "" : sel.SelectedRow[1].ToString();

							_CreateMenu();
							this.Text = NazevSkladuModulu;
							_TabControl.SelectedIndex = 0;
						}
						else
							Message.Info("Uživatel nemá přiřazen žádný sklad.");
					}					
				}

				catch(Exception ex)
				{
					Globals.CatchEx(ex, ts);
				}
			}
		}

		#endregion --

		#region -- _ChangeModul ----------------------------------------------------------------------

		/// <summary>
		/// Follows the same flow as _ChangeStock, but for the module chosen from select_modulu.
		/// </summary>
		private void _ChangeModul()
		{										
			using (Base.Trace.TraceScope ts = Base.Others.Trace.CreateScope("_ChangeModul", this))
			{
				try
				{
					FSelect.Config cfg = new FSelect.Config("select_modulu");
					cfg.AlwaysShowDialog = true;
					cfg.Nadpis = Message.GetMessage("Výběr modulu");
					cfg.Buttons = FSelect.ButtonsEnum.OkStorno;

					using (FSelect sel = new FSelect(cfg))
					{
						int newModul = sel.GetIntValue;

						if (newModul > 0)
						{
							Cache.Modul = newModul;
							// The module name comes from column 2 of the chosen row, unlike the
							// warehouse reference, which comes from column 1.
							Cache.ModulName = sel.SelectedRow == null ? "" : sel.SelectedRow[2].ToString();

							_CreateMenu();
							this.Text = NazevSkladuModulu;
							_TabControl.SelectedIndex = 0;
						}
						else
						{
							Message.Info("Uživatel nemá přiřazen žádný modul.");
						}
					}
				}

				catch(Exception ex)
				{
					Globals.CatchEx(ex, ts);
				}
			}
		}

		#endregion --

		#region -- _ShowInfo

		/// <summary>
		/// Rebuilds the Info text each time the tab is selected. It lists application name and
		/// version, build date, user, server, profile, server library versions, and device and
		/// display data. It ends with the version and file time of WMS.exe and of every DLL in
		/// Cache.AppPath.
		/// </summary>
		private void _ShowInfo()
		{			
			StringBuilder sb = new StringBuilder();

			// product name and version
			Assembly asm = Assembly.GetExecutingAssembly();
			System.Reflection.AssemblyName asmName = asm.GetName();
			sb.Append(Message.GetMessage("Název{0}", ":") + '\t' + asmName.Name + "\r\n");
			sb.Append(Message.GetMessage("Verze{0}", ":") + '\t' + Cache.AppVersion + "\r\n");

			// date
			DateTime dt = new DateTime(2000, 1, 1);
			dt = dt.AddDays(asmName.Version.Build);
			dt = dt.AddSeconds(asmName.Version.Revision * 2);
			sb.Append(Message.GetMessage("Datum{0}", ":") + '\t' + this._DateToString(dt) + "\r\n");

			// user name
			sb.Append(Message.GetMessage("Uživatel{0}", ":") + '\t' + Cache.UserName + "\r\n");
			// url
			sb.Append("URL:" + '\t' + XML.XC.ActiveServer + "\r\n");
			// Profil
			sb.Append(Message.GetMessage("Profil{0}", ":") + '\t' + XML.XC.Profile + "\r\n");

            // helios green verze
            this._VerzeHeliosGreen(ref sb);

			// environment
			sb.Append("OEM info:" + '\t' + ExternalFunctions.GetMachineName() + "\r\n");
			sb.Append("Platform:" + '\t' + Environment.OSVersion.Platform.ToString() + "\r\n");
			sb.Append("Version:" + '\t' + Environment.OSVersion.Version.ToString() + "\r\n");			
			sb.Append(Message.GetMessage("Baterie{0}", ":") + '\t' + FLogin.GetBatteryLevel().ToString() + "%\r\n\r\n");

			// display width a height (hardware)
			System.Drawing.Graphics gr = Base.Others.CreateGraphicsFromForm(this);
			// When no Graphics object is available the DPI lines are left out; otherwise it is
			// disposed right after use.
			if (gr != null)
			{
				sb.Append("DpiX:" + '\t' + gr.DpiX.ToString() + "\r\n");
				sb.Append("DpiY:" + '\t' + gr.DpiY.ToString() + "\r\n\r\n");
				gr.Dispose();
			}

			string[] soubory;

			// assembly
			soubory = Directory.GetFiles(Cache.AppPath, "WMS.exe");
			for (int i = 0; i < soubory.Length; i++)
			{
				// Unlike the DLL loop, a load failure here is not caught: it ends _ShowInfo and
				// reaches the catch in _RefreshActualPage.
				Assembly _asm = Assembly.LoadFrom(soubory[i]);
				FileInfo _fi = new FileInfo(soubory[i]);
				sb.Append(Path.GetFileName(soubory[i]) + "\r\n" + _asm.GetName().Version.ToString() + '\t' + _DateToString(_fi.LastWriteTime) + "\r\n");
			}

			// dll
			soubory = Directory.GetFiles(Cache.AppPath, "*.dll");
			for (int i = 0; i < soubory.Length; i++)
			{
				try
				{
					// Each DLL is loaded only to read its version; a file that fails to load is
					// skipped and the rest are still listed.
					Assembly _asm = Assembly.LoadFrom(soubory[i]);
					FileInfo _fi = new FileInfo(soubory[i]);
					sb.Append(Path.GetFileName(soubory[i]) + "\r\n" + _asm.GetName().Version.ToString() + '\t' + _DateToString(_fi.LastWriteTime) + "\r\n");
				}
				catch
				{
					// i just dont care
				}
			}

			this._TextBox.Text = sb.ToString();
		}

        /// <summary>
        /// Přidá do stringbuilderu informace, o knihovnách Helios Green
        /// </summary>
        private void _VerzeHeliosGreen(ref StringBuilder sb)
        {
            using (Base.Trace.TraceScope ts = Base.Others.Trace.CreateScope("_VerzeHeliosGreen", this))
            {
                try
                {
                    // The result comes in two shapes. With an autor column, each row becomes one
                    // line; without it, the first row's verze, patch and hotpatch are joined with
                    // dots.
                    Retrieve retr = new Retrieve("verze_noris");
                    DataTable dt = retr.RetrieveDT();

                    if (dt.Rows.Count > 0)
                    {
                        sb.Append("\r\nHelios Green:\r\n");

                        // od verze 10 vraci funkce seznam
                        if (dt.Columns.Contains("autor"))
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                sb.Append(string.Format("{0}:\t{1}\r\n", row["autor"], row["verze"]));
                            }
                        }
                        // kompability
                        else
                            sb.Append(string.Format("LCS:\t{0}.{1}.{2}\r\n", dt.Rows[0]["verze"], dt.Rows[0]["patch"], dt.Rows[0]["hotpatch"]));
                    }
                    // The blank line is appended even when no rows came back.
                    sb.Append("\r\n");
                }

                catch (Exception ex)
                {
                    // Errors are only logged, so the rest of the Info text is still built.
                    Globals.CatchEx(ex, ts);
                }
            }        
        }

		/// <summary>
		/// Formats as day.month.year hour:minute:second, where only minutes and seconds are
		/// zero-padded: 7 minutes 5 seconds past 9 reads 9:07:05.
		/// </summary>
		private string _DateToString(DateTime dt)
		{
			return dt.Day.ToString() + "." + dt.Month.ToString() + "." +
				dt.Year.ToString() + " " + dt.Hour.ToString() + ":" + dt.Minute.ToString().PadLeft(2,'0') + ":" +
				dt.Second.ToString().PadLeft(2, '0');
		}

		#endregion --

		#endregion --
	}
}
