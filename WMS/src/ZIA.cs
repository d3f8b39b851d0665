using System;
using System.Data;
using Base;

namespace WMS
{
	/// <summary>
	/// Informace o zboží pro zadávání položky (sledování a povinné údaje).
	/// Příznaky jsou "A" nebo "N"; bez načteného zboží je vše "N".
	/// </summary>
	public class ZIA
	{
		public int UmisteniDef;
		public int Umisteni1;
		public string SledovatVyrobniSarzi, SledovatVyrobniCislo, PovinnaZakazka, PovinneVyrobniCislo,
			PovinneVyrobniSarze, PovinneUmisteni, PovinneMJSpecial, PovinnaCenaZaJednotku, PovinnaVarianta,
			PovinnaJakost, PovinnaExpirace, PovinneUzId1, PovinneUzId2;

		public ZIA()
		{
			Nacti(null);
		}

		/// <summary>
		/// Načte příznaky z řádku informací o zboží (sloupce podle názvů polí, např. sledovat_vyrobni_cislo);
		/// bez řádku nastaví výchozí stav.
		/// </summary>
		public void Nacti(DataRow r)
		{
			UmisteniDef = r == null ? 0 : Datastore.GetItemInt32(r, "umisteni_def", 0);
			Umisteni1 = r == null ? 0 : Datastore.GetItemInt32(r, "umisteni1", 0);
			SledovatVyrobniSarzi = _Priznak(r, "sledovat_vyrobni_sarzi");
			SledovatVyrobniCislo = _Priznak(r, "sledovat_vyrobni_cislo");
			PovinnaZakazka = _Priznak(r, "povinna_zakazka");
			PovinneVyrobniCislo = _Priznak(r, "povinne_vyrobni_cislo");
			PovinneVyrobniSarze = _Priznak(r, "povinne_vyrobni_sarze");
			PovinneUmisteni = _Priznak(r, "povinne_umisteni");
			PovinneMJSpecial = _Priznak(r, "povinne_mj_special");
			PovinnaCenaZaJednotku = _Priznak(r, "povinna_cena_za_jednotku");
			PovinnaVarianta = _Priznak(r, "povinna_varianta");
			PovinnaJakost = _Priznak(r, "povinna_jakost");
			PovinnaExpirace = _Priznak(r, "povinna_expirace");
			PovinneUzId1 = _Priznak(r, "povinne_uz_id1");
			PovinneUzId2 = _Priznak(r, "povinne_uz_id2");
		}

		private static string _Priznak(DataRow r, string sloupec)
		{
			return Datastore.GetItemString(r, sloupec, "N").Trim().ToUpper() == "A" ? "A" : "N";
		}
	}
}
