/*
 * Holds one entity's state as public mutable fields nested in EntityQueries, with no logic or
 * validation. As a class it is shared by reference, so a change made through one holder is seen by
 * every holder.
 */
using System;
using Microsoft.Xna.Framework;
namespace Simulation2 {
	internal partial class EntityQueries {
		public class EntityRecord {
			/// <summary>
			/// The only explicitly initialized field; false matches the default anyway.
			/// </summary>
			public bool IsDeleted = false;
			public int Index;
			public Vector3 Position;
			public float Radius;
			public int Kind;
			public string Category;
			public string Owner;
			public string Name;
			public float Weight;
			public uint Flags;
			public float Health;
			public int Level;
			public int Slot;
			public int Team;
			public float Speed;
			public float Rotation;
			public DateTime LastSeen;
			/// <summary>
			/// Stays null until assigned; no length is set here.
			/// </summary>
			public DateTime[] History;
			public uint Mask;
			public bool IsActive;
			public bool IsVisible;
			public float Scale;
			public float Height;
			public ushort Tier;
			public float Angle;
			public ushort Group;
			public bool IsLocked;
			public float Range;
			public uint Version;
			public bool IsVerified;
			public int Order;
			public float Damage;
			public float Armor;
			public float Mass;
			public bool IsHidden;
			public bool IsPinned;
			/// <summary>
			/// Defaults to the all-zero matrix, not Matrix.Identity, until assigned.
			/// </summary>
			public Matrix Transform;
			public float Friction;
			public bool IsEnabled;
			public ushort Sequence;
			public ushort Stage;
			public ushort Branch;
			public BoundingSphere Bounds;
			public BoundingSphere HitBounds;
			public BoundingSphere TriggerBounds;
			public ushort Frame;
			public ushort Phase;
			public bool IsDirty;
			public bool IsLoaded;
			public string Label;
			public int Rank;
			public int Priority;
			public int Quota;
		}
	}
}
