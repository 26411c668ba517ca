/*
 * Ten values, with default underlying numbers 0 (Jasno) through 9 (SnehovaVanice).
 */
namespace JalnoNex {
  public enum TypPocasi {
    Jasno,
    Oblacno,
    Zatazeno,
    MirnaMlha,
    HustaMlha,
    MirnyDest,
    HustyDest,
    Bourka,
    Snezeni,
    SnehovaVanice
  }
}
