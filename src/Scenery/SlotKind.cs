/*
 * Seventeen values, Slot0 through Slot16, whose underlying numbers match their suffixes.
 */
namespace Scenery {
  internal enum SlotKind {
    Slot0,
    Slot1,
    Slot2,
    Slot3,
    Slot4,
    Slot5,
    Slot6,
    Slot7,
    Slot8,
    Slot9,
    Slot10,
    Slot11,
    Slot12,
    Slot13,
    Slot14,
    Slot15,
    Slot16
  }
}
