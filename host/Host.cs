// The host: builds the Title and Loading scenes, runs the engine loop on typed commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Runs the game from typed commands. Run parses a line and Do picks a simulator that sets Input,
/// touch or widget state, or calls a handler. The simulator then steps the engine a few frames so
/// the effect lands, and Show prints what is on screen into the same output buffer.
/// </summary>
public class Host
{
	/// <summary>
	/// Length of one engine step in seconds; Frames divides by it, so 0.3 s becomes round(9) = 9
	/// steps.
	/// </summary>
	const float Frame = 1f / 30f;
	/// <summary>
	/// Screen point (512, 384) where swipes start and around which the two pinch fingers sit.
	/// </summary>
	static readonly Vector2 centre = new Vector2(512, 384);
	// The change message that a menu's slider or text input sends it, by the menu's field that holds the widget.
	static readonly Dictionary<string, string> onChange = new Dictionary<string, string> {
		{ "speedScroll", "OnScrollSpeed" }, { "dragScroll", "OnScrollDrag" }, { "speedSlider", "OnSpeed" },
		{ "usernameInput", "OnChangeUserName" }, { "passwordInput", "OnChangePassword" } };
	/// <summary>
	/// Collects the lines Print writes during one Run; Run replaces it at the start of each call.
	/// </summary>
	StringBuilder output;
	/// <summary>
	/// Set only by the quit command; with Engine.QuitRequested it makes Ended true, which stops
	/// every Step loop.
	/// </summary>
	bool quit;

	/// <summary>
	/// Order matters: the engine and the static fields are reset first, so nothing from an earlier
	/// Host survives, and the input, touch, sound and message records are emptied before the first
	/// frame. The scene names registered here are the ones the builders below chain through:
	/// Title's Start names Loading, whose loader names Main.
	/// </summary>
	public Host(string dataDir, int seed, bool grid, bool serviceDown = false)
	{
		Engine.Reset();
		FreshStatics();
		Application.persistentDataPath = dataDir;
		UnityEngine.Random.seed = seed;
		Ralvirel.Service.Unreachable = serviceDown;
		Input.held.Clear();
		Input.mouseHeld = new bool[3];
		Input.fingers.Clear();
		AudioSource.played.Clear();
		AndroidMessage.current = null;
		Engine.RegisterScene("Title", BuildTitle);
		Engine.RegisterScene("Loading", BuildLoading);
		Engine.RegisterScene("Main", () => new MainScene(grid).Build());
		Engine.LoadScene("Title");
		Engine.Step();
	}

	// A start is a new process: the game's static fields go back to their first values.
	static void FreshStatics()
	{
		// Open generic types are left out; for each other type of the game's assembly, every
		// static field that is neither const nor readonly goes to its default, zero for value
		// types and null for references.
		foreach (var t in typeof(GameCtrl).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			// Re-running the static constructor gives fields with initialisers their first values
			// back after the reset above left them zero or null.
			if (t.TypeInitializer != null)
				t.TypeInitializer.Invoke(null, null);
		}
	}

	/// <summary>
	/// Checked between steps, so a command run after quit steps nothing.
	/// </summary>
	public bool Ended { get { return quit || Engine.QuitRequested; } }

	// The Start button: a LevelLoader that its tk2dUIItem clicks.
	static void BuildTitle()
	{
		var loader = Make.With<LevelLoader>("Start");
		loader.level = "Loading";
		var item = loader.gameObject.AddComponent<tk2dUIItem>();
		// Tap Start finds this item and calls SimulateClick on it rather than pressing the mouse.
		item.SendMessageOnClickMethodName = "OnClick";
		Make.Text("title", null, "Tap Start");
	}

	static void BuildLoading()
	{
		var loader = Make.With<LoadLevelAdditive>("Loading");
		loader.nextLevel = "Main";
		// The bar is a child of the loader; show prints its value with two decimals while it is
		// active.
		loader.bar = Make.With<tk2dUIProgressBar>("bar", loader.gameObject);
	}

	/// <summary>
	/// Returns everything printed for one line. Blank lines and lines whose first word starts with
	/// # give "" and step nothing. Any exception is caught and printed with its type, message and
	/// throwing method, so one bad line does not end the run. Examples are the
	/// IndexOutOfRangeException from press with too few words, or a FormatException from a bad
	/// number.
	/// </summary>
	public string Run(string line)
	{
		output = new StringBuilder();
		// A null separator list splits on any whitespace, and dropping empty entries makes runs of
		// spaces count as one.
		var a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#"))
			return "";
		try
		{
			Do(a, line);
		}
		catch (Exception e)
		{
			// TargetSite can be null, and so can a method's declaring type; both fall back to a
			// shorter message.
			var m = e.TargetSite;
			Print("error: " + e.GetType().Name + ": " + e.Message + (m != null ? " (at " + m.DeclaringType?.Name + "." + m.Name + ")" : ""));
		}
		return output.ToString();
	}

