using System;

namespace pumaPersonel
{
    /// <summary>
    /// Personelin ücret bilgilerini taşıyan kart objesidir; PersonelEkstra hesapları bu bilgileri okur.
    /// </summary>
    public class PersonelKarti
    {
        private long m_lngCariID;
        private int m_intMaasOdeme;
        private string m_strUcretTipi;
        private double m_dblMaas;
        private int m_intUcretMiktar;
        private int m_intAySabitGun;

        /// <summary>
        /// Personelin cari numarası; hareketlerdeki PersonelID ile eşleşir.
        /// </summary>
        public long CariID
        {
            get
            {
                return m_lngCariID;
            }
        }
        /// <summary>
        /// Maaşın ödendiği ayın günü; 0 ise maaş tarihi giriş hareketinden ilerletilir.
        /// </summary>
        public int MaasOdeme
        {
            get
            {
                return m_intMaasOdeme;
            }
            set
            {
                m_intMaasOdeme = value;
            }
        }
        /// <summary>
        /// Ücret tipi: "Aylık", "Haftalık" veya "Günlük".
        /// </summary>
        public string UcretTipi
        {
            get
            {
                return m_strUcretTipi;
            }
            set
            {
                m_strUcretTipi = value;
            }
        }
        /// <summary>
        /// Bir ödeme dönemi için ücret tutarı.
        /// </summary>
        public double Maas
        {
            get
            {
                return m_dblMaas;
            }
            set
            {
                m_dblMaas = value;
            }
        }
        /// <summary>
        /// Bir ödeme döneminin kaç hafta (Haftalık) veya kaç gün (Günlük) sürdüğü.
        /// </summary>
        public int UcretMiktar
        {
            get
            {
                return m_intUcretMiktar;
            }
            set
            {
                m_intUcretMiktar = value;
            }
        }
        /// <summary>
        /// Aylık ücrette ayın sabit gün sayısı; 0 ise takvim ayının gün sayısı kullanılır.
        /// </summary>
        public int AySabitGun
        {
            get
            {
                return m_intAySabitGun;
            }
            set
            {
                m_intAySabitGun = value;
            }
        }

        /// <summary>
        /// Nesnenin ilk değerlerini ayarlar.
        /// </summary>
        private void Init()
        {
            m_lngCariID = 0;
            m_intMaasOdeme = 0;
            m_strUcretTipi = "";
            m_dblMaas = 0;
            m_intUcretMiktar = 0;
            m_intAySabitGun = 0;
        }
        /// <summary>
        /// CariID alanı kullanıcıdan alınan değerle atanır.
        /// </summary>
        /// <param name="CariID">CariID alanına atanacak değer.</param>
        public PersonelKarti(long CariID)
        {
            Init();
            m_lngCariID = CariID;
        }
    }//class PersonelKarti
}
