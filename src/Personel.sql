-- Personel modülünün SQL Server tabloları: PersonelHakedis, PersonelHareket ve SistemKilitKontrol'ün okuduğu SistemKilit.
CREATE TABLE PersonelHakedis (
    PersonelID bigint NOT NULL,
    Kod nvarchar(50) NOT NULL,
    Isim nvarchar(100) NULL,
    Tutar float NULL,
    PRIMARY KEY (PersonelID, Kod)
);
CREATE TABLE PersonelHareket (
    ID bigint IDENTITY(1,1),
    PersonelID bigint NOT NULL,
    Tarih datetime NOT NULL,
    SiraNo int NOT NULL,
    IslemTipi int NULL,
    GunSayisi float NULL,
    Tutar float NULL,
    Aciklama nvarchar(200) NULL,
    PRIMARY KEY (PersonelID, Tarih, SiraNo)
);
CREATE TABLE SistemKilit (
    KilitTarihi datetime NOT NULL
);
