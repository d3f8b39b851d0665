/*
 * Reads a binary configuration file, checks a ten-byte checksum header, then decodes boolean
 * feature flags and a list of device identifiers from it. The parameterless constructor just
 * enables every flag. The file constructor validates the checksum, takes the flags from the first
 * 200-byte block and one identifier from each later 200-byte block. Every value is recovered by
 * subtracting a shift byte modulo 256.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace Base
{/// <summary>
	///  <P> 
	/// Desc: Dekodovani konfiguracniho souboru
	///  </p>
	/// </summary>	
	public class KeyDecode
	{
		public bool Prijem 
		{ 
			get { return _Prijem; } 
		}
		public bool PrijemZObj 
		{ 
			get { return _PrijemZObj; } 
		}
		public bool Vydej 
		{ 
			get { return _Vydej; } 
		}
		public bool VydejZObj 
		{ 
			get { return _VydejZObj; } 
		}
		public bool KPrijem 
		{ 
			get { return _KPrijem;} 
		}
		public bool KVydej 
		{ 
			get { return _KVydej; } 
		}
		public bool Odvadeni
		{ 
			get { return _Odvadeni; } 
		}
		public bool Umisteni
		{ 
			get { return _Umisteni; } 
		}
		public bool Sarze
		{ 
			get { return _Sarze; } 
		}
		private int[] MapSerCis = new int[]{50,23,87,66,13,5,99,43,38,78,53,22,85,64,11,8,91,45,32,74,
											54,28,81,67,15,7,94,48,37,71};
		/// <summary>
		/// Filled only by the file constructor, one string per 200-byte block after the first.
		/// </summary>
		public ArrayList DeviceID = new ArrayList();
		private const int cPosun = 15; 
		private const int cPrijem = 35;
		private const int cPrijemZObj = 18;
		private const int cVydej = 22;
		private const int cVydejZObj = 33;
		private const int cKontrPrijmu = 19;
		private const int cKontrVydeje = 28;
		private const int cOdvadeni = 31;
		private const int cSarze = 39;
		private const int cUmisteni = 38;
		private bool _Prijem;
		private bool _PrijemZObj;
		private bool _Vydej;
		private bool _VydejZObj;
		private bool _KPrijem;
		private bool _KVydej;
		private bool _Odvadeni;
		private bool _Umisteni;
		private bool _Sarze;

		public KeyDecode()
		{
			_Prijem = true;
			_PrijemZObj = true;
			_Vydej = true;
			_VydejZObj = true;
			_KVydej = true;
			_KPrijem = true;
			_Odvadeni = true;
			_Umisteni = true;
			_Sarze = true;
		}
		public KeyDecode(string fileName)
		{
			int i, posun;
			byte[] b = new byte[200];
			int[] sum = new int[10];
			//
			// Validace
			//
			if (!File.Exists(fileName))
			{
				throw new WrongValidationException("Neexistuje konfigurační soubor.");
			}
			FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read);
			fs.Position = 10;
			// Byte at offset i adds to bucket (i+1)%10, so offset 10 goes to bucket 1 and offset
			// 19 to bucket 0; header byte k must equal bucket k modulo 256.
			for (i=10; i<fs.Length; i++)
			{
				sum[(i+1)%10] += fs.ReadByte(); 
			}
			fs.Position = 0;
			for (i=0; i<10; i++)
			{
				if (fs.ReadByte() != sum[i]%(256))
				{
					fs.Close();
					throw new WrongValidationException("Nesprávný konfigurační soubor.");
				}
			}
			//
			// Parametry 
			//
			fs.Position = 0;
			try
			{
				fs.Read(b, 0, 200);
			}
			catch (ArgumentException)
			{
				fs.Close();
				throw new WrongValidationException("Nesprávný konfigurační soubor.");
			}

			// The shift byte sits at offset 14, because the c-constants are one-based offsets into
			// the block.
			posun = b[cPosun - 1];
			_Prijem = DekodujStr(b[cPrijem - 1], posun) == 49;
			_PrijemZObj = DekodujStr(b[cPrijemZObj - 1], posun) == 49;
			_Vydej = DekodujStr(b[cVydej - 1], posun) == 49;
			_VydejZObj = DekodujStr(b[cVydejZObj - 1], posun) == 49;
			_KVydej = DekodujStr(b[cKontrVydeje - 1], posun) == 49;
			_KPrijem = DekodujStr(b[cKontrPrijmu - 1], posun) == 49;
			_Odvadeni = DekodujStr(b[cOdvadeni - 1], posun) == 49;
			_Umisteni = DekodujStr(b[cUmisteni - 1], posun) == 49;
			_Sarze = DekodujStr(b[cSarze - 1], posun) == 49;

			fs.Position = 200;
			//
			// ID
			//
			try
			{
				// Each identifier is 30 characters taken from the block at the one-based offsets
				// in MapSerCis, with all whitespace then removed.
				while (fs.Read(b, 0, 200) > 0)
				{
					string str = "";
					for (i=0; i<30; i++)
					{
						str += (char)DekodujStr(b[MapSerCis[i]-1], posun);
					}
					str = Regex.Replace(str, @"\s", "");
					DeviceID.Add(str);
				}
			}
			catch (ArgumentException)
			{
				fs.Close();
				throw new WrongValidationException("Nesprávný konfigurační soubor.");
			}
			fs.Close();
		}
		private int DekodujStr(byte b, int posun)
		{
			// Adding 256 keeps the result non-negative: byte 3 with shift 10 gives (256+3-10)%256
			// = 249.
			return (256 + b - posun) % 256;
		}
		/// <summary>
		/// Thrown for a missing file or a failed checksum, with a fixed prefix added to the
		/// message.
		/// </summary>
		public class WrongValidationException : ApplicationException
		{
			public WrongValidationException(string text) : base("Chyba validace: " + text)
			{
		
			}
		}
	}
}
