/*
 * Plain serializable input snapshot with sequential layout and no behavior; Buttons, Axes, Pressed
 * and Released are unsigned 16-bit values from 0 to 65535, while mouse fields are signed ints.
 */
using System;
using System.Runtime.InteropServices;

namespace Scenery
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class InputState
    {
        public ushort Buttons;
        public ushort Axes;
        public ushort Pressed;
        public ushort Released;
        public bool IsDown;
        public bool IsUp;
        public int MouseX;
        public int MouseY;
        public int WheelDelta;
        public int Modifiers;
        public int Device;
        public bool IsCaptured;
        public bool IsFocused;
        public int Tick;
        public int Sequence;
    }
}
