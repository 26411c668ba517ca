using System;
using Microsoft.Xna.Framework;

namespace Simulation2
{
	internal partial class EntityQueries
	{
		private sealed class EntityHolder
		{
			public EntityRecord Entity;
		}

		private sealed class EntityContext
		{
			public EntityQueries Queries;
			public EntityRecord Entity;
		}

		private sealed class RecordHolder
		{
			public Timetable Record;
		}

		private sealed class KindFilter
		{
			public int Value;

			public bool MatchesValue(EntityRecord record)
			{
				return !record.IsDeleted && record.Kind == this.Value;
			}
		}

		private sealed class CategoryFilter
		{
			public string Category;

			public bool MatchesCategoryOnly(Timetable record)
			{
				return record.Title == this.Category;
			}
		}

		private sealed class KeyPairFilter
		{
			public string Category;
			public string Key;

			public bool MatchesCategoryKey(Timetable record)
			{
				return record.Title == this.Category && record.Description == this.Key;
			}
		}

		private sealed class PairFilter
		{
			public Timetable Record;

			public bool MatchesRecordAndName(EntityRecord entity)
			{
				return entity.Owner == this.Record.Title && entity.Name == this.Record.Description;
			}

			public bool IsPresentRecordAndName(EntityRecord entity)
			{
				return !entity.IsDeleted && this.MatchesRecordAndName(entity);
			}
		}

		private sealed class OwnerNameFilter
		{
			public string OwnerName;
			public string EntityName;
			public EntityQueries Queries;

			public bool MatchesOwnerEntity(EntityRecord entity)
			{
				return !entity.IsDeleted && entity.Owner == this.OwnerName && entity.Name == this.EntityName;
			}

			public bool IsStaleOwnerEntity(EntityRecord entity)
			{
				return this.MatchesOwnerEntity(entity) && entity.LastSeen.Date == this.Queries.context.Clock.cas.Date && entity.LastSeen.Hour == this.Queries.context.Clock.cas.Hour;
			}

			public bool MatchesRecord(Timetable record)
			{
				return record.Title == this.OwnerName && record.Description == this.EntityName;
			}

			public bool MatchesRecordByKey(Timetable record)
			{
				return record.Title == this.OwnerName && EntityQueries.NormalizeCode(record.Description) == EntityQueries.NormalizeCode(this.EntityName);
			}
		}

		private sealed class OwnerCategoryFilter
		{
			public string Category;
			public EntityQueries Queries;

			public bool MatchesOwnerCategory(EntityRecord entity)
			{
				return !entity.IsDeleted && entity.Owner == this.Category;
			}

			public bool MatchesCategoryRecord(Timetable record)
			{
				return record.Title == this.Category;
			}

			public bool MatchesHourlyRecord(Timetable record)
			{
				int hour = MathHelper.Clamp(this.Queries.context.Clock.cas.Hour, 0, 23);
				return record.Title == this.Category && record.Weekdays != null && hour < record.Weekdays.Length && record.Weekdays[hour] > 0;
			}
		}

		private sealed class OwnerEntityFilter
		{
			public EntityHolder Box;
			public string Key;

			public bool MatchesBoxedOwner(Timetable record)
			{
				return record.Title == this.Box.Entity.Owner && record.Description == this.Key;
			}
		}

		private sealed class CategoryNameFilter
		{
			public RecordHolder Holder;
			public string Key;

			public bool MatchesRecordKey(Timetable record)
			{
				return record != this.Holder.Record && record.Title == this.Holder.Record.Title && record.Description == this.Key;
			}
		}

		private sealed class IdFieldFilter
		{
			public int Id;

			public bool MatchesTicketId(Billboard item) { return item.Variant == this.Id; }
			public bool MatchesActionId(Zone item) { return item.Parent == this.Id; }
			public bool MatchesEventId(Sign item) { return item.Order == this.Id; }
			public bool MatchesRangeId(Stop2 item) { return item.Id == this.Id; }
			public bool MatchesModeId(Pedestrian item) { return item.Id == this.Id; }
			public bool MatchesGroupId(Crossing item) { return item.Key == this.Id; }
			public bool MatchesLinkId(Tree item) { return item.Tag == this.Id; }
			public bool MatchesPathId(Vehicle item) { return item.Number == this.Id; }
			public bool MatchesBatchId(Path2 item) { return item.Source == this.Id; }
			public bool MatchesChunkId(Decal item) { return item.Stage == this.Id; }
			public bool MatchesTileId(Marker item) { return item.Stage == this.Id; }
			public bool MatchesEntityId(EntityRecord item) { return item.Kind == this.Id; }
		}

		private sealed class ShortKeyFilter
		{
			public ushort Index;

			public bool MatchesIndex(ModelInstance2 item)
			{
				return item.LodIndex == this.Index;
			}
		}

		private sealed class IndexTable
		{
			public int Count;
			public int[] Values;
		}

		private sealed class IndexFilter
		{
			public IndexTable Table;
			public int Index;

			public bool MatchesIndexedValue(Zone zone)
			{
				int node = this.Table.Values[this.Index];
				return node != this.Table.Count && zone.Index == node && zone.Closed;
			}
		}

		private sealed class SlotFilter
		{
			public EntityHolder Holder;
			public Stop2 RangeKey;

			public bool MatchesPrimary(Sign sign)
			{
				return sign.Order == this.RangeKey.Id && sign.Name == this.RangeKey.Road;
			}

			public bool MatchesSecondary(Sign sign)
			{
				return sign.Order == this.RangeKey.Id && sign.Name == this.RangeKey.Lane;
			}
		}

		private sealed class PrimaryFilter
		{
			public EntityHolder Holder;
			public Vehicle Vehicle;

			public bool MatchesPath(Sign sign)
			{
				return sign.Order == this.Vehicle.Number && sign.IsActive;
			}
		}

		private sealed class PathFilter
		{
			public EntityContext Context;
			public ushort Slot;

			public bool MatchesContextEntry(Sign sign)
			{
				return sign.Order == this.Context.Queries.vehicles[this.Slot].Number && sign.IsActive;
			}
		}
	}
}
