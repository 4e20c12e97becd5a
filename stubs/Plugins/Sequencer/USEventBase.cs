// Stand-in for the cutscene sequencer's event base class and event attributes (uSequencer renamed to JaltaVan), written from their callers.
using System;
using UnityEngine;

namespace JaltaVan
{
	/// <summary>One timeline event: its USSequencer (the one above it) fires it at FireTime and runs it for Duration (<= 0: no length).</summary>
	public abstract class USEventBase : MonoBehaviour
	{
		float fireTime;
		float duration = -1f;

		[NonSerialized] USSequencer sequence;

		public float FireTime { get { return fireTime; } set { fireTime = value; } }
		public float Duration { get { return duration; } set { duration = value; } }

		public USSequencer Sequence
		{
			get
			{
				if (sequence == null)
					sequence = GetComponentInParent<USSequencer>();
				return sequence;
			}
			internal set { sequence = value; }
		}

		public abstract void FireEvent();
		public abstract void ProcessEvent(float runningTime);
		public virtual void EndEvent() { }
		public virtual void StopEvent() { }
		public virtual void UndoEvent() { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class USequencerEventAttribute : Attribute
	{
		public USequencerEventAttribute(string eventPath) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class USequencerFriendlyNameAttribute : Attribute
	{
		public USequencerFriendlyNameAttribute(string friendlyName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class USequencerEventHideDurationAttribute : Attribute
	{
	}
}
