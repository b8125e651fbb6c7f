using System;
using System.Data; 
using System.Data.SqlClient; 
using System.Collections.Generic;
using pumaSistem;

namespace pumaPersonel
{
    /// <summary>
    /// Standart olarak alanlara eriþmek için generic koleksiyon kullanýlmýþtýr.
    /// </summary>
    public class PersonelHakedisList : List<PersonelHakedis>
    {
        /// <summary>
        /// Koleksiyonu temizler, yeni kayýtlar için beklemeye alýr.
        /// </summary>
        public void Init()
        {
            // Empties the list before a reload.
            this.Clear();
        }
        /// <summary>
        /// PersonelHakedis tablosundaki SqlWhere koþuluna ve SqlOrder koþuluna göre tüm kayýtlarý okur ve nesneleri bu bilgilerle doldurur.
        /// </summary>
        /// <param name="scn">Baðlantý bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        /// <param name="SqlWhere">PersonelHakedis tablosundan kayýdýn okunmasý için verilen koþul.</param>
        /// <param name="SqlOrder">PersonelHakedis tablosundan kayýdýn okunmasý için verilen order koþulu.</param>
        /// <returns>Ýþlem sonucunda oluþan hata veya bilgi</returns>
        public ResultInfo Load(SqlConnection scn, SqlTransaction trn, string SqlWhere, string SqlOrder)
        {
            // Cleared first, so a failed load leaves the list empty rather than holding stale
            // rows.
            this.Init();
            string sqlselectstr = "select * from PersonelHakedis";
            if (SqlWhere != "") sqlselectstr += " where " + SqlWhere;
            // SqlWhere and SqlOrder are raw SQL fragments; empty strings leave the clause out.
            if (SqlOrder != "") sqlselectstr += " order by " + SqlOrder;
            sqlselectstr += ";";

            DataTable dt = new DataTable();

            SqlDataAdapter sqlda = new SqlDataAdapter(sqlselectstr, scn);
            sqlda.SelectCommand.Transaction = trn;
            try { sqlda.Fill(dt); }
            catch (SqlException se)
            {
                dt.Dispose(); sqlda.Dispose();
                return new ResultInfo(false, "DB.SqlSelect", se);
            }
            sqlda.Dispose();

            string resval = dt.Rows.Count.ToString();

            foreach (DataRow dr in dt.Rows)
            {
                // PersonelID and Kod are cast without a NULL check, so a NULL in either key column
                // throws.
                PersonelHakedis obj = new PersonelHakedis((long)dr["PersonelID"],(string)dr["Kod"]);
                if (dr["Isim"] != DBNull.Value) obj.Isim = (string)dr["Isim"];
                if (dr["Tutar"] != DBNull.Value) obj.Tutar = (double)dr["Tutar"];

                this.Add(obj);
            }

            dt.Dispose();
            return new ResultInfo(true, resval, null);
        }
        /// <summary>
        /// PersonelID, Kod bilgisine göre aranýlan nesnenin koleksiyondaki index deðerini döndürür.
        /// </summary>
        /// <param name="PersonelID">PersonelID alanýna göre arama yapýlacak.</param>
        /// <param name="Kod">Kod alanýna göre arama yapýlacak.</param>
        /// <returns>Nesnenin indeks deðeri</returns>
        public int IndexOf(long PersonelID, string Kod)
        {
            // Linear search by both keys; returns the first match, or -1.
            bool pkok = true;
            foreach (PersonelHakedis item in this)
            {
                pkok = true;
                if (item.PersonelID != PersonelID) pkok = false;

                if (item.Kod != Kod) pkok = false;

                // The second IndexOf finds the item by reference, scanning from the start again.
                if (pkok == true) { return this.IndexOf(item); }
            }
            return -1;
        }
        /// <summary>
        /// PersonelID, Kod bilgisine göre aranýlan nesneyi döndürür.
        /// </summary>
        /// <param name="PersonelID">PersonelID alanýna göre arama yapýlacak.</param>
        /// <param name="Kod">Kod alanýna göre arama yapýlacak.</param>
        /// <returns>Aranýlan nesne</returns>
        public virtual PersonelHakedis this[long PersonelID, string Kod]
        {
            get
            {
                int i = this.IndexOf(PersonelID, Kod);
                // Null when no item has both keys.
                return i < 0 ? null : this[i];
            }
        }
    }
}
