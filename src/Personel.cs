using System;
using System.Data;
using System.Data.SqlClient;
using pumaSistem;

namespace pumaPersonel
{
    /// <summary>
    /// Static helpers that derive pay dates, salary, daily rate, balance and employment status from
    /// a person's card and their movement list.
    /// </summary>
    public class PersonelEkstra
    {
        /// <summary>
        /// Returns the next pay date, or NullDate when the card or list is null, CariID is not
        /// positive, no Devir/IseGiris movement exists, or, with no MaasOdeme day, UcretTipi is
        /// unrecognised.
        /// </summary>
        public static DateTime PersonelMaasTarihi(PersonelKarti personel, PersonelHareketList phlist, DateTime NullDate)
        {
            if (personel == null) return NullDate; 
            if (phlist == null) return NullDate;
            if (personel.CariID <= 0) return NullDate;

            //devir haraketi bul
            int devirhareketindex = -1;
            // Keeps the last Devir or IseGiris in list order, so the result depends on how phlist
            // is sorted; PersonelID is not checked here.
            for (int i = 0; i < phlist.Count; i++)
            {
                if (phlist[i].IslemTipi == PersonelHareket.PersonelIslemTipi.Devir) devirhareketindex = i;
                if (phlist[i].IslemTipi == PersonelHareket.PersonelIslemTipi.IseGiris) devirhareketindex = i;
            }
            if (devirhareketindex < 0) return NullDate;

            DateTime maas = NullDate;
            // A positive MaasOdeme is a fixed day of the month: today if not yet passed, otherwise
            // that day next month, clamped to the month length. With MaasOdeme 31 on 10 February
            // the result is 28 or 29 February.
            if (personel.MaasOdeme > 0)
            {
                if (DateTime.Now.Day <= personel.MaasOdeme) maas = new DateTime(DateTime.Now.Year, DateTime.Now.Month, Math.Min(personel.MaasOdeme, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month)));
                else
                {
                    DateTime ayekle = DateTime.Now.AddMonths(1);
                    maas = new DateTime(ayekle.Year, ayekle.Month, Math.Min(personel.MaasOdeme, DateTime.DaysInMonth(ayekle.Year, ayekle.Month)));
                }
            }
            else
            {
                //devir tarihini ata
                maas = phlist[devirhareketindex].Tarih;
                // Steps forward from the start date until it reaches the present; months are
                // counted from the start date so a start on the 31st is not held at the 28th. Any
                // UcretTipi other than the three listed strings has no period, so NullDate.
                int ay = 0;
                while (maas < DateTime.Now)
                {
                    if (personel.UcretTipi == "Aylık") maas = phlist[devirhareketindex].Tarih.AddMonths(++ay);
                    else if (personel.UcretTipi == "Haftalık") maas = maas.AddDays(7);
                    else if (personel.UcretTipi == "Günlük") maas = maas.AddDays(1);
                    else return NullDate;
                }
            }
            return maas;
        }//fn PersonelMaasTarihi

        /// <summary>
        /// Salary on Tarih: zero unless the person is working then, otherwise the card's Maas
        /// replaced by the last MaasDegisikligi dated on or before Tarih, in list order.
        /// </summary>
        public static double PersonelMaasTutar(PersonelKarti personel, PersonelHareketList phlist, DateTime Tarih)
        {
            if (personel == null) return 0;
            if (phlist == null) return 0;
            double maas = 0;
            if (PersonelEkstra.PersonelCalisiyor(personel.CariID, phlist, Tarih))
            {
                maas = personel.Maas;
                foreach (PersonelHareket ph in phlist)
                {
                    // Only the date part is compared, so a change later on the same day still
                    // counts.
                    if (ph.Tarih.Date <= Tarih.Date)
                    {
                        if (ph.PersonelID == personel.CariID)
                        {
                            if (ph.IslemTipi == PersonelHareket.PersonelIslemTipi.MaasDegisikligi)
                            {
                                maas = ph.Tutar;
                            }
                        }//if personel
                    }
                }
            }
            return maas;
        }//fn PersonelMaasTutar

