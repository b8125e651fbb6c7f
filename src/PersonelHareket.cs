using System;
using System.Data;
using System.Data.SqlClient;
using pumaSistem;
 
namespace pumaPersonel
{
    /// <summary>
    /// Built-in Kayit objesi. PersonelHareket tablosundaki alanlarý içeren objedir. Plugin kaynak üretilirken ekstra üye ve metodlar eklenmiþtir.
    /// </summary>
    public class PersonelHareket 
    {
        /// <summary>
        /// IslemTipi alanýndaki olasý durumlar.
        /// </summary>
        public enum PersonelIslemTipi
        {
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            IseGiris = 110,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            IstenCikis = 120,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            MaasDegisikligi = 130,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            HesapKapama = 140,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            Devir = 150,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            CariFark = 160,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            UcretliIzin = 210,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            UcretsizIzin = 220,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            Raporlu = 230,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            Hakedis = 310,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            Kesinti = 320,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            Avans = 330,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            Odeme = 340,
            /// <summary>
            /// nesnenin IslemTipi property deðerinin alabileceði deðerlerden biri
            /// </summary>
            Tahsilat = 350
        }

        /// <summary>
        /// The row is identified by PersonelID, Tarih and SiraNo; ID is an identity value filled in
        /// after an insert.
        /// </summary>
        private long m_lngID;
        private long m_lngPersonelID;
        private DateTime m_dtmTarih;
        private int m_intSiraNo;
        private PersonelIslemTipi m_objIslemTipi;
        private double m_dblGunSayisi;
        private double m_dblTutar;
        private string m_strAciklama;

