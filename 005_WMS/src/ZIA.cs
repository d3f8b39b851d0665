using System;

namespace WMS
{
	/// <summary>
	/// Informace o zboží pro zadávání položky (sledování a povinné údaje).
	/// </summary>
	public class ZIA
	{
		public int UmisteniDef;
		public int Umisteni1;
		public string SledovatVyrobniSarzi, SledovatVyrobniCislo, PovinnaZakazka, PovinneVyrobniCislo,
			PovinneVyrobniSarze, PovinneUmisteni, PovinneMJSpecial, PovinnaCenaZaJednotku, PovinnaVarianta,
			PovinnaJakost, PovinnaExpirace, PovinneUzId1, PovinneUzId2;
	}
}