        /// <summary>
        /// Daily rate from the salary on Tarih, or zero when UcretMiktar is not positive or
        /// UcretTipi is unrecognised. A monthly 3000 with AySabitGun 0 in a 30-day month gives 100;
        /// with AySabitGun 25 it gives 120.
        /// </summary>
        public static double PersonelMaasGunluk(PersonelKarti personel, PersonelHareketList phlist, DateTime Tarih)
        {
            if (personel == null) return 0;
            if (phlist == null) return 0;
            double maas = 0;
            double aylik = PersonelEkstra.PersonelMaasTutar(personel, phlist, Tarih);
            if (personel.UcretMiktar > 0)
            {
                if (personel.UcretTipi == "Aylık")
                {
                    if (personel.AySabitGun > 0)
                        maas = aylik / personel.AySabitGun;
                    else
                        maas = aylik / DateTime.DaysInMonth(Tarih.Year, Tarih.Month);
                }//if aylik
                // Haftalık divides by UcretMiktar weeks of 7 days: 1400 over 2 weeks gives 100 a
                // day.
                if (personel.UcretTipi == "Haftalık") maas = aylik / (personel.UcretMiktar * 7);
                if (personel.UcretTipi == "Günlük") maas = aylik / (personel.UcretMiktar);
            }
            return maas;
        }//fn PersonelMaasGunluk

        /// <summary>
        /// Last day of the current earning period: the next period boundary after the start date
        /// that is not before now, less one day. Returns NullDate under the same conditions as
        /// PersonelMaasTarihi.
        /// </summary>
        public static DateTime PersonelHakedisTarihi(PersonelKarti personel, PersonelHareketList phlist, DateTime NullDate)
        {
            if (personel == null) return NullDate;
            if (phlist == null) return NullDate;
            if (personel.CariID <= 0) return NullDate;

            //devir haraketi bul
            int devirhareketindex = -1;
            for (int i = 0; i < phlist.Count; i++)
            {
                if (phlist[i].IslemTipi == PersonelHareket.PersonelIslemTipi.Devir) devirhareketindex = i;
                if (phlist[i].IslemTipi == PersonelHareket.PersonelIslemTipi.IseGiris) devirhareketindex = i;
            }
            if (devirhareketindex < 0) return NullDate;

            //devir tarihini ata
            DateTime hakedis = phlist[devirhareketindex].Tarih;
            // Same stepping rule as PersonelMaasTarihi, so an unrecognised UcretTipi gives
            // NullDate.
            int ay = 0;
            while (hakedis < DateTime.Now)
            {
                if (personel.UcretTipi == "Aylık") hakedis = phlist[devirhareketindex].Tarih.AddMonths(++ay);
                else if (personel.UcretTipi == "Haftalık") hakedis = hakedis.AddDays(7);
                else if (personel.UcretTipi == "Günlük") hakedis = hakedis.AddDays(1);
                else return NullDate;
            }
            hakedis = hakedis.AddDays(-1);

            return hakedis;
        }//fn PersonelHakedisTarihi

        /// <summary>
        /// Like PersonelHakedisTarihi but measured against baslangic instead of now; returns
        /// baslangic itself when no start movement is found. A monthly start of 15 January with
        /// baslangic 20 March gives 14 April.
        /// </summary>
        public static DateTime PersonelDevirTarihi(PersonelKarti personel, PersonelHareketList phlist, DateTime baslangic)
        {
            if (personel == null) return baslangic;
            if (phlist == null) return baslangic;
            if (personel.CariID <= 0) return baslangic;

            //devir haraketi bul
            int devirhareketindex = -1;
            for (int i = 0; i < phlist.Count; i++)
            {
                if (phlist[i].IslemTipi == PersonelHareket.PersonelIslemTipi.Devir) devirhareketindex = i;
                if (phlist[i].IslemTipi == PersonelHareket.PersonelIslemTipi.IseGiris) devirhareketindex = i;
            }
            if (devirhareketindex < 0) return baslangic;

            DateTime devirtarihi = phlist[devirhareketindex].Tarih;
            // Months are counted from the start date, as in PersonelMaasTarihi. An unrecognised
            // UcretTipi cannot advance devirtarihi, so baslangic is returned once devirtarihi is
            // before it.
            int ay = 0;
            while (devirtarihi < baslangic)
            {
                if (personel.UcretTipi == "Aylık") devirtarihi = phlist[devirhareketindex].Tarih.AddMonths(++ay);
                else if (personel.UcretTipi == "Haftalık") devirtarihi = devirtarihi.AddDays(7);
                else if (personel.UcretTipi == "Günlük") devirtarihi = devirtarihi.AddDays(1);
                else return baslangic;
            }
            devirtarihi = devirtarihi.AddDays(-1);

            return devirtarihi;
        }//fn PersonelDevirTarihi

