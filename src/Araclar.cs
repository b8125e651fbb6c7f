using System;
using System.Data.SqlClient;

namespace pumaSistem
{
    /// <summary>
    /// Modüllerin ortak kullandığı sistem araçları.
    /// </summary>
    public class Araclar
    {
        /// <summary>
        /// Tarih, SistemKilit tablosundaki bir kilit tarihine (gün olarak) eşit veya ondan önceyse true döndürür.
        /// Kilit kaydı yoksa hiçbir tarih kilitli değildir; kilit okunamazsa true döner, böylece kontrol edilemeyen bir kilidin gerisine yazılmaz.
        /// </summary>
        /// <param name="scn">Bağlantı bilgisi</param>
        /// <param name="trn">Transaction bilgisi, transaction yoksa null verilmelidir.</param>
        /// <param name="Tarih">Kontrol edilecek tarih.</param>
        /// <returns>Tarih kilitli ise true</returns>
        public static bool SistemKilitKontrol(SqlConnection scn, SqlTransaction trn, DateTime Tarih)
        {
            object o = null;
            SqlCommand scmd = new SqlCommand("select count(*) from SistemKilit where KilitTarihi>=@Tarih", scn, trn);
            // Gün olarak karşılaştırılır: gece yarısına indirilen tarih, aynı gündeki her kilit saatinden küçük veya eşittir.
            scmd.Parameters.AddWithValue("@Tarih", Tarih.Date);
            try { o = scmd.ExecuteScalar(); }
            catch { scmd.Dispose(); return true; }
            scmd.Dispose();
            return Convert.ToInt64(o) > 0;
        }//fn SistemKilitKontrol
    }//class Araclar
}
