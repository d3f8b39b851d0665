using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Base;
using Message = Base.Message;

namespace WMS
{
	/// <summary>
	/// Výběr více záznamů: nahoře nabídka ze serveru (pojmenovaný dotaz), dole vybrané. Přesun
	/// řádku hlásí události OnItemSelectBefore (může ho zakázat) a OnItemSelectAfter.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class FMultiSelect : FBase
	{
		public enum MoveDirection { Add, Remove }

		public class ConfigXmlRunArgs
		{
			/// <summary>
			/// Předem vybrané doklady: id nebo seznamy id (null se přeskočí).
			/// </summary>
			public ArrayList Documents = new ArrayList();
			public UserDataParams UserDataParams;
		}

		public class FCreateConfig
		{
			public ConfigXmlRunArgs ConfigXmlRun = new ConfigXmlRunArgs();
			/// <summary>
			/// Kód dotazu nabídky (RUN 22680/22264 code=...).
			/// </summary>
			public string Nazev;
			public FFunction.FunctionInfo Finfo;

			public FCreateConfig(FFunction.FunctionInfo fi, string paramName)
			{
				Finfo = fi;
				Nazev = paramName;
				ConfigXmlRun.UserDataParams = new UserDataParams(fi.Funkce);
			}
		}

		public struct ItemMovedArgs
		{
			/// <summary>Počet řádků přesouvaných najednou.</summary>
			public int Count;
			/// <summary>false v OnItemSelectBefore přesun zakáže.</summary>
			public bool MoveItem;
			public MoveDirection MoveDirection;
			public DataRow RowToMove;
			public FCreateConfig Config;
			/// <summary>Vybrané řádky (před přesunem v Before, po něm v After).</summary>
			public ICollection SourceItems;
		}

		public delegate void OnItemSelectedHandler(FMultiSelect sender, ref ItemMovedArgs e);
		public event OnItemSelectedHandler OnItemSelectBefore;
		public event OnItemSelectedHandler OnItemSelectAfter;

		private FCreateConfig _Config;
		private DataTable _Nabidka;
		private DataTable _Vybrane;
		private AdvancedDataGrid _GridNabidka, _GridVybrane;
		private ControlPanel _PanelPresun, _PanelOK;
		private WmsButton _BtnPridat, _BtnOdebrat, _BtnOK, _BtnStorno;

		public FMultiSelect(FCreateConfig config)
		{
			_Config = config;
			SuspendLayout();
			Text = config.Finfo != null ? config.Finfo.Nazev : Message.GetMessage("Výběr");

			_GridVybrane = new AdvancedDataGrid();
			_GridVybrane.Dock = DockStyle.Fill;
			_GridVybrane.MultiSelect = true;
			_GridVybrane.DoubleClick += delegate { _Presun(MoveDirection.Remove); };
			Controls.Add(_GridVybrane);

			_PanelPresun = new ControlPanel(DockStyle.Top, true);
			_BtnPridat = new WmsButton(Message.GetMessage("Přidat"));
			_BtnPridat.Click += delegate { _Presun(MoveDirection.Add); };
			_BtnOdebrat = new WmsButton(Message.GetMessage("Odebrat"));
			_BtnOdebrat.Click += delegate { _Presun(MoveDirection.Remove); };
			Controls.Add(_PanelPresun);
			_PanelPresun.AddControls(_BtnPridat, _BtnOdebrat);

			_GridNabidka = new AdvancedDataGrid();
			_GridNabidka.Dock = DockStyle.Top;
			_GridNabidka.MultiSelect = true;
			_GridNabidka.DoubleClick += delegate { _Presun(MoveDirection.Add); };
			Controls.Add(_GridNabidka);

			_PanelOK = new ControlPanel();
			_BtnOK = new WmsButton("OK");
			_BtnOK.DialogResult = DialogResult.OK;
			_BtnStorno = new WmsButton(Message.GetMessage("Zrušit"));
			_BtnStorno.DialogResult = DialogResult.Cancel;
			Controls.Add(_PanelOK);
			_PanelOK.AddControls(_BtnOK, _BtnStorno);

			ResumeLayout(false);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (_GridNabidka != null)
				_GridNabidka.Height = (ClientSize.Height - _PanelPresun.Height - _PanelOK.Height) / 2;
		}

		/// <summary>
		/// Zobrazí výběr a vrátí id vybraných řádků; zrušení výběru přeruší volajícího (FSilentException).
		/// </summary>
		public ArrayList GetDocuments()
		{
			ProcessData(true);
			if (ShowDialog() != DialogResult.OK)
				throw new FSilentException();
			ArrayList doklady = new ArrayList();
			foreach (DataRow r in _Vybrane.Rows)
				doklady.Add(r[0]);
			return doklady;
		}

		/// <summary>
		/// Zruší filtr řádků nabídky.
		/// </summary>
		public void DeleteRowFilter()
		{
			_GridNabidka.DeleteRowFilter();
		}

		/// <summary>
		/// Znovu načte nabídku ze serveru (s aktuálními UserDataParams); s vybrane znovu naplní i
		/// vybrané řádky z Documents konfigurace.
		/// </summary>
		public void ProcessData(bool vybrane)
		{
			Retrieve ret = new Retrieve(_Config.Nazev);
			ret.AddParameter("sklad", Cache.Sklad);
			ret.AddParameter("userid", Cache.UserId);
			ret.AddUserData(_Config.ConfigXmlRun.UserDataParams);
			_Nabidka = ret.RetrieveDT();

			if (vybrane || _Vybrane == null)
			{
				_Vybrane = _Nabidka.Clone();
				foreach (object id in _VybraneId())
				{
					DataRow[] r = _Nabidka.Select(_Nabidka.Columns[0].ColumnName + " = " + Convert.ToInt32(id));
					if (r.Length > 0)
						_Vybrane.ImportRow(r[0]);
					else
						_Vybrane.Rows.Add(Convert.ChangeType(id, _Vybrane.Columns[0].DataType));
				}
			}
			_Zobraz();
		}

		/// <summary>
		/// Počet řádků nabídky.
		/// </summary>
		public int PocetRadku
		{
			get { return _GridNabidka.RowCount; }
		}

		private List<object> _VybraneId()
		{
			List<object> ids = new List<object>();
			foreach (object o in _Config.ConfigXmlRun.Documents)
			{
				if (o is ICollection)
				{
					foreach (object id in (ICollection)o)
						ids.Add(id);
				}
				else if (o != null)
					ids.Add(o);
			}
			return ids;
		}

		/// <summary>
		/// Z nabídky vypustí vybrané řádky a obě tabulky zobrazí.
		/// </summary>
		private void _Zobraz()
		{
			List<string> vybrane = new List<string>();
			foreach (DataRow r in _Vybrane.Rows)
				vybrane.Add(r[0].ToString());
			for (int i = _Nabidka.Rows.Count - 1; i >= 0; i--)
				if (vybrane.Contains(_Nabidka.Rows[i][0].ToString()))
					_Nabidka.Rows.RemoveAt(i);
			_GridNabidka.DView = _Nabidka.DefaultView;
			_GridVybrane.DView = _Vybrane.DefaultView;
		}

		/// <summary>
		/// Přesune označené řádky mezi nabídkou a vybranými; zákaz v OnItemSelectBefore přesun ukončí.
		/// </summary>
		private void _Presun(MoveDirection smer)
		{
			try
			{
				AdvancedDataGrid zdroj = smer == MoveDirection.Add ? _GridNabidka : _GridVybrane;
				if (zdroj.DView == null)
					return;
				List<DataRow> radky = new List<DataRow>();
				foreach (int i in zdroj.GetSelectedRowsIndexes)
					radky.Add(zdroj.DView[i].Row);

				foreach (DataRow radek in radky)
				{
					ItemMovedArgs e = new ItemMovedArgs();
					e.Count = radky.Count;
					e.MoveItem = true;
					e.MoveDirection = smer;
					e.RowToMove = radek;
					e.Config = _Config;
					e.SourceItems = _Vybrane.Rows;
					if (OnItemSelectBefore != null)
						OnItemSelectBefore(this, ref e);
					if (!e.MoveItem)
						break;

					DataTable cil = smer == MoveDirection.Add ? _Vybrane : _Nabidka;
					cil.ImportRow(radek);
					radek.Table.Rows.Remove(radek);
					e.RowToMove = cil.Rows[cil.Rows.Count - 1];
					e.SourceItems = _Vybrane.Rows;
					if (OnItemSelectAfter != null)
						OnItemSelectAfter(this, ref e);
				}
				_Zobraz();
			}
			catch (Exception ex)
			{
				Globals.CatchEx(ex);
			}
		}
	}
}
