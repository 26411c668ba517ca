/*
 * Four input source values, with ModeNone at 0 as the default.
 */
namespace Simulation2 {
  internal enum InputMode {
    ModeNone,
    ModeKeyboard,
    ModeMouse,
    ModeGamepad
  }
}
