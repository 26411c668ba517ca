/*
 * Picks day or night lighting, fog and sky colour and a skybox index from the hour of day and the
 * weather fields. PrvotniNastaveniSvetla stores the dawn and dusk hours and whether day and night
 * may alternate. AktualizovatNasviceni then rewrites the public light fields on each call and
 * reports whether darkness flipped. The Sviti fields are set only by the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace JalnoNex
{
    public class Svetlo
    {
        private Color mlhaDen = new Color(180, 187, 203);
        private Color mlhaNoc = new Color(15, 23, 40);

        public TypPocasi pocasi = TypPocasi.Jasno;
        public Vector3 smerSviti;
        public Vector3 barvaSviti;
        public Vector3 difuseSviti;
        public Vector3 ambientSviti;
        public Vector3 smer;
        public Vector3 barvaV2;
        public Vector3 difuseV2;
        public Vector3 ambientV2;
        public Vector3 ambientV1;
        public Vector3 barvaV1;
        public Vector3 difuseV1;
        public Vector3 mlhaBarva;
        public Color oblohaBarva;
        public ushort typPocasi;
        public float mlhaKonec;
        public bool jeMlha;
        public bool jeZima;
        public float emaOdraz;
        public bool jeTma;
        public bool lampySviti;
        /// <summary>
        /// Both hours start at 0, so until PrvotniNastaveniSvetla runs, every non-negative hour
        /// counts as night while alternation is enabled.
        /// </summary>
        ushort casRozedneni = 0;
        ushort casSetmeni = 0;
        public bool set_povolenoStridaniDneNoci = true;
        public bool isDay = false;
        public ushort indexTexturySkyboxu = 1;

        public Svetlo()
        {
            smerSviti    = new Vector3(0f, 0f, 0f);
            difuseSviti  = new Vector3(2f);
            barvaSviti   = new Vector3(0.940f, 0.960f, 0.900f);
            ambientSviti = new Vector3(1f);
        }
        /// <summary>
        /// Returns true only when jeTma differs from its value before the call, so a caller can
        /// react once per day-night transition.
        /// </summary>
        public bool AktualizovatNasviceni(int casHodiny)
        {
            var jeTmaOld = jeTma;
            // Hours at or past dusk, or at or before dawn, are night, but only while alternation
            // is enabled: with dawn 6 and dusk 20, hours 20 to 23 and 0 to 6 take this branch.
            if ((casHodiny >= casSetmeni || casHodiny <= casRozedneni) && set_povolenoStridaniDneNoci)
            {
                lampySviti   = true;
                jeTma        = true;
                mlhaBarva    = mlhaNoc.ToVector3();
                oblohaBarva  = new Color(10, 11, 12);
                smer         = new Vector3(0f, 0f, 0f);
                difuseV1     = new Vector3(0.3f, 0.3f, 0.3f);
                barvaV1      = new Vector3(0.28f, 0.28f, 0.28f);
                difuseV2     = new Vector3(0.5f);
                barvaV2      = new Vector3(0.5f);
                ambientV2    = new Vector3(0.65f);
                ambientV1    = new Vector3(0.4f, 0.4f, 0.4f);
                indexTexturySkyboxu = 3;
                // Reflection drops to 0.7 whenever there is fog or the weather is anything but
                // Jasno; otherwise it is 1.
                emaOdraz = jeMlha || pocasi != TypPocasi.Jasno ? 0.7f : 1f;
                if (jeMlha)
                    oblohaBarva = mlhaNoc;
            }
            else
            {
                lampySviti   = false;
                jeTma        = false;
                mlhaBarva    = mlhaDen.ToVector3();
                oblohaBarva  = Color.SteelBlue;  
                smer         = new Vector3(2f, -2f, 2f);
                difuseV1     = new Vector3(0.15f, 0.15f, 0.15f);
                barvaV1      = new Vector3(0.64f, 0.65f, 0.62f);
                difuseV2     = new Vector3(0.95f);
                barvaV2      = new Vector3(0.6f, 0.62f, 0.6f);
                ambientV2    = new Vector3(0.65f);
                emaOdraz     = jeMlha || pocasi != TypPocasi.Jasno ? 0.7f : 1f;
                // Replaces the vector set a few lines above: normalizing (-0.5, -0.5, -0.6), whose
                // length is about 0.927, gives roughly (-0.539, -0.539, -0.647).
                smer = new Vector3(-0.5f, -0.5f, -0.6f);
                smer.Normalize();
                ambientV1 = new Vector3(0.4f, 0.4f, 0.4f);
                if (pocasi == TypPocasi.Zatazeno)
                    indexTexturySkyboxu = 2;
                else
                    indexTexturySkyboxu = 1;
                if (jeMlha)
                    oblohaBarva = mlhaDen;
            }
            // Runs after both branches, so lamps still come on in night hours when alternation is
            // off and the day branch ran.
            if (casHodiny >= casSetmeni || !(casHodiny > casRozedneni))
                lampySviti   = true;
            return jeTmaOld != jeTma;
        }
        public bool JeJasno()
        {
            if ((int)pocasi == (int)TypPocasi.Jasno && jeMlha == false)
                return true;
            return false;
        }
        public void PrvotniNastaveniSvetla(ushort casRozedneni, ushort casSetmeni, bool povolenoStridaniDneNoci)
        {
            this.casRozedneni = casRozedneni;
            this.casSetmeni = casSetmeni;
            set_povolenoStridaniDneNoci = povolenoStridaniDneNoci;
        }
    }
}
