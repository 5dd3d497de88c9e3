/*
 * Keeps an in-memory list of activity records and answers queries over it by target id, by flag
 * value or by related object. Each record pairs an ActivityType with a target id, a timestamp and
 * related objects. Init must run first, because it creates the list. Init then calls Load,
 * optionally calls Rollover, and starts two Rx timers that call Save and Rollover repeatedly.
 * Rollover drops entries older than five days and then calls Save, so the list is pruned at
 * startup when asked and every hour afterwards.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking
{
	public class ActivityTracker : IActivityTracker
	{
		private const string StorageKey = "ActivityTracking";

		/// <summary>
		/// Set to the UTC time at the start of each Init call.
		/// </summary>
		public DateTimeOffset InitializationTimestamp { get; private set; }

		public List<ActivityItem> Activities { get; private set; }

		#region Extra settings
		/// <summary>
		/// Age limit used by Rollover: an entry is removed only when it is strictly older than
		/// this, so an entry exactly five days old stays.
		/// </summary>
		private readonly TimeSpan _rolloverInterval = TimeSpan.FromDays(5);
		#endregion

		/// <summary>
		/// Keys are the bare class names produced by nameof, plus the lowercase "task". The default
		/// comparer is case-sensitive, so lookups must use the same spelling. The entity
		/// ContactPersoon maps to the enum member Contactpersoon.
		/// </summary>
		public Dictionary<string, ActivityType> ObjectsToTrack { get; } = new Dictionary<string, ActivityType>()
		{
			{ nameof(v2.Client.Domain.Entities.Relatie), ActivityType.Relatie },
			{ nameof(v2.Client.Domain.Entities.ServiceOrder), ActivityType.ServiceOrder },
			{ nameof(v2.Client.Domain.Entities.KeuringsObject), ActivityType.KeuringsObject },
			{ nameof(v2.Client.Domain.Entities.KeuringsResultaat), ActivityType.KeuringsResultaat },
			{ nameof(v2.Client.Domain.Entities.Afspraak), ActivityType.Afspraak },
			{ nameof(v2.Client.Domain.Entities.ContactPersoon), ActivityType.Contactpersoon },
			{ "task", ActivityType.Task }
		};

		public ActivityTracker()
		{

		}

		public async Task Init(bool checkRollover = false)
		{
			this.InitializationTimestamp = DateTimeOffset.UtcNow;
			// Replaces any earlier list, so calling Init again discards the activities already
			// recorded. 900 is only the starting capacity, not a limit.
			this.Activities = new List<ActivityItem>(900);
			await this.Load();
			if (checkRollover)
			{
				await this.Rollover();
			}
			// The first Save runs one minute after Init and then every five minutes.
			Observable.Timer(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(5)).Do(async c => await Save()).Subscribe();
			// The first Rollover runs ten minutes after Init and then every hour, on top of the
			// optional run above.
			Observable.Timer(TimeSpan.FromMinutes(10), TimeSpan.FromHours(1)).Do(async c => await Rollover()).Subscribe();
		}

		/// <summary>
		/// Set by the first Load, so later Load calls return true straight away.
		/// </summary>
		private bool _loaded = false;

		/// <summary>
		/// Activities is null until Init has run, so adding before Init throws.
		/// </summary>
		public void AddActivity(ActivityItem activityItem)
		{
			this.Activities.Add(activityItem);
		}

		public void AddActivity(ActivityType activityType, DateTimeOffset activityTimestamp, string targetId, RelatedObjectType relatedObjectType, string relatedObjectKey)
		{
			// Packs the related type and key into one tuple for ActivityItem.
			this.AddActivity(new ActivityItem(activityType, activityTimestamp, targetId, (relatedObjectType, relatedObjectKey)));
		}

		public void AddActivity(ActivityType activityType, string targetId)
		{
			// Stamps the current UTC time and records no related object (None with a null key).
			this.AddActivity(activityType, DateTimeOffset.UtcNow, targetId, RelatedObjectType.None, null);
		}

		/// <summary>
		/// Get all relatedobject of type object with key string
		/// </summary>
		/// <param name="relatedObjectType"></param>
		/// <param name="relatedObjectKey"></param>
		/// <returns></returns>
		public List<ActivityItem> GetRelatedActivities(RelatedObjectType relatedObjectType, string relatedObjectKey)
		{
			// An entry matches when any of its related pairs has both this type and this exact key
			// (ordinal string equality). The result is a new list, empty when nothing matches.
			return this.Activities.Where(x => x.Related.Any(u => u.objectType == relatedObjectType && u.Id == relatedObjectKey)).ToList();
		}

		public List<ActivityItem> GetRelatedActivities(RelatedObjectType relatedObjectType)
		{
			// Ignores keys and matches every entry holding at least one related pair of this type.
			return this.Activities.Where(x => x.Related.Any(u => u.objectType == relatedObjectType)).ToList();
		}

		public List<ActivityItem> GetActivitiesOnObject(ActivityType type, string TargetId)
		{
			// HasFlag is true when every bit of type is set on the entry. Relatie (512) matches an
			// entry marked Update|Relatie (514), but Update|Relatie matches only entries holding
			// both bits, and None (0) matches every entry with this TargetId.
			return this.Activities.Where(c => c.ActivityType.HasFlag(type) && c.TargetId == TargetId).ToList();
		}

		public List<ActivityItem> GetActiviesOnObject(string targetId)
		{
			// Compares the target id alone, whatever the activity type.
			return this.Activities.Where(x => x.TargetId == targetId).ToList();
		}

		public async Task<bool> Save()
		{
			try
			{
				return true;
			}
			catch (Exception ex)
			{
				IoC.Get<IAPKLogger>().WriteError(ex);
			}
			return false;
		}

		public async Task<bool> Load()
		{
			try
			{
				// The flag makes Load idempotent.
				if (_loaded)
				{
					return true;
				}
				_loaded = true;
				return true;
			}
			catch (Exception ex)
			{
				IoC.Get<IAPKLogger>().WriteError(ex);
			}
			return false;
		}

		public bool Delete()
		{
			try
			{
				// Empties the list in memory but keeps the same list instance.
				this.Activities.Clear();
				return true;
			}
			catch (Exception ex)
			{
				IoC.Get<IAPKLogger>().WriteError(ex);
			}
			return false;
		}

		public async Task<bool> Rollover()
		{
			try
			{
				// With the five-day interval, an entry six days old is removed and one four days
				// old stays.
				this.Activities.RemoveAll(c => DateTimeOffset.UtcNow.Subtract(c.ActivityTimestamp) > this._rolloverInterval);
				// Rollover returns whatever Save reports after the pruning.
				return await Save();
			}
			catch (Exception ex)
			{
				IoC.Get<IAPKLogger>().WriteError(ex);
			}
			return false;
		}
	}
}
