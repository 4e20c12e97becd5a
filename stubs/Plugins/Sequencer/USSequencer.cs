// Stand-in for the cutscene sequencer's USSequencer (uSequencer renamed to JaltaVan): a small timeline player written from its callers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JaltaVan
{
	/// <summary>
	/// Plays the USEventBase components found under it (active objects only), in FireTime order.
	/// Each frame while playing: RunningTime += Time.deltaTime * PlaybackRate; events reached get FireEvent once,
	/// events with Duration > 0 get ProcessEvent(time since fired) until their end, then EndEvent once.
	/// An event that pauses the sequence from its FireEvent holds the timeline at its FireTime (later events wait).
	/// At Duration the sequence starts over (IsLopping) or stops and rewinds.
	/// </summary>
	public class USSequencer : MonoBehaviour
	{
		bool isLooping;
		float playbackRate = 1f;
		float duration = -1f;        // < 0: the end of its last event

		// Runtime state (not copied by Instantiate).
		[System.NonSerialized] float runningTime;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] int generation;   // bumped on every rewind, so a frame interrupted by Stop() bails out
		[System.NonSerialized] readonly List<USEventBase> fired = new List<USEventBase>();
		[System.NonSerialized] readonly List<USEventBase> ended = new List<USEventBase>();

		public bool IsPlaying { get { return playing; } }
		public bool IsLopping { get { return isLooping; } set { isLooping = value; } }
		public float PlaybackRate { get { return playbackRate; } set { playbackRate = value; } }
		public float RunningTime { get { return runningTime; } }

		public float Duration
		{
			get
			{
				if (duration >= 0f)
					return duration;
				float end = 0f;
				foreach (USEventBase e in Events())
					end = Mathf.Max(end, e.FireTime + Mathf.Max(0f, e.Duration));
				return end;
			}
			set { duration = value; }
		}

		List<USEventBase> Events()
		{
			return GetComponentsInChildren<USEventBase>().OrderBy(e => e.FireTime).ToList();
		}

		public void Play()
		{
			Debug.Log("[Sequencer] Play " + name);
			playing = true;
		}

		public void Pause()
		{
			Debug.Log("[Sequencer] Pause " + name);
			playing = false;
		}

		public void Stop()
		{
			Debug.Log("[Sequencer] Stop " + name);
			List<USEventBase> done = new List<USEventBase>(fired);
			Rewind();
			playing = false;
			foreach (USEventBase e in done)
				if (e != null)
					e.StopEvent();
		}

		void Rewind()
		{
			generation++;
			runningTime = 0f;
			fired.Clear();
			ended.Clear();
		}

		void Update()
		{
			if (!playing)
				return;
			int gen = generation;
			float t = Mathf.Max(0f, runningTime + Time.deltaTime * playbackRate);
			runningTime = t;
			List<USEventBase> events = Events();

			bool held = false;
			foreach (USEventBase e in events)
			{
				if (e.FireTime > t || (held && e.FireTime > runningTime))
					break;
				if (fired.Contains(e))
					continue;
				fired.Add(e);
				e.Sequence = this;
				e.FireEvent();
				if (gen != generation)
					return;
				if (!playing && !held)
				{
					held = true;           // paused by this event: the timeline holds at its time
					runningTime = e.FireTime;
				}
			}
			t = runningTime;

			foreach (USEventBase e in events)
			{
				if (e.Duration <= 0f || !fired.Contains(e) || ended.Contains(e))
					continue;
				if (t < e.FireTime + e.Duration)
					e.ProcessEvent(t - e.FireTime);
				else
				{
					ended.Add(e);
					e.EndEvent();
				}
				if (gen != generation)
					return;
			}

			if (!playing || t < Duration)
				return;
			Rewind();
			if (isLooping)
				Debug.Log("[Sequencer] Loop " + name);
			else
			{
				playing = false;
				Debug.Log("[Sequencer] Finished " + name);
			}
		}
	}
}