        /// <summary>
        /// Running balance up to Tarih, as earned minus owed, simulated one day at a time from the
        /// first Devir or IseGiris. BlokMaas credits whole periods on their start day; otherwise
        /// pay accrues daily.
        /// </summary>
        public static double PersonelBakiye(PersonelKarti personel, PersonelHareketList phlist, DateTime Tarih, bool BlokMaas)
        {
            if (personel == null) return 0;
            if (phlist == null) return 0;
            //devir haraketi bul
            int devirhareketindex = -1;
            for (int i = 0; i < phlist.Count; i++)
            {
                // Unlike the other helpers this takes the first start movement in list order, not
                // the last.
                if (phlist[i].IslemTipi == PersonelHareket.PersonelIslemTipi.Devir && devirhareketindex < 0) devirhareketindex = i;
                if (phlist[i].IslemTipi == PersonelHareket.PersonelIslemTipi.IseGiris && devirhareketindex < 0) devirhareketindex = i;
            }
            if (devirhareketindex < 0) return 0;
            //toplamlar
            double toplamborc = 0;
            double toplamalacak = 0;
            //baþlangýç ayarlarý
            double ucret = personel.Maas;
            double maasgunluk = 0;
            DateTime giris = phlist[devirhareketindex].Tarih;
            int blokgun = giris.Day;
            //donguvars
            DateTime dongu = giris;
            // Rows are not filtered by PersonelID, so phlist is expected to hold one person's
            // movements only.
            bool aktif = true;
            bool blokilk = true;
            double izinler = 0;
            //döngü bu tarihe kadar gidecek
            while (dongu.Date <= Tarih.Date)
            {
                //hareketleri tarihine göre filtrele
                foreach (PersonelHareket ph in phlist)
                {
                    // First pass sets state (salary, active flag, unpaid leave) before the day's
                    // pay is accrued, so a change on a date already affects that date.
                    if (ph.Tarih.Date == dongu.Date)
                    {
                        switch (ph.IslemTipi)
                        {
                            case PersonelHareket.PersonelIslemTipi.MaasDegisikligi:
                                ucret = ph.Tutar;
                                break;
                            case PersonelHareket.PersonelIslemTipi.IseGiris:
                                aktif = true;
                                break;
                            case PersonelHareket.PersonelIslemTipi.IstenCikis:
                                aktif = false;
                                break;
                            case PersonelHareket.PersonelIslemTipi.UcretsizIzin:
                                izinler += ph.GunSayisi;
                                break;
                        }//switch
                    }//if tarih esit
                }//foreach

                //maaþ gunluk
                if (personel.UcretTipi == "Aylık")
                {
                    // Daily rate is recomputed each day so a salary change or a month of different
                    // length takes effect at once.
                    if (personel.AySabitGun > 0)
                        maasgunluk = ucret / personel.AySabitGun;
                    else
                        maasgunluk = ucret / DateTime.DaysInMonth(dongu.Year, dongu.Month);
                }
                // With UcretMiktar zero a Haftalık or Günlük rate divides by zero and becomes
                // infinite or NaN, since these are doubles.
                if (personel.UcretTipi == "Haftalık") maasgunluk = ucret / (personel.UcretMiktar * 7);
                if (personel.UcretTipi == "Günlük") maasgunluk = ucret / (personel.UcretMiktar);

                //izin düþ
                if (izinler > 0 && izinler < 1)
                {
                    toplamborc += (maasgunluk * izinler);
                    izinler = 0;
                }

                // Pay accrues only on active days without unpaid leave left; whole-day leave
                // suppresses accrual one day at a time.
                if (aktif && izinler == 0)
                {
                    if (BlokMaas)
                    {
                        if (personel.UcretTipi == "Aylık")
                        {
                            // Monthly blocks roll over on the start's day of month, or the last day
                            // of a shorter month, once a month has passed since the block began.
                            if (dongu.Day == Math.Min(blokgun, DateTime.DaysInMonth(dongu.Year, dongu.Month)))
                            {
                                if (dongu.Date >= giris.Date.AddMonths(1)) giris = dongu;
                            }
                        }
                        if (personel.UcretTipi == "Haftalık")
                        {
                            if (dongu.Date >= giris.Date.AddDays(7 * personel.UcretMiktar)) giris = dongu;
                        }
                        if (personel.UcretTipi == "Günlük")
                        {
                            if (dongu.Date >= giris.Date.AddDays(personel.UcretMiktar)) giris = dongu;
                        }
                        // The very first eligible day credits nothing, so the starting day's block
                        // is not paid in advance.
                        if (blokilk)
                        {
                            blokilk = false;
                        }
                        else
                        {
                            if (giris.Date == dongu.Date) toplamalacak += ucret;
                        }
                    }
                    else
                    {
                        // Daily accrual for Aylık always uses the month length and ignores
                        // AySabitGun, unlike maasgunluk above.
                        if (personel.UcretTipi == "Aylık") toplamalacak += ucret / DateTime.DaysInMonth(dongu.Year, dongu.Month);
                        if (personel.UcretTipi == "Haftalık") toplamalacak += ucret / (personel.UcretMiktar * 7);
                        if (personel.UcretTipi == "Günlük") toplamalacak += ucret / (personel.UcretMiktar);
                    }
                }

                //hareketleri günlük olarak hesapla
                foreach (PersonelHareket ph in phlist)
                {
                    // Second pass books the day's money movements after accrual, so they see that
                    // day's rate and state.
                    if (ph.Tarih.Date == dongu.Date)
                    {
                        switch (ph.IslemTipi)
                        {
                            case PersonelHareket.PersonelIslemTipi.UcretliIzin:
                                break;
                            case PersonelHareket.PersonelIslemTipi.UcretsizIzin:
                                break;
                            case PersonelHareket.PersonelIslemTipi.Raporlu:
                                break;
                            case PersonelHareket.PersonelIslemTipi.IseGiris:
                                giris = dongu;
                                aktif = true;
                                break;
                            case PersonelHareket.PersonelIslemTipi.IstenCikis:
                                aktif = false;
                                break;
                            case PersonelHareket.PersonelIslemTipi.HesapKapama:
                                // HesapKapama zeroes both totals, so only later movements count.
                                toplamborc = 0;
                                toplamalacak = 0;
                                break;
                            case PersonelHareket.PersonelIslemTipi.Devir:
                                giris = dongu;
                                aktif = true;
                                // Devir sets, not adds, the opening balance: a positive amount
                                // becomes credit and a negative amount becomes debt.
                                if (ph.Tutar > 0) toplamalacak = ph.Tutar;
                                if (ph.Tutar < 0) toplamborc = ph.Tutar * -1;
                                break;
                            // Hakedis, Tahsilat and Odeme can be given in days, valued at the
                            // current daily rate, as well as in a fixed amount.
                            case PersonelHareket.PersonelIslemTipi.Hakedis:
                                toplamalacak += maasgunluk * ph.GunSayisi;
                                toplamalacak += ph.Tutar;
                                break;
                            case PersonelHareket.PersonelIslemTipi.Kesinti:
                                toplamborc += maasgunluk * ph.GunSayisi;
                                toplamborc += ph.Tutar;
                                break;
                            case PersonelHareket.PersonelIslemTipi.Avans:
                                toplamborc += maasgunluk * ph.GunSayisi;
                                toplamborc += ph.Tutar;
                                break;
                            case PersonelHareket.PersonelIslemTipi.Odeme:
                                toplamalacak -= maasgunluk * ph.GunSayisi;
                                toplamalacak -= ph.Tutar;
                                break;
                            case PersonelHareket.PersonelIslemTipi.Tahsilat:
                                toplamalacak += maasgunluk * ph.GunSayisi;
                                toplamalacak += ph.Tutar;
                                break;
                            case PersonelHareket.PersonelIslemTipi.CariFark:
                                // CariFark always adds its absolute value to debt, whatever its
                                // sign.
                                if (ph.Tutar > 0) toplamborc += ph.Tutar;
                                if (ph.Tutar < 0) toplamborc += ph.Tutar * -1;
                                break;
                        }//switch
                    }//if tarih esit
                }//foreach

                dongu = dongu.AddDays(1);

                //ücretsiz izinler biter
                if (izinler > 0) izinler--;
            }//while

            return (toplamalacak - toplamborc);
        }//fn PersonelBakiye

