/*
 * Provides a scene type whose constructor, NacistScenu and AkualizovatScenu all have empty bodies,
 * so creating it or calling them changes no state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Keyboard = Microsoft.Xna.Framework.Input.Keyboard;

namespace JalnoNex
{
    public class Scena
    {
        public Scena() { }
        public void NacistScenu()
        {
        }
        public void AkualizovatScenu()
        {
        }
    }
}