	void Do(string[] a, string line)
	{
		switch (a[0])
		{
			case "press": Press(a[1], a[2], a.Length > 3 ? a[3] : null); break;
			case "tap": Tap(a[1], a.Length > 2 ? int.Parse(a[2]) : 1); break;
			// The text is the rest of the line after the widget name, inner spaces kept: "type
			// usernameInput Sam Sample" types "Sam Sample", and with no third word it types "".
			case "type": Type(a[1], line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries).Skip(2).FirstOrDefault() ?? ""); break;
			case "set": Set(a[1], F(a[2])); break;
			// Without a duration the key is held for one frame.
			case "key": Key(a[1], a.Length > 2 ? F(a[2]) : 0); break;
			case "swipe": Swipe(new Vector2(F(a[1]), F(a[2])), a.Length > 3 ? F(a[3]) : 0.3f); break;
			case "drag": Drag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4])), a.Length > 5 ? F(a[5]) : 0.3f); break;
			case "pinch": Pinch(F(a[1]), a.Length > 2 ? F(a[2]) : 0.3f); break;
			// wait 1 steps 30 frames.
			case "wait": Step(Frames(F(a[1]))); break;
			case "show": Show(); break;
			case "quit": quit = true; Application.Quit(); break;
			default: Print("unknown command " + a[0]); break;
		}
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same on every system locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	/// <summary>
	/// Never less than 1: 0.01 s gives round(0.3) = 0, raised to 1.
	/// </summary>
	static int Frames(float seconds) { return Math.Max(1, (int)Math.Round(seconds / Frame)); }
	void Print(string s) { output.Append(s).Append('\n'); }

	void Step(int n)
	{
		for (int i = 0; i < n && !Ended; i++)
			Engine.Step();
	}

	static bool Active(GameObject go) { return go.activeInHierarchy; }

	// Objects called name; copies ("name(Clone)") count as name.
	static IEnumerable<GameObject> Named(string name) { return Engine.Objects.Where(o => Shown(o) == name); }

	/// <summary>
	/// Strips the seven characters of "(Clone)", so "LevelButton(Clone)" shows as "LevelButton";
	/// Named matches on this, inactive objects included.
	/// </summary>
	static string Shown(UnityEngine.Object o) { return o.name.EndsWith("(Clone)") ? o.name.Substring(0, o.name.Length - 7) : o.name; }

	/// <summary>
	/// Only objects active in the hierarchy count, and from each only its first component of type
	/// T.
	/// </summary>
	static IEnumerable<T> All<T>() where T : Component
	{
		return Engine.Objects.Where(Active).Select(o => o.GetComponent<T>()).Where(c => c != null);
	}

	/// <summary>
	/// The object itself, then every descendant depth first, inactive ones included.
	/// </summary>
	static IEnumerable<GameObject> Tree(GameObject go)
	{
		return new[] { go }.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => Tree(go.transform.GetChild(i).gameObject)));
	}

	// The handler of a script on go (the game's scripts), private ones too.
	static MethodInfo Method(GameObject go, string name)
	{
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		// Searches every MonoBehaviour type of the game's assembly that go carries. It takes the
		// first method of that name with at most one parameter, the most SendMessage can pass.
		// When two scripts on go share the name, whichever type GetTypes lists first wins.
		return typeof(GameCtrl).Assembly.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && go.GetComponent(t) != null)
			.Select(t => t.GetMethods(all).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1)).FirstOrDefault(m => m != null);
	}

	// A button of menu (or dialog) MENU that calls handler: its button's click when it has one, else the message to MENU.
	void Press(string menu, string handler, string arg)
	{
		// Active objects sort first, so "is not active" is printed only when no active object of
		// that name exists.
		var go = Named(menu).OrderBy(o => Active(o) ? 0 : 1).FirstOrDefault();
		if (go == null || !Active(go))
		{
			Print(go == null ? "no " + menu : menu + " is not active");
			return;
		}
		// Only active buttons in go's subtree count; the first whose click message equals handler
		// is taken.
		var item = Tree(go).Where(Active).Select(o => o.GetComponent<tk2dUIItem>()).FirstOrDefault(b => b != null && b.SendMessageOnClickMethodName == handler);
		var m = Method(go, handler);
		// Without an argument a matching button wins, so its click path runs as a tap would. With
		// an argument the handler gets the value by message, and the button is clicked without it
		// only when no method of that name is found. Example: "press options OnButtonSound" clicks
		// the Sound button under options.
		if (item != null && (arg == null || m == null))
			item.SimulateClick();
		else if (m == null)
		{
			Print("no receiver " + handler + " on " + menu);
			return;
		}
		else if (arg == null || m.GetParameters().Length == 0)
			go.SendMessage(handler);
		else
		{
			var t = m.GetParameters()[0].ParameterType;
			// Enums parse case-insensitively by name, and other types convert with invariant
			// culture, e.g. "0.5" to float. A failed conversion throws, and Run prints it.
			go.SendMessage(handler, t.IsEnum ? Enum.Parse(t, arg, true) : Convert.ChangeType(arg, t, CultureInfo.InvariantCulture));
		}
		// A lookup that fails above returns before stepping, so only a delivered press advances
		// time.
		Step(2);
	}

	void Tap(string name, int n)
	{
		// n counts active matches from 1 in Engine.Objects order, so "tap Start 2" takes the
		// second active Start. An n of 0 or less skips nothing and takes the first.
		var go = Named(name).Where(Active).Skip(n - 1).FirstOrDefault();
		if (go == null)
		{
			Print("no active " + name);
			return;
		}
		var item = go.GetComponent<tk2dUIItem>();
		if (item != null)
		{
			item.SimulateClick();
			Step(2);
			return;
		}
		// Without a tk2dUIItem the tap becomes mouse button 0 held for one frame at the object's
		// screen point, then released, for scripts that read the mouse or collider clicks.
		Input.mousePosition = ScreenPoint(go);
		Input.mouseHeld[0] = true;
		Step(1);
		Input.mouseHeld[0] = false;
		Step(2);
	}

	// Where go's collider centre is on the screen, through the first camera (main first) whose ray there meets go.
	static Vector3 ScreenPoint(GameObject go)
	{
		var box = go.GetComponent<Collider>();
		Vector3 w = box != null ? box.bounds.center : go.transform.position;
		Vector3? first = null;
		foreach (var cam in All<Camera>().OrderBy(c => c == Camera.main ? 0 : 1))
		{
			Vector3 o = cam.ScreenToWorldPoint(Vector3.zero);
			// o is the world point of screen pixel (0,0), and ax and ay are the world steps for
			// one pixel right and one pixel up. Solving d = px·ax + py·ay in x and y gives the
			// pixel.
			Vector3 ax = cam.ScreenToWorldPoint(new Vector3(1, 0, 0)) - o, ay = cam.ScreenToWorldPoint(new Vector3(0, 1, 0)) - o, d = w - o;
			float det = ax.x * ay.y - ax.y * ay.x;
			// Cramer's rule on that 2 by 2 system. Example: ax = (1,0), ay = (0,1), o = (-512,0)
			// and a target at (0,384) give d = (512,384), det = 1 and p = (512,384).
			var p = new Vector3((d.x * ay.y - d.y * ay.x) / det, (ax.x * d.y - ax.y * d.x) / det, 0);
			RaycastHit hit;
			// A hit on some other collider in front moves on to the next camera.
			if (Physics.Raycast(cam.ScreenPointToRay(p), out hit) && hit.collider.gameObject == go)
				return p;
			// The point through the first camera tried is the fallback; with no active camera the
			// world position itself is returned.
			first = first ?? p;
		}
		return first ?? w;
	}

	void Type(string name, string text)
	{
		// Active inputs come first, but an inactive one is still typed into when it is the only
		// match.
		var input = Named(name).OrderBy(o => Active(o) ? 0 : 1).Select(o => o.GetComponent<tk2dUITextInput>()).FirstOrDefault(c => c != null);
		if (input == null)
		{
			Print("no text input " + name);
			return;
		}
		input.Text = text;
		// The owning menu gets its change message here, as Set does for scrollbars.
		Changed(input);
		Step(2);
	}

	// A slider or bar gets the value.
	void Set(string name, float value)
	{
		// Picks an object of that name holding a scrollbar or a progress bar, active ones first. A
		// scrollbar also gets its menu's change message; a progress bar only gets the value.
		var go = Named(name).OrderBy(o => Active(o) ? 0 : 1).FirstOrDefault(o => o.GetComponent<tk2dUIScrollbar>() != null || o.GetComponent<tk2dUIProgressBar>() != null);
		if (go == null)
		{
			Print("no slider " + name);
			return;
		}
		var bar = go.GetComponent<tk2dUIScrollbar>();
		if (bar == null)
			go.GetComponent<tk2dUIProgressBar>().Value = value;
		else
		{
			bar.Value = value;
			Changed(bar);
		}
		Step(2);
	}

	// The change message of a widget to the menu whose field holds it, as the scene wires it.
	static void Changed(Component widget)
	{
		// Checks every menu, active or not, and each of its public instance fields. Matching is by
		// reference, so when login and register both have a usernameInput field, only the menu
		// holding this very input hears of it. DontRequireReceiver keeps a menu without the
		// handler from failing.
		foreach (var menu in Engine.Objects.Select(o => o.GetComponent<Menu>()).Where(m => m != null))
			foreach (var f in menu.GetType().GetFields())
				if (f.GetValue(menu) == (object)widget && onChange.ContainsKey(f.Name))
					menu.SendMessage(onChange[f.Name], SendMessageOptions.DontRequireReceiver);
	}

	void Key(string name, float seconds)
	{
		KeyCode key;
		// Names parse case-insensitively against KeyCode, e.g. "space" or "Escape".
		if (!Enum.TryParse(name, true, out key))
		{
			Print("unknown key " + name);
			return;
		}
		Input.held.Add(key);
		Step(seconds > 0 ? Frames(seconds) : 1);
		Input.held.Remove(key);
		// Two frames with the key up follow, so scripts can see the release.
		Step(2);
	}

	static Touch Finger(int id, TouchPhase phase, Vector2 pos, Vector2 delta)
	{
		// Every touch reports the fixed frame length as its delta time.
		return new Touch { fingerId = id, phase = phase, position = pos, deltaPosition = delta, deltaTime = Frame };
	}

	// Fingers go down at from[i], move by by[i] over moves frames, stay, and lift after seconds.
	void Fingers(Vector2[] from, Vector2[] by, int moves, float seconds)
	{
		// At least moves + 1 frames, so the lift comes after the last move. Swipe over 0.3 s with
		// 4 moves gives frames = 9. Frame 0 is Began at the start, frames 1 to 4 are Moved by d/4
		// each, frames 5 to 8 are Stationary at start + d, and frame 9 is Ended there.
		int frames = Math.Max(Frames(seconds), moves + 1);
		for (int f = 0; f <= frames; f++)
		{
			Input.fingers.Clear();
			for (int i = 0; i < from.Length; i++)
			{
				// The position stops growing after frame moves, so later frames hold the end
				// point.
				Vector2 step = by[i] / moves, pos = from[i] + step * Math.Min(f, moves);
				var phase = f == 0 ? TouchPhase.Began : f == frames ? TouchPhase.Ended : f <= moves ? TouchPhase.Moved : TouchPhase.Stationary;
				// Only Moved touches carry a delta; the list is rebuilt every frame, so last
				// frame's touches never linger.
				Input.fingers.Add(Finger(i, phase, pos, phase == TouchPhase.Moved ? step : Vector2.zero));
			}
			Step(1);
		}
		Input.fingers.Clear();
		Step(2);
	}

	void Swipe(Vector2 d, float seconds)
	{
		Fingers(new[] { centre }, new[] { d }, 4, seconds);
	}

	void Pinch(float d, float seconds)
	{
		// Two fingers start 200 apart on the centre line and separate by d in total, d/2 each, or
		// close when d is negative. moves is Frames(seconds) - 1, at least 1: over 0.3 s that
		// gives 8 moves of d/16 per finger, with the lift on frame 9.
		var off = new Vector2(100, 0);
		var move = new Vector2(d / 2, 0);
		Fingers(new[] { centre - off, centre + off }, new[] { -move, move }, Math.Max(1, Frames(seconds) - 1), seconds);
	}

	void Drag(Vector2 from, Vector2 d, float seconds)
	{
		// At least two steps; the button stays down across n + 1 evenly spaced positions from
		// `from` to from + d. For example, 0.3 s gives n = 9, with positions at f/9 of d.
		int n = Math.Max(2, Frames(seconds));
		Input.mouseHeld[0] = true;
		for (int f = 0; f <= n; f++)
		{
			Input.mousePosition = from + d * ((float)f / n);
			Step(1);
		}
		Input.mouseHeld[0] = false;
		Step(3);
	}

	// The object's name, after its parent's when another shown object has the same name.
	static string Name(Component c, ICollection<string> names)
	{
		// names holds every text and sprite name about to be printed, and only a name occurring
		// more than once gets its parent. For example, errorMessage under both login and register
		// prints as login/errorMessage and register/errorMessage when both are active. An object
		// without a parent keeps its plain name.
		var p = c.transform.parent;
		return names.Count(n => n == Shown(c)) > 1 && p != null ? Shown(p) + "/" + Shown(c) : Shown(c);
	}

	/// <summary>
	/// Prints one snapshot of the active scene, from menus down to the map camera.
	/// </summary>
	void Show()
	{
		var menus = All<Menu>().Select(m => Shown(m)).ToList();
		Print("menu: " + (menus.Count > 0 ? string.Join(", ", menus) : "-"));
		var g = GameCtrl.Instance;
		if (g != null)
			foreach (var d in new[] { g.sync, g.loading })
				if (d != null && Active(d))
					Print("dialog: " + d.name);
		var texts = All<tk2dTextMesh>().Where(t => !string.IsNullOrEmpty(t.text)).ToList();
		var sprites = All<tk2dBaseSprite>().Where(s => !string.IsNullOrEmpty(s.spriteName)).ToList();
		var names = texts.Select(t => Shown(t)).Concat(sprites.Select(s => Shown(s))).ToList();
		foreach (var t in texts)
			Print("text " + Name(t, names) + ": " + t.text.Replace("\n", " / ") + (t.color == Color.red ? " (red)" : t.color != Color.white ? string.Format(CultureInfo.InvariantCulture, " (colour {0:0.##},{1:0.##},{2:0.##},{3:0.##})", t.color.r, t.color.g, t.color.b, t.color.a) : ""));
		foreach (var s in sprites)
			Print("sprite " + Name(s, names) + ": " + s.spriteName);
		// Downloaded pictures: a sprite made from a texture, a renderer showing one.
		foreach (Component c in All<tk2dBaseSprite>().Where(s => s.texture != null).Cast<Component>().Concat(All<MeshRenderer>().Where(r => r.material.mainTexture != null)))
			Print("image " + Shown(c.transform.parent) + "/" + Shown(c));
		foreach (var i in All<tk2dUITextInput>().Where(i => !string.IsNullOrEmpty(i.Text)))
			Print("input " + Shown(i) + ": " + i.Text);
		foreach (var b in All<tk2dUIProgressBar>())
			Print("bar " + Shown(b) + ": " + b.Value.ToString("0.00", CultureInfo.InvariantCulture));
		var buttons = All<tk2dUIItem>().Select(b => Shown(b)).ToList();
		if (buttons.Count > 0)
			Print("buttons: " + string.Join(", ", buttons));
		var box = AndroidMessage.current;
		if (box != null)
			Print("message: " + box.title + " | " + box.message);
		// Cleared after printing, like the sound list below, so each show reports only the message
		// box and sounds that came since the last one.
		AndroidMessage.current = null;
		var mm = MenuManager.Instance;
		if (mm != null && mm.options != null)
		{
			var o = (OptionsMenu)mm.options;
			var clip = o.music != null ? o.music.clip : null;
			Print("music: " + (clip != null ? clip.name : "-") + " (sound " + (o.sound != null && o.sound.mute ? "off" : "on") + ", music " + (o.music != null && o.music.mute ? "off" : "on") + ")"
				+ (o.music != null && o.music.GetComponent<AudioLowPassFilter>().enabled ? " low-pass" : ""));
		}
		if (AudioSource.played.Count > 0)
			Print("sounds: " + string.Join(", ", AudioSource.played));
		AudioSource.played.Clear();
		var bunny = g != null ? g.bunny : null;
		// Bunny and camera lines print only while both the bunny and the HUD are active.
		if (bunny != null && Active(bunny.gameObject) && mm != null && mm.hud != null && Active(mm.hud.gameObject))
		{
			var p = bunny.transform.position;
			var lanes = All<Lane>().ToList();
			// The lane number is the index of the bunny's lane among active lanes in object order,
			// or "-" without a lane.
			Print(string.Format(CultureInfo.InvariantCulture, "bunny: ({0:0},{1:0}) {2} lane {3}", p.x, p.y, bunny.state, bunny.lane != null ? lanes.IndexOf(bunny.lane).ToString() : "-") + (bunny.model.gameObject.activeSelf ? "" : " model hidden"));
			Print(string.Format(CultureInfo.InvariantCulture, "camera: ({0:0},{1:0})", Camera.main.transform.position.x, Camera.main.transform.position.y));
		}
		foreach (var map in All<MapMenu>())
			Print(string.Format(CultureInfo.InvariantCulture, "map camera: ({0:0},{1:0}) zoom {2:0.00}", map.guiCamera.transform.position.x, map.guiCamera.transform.position.y, map.guiCamera.ZoomFactor));
	}
}