        /// <summary>
        /// True when the last Devir or IseGiris on or before Tarih comes after any IstenCikis,
        /// judged by list order among matching rows; zero ID or null list gives false.
        /// </summary>
        public static bool PersonelCalisiyor(long PersonelID, PersonelHareketList phlist, DateTime Tarih)
        {
            if (PersonelID == 0) return false;
            if (phlist == null) return false;
            bool sonuc = false;
            foreach (PersonelHareket ph in phlist)
            {
                if (ph.Tarih.Date <= Tarih.Date)
                {
                    if (ph.PersonelID == PersonelID)
                    {
                        switch (ph.IslemTipi)
                        {
                            case PersonelHareket.PersonelIslemTipi.Devir:
                            case PersonelHareket.PersonelIslemTipi.IseGiris:
                                sonuc = true;
                                break;
                            case PersonelHareket.PersonelIslemTipi.IstenCikis:
                                sonuc = false;
                                break;
                        }
                    }//if personel
                }
            }
            return sonuc;
        }//fn PersonelCalisiyor

    }//class PersonelEkstra

    /// <summary>
    /// Built-in Kayit objesi. PersonelHakedis tablosundaki alanlarý içeren objedir. Plugin kaynak üretilirken ekstra üye ve metodlar eklenmiþtir.
    /// </summary>
    public class PersonelHakedis
    {
        /// <summary>
        /// Fields keep their values when a loaded column is NULL, so they stay at the Init
        /// defaults.
        /// </summary>
        private long m_lngPersonelID;
        private string m_strKod;
        private string m_strIsim;
        private double m_dblTutar;

        /// <summary>
        /// Database tablosundaki PersonelID fieldi bu property ile eriþilebilir.
        /// </summary>
        public long PersonelID
        {
            get
            {
                return m_lngPersonelID;
            }
        }
        /// <summary>
        /// Database tablosundaki Kod fieldi bu property ile eriþilebilir.
        /// </summary>
        public string Kod
        {
            get
            {
                return m_strKod;
            }
        }
        /// <summary>
        /// Database tablosundaki Isim fieldi bu property ile eriþilebilir.
        /// </summary>
        public string Isim
        {
            get
            {
                return m_strIsim;
            }
            set
            {
                m_strIsim = value;
            }
        }
        /// <summary>
        /// Database tablosundaki Tutar fieldi bu property ile eriþilebilir.
        /// </summary>
        public double Tutar
        {
            get
            {
                return m_dblTutar;
            }
            set
            {
                m_dblTutar = value;
            }
        }

        /// <summary>
        /// Nesnenin ilk deðerlerini ayarlar.
        /// </summary>
        private void Init()
        {
            m_lngPersonelID = 0;
            m_strKod = "";
            m_strIsim = "";
            m_dblTutar = 0;
        }
        /// <summary>
        /// Standart PersonelHakedis objesi contructorýdýr. Yeni tablo PersonelHakedis oluþturmak için kullanýlabilir.
        /// </summary>
        public PersonelHakedis()
        {
            Init();
        }
        /// <summary>
        /// PersonelID alaný Kullanýcýdan alýnan deðerle atanýr. Anahtar alanlar PersonelID,Kod ise bu constructor kullanýlmamalýdýr.
        /// </summary>
        /// <param name="PersonelID">PersonelID alanýna atanacak deðer.</param>
        /// <param name="Kod">Kod alanýna atanacak deðer.</param>
        public PersonelHakedis(long PersonelID, string Kod)
        {
            Init();
            m_lngPersonelID = PersonelID;
            m_strKod = Kod;
        }
        /// <summary>
        /// PersonelHakedis tablosundaki PersonelID, Kod alanlarýna göre kaydý okur ve nesneyi bu bilgilerle doldurur.
        /// </summary>
        /// <param name="scn">Baðlantý bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        /// <param name="PersonelID">PersonelID alanýna göre okunacak.</param>
        /// <param name="Kod">Kod alanýna göre okunacak.</param>
        public PersonelHakedis(SqlConnection scn, SqlTransaction trn, long PersonelID, string Kod)
        {
            Init();
            m_lngPersonelID = PersonelID;
            m_strKod = Kod;
            // Builds the WHERE text by hand, doubling single quotes in Kod so it stays inside its
            // string literal.
            Load(scn, trn, "PersonelID=" + m_lngPersonelID.ToString() + " and Kod='" + m_strKod.Replace("'", "''") + "'");
        }
        /// <summary>
        /// PersonelHakedis tablosundaki SqlWhere koþuluna göre kaydý okur ve nesneyi bu bilgilerle doldurur.
        /// </summary>
        /// <param name="scn">Baðlantý bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        /// <param name="SqlWhere">PersonelHakedis tablosundan kaydýn okunmasý için verilen koþul.</param>
        /// <returns>Ýþlem sonucunda oluþan hata veya bilgi</returns>
        public ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            // Reads only the first matching row; extra matches are ignored. "Data.NotFound" is
            // still a success result.
            string resval = "";
            string sqlcommandstr = "select * from PersonelHakedis";
            // SqlWhere is appended as raw SQL text, so the caller must supply valid, escaped
            // conditions; an empty string reads the whole table.
            if (SqlWhere != "") sqlcommandstr += " where " + SqlWhere;
            sqlcommandstr += ";";
            SqlCommand scmd = new SqlCommand(sqlcommandstr, scn, trn);
            SqlDataReader sqldr;
            try
            {
                sqldr = scmd.ExecuteReader();
            }
            catch (SqlException se)
            {
                scmd.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", se);
            }
            if (sqldr.Read())
            {
                resval = "Data.Found";
                // Direct casts require the columns to be bigint and float; other column types
                // throw InvalidCastException, which is not caught here.
                if (sqldr["PersonelID"] != DBNull.Value) m_lngPersonelID = (long)sqldr["PersonelID"];
                if (sqldr["Kod"] != DBNull.Value) m_strKod = sqldr["Kod"].ToString();
                if (sqldr["Isim"] != DBNull.Value) m_strIsim = sqldr["Isim"].ToString();
                if (sqldr["Tutar"] != DBNull.Value) m_dblTutar = (double)sqldr["Tutar"];
            }
            else
            {
                resval = "Data.NotFound";
            }
            sqldr.Close();
            sqldr.Dispose();
            scmd.Dispose();
            return new ResultInfo(true, resval, null);
        }//fn Load
        /// <summary>
        /// Ana anahtarlara göre nesne ve PersonelHakedis tablosunu kontrol eder, kayýt varsa UPDATE yoksa INSERT iþlemini ana anahtarlar kullanarak yapar.
        /// </summary>
        /// <param name="scn">Baðlantý bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        /// <returns>Ýþlem sonucunda oluþan hata veya bilgi</returns>
        public ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            // Upsert keyed on PersonelID and Kod: a matching row is updated, otherwise a new row
            // is inserted.
            string resval = "";
            bool recexist = false;
            SqlCommand selectCommand = new SqlCommand("select * from PersonelHakedis where PersonelID=@PersonelID and Kod=@Kod", scn);
            selectCommand.Parameters.AddWithValue("@PersonelID", m_lngPersonelID);
            selectCommand.Parameters.AddWithValue("@Kod", m_strKod);
            SqlDataAdapter sqlda = new SqlDataAdapter(selectCommand);
            // SqlCommandBuilder generates the update and insert commands from the select, so the
            // table needs a primary key or unique column for the update to be built.
            SqlCommandBuilder sqlcb = new SqlCommandBuilder(sqlda);
            // Every generated command is bound to trn explicitly because the builder does not
            // carry the transaction over from the select.
            sqlda.SelectCommand.Transaction = trn;
            DataTable dt = new DataTable();
            DataRow dr;
            try
            {
                sqlda.Fill(dt);
            }
            catch (SqlException se)
            {
                dt.Dispose();
                sqlcb.Dispose();
                sqlda.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", se);
            }
            if (dt.Rows.Count > 0)
            {
                resval = "DB.SqlUpdate";
                recexist = true;
                sqlda.UpdateCommand = sqlcb.GetUpdateCommand();
                sqlda.UpdateCommand.Transaction = trn;
                dr = dt.Rows[0];
            }
            else
            {
                resval = "DB.SqlInsert";
                sqlda.InsertCommand = sqlcb.GetInsertCommand();
                sqlda.InsertCommand.Transaction = trn;
                dr = dt.NewRow();
            }

            //database fields set.
            dr["PersonelID"] = m_lngPersonelID;
            dr["Kod"] = m_strKod;
            dr["Isim"] = m_strIsim;
            dr["Tutar"] = m_dblTutar;

            // Only a new row is added; an existing row was already modified in place and Update
            // sends it as an update.
            if (recexist == false) dt.Rows.Add(dr);

            try
            {
                sqlda.Update(dt);
                dt.AcceptChanges();
            }
            catch (SqlException se)
            {
                dt.Dispose();
                sqlcb.Dispose();
                sqlda.Dispose();
                return new ResultInfo(false, resval, se);
            }

            dt.Dispose();
            sqlcb.Dispose();
            sqlda.Dispose();
            return new ResultInfo(true, resval, null);
        }//fn Save
        /// <summary>
        /// Nesne tarafýndan kullanýlýyorsa kullanan kayýt sayýsýný, kullanýlmýyorsa sýfýr döndürür.
        /// </summary>
        /// <param name="scn">Baðlantý bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        /// <returns>Ýþlem sonucunda oluþan hata veya bilgi</returns>
        public long InUse(SqlConnection scn, SqlTransaction trn)
        {
            // Always reports zero uses.
            return 0;
        }
        /// <summary>
        /// Nesne DBde ana anahtarlar kullanýlarak DELETE iþlemine tabi tutulur.
        /// </summary>
        /// <param name="scn">Baðlantý bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        /// <returns>Ýþlem sonucunda oluþan hata veya bilgi</returns>
        public ResultInfo Delete(SqlConnection scn, SqlTransaction trn)
        {
            int recaff = 0;
            SqlCommand deleteCommand = new SqlCommand("delete from PersonelHakedis where PersonelID=@PersonelID and Kod=@Kod", scn, trn);
            deleteCommand.Parameters.AddWithValue("@PersonelID", m_lngPersonelID);
            deleteCommand.Parameters.AddWithValue("@Kod", m_strKod);
            try
            {
                recaff = deleteCommand.ExecuteNonQuery();
            }
            catch (SqlException se)
            {
                deleteCommand.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", se);
            }
            deleteCommand.Dispose();
            // The result text is the number of deleted rows, so "0" is a success with nothing
            // removed.
            return new ResultInfo(true, recaff.ToString(), null);
        }//fn Delete
    }//class 
}
