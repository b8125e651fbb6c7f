using System;

namespace pumaSistem
{
    /// <summary>
    /// Load, Save ve Delete işlemlerinin sonucunu taşıyan objedir: başarı durumu, bilgi metni ve oluşan hata.
    /// </summary>
    public class ResultInfo
    {
        private bool m_blnBasarili;
        private string m_strBilgi;
        private Exception m_objHata;

        /// <summary>
        /// İşlem başarıyla tamamlandıysa true.
        /// </summary>
        public bool Basarili
        {
            get
            {
                return m_blnBasarili;
            }
        }
        /// <summary>
        /// İşlemin bilgi metni: "Data.Found", "DB.SqlInsert", "SistemKilit", kayıt sayısı gibi.
        /// </summary>
        public string Bilgi
        {
            get
            {
                return m_strBilgi;
            }
        }
        /// <summary>
        /// İşlem sırasında yakalanan hata, hata yoksa null.
        /// </summary>
        public Exception Hata
        {
            get
            {
                return m_objHata;
            }
        }

        /// <summary>
        /// İşlem sonucunu verilen değerlerle oluşturur.
        /// </summary>
        /// <param name="Basarili">İşlem başarılı ise true.</param>
        /// <param name="Bilgi">İşlemin bilgi metni.</param>
        /// <param name="Hata">Yakalanan hata, yoksa null.</param>
        public ResultInfo(bool Basarili, string Bilgi, Exception Hata)
        {
            m_blnBasarili = Basarili;
            m_strBilgi = Bilgi;
            m_objHata = Hata;
        }
    }//class ResultInfo
}
