/*
 * Unit tests for the static calculations in PersonelEkstra: pay dates, salary amounts, daily
 * rates, balances and whether a person is working. Each test builds an in-memory movement list
 * with the Hareket helper and a card with the Kart helper, then compares the result against
 * hand-computed values. No database is used, and every movement belongs to PersonelID 7. Tests
 * that need the current month derive it from DateTime.Today, so their expected dates move with the
 * run date while the relationships they check stay the same.
 */
using System;
using System.Threading.Tasks;
using pumaPersonel;
using Xunit;
using IslemTipi = pumaPersonel.PersonelHareket.PersonelIslemTipi;

namespace pumaPersonel.Tests
{
    /// <summary>
    /// PersonelEkstra hesapları; beklenen değerler elle hesaplanmıştır.
    /// </summary>
    public class PersonelEkstraTests
    {
        /// <summary>
        /// Empty-date marker. It is passed in as the fallback and is expected back wherever a
        /// calculation has no date to give.
        /// </summary>
        private static readonly DateTime m_dtmBos = new DateTime(1900, 1, 1);

        /// <summary>
        /// Sets only the fields the calculations read and passes zero for the other constructor
        /// arguments. Tutar and GunSayisi default to zero, so date-only movements such as IseGiris
        /// need no amounts.
        /// </summary>
        private static PersonelHareket Hareket(long PersonelID, DateTime Tarih, IslemTipi Tip, double Tutar = 0, double GunSayisi = 0)
        {
            PersonelHareket ph = new PersonelHareket(0, PersonelID, Tarih, 0);
            ph.IslemTipi = Tip;
            ph.Tutar = Tutar;
            ph.GunSayisi = GunSayisi;
            return ph;
        }

        /// <summary>
        /// The pay period comes from UcretTipi together with UcretMiktar. These tests use "Aylık"
        /// with 1, "Haftalık" with 1 or 2, and an empty string for a type that is not recognised.
        /// </summary>
        private static PersonelKarti Kart(string UcretTipi, double Maas, int UcretMiktar)
        {
            PersonelKarti pk = new PersonelKarti(7);
            pk.UcretTipi = UcretTipi;
            pk.Maas = Maas;
            pk.UcretMiktar = UcretMiktar;
            return pk;
        }

        [Fact]
        public async Task PersonelMaasTarihi_SabitGunVeAylikAdim()
        {
            // First day of the current month; the expected dates below are built from it rather
            // than fixed.
            DateTime ayBasi = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            PersonelHareketList liste = new PersonelHareketList { Hareket(7, ayBasi.AddMonths(-3), IslemTipi.IseGiris) };
            PersonelKarti kart = Kart("Aylık", 3000, 1);

            // Starting on the 1st three months ago, monthly steps stop at the 1st of next month.
            Assert.Equal(ayBasi.AddMonths(1), PersonelEkstra.PersonelMaasTarihi(kart, liste, m_dtmBos));

            // Day 31 is never passed, so it is this month, clamped to its last day.
            kart.MaasOdeme = 31;
            Assert.Equal(ayBasi.AddMonths(1).AddDays(-1), PersonelEkstra.PersonelMaasTarihi(kart, liste, m_dtmBos));

            // This list has an Avans but no IseGiris, so there is no starting point, and the empty
            // marker comes back even though the card is valid.
            PersonelHareketList girissiz = new PersonelHareketList { Hareket(7, ayBasi, IslemTipi.Avans, 100) };
            Assert.Equal(m_dtmBos, PersonelEkstra.PersonelMaasTarihi(kart, girissiz, m_dtmBos));

            // An unknown UcretTipi has no period to step by: no date, rather than a hang.
            PersonelKarti bilinmeyen = Kart("", 3000, 1);
            // The three calls run on a worker task so that a loop that never ends fails the test
            // after five seconds instead of blocking the whole run. Assert.Same checks that the
            // task, not the delay, finished first.
            Task<DateTime[]> sonuc = Task.Run(() => new[]
            {
                PersonelEkstra.PersonelMaasTarihi(bilinmeyen, liste, m_dtmBos),
                PersonelEkstra.PersonelHakedisTarihi(bilinmeyen, liste, m_dtmBos),
                PersonelEkstra.PersonelDevirTarihi(bilinmeyen, liste, ayBasi),
            });
            Assert.Same(sonuc, await Task.WhenAny(sonuc, Task.Delay(5000)));
            // PersonelDevirTarihi returns its own third argument, ayBasi, where the other two
            // calls return the empty marker.
            Assert.Equal(new[] { m_dtmBos, m_dtmBos, ayBasi }, await sonuc);
        }

