// The start: a console host that does the engine's part and no more. It registers the levels, loads level 0,
// runs frames at a fixed 1/30 s, turns typed commands into input and prints every engine log line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		const string Help = "commands: wait <s> | press <name> [n] | slide <name> <0..1> | key <KeyCode> | hold <x> <z> <s> | tap <x> <z> | quit";

		public static int Main(string[] args)
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Engine.LogWritten += Console.WriteLine;
			Levels.RegisterAll();
			Application.LoadLevel(0);
			Frames(1);
			Console.WriteLine(Status());

			bool echo = Console.IsInputRedirected;
			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (echo) Console.WriteLine("> " + line);
				if (line == "quit") break;
				Console.WriteLine(Command(line));
				Console.WriteLine(Status());
			}
			Application.Quit();
			Frames(1);
			Console.WriteLine("quit");
			return 0;
		}

		/// <summary>Runs one typed command (all but quit) and returns what came of it.</summary>
		public static string Command(string line)
		{
			try { return Run(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { return "bad command (" + e.Message + "); " + Help; }
		}

		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		public static void Frames(int count)
		{
			for (int i = 0; i < count; ++i) Engine.Step(Levels.FrameTime);
		}

		static int FramesFor(float seconds) { return Mathf.Max(0, Mathf.RoundToInt(seconds / Levels.FrameTime)); }

		static string Run(string[] c)
		{
			switch (c[0])
			{
				case "wait":
				{
					int n = FramesFor(F(c[1]));
					Frames(n);
					return "waited " + c[1] + " s (" + n + " frames)";
				}
				case "press":
				{
					// The n-th active object of that name (1 = the first), in creation order, which is the order a grid lays
					// out the children added to it.
					int nth = c.Length > 2 ? int.Parse(c[2], CultureInfo.InvariantCulture) : 1;
					GameObject go = nth == 1 ? GameObject.Find(c[1]) : UnityEngine.Object.FindObjectsOfType<GameObject>().Where(o => o.name == c[1]).ElementAtOrDefault(nth - 1);
					if (go == null) return "no active object named " + c[1] + (nth > 1 ? " number " + nth : "");
					UILabel label = go.GetComponentInChildren<UILabel>();
					string text = label != null && !string.IsNullOrEmpty(label.text) ? " \"" + label.text + "\"" : "";
					go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					Frames(1);
					return "clicked " + string.Join(" ", c.Skip(1)) + text;
				}
				case "slide":
				{
					GameObject go = GameObject.Find(c[1]);
					UISlider slider = go != null ? go.GetComponent<UISlider>() : null;
					if (slider == null) return "no active slider named " + c[1];
					slider.value = Mathf.Clamp01(F(c[2]));
					Frames(1);
					return c[1] + " = " + slider.value;
				}
				case "key":
				{
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), c[1], true);
					// Unity's Input only reads devices and has no SetKey, SetMouseButton or
					// SetMousePosition, while the Input stub takes its key and mouse state from
					// these calls, so here the key reads as held for one frame and released on the
					// next.
					Input.SetKey(key, true);
					Frames(1);
					Input.SetKey(key, false);
					Frames(1);
					return "pressed " + key;
				}
				case "hold":
				case "tap":
				{
					if (Camera.main == null) return "no main camera yet";
					Vector3 point = new Vector3(F(c[1]), 0f, F(c[2]));
					int n = c[0] == "tap" ? 1 : Mathf.Max(1, FramesFor(F(c[3])));
					Input.SetMousePosition(Camera.main.WorldToScreenPoint(point));
					Input.SetMouseButton(0, true);
					Frames(n);
					Input.SetMouseButton(0, false);
					Frames(1);
					return (c[0] == "tap" ? "tapped " : "held toward ") + "(" + c[1] + ", " + c[2] + ")" + (c[0] == "hold" ? " for " + n + " frames" : "");
				}
				default:
					return "unknown command; " + Help;
			}
		}

		/// <summary>One line: current panel and popup, objective, allowed carryable, innovator position.</summary>
		public static string Status()
		{
			MainMenuManager menu = UnityEngine.Object.FindObjectOfType<MainMenuManager>();
			GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
			Innovator innovator = UnityEngine.Object.FindObjectOfType<Innovator>();
			string panel = "-", popup = "-", objective = "-";
			if (menu != null)
			{
				if (menu.currentPanel != null) panel = menu.currentPanel.GetType().Name;
				if (menu.currentPopupPanel != null) popup = menu.currentPopupPanel.GetType().Name;
				GamePanel gamePanel = menu.GetPanel<GamePanel>();
				if (gamePanel != null && !string.IsNullOrEmpty(gamePanel.currentObjective)) objective = gamePanel.currentObjective;
			}
			string carry = game != null ? game.currentAllowedCarryable.ToString() : "-";
			string pos = "-";
			if (innovator != null)
			{
				Vector3 p = innovator.transform.position;
				pos = string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", p.x, p.y, p.z);
			}
			return string.Format("[status] t={0:0.00} panel={1} popup={2} objective={3} carryable={4} innovator={5}",
				Time.time, panel, popup, objective, carry, pos);
		}
	}
}
