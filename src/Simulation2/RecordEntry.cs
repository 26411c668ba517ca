/*
 * One record with a ushort id, a name, a signed short offset and a float rate.
 */
namespace Simulation2 {
  internal struct RecordEntry {
    public ushort Id;

    public string Name;

    public short Offset;

    public float Rate;
  }
}
