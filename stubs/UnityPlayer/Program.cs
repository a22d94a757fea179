// Stand-in for the Unity player running this game: its first scene holds one object with the
// game's Executer; the command line is left to the game. Frames run about 30 times a second of
// real time, and typed commands read from standard input (one a line) stand in for the screen,
// keyboard and mouse; each runs between two frames, and end of input quits once the commands read
// before it have run. Commands: ui | click W | type W TEXT | toggle W | drag W W |
// key KEY [SEC|down|up] | mouse N [SEC] | axis NAME V [SEC] | wait SEC | scene [PATH] | quit (key
// KEY down keeps it held while the next commands run, until key KEY up). W is a path in the object
// tree (whole or its end, e.g. a name), or a label's text; quote it when it holds spaces and more
// arguments follow ("UI Root/x" or "Some label"); W#N is the N-th (from 1) object W names, in tree
// order (drag UIInventorySlot#1 UIInventorySlot#2). Lines starting with # are skipped.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
	public static class Program
	{
		const float FrameSeconds = 1f / 30f;
		const float MaximumDeltaTime = 1f / 3f;

		static readonly BlockingCollection<string> commands_ = new BlockingCollection<string>();
		static float waitSeconds_;
		static int waitFrames_;
		static Action afterWait_;
		static bool quit_;

		public static int Main(string[] args)
		{
			var scene = new GameObject("Executer");
			scene.AddComponent<global::MagicCraft.GameStates.Executer>();

			var reader = new Thread(ReadInput) { IsBackground = true, Name = "stdin" };
			reader.Start();

			var clock = Stopwatch.StartNew();
			double last = clock.Elapsed.TotalSeconds - FrameSeconds;
			double next = clock.Elapsed.TotalSeconds;
			while (!quit_ && !Engine.QuitRequested)
			{
				RunCommands();
				if (quit_ || Engine.QuitRequested)
					break;

				double now = clock.Elapsed.TotalSeconds;
				float dt = (float)Math.Min(now - last, MaximumDeltaTime);
				last = now;
				try
				{
					Engine.Frame(dt);
				}
				catch (Exception e)
				{
					Console.WriteLine("frame failed: " + e);
				}
				CountWait(dt);

				next += FrameSeconds;
				double sleep = next - clock.Elapsed.TotalSeconds;
				if (sleep > 0)
					Thread.Sleep(TimeSpan.FromSeconds(sleep));
				else
					next = clock.Elapsed.TotalSeconds;
			}
			Console.Out.Flush();
			// The game may leave worker threads behind; the player ends with its last frame.
			Environment.Exit(0);
			return 0;
		}

		static void ReadInput()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length > 0 && !line.StartsWith("#"))
					commands_.Add(line);
			}
			commands_.CompleteAdding();
		}

		/// <summary>Runs queued commands until one of them waits for frames or the queue is empty.</summary>
		static void RunCommands()
		{
			while (!quit_ && waitSeconds_ <= 0f && waitFrames_ <= 0)
			{
				string line;
				if (!commands_.TryTake(out line))
				{
					if (commands_.IsCompleted)
						Quit();
					return;
				}
				Console.WriteLine("> " + line);
				try
				{
					Execute(line);
				}
				catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
				{
					Console.WriteLine("bad command: " + e.Message);
				}
				catch (Exception e)
				{
					Console.WriteLine("command failed: " + e);
				}
			}
		}

		static void CountWait(float dt)
		{
			if (waitFrames_ > 0)
				waitFrames_--;
			if (waitSeconds_ > 0f)
				waitSeconds_ -= dt;
			if (waitFrames_ <= 0 && waitSeconds_ <= 0f && afterWait_ != null)
			{
				Action after = afterWait_;
				afterWait_ = null;
				after();
			}
		}

		/// <summary>Lets frames run for sec seconds (one frame when sec is null), then runs after.</summary>
		static void Hold(float? sec, Action after)
		{
			if (sec == null)
				waitFrames_ = 1;
			else
				waitSeconds_ = sec.Value;
			afterWait_ = after;
		}

		static void Quit()
		{
			quit_ = true;
			Application.Quit();
		}

		static void Execute(string line)
		{
			string rest = line;
			string command = NextArg(ref rest).ToLowerInvariant();
			switch (command)
			{
				case "ui":
					ListWidgets();
					break;
				case "click":
					Click(Required(rest));
					break;
				case "type":
				{
					string widget = NextArg(ref rest);
					TypeText(widget, Unquote(rest));
					break;
				}
				case "toggle":
					Toggle(Required(rest));
					break;
				case "drag":
				{
					string from = NextArg(ref rest);
					Drag(from, NextArg(ref rest));
					break;
				}
				case "key":
				{
					string name = NextArg(ref rest);
					KeyCode key;
					if (!Enum.TryParse(name, true, out key) || int.TryParse(name, out _))
					{
						Console.WriteLine("no such key: " + name);
						break;
					}
					string how = OptionalArg(ref rest);
					// "down" keeps the key held while later commands run (Shift while dragging), "up" lets it go.
					if (how == "down" || how == "up")
					{
						Input.SetKey(key, how == "down");
						Hold(null, null);
						break;
					}
					float? sec = Seconds(how);
					Input.SetKey(key, true);
					Hold(sec, () => Input.SetKey(key, false));
					break;
				}
				case "mouse":
				{
					int button = int.Parse(NextArg(ref rest), CultureInfo.InvariantCulture);
					float? sec = Seconds(OptionalArg(ref rest));
					Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
					Input.SetMouseButton(button, true);
					Hold(sec, () => Input.SetMouseButton(button, false));
					break;
				}
				case "axis":
				{
					// Axis names may hold a space ("Mouse X"): the value is the last but one or last word.
					string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (words.Length < 2)
						throw new ArgumentException("usage: axis NAME V [SEC]");
					float value;
					float? sec = null;
					int nameWords = words.Length - 1;
					if (words.Length >= 3 && float.TryParse(words[words.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
					{
						sec = Seconds(words[words.Length - 1]);
						nameWords = words.Length - 2;
					}
					value = ParseFloat(words[nameWords]);
					string name = Unquote(string.Join(" ", words.Take(nameWords)));
					Input.SetAxis(name, value);
					Hold(sec, () => Input.SetAxis(name, 0f));
					break;
				}
				case "wait":
					Hold(Seconds(NextArg(ref rest)), null);
					break;
				case "scene":
					PrintScene(Unquote(rest));
					break;
				case "quit":
					Quit();
					break;
				default:
					Console.WriteLine("unknown command: " + command + " (ui, click, type, toggle, drag, key, mouse, axis, wait, scene, quit)");
					break;
			}
		}

		// ---- arguments ----

		/// <summary>Takes the next word (or "quoted words") off the front of rest.</summary>
		static string NextArg(ref string rest)
		{
			rest = rest.TrimStart();
			if (rest.Length == 0)
				throw new ArgumentException("missing argument");
			int end;
			string arg;
			if (rest[0] == '"' && (end = rest.IndexOf('"', 1)) > 0)
			{
				arg = rest.Substring(1, end - 1);
				rest = rest.Substring(end + 1);
			}
			else
			{
				end = rest.IndexOf(' ');
				arg = end < 0 ? rest : rest.Substring(0, end);
				rest = end < 0 ? "" : rest.Substring(end + 1);
			}
			return arg;
		}

		static string OptionalArg(ref string rest)
		{
			return rest.Trim().Length == 0 ? null : NextArg(ref rest);
		}

		static string Unquote(string s)
		{
			s = s.Trim();
			if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
				s = s.Substring(1, s.Length - 2);
			return s;
		}

		/// <summary>The rest of the line as one argument, which must be there.</summary>
		static string Required(string rest)
		{
			string arg = Unquote(rest);
			if (arg.Length == 0)
				throw new ArgumentException("missing argument");
			return arg;
		}

		static float ParseFloat(string s)
		{
			return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		static float? Seconds(string s)
		{
			return s == null ? (float?)null : ParseFloat(s);
		}

		// ---- the object tree ----

		static IEnumerable<GameObject> Objects(bool activeOnly)
		{
			var stack = new Stack<Transform>();
			foreach (GameObject root in Engine.RootObjects.ToList().AsEnumerable().Reverse())
			{
				if (root != null)
					stack.Push(root.transform);
			}
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				if (t == null || (activeOnly && !t.gameObject.activeSelf))
					continue;
				yield return t.gameObject;
				for (int i = t.childCount - 1; i >= 0; i--)
					stack.Push(t.GetChild(i));
			}
		}

		static string PathOf(GameObject go)
		{
			var names = new List<string>();
			for (Transform t = go.transform; t != null; t = t.parent)
				names.Add(t.name);
			names.Reverse();
			return string.Join("/", names);
		}

		/// <summary>
		/// The one object that spec names: a path in the tree (whole, or its end), else a label's
		/// text. Prints why when there is none or more than one.
		/// </summary>
		static GameObject Find(string spec, bool activeOnly = true)
		{
			var objects = Objects(activeOnly).ToList();
			// NAME#N: the N-th (from 1) object that NAME names, in tree order.
			int index;
			int hash = spec.LastIndexOf('#');
			if (hash > 0 && int.TryParse(spec.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out index) && index > 0)
				spec = spec.Substring(0, hash);
			else
				index = 0;
			var stages = new List<List<GameObject>>
			{
				objects.Where(go => PathOf(go) == spec).ToList(),
				objects.Where(go => PathOf(go).EndsWith("/" + spec) || go.name == spec).ToList(),
				objects.Where(go => go.GetComponents<UILabel>().Any(l => l.text != null && OneLine(l.text.Trim()) == spec)).ToList(),
			};
			List<GameObject> ambiguous = null;
			foreach (var found in stages)
			{
				if (index > 0 && found.Count > 0)
				{
					if (index <= found.Count)
						return found[index - 1];
					Console.WriteLine("\"" + spec + "\" names only " + found.Count + " objects");
					return null;
				}
				if (found.Count == 1)
					return found[0];
				if (found.Count > 1 && ambiguous == null)
					ambiguous = found;
			}
			if (ambiguous != null)
			{
				Console.WriteLine("ambiguous: \"" + spec + "\" names " + ambiguous.Count + " objects; give one of these paths, or " + spec + "#N:");
				foreach (GameObject go in ambiguous.Take(20))
					Console.WriteLine("  " + PathOf(go));
			}
			else
			{
				Console.WriteLine("no " + (activeOnly ? "active " : "") + "object or label named \"" + spec + "\"");
			}
			return null;
		}

		static bool Handles(GameObject go, string message)
		{
			return go.GetComponents<Component>().Any(c => c != null && Handles(c.GetType(), message));
		}

		static bool Handles(Type type, string message)
		{
			for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				if (type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The object an NGUI event reaches when go is touched: go or its nearest ancestor that
		/// handles the message (a label inside a button gives the button).
		/// </summary>
		static GameObject Receiver(GameObject go, string message)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				if (Handles(t.gameObject, message))
					return t.gameObject;
			}
			Console.WriteLine("(nothing at or above " + PathOf(go) + " handles " + message + ")");
			return go;
		}

		/// <summary>
		/// The component of type T on go, or null. (GetComponent would add one to a placeholder
		/// prefab's copy.)
		/// </summary>
		static T Get<T>(GameObject go) where T : Component
		{
			return go.GetComponents<T>().FirstOrDefault();
		}

		/// <summary>The T at go or above it, else the first one below it.</summary>
		static T Near<T>(GameObject go) where T : Component
		{
			T c = go.GetComponentInParent<T>();
			return c != null ? c : go.transform.GetComponentsInChildren<T>().FirstOrDefault();
		}

		// ---- commands ----

		static void ListWidgets()
		{
			Assembly ngui = typeof(UIWidget).Assembly;
			int count = 0;
			foreach (GameObject go in Objects(true))
			{
				Component[] components = go.GetComponents<Component>();
				// NGUI's widgets and controls, and the game's components that take clicks or drops (slots).
				var types = components.Where(c => c is Behaviour && (c.GetType().Assembly == ngui
					? c is UIWidget || c is UIButton || c is UIToggle || c is UIInput || c is UIEventTrigger
					: Handles(c.GetType(), "OnClick") || Handles(c.GetType(), "OnDrop") || Handles(c.GetType(), "OnDragStart"))).ToList();
				if (types.Count == 0)
					continue;
				var line = new StringBuilder(PathOf(go));
				line.Append("  ").Append(string.Join(",", types.Select(c => c.GetType().Name)));
				UILabel label = Get<UILabel>(go);
				UIInput input = Get<UIInput>(go);
				UIToggle toggle = Get<UIToggle>(go);
				UIButton button = Get<UIButton>(go);
				UIWidget widget = Get<UIWidget>(go);
				if (label != null)
					line.Append("  text=\"").Append(OneLine(label.text)).Append('"');
				if (input != null)
					line.Append("  value=\"").Append(OneLine(input.value)).Append('"');
				if (toggle != null)
					line.Append("  value=").Append(toggle.value ? "on" : "off");
				bool enabled = button != null ? button.isEnabled : types.All(c => ((Behaviour)c).enabled);
				line.Append(enabled ? "  enabled" : "  disabled");
				if (widget != null && !widget.isVisible)
					line.Append("  invisible");
				Console.WriteLine(line);
				count++;
			}
			Console.WriteLine(count + " widgets");
		}

		static string OneLine(string text)
		{
			return text.Replace("\r", "").Replace("\n", "\\n");
		}

		static void Click(string spec)
		{
			GameObject go = Find(spec);
			if (go == null)
				return;
			GameObject target = Receiver(go, "OnClick");
			// The path is taken first: the click may destroy the widget (a form rebuilding itself).
			string path = PathOf(target);
			target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			UIButton button = Get<UIButton>(target);
			Console.WriteLine("clicked " + path + (button != null && !button.isEnabled ? " (button disabled)" : ""));
		}

		static void TypeText(string spec, string text)
		{
			GameObject go = Find(spec);
			if (go == null)
				return;
			UIInput input = Near<UIInput>(go);
			if (input == null)
			{
				Console.WriteLine("no input at " + PathOf(go));
				return;
			}
			input.value = text;
			input.Submit();
			Console.WriteLine(PathOf(input.gameObject) + " = \"" + input.value + "\"");
		}

		static void Toggle(string spec)
		{
			GameObject go = Find(spec);
			if (go == null)
				return;
			UIToggle toggle = Near<UIToggle>(go);
			if (toggle == null)
			{
				Console.WriteLine("no toggle at " + PathOf(go));
				return;
			}
			toggle.value = !toggle.value;
			Console.WriteLine(PathOf(toggle.gameObject) + " = " + (toggle.value ? "on" : "off"));
		}

		static void Drag(string fromSpec, string toSpec)
		{
			GameObject from = Find(fromSpec);
			GameObject to = Find(toSpec);
			if (from == null || to == null)
				return;
			from = Receiver(from, "OnDragStart");
			to = Receiver(to, "OnDrop");
			from.SendMessage("OnDragStart", null, SendMessageOptions.DontRequireReceiver);
			to.SendMessage("OnDrop", from, SendMessageOptions.DontRequireReceiver);
			from.SendMessage("OnDragEnd", null, SendMessageOptions.DontRequireReceiver);
			Console.WriteLine("dragged " + PathOf(from) + " onto " + PathOf(to));
		}

		static void PrintScene(string spec)
		{
			if (spec.Length > 0)
			{
				GameObject go = Find(spec, false);
				if (go != null)
					PrintObject(go.transform, 0);
				return;
			}
			foreach (GameObject root in Engine.RootObjects.ToList())
			{
				if (root != null)
					PrintObject(root.transform, 0);
			}
		}

		static void PrintObject(Transform t, int depth)
		{
			GameObject go = t.gameObject;
			var line = new StringBuilder(new string(' ', depth * 2));
			line.Append(go.name);
			if (!go.activeSelf)
				line.Append(" (inactive)");
			var names = go.GetComponents<Component>().Where(c => c != null && !(c is Transform)).Select(c => c.GetType().Name).ToList();
			if (names.Count > 0)
				line.Append(" [").Append(string.Join(", ", names)).Append(']');
			Vector3 p = t.localPosition;
			line.Append(string.Format(CultureInfo.InvariantCulture, " pos=({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z));
			MeshFilter filter = Get<MeshFilter>(go);
			if (filter != null && filter.sharedMesh != null)
				line.Append(" mesh=").Append(filter.sharedMesh.vertexCount).Append(" vertices");
			Console.WriteLine(line);
			for (int i = 0; i < t.childCount; i++)
				PrintObject(t.GetChild(i), depth + 1);
		}
	}
}
