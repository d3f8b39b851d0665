/*
 * Pairs an operator drop-down with a text box into one filter input, and adds a month calendar
 * below them that opens only for DateTime filters. SetFilterDataType picks the operator list and
 * text mode, and should be called before Value and Operator are used, since both depend on the
 * chosen type. Focus changes in the child controls go through ZiskaniFocusu and ZtrataFocusu,
 * which open or close the calendar and resize the control. Key presses, operator changes and
 * calendar picks all pass through inputBox_KeyDown, which raises the control's own KeyDown event.
 */
#region using

using System;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace Base
{
	public class FilterBox : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Static, so all instances share it: the first FilterBox to run InitializeComponent stores
		/// half of its width at that moment, and every later instance starts its combo box at that
		/// width.
		/// </summary>
		private static int sirkaOperatoru = -1;
		private bool CalendarActive = false;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ComboBox cbxOperators;
		private System.Windows.Forms.TextBox inputBox;
		private System.Windows.Forms.MonthCalendar monthCalendar1;

		public FilterBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			Height = _GetHeight();

			// Kept in a field so SetFilterDataType can detach it while it swaps the DataSource,
			// which would otherwise raise SelectedIndexChanged.
			SelectedIndexChanged = new EventHandler(operators_IndexChanged);
			cbxOperators.SelectedIndexChanged += SelectedIndexChanged;

			// Kept in a field so Focus() can detach it; focus set from code then does not open the
			// calendar, raise GotFocus or select the text.
			GotFocusHandler = new EventHandler(ZiskaniFocusu);
			inputBox.GotFocus += GotFocusHandler;
			inputBox.LostFocus += new EventHandler(ZtrataFocusu);
			// Both the text box and the calendar report lost focus here; ZtrataFocusu checks
			// Focused so that moving between them does not close the calendar.
			monthCalendar1.LostFocus +=  new EventHandler(ZtrataFocusu);
			monthCalendar1.KeyDown += new KeyEventHandler(monthCalendar1_KeyDown);
			monthCalendar1.DateChanged += new DateRangeEventHandler(monthCalendar1_DateChanged);
			cbxOperators.KeyDown += new KeyEventHandler(comboBox1_KeyDown);
			cbxOperators.TabStop = false;
			inputBox.KeyDown += new KeyEventHandler(inputBox_KeyDown);
			
			TextType = TextTypeEnum.Standard;
			_DataType = typeof(string);
		}

		#region Vlastní události

		private EventHandler onCalendarShowHide;
		public event EventHandler OnCalendarShowHide
		{
			add { onCalendarShowHide = (EventHandler)Delegate.Combine(onCalendarShowHide, value); }
            remove { onCalendarShowHide = (EventHandler)Delegate.Remove(onCalendarShowHide, value); }
        }

		#endregion Vlastní události

		#region Properties

		public enum TextTypeEnum
		{
			Standard,
			DateTime
		}

		/// <summary>
		/// ConvertString2Operator maps these items back to operators by comparing them with the
		/// same Message.GetMessage calls, so both places must use identical keys.
		/// </summary>
		private string[] _StringOperators = {Message.GetMessage("Začíná na"), Message.GetMessage("Obsahuje"), Message.GetMessage("Nezačíná na"),
											 Message.GetMessage("Neobsahuje"), "=", "<", "<=", ">", ">=", "<>" };
		private string[] _DefaultOperators = { "=", "<", "<=", ">", ">=", "<>" };

		/// <summary>
		/// Only string filters use this operator; SetFilterDataType applies it each time the type
		/// is set to string.
		/// </summary>
		public static FilterOperator DefaultStringOperator;
		private EventHandler SelectedIndexChanged;

		private TextTypeEnum _TextType;
		private TextTypeEnum TextType
		{
			get { return _TextType; }
			set { _TextType = value; }
		}
		
		Type _DataType;
		/// <summary>
		/// Any type other than string or DateTime, such as int or decimal, gets the symbol-only
		/// operator list and plain text mode.
		/// </summary>
		public void SetFilterDataType(Type t)
		{
			cbxOperators.SelectedIndexChanged -= SelectedIndexChanged;
			if (t == typeof(string))
			{
				TextType = TextTypeEnum.Standard;
				this.cbxOperators.DataSource = _StringOperators;
			}
			else if (t == typeof(DateTime))
			{
				TextType = TextTypeEnum.DateTime;
				this.cbxOperators.DataSource = _DefaultOperators;
			}
			else
			{
				TextType = TextTypeEnum.Standard;
				this.cbxOperators.DataSource = _DefaultOperators;
			}				
			
			// Setting Operator selects the matching item text; at this point SelectedIndexChanged
			// is still detached, so no KeyDown notification is raised.
			if (t == typeof(string))
			{ 
				this.Operator = FilterBox.DefaultStringOperator; 
			}
			else 
				this.Operator = FilterOperator.Equal;
				
			cbxOperators.SelectedIndexChanged += SelectedIndexChanged;

			_DataType = t;
		}

		/// <summary>
		/// The getter returns null for empty input and for any exception thrown during conversion;
		/// for DateTime mode it returns only the date part.
		/// </summary>
		public object Value
		{
			get
			{
				object value = null;

				try
				{
					// The trimmed text is written back, so reading Value also removes spaces from
					// the visible box.
					inputBox.Text = inputBox.Text.Trim();
					if (!string.IsNullOrEmpty(inputBox.Text))
					{
						// TextType is tested before _DataType, so DateTime mode wins. An _DataType
						// of int or decimal is converted; any other type returns the raw text.
						if (TextType == TextTypeEnum.DateTime)
							value = Others.ConvertToDateTime(inputBox.Text).Value.Date;
						else if (_DataType == typeof(int))
							value = Others.ConvertToInt(inputBox.Text, 0);
						else if (_DataType == typeof(decimal))
							value = Others.ConvertToDecimal(inputBox.Text, 0m);
						else
							value = inputBox.Text;
					}
				}
				catch
				{ 
					value = null; 
				}
				return value;
			}
			set
			{
				try
				{
					// In DateTime mode, a value that is not a boxed DateTime fails the cast on the
					// text line, and the catch then clears the box.
					if (value == null)
						inputBox.Text = string.Empty;
					else if (TextType == TextTypeEnum.DateTime)
					{
						monthCalendar1.SelectionStart = Convert.ToDateTime(value);
						monthCalendar1.SelectionEnd = Convert.ToDateTime(value);
						inputBox.Text = ((DateTime)value).ToShortDateString();
					}
					else
						inputBox.Text = value.ToString();
				}
				catch { inputBox.Text = string.Empty; }
			}
		}

		/// <summary>
		/// True while any of the three child controls has focus; ZtrataFocusu uses it to tell
		/// whether focus has left the whole FilterBox.
		/// </summary>
		public override bool Focused {
			get { return inputBox.Focused || cbxOperators.Focused || monthCalendar1.Focused; }
		}

		public FilterOperator Operator
		{
			// Reads the displayed item text; the DropDownList style keeps it one of the list
			// entries.
			get { return FilterBox.ConvertString2Operator(cbxOperators.Text); }
			set
			{
				cbxOperators.SelectedItem = FilterBox.ConvertOperator2String(value);
			}
		}

		#endregion Properties

		/// <summary>
		/// These hide the Control events of the same names and are raised from the child controls'
		/// handlers, not by the base class.
		/// </summary>
		public event EventHandler LostFocus;
		public event EventHandler GotFocus;
		EventHandler GotFocusHandler;
		public event KeyEventHandler KeyDown;

		protected void OnKeyDown(KeyEventArgs e)
		{
			if (this.KeyDown != null)
				KeyDown(this, e);
		}

		#region Public methods

		/// <summary>
		/// Detaches GotFocusHandler for the duration of the call, so focus set from code leaves the
		/// calendar closed and raises no GotFocus.
		/// </summary>
		public void Focus()
		{
			inputBox.GotFocus -= GotFocusHandler;
			inputBox.Focus();
			inputBox.GotFocus += GotFocusHandler;
		}

		/// <summary>
		/// Maps operators to the same texts the drop-down lists show, so the result can be assigned
		/// to SelectedItem.
		/// </summary>
		public static string ConvertOperator2String(FilterOperator condition)
		{
			string oper;
			switch (condition)
			{
				case FilterOperator.NotEqual:
					oper = "<>";
					break;

				case FilterOperator.GreaterThan:
					oper = ">";
					break;

				case FilterOperator.GreaterThanOrEqual:
					oper = ">=";
					break;

				case FilterOperator.LessThanOrEqual:
					oper = "<=";
					break;

				case FilterOperator.LessThan:
					oper = "<";
					break;

				case FilterOperator.Contains:
					oper = Message.GetMessage("Obsahuje");
					break;
	
				case FilterOperator.DoesNotContain:
					oper = Message.GetMessage("Neobsahuje");
					break;

				case FilterOperator.DoesNotStartWith:
					oper = Message.GetMessage("Nezačíná na");
					break;

				case FilterOperator.StartsWith:
					oper = Message.GetMessage("Začíná na");
					break;

				// Any value without its own case falls through to "=".
				default:
				case FilterOperator.Equal:
					oper = "=";
					break;
			}
			return oper;
		}

		/// <summary>
		/// Text that matches no entry, including null, is read as Equal.
		/// </summary>
		public static FilterOperator ConvertString2Operator(string strCondition)
		{
		
			switch (strCondition)
			{
				case "=":
					return FilterOperator.Equal;

				case "<>":
					return FilterOperator.NotEqual;

				case "<":
					return FilterOperator.LessThan;
					
				case "<=":
					return FilterOperator.LessThanOrEqual;

				case ">":
					return FilterOperator.GreaterThan;

				case ">=":
					return FilterOperator.GreaterThanOrEqual;

				default:
					if (strCondition == Message.GetMessage("Začíná na")) return FilterOperator.StartsWith;
					else if (strCondition == Message.GetMessage("Nezačíná na")) return FilterOperator.DoesNotStartWith;
					else if (strCondition == Message.GetMessage("Obsahuje")) return FilterOperator.Contains;
					else if (strCondition == Message.GetMessage("Neobsahuje")) return FilterOperator.DoesNotContain;
					else return FilterOperator.Equal;
			}
		}

		#endregion

		#region Overrides

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Example: Width 201 gives the combo box 100 pixels and places the text box at x=100,
			// 101 pixels wide.
			int halfWidth = this.Width / 2;
			// While the calendar is shown, Height also includes the calendar, so the row height
			// comes from _GetHeight instead.
			int height = CalendarActive ? _GetHeight() : this.Height;
			cbxOperators.Size = new Size(halfWidth, height);
			inputBox.Location = new Point(halfWidth, 0);
			inputBox.Size = new Size(this.Width - cbxOperators.Width, height);

			this.monthCalendar1.Width =  this.Width;
		}

		#endregion Overrides

		#region Private helper events

		/// <summary>
		/// Runs only while the control is visible, so changing DataSource or Operator on a hidden
		/// control sends no notification.
		/// </summary>
		private void operators_IndexChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				// Sends Keys.None so KeyDown subscribers learn that the operator changed. Focusing
				// the input then triggers ZiskaniFocusu, because this call does not go through
				// Focus().
				inputBox_KeyDown(this, new KeyEventArgs(System.Windows.Forms.Keys.None));
				inputBox.Focus();
			}
		}

		#endregion

		#region Private helper methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The calendar sits below the operator row, hidden, and anchored to stretch with the
		/// width; the control's height starts as the taller of the two row controls.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbxOperators = new System.Windows.Forms.ComboBox();
			this.inputBox = new System.Windows.Forms.TextBox();
			this.monthCalendar1 = new System.Windows.Forms.MonthCalendar();
            this.SuspendLayout();
			// 
			// comboBox1
			// 
			this.cbxOperators.Name = "comboBox1";
			this.cbxOperators.Font = Others.ApplyFontScale(this.cbxOperators.Font);
			this.cbxOperators.TabIndex = 1;
			this.cbxOperators.Location = new Point(0, 0);

			if (sirkaOperatoru<0) sirkaOperatoru = this.Width/2;
			this.cbxOperators.Width = sirkaOperatoru;

			this.cbxOperators.DropDownStyle = ComboBoxStyle.DropDownList;

			// 
			// inputBox
			// 
			this.inputBox.Name = "textBox1";
			this.inputBox.Font = Others.ApplyFontScale(this.inputBox.Font);
			this.inputBox.TabIndex = 0;
			this.inputBox.Location = new Point(cbxOperators.Width, 0);

			//
			// monthCalendar1
			//
			this.monthCalendar1.Location = new Point(0, _GetHeight());
			this.monthCalendar1.Name = "monthCalendar1";
			this.monthCalendar1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.monthCalendar1.Width = this.cbxOperators.Width + this.inputBox.Width;
			this.monthCalendar1.TabIndex = 2;
			this.CalendarActive = this.monthCalendar1.Visible = false;


			// 
			// FilterBox
			// 
			this.Controls.Add(this.monthCalendar1);
			this.Controls.Add(this.inputBox);
		
			this.Controls.Add(this.cbxOperators);
			this.Name = "FilterBox";

			this.Height = Math.Max(cbxOperators.Height, inputBox.Height);
            this.ResumeLayout(false);
		}

		/// <summary>
		/// CalendarActive is set in every mode, which affects OnResize, but the calendar is shown
		/// or hidden only in DateTime mode.
		/// </summary>
		private void _MonthCalendarVisible(bool visible)
		{
			CalendarActive = visible;
			if (TextType == TextTypeEnum.DateTime)
			{
				if (visible && !monthCalendar1.Visible)
				{
					// The control grows to fit the row plus the calendar. OnCalendarShowHide fires
					// only when the visibility really changes, so the parent can re-layout.
					this.Height = monthCalendar1.Height + this.cbxOperators.Height;
					monthCalendar1.Visible = true;
					if (onCalendarShowHide != null) onCalendarShowHide(this, new EventArgs());
				}
				else if (!visible && monthCalendar1.Visible)
				{
					monthCalendar1.Visible = false;
					this.Height = _GetHeight();
					if (onCalendarShowHide != null) onCalendarShowHide(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// The height of one row, that is, the taller of the combo box and the text box.
		/// </summary>
		private int _GetHeight()
		{
			return Math.Max(cbxOperators.Height, inputBox.Height);
		}

		#endregion Private helper methods

		#region Private events

		/// <summary>
		/// Opens the calendar before raising GotFocus, then selects the whole text so typing
		/// replaces it.
		/// </summary>
		private void ZiskaniFocusu(object sender, EventArgs e)
		{
			_MonthCalendarVisible(true);
			if (this.GotFocus != null)
				GotFocus(this, e);
			inputBox.SelectAll();
		}

		/// <summary>
		/// When focus moves to another child control, Focused is still true and nothing happens.
		/// </summary>
		private void ZtrataFocusu(object sender, EventArgs e)
		{
			if (!Focused)
			{
				_MonthCalendarVisible(false);
				if (this.LostFocus != null)
					LostFocus(this, e);
			}
		}

		/// <summary>
		/// In DateTime mode, Enter closes the calendar and an empty box reopens it; every key,
		/// including the synthetic Keys.None, is then passed to KeyDown subscribers.
		/// </summary>
		void inputBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (TextType == TextTypeEnum.DateTime)
			{
				if (e.KeyCode == Keys.Enter) _MonthCalendarVisible(false);
				else if (string.IsNullOrEmpty(inputBox.Text)) _MonthCalendarVisible(true);
			}                
			OnKeyDown(e);
		}

		void comboBox1_KeyDown(object sender, KeyEventArgs e)
		{
			OnKeyDown(e);
		}

		/// <summary>
		/// Only Enter is forwarded, routed through inputBox_KeyDown so the calendar closes and
		/// subscribers see the key.
		/// </summary>
		void monthCalendar1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode== Keys.Enter)
			{
				inputBox_KeyDown(this, e);
			}
		}

		void monthCalendar1_DateChanged(object sender, DateRangeEventArgs e)
		{
			// The picked date goes through the Value setter into the text box, and a Keys.None
			// notification tells subscribers the value changed.
			Value = monthCalendar1.SelectionStart.Date;
			inputBox_KeyDown(this, new KeyEventArgs(System.Windows.Forms.Keys.None));
		}
		#endregion
	}
}
