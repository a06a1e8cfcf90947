/*
 * Drives the game from typed text commands. Start registers the three scene builders, loads boot,
 * steps until the menu is up, hooks Sparrow's events to console output and runs half a second.
 * Execute splits each line with Next and sends it to a helper that injects a touch, key, message,
 * dialog answer or reflected method call, then steps the engine so the effect shows up. Show
 * prints the scene, the current run and every recorded log; shownEvents and shownCalls remember
 * how far the growing logs were already printed, so each Show lists only new entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The Unity host's part: registers the scenes the game loads, boots the boot scene, runs the
/// frame loop and turns typed commands into touches, keys, native messages and dialog answers.
/// </summary>
public static class GameHost
{
	/// <summary>
	/// Counts of tracked events and native calls already printed by Show.
	/// </summary>
	static int shownEvents, shownCalls;

	public static void Start()
	{
		EngineHost.RegisterScene(BootScene.Name, BootScene.Create);
		EngineHost.RegisterScene(MenuScene.Name, MenuScene.Create);
		EngineHost.RegisterScene(GameScene.Name, GameScene.Create);
		EngineHost.LoadScene(BootScene.Name);
		// The loop stops when the menu is loaded or after 1000 steps, so a boot that never reaches
		// the menu cannot hang Start.
		for (int frame = 0; frame < 1000 && Application.loadedLevelName != MenuScene.Name; frame++)
			EngineHost.Step();
		Sparrow sparrow = Sparrow.GetInstance();
		// Handlers are attached only after the menu loads, so events fired during boot are not
		// printed.
		sparrow.OnChangeVC += (old, now) => Console.WriteLine("[event] coins " + old + " -> " + now);
		sparrow.OnRewardVC += (old, now, source) => Console.WriteLine("[event] reward " + (now - old) + " coins from " + source);
		sparrow.OnChangeVG += (vg, old, now) => Console.WriteLine("[event] " + vg.name + " " + old + " -> " + now);
		sparrow.OnRewardVG += (vg, old, now, source) => Console.WriteLine("[event] reward " + vg.name + " " + old + " -> " + now + " from " + source);
		sparrow.OnLevelComplete += state => Console.WriteLine("[event] level complete " + state.GetCurrentGroup() + " " + state.GetCurrentLevel());
		sparrow.OnLevelFailed += state => Console.WriteLine("[event] level failed " + state.GetCurrentGroup() + " " + state.GetCurrentLevel());
		sparrow.OnLevelUnlock += state => Console.WriteLine("[event] level unlocked " + state.GetCurrentGroup() + " " + state.GetCurrentLevel());
		EngineHost.Run(0.5f);
	}

	/// <summary>
	/// Runs one typed command (see the README).
	/// </summary>
	public static void Execute(string line)
	{
		// Everything from " #" on is dropped, so "tap Play # start" becomes "tap Play".
		string rest = line.Contains(" #") ? line.Substring(0, line.IndexOf(" #")) : line;
		rest = rest.Trim();
		string command = Next(ref rest);
		switch (command)
		{
			case "": case "#": break;
			case "tap": Tap(Next(ref rest)); break;
			case "swipe": Swipe(Next(ref rest)); break;
			case "key": Key(Next(ref rest), 0); break;
			// The seconds argument goes through Number, so unparsable text gives 0 and hold acts
			// like key.
			case "hold": Key(Next(ref rest), Number(Next(ref rest))); break;
			// The method name is followed by the rest of the line as one unsplit text argument.
			case "message": Message(Next(ref rest), Next(ref rest), rest); break;
			case "answer":
				if (!EtceteraAndroid.AnswerAlert(rest))
					Console.WriteLine("no dialog is open");
				EngineHost.Step();
				break;
			// The click is followed by two frames.
			case "gui": EngineHost.ClickGuiButton(rest); EngineHost.Step(); EngineHost.Step(); break;
			case "wait": EngineHost.Run(Number(Next(ref rest))); break;
			case "pause": EngineHost.ApplicationPause(Next(ref rest) != "off"); EngineHost.Step(); break;
			case "sparrow": Call(Sparrow.GetInstance(), rest); break;
			case "level":
				string group = Next(ref rest);
				// The level number is truncated to int, so "2.7" reads as level 2.
				SfLibLevelUserState level = Sparrow.GetInstance().LvGetLevelUserState(group, (int)Number(Next(ref rest)));
				if (level == null)
					Console.WriteLine("no such level in group " + group);
				else
					Call(level, rest);
				break;
			case "show": Show(); break;
			default: Console.WriteLine("unknown command: " + command); break;
		}
	}

	static void Tap(string name)
	{
		GameObject target = GameObject.Find(name);
		if (target == null)
		{
			Console.WriteLine("no active object " + name);
			return;
		}
		Vector3 point = Camera.main.WorldToScreenPoint(target.transform.position);
		// z <= 0 means the point is behind the camera, and the other tests reject points outside
		// the screen rectangle.
		if (point.z <= 0 || point.x < 0 || point.y < 0 || point.x > Screen.width || point.y > Screen.height)
		{
			Console.WriteLine(name + " is not on screen");
			return;
		}
		// The same start and end point makes the touch a tap.
		Touch(point, point);
	}

	static void Swipe(string direction)
	{
		Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
		// A direction other than the four known ones gives zero offset, so the swipe turns into a
		// tap at the center.
		float x = direction == "left" ? -100 : direction == "right" ? 100 : 0;
		float y = direction == "down" ? -100 : direction == "up" ? 100 : 0;
		Touch(center, new Vector2(center.x + x, center.y + y));
	}

	static void Touch(Vector2 from, Vector2 to)
	{
		// Began and Ended each get their own frame, so scripts see both phases.
		EngineHost.SetTouches(new Touch(0, from, TouchPhase.Began));
		EngineHost.Step();
		EngineHost.SetTouches(new Touch(0, to, TouchPhase.Ended));
		EngineHost.Step();
	}

	static void Key(string name, float seconds)
	{
		KeyCode key;
		// Names are matched ignoring case, with "Arrow" added on a second try, so "left" resolves
		// to LeftArrow.
		if (!Enum.TryParse(name, true, out key) && !Enum.TryParse(name + "Arrow", true, out key))
		{
			Console.WriteLine("unknown key " + name);
			return;
		}
		EngineHost.KeyDown(key);
		// A held key stays down for the given seconds of run time. Otherwise it stays down for one
		// frame.
		if (seconds > 0)
			EngineHost.Run(seconds);
		else
			EngineHost.Step();
		EngineHost.KeyUp(key);
		EngineHost.Step();
	}

	static void Message(string name, string method, string text)
	{
		GameObject target = GameObject.Find(name);
		if (target == null)
			Console.WriteLine("no active object " + name);
		else if (text.Length > 0)
			target.SendMessage(method, text);
		else
			target.SendMessage(method);
		if (target != null && method == "Connected")
			EngineHost.JavaAnswers["isConnected"] = true; // the native GetJar client is connected once it called back
		EngineHost.Step();
	}

	/// <summary>
	/// Calls a public method of the target by name with the typed arguments, as a game script would.
	/// </summary>
	static void Call(object target, string line)
	{
		string name = Next(ref line);
		List<string> args = new List<string>();
		while (line.Length > 0)
			args.Add(Next(ref line));
		// The first overload with this name and argument count whose arguments all convert is
		// used. GetMethods returns methods in no fixed order.
		foreach (MethodInfo method in target.GetType().GetMethods().Where(m => m.Name == name && m.GetParameters().Length == args.Count))
		{
			object[] values = method.GetParameters().Select((p, i) => Convert(p.ParameterType, args[i])).ToArray();
			// DBNull marks an argument Convert could not parse.
			if (values.Contains(DBNull.Value))
				continue;
			try
			{
				object result = method.Invoke(target, values);
				if (method.ReturnType != typeof(void))
					Console.WriteLine(name + ": " + result);
			}
			catch (TargetInvocationException e)
			{
				// as Unity logs a script's exception and goes on
				Debug.LogError(e.InnerException);
			}
			// A frame is stepped whether the call returned or threw.
			EngineHost.Step();
			return;
		}
		// Reached when no overload matched the count or none had convertible arguments.
		Console.WriteLine("no method " + name + " taking " + args.Count + " arguments");
	}

	static object Convert(Type type, string text)
	{
		if (type == typeof(string))
			return text;
		if (type == typeof(SfVirtualGood))
			return Sparrow.GetInstance().VgGetItem(text);
		try
		{
			// The invariant culture makes "1.5" parse with a dot on every system.
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return DBNull.Value;
		}
	}

	static void Show()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		Console.WriteLine("coins: " + Sparrow.GetInstance().VcGetAmount());
		GameManager game = GameManager.instance;
		// The run line and nearby objects are printed only while a GameManager exists, which is
		// during the game level.
		if (game != null)
		{
			CarBehaviour car = game.playerCarBehaviour;
			CoinTruckBehaviour truck = game.coinTruckBehaviour;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "run: score {0}, coins {1}, speed {2:0.0}, hp {3:0.00}, lane {4}, nitro {5:0.00}, z {6:0.0}; truck {7} lane {8}, hp {9:0.00}, {10:0.0} ahead",
				game.score, game.coins, game.speed, game.playerHP, car.currentTrack, car.nitro, car.transform.position.z,
				MobManager.instance.truckNo, truck != null ? truck.currentTrack : -1, truck != null ? truck.hitPoints : 0, truck != null ? truck.transform.position.z - car.transform.position.z : 0));
			float z = car.transform.position.z;
			// Lists obstacles and chests from 1 unit behind to 20 ahead of the car, nearest first.
			// The lane is the x offset from lane 0 divided by trackWidth and rounded: an offset of
			// 2.1 widths prints lane 2, and a body 3.5 ahead prints "+3.5".
			List(UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>()
				.Where(b => (b.tag == "Obstacle" || b.tag == "Chest") && b.position.z > z - 1 && b.position.z < z + 20).OrderBy(b => b.position.z)
				.Select(b => string.Format(CultureInfo.InvariantCulture, "{0} lane {1} {2:+0.0;-0.0}", b.name.Replace("(Clone)", ""),
					Mathf.RoundToInt((b.position.x - StraightEndlessGenerator.TrackX(0)) / StraightEndlessGenerator.trackWidth), b.position.z - z)), "near");
		}
		foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
			Console.WriteLine("  " + text.name + ": " + text.text);
		List<FlurryAndroid.LoggedEvent> events = FlurryAndroid.events;
		// shownEvents advances past each printed event, so the next Show starts where this one
		// stopped.
		for (; shownEvents < events.Count; shownEvents++)
			Console.WriteLine("tracked: " + events[shownEvents].name + " " + string.Join(", ", events[shownEvents].parameters.Select(p => p.Key + "=" + p.Value)));
		List(EngineHost.OpenedUrls, "urls opened");
		List(EngineHost.GuiBoxTexts, "on screen");
		List(AdMob.interstitialsShown, "admob shown");
		List(ChartboostAndroid.interstitialsShown, "chartboost shown");
		List(VungleAndroid.shown.Select(s => (s.incentivized ? "rewarded " : "") + s.watched + "/" + s.length + "s"), "vungle shown");
		List(PlayHavenManager.contentRequests, "playhaven shown");
		if (FuseAPI.adsShown + FuseAPI.moreGamesShown + FuseAPI.notificationsShown + ChartboostAndroid.moreAppsShown > 0)
			Console.WriteLine("fuse shown: ads " + FuseAPI.adsShown + ", more games " + FuseAPI.moreGamesShown + ", notifications " + FuseAPI.notificationsShown + "; chartboost more apps " + ChartboostAndroid.moreAppsShown);
		// isConnected calls are hidden, and shownCalls is set to the full count, so hidden calls
		// are also skipped next time.
		List(EngineHost.JavaCalls.Skip(shownCalls).Where(c => c.Method != "isConnected").Select(c => c.ToString()), "native calls");
		shownCalls = EngineHost.JavaCalls.Count;
		List(Unibiller.purchasesStarted, "purchases started");
		List(Unibiller.purchaseCounts.Select(p => p.Key + " x" + p.Value), "purchases completed");
		if (EtceteraAndroid.openAlert != null)
			Console.WriteLine("dialog: " + EtceteraAndroid.openAlert.title + " [" + EtceteraAndroid.openAlert.positiveButton + " / " + EtceteraAndroid.openAlert.negativeButton + "]");
	}

	static void List(IEnumerable<string> items, string label)
	{
		// Nothing is printed for an empty list, label included.
		if (items.Any())
			Console.WriteLine(label + ": " + string.Join("; ", items));
	}

	static float Number(string text)
	{
		float value;
		// Text that does not parse yields 0.
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	/// <summary>
	/// The next word of the line, or a "quoted phrase"; the rest stays in line.
	/// </summary>
	static string Next(ref string line)
	{
		line = line.TrimStart();
		int end;
		string word;
		// Text between quotes is one word. For "\"Play Again\" now", the word is Play Again and
		// "now" stays in line.
		if (line.StartsWith("\""))
		{
			end = line.IndexOf('"', 1);
			// A quote with no closing quote takes the rest of the line.
			if (end < 0)
				end = line.Length;
			word = line.Substring(1, Math.Max(0, end - 1));
			end = Math.Min(line.Length, end + 1);
		}
		else
		{
			// An unquoted word ends at the first space.
			end = line.IndexOf(' ');
			if (end < 0)
				end = line.Length;
			word = line.Substring(0, end);
		}
		line = line.Substring(end).TrimStart();
		return word;
	}
}
