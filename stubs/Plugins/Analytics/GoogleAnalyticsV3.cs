// Stand-in for the Google Analytics V3 Unity plug-in (GoogleAnalyticsV3 and its hit builders): hits are queued and written to the log, no network.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>Fluent base of the hit builders: custom dimensions by index.</summary>
public class HitBuilder<T> where T : HitBuilder<T>
{
	readonly SortedDictionary<int, string> customDimensions = new SortedDictionary<int, string>();

	public IDictionary<int, string> CustomDimensions { get { return customDimensions; } }

	public T SetCustomDimension(int dimensionNumber, string value)
	{
		customDimensions[dimensionNumber] = value;
		return (T)this;
	}
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
	public string ScreenName { get; private set; }
	public AppViewHitBuilder SetScreenName(string screenName) { ScreenName = screenName; return this; }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	public string EventCategory { get; private set; }
	public string EventAction { get; private set; }
	public string EventLabel { get; private set; }
	public long EventValue { get; private set; }
	public EventHitBuilder SetEventCategory(string eventCategory) { EventCategory = eventCategory; return this; }
	public EventHitBuilder SetEventAction(string eventAction) { EventAction = eventAction; return this; }
	public EventHitBuilder SetEventLabel(string eventLabel) { EventLabel = eventLabel; return this; }
	public EventHitBuilder SetEventValue(long eventValue) { EventValue = eventValue; return this; }
}

/// <summary>A queued hit: its type ("session start", "session end", "screen", "event") and its fields by name.</summary>
public class AnalyticsHit
{
	public string Type;
	public Dictionary<string, string> Fields = new Dictionary<string, string>();

	public override string ToString()
	{
		return Type + (Fields.Count == 0 ? "" : " " + string.Join(" ", Fields.Select(f => f.Key + "=" + f.Value)));
	}
}

public class GoogleAnalyticsV3 : MonoBehaviour
{
	// The service queues hits for the whole process, so a level reload that destroys this component loses none.
	static readonly List<AnalyticsHit> hits = new List<AnalyticsHit>();

	/// <summary>Hits queued in this process since the last DispatchHits.</summary>
	public IList<AnalyticsHit> QueuedHits { get { return hits.AsReadOnly(); } }

	public void StartSession() { Queue("session start", null); }
	public void StopSession() { Queue("session end", null); }

	public void LogScreen(AppViewHitBuilder builder)
	{
		Queue("screen", builder.CustomDimensions, "screen", builder.ScreenName);
	}

	public void LogEvent(EventHitBuilder builder)
	{
		Queue("event", builder.CustomDimensions, "category", builder.EventCategory, "action", builder.EventAction,
			"label", builder.EventLabel, "value", builder.EventValue.ToString(CultureInfo.InvariantCulture));
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		LogEvent(new EventHitBuilder().SetEventCategory(eventCategory).SetEventAction(eventAction).SetEventLabel(eventLabel).SetEventValue(value));
	}

	/// <summary>Writes each queued hit to the log ("[Analytics] hit ...") and empties the queue.</summary>
	public void DispatchHits()
	{
		Engine.Write("[Analytics] dispatch " + hits.Count + " hit(s)");
		foreach (AnalyticsHit hit in hits)
			Engine.Write("[Analytics] hit " + hit);
		hits.Clear();
	}

	// fields: name, value pairs (null values left out), then the custom dimensions as "cd<N>".
	void Queue(string type, IDictionary<int, string> dimensions, params string[] fields)
	{
		AnalyticsHit hit = new AnalyticsHit { Type = type };
		for (int i = 0; i + 1 < fields.Length; i += 2)
			if (fields[i + 1] != null)
				hit.Fields[fields[i]] = fields[i + 1];
		if (dimensions != null)
			foreach (KeyValuePair<int, string> d in dimensions)
				hit.Fields["cd" + d.Key] = d.Value;
		hits.Add(hit);
	}
}
