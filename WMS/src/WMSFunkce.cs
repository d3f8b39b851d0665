using System;

namespace WMS
{
	/// <summary>
	/// Standardní funkce WMS. Server posílá číslo jako standardni_funkce; každá má číslo třídy
	/// F22xxx, kterou pro ni spouští FModul.MenuAction (ZahajeniKooperace sdílí třídu F22012 a má
	/// volné číslo 22013).
	/// </summary>
	public enum WMSFunkce
	{
		PrijemZbozi = 22001,
		VydejZbozi = 22002,
		InfoZbozi = 22003,
		InfoPozice = 22004,
		PresunRucni = 22005,
		PresunVozik = 22006,
		PodkladProPresun = 22007,
		KontrolaPozice = 22008,
		StornoDokladu = 22009,
		PresunPodlePlanu = 22010,
		VytvoreniPlanu = 22011,
		ZahajeniVychystani = 22012,
		ZahajeniKooperace = 22013,
		StavVychystani = 22014,
		KontrolaZboziNaPozici = 22015,
		InventuraPozice = 22017,
		InventuraZboziPozice = 22018,
		Zapujcka = 22020,
		InfoDoklad = 22021,
		PlanZaskladneni = 22022,
		MeziskladovyPrevod = 22023,
		InfoSubjekt = 22025,
		ObecnaFunkce = 22026,
		VytvoreniPoptavky = 22027,
		BaleniVydejky = 22028,
		BaleniVyssiUrovne = 22029,
		VraceniZapujcky = 22030,
		PrevzetiUkolu = 22031,
		BaleniZasilkyHlavickove = 22032,
		InfoWmsDoklad = 22033,
		NastaveniImplicitnihoUmisteni = 22034,
		PredaniZasilek = 22035,
		VydejRezervace = 22036,
		UzavreniZasilky = 22037,
		IntelekZahajeniVychystani = 22101,
		IntelekBaleni = 22102,
		IntelekUzavreniZasilky = 22103,
		IntelekBaleniRMA = 22104,
		IndetPrevodVybusnin = 22105,
		MtTvorbaPrijemky = 22106,
		MtKontrolaPrijemky = 22107,
		MtZaskladneni = 22108,
		MtBaleniVydej = 22109,
		MtKontrolaVykresu = 22110
	}
}
