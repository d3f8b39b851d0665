/*
 * Holds the values and the default settings of a rich input box. RichBoxValues carries a subject
 * id, a text and a checkbox state, and can be filled from plain values or from a
 * Base.SubjectClass. RichBoxDefaults gathers the starting subject, texts, checkbox state, data
 * type, colour and modes. The two mode enums are marked Obsolete.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WMS
{
	#region RichBox Values Structure
	public struct RichBoxValues
	{
		public int Subject;
		public string TextValue;
		public CheckState CheckBoxState;

		public RichBoxValues(int subjekt, string textValue, CheckState checkboxstate)
		{
			this.Subject = subjekt;
			this.TextValue = textValue;
			this.CheckBoxState = checkboxstate;
		}

		public RichBoxValues(Base.SubjectClass subjekt, CheckState checkboxstate)
		{
			// Takes the id from Subjekt.Value and the text from the subject's Reference.
			this.Subject = subjekt.Subjekt.Value;
			this.TextValue = subjekt.Reference;
			this.CheckBoxState = checkboxstate;
		}
	}
	#endregion RichBox Values Structure

	/// <summary>
	/// Rozdilne prostredi pro jednotlive nastaveni RichBoxu
	/// </summary>
	[Obsolete]
	public enum RichBoxControlMode
	{
		No,
		RobotStart,
		SimulationNeeded,
		SimulationOK,
		KontrolaInventura
	}

	[Obsolete]
	public enum RichBoxEditMode
	{
		Normal,
		TextOnly
	}

	#region RichBox Class Wrapper
	/// <summary>
	/// Wrapper pro jednotlive vlastnosti RichBoxu
	/// </summary>
	[DesignerCategory("Code")]
	public class RichBoxDefaults
	{
		public Color NoteColor;
		/// <summary>
		/// The control mode starts at No and the edit mode starts at Normal.
		/// </summary>
		public RichBoxControlMode ControlMode = RichBoxControlMode.No;
		public RichBoxEditMode EditMode = RichBoxEditMode.Normal;

		public int DefaultSubject = 0;
		public string DefaultTextValue = String.Empty;
		public string DefaultLabelValue = String.Empty;
		public string DefaultNoteValue = String.Empty;
		public CheckState DefaultCheckBoxState = CheckState.Unchecked;
		/// <summary>
		/// With the default false, empty text is not checked when Enter is pressed.
		/// </summary>
		public bool ValidateEmptyTextOnEnter = false;

		/// <summary>
		/// Input is treated as a string unless another data type is set.
		/// </summary>
		public Base.InputDataType DataType = Base.InputDataType.String;
	}
	#endregion RichBox Class Wrapper
}