        /// <summary>
        /// Database tablosundaki ID fieldi bu property ile eriþilebilir.
        /// </summary>
        public long ID
        {
            get
            {
                return m_lngID;
            }
        }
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
        /// Database tablosundaki Tarih fieldi bu property ile eriþilebilir.
        /// </summary>
        public DateTime Tarih
        {
            get
            {
                return m_dtmTarih;
            }
        }
        /// <summary>
        /// Database tablosundaki SiraNo fieldi bu property ile eriþilebilir.
        /// </summary>
        public int SiraNo
        {
            get
            {
                return m_intSiraNo;
            }
        }
        /// <summary>
        /// Database tablosundaki IslemTipi fieldi bu property ile eriþilebilir.
        /// </summary>
        public PersonelIslemTipi IslemTipi
        {
            get
            {
                return m_objIslemTipi;
            }
            set
            {
                m_objIslemTipi = value;
            }
        }
        /// <summary>
        /// Database tablosundaki GunSayisi fieldi bu property ile eriþilebilir.
        /// </summary>
        public double GunSayisi
        {
            get
            {
                return m_dblGunSayisi;
            }
            set
            {
                m_dblGunSayisi = value;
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
        /// Database tablosundaki Aciklama fieldi bu property ile eriþilebilir.
        /// </summary>
        public string Aciklama
        {
            get
            {
                return m_strAciklama;
            }
            set
            {
                m_strAciklama = value;
            }
        }

        /// <summary>
        /// Nesnenin ilk deðerlerini ayarlar.
        /// </summary>
        private void Init()
        {
            m_lngID = 0;
            m_lngPersonelID = 0;
            // A new movement is dated now, including the time of day, unless a key constructor
            // overrides it.
            m_dtmTarih = DateTime.Now;
            m_intSiraNo = 0;
            m_objIslemTipi = 0;
            m_dblGunSayisi = 0;
            m_dblTutar = 0;
            m_strAciklama = "";
        }
        /// <summary>
        /// Standart PersonelHareket objesi contructorýdýr. Yeni tablo PersonelHareket oluþturmak için kullanýlabilir.
        /// </summary>
        public PersonelHareket()
        {
            Init();
        }
        /// <summary>
        /// ID alaný Kullanýcýdan alýnan deðerle atanýr. Anahtar alanlar ID ise bu constructor kullanýlmamalýdýr.
        /// </summary>
        /// <param name="ID">ID alanýna atanacak deðer.</param>
        public PersonelHareket(long ID,long PersonelID,DateTime Tarih,int SiraNo)
        {
            Init();
            m_lngID = ID;
            m_lngPersonelID = PersonelID;
            m_dtmTarih = Tarih;
            m_intSiraNo = SiraNo;
        }
        /// <summary>
        /// PersonelHareket tablosundaki SqlWhere koþuluna göre kaydý okur ve nesneyi bu bilgilerle doldurur.
        /// </summary>
        /// <param name="scn">Baðlantý bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        public PersonelHareket(SqlConnection scn, SqlTransaction trn,long PersonelID, DateTime Tarih, int SiraNo)
        {
            Init();
            m_lngPersonelID = PersonelID;
            m_dtmTarih = Tarih;
            m_intSiraNo = SiraNo;
            // Tarih is matched to the second in this text form, so the stored time must match
            // exactly.
            Load(scn,trn,"PersonelID=" + m_lngPersonelID.ToString() + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd HH:mm:ss") + "' and SiraNo=" + m_intSiraNo.ToString());
        }
        /// <summary>
        /// PersonelHareket tablosundaki SqlWhere koþuluna göre kaydý okur ve nesneyi bu bilgilerle doldurur.
        /// </summary>
        /// <param name="scn">Baðlantý bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        /// <param name="SqlWhere">PersonelHareket tablosundan kaydýn okunmasý için verilen koþul.</param>
        /// <returns>Ýþlem sonucunda oluþan hata veya bilgi</returns>
        public ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere)
        {
            string resval = "";
            string sqlcommandstr = "select * from PersonelHareket";
            if (SqlWhere != "") sqlcommandstr += " where " + SqlWhere;
            sqlcommandstr += ";";
            SqlCommand scmd = new SqlCommand(sqlcommandstr, scn, trn);
            SqlDataReader sqldr;
            try { sqldr = scmd.ExecuteReader(); }
            catch (SqlException se)
            {
                scmd.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", se);
            }
            if (sqldr.Read())
            {
                resval = "Data.Found";
                if (sqldr["ID"] != DBNull.Value) m_lngID = (long)sqldr["ID"];
                if (sqldr["PersonelID"] != DBNull.Value) m_lngPersonelID = (long)sqldr["PersonelID"];
                if (sqldr["Tarih"] != DBNull.Value) m_dtmTarih = (DateTime)sqldr["Tarih"];
                if (sqldr["SiraNo"] != DBNull.Value) m_intSiraNo = (Int32)sqldr["SiraNo"];
                // IslemTipi is cast from the column value straight to the enum, so a number
                // outside the listed members is kept as is.
                if (sqldr["IslemTipi"] != DBNull.Value) m_objIslemTipi = (PersonelIslemTipi)sqldr["IslemTipi"];
                if (sqldr["GunSayisi"] != DBNull.Value) m_dblGunSayisi = (double)sqldr["GunSayisi"];
                if (sqldr["Tutar"] != DBNull.Value) m_dblTutar = (double)sqldr["Tutar"];
                if (sqldr["Aciklama"] != DBNull.Value) m_strAciklama = sqldr["Aciklama"].ToString();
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
        /// Ana anahtarlara göre nesne ve PersonelHareket tablosunu kontrol eder, kayýt varsa UPDATE yoksa INSERT iþlemini ana anahtarlar kullanarak yapar.
        /// </summary>
        /// <param name="scn">Baðlantý bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        /// <returns>Ýþlem sonucunda oluþan hata veya bilgi</returns>
        public ResultInfo Save(SqlConnection scn, SqlTransaction trn)
        {
            // A negative SiraNo asks Save to allocate the next free number for this person and
            // Tarih.
            if (m_intSiraNo < 0)
            {
                m_intSiraNo = SiraNoBul(scn, trn);
                if (m_intSiraNo < 0) return new ResultInfo(false, "SiraNo", null);
            }
            // Dates covered by the system lock cannot be saved.
            if (pumaSistem.Araclar.SistemKilitKontrol(scn, trn, m_dtmTarih)) return new ResultInfo(false, "SistemKilit", null);

            string resval = "";
            bool recexist = false;
            SqlDataAdapter sqlda = new SqlDataAdapter("select * from PersonelHareket where PersonelID=" + m_lngPersonelID.ToString() + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd HH:mm:ss") + "' and SiraNo=" + m_intSiraNo.ToString(), scn);
            SqlCommandBuilder sqlcb = new SqlCommandBuilder(sqlda);
            sqlda.SelectCommand.Transaction = trn;
            DataTable dt = new DataTable();
            DataRow dr;
            try { sqlda.Fill(dt); }
            catch (SqlException se)
            {
                dt.Dispose(); sqlcb.Dispose(); sqlda.Dispose();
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
            dr["ID"] = m_lngID;
            dr["PersonelID"] = m_lngPersonelID;
            // Stored to the whole second, as the key text forms match it; a Tarih taken from
            // DateTime.Now would otherwise keep milliseconds that no later match finds.
            dr["Tarih"] = m_dtmTarih.AddTicks(-(m_dtmTarih.Ticks % TimeSpan.TicksPerSecond));
            dr["SiraNo"] = m_intSiraNo;
            // The enum is stored as its underlying number, such as 110 for IseGiris.
            dr["IslemTipi"] = m_objIslemTipi;
            dr["GunSayisi"] = m_dblGunSayisi;
            dr["Tutar"] = m_dblTutar;
            dr["Aciklama"] = m_strAciklama;

            if (recexist == false) dt.Rows.Add(dr);

            try
            {
                sqlda.Update(dt);
                dt.AcceptChanges();
            }
            catch (SqlException se)
            {
                dt.Dispose(); sqlcb.Dispose(); sqlda.Dispose();
                return new ResultInfo(false, resval, se);
            }

            dt.Dispose(); sqlcb.Dispose(); sqlda.Dispose();
            //baþarýyla kaydedildi yeni ID atanmýþ varsa
            //bunu Identitymi olarak iþaretleyilmiþ alana ata
            object objid = null;
            SqlCommand maxid = new SqlCommand();
            maxid.Connection = scn; maxid.Transaction = trn;
            maxid.CommandType = CommandType.Text;
            // Only a new record with ID zero fetches the identity; @@IDENTITY returns the last
            // identity made on this connection in any scope, so a trigger insert could change it.
            if (m_lngID == 0)
            {
                maxid.CommandText = "select @@IDENTITY";
                try { objid = maxid.ExecuteScalar(); }
                catch (SqlException se)
                {
                    maxid.Dispose();
                    return new ResultInfo(false, "0 ID", se);
                }
            }
            if (objid != null && objid != DBNull.Value) m_lngID = Convert.ToInt64(objid);
            //eðer hala bununla ayný olmuþsa gerçekten hata
            if (m_lngID == 0)
            {
                maxid.Dispose();
                return new ResultInfo(false, "0 ID", null);
            }

            maxid.Dispose();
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
            // Locked dates cannot be deleted either.
            if (pumaSistem.Araclar.SistemKilitKontrol(scn, trn, m_dtmTarih)) return new ResultInfo(false, "SistemKilit", null);

            int recaff = 0;
            SqlCommand deleteCommand = new SqlCommand("delete from PersonelHareket where PersonelID=" + m_lngPersonelID.ToString() + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd HH:mm:ss") + "' and SiraNo=" + m_intSiraNo.ToString(), scn, trn);
            try { recaff = deleteCommand.ExecuteNonQuery(); }
            catch (SqlException se)
            {
                deleteCommand.Dispose();
                return new ResultInfo(false, "DB.SqlDelete", se);
            }
            if (recaff > 0)
            {
                // After a delete, later SiraNo values for the same person and Tarih move down by
                // one to close the gap, matched by date and time as the delete was.
                string updatecommandstr = "update PersonelHareket set SiraNo=SiraNo-1 where PersonelID=" + m_lngPersonelID.ToString() + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd HH:mm:ss") + "' and SiraNo>" + m_intSiraNo.ToString() + ";";
                deleteCommand.CommandText = updatecommandstr;
                try { deleteCommand.ExecuteNonQuery(); }
                catch (SqlException se)
                {
                    deleteCommand.Dispose();
                    return new ResultInfo(false, "DB.SqlDelete", se);
                }
            }
            deleteCommand.Dispose();
            return new ResultInfo(true, recaff.ToString(), null);
        }//fn Delete
        /// <summary>
        /// Bu tablo ana anahtardan birtanesi SiraNo olduðu için belirli bir tarih aralýðýndaki boþ alaný bulmaya yarayan metoddur.
        /// </summary>
        /// <param name="scn">Baðlantý bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        /// <returns>Ýþlem sonucunda oluþan hata veya bilgi</returns>
        public int SiraNoBul(SqlConnection scn, SqlTransaction trn)
        {
            // Returns the maximum SiraNo plus one for this person and exact Tarih, 0 when none
            // exist, and -1 on any error.
            int sonuc = -1;
            object o = null;
            SqlCommand scmd = new SqlCommand("select max(SiraNo) from PersonelHareket where PersonelID=" + m_lngPersonelID.ToString() + " and Tarih='" + m_dtmTarih.ToString("yyyy-MM-dd HH:mm:ss") + "'", scn, trn);
            try { o = scmd.ExecuteScalar(); }
            catch { scmd.Dispose(); return -1; }
            scmd.Dispose();
            if (o != null && o != DBNull.Value) sonuc = Convert.ToInt32(o) + 1;
            if (sonuc < 0) sonuc = 0;
            return sonuc;
        }//fn SiraNoBul
    }//class 
}
