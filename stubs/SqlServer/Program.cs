// SQL Server stand-in: this is not SQL Server. It is a small TDS 7.4 server that speaks only the
// protocol subset System.Data.SqlClient uses for this project (prelogin, login, SQL batch,
// sp_executesql RPC, transaction requests) and runs every statement it receives on SQLite through
// Microsoft.Data.Sqlite; every result set, count and identity comes from SQLite.
// Start: dotnet run --project stubs/SqlServer -- PORT [DATABASE.db]   (listens on 127.0.0.1 only)
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Loopback üzerinde dinleyen SQL Server yerine geçen sunucu; her bağlantı için bir TdsBaglanti çalıştırır.
    /// </summary>
    public class TdsSunucu
    {
        private TcpListener m_objDinleyici;
        private string m_strDosya;

        /// <summary>
        /// Verilerin tutulduğu SQLite dosyası.
        /// </summary>
        public string Dosya
        {
            get
            {
                return m_strDosya;
            }
        }

        /// <summary>
        /// Sunucuyu verilen SQLite dosyası ile hazırlar; dosya null ise geçici yeni bir dosya kullanılır.
        /// </summary>
        /// <param name="Dosya">SQLite dosyası veya null.</param>
        public TdsSunucu(string Dosya)
        {
            m_strDosya = Dosya ?? Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + Guid.NewGuid().ToString("N") + ".db");
        }

        /// <summary>
        /// 127.0.0.1 üzerinde dinlemeye başlar ve dinlenen portu döndürür; 0 boş bir port seçer.
        /// </summary>
        /// <param name="Port">Dinlenecek port.</param>
        /// <returns>Dinlenen port</returns>
        public int Baslat(int Port)
        {
            m_objDinleyici = new TcpListener(IPAddress.Loopback, Port);
            m_objDinleyici.Start();
            new Thread(Dinle) { IsBackground = true }.Start();
            return ((IPEndPoint)m_objDinleyici.LocalEndpoint).Port;
        }//fn Baslat

        /// <summary>
        /// Dinlemeyi durdurur.
        /// </summary>
        public void Durdur()
        {
            m_objDinleyici.Stop();
        }//fn Durdur

        private void Dinle()
        {
            while (true)
            {
                TcpClient istemci;
                try { istemci = m_objDinleyici.AcceptTcpClient(); }
                catch (Exception) { return; }
                TdsBaglanti baglanti = new TdsBaglanti(istemci, m_strDosya);
                new Thread(baglanti.Calistir) { IsBackground = true }.Start();
            }
        }//fn Dinle

        /// <summary>
        /// Komut satırı: PORT [SQLite dosyası].
        /// </summary>
        public static void Main(string[] args)
        {
            TdsSunucu sunucu = new TdsSunucu(args.Length > 1 ? args[1] : null);
            int port = sunucu.Baslat(args.Length > 0 ? int.Parse(args[0]) : 1433);
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + port + " (SQLite file " + sunucu.Dosya + ")");
            Thread.Sleep(Timeout.Infinite);
        }//fn Main
    }//class TdsSunucu

    /// <summary>
    /// Bir istemci bağlantısı: TDS paketlerini okur, her ifadeyi kendi SQLite bağlantısında çalıştırır ve sonucu TDS belirteçleriyle döndürür.
    /// </summary>
    internal class TdsBaglanti
    {
        private static readonly byte[] m_bytHarmanlama = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly Regex m_rgxSetSecenek = new Regex(@"\GSET\s+(FMTONLY|NO_BROWSETABLE)\b", RegexOptions.IgnoreCase);

        private TcpClient m_objIstemci;
        private NetworkStream m_objAkis;
        private SqliteConnection m_objSqlite;
        private MemoryStream m_objCevap = new MemoryStream();
        private BinaryWriter m_objYazici;
        private bool m_blnFmtOnly;
        private bool m_blnBrowse;
        private long? m_lngKimlik;
        private long m_lngIslemNo;

        private enum Tip { Int8, Int4, Flt8, Tarih, Metin }

        private class Kolon
        {
            public string Ad;
            public string TemelAd;
            public int TabloNo;
            public Tip Tip;
            public int Uzunluk = 4000;
            public bool BosOlabilir = true;
            public bool Anahtar;
            public bool Kimlik;
        }

        public TdsBaglanti(TcpClient Istemci, string Dosya)
        {
            m_objIstemci = Istemci;
            m_objAkis = Istemci.GetStream();
            m_objYazici = new BinaryWriter(m_objCevap);
            // Not pooled, so a transaction left open is rolled back when its client goes away.
            m_objSqlite = new SqliteConnection("Data Source=" + Dosya + ";Pooling=False");
        }

        /// <summary>
        /// Bağlantı kapanana kadar istekleri okur ve cevaplar.
        /// </summary>
        public void Calistir()
        {
            try
            {
                m_objSqlite.Open();
                byte tip;
                byte[] veri;
                while ((veri = MesajOku(out tip)) != null)
                {
                    switch (tip)
                    {
                        case 0x12: OnGiris(); break;
                        case 0x10: Giris(); break;
                        case 0x01: Toplu(veri); break;
                        case 0x03: Rpc(veri); break;
                        case 0x0E: Islem(veri); break;
                        // An attention is answered at once with a DONE carrying the attention bit.
                        // A request is run to its end before the next message is read, so nothing
                        // is cancelled, whereas SQL Server stops the running batch.
                        case 0x06: Bitti(0xFD, 0x20, 0, 0); break;
                        default: return;
                    }
                    Gonder();
                }
            }
            catch (Exception) { }  // a broken or unsupported request ends only this connection
            finally
            {
                m_objSqlite.Dispose();
                m_objIstemci.Dispose();
            }
        }//fn Calistir

        private byte[] MesajOku(out byte Tip)
        {
            MemoryStream mesaj = new MemoryStream();
            byte[] baslik = new byte[8];
            Tip = 0;
            while (true)
            {
                if (!TamOku(baslik)) return null;
                Tip = baslik[0];
                byte[] parca = new byte[((baslik[2] << 8) | baslik[3]) - 8];
                if (!TamOku(parca)) return null;
                mesaj.Write(parca, 0, parca.Length);
                if ((baslik[1] & 0x01) != 0) return mesaj.ToArray();
            }
        }//fn MesajOku

        private bool TamOku(byte[] Tampon)
        {
            int okunan = 0;
            while (okunan < Tampon.Length)
            {
                int n = m_objAkis.Read(Tampon, okunan, Tampon.Length - okunan);
                if (n == 0) return false;
                okunan += n;
            }
            return true;
        }//fn TamOku

        /// <summary>
        /// Yazılan belirteçleri 4096 baytlık 0x04 (tabular result) paketleri olarak gönderir.
        /// </summary>
        private void Gonder()
        {
            byte[] veri = m_objCevap.ToArray();
            m_objCevap.SetLength(0);
            int konum = 0;
            byte paketNo = 1;
            do
            {
                int uzunluk = Math.Min(4096 - 8, veri.Length - konum);
                byte[] paket = new byte[uzunluk + 8];
                paket[0] = 0x04;
                paket[1] = (byte)(konum + uzunluk >= veri.Length ? 0x01 : 0x00);
                paket[2] = (byte)((uzunluk + 8) >> 8);
                paket[3] = (byte)(uzunluk + 8);
                paket[6] = paketNo++;
                Array.Copy(veri, konum, paket, 8, uzunluk);
                m_objAkis.Write(paket, 0, paket.Length);
                konum += uzunluk;
            } while (konum < veri.Length);
        }//fn Gonder

        private void OnGiris()
        {
            // VERSION 16.0, ENCRYPTION NOT_SUP, INSTOPT, THREADID (empty), MARS off.
            byte[][] secenekler = { new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int konum = secenekler.Length * 5 + 1;
            for (int i = 0; i < secenekler.Length; i++)
            {
                m_objYazici.Write((byte)i);
                m_objYazici.Write(BuyukSonlu(konum));
                m_objYazici.Write(BuyukSonlu(secenekler[i].Length));
                konum += secenekler[i].Length;
            }
            m_objYazici.Write((byte)0xFF);
            foreach (byte[] s in secenekler) m_objYazici.Write(s);
        }//fn OnGiris

        private static byte[] BuyukSonlu(int Deger)
        {
            return new byte[] { (byte)(Deger >> 8), (byte)Deger };
        }

        private void Giris()
        {
            // The LOGIN7 packet is never read, so any user, password and database are accepted and
            // every connection uses the same SQLite file. SQL Server, unlike this, authenticates
            // the login and opens the named database.
            Belirtec(0xE3, w => { w.Write((byte)7); w.Write((byte)5); w.Write(m_bytHarmanlama); w.Write((byte)0); });
            Belirtec(0xAD, w =>
            {
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                BVarchar(w, "SQL Server stand-in");
                w.Write(new byte[] { 16, 0, 0x03, 0xE8 });
            });
            Bitti(0xFD, 0, 0, 0);
        }//fn Giris

        private static int BasliklariAtla(byte[] Veri)
        {
            return BitConverter.ToInt32(Veri, 0);
        }

        private void Toplu(byte[] Veri)
        {
            int k = BasliklariAtla(Veri);
            bool basarili = Yurut(Encoding.Unicode.GetString(Veri, k, Veri.Length - k), null, false);
            Bitti(0xFD, (ushort)(basarili ? 0 : 0x02), 0, 0);
        }//fn Toplu

        /// <summary>
        /// sp_executesql çağrısı: @stmt, @params ve parametre değerleri. SET seçenekleri çağrı bitince eski haline döner.
        /// </summary>
        private void Rpc(byte[] Veri)
        {
            int k = BasliklariAtla(Veri);
            int adUzunluk = BitConverter.ToUInt16(Veri, k);
            // The procedure name or number is skipped without a check, so every RPC runs as
            // sp_executesql. The @params parameter is dropped in the call below, so declared
            // parameter types are not applied as SQL Server would apply them.
            k += 2 + (adUzunluk == 0xFFFF ? 2 : adUzunluk * 2) + 2;
            List<KeyValuePair<string, object>> parametreler = new List<KeyValuePair<string, object>>();
            while (k < Veri.Length && Veri[k] != 0xFF && Veri[k] != 0x80)
            {
                int adUz = Veri[k++];
                string ad = Encoding.Unicode.GetString(Veri, k, adUz * 2);
                k += adUz * 2 + 1;
                parametreler.Add(new KeyValuePair<string, object>(ad, DegerOku(Veri, ref k)));
            }
            bool fmtOnly = m_blnFmtOnly, browse = m_blnBrowse;
            bool basarili = Yurut((string)parametreler[0].Value, parametreler.GetRange(Math.Min(2, parametreler.Count), Math.Max(0, parametreler.Count - 2)), true);
            m_blnFmtOnly = fmtOnly;
            m_blnBrowse = browse;
            m_objYazici.Write((byte)0x79);
            m_objYazici.Write(0);
            Bitti(0xFE, (ushort)(basarili ? 0 : 0x02), 0xE0, 0);
        }//fn Rpc

        private static object DegerOku(byte[] v, ref int k)
        {
            byte tip = v[k++];
            // Only nullable int, bit, float and datetime and nvarchar parameters are read. Any
            // other type throws, which ends the whole connection in Calistir, where SQL Server
            // would accept the value.
            if (tip == 0x26 || tip == 0x68 || tip == 0x6D || tip == 0x6F)
            {
                k++;
                int uz = v[k++];
                k += uz;
                if (uz == 0) return DBNull.Value;
                int b = k - uz;
                if (tip == 0x6D) return BitConverter.ToDouble(v, b);
                if (tip == 0x6F) return TarihYaz(new SqlDateTime(BitConverter.ToInt32(v, b), BitConverter.ToInt32(v, b + 4)).Value);
                return uz == 1 ? v[b] : uz == 4 ? BitConverter.ToInt32(v, b) : BitConverter.ToInt64(v, b);
            }
            if (tip == 0xE7)
            {
                int maks = BitConverter.ToUInt16(v, k);
                k += 2 + 5;
                if (maks != 0xFFFF)
                {
                    int uz = BitConverter.ToUInt16(v, k);
                    k += 2;
                    if (uz == 0xFFFF) return DBNull.Value;
                    k += uz;
                    return Encoding.Unicode.GetString(v, k - uz, uz);
                }
                // PLP: total length, then chunks until a zero-length one.
                bool bos = BitConverter.ToUInt64(v, k) == ulong.MaxValue;
                k += 8;
                if (bos) return DBNull.Value;
                MemoryStream ms = new MemoryStream();
                int parca;
                while ((parca = BitConverter.ToInt32(v, k)) != 0)
                {
                    ms.Write(v, k + 4, parca);
                    k += 4 + parca;
                }
                k += 4;
                return Encoding.Unicode.GetString(ms.ToArray());
            }
            throw new NotSupportedException("parameter type 0x" + tip.ToString("X2"));
        }//fn DegerOku

        /// <summary>
        /// Transaction Manager isteği: 5 begin, 7 commit, 8 rollback.
        /// </summary>
        private void Islem(byte[] Veri)
        {
            int istek = BitConverter.ToUInt16(Veri, BasliklariAtla(Veri));
            byte[] tanim = BitConverter.GetBytes(istek == 5 ? ++m_lngIslemNo : m_lngIslemNo);
            try
            {
                // The transaction name and isolation level are ignored. A second begin fails in
                // SQLite, whereas SQL Server nests it and counts it in @@TRANCOUNT.
                SqliteCalistir(istek == 5 ? "BEGIN" : istek == 7 ? "COMMIT" : "ROLLBACK");
            }
            catch (SqliteException e)
            {
                HataYaz(e.Message);
                Bitti(0xFD, 0x02, 0, 0);
                return;
            }
            byte tur = (byte)(istek == 5 ? 8 : istek == 7 ? 9 : 10);
            Belirtec(0xE3, w =>
            {
                w.Write(tur);
                if (tur == 8) { w.Write((byte)8); w.Write(tanim); w.Write((byte)0); }
                else { w.Write((byte)0); w.Write((byte)8); w.Write(tanim); }
            });
            Bitti(0xFD, 0, 0, 0);
        }//fn Islem

        private int SqliteCalistir(string Sql, params SqliteParameter[] Parametreler)
        {
            using (SqliteCommand cmd = m_objSqlite.CreateCommand())
            {
                cmd.CommandText = Sql;
                cmd.Parameters.AddRange(Parametreler);
                return cmd.ExecuteNonQuery();
            }
        }//fn SqliteCalistir

        /// <summary>
        /// Bir isteğin ifadelerini sırayla çalıştırır; hata olursa ERROR yazar ve false döndürür.
        /// </summary>
        private bool Yurut(string Sql, List<KeyValuePair<string, object>> Parametreler, bool Prosedurde)
        {
            byte bitti = (byte)(Prosedurde ? 0xFF : 0xFD);
            // @@IDENTITY is replaced as text before any statement runs. In a batch whose INSERT
            // comes first, @@IDENTITY therefore still gives the value from an earlier request, or
            // NULL, unlike SQL Server, where it follows that INSERT.
            Sql = Regex.Replace(Sql, "@@IDENTITY", m_lngKimlik.HasValue ? m_lngKimlik.Value.ToString() : "NULL", RegexOptions.IgnoreCase);
            // A date-only literal compared with a datetime means midnight, as in SQL Server.
            Sql = Regex.Replace(Sql, @"'(\d{4}-\d\d-\d\d)'", "'$1 00:00:00'");
            foreach (string ifade in Bol(Sql))
            {
                // SET options other than FMTONLY and NO_BROWSETABLE are accepted and ignored,
                // while SQL Server applies them.
                Match set = Regex.Match(ifade, @"^SET\s+(\w+)\s+(ON|OFF)$", RegexOptions.IgnoreCase);
                if (set.Success)
                {
                    bool acik = set.Groups[2].Value.ToUpperInvariant() == "ON";
                    string secenek = set.Groups[1].Value.ToUpperInvariant();
                    if (secenek == "FMTONLY") m_blnFmtOnly = acik;
                    if (secenek == "NO_BROWSETABLE") m_blnBrowse = acik;
                    continue;
                }
                string ilk = Regex.Match(ifade, @"^\w+").Value.ToUpperInvariant();
                if (m_blnFmtOnly && ilk != "SELECT") continue;
                try
                {
                    using (SqliteCommand cmd = m_objSqlite.CreateCommand())
                    {
                        cmd.CommandText = ifade;
                        if (Parametreler != null)
                            foreach (KeyValuePair<string, object> p in Parametreler) cmd.Parameters.AddWithValue(p.Key, p.Value);
                        if (ilk == "SELECT")
                        {
                            SonucYaz(cmd, bitti);
                            continue;
                        }
                        int sayi = cmd.ExecuteNonQuery();
                        if (ilk == "INSERT") KimlikAta(ifade);
                        ushort komut = (ushort)(ilk == "INSERT" ? 0xC3 : ilk == "DELETE" ? 0xC4 : ilk == "UPDATE" ? 0xC5 : 0);
                        Bitti(bitti, (ushort)(komut == 0 ? 0x01 : 0x11), komut, komut == 0 ? 0 : sayi);
                    }
                }
                catch (Exception e)
                {
                    // The first failing statement ends the request without undoing earlier ones.
                    // The error goes out as number 50000, severity 16, with SQLite's message text
                    // instead of a SQL Server error number.
                    HataYaz(e.Message);
                    return false;
                }
            }
            return true;
        }//fn Yurut

        /// <summary>
        /// İfadeleri tırnak ve köşeli parantez dışındaki ';' ile, ayrıca SqlClient'ın noktalı virgülsüz eklediği SET FMTONLY/NO_BROWSETABLE önünden böler.
        /// </summary>
        private static List<string> Bol(string Sql)
        {
            List<string> liste = new List<string>();
            StringBuilder ifade = new StringBuilder();
            char kapanis = '\0';
            for (int i = 0; i < Sql.Length; i++)
            {
                char c = Sql[i];
                if (kapanis != '\0')
                {
                    if (c == kapanis) kapanis = '\0';
                    else if (kapanis == '\n') continue;
                }
                else if (c == '\'' || c == '"') kapanis = c;
                else if (c == '[') kapanis = ']';
                else if (c == '-' && i + 1 < Sql.Length && Sql[i + 1] == '-')
                {
                    // A line comment is left out, up to its end of line.
                    kapanis = '\n';
                    continue;
                }
                else if (c == ';' || (i > 0 && char.IsWhiteSpace(Sql[i - 1]) && m_rgxSetSecenek.IsMatch(Sql, i)))
                {
                    IfadeEkle(liste, ifade);
                    if (c == ';') continue;
                }
                ifade.Append(c);
            }
            IfadeEkle(liste, ifade);
            return liste;
        }//fn Bol

        private static void IfadeEkle(List<string> Liste, StringBuilder Ifade)
        {
            if (Ifade.ToString().Trim() != "") Liste.Add(Ifade.ToString().Trim());
            Ifade.Clear();
        }//fn IfadeEkle

        /// <summary>
        /// IDENTITY sütunu olan tabloya boş bırakılarak eklenen satıra sıradaki numarayı verir; @@IDENTITY bu numarayı döndürür.
        /// </summary>
        private void KimlikAta(string Ifade)
        {
            // IDENTITY is imitated after the insert as the column's maximum plus one, so seed and
            // increment are ignored. With rows 1, 2 and 3 and row 3 deleted, the next insert gets
            // 3 again where SQL Server gives 4. An explicit value is kept and leaves @@IDENTITY
            // unchanged, where SQL Server refuses it without IDENTITY_INSERT.
            Match m = Regex.Match(Ifade, @"^INSERT\s+INTO\s+(?:\[?\w+\]?\.)?\[?(\w+)\]?", RegexOptions.IgnoreCase);
            if (!m.Success) return;
            foreach (DataRow sutun in TabloBilgisi(m.Groups[1].Value).Values)
            {
                if (!sutun["type"].ToString().ToUpperInvariant().Contains("IDENTITY")) continue;
                string tablo = "[" + m.Groups[1].Value + "]", ad = "[" + sutun["name"] + "]";
                long yeni;
                using (SqliteCommand cmd = m_objSqlite.CreateCommand())
                {
                    cmd.CommandText = "SELECT ifnull(max(" + ad + "), 0) + 1 FROM " + tablo;
                    yeni = (long)cmd.ExecuteScalar();
                }
                if (SqliteCalistir("UPDATE " + tablo + " SET " + ad + " = $yeni WHERE rowid = last_insert_rowid() AND " + ad + " IS NULL", new SqliteParameter("$yeni", yeni)) == 1) m_lngKimlik = yeni;
            }
        }//fn KimlikAta

        private Dictionary<string, DataRow> TabloBilgisi(string Tablo)
        {
            Dictionary<string, DataRow> sutunlar = new Dictionary<string, DataRow>(StringComparer.OrdinalIgnoreCase);
            using (SqliteCommand cmd = m_objSqlite.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM pragma_table_info($tablo)";
                cmd.Parameters.AddWithValue("$tablo", Tablo);
                DataTable dt = new DataTable();
                using (SqliteDataReader dr = cmd.ExecuteReader()) dt.Load(dr);
                foreach (DataRow r in dt.Rows) sutunlar[r["name"].ToString()] = r;
            }
            return sutunlar;
        }//fn TabloBilgisi

        /// <summary>
        /// SELECT sonucunu COLMETADATA, (browse modunda TABNAME ve COLINFO), ROW ve DONE olarak yazar; FMTONLY açıkken satır göndermez.
        /// </summary>
        private void SonucYaz(SqliteCommand Komut, byte Bitis)
        {
            List<object[]> satirlar = new List<object[]>();
            List<string> tablolar = new List<string>();
            Kolon[] kolonlar;
            using (SqliteDataReader dr = Komut.ExecuteReader())
            {
                DataTable sema = dr.GetSchemaTable();
                kolonlar = new Kolon[dr.FieldCount];
                while (dr.Read())
                {
                    object[] satir = new object[dr.FieldCount];
                    dr.GetValues(satir);
                    satirlar.Add(satir);
                }
                for (int i = 0; i < kolonlar.Length; i++)
                {
                    Kolon k = kolonlar[i] = new Kolon { Ad = dr.GetName(i) };
                    object tablo = sema.Rows[i]["BaseTableName"];
                    string tip = null;
                    if (tablo is string && (string)tablo != "")
                    {
                        if (!tablolar.Contains((string)tablo)) tablolar.Add((string)tablo);
                        k.TabloNo = tablolar.IndexOf((string)tablo) + 1;
                        k.TemelAd = sema.Rows[i]["BaseColumnName"].ToString();
                        DataRow sutun = TabloBilgisi((string)tablo)[k.TemelAd];
                        tip = sutun["type"].ToString().ToLowerInvariant();
                        k.Kimlik = tip.Contains("identity");
                        k.BosOlabilir = Convert.ToInt64(sutun["notnull"]) == 0 && !k.Kimlik;
                        k.Anahtar = Convert.ToInt64(sutun["pk"]) > 0;
                    }
                    object ornek = satirlar.Find(s => s[i] != DBNull.Value)?[i];
                    if (tip == null) tip = ornek is double ? "float" : ornek is string ? "nvarchar" : "bigint";
                    // Only bigint, int, float, real and datetime columns keep their types; any
                    // other declared type, such as decimal or bit, reaches the client as nvarchar
                    // text. A column without a base table is typed from its first non-null value,
                    // or bigint if all its values are null.
                    k.Tip = tip.StartsWith("bigint") ? Tip.Int8 : tip.StartsWith("int") ? Tip.Int4 : tip.StartsWith("float") || tip.StartsWith("real") ? Tip.Flt8
                        : tip.StartsWith("datetime") ? Tip.Tarih : Tip.Metin;
                    Match uz = Regex.Match(tip, @"\((\d+)\)");
                    // A declared type with no numeric length, such as nvarchar(max) or text, is
                    // described as nvarchar(4000).
                    if (uz.Success) k.Uzunluk = int.Parse(uz.Groups[1].Value);
                }
            }
            KolonBilgisiYaz(kolonlar, tablolar);
            if (m_blnFmtOnly) satirlar.Clear();
            foreach (object[] satir in satirlar)
            {
                m_objYazici.Write((byte)0xD1);
                for (int i = 0; i < kolonlar.Length; i++) DegerYaz(kolonlar[i], satir[i]);
            }
            Bitti(Bitis, 0x11, 0xC1, satirlar.Count);
        }//fn SonucYaz

        private void KolonBilgisiYaz(Kolon[] Kolonlar, List<string> Tablolar)
        {
            m_objYazici.Write((byte)0x81);
            m_objYazici.Write((ushort)Kolonlar.Length);
            foreach (Kolon k in Kolonlar)
            {
                m_objYazici.Write(0u);
                // Nullable, updatability "unknown" (so not read-only), identity.
                m_objYazici.Write((byte)((k.BosOlabilir ? 0x01 : 0) | 0x08 | (k.Kimlik ? 0x10 : 0)));
                m_objYazici.Write((byte)0);
                switch (k.Tip)
                {
                    case Tip.Int8: TipYaz(k.BosOlabilir, 0x7F, 0x26, 8); break;
                    case Tip.Int4: TipYaz(k.BosOlabilir, 0x38, 0x26, 4); break;
                    case Tip.Flt8: TipYaz(k.BosOlabilir, 0x3E, 0x6D, 8); break;
                    case Tip.Tarih: TipYaz(k.BosOlabilir, 0x3D, 0x6F, 8); break;
                    default:
                        m_objYazici.Write((byte)0xE7);
                        m_objYazici.Write((ushort)(k.Uzunluk * 2));
                        m_objYazici.Write(m_bytHarmanlama);
                        break;
                }
                BVarchar(m_objYazici, k.Ad);
            }
            if (!m_blnBrowse) return;
            Belirtec(0xA4, w =>
            {
                foreach (string t in Tablolar)
                {
                    w.Write((byte)1);
                    w.Write((ushort)t.Length);
                    w.Write(Encoding.Unicode.GetBytes(t));
                }
            });
            Belirtec(0xA5, w =>
            {
                for (int i = 0; i < Kolonlar.Length; i++)
                {
                    Kolon k = Kolonlar[i];
                    bool farkli = k.TemelAd != null && k.TemelAd != k.Ad;
                    w.Write((byte)(i + 1));
                    w.Write((byte)k.TabloNo);
                    w.Write((byte)((k.TabloNo == 0 ? 0x04 : 0) | (k.Anahtar ? 0x08 : 0) | (farkli ? 0x20 : 0)));
                    if (farkli) BVarchar(w, k.TemelAd);
                }
            });
        }//fn KolonBilgisiYaz

        private void TipYaz(bool BosOlabilir, byte Sabit, byte Degisken, byte Uzunluk)
        {
            m_objYazici.Write(BosOlabilir ? Degisken : Sabit);
            if (BosOlabilir) m_objYazici.Write(Uzunluk);
        }//fn TipYaz

        private void DegerYaz(Kolon K, object Deger)
        {
            bool bos = Deger == DBNull.Value;
            if (K.Tip == Tip.Metin)
            {
                byte[] metin = bos ? null : Encoding.Unicode.GetBytes(Convert.ToString(Deger, CultureInfo.InvariantCulture));
                m_objYazici.Write((ushort)(bos ? 0xFFFF : metin.Length));
                if (!bos) m_objYazici.Write(metin);
                return;
            }
            byte[] b = null;
            if (!bos && K.Tip == Tip.Int8) b = BitConverter.GetBytes(Convert.ToInt64(Deger));
            if (!bos && K.Tip == Tip.Int4) b = BitConverter.GetBytes(Convert.ToInt32(Deger));
            if (!bos && K.Tip == Tip.Flt8) b = BitConverter.GetBytes(Convert.ToDouble(Deger));
            if (!bos && K.Tip == Tip.Tarih)
            {
                SqlDateTime t = new SqlDateTime(DateTime.Parse(Deger.ToString(), CultureInfo.InvariantCulture));
                b = new byte[8];
                BitConverter.GetBytes(t.DayTicks).CopyTo(b, 0);
                BitConverter.GetBytes(t.TimeTicks).CopyTo(b, 4);
            }
            if (K.BosOlabilir) m_objYazici.Write((byte)(bos ? 0 : b.Length));
            if (!bos) m_objYazici.Write(b);
        }//fn DegerYaz

        /// <summary>
        /// datetime değerlerinin tek metin biçimi: yyyy-MM-dd HH:mm:ss, milisaniye varsa .fff ile.
        /// </summary>
        private static string TarihYaz(DateTime Tarih)
        {
            return Tarih.ToString(Tarih.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }//fn TarihYaz

        private void HataYaz(string Mesaj)
        {
            Belirtec(0xAA, w =>
            {
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)Mesaj.Length);
                w.Write(Encoding.Unicode.GetBytes(Mesaj));
                BVarchar(w, "SQL Server stand-in");
                BVarchar(w, "");
                w.Write(1);
            });
        }//fn HataYaz

        private void Bitti(byte Belirtec, ushort Durum, ushort Komut, long Sayi)
        {
            m_objYazici.Write(Belirtec);
            m_objYazici.Write(Durum);
            m_objYazici.Write(Komut);
            m_objYazici.Write(Sayi);
        }//fn Bitti

        /// <summary>
        /// USHORT uzunluklu bir belirteç yazar.
        /// </summary>
        private void Belirtec(byte Tur, Action<BinaryWriter> Icerik)
        {
            MemoryStream ms = new MemoryStream();
            Icerik(new BinaryWriter(ms));
            m_objYazici.Write(Tur);
            m_objYazici.Write((ushort)ms.Length);
            m_objYazici.Write(ms.ToArray());
        }//fn Belirtec

        private static void BVarchar(BinaryWriter w, string Metin)
        {
            w.Write((byte)Metin.Length);
            w.Write(Encoding.Unicode.GetBytes(Metin));
        }//fn BVarchar
    }//class TdsBaglanti
}
