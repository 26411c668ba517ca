/*
 * Pairs a label with a 2D position and size, a layer number and an opacity.
 */
using Microsoft.Xna.Framework;

namespace Simulation2 {
  internal struct PlacementData {
    public string Label;

    public Vector2 Position;

    public Vector2 Size;

    public ushort Layer;

    public float Opacity;
  }
}
