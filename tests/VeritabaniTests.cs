/*
 * Integration tests that run the Save, Load and Delete methods of the record classes against a
 * TdsSunucu server through System.Data.SqlClient. SunucuFixture starts the server once per test
 * class, builds the schema from Personel.sql in the test output folder, and stops the server on
 * disposal; each test opens its own connection with Ac. All tests share one database, so they use
 * different PersonelID values to keep their rows apart. Results are read from ResultInfo:
 * Basarili, Bilgi holding a status text or a row count, and Hata holding the caught exception.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using pumaPersonel;
using pumaSistem;
using SqlServerStandIn;
using Xunit;
using IslemTipi = pumaPersonel.PersonelHareket.PersonelIslemTipi;

namespace pumaPersonel.Tests
{
    /// <summary>
    /// SQL Server yerine geçen sunucuyu boş bir veritabanıyla başlatır ve şemayı SqlClient üzerinden kurar.
    /// </summary>
    public class SunucuFixture : IDisposable
    {
        private TdsSunucu m_objSunucu;
        private string m_strBaglanti;

        public SunucuFixture()
        {
            m_objSunucu = new TdsSunucu(null);
            // The value returned by Baslat goes after the comma in Data Source, which SqlClient
            // reads as the TCP port.
            m_strBaglanti = "Data Source=127.0.0.1," + m_objSunucu.Baslat(0) + ";User ID=sa;Password=standin;Connect Timeout=10";
            // The whole schema script runs as one command before any test, so every test starts
            // with the tables it creates.
            using (SqlConnection scn = Ac())
                new SqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Personel.sql")), scn).ExecuteNonQuery();
        }

        /// <summary>
        /// Returns a connection that is already open. The caller owns it and must dispose it, as
        /// each test does with using.
        /// </summary>
        public SqlConnection Ac()
        {
            SqlConnection scn = new SqlConnection(m_strBaglanti);
            scn.Open();
            return scn;
        }

        /// <summary>
        /// xUnit calls this once the last test in the class has finished.
        /// </summary>
        public void Dispose()
        {
            m_objSunucu.Durdur();
        }
    }//class SunucuFixture

    /// <summary>
    /// Kayıt sınıflarının veritabanı işleri, SQL Server yerine geçen sunucu üzerinde.
    /// </summary>
    public class VeritabaniTests : IClassFixture<SunucuFixture>
    {
        private SunucuFixture m_objSunucu;

        public VeritabaniTests(SunucuFixture Sunucu)
        {
            m_objSunucu = Sunucu;
        }

        /// <summary>
        /// Saving movements built this way assigns SiraNo, counting up from 0 within a person's
        /// day, as the SiraNo test checks.
        /// </summary>
        private static PersonelHareket Hareket(long PersonelID, DateTime Tarih, IslemTipi Tip, double Tutar)
        {
            PersonelHareket ph = new PersonelHareket(0, PersonelID, Tarih, -1);
            ph.IslemTipi = Tip;
            ph.Tutar = Tutar;
            return ph;
        }

        [Fact]
        public void PersonelHakedis_KaydetGuncelleOkuSil()
        {
            using (SqlConnection scn = m_objSunucu.Ac())
            {
                // The apostrophe in the Kod must survive save, load and delete unchanged.
                PersonelHakedis ph = new PersonelHakedis(1, "K'1");
                ph.Isim = "Ayşe";
                ph.Tutar = 10.5;
                // The first save of a new object inserts; a second save of the same object updates
                // and reports DB.SqlUpdate.
                Assert.Equal("DB.SqlInsert", ph.Save(scn, null).Bilgi);
                ph.Tutar = 20.25;
                ResultInfo sonuc = ph.Save(scn, null);
                Assert.True(sonuc.Basarili);
                Assert.Equal("DB.SqlUpdate", sonuc.Bilgi);

                PersonelHakedis okunan = new PersonelHakedis(scn, null, 1, "K'1");
                Assert.Equal("Ayşe", okunan.Isim);
                Assert.Equal(20.25, okunan.Tutar);
                // Delete reports the number of rows removed in Bilgi. A later Load by condition
                // finds nothing and reports Data.NotFound without failing.
                Assert.Equal("1", okunan.Delete(scn, null).Bilgi);
                Assert.Equal("Data.NotFound", new PersonelHakedis().Load(scn, null, "PersonelID=1").Bilgi);

                // The column in the condition does not exist, so the server rejects the query;
                // Load returns the SqlException in Hata instead of throwing.
                ResultInfo hata = new PersonelHakedis().Load(scn, null, "OlmayanSutun=1");
                Assert.False(hata.Basarili);
                Assert.IsType<SqlException>(hata.Hata);
            }
        }

        [Fact]
        public void PersonelHakedisList_KosulSiraVeAnahtar()
        {
            using (SqlConnection scn = m_objSunucu.Ac())
            {
                // The rows are saved out of order, so the sort argument decides the list order,
                // not insertion order.
                foreach (string kod in new[] { "B", "A", "C" })
                {
                    PersonelHakedis ph = new PersonelHakedis(2, kod);
                    ph.Isim = "İsim " + kod;
                    Assert.True(ph.Save(scn, null).Basarili);
                }
                Assert.True(new PersonelHakedis(3, "A").Save(scn, null).Basarili);

                PersonelHakedisList liste = new PersonelHakedisList();
                // For a list, Bilgi holds the row count. The condition leaves out PersonelID 3's
                // row, and "Kod desc" orders the rest C, B, A.
                Assert.Equal("3", liste.Load(scn, null, "PersonelID=2", "Kod desc").Bilgi);
                Assert.Equal(new[] { "C", "B", "A" }, liste.ConvertAll(p => p.Kod).ToArray());
                // The indexer searches only the loaded items, so the PersonelID 3 row is in the
                // table but still not found, and null comes back.
                Assert.Equal("İsim A", liste[2, "A"].Isim);
                Assert.Null(liste[3, "A"]);
            }
        }

        [Fact]
        public void PersonelHareket_SiraNoKimlikGuncelleSil()
        {
            DateTime gun = new DateTime(2026, 2, 10);
            using (SqlConnection scn = m_objSunucu.Ac())
            {
                PersonelHareket giris = Hareket(5, gun, IslemTipi.IseGiris, 0);
                PersonelHareket avans = Hareket(5, gun, IslemTipi.Avans, 150);
                avans.GunSayisi = 0.5;
                avans.Aciklama = "avans";
                Assert.Equal("DB.SqlInsert", giris.Save(scn, null).Bilgi);
                Assert.Equal("DB.SqlInsert", avans.Save(scn, null).Bilgi);
                // Both movements share PersonelID and date, so the second one gets the next
                // SiraNo. Save sets a positive ID, and the two IDs differ.
                Assert.Equal(0, giris.SiraNo);
                Assert.Equal(1, avans.SiraNo);
                Assert.True(giris.ID > 0);
                Assert.NotEqual(giris.ID, avans.ID);

                // Loads by PersonelID, date and SiraNo together.
                PersonelHareket okunan = new PersonelHareket(scn, null, 5, gun, 1);
                Assert.Equal(avans.ID, okunan.ID);
                Assert.Equal(IslemTipi.Avans, okunan.IslemTipi);
                Assert.Equal(0.5, okunan.GunSayisi);
                Assert.Equal("avans", okunan.Aciklama);
                okunan.Tutar = 175;
                Assert.Equal("DB.SqlUpdate", okunan.Save(scn, null).Bilgi);
                Assert.Equal(avans.ID, okunan.ID);

                // Deleting SiraNo 0 moves the later movement of that day down to 0.
                Assert.Equal("1", giris.Delete(scn, null).Bilgi);
                // Loading SiraNo 0 now returns the former avans row, with the Tutar set by the
                // update.
                PersonelHareket kalan = new PersonelHareket(scn, null, 5, gun, 0);
                Assert.Equal(avans.ID, kalan.ID);
                Assert.Equal(175, kalan.Tutar);

                // A new movement is dated now, with milliseconds; saving again updates it and
                // deleting finds it.
                PersonelHareket simdi = new PersonelHareket();
                Assert.Equal("DB.SqlInsert", simdi.Save(scn, null).Bilgi);
                Assert.Equal("DB.SqlUpdate", simdi.Save(scn, null).Bilgi);
                Assert.Equal("1", simdi.Delete(scn, null).Bilgi);
            }
        }

        [Fact]
        public void SistemKilit_KaydetVeSilReddedilir()
        {
            using (SqlConnection scn = m_objSunucu.Ac())
            {
                PersonelHareket eski = Hareket(6, new DateTime(2020, 6, 1), IslemTipi.IseGiris, 0);
                Assert.True(eski.Save(scn, null).Basarili);
                // The lock row is committed and stays in the shared database, so every later save
                // is checked against it. The other tests date their movements after this lock.
                SqlCommand kilit = new SqlCommand("insert into SistemKilit (KilitTarihi) values (@KilitTarihi)", scn);
                kilit.Parameters.AddWithValue("@KilitTarihi", new DateTime(2020, 6, 30, 9, 0, 0));
                kilit.ExecuteNonQuery();

                // Compared by day: later on the lock day is still locked, the next day is not.
                Assert.Equal("SistemKilit", Hareket(6, new DateTime(2020, 6, 30, 15, 0, 0), IslemTipi.Avans, 10).Save(scn, null).Bilgi);
                // The refused delete leaves the row in place, so a Load for PersonelID 6 still
                // reports Data.Found. The movement dated the day after the lock saves normally.
                Assert.Equal("SistemKilit", eski.Delete(scn, null).Bilgi);
                Assert.Equal("Data.Found", new PersonelHareket().Load(scn, null, "PersonelID=6").Bilgi);
                Assert.True(Hareket(6, new DateTime(2020, 7, 1), IslemTipi.Avans, 10).Save(scn, null).Basarili);

                // A lock that cannot be read refuses too.
                SqlTransaction trn = scn.BeginTransaction();
                // The table is dropped only inside trn, and Save is given that same transaction,
                // so it cannot read the lock and refuses. Rollback then restores the table for the
                // other tests.
                new SqlCommand("drop table SistemKilit", scn, trn).ExecuteNonQuery();
                Assert.Equal("SistemKilit", Hareket(6, new DateTime(2026, 1, 1), IslemTipi.Avans, 10).Save(scn, trn).Bilgi);
                trn.Rollback();
            }
        }

        [Fact]
        public void Transaction_GeriAlinincaKayitKalmaz()
        {
            using (SqlConnection scn = m_objSunucu.Ac())
            {
                SqlTransaction trn = scn.BeginTransaction();
                Assert.True(new PersonelHakedis(9, "T").Save(scn, trn).Basarili);
                Assert.True(Hareket(9, new DateTime(2026, 3, 1), IslemTipi.IseGiris, 0).Save(scn, trn).Basarili);
                // Both saves ran inside trn. After Rollback, the list Load reports a count of 0
                // and the record Load reports Data.NotFound, so neither row was kept.
                trn.Rollback();

                Assert.Equal("0", new PersonelHakedisList().Load(scn, null, "PersonelID=9", "").Bilgi);
                Assert.Equal("Data.NotFound", new PersonelHareket().Load(scn, null, "PersonelID=9").Bilgi);
            }
        }
    }//class VeritabaniTests
}
