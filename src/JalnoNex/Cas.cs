using System;

namespace JalnoNex
{
    /// <summary>
    /// Keeps one date and time plus a public-holiday flag that is set from outside and only read
    /// here.
    /// </summary>
    public class Cas
    {
        public DateTime cas;
        public bool jeStatniSvatekCR = false;
        public Cas()
        {
            // The parameterless DateTime is the minimum value, midnight of year 1, until an update
            // method runs.
            cas = new DateTime();
        }
        /// <summary>
        /// Aktualizuje datum a čas
        /// </summary>
        /// <param name="dataCasu">index:
        /// <para>0 - den;</para>
        /// <para>1 - měsíc;</para>
        /// <para>2 - rok;</para>
        /// <para>3 - hodina;</para>
        /// <para>4 - minuta;</para>
        /// <para>5 - vteřina;</para>
        /// </param>
        public void AktualizovatCas(int[] dataCasu)
        {
            // The array order is day, month, year, hour, minute, second, so the indices are
            // reordered for the constructor. Fewer than six items or an invalid date throws.
            cas = new DateTime(dataCasu[2], dataCasu[1], dataCasu[0],
                               dataCasu[3],    dataCasu[4], dataCasu[5]);
        }
        /// <summary>
        /// Nastaví výchozí datum a čas
        /// </summary>
        public void AktualizovatCas()
        {
            cas = new DateTime(2022, 3, 14, 8, 20, 50);
        }
        /// <summary>
        /// Vrátí rozdíl mezi dvěma časy v sekundách
        /// </summary>
        /// <param name="cas1">Časový údaj, od kterého se odečte aktuální čas</param>
        public int VratitRozdilSekund(DateTime cas1)
        {
            // Positive when cas1 is later than cas. The cast truncates toward zero, so 90.7 s
            // gives 90 and -90.7 s gives -90.
            return (int)(cas1 - cas).TotalSeconds;
        }
        /// <summary>
        /// Vratí čas ve formeru jako String
        /// </summary>
        public string VratitCas(string format = "HH:mm:ss")
        {
            return cas.ToString(format);
        }
        /// <summary>
        /// Vratí datum ve formeru jako String
        /// </summary>
        public string VratitDatum(string format = "d.M.yyyy")
        {
            return cas.ToString(format);
        }
        /// <summary>
        /// Vrátí den v týdnu jako číslo. 0 - neděle
        /// </summary>
        public ushort VratitDenVtydnu()
        {
            // Sunday is 0 and Saturday is 6, as in DayOfWeek.
            return (ushort)cas.DayOfWeek;
        }
        public bool JeVikendNeboSvatek()
        {
            if (!(VratitDenVtydnu() != 0 && VratitDenVtydnu() != 6) || jeStatniSvatekCR) return true;
            return false;
        }
    }
}
