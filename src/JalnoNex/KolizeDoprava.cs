namespace JalnoNex
{
    public class KolizeDoprava
    {
        public Microsoft.Xna.Framework.Vector3 pozice;
        public float rotace;
        public float rychlost;
        public KolizeDoprava(Microsoft.Xna.Framework.Vector3 pozice, float rotace, float rychlost)
        {
            this.pozice = pozice;
            this.rotace = rotace;
            this.rychlost = rychlost;
        }
    }

    public class KolizeAuta
    {
        public Microsoft.Xna.Framework.Vector3 pozice;
        public int indexCesty;
        public float amt;
        public float rychlost;
        public float delka;
        public KolizeAuta(Microsoft.Xna.Framework.Vector3 pozice, int indexCesty, float amt, float rychlost, float delka)
        {
            this.pozice = pozice;
            this.indexCesty = indexCesty;
            this.amt = amt;
            this.rychlost = rychlost;
            this.delka = delka;
        }
    }
}
