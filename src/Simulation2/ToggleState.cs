/*
 * Two states with Off as 0, so default-initialized values read Off.
 */
namespace Simulation2 {
  internal enum ToggleState {
    Off,
    On
  }
}
