/*
 * Three alignment values (left, center and right) numbered 0 through 2.
 */
namespace Simulation2 {
  internal enum Alignment {
    AlignLeft,
    AlignCenter,
    AlignRight
  }
}
