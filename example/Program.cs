/*
 * Runs every part of the module once against the SQL Server named by the first argument. It
 * creates the schema from Personel.sql, then saves, lists, reads and deletes PersonelHakedis rows,
 * and saves PersonelHareket entries and reads one back. It then runs each PersonelEkstra
 * calculation over those entries with one PersonelKarti, and finally locks the system up to today
 * and tries one more save. Later steps read rows saved by earlier ones, and every Save, Load and
 * Delete result is printed through Yaz.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using pumaPersonel;
using pumaSistem;
using IslemTipi = pumaPersonel.PersonelHareket.PersonelIslemTipi;

namespace pumaPersonel.Ornek
{
    /// <summary>
    /// Örnek: şemayı kurar ve modülün her işini bir kez, ilk argümanda verilen SQL Server bağlantısı üzerinde çalıştırır.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: dotnet run --project example -- \"CONNECTION STRING\"");
                return 1;
            }
            using (SqlConnection scn = new SqlConnection(args[0]))
            {
                scn.Open();
                // The whole script is sent as one batch and is read from the build output folder,
                // so Personel.sql must be copied there. A failing script throws out of Main, and
                // the using block still closes the connection.
                new SqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Personel.sql")), scn).ExecuteNonQuery();
                Console.WriteLine("Personel.sql: tables created");

                PersonelHakedis ikramiye = new PersonelHakedis(1, "IKR");
                ikramiye.Isim = "İkramiye";
                ikramiye.Tutar = 500;
                Yaz("PersonelHakedis(1, IKR).Save", ikramiye.Save(scn, null));
                PersonelHakedis yol = new PersonelHakedis(1, "YOL");
                yol.Isim = "Yol";
                yol.Tutar = 120;
                Yaz("PersonelHakedis(1, YOL).Save", yol.Save(scn, null));
                PersonelHakedisList hakedisler = new PersonelHakedisList();
                Yaz("PersonelHakedisList.Load(PersonelID=1, order by Kod desc)", hakedisler.Load(scn, null, "PersonelID=1", "Kod desc"));
                foreach (PersonelHakedis ph in hakedisler) Console.WriteLine("  " + ph.PersonelID + " " + ph.Kod + " " + ph.Isim + " " + ph.Tutar);
                // Reads back the YOL row saved above by its key, PersonelID 1 and Kod. This object
                // is the one deleted next, so the IKR row stays in the table.
                PersonelHakedis okunan = new PersonelHakedis(scn, null, 1, "YOL");
                Console.WriteLine("PersonelHakedis(1, YOL) read: " + okunan.Isim + " " + okunan.Tutar);
                Yaz("PersonelHakedis(1, YOL).Delete", okunan.Delete(scn, null));

                // This is the first day of the month two months before the current one. The
                // entries below fall on its tenth day and on the first of the next month, and
                // AddDays(40) lands in the month after that.
                DateTime giris = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
                PersonelHareketList hareketler = new PersonelHareketList();
                hareketler.Add(Hareket(scn, giris, IslemTipi.IseGiris, 0));
                hareketler.Add(Hareket(scn, giris.AddMonths(1), IslemTipi.MaasDegisikligi, 3300));
                hareketler.Add(Hareket(scn, giris.AddDays(9), IslemTipi.Avans, 400));
                // This entry is saved but never added to hareketler, and it is deleted below, so
                // none of the PersonelEkstra calculations see it.
                PersonelHareket odeme = Hareket(scn, giris.AddMonths(1), IslemTipi.Odeme, 3000);
                PersonelHareket avans = new PersonelHareket(scn, null, 1, giris.AddDays(9), 0);
                Console.WriteLine("PersonelHareket(1, " + avans.Tarih.ToString("yyyy-MM-dd") + ", 0) read: ID " + avans.ID + " " + avans.IslemTipi + " " + avans.Tutar);
                Yaz("PersonelHareket Odeme.Delete", odeme.Delete(scn, null));

                // Only UcretTipi, Maas and UcretMiktar are set, so MaasOdeme and AySabitGun keep
                // the 0 given by Init.
                PersonelKarti kart = new PersonelKarti(1);
                kart.UcretTipi = "Aylık";
                kart.Maas = 3000;
                kart.UcretMiktar = 1;
                DateTime bos = DateTime.MinValue;
                Console.WriteLine("PersonelMaasTarihi: " + PersonelEkstra.PersonelMaasTarihi(kart, hareketler, bos).ToString("yyyy-MM-dd"));
                Console.WriteLine("PersonelMaasTutar: " + PersonelEkstra.PersonelMaasTutar(kart, hareketler, DateTime.Today));
                Console.WriteLine("PersonelMaasGunluk: " + PersonelEkstra.PersonelMaasGunluk(kart, hareketler, DateTime.Today).ToString("0.00"));
                Console.WriteLine("PersonelHakedisTarihi: " + PersonelEkstra.PersonelHakedisTarihi(kart, hareketler, bos).ToString("yyyy-MM-dd"));
                Console.WriteLine("PersonelDevirTarihi: " + PersonelEkstra.PersonelDevirTarihi(kart, hareketler, giris.AddDays(40)).ToString("yyyy-MM-dd"));
                Console.WriteLine("PersonelBakiye (daily): " + PersonelEkstra.PersonelBakiye(kart, hareketler, DateTime.Today, false).ToString("0.00"));
                Console.WriteLine("PersonelBakiye (BlokMaas): " + PersonelEkstra.PersonelBakiye(kart, hareketler, DateTime.Today, true).ToString("0.00"));
                Console.WriteLine("PersonelCalisiyor: " + PersonelEkstra.PersonelCalisiyor(kart.CariID, hareketler, DateTime.Today));

                // From here on SistemKilitKontrol reports today and every earlier day as locked,
                // because its query counts any KilitTarihi on or after the checked date.
                SqlCommand kilit = new SqlCommand("insert into SistemKilit (KilitTarihi) values (@KilitTarihi)", scn);
                kilit.Parameters.AddWithValue("@KilitTarihi", DateTime.Today);
                kilit.ExecuteNonQuery();
                Console.WriteLine("SistemKilit: locked up to " + DateTime.Today.ToString("yyyy-MM-dd"));
                PersonelHareket kilitli = new PersonelHareket(0, 1, DateTime.Today, -1);
                kilitli.IslemTipi = IslemTipi.Avans;
                Yaz("PersonelHareket.Save on a locked date", kilitli.Save(scn, null));
            }
            return 0;
        }//fn Main

        private static PersonelHareket Hareket(SqlConnection scn, DateTime Tarih, IslemTipi Tip, double Tutar)
        {
            // Every entry gets the same 0, 1 and -1 arguments and differs only in date, type and
            // amount; the ID and SiraNo printed after Save show their values at that point.
            PersonelHareket ph = new PersonelHareket(0, 1, Tarih, -1);
            ph.IslemTipi = Tip;
            ph.Tutar = Tutar;
            Yaz("PersonelHareket " + Tip + " " + Tarih.ToString("yyyy-MM-dd") + ".Save", ph.Save(scn, null));
            Console.WriteLine("  ID " + ph.ID + ", SiraNo " + ph.SiraNo);
            return ph;
        }//fn Hareket

        private static void Yaz(string Is, ResultInfo Sonuc)
        {
            // Hata adds its message only when it is not null; Bilgi is printed for both outcomes.
            Console.WriteLine(Is + ": " + (Sonuc.Basarili ? "ok" : "failed") + ", " + Sonuc.Bilgi + (Sonuc.Hata == null ? "" : ", " + Sonuc.Hata.Message));
        }//fn Yaz
    }//class Program
}
