// The host's part, standing in for the phone's player: starts the server stand-in, loads the first scene, runs frames
// and reads typed commands (show, tap, call, type, wait, scene, quit); each command's output ends with "#done".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		// Each scene and the controller its scene file held (type names, resolved at run time). "A+B+Name:C": the scene's
		// other components, B on the controller object, C on a child object called Name (or at "UIRoot/..." under the canvas);
		// "C(field=value,field.sub=value,...)" also sets the values the scene file held for C (enums by name); "-UIRoot/..."
		// is an object it held hidden, "!Name" a child of the controller object that it did not hold, "~Name" a prefab it referenced.
		static readonly Dictionary<string, string> SceneTable = new Dictionary<string, string>
		{
			{ "TopScene", "TopSceneController" },
			{ "UserRestoreScene", "UserRestoreSceneController" },
			{ "HomeScene", "HomeSceneController" },
			{ "TitleScene", "TitleSceneController+UIRoot/MainCamera/ControllPanel/ScrollPanel/SlideContainer/TopContainer:TitleTopContainer+UIRoot/MainCamera/ControllPanel/ScrollPanel/SlideContainer/MainContainer:TitleMainContainer+UIRoot/MainCamera/ControllPanel/ScrollPanel/SlideContainer/SubContainer:TitleSubContainer"
				+ "+-UIRoot/MainCamera/ControllPanel/ScrollPanel/SlideContainer/MainContainer/StoryGrid/StoryBase/ExchangeButton/SaleObject+UIRoot/MainCamera/ControllPanel/Announce:TitleAnnounceContainer" },
			{ "StoryScene", "StoryDownloadController" },
			{ "StorySceneNovel", "StoryDownloadController" },
			{ "PlayScene", "ScriptEngineController+PlayNovelController" },
			{ "PlaySceneChatMode", "ScriptEngineChatController+ChatController+ChatDialog:ChatDialog+ChatMenuDialog:ChatMenuDialog+ChatSelectController:ChatSelectController" },
			{ "PlaySceneComicMode", "ScriptEngineChatController+ComicController+ChatDialog:ChatDialog+ChatMenuDialog:ChatMenuDialog" },
			{ "PlaySceneNovelMode", "ScriptEngineNovelController+NovelController+NovelDialog:NovelDialog+NovelMenuDialog:NovelMenuDialog+NovelSelectController:NovelSelectController" },
			{ "ClearPopupScene", "ClearPopupSceneController" },
			{ "MovieScene", "MovieSceneController" },
			{ "BookshelfScene", "BookshelfSceneController" },
			{ "MyPageScene", "MyPageSceneController" },
			{ "MyRoomScene", "MyRoomSceneController" },
			{ "SkinScene", "SkinSceneController+UIRoot/WindowMargin:WindowMargin" },
			{ "AlbumListScene", "AlbumListSceneController" },
			{ "SearchTop", "SearchTop.SearchTopSceneController" + SearchParts + "+HomeSceneController+SearchTop.UIController+ReviewTab+SearchTop.MainScrollObserver+!Comment" },
			{ "SearchResultScene", "SearchResultSceneController" },
			{ "BundleScene", "BundleSceneController" },
			{ "CampaignScene", "CampaignSceneController" },
			{ "SettingScene", "SettingSceneController" },
			{ "GachaEventTopScene", "GachaEventTopSceneController" },
			{ "GachaEventListScene", "GachaEventListSceneController" },
			{ "GachaEventItemListScene", "GachaEventItemListSceneController+scrollPanel/Grid:UIGrid(maxPerLine=3)" },
			{ "GachaEventPlayScene", "GachaPlayEffectController" },
			{ "GachaEventResultScene", "GachaEventResultSceneController" },
			{ "VoteHomeScene", "VoteHomeSceneController" },
			{ "VoteOfficeScene", "VoteOfficeSceneController" },
			{ "VoteRankingScene", "VoteRankingSceneController" },
		};

		// The search top's lists and form, held by the SearchTop scene and by the home's search tab (item templates first:
		// the scene's parts are built in turn; then each is the prefab its list referenced, out of the scene).
		const string SearchParts = "+_Panel_Search/_tab_title/container/_ItemPrefab:SearchTop.SearchResultItemContainer+_Panel_Search/_tab_title/container:SearchTop.SearchTopResultListContainer(_category=title)+~_Panel_Search/_tab_title/container/_ItemPrefab"
			+ "+_Panel_Search/_tab_story/container/_ItemPrefab:SearchTop.SearchResultItemContainer+_Panel_Search/_tab_story/container:SearchTop.SearchTopResultListContainer(_category=gstory)+~_Panel_Search/_tab_story/container/_ItemPrefab"
			+ "+_Panel_Search/_tab_chara/container/_ItemPrefab:SearchTop.SearchResultItemContainer+_Panel_Search/_tab_chara/container:SearchTop.SearchTopResultListContainer(_category=chara)+~_Panel_Search/_tab_chara/container/_ItemPrefab"
			+ "+_Panel_Search:SearchTop.SearchFormUI(_CurrentCategory=title,_tab_title.category=title,_tab_story.category=gstory,_tab_chara.category=chara)";

		// Prefabs whose component is named otherwise than the prefab ("A+B+child/path:C(field=value,...)", see EngineHost.PrefabComponents).
		static readonly Dictionary<string, string> PrefabTable = new Dictionary<string, string>
		{
			{ "TransferSelectionPopup", "TrasferSelectionPopup" },
			{ "RewardPopup", "RewardStoryPopup" },
			{ "NovelUrgeNext", "NovelUrgeButton" }, { "ChatUrgeNext", "ChatUrgeButton" },
			{ "VoteTicketExchangePopup", "VoteTicketPopup" },
			{ "VoteTicketExchangeConfirmPopup", "VoteTicketConfirmPopup" },
			{ "FreeTab", "FreeTabContainer" }, { "NewTab", "NewTabController" }, { "FeatureTab", "FeatureTabContainer" },
			{ "RankingTab", "RankingTabController" }, { "Ranking", "RankingContainer" },
			{ "TitleRecommendPopup", "TitleRecommendPopup+ImageBase:TitleRecommendQuestion(parentPopup=@)+ImageBase:UIButton(onClick=@ImageBase.OnTitleRecommendQuestionButton)"
				+ "+CntentBody/ContentGrid:UIGrid+CntentBody/DispryLabel:UILabel+-tutorialPanelBase" },
			{ "CaptionTitle", "CaptionTitleContainer+Texture:UIButton(onClick=@.ShowPopupTitleDetail)+PrologueSprite:UIButton(onClick=@.OnTapPrologue)" },
			{ "ProfileEditPopup", "ProfileEditPopup+selectImagePopup/TitleFilter:ProfileIconTitleFilterController+-selectImagePopup/TitleFilter+-profilePopup/BirthdayInfo" },
			{ "MyRoomClosetPopup", "MyRoomClosetPopup" + string.Concat(new[] { "Dress", "CommentPack", "BackGround", "BackGroundMusic" }
				.Select(c => "+-ScrollPanel/" + c + "Container/ItemBase/Frame+-ScrollPanel/" + c + "Container/ItemBase")) },
			{ "SearchTab", "SearchTop.SearchTopSceneController+SearchTop.UIController+ReviewTab+SearchTop.MainScrollObserver+!Comment" + SearchParts },
			{ "Comment", "SearchCommentControllor+-+-ReviewBannerTable/BannerPanel/BannerGridPanel/NewGrid" },
			{ "NameInputPopup", "NameInputPopup+firstNameInput:UIInput(label=@firstName)+lastNameInput:UIInput(label=@lastName)" },
			{ "LoginBonusPopup", "LoginBonusPopup+mCellBase:LoginBonusStampCell(backgroundObjList=@mCellBase/Normal|@mCellBase/Special,dayLabelList=@mCellBase/Normal/Day|@mCellBase/Special/Day)" },
			{ "ComeBackBonusPopup", "ComeBackBonusPopup(cellBase=@CellPoint|@CellItem)" },
			{ "DaiiyFreeExchangeComfirmPopup", "DailyFreeExchangeComfirmPopup" },
			{ "SelectPayEffect", "SelectPayEffect+-couponBalloon" },
			{ "ExchangePopup", "ExchangePopup" + string.Concat(new[] { "MessageLabel", "ItemPoint", "OwnPoint", "DiffPoint", "LoveChoiceMessageLabel" }
				.Select(l => "+ExchangeContainer/" + l + ":UILabel")) + "+-ExchangeContainer/LoveChoiceMessageLabel" },
			{ "SkipExchangePopup", "SkipExchangePopup+PopupTitleLabel:UILabel+SkipExchangeContainer/MessageLabel:UILabel+SkipExchangeContainer/CoutioinLabel:UILabel" },
			{ "StoryTimeSalePopup", "StoryTimeSalePopup(salePopup=@SalePopup,closePopup=@ClosePopup)" },
			{ "CouponDetailPopup", "CouponDetailPopup(titlePanel=@ScrollPanel/TitlePanel)" },
			{ "StoryClearPopup", "StoryClearPopup" + string.Concat(new[] { "followBoth", "followExchange", "followItem", "NotFollow" }
				.Select(f => "+-GStoryPopup/" + f + "+-GStoryPopup/" + f + "/ButtonObject/StoryPurchaseButton/SaleObject+-GStoryPopup/" + f + "/ButtonObject/StoryPurchaseButton/CouponBallon")) },
			{ "SeeMorePopup", "SeeMorePopup" + string.Concat(new[] { "Texture", "Label", "Story", "Title", "Bundle" }.Select(c => "+-ScrollPanel/Table/" + c)) },
		};

		const int QuietFrames = 65;           // over 2 s of simulated time after the last HTTP request, so a 2 s pause between requests is bridged
		const double WaitCapSeconds = 30;     // real-time cap of a default wait

		public static int Main(string[] args)
		{
			Console.OutputEncoding = new UTF8Encoding(false);
			foreach (var kv in SceneTable)
			{
				var t = FindType(kv.Value.Split('+')[0]);
				if (t != null) EngineHost.SceneControllers[kv.Key] = t;
			}
			foreach (var kv in PrefabTable) EngineHost.PrefabComponents[kv.Key] = kv.Value;
			EngineHost.SceneBuilt += OnSceneBuilt;
			Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) lock (exceptions) exceptions.Add(message); };
			new System.Threading.Thread(Watchdog) { IsBackground = true }.Start();
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("API_SERVER")))
				Safe(() => Environment.SetEnvironmentVariable("API_SERVER", GameServer.Server.Start()));

			string first = args.Length > 0 ? args[0] : "TopScene";
			Safe(() => { SceneManager.LoadScene(first); EngineHost.RunFrame(); });
			Safe(() => Wait(null));
			Console.WriteLine("started " + SceneManager.GetActiveScene().name);
			Done();

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0) continue;
				int sp = line.IndexOf(' ');
				string cmd = sp < 0 ? line : line.Substring(0, sp);
				string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
				if (cmd == "quit") { Console.WriteLine("bye"); Done(); return 0; }
				System.Threading.Interlocked.Exchange(ref commandStarted, Stopwatch.GetTimestamp());
				Safe(() => Run(cmd, rest));
				Done();
			}
			return 0;
		}

		// Exceptions the game's code threw while the command ran (the engine log on stderr has their stacks).
		static readonly List<string> exceptions = new List<string>();
		static long commandStarted = Stopwatch.GetTimestamp();
		const int StuckSeconds = 120;

		static void Done()
		{
			lock (exceptions)
			{
				foreach (var m in exceptions.Distinct().Take(10)) Console.WriteLine("exception: " + m);
				exceptions.Clear();
			}
			Console.WriteLine("#done");
			Console.Out.Flush();
			Console.Error.WriteLine("#done");   // the log's lines so far are out too
			Console.Error.Flush();
			System.Threading.Interlocked.Exchange(ref commandStarted, 0);
		}

		// A command that never returns (a loop in the game's code) ends the Player instead of hanging it.
		static void Watchdog()
		{
			while (true)
			{
				System.Threading.Thread.Sleep(1000);
				long t = System.Threading.Interlocked.Read(ref commandStarted);
				if (t != 0 && Stopwatch.GetElapsedTime(t).TotalSeconds > StuckSeconds)
				{
					Console.WriteLine("error: the command has run for " + StuckSeconds + " s; the Player stops");
					Console.WriteLine("#done");
					Console.Out.Flush();
					Environment.Exit(3);
				}
			}
		}

		static void Safe(Action a)
		{
			try { a(); }
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Console.WriteLine("error: " + e.GetType().FullName + ": " + e.Message);
				Console.Error.WriteLine(e);
			}
		}

		static void Run(string cmd, string rest)
		{
			switch (cmd)
			{
				case "show": Show(); break;
				case "scene": Console.WriteLine(SceneManager.GetActiveScene().name); break;
				case "wait": Wait(rest.Length > 0 ? int.Parse(rest, CultureInfo.InvariantCulture) : (int?)null); break;
				case "tap": Tap(rest); break;
				case "call": Call(rest); break;
				case "type": TypeText(rest); break;
				default: Console.WriteLine("unknown command: " + cmd + " (show, tap <path>, call <Component>.<Method> [args], type <path> <text>, wait [frames], scene, quit)"); break;
			}
		}

		// ---- scene set-up ----
		static void OnSceneBuilt(string scene, GameObject root)
		{
			Func<string, GameObject> find = path => path.StartsWith("UIRoot/") ? GameObject.Find(path) : root.transform.Find(path).gameObject;
			if (SceneTable.TryGetValue(scene, out var parts))
				foreach (var part in parts.Split('+').Skip(1))
				{
					if (EngineHost.HeldApart(root, part, find)) continue;
					int colon = part.IndexOf(':'), paren = part.IndexOf('(');
					var t = FindType(part.Substring(colon + 1, (paren < 0 ? part.Length : paren) - colon - 1));
					var host = colon < 0 ? root : find(part.Substring(0, colon));
					if (t == null) continue;
					var c = host.GetComponent(t) ?? host.AddComponent(t);
					// "(field=value,...)": values the scene file held for that component
					if (paren >= 0) foreach (var set in part.Substring(paren + 1).TrimEnd(')').Split(','))
						EngineHost.SetPath(c, set.Substring(0, set.IndexOf('=')).Split('.'), 0, set.Substring(set.IndexOf('=') + 1));
				}
			var uiRoot = GameObject.Find("UIRoot");
			if (uiRoot == null) return;
			var uiRootType = FindType("UIRoot");
			if (uiRootType != null && uiRoot.GetComponent(uiRootType) == null) uiRoot.AddComponent(uiRootType);
			var cam = uiRoot.transform.Find("MainCamera");
			var uiCameraType = FindType("UICamera");
			if (cam != null && uiCameraType != null && cam.gameObject.GetComponent(uiCameraType) == null) cam.gameObject.AddComponent(uiCameraType);
		}

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (typeCache.TryGetValue(name, out var t)) return t;
			foreach (var asmName in new[] { "Game", "NGUI", "Plugins" }) { try { Assembly.Load(asmName); } catch { } }
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = asm.GetType(name, false);
				if (t != null) break;
			}
			return typeCache[name] = t;
		}

		// ---- wait ----
		static void Wait(int? frames)
		{
			if (frames.HasValue)
			{
				EngineHost.RunFrames(frames.Value);
				Console.WriteLine("waited " + frames.Value + " frames");
				return;
			}
			var sw = Stopwatch.StartNew();
			int quiet = 0, n = 0;
			while (quiet < QuietFrames)
			{
				if (sw.Elapsed.TotalSeconds > WaitCapSeconds) { Console.WriteLine("wait: still busy after " + WaitCapSeconds + " s (" + EngineHost.HttpInFlight + " request(s) running)"); break; }
				EngineHost.RunFrame();
				n++;
				if (System.Threading.Volatile.Read(ref EngineHost.HttpInFlight) > 0) { quiet = 0; System.Threading.Thread.Sleep(2); }
				// the quiet frames also give the game's own background threads (file writes) real time to end
				else { quiet++; System.Threading.Thread.Sleep(3); }
			}
			Console.WriteLine("waited " + n + " frames");
		}

		// ---- show ----
		static void Show()
		{
			Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
			foreach (var root in EngineHost.Roots().ToList())
				if (root.activeSelf) Print(root, 0);
		}

		static void Print(GameObject g, int depth)
		{
			var sb = new StringBuilder();
			sb.Append(' ', depth * 2).Append(g.name);
			foreach (var c in g.GetComponents<Component>())
			{
				var t = c.GetType();
				if (Is(t, "UILabel")) sb.Append(" [label \"").Append(Prop(c, "text")).Append("\"]");
				else if (Is(t, "UITexture")) sb.Append(" [texture ").Append(Prop(Prop<object>(c, "mainTexture"), "name")).Append(']');
				else if (Is(t, "UISprite")) sb.Append(" [sprite ").Append(Prop(c, "spriteName")).Append(']');
				else if (Is(t, "UIInput")) sb.Append(" [input \"").Append(Prop(c, "value")).Append("\"]");
				else if (Is(t, "UIButton")) sb.Append(" [button]");
				else if (c is AudioSource a) sb.Append(" [audio ").Append(a.clip != null ? a.clip.name : "").Append(a.isPlaying ? " playing" : " stopped").Append(" volume ").Append(a.volume.ToString(CultureInfo.InvariantCulture)).Append(']');
			}
			Console.WriteLine(sb.ToString().Replace("\n", "\\n"));
			foreach (Transform ch in g.transform)
				if (ch.gameObject.activeSelf) Print(ch.gameObject, depth + 1);
		}

		static bool Is(Type t, string name) { for (; t != null; t = t.BaseType) if (t.Name == name) return true; return false; }
		static T Prop<T>(object o, string name) where T : class
		{
			if (o == null) return null;
			try { return o.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance)?.GetValue(o) as T; }
			catch { return null; }
		}
		static string Prop(object o, string name) { return Prop<object>(o, name)?.ToString() ?? ""; }

		// ---- tap / type: objects by path; "name[n]" is the n-th shown child of that name; a part that the prefab would hold
		// and the code has not looked up yet is built on demand, as the code's own lookups build it (not a name of digits: a row
		// that the code makes, so a row the data lacks is not found) ----
		static GameObject Resolve(string path)
		{
			var parts = path.Trim('/').Split('/');
			for (int build = 0; build < 2; build++)
				foreach (var start in FindAll(parts[0]))
				{
					var t = start.transform;
					for (int i = 1; i < parts.Length && t != null; i++) t = Child(t, parts[i], build == 1);
					if (t != null) return t.gameObject;
				}
			Console.WriteLine("no active object " + path);
			return null;
		}

		static Transform Child(Transform t, string part, bool build)
		{
			int n = 0, br = part.EndsWith("]") ? part.LastIndexOf('[') : -1;
			if (br > 0 && int.TryParse(part.Substring(br + 1, part.Length - br - 2), out n)) part = part.Substring(0, br);
			var named = t.Cast<Transform>().Where(ch => ch.name == part).ToList();
			if (named.Count == 0) return build && n == 0 && !part.All(char.IsDigit) ? t.Find(part) : null;
			if (n == 0) n = 1;
			var shown = named.Where(ch => ch.gameObject.activeInHierarchy).ToList();
			return n >= 1 && n <= shown.Count ? shown[n - 1] : null;
		}

		static IEnumerable<GameObject> FindAll(string name)
		{
			var all = EngineHost.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).Where(g => g.name == name).ToList();
			return all.OrderBy(g => g.transform.parent == null ? 0 : 1);
		}

		static void Tap(string path)
		{
			var go = Resolve(path);
			if (go == null) return;
			var tap = FindType("UICamera")?.GetMethod("Tap", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(GameObject) }, null);
			if (tap != null) tap.Invoke(null, new object[] { go });
			else go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Console.WriteLine("tapped " + path);
			EngineHost.RunFrame();
		}

		static void TypeText(string rest)
		{
			int sp = rest.IndexOf(' ');
			string path = sp < 0 ? rest : rest.Substring(0, sp);
			string text = sp < 0 ? "" : rest.Substring(sp + 1);
			var go = Resolve(path);
			if (go == null) return;
			var input = go.GetComponents<Component>().FirstOrDefault(c => Is(c.GetType(), "UIInput") || Is(c.GetType(), "UIProgressBar"))
				?? go.GetComponent(FindType("UIInput"));   // an input built on demand gets its UIInput as the code's lookup would
			if (input == null) { Console.WriteLine("no UIInput or slider on " + path); return; }
			var value = input.GetType().GetProperty("value");   // a slider's value is a number ("type BgmSlider 0.8")
			value.SetValue(input, Convert.ChangeType(text, value.PropertyType, CultureInfo.InvariantCulture));
			input.GetType().GetMethod("Submit", Type.EmptyTypes)?.Invoke(input, null);
			Console.WriteLine("typed " + path);
			EngineHost.RunFrame();
		}

		// ---- call ----
		static void Call(string rest)
		{
			var words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].LastIndexOf('.') < 0) { Console.WriteLine("usage: call <Component>.<Method> [args]"); return; }
			int dot = words[0].LastIndexOf('.');
			string typeName = words[0].Substring(0, dot), method = words[0].Substring(dot + 1);
			var args = words.Skip(1).ToArray();
			// "path/Component.Method": the component on that object; else the live ones, a shown one first, and of popups the top one
			int slash = typeName.LastIndexOf('/');
			GameObject on = slash < 0 ? null : Resolve(typeName.Substring(0, slash));
			if (slash >= 0 && on == null) return;
			if (slash >= 0) typeName = typeName.Substring(slash + 1);
			var comps = (on != null ? on.GetComponents<Component>() : EngineHost.Roots().SelectMany(r => r.GetComponentsInChildren<Component>(true)))
				.Where(c => c.GetType().Name == typeName || c.GetType().FullName == typeName)
				.OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ThenByDescending(PopupIndex).ToList();
			if (comps.Count == 0) { Console.WriteLine("no live component " + typeName); return; }
			var target = comps[0];
			// a public method is a handler the scene file would have wired; a non-public one, an event the missing
			// animation clip would have sent (the engine's animation events call methods of any visibility)
			var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length)
				?? target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
			if (m == null) { Console.WriteLine("no method " + typeName + "." + method + " with " + args.Length + " argument(s)"); return; }
			var ps = m.GetParameters();
			var values = new object[args.Length];
			for (int i = 0; i < args.Length; i++) values[i] = Parse(args[i], ps[i].ParameterType);
			object r;
			try { r = m.Invoke(target, values); }
			catch (TargetInvocationException e) { EngineHost.LogException(e.InnerException); Console.WriteLine("error: " + e.InnerException.GetType().FullName + ": " + e.InnerException.Message); r = null; }
			if (r is IEnumerator e2 && target is MonoBehaviour mb) mb.StartCoroutine(e2);
			Console.WriteLine("called " + typeName + "." + method + (m.ReturnType != typeof(void) && !(r is IEnumerator) ? " -> " + r : ""));
			EngineHost.RunFrame();
		}

		// 1 + the place of the popup that holds the component among the open popups (the last opened is on top), 0 outside popups
		static int PopupIndex(Component c)
		{
			var panel = FindType("PopupPanel");
			for (var t = c.transform; panel != null && t.parent != null; t = t.parent)
				if (t.parent.gameObject.GetComponents(panel).Length > 0) return t.GetSiblingIndex() + 1;
			return 0;
		}

		static object Parse(string s, Type t)
		{
			if (t == typeof(string)) return s;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				// an object argument is a path: its last part is found, or built on an object built on demand
				int slash = s.LastIndexOf('/');
				var go = slash < 0 ? Resolve(s) : Resolve(s.Substring(0, slash))?.transform.Find(s.Substring(slash + 1))?.gameObject;
				if (go == null || t == typeof(GameObject)) return go;
				return t == typeof(Transform) ? go.transform : go.GetComponent(t);
			}
			if (t.IsEnum) return Enum.Parse(t, s, true);
			return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}
	}
}
