using System;
using System.Drawing;
using System.Windows.Forms;
using Base;

namespace Base
{
    /// <summary>
    /// Zarovnání obsahu sloupce gridu
    /// </summary>
    public enum HorizontalAlignment
    {
        Left = 0,
        Right = 1,
        Center = 2
    }

    /// <summary>
    /// Relační operátor řádkového filtru
    /// </summary>
    public enum FilterOperator
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        StartsWith,
        DoesNotStartWith,
        Contains,
        DoesNotContain
    }
}

namespace Code
{
    public enum SortingDirection
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>
    /// Filtr a třídění jednoho sloupce gridu; nastavuje je AdvancedDataGrid
    /// </summary>
    public class ColumnFilterItem
    {
        internal SortingDirection _Sort = SortingDirection.None;
        internal object _FilterValue = null;
        internal FilterOperator _Operator = FilterOperator.Equal;
        /// <summary>
        /// Pozice sloupce v tabulce (včetně prvního sloupce s číslem záznamu), -1 = nenastaveno
        /// </summary>
        internal int _columnIndex = -1;

        public SortingDirection Sort { get { return _Sort; } }
        public object FilterValue { get { return _FilterValue; } }
        public FilterOperator Operator { get { return _Operator; } }
    }

    /// <summary>
    /// Sloupec gridu s hostovaným ovládacím prvkem pro editaci, s filtrem a s barvou podkladu,
    /// kterou dodává AdvancedDataGrid.NactiBarvuPodkladu (u semaforu barva kolečka v buňce)
    /// </summary>
    public abstract class DataGridCustomColumnBase : DataGridTextBoxColumn
    {
        private Control _HostedControl = null;
        private Color _AlternatingBackColor = SystemColors.Window;

        public DataGridCustomColumnBase(Type colType)
        {
            ColumnType = colType;
            FilterInfo = new ColumnFilterItem();
        }

        /// <summary>
        /// Datový typ sloupce v tabulce
        /// </summary>
        public Type ColumnType { get; private set; }
        public ColumnFilterItem FilterInfo { get; private set; }
        public AdvancedDataGrid Owner { get; set; }
        public abstract bool AllowSort { get; set; }
        public bool JeSemafor { get; set; }
        /// <summary>
        /// Sloupec s barvou podkladu pro celý řádek
        /// </summary>
        public string SysNameOfCol_BackgroundColor { get; set; }
        /// <summary>
        /// Sloupec s barvou podkladu pro tento sloupec (má přednost)
        /// </summary>
        public string SloupecSysNameOfCol_BackgroundColor { get; set; }

        /// <summary>
        /// Barva podkladu lichých řádků
        /// </summary>
        public Color AlternatingBackColor
        {
            get { return _AlternatingBackColor; }
            set { _AlternatingBackColor = value; Invalidate(); }
        }

        /// <summary>
        /// Text zobrazený pro prázdnou hodnotu
        /// </summary>
        public string NullValue
        {
            get { return NullText; }
            set { NullText = value; }
        }

        public new Base.HorizontalAlignment Alignment
        {
            get { return (Base.HorizontalAlignment)base.Alignment; }
            set { base.Alignment = (System.Windows.Forms.HorizontalAlignment)value; }
        }

        public Control HostedControl
        {
            get
            {
                if (_HostedControl == null)
                {
                    _HostedControl = CreateHostedControl();
                    _HostedControl.Visible = false;
                }
                return _HostedControl;
            }
        }

        /// <summary>
        /// Vlastnost hostovaného prvku, která nese hodnotu buňky
        /// </summary>
        protected abstract string GetBoundPropertyName();
        protected abstract Control CreateHostedControl();

        /// <summary>
        /// Převezme uložený filtr a třídění
        /// </summary>
        public void SetRowFilter(ColumnFilterItem filter)
        {
            FilterInfo = filter;
        }

        public void ClearFilter()
        {
            FilterInfo._FilterValue = null;
            FilterInfo._Operator = FilterOperator.Equal;
        }

        /// <summary>
        /// Hodnota naformátovaná podle Format a FormatInfo; prázdná hodnota dává NullValue
        /// </summary>
        public string FormatText(object value)
        {
            if (value == null || value == DBNull.Value) return NullValue;
            IFormattable f = value as IFormattable;
            if (f != null && !string.IsNullOrEmpty(Format)) return f.ToString(Format, FormatInfo);
            return value.ToString();
        }

        /// <summary>
        /// Sloupec jen pro čtení editor neukazuje; jinak se nad buňku položí hostovaný prvek s hodnotou buňky.
        /// Data zpět nezapisuje: DView nastaví sloupce tabulky jen pro čtení a editaci si dělá volající sám.
        /// </summary>
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
        {
            if (readOnly || ReadOnly || DataGridTableStyle == null || DataGridTableStyle.DataGrid == null) return;
            DataGrid grid = DataGridTableStyle.DataGrid;
            if (HostedControl.Parent != grid) grid.Controls.Add(HostedControl);
            HostedControl.GetType().GetProperty(GetBoundPropertyName()).SetValue(HostedControl, displayText ?? FormatText(GetColumnValueAtRow(source, rowNum)), null);
            HostedControl.Bounds = bounds;
            HostedControl.Visible = cellIsVisible;
        }

        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            if (_HostedControl != null) _HostedControl.Visible = false;
            return true;
        }

        protected override void Abort(int rowNum)
        {
            if (_HostedControl != null) _HostedControl.Visible = false;
        }

        protected override void ConcedeFocus()
        {
            if (_HostedControl != null) _HostedControl.Visible = false;
        }

        /// <summary>
        /// Podklad: barva od Owner.NactiBarvuPodkladu, jinak u lichých řádků AlternatingBackColor;
        /// vybraný řádek si nechává barvu výběru. Semafor kreslí barvu jako kolečko bez textu.
        /// </summary>
        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            bool vybrany = Owner != null && Owner.IsSelected(rowNum);
            Color barva = Owner != null ? Owner.NactiBarvuPodkladu(rowNum, SysNameOfCol_BackgroundColor, SloupecSysNameOfCol_BackgroundColor) : Color.Empty;
            Color podklad = Color.Empty;
            if (!vybrany)
            {
                if (!JeSemafor) podklad = barva;
                if (podklad.IsEmpty && rowNum % 2 == 1) podklad = _AlternatingBackColor;
            }
            using (Brush brush = podklad.IsEmpty ? null : new SolidBrush(podklad))
            {
                Brush back = brush ?? backBrush;
                if (!JeSemafor)
                {
                    base.Paint(g, bounds, source, rowNum, back, foreBrush, alignToRight);
                    return;
                }
                g.FillRectangle(back, bounds);
                if (barva.IsEmpty) return;
                int d = Math.Min(bounds.Width, bounds.Height) - 4;
                if (d <= 0) return;
                using (SolidBrush svetlo = new SolidBrush(barva))
                    g.FillEllipse(svetlo, bounds.X + (bounds.Width - d) / 2, bounds.Y + (bounds.Height - d) / 2, d, d);
            }
        }
    }
}
