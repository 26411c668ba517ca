/*
 * Groups a running total, a lock flag and a limit for a counter.
 */
namespace Simulation2 {
  internal struct CounterState {
    public int Total;

    public bool IsLocked;

    public int Limit;
  }
}
