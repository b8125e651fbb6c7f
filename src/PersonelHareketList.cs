using System;
using System.Collections.Generic;

namespace pumaPersonel
{
    /// <summary>
    /// PersonelHareket nesnelerinin generic koleksiyonudur; PersonelEkstra hesapları bu listeyi okur.
    /// </summary>
    public class PersonelHareketList : List<PersonelHareket>
    {
    }//class PersonelHareketList
}