        [Fact]
        public void PersonelMaasTutar_SonMaasDegisikligiVeCalismayanGun()
        {
            PersonelHareketList liste = new PersonelHareketList
            {
                Hareket(7, new DateTime(2026, 1, 1), IslemTipi.IseGiris),
                Hareket(7, new DateTime(2026, 3, 1), IslemTipi.MaasDegisikligi, 3500),
                Hareket(7, new DateTime(2026, 6, 1), IslemTipi.MaasDegisikligi, 4000),
                Hareket(7, new DateTime(2026, 7, 1), IslemTipi.IstenCikis),
            };
            PersonelKarti kart = Kart("Aylık", 3000, 1);

            // Before any MaasDegisikligi the card's Maas of 3000 applies. On 15 April the March
            // change of 3500 is the latest one in force, so the June change does not count yet.
            // After IstenCikis on 1 July the amount is zero.
            Assert.Equal(3000, PersonelEkstra.PersonelMaasTutar(kart, liste, new DateTime(2026, 2, 10)));
            Assert.Equal(3500, PersonelEkstra.PersonelMaasTutar(kart, liste, new DateTime(2026, 4, 15)));
            Assert.Equal(0, PersonelEkstra.PersonelMaasTutar(kart, liste, new DateTime(2026, 7, 10)));
        }

        [Fact]
        public void PersonelMaasGunluk_AylikSabitGunVeHaftalik()
        {
            PersonelHareketList liste = new PersonelHareketList { Hareket(7, new DateTime(2026, 1, 1), IslemTipi.IseGiris) };
            DateTime nisan = new DateTime(2026, 4, 10);
            PersonelKarti kart = Kart("Aylık", 3000, 1);

            // April has 30 days, so 3000 / 30 = 100. With AySabitGun set to 25 the divisor becomes
            // 25, giving 120. Weekly 1400 with UcretMiktar 2 spans 14 days, so 1400 / 14 = 100.
            // The last argument is the number of decimal places compared.
            Assert.Equal(100, PersonelEkstra.PersonelMaasGunluk(kart, liste, nisan), 6);
            kart.AySabitGun = 25;
            Assert.Equal(120, PersonelEkstra.PersonelMaasGunluk(kart, liste, nisan), 6);
            Assert.Equal(100, PersonelEkstra.PersonelMaasGunluk(Kart("Haftalık", 1400, 2), liste, nisan), 6);
        }

        [Fact]
        public void PersonelHakedisTarihi_DonemSonGunu()
        {
            DateTime ayBasi = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            PersonelHareketList liste = new PersonelHareketList { Hareket(7, ayBasi.AddMonths(-3), IslemTipi.IseGiris) };

            // With the hire three months back, the entitlement date is the last day of this month.
            // That is one day before the pay date the first test expects.
            Assert.Equal(ayBasi.AddMonths(1).AddDays(-1), PersonelEkstra.PersonelHakedisTarihi(Kart("Aylık", 3000, 1), liste, m_dtmBos));
        }

        [Fact]
        public void PersonelDevirTarihi_YorumOrnegi()
        {
            PersonelHareketList liste = new PersonelHareketList { Hareket(7, new DateTime(2026, 1, 15), IslemTipi.IseGiris) };

            // Hired on 15 January, with 20 March as the reference, the expected date is 14 April,
            // which closes the monthly period from 15 March that contains 20 March.
            Assert.Equal(new DateTime(2026, 4, 14), PersonelEkstra.PersonelDevirTarihi(Kart("Aylık", 3000, 1), liste, new DateTime(2026, 3, 20)));
        }

