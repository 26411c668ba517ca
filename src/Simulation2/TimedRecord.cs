/*
 * Plain data holders with public fields and no behaviour. PlacedModel repeats the BoneNode fields
 * and adds Opacity, MeshTag matches LabelEntry with Id in place of Index, and TimedRecord matches
 * CueState. Because these are classes, copies share one instance, whereas assigning the structs
 * copies their fields.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Simulation2
{
internal class TimedRecord
{
public DateTime Timestamp;
public Vector3 Position;
public string Label;
public int Count;
public bool IsActive;
public bool IsLoaded;
}
internal class PlacedModel
{
public ushort ModelId;
public ushort MaterialId;
public ushort MeshId;
public Matrix World;
public ushort Group;
public Vector3 Position;
public Vector3 Rotation;
public Texture2D PrimaryTexture;
public Texture2D SecondaryTexture;
public string Label;
public ushort Priority;
public float Scale;
public Color PrimaryTint;
public Color SecondaryTint;
public Color AccentTint;
public bool IsTinted;
public float Opacity;
}
/// <summary>
/// Groups the camera vectors, the projection values Near, Far, Fov and Aspect, texture offset and
/// scale, and the side and visibility flags for one mirror.
/// </summary>
internal class MirrorSetup
{
public Matrix Transform;
public Vector3 Position;
public Vector3 Rotation;
public Vector3 Scale;
public Vector3 Pivot;
public Vector3 Target;
public Vector3 Eye;
public Vector3 Up;
public Vector3 Forward;
public Vector3 Velocity;
public Vector3 Normal;
public Vector2 TextureOffset;
public Vector2 TextureScale;
public bool IsMirror;
public bool IsVisible;
public bool IsLeftSide;
public bool IsRightSide;
public bool IsEnabled;
public string Name;
public ushort Index;
public int Layer;
public float Near;
public float Far;
public float Fov;
public float Aspect;
}
internal class MeshTag
{
public ushort Id;
public ushort Kind;
public bool IsHidden;
public ushort Group;
public bool IsLocked;
public string Name;
public byte Level;
}
}
