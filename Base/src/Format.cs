using System;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace Base
{
	public class Format
	{
#region ToSql
		#region Format

		/// <summary>
		/// Unquoted SQL keyword. C# null, DBNull and Null Sql* values all turn into this.
		/// </summary>
		const string _NULL = "null";

		#region Velké í¡íƒko z vìtší

		/// <summary>
		/// Format object to string where is in SQL Query (WHERE)
		/// </summary>
		/// <param name="source">Object source</param>
		/// <returns>String class</returns>
		public static string ToSql(object source)
		{
			if (source == null)
				return _NULL;

			if (source == DBNull.Value)
				return _NULL;

			// Dispatch is on the exact runtime type. Subclasses, and types not listed such as
			// bool, float, short or byte, fall through to a quoted string literal.
			Type t = source.GetType();

			#region If is
			if (t == typeof(double))
				return ToSql((double)source);
			if (t == typeof(DateTime))
				return ToSql((DateTime)source);
			if (t == typeof(SqlDateTime))
				return ToSql((SqlDateTime)source);
			if (t == typeof(int))
				return ToSql((int)source);
			if (t == typeof(long))
				return ToSql((long)source);
			if (t == typeof(SqlInt32))
                return ToSql((SqlInt32)source);
			if (t == typeof(SqlInt64))
                return ToSql((SqlInt64)source);
			if (t == typeof(string))
				return ToSql((string)source);
			if (t == typeof(SqlDecimal))
				return ToSql((SqlDecimal)source);
			if (t == typeof(decimal))
				return ToSql((decimal)source);
			if (t == typeof(char))
				return ToSql((char)source);
			#endregion

			// Fallback text is quoted and escaped as a string literal, with invariant numbers; a
			// Null Sql* value stays the keyword.
			if (source is INullable && ((INullable)source).IsNull)
				return _NULL;
			return ToSql(Convert.ToString(source, System.Globalization.CultureInfo.InvariantCulture));

		}

		#endregion

		#region Package *.cs

		#region double

		public static string ToSql(double source)
		{
			// Uses the invariant culture, so the decimal separator is always a dot. The surrounding
			// spaces keep the number apart from neighbouring SQL tokens.
			return ' ' + source.ToString(System.Globalization.CultureInfo.InvariantCulture) + ' ';
		}

		#endregion

		#region DateTime
		/// <summary>
		/// Format DateTime object to string where is in SQL Query (WHERE) by default
		/// </summary>
		/// <param name="source">DateTime source</param>
		/// <returns>String class</returns>
		public static string ToSql(DateTime source)
		{
			// Parts are not zero-padded, so month 3 shows as "3", not "03". The result has the
			// form 'Y-M-D H:M:S', with no milliseconds.
			return
				"'"
				+ source.Year
				+ '-'
				+ source.Month
				+ '-'
				+ source.Day
				+ ' '
				+ source.Hour
				+ ':'
				+ source.Minute
				+ ':'
				+ source.Second
				+ ""
				+ "'";
		}

        /// <summary>
        /// Format DateTime object to string where is in SQL Query (With)
        /// </summary>
        /// <param name="source">DateTime source</param>
        /// <param name="withMilliseconds">If is true print also miliseconds</param>
        /// <returns>String class</returns>
        public static string ToSql(DateTime source, bool withMilliseconds)
        {
            return
                "'"
                + source.Year
                + '-'
                + source.Month
                + '-'
                + source.Day
                + ' '
                + source.Hour
                + ':'
                + source.Minute
                + ':'
                + source.Second
                + (withMilliseconds ? "." + source.Millisecond.ToString("000") : "")
                + "'";
        }

		/// <summary>
		/// Format DateTime object to string where is in SQL Query (With)
		/// </summary>
		/// <param name="source">DateTime source</param>
		/// <param name="dtParams">DateTimeParams param: ONLYDATE, WITHMILLISECONDS, WITHOUTMILLISECONDS, WITHOUTSECONDS</param>
		/// <returns>String class</returns>
		public static string ToSql(DateTime source, DateTimeParams dtParams)
		{
			string RetVal = "";

			switch (dtParams)
			{
				case DateTimeParams.ONLYDATE:
					RetVal =
						"'"
						+ source.Year
						+ '-'
						+ source.Month
						+ '-'
						+ source.Day
						+ "'";
					break;
				case DateTimeParams.WITHMILLISECONDS:
					RetVal =
						"'"
						+ source.Year
						+ '-'
						+ source.Month
						+ '-'
						+ source.Day
						+ ' '
						+ source.Hour
						+ ':'
						+ source.Minute
						+ ':'
						+ source.Second
						+ '.'
						+ source.Millisecond.ToString("000")
						+ "'";
					break;
				case DateTimeParams.WITHOUTMILLISECONDS:
					RetVal =
						"'"
						+ source.Year
						+ '-'
						+ source.Month
						+ '-'
						+ source.Day
						+ ' '
						+ source.Hour
						+ ':'
						+ source.Minute
						+ ':'
						+ source.Second
						+ "'";
					break;
				case DateTimeParams.WITHOUTSECONDS:
					RetVal =
						"'"
						+ source.Year
						+ '-'
						+ source.Month
						+ '-'
						+ source.Day
						+ ' '
						+ source.Hour
						+ ':'
						+ source.Minute
						+ "'";
					break;
				default:
					// An unknown enum value shows a message and returns an empty string instead of
					// a literal.
					MessageForm.Open("Invalid argument value " + dtParams + " of DateTimeParams type in Format.ToSql method !", "Chyba", string.Empty);
					break;
			}
			return RetVal;
		}

        /// <summary>
        /// Format SqlDateTime object to string where is in SQL Query (With)
        /// </summary>
        /// <param name="source">DateTime source</param>
        /// <param name="dtParams">DateTimeParams param: ONLYDATE, WITHMILLISECONDS, WITHOUTMILLISECONDS, WITHOUTSECONDS</param>
        /// <returns>String class</returns>
        public static string ToSql(SqlDateTime source, DateTimeParams dtParams)
        {
            // Null maps to the unquoted keyword whatever dtParams is.
            if (source.IsNull) return _NULL;
            return ToSql(source.Value, dtParams);
        }

        public static string ToSqlAsDate(DateTime source)
        {
            return
                "'"
                + source.Year
                + '-'
                + source.Month
                + '-'
                + source.Day
                + "'";
        }

        public static string ToSqlAsTime(DateTime source)
        {
            return
                "'"
                + source.Hour
                + ':'
                + source.Minute
                + ':'
                + source.Second
                + "'";
        }

        public static string ToSqlAsTime(DateTime source, bool withMilliseconds)
        {
            string tm = "'"
                + source.Hour
                + ':'
                + source.Minute
                + ':'
                + source.Second;

            // Milliseconds are padded to three digits, so 5 ms gives ".005".
            if(withMilliseconds)
            {
                tm += "." + source.Millisecond.ToString("000") ;
            }

            tm += "'";

            return tm;
        }
        #endregion

        #region SqlDateTime

        #region With

        /// <summary>
        /// Format SqlDateTime object to string where is in SQL Query (WHERE) by default
        /// </summary>
        /// <param name="source">DateTime source</param>
        /// <returns>String class</returns>
        public static string ToSql(SqlDateTime source)
        {
            if (source.IsNull) return _NULL;
            return ToSql(source.Value);
        }

        public static string ToSql(SqlDateTime source, bool withMilliseconds)
        {
            if (source.IsNull) return _NULL;
            return ToSql(source.Value, withMilliseconds);
        }

        public static string ToSqlAsDate(SqlDateTime source)
        {
            if (source.IsNull) return _NULL;
            return ToSqlAsDate(source.Value);
        }

        public static string ToSqlAsTime(SqlDateTime source)
        {
            if (source.IsNull) return _NULL;
            return ToSqlAsTime(source.Value);
        }

        public static string ToSqlAsTime(SqlDateTime source, bool withMilliseconds)
        {
            if (source.IsNull) return _NULL;
            return ToSqlAsTime(source.Value, withMilliseconds);
        }

        #endregion

        #endregion

        #region int
        /// <summary>
		/// Format object to string where is in SQL Query (WHERE)
		/// </summary>
		/// <param name="source">Object source</param>
		/// <returns>String class</returns>
		public static string ToSql(int source)
		{
			// Convert.ToString(int) uses the current culture. Negative numbers keep their sign.
			return ' ' + Convert.ToString(source) + ' ';
		}

		/// <summary>
		/// Format object to string where is in SQL Query (WHERE)
		/// </summary>
		/// <param name="source">Object source</param>
		/// <returns>String class</returns>
		public static string ToSql(int[] source)
		{
			// Gives a comma-separated list with no quotes or parentheses, for example {1,2,3}
			// gives "1,2,3". An empty array gives an empty string, and a null array throws at the
			// foreach.
			string st = "";

			foreach (int a in source)
			{
				st += (((st.Length > 0) ? "," : "") + a.ToString());
			}
			return st;
		}

		#endregion

        #region int64
        /// <summary>
        /// Format object to string where is in SQL Query (WHERE)
        /// </summary>
        /// <param name="source">Object source</param>
        /// <returns>String class</returns>
        public static string ToSql(long source)
        {
            return ' ' + Convert.ToString (source) + ' ';
        }

        /// <summary>
        /// Format object to string where is in SQL Query (WHERE)
        /// </summary>
        /// <param name="source">Object source</param>
        /// <returns>String class</returns>
        public static string ToSql(ulong source)
        {
            return ' ' + Convert.ToString (source) + ' ';
        }
        #endregion


		#region SqlInt32
		/// <summary>
		/// Format object to string where is in SQL Query (WHERE)
		/// </summary>
		/// <param name="source">SqlInt32Struct source</param>
		/// <returns>String class</returns>
		public static string ToSql(SqlInt32 source)
		{
			if (source.IsNull) return _NULL;
			// SqlInt32 is formatted through its own ToString, after the Null case has already been
			// handled.
			return ' ' + Convert.ToString(source) + ' ';

		}
		#endregion

        #region SqlInt64
        /// <summary>
        /// Format object to string where is in SQL Query (WHERE)
        /// </summary>
        /// <param name="source">SqlInt64Struct source</param>
        /// <returns>String class</returns>
        public static string ToSql(SqlInt64 source)
        {
            if (source.IsNull) return _NULL;
            return ' ' + Convert.ToString(source) + ' ';

        }
        #endregion

		#region String

        /// <summary>
        /// Format String to string where is in SQL Query (WHERE)
        /// </summary>
        /// <param name="source">string source</param>
        /// <returns>String class</returns>
        public static string ToSql(string source)
		{
            if (source == null) return _NULL;
			// Single quotes are doubled inside the literal, so O'Neil becomes 'O''Neil'. Other
			// characters are left as they are.
			return '\'' + source.Replace("'","''") + '\'';
        }

        public static string ToSql(char source)
        {
            // A char is quoted as a one-character string.
            return Format.ToSql(source.ToString());
        }

		#endregion

		#region SqlDecimal
		/// <summary>
		/// Format object to string where is in SQL Query (WHERE)
		/// </summary>
		/// <param name="source">SqlDecimalStruct source</param>
		/// <returns>String class</returns>
		public static string ToSql(SqlDecimal source)
		{
            if (source.IsNull) return _NULL;
			string v = source.ToString();
            // A comma separator from the culture is changed to a dot.
            v = v.Replace(',', '.');
            // Whole values get ".0", so 5 gives " 5.0 ", and the literal always has a decimal
            // point.
            if (v.IndexOf(".") < 0) v += ".0";
            return ' ' + v + ' ';
		}

		#endregion

		#region decimal
		/// <summary>
		/// Format object to string where is in SQL Query (WHERE)
		/// </summary>
		/// <param name="source">decimal source</param>
		/// <returns>String class</returns>
		public static string ToSql(decimal source)
		{
			// Same normalisation as the SqlDecimal overload, but a decimal value can never be
			// null.
			string v = source.ToString();
			v = v.Replace(',', '.');
            if (v.IndexOf(".") < 0) v += ".0";
            return ' ' + v + ' ';
		}
		#endregion

		#endregion

		#region toSQL class

		/// <summary>
		/// These exception types are not thrown anywhere in this class.
		/// </summary>
		public class ToSqlNullFormatException : System.Exception
		{
			public ToSqlNullFormatException(string m) : base(m) { }

			public ToSqlNullFormatException(string m, Exception e) : base(m, e) { }
		}

		public class ToSqlInvalidArgumentException : System.Exception
		{
			public ToSqlInvalidArgumentException(string m) : base(m) { }

			public ToSqlInvalidArgumentException(string m, Exception e) : base(m, e) { }
		}

		/// <summary>
		/// Format when is ToSql method call with null value
		/// </summary>
		public enum ToSqlNullFormat
		{
			/// <summary>
			/// IS NULL
			/// </summary>
			IsNull,
			/// <summary>
			/// IS NOT NULL
			/// </summary>
			IsNotNull,
			/// <summary>
			/// TRUE
			/// </summary>
			AlwaysTrue,
			/// <summary>
			/// FALSE
			/// </summary>
			AlwaysFalse,
			/// <summary>
			/// Exception throw
			/// </summary>
			Exception,
			/// <summary>
			/// Auto
			/// </summary>
			Auto
		}

		#endregion



		#region Nested definations

		public enum DateTimeParams
		{ ONLYDATE, WITHMILLISECONDS, WITHOUTMILLISECONDS, WITHOUTSECONDS}

		#endregion
		#endregion
		#endregion
		#region Text

		/// <summary>
		/// Pokud text pøesahuje zadanou šíøku, pøidají se detekuje se místo pro zalámání a pøednotace textu a zalomení
		/// </summary>
		/// <param name="text">Text pro zalomení</param>
		/// <param name="graphics">Grafické rozhraní GDI+</param>
		/// <param name="font">Požadované parametry písma</param>
		/// <param name="width">Šíøka v pixelech</param>
		public static void TextWordWrap(ref string text, Graphics graphics, Font font, int width)
		{
			// Nothing changes unless the whole text is too wide, so text that already fits keeps
			// its spaces and line breaks exactly as given.
			if (TextOverFlow(text, graphics, font, width))
			{
				// Words are split on single spaces only, so runs of spaces give empty parts, and
				// tabs or existing line breaks do not count as break points.
				string[] words = text.Split(' ');
				string TextString = "";
				StringBuilder sb = new StringBuilder();
				foreach (string PartText in words)
				{
					#region Pokud prizdny retez pretece
					// A single word wider than the line cannot be wrapped at a space, so it is cut
					// here before the next word is appended.
					if (TextOverFlow(TextString, graphics, font, width))
					{
						// Provedu rezani a textu dokud nezustane delsi nez povolene rozmezi
						while (TextOverFlow(TextString, graphics, font, width) && TextString.Length > 1)
						{
							string cutstr = "";
							// Orezavani retezce
							do
							{
								// Characters move one at a time from the end into cutstr until the
								// rest fits; they become the start of the next line.
								cutstr = TextString.Substring(TextString.Length - 1, 1) + cutstr;
								TextString = TextString.Remove(TextString.Length - 1, 1);
							} while (TextOverFlow(TextString, graphics, font, width) && TextString.Length > 1);

							sb.Append(TextString.Trim());
							sb.Append("\n");
							TextString = cutstr;
						}
					}
					#endregion


					// The candidate line is trimmed before measuring, so the leading space added
					// to the first word does not count against the width.
					if (!TextOverFlow((TextString + " " + PartText).Trim(), graphics, font, width))
					{
						TextString = (TextString + " " + PartText).Trim();
					}
					else
					{
						sb.Append(TextString.Trim());
						sb.Append("\n");
						// The word that did not fit starts the new line. If it is itself too wide,
						// the check at the top of the next pass or the final loop cuts it.
						TextString = PartText;
					}
				}

				// Provedu rezani a textu dokud nezustane delsi nez povolene rozmezi
				while (TextOverFlow(TextString, graphics, font, width) && TextString.Length > 1)
				{
					string cutstr = "";
					// Orezavani retezce
					do
					{
						cutstr = TextString.Substring(TextString.Length - 1, 1) + cutstr;
						TextString = TextString.Remove(TextString.Length - 1, 1);
					} while (TextOverFlow(TextString, graphics, font, width) && TextString.Length > 1);

					sb.Append(TextString.Trim());
					sb.Append("\n");
					TextString = cutstr;
				}

				sb.Append(TextString);
				

				// Trimming '\n' removes the empty line that a first word wider than the width
				// would otherwise leave at the start.
				text = sb.ToString().Trim('\n');
			}
			
		}

		/// <summary>
		/// Provede kontrolu pøesahu daného textu na šíøku
		/// </summary>
		/// <param name="text">Text pro kontrolu</param>
		/// <param name="graphics">Grafické rozhraní GDI+</param>
		/// <param name="font">Požadované parametry písma</param>
		/// <param name="width">Šíøka v pixelech</param>
		/// <returns>Výsledek porovnání - True pokud pøesahuje, False pokud ne</returns>
		public static bool TextOverFlow(string text, Graphics graphics, Font font, int width)
		{
			// Keeps a 4 pixel margin. With width 100, text fits only while MeasureString reports
			// 96 or less.
			int roztec = 4;
			float sirkaTextu = graphics.MeasureString(text, font).Width;
			return sirkaTextu > width - roztec;
		}
		#endregion
	}
}