        [Fact]
        public void PersonelBakiye_GunlukVeBlokMaas()
        {
            // Weekly 700 over one week: 100 a day.
            PersonelKarti kart = Kart("Haftalık", 700, 1);
            // The list covers each kind of movement the balance reads: a 250 advance, 2 unpaid
            // days given in GunSayisi with no Tutar, a 50 entitlement, a 300 payment and a
            // HesapKapama. The 300 expected on the 15th in daily mode is exactly 3 days × 100, so
            // nothing dated before the closing still counts.
            PersonelHareketList liste = new PersonelHareketList
            {
                Hareket(7, new DateTime(2026, 3, 1), IslemTipi.IseGiris),
                Hareket(7, new DateTime(2026, 3, 3), IslemTipi.Avans, 250),
                Hareket(7, new DateTime(2026, 3, 5), IslemTipi.UcretsizIzin, 0, 2),
                Hareket(7, new DateTime(2026, 3, 8), IslemTipi.Hakedis, 50),
                Hareket(7, new DateTime(2026, 3, 10), IslemTipi.Odeme, 300),
                Hareket(7, new DateTime(2026, 3, 12), IslemTipi.HesapKapama),
            };

            // 1-10 March: 10 days less 2 unpaid = 800, +50 -300 -250.
            Assert.Equal(300, PersonelEkstra.PersonelBakiye(kart, liste, new DateTime(2026, 3, 10), false), 6);
            // Closed on the 12th: only 13, 14 and 15 March count.
            Assert.Equal(300, PersonelEkstra.PersonelBakiye(kart, liste, new DateTime(2026, 3, 15), false), 6);
            // One week's block on 8 March: 700 +50 -300 -250.
            Assert.Equal(200, PersonelEkstra.PersonelBakiye(kart, liste, new DateTime(2026, 3, 10), true), 6);
            // After the closing, the next block starts a week later, on 15 March.
            Assert.Equal(700, PersonelEkstra.PersonelBakiye(kart, liste, new DateTime(2026, 3, 15), true), 6);

            // Monthly 3000 from 1 November: 30 days accrue 3000; the block for November is credited
            // on 1 December, although December is the longer month.
            PersonelKarti aylik = Kart("Aylık", 3000, 1);
            // This list holds only the hire, so the balance is pure accrual with nothing deducted.
            PersonelHareketList kasim = new PersonelHareketList { Hareket(7, new DateTime(2026, 11, 1), IslemTipi.IseGiris) };
            Assert.Equal(3000, PersonelEkstra.PersonelBakiye(aylik, kasim, new DateTime(2026, 11, 30), false), 6);
            Assert.Equal(3000, PersonelEkstra.PersonelBakiye(aylik, kasim, new DateTime(2026, 12, 1), true), 6);
            // From 31 January the blocks fall on the last day of shorter months: 28 February,
            // 31 March and 30 April.
            PersonelHareketList ocak = new PersonelHareketList { Hareket(7, new DateTime(2026, 1, 31), IslemTipi.IseGiris) };
            // Three blocks by 30 April give 3 × 3000 = 9000; no advance or payment is subtracted.
            Assert.Equal(9000, PersonelEkstra.PersonelBakiye(aylik, ocak, new DateTime(2026, 4, 30), true), 6);
        }

        [Fact]
        public void PersonelCalisiyor_GirisVeCikis()
        {
            PersonelHareketList liste = new PersonelHareketList
            {
                Hareket(7, new DateTime(2026, 1, 1), IslemTipi.IseGiris),
                Hareket(7, new DateTime(2026, 6, 1), IslemTipi.IstenCikis),
            };

            // A person counts as working between IseGiris and IstenCikis but not after the exit. A
            // PersonelID with no movements in the list is false even for a date inside that span.
            Assert.True(PersonelEkstra.PersonelCalisiyor(7, liste, new DateTime(2026, 3, 1)));
            Assert.False(PersonelEkstra.PersonelCalisiyor(7, liste, new DateTime(2026, 7, 1)));
            Assert.False(PersonelEkstra.PersonelCalisiyor(0, liste, new DateTime(2026, 3, 1)));
        }
    }//class PersonelEkstraTests
}
