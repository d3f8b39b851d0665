/*
 * Holds a SqlInt32 subject number and an optional reference string, and every constructor chains
 * into the first one. Clear sets the number to SqlInt32.Null, and after that Value throws, so
 * check IsNull before reading it.
 */
using System.Data.SqlTypes;

namespace Base
{
	public class SubjectClass
	{
		private SqlInt32 _Subjekt;
		private string _Reference;

		public SubjectClass(SqlInt32 subject,string reference) 
		{
			_Subjekt = subject;
			_Reference = reference;
		}

		public SubjectClass(int subject)
			:this (subject,null)
		{}

		public SubjectClass(SqlInt32 subject)
			:this(subject,null)
		{}

		/// <summary>
		/// Stores 0 rather than Null, so IsNull is false here.
		/// </summary>
		public SubjectClass(string reference)
			:this(0,reference)
		{}

		public SubjectClass(int subject, string reference)
			: this((SqlInt32)subject, reference)
		{}

		public void Clear()
		{
			_Subjekt = SqlInt32.Null;
			_Reference = null;
		}

		public int Value
		{
			get { return _Subjekt.Value;}
		}
	
		public SqlInt32 Subjekt
		{
			get { return _Subjekt; }
		}

		public string Reference
		{
			get { return _Reference; }
		}

		public bool IsNull
		{
			get { return _Subjekt.IsNull; }
		}
	}
}
