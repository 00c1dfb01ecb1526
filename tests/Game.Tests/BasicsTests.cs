/*
 * Exercises individual game components (panels, the map road, pointer and mouse input, scene
 * loading, event triggers, the state machine, hit images, the items panel and level scoring) by
 * driving them frame by frame through Host. Host sets keys and mouse buttons, sends pointer and
 * mouse messages, and advances time with Frame or Run. The private helpers build GameObjects, set
 * private fields by reflection, and press and release inputs across two frames. Each test wires
 * UnityEvent listeners into counters or string logs, steps frames, then asserts on the resulting
 * state or on the order of logged events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using game;
using Interactable;
using PathCreation;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// The jobs of the first files brought into the build, through the real classes on the stand-in.
	[Collection("engine")]
	public class BasicsTests : EngineTest
	{
		public BasicsTests()
		{
			// Both counters are static, so without this reset they would keep the frame numbers
			// left by the previous test in the collection; -1 is set before every test.
			CommonIncludes.LastClickFrameNumber = CommonIncludes.LastMouseEnterFrameNumber = -1;
		}

		/// <summary>
		/// Components listed in types are added at construction; the object is activated or
		/// deactivated before it is parented, and a null parent leaves it at the scene root.
		/// </summary>
		private static GameObject Go(string name, Transform parent = null, bool active = true, params Type[] types)
		{
			var go = new GameObject(name, types);
			go.SetActive(active);
			go.transform.SetParent(parent);
			return go;
		}

		/// <summary>
		/// The field is looked up on typeof(T), the static type, not on the runtime type, so it
		/// must be declared on T itself; a missing name makes GetField return null and SetValue
		/// throw. Returns obj so calls can be chained.
		/// </summary>
		private static T With<T>(T obj, string field, object value)
		{
			typeof(T).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obj, value);
			return obj;
		}

		/// <summary>
		/// A root panel (parent null) starts active with no parent transform, while a child starts
		/// inactive under its parent's transform; "_parent" is set in both cases, to null for a
		/// root.
		/// </summary>
		private static Panel NewPanel(string name, Panel parent)
			=> With(Go(name, parent ? parent.transform : null, parent == null).AddComponent<Panel>(), "_parent", parent);

		private static void Escape()
		{
			// The key is down for one frame and up on the next, so a single Escape press spans two
			// frames.
			Host.SetKey(KeyCode.Escape, true); Host.Frame(); Host.SetKey(KeyCode.Escape, false); Host.Frame();
		}

		// Presses and releases the buttons, so the frame after sees them go up.
		private static void Release(params int[] buttons)
		{
			foreach (var b in buttons) Host.SetMouseButton(b, true);
			Host.Frame();
			foreach (var b in buttons) Host.SetMouseButton(b, false);
			Host.Frame();
		}

		/// <summary>
		/// Each returned list fills later as the events fire, one "name kind" entry per event in
		/// firing order, so a test can compare the whole sequence at once.
		/// </summary>
		private static List<string> Log(IMouseEvents m, string n)
		{
			var log = new List<string>();
			m.OnMouseEnterInteraction.AddListener(() => log.Add(n + " enter"));
			m.OnMouseExitInteraction.AddListener(() => log.Add(n + " exit"));
			m.OnMouseLeftDownInteraction.AddListener(() => log.Add(n + " left"));
			m.OnMouseRightDownInteraction.AddListener(() => log.Add(n + " right"));
			return log;
		}

		[Fact]
		public void Panel_ChildOpensOverParent_EscapeClosesTopOnly_CloseHandsBack()
		{
			var root = NewPanel("Root", null);
			var child = NewPanel("Child", root);
			var grand = NewPanel("Grand", child);
			var other = NewPanel("Other", root); // parents first: their Updates run first
			int refreshed = 0, childRefreshed = 0;
			root.OnPanelOpened.AddListener(() => refreshed++);
			child.OnPanelOpened.AddListener(() => childRefreshed++);
			Host.Frame();
			child.Open();
			Assert.True(child.IsCurrent && root.IsChildActive && !root.IsCurrent);
			other.Open(); // a covered panel spawns no second branch
			Assert.False(other.gameObject.activeSelf);
			// A scale other than 1 shows that a pausing panel restores the previous scale: 0 while
			// grand is open, back to 0.5 once it closes.
			Time.timeScale = 0.5f;
			grand.PauseTimeWhileOpened = true;
			grand.Open();
			Assert.Equal((true, false, 0f), (grand.IsCurrent, child.IsCurrent, Time.timeScale));
			Escape();
			Assert.Equal((false, true, true, 0.5f), (grand.gameObject.activeSelf, child.IsCurrent, root.IsChildActive, Time.timeScale));
			// childRefreshed is 2: once when child was opened and once when grand closed and child
			// became current again.
			Assert.True(childRefreshed == 2 && Panel.SomePanelOpened); // the covered child opens again
			Escape();
			Assert.Equal((false, true, 1), (child.gameObject.activeSelf, root.IsCurrent, refreshed));
			Escape(); // a root never closes
			Assert.True(root.IsCurrent);
		}

		[Fact]
		public void PanelOnEsc_OpensItsPanelOnlyWhenNotShowing()
		{
			var root = NewPanel("Root", null);
			var onEsc = root.gameObject.AddComponent<PanelOnEsc>(); // updates before the menu
			var menu = NewPanel("Menu", root);
			With(onEsc, "_panel", menu);
			Host.Frame();
			// The first press opens the menu because it is not showing; the second press closes it
			// and must not open it again in the same press.
			Escape();
			Assert.True(menu.IsCurrent);
			Escape();
			Assert.False(menu.gameObject.activeSelf);
			// This second setup is created after the first frame, and its trigger lives on a
			// separate object made later than the panel, which checks the opposite update order.
			var late = NewPanel("Late", NewPanel("Root2", null));
			With(Go("OnEsc").AddComponent<PanelOnEsc>(), "_panel", late); // updates after its panel
			Escape();
			Assert.True(late.IsCurrent);
			Escape();
			Assert.False(late.gameObject.activeSelf);
		}

		[Fact]
		public void MapRoad_PlacesPointsEverySpacingAlongThePath()
		{
			var road = Go("Road").AddComponent<MapRoad>();
			road.PathCreator = road.gameObject.AddComponent<PathCreator>();
			// The path runs 6 along x and then 6 along y, 12 in all, so points every 3 fall at
			// (0,0,0), (3,0,0), (6,0,0) and (6,3,0).
			road.PathCreator.path = new VertexPath(new[] { Vector3.zero, new Vector3(6, 0, 0), new Vector3(6, 6, 0) });
			road.RoadPointPrefab = Go("RoadPoint", Go("Prefabs", null, false).transform);
			road.RoadPointsHolder = Go("Points");
			var points = road.RoadPointsHolder.transform;
			Func<Vector3[], bool> placed = at => points.childCount == at.Length
				&& at.Select((p, i) => points.GetChild(i).position == p && points.GetChild(i).gameObject.activeInHierarchy).All(ok => ok);
			Vector3 p3 = new Vector3(3, 0, 0), p6 = new Vector3(6, 0, 0), p9 = new Vector3(6, 3, 0);

			// (6, 4) lies 6 + 4 = 10 along the path, so the points at 0, 3, 6 and 9 are placed and
			// nothing at 12.
			road.ShowToPoint(new Vector2(6, 4)); // 10 along the path
			Assert.True(placed(new[] { Vector3.zero, p3, p6, p9 }));
			road.ClearRoadPoints();
			// The count is checked only after a frame, so removal of the points may be deferred to
			// it.
			Host.Frame();
			Assert.Equal(0, points.childCount);

			// 0 to 12: from one spacing past the start, spread over 2 s.
			road.StartCoroutine(road.ShowFromPointToPoint(Vector2.zero, new Vector2(6, 6), 2f));
			Assert.True(placed(new[] { p3 }));
			Host.Run(0.7f);
			Assert.Equal(2, points.childCount);
			Host.Run(2f);
			Assert.True(placed(new[] { p3, p6, p9 }));
		}

		[Fact]
		public void InteractionController_PointerEventsBecomeHoverAndClicks_OneObjectAFrame()
		{
			var a = Go("A", null, true, typeof(Collider2D)).AddComponent<InteractionController>();
			var b = Go("B", null, true, typeof(Collider2D)).AddComponent<InteractionController>();
			List<string> log = Log(a, "A"), logB = Log(b, "B");
			Host.Frame();
			Host.PointerEnter(a.gameObject);
			Host.PointerEnter(b.gameObject); // same frame: only the first
			// The left button comes up on the next frame, so the following PointerUp on A logs "A
			// left"; B logs nothing because its enter was dropped.
			Release(0);
			Host.PointerUp(a.gameObject);
			Host.PointerUp(b.gameObject);
			Release(0, 1); // left wins over right
			Host.PointerUp(a.gameObject);
			// Only the right button is released this time, so this click logs "A right".
			Release(1);
			Host.PointerUp(a.gameObject);
			Host.PointerExit(a.gameObject);
			Assert.Equal(new[] { "A enter", "A left", "A left", "A right", "A exit" }, log);
			Assert.Empty(logB);
		}

		[Fact]
		public void InteractionController_DisabledLockedOrWithoutCollider_GivesNoEvents()
		{
			var a = Go("A", null, true, typeof(Collider2D)).AddComponent<InteractionController>();
			var bare = Go("Bare").AddComponent<InteractionController>();
			var late = Go("Late", null, true, typeof(Collider2D)).AddComponent<InteractionController>();
			// DisableOnStart makes late inert from its first frame, so it never logs even though
			// it has a collider.
			late.DisableOnStart = true;
			var log = Log(a, "A");
			// Concat is lazy, so none is enumerated only at Assert.Empty and sees every entry both
			// lists gather later.
			var none = Log(bare, "bare").Concat(Log(late, "late"));
			Host.Frame();
			Host.PointerEnter(a.gameObject);
			a.IsInteractionDisabled = true; // disabling under the cursor ends the hover
			Assert.False(a.GetComponent<Collider2D>().enabled);
			// The lock is set before re-enabling, and the final log shows no further events, so a
			// locked controller stays inert while enabled.
			a.InteractionLock = true;
			a.IsInteractionDisabled = false;
			Assert.Null(Record.Exception(() => bare.IsInteractionDisabled = true)); // no collider to switch
			Release(0);
			foreach (var x in new[] { a, bare, late })
			{
				Host.PointerEnter(x.gameObject); Host.PointerUp(x.gameObject); Host.PointerExit(x.gameObject);
			}
			Assert.Equal(new[] { "A enter", "A exit" }, log);
			Assert.Empty(none);
		}

		[Fact]
		public void MouseEvents_MouseMessagesBecomeEvents_UnlessDisabled()
		{
			var m = Go("Tree", null, true, typeof(Collider2D)).AddComponent<MouseEvents>();
			var log = Log(m, "T");
			Host.Frame();
			Host.SendMouse(m.gameObject, "OnMouseEnter");
			// Both buttons come up together; the next OnMouseOver logs only "T left", as left wins
			// over right.
			Release(0, 1);
			Host.SendMouse(m.gameObject, "OnMouseOver");
			Host.SendMouse(m.gameObject, "OnMouseOver"); // one click a frame
			// Only the right button is released now, so the following OnMouseOver logs "T right".
			Release(1);
			Host.SendMouse(m.gameObject, "OnMouseOver");
			Host.SendMouse(m.gameObject, "OnMouseExit");
			m.IsInteractionDisabled = true;
			m.InteractionLock = true;
			m.IsInteractionDisabled = false;
			Release(0);
			foreach (var msg in new[] { "OnMouseEnter", "OnMouseOver", "OnMouseExit" }) Host.SendMouse(m.gameObject, msg);
			Assert.Equal(new[] { "T enter", "T left", "T right", "T exit" }, log);
		}

		[Fact]
		public void CSceneManager_MovesToScenes_LevelsThroughTheLoadingScene()
		{
			var sm = Go("Scenes").AddComponent<CSceneManager>();
			// The manager survives the scene switch while inScene is destroyed; the later !inScene
			// check relies on Unity's object bool conversion being false for destroyed objects.
			UnityEngine.Object.DontDestroyOnLoad(sm.gameObject);
			var loaded = new List<string>();
			SceneManager.sceneLoaded += (s, mode) => loaded.Add(s.name);
			var inScene = Go("InScene");
			sm.MoveToScene("MapScene", immediately: true);
			Host.Frame();
			Assert.True(sm.GetActiveSceneName() == "MapScene" && !inScene && sm);

			// A level goes first to LoadingScene; NextScene names "Level_" plus the number,
			// PreviousSceneName keeps the map, and GetLoadProgress gives -1 before StartLoading.
			sm.LoadLevel(12);
			Host.Frame();
			Assert.Equal(("LoadingScene", "Level_12", "MapScene", -1f), (sm.GetActiveSceneName(), sm.NextScene, sm.PreviousSceneName, sm.GetLoadProgress()));
			// StartLoading begins loading Level_12 but the active scene stays LoadingScene with
			// progress under 1 until ActivateScene.
			sm.StartLoading();
			Host.Frame();
			Assert.True(sm.GetActiveSceneName() == "LoadingScene" && sm.GetLoadProgress() < 1f); // held until activated
			sm.ActivateScene();
			Host.Frame();
			Assert.Equal(("Level_12", 12, 1f), (sm.GetActiveSceneName(), sm.GetActiveLevelNumber(), sm.GetLoadProgress()));
			Assert.Equal(new[] { "MapScene", "LoadingScene", "Level_12" }, loaded);

			sm.LastMapScene = "Map2";
			sm.LevelAfterCartoon = 5; // a pending level wins once
			// The first call returns Level_5 and clears the pending level, so the second falls
			// back to LastMapScene.
			Assert.Equal(new[] { "Level_5", "Map2" }, new[] { sm.GetAfterCartoonScene(), sm.GetAfterCartoonScene() });
		}

		[Fact]
		public void EventTriggers_FireOnce_OnTimeoutByHandAndOnState()
		{
			var go = Go("Hint");
			var timeout = go.AddComponent<TimeoutEventTrigger>();
			var manual = go.AddComponent<ManualEventTrigger>();
			var onState = go.AddComponent<CharacterStateEventTrigger>();
			onState.StateMachine = go.AddComponent<CharacterStateMachine>();
			// StateClassName holds Type.ToString(), the namespace-qualified name of the state
			// class.
			onState.StateClassName = typeof(EmptyState).ToString();
			timeout.Timeout = 1f;
			int t = 0, m = 0, s = 0;
			timeout.OnTriggerActivated.AddListener(() => t++);
			manual.OnTriggerActivated.AddListener(() => m++);
			onState.OnTriggerActivated.AddListener(() => s++);
			onState.Init();
			// With a 1 s timeout, nothing fires by 0.9 s, and after 1.9 s in all it has fired
			// exactly once.
			Host.Run(0.9f);
			Assert.Equal(0, t);
			Host.Run(1f);
			manual.ActivateTrigger();
			// The repeat call is ignored while IsTriggered is set; clearing it below lets one more
			// activation through, giving m == 2.
			manual.ActivateTrigger();
			Assert.Equal((1, 1, 0), (t, m, s));
			manual.IsTriggered = false;
			manual.ActivateTrigger();
			// The state is set twice, but the trigger counts it only once, so s stays at 1.
			onState.StateMachine.SetState(new EmptyState());
			onState.StateMachine.SetState(new EmptyState());
			var already = go.AddComponent<CharacterStateEventTrigger>(); // the state is already current
			already.StateMachine = onState.StateMachine;
			already.StateClassName = onState.StateClassName;
			already.Init();
			Assert.Equal((1, 2, 1, true), (t, m, s, already.IsTriggered));
		}

		/// <summary>
		/// A state that writes its enter, exit and per-frame tick into a shared log; Enter runs
		/// after the log entry, letting a test switch state from inside OnStateEnter. Tick never
		/// ends and logs once per frame it is resumed.
		/// </summary>
		private class Probe : BaseState
		{
			public string Name;
			public List<string> Log;
			public Action Enter;
			public override Type Type => typeof(Probe);
			public override void OnStateEnter() { Log.Add(Name + " enter"); Enter?.Invoke(); }
			public override void OnStateExit() => Log.Add(Name + " exit");
			public override IEnumerator Tick() { while (true) { Log.Add(Name + " tick"); yield return null; } }
		}

		[Fact]
		public void CharacterStateMachine_SwitchesStates_TicksOnlyTheCurrent()
		{
			var fsm = Go("Hero").AddComponent<CharacterStateMachine>();
			var log = new List<string>();
			int changed = 0;
			fsm.OnStateChanged.AddListener(() => changed++);
			fsm.SetState(new Probe { Name = "a", Log = log });
			Host.Frame();
			var d = new Probe { Name = "d", Log = log };
			// c's enter switches straight to d, so c exits without a tick and d ticks on each of
			// the next two frames.
			fsm.SetState(new Probe { Name = "c", Log = log, Enter = () => fsm.SetState(d) }); // enter switches again
			Host.Frame();
			Host.Frame();
			// After SetState(null) the log gains no "d exit" and CurrentState is still d, so a
			// null state leaves the current one in place.
			fsm.SetState(null);
			Assert.Equal(new[] { "a enter", "a tick", "a exit", "c enter", "c exit", "d enter", "d tick", "d tick" }, log);
			Assert.True(fsm.CurrentState == d && changed == 2);
		}

		[Fact]
		public void HitImage_SharesOneMaterial_HighlightReturnsToNormal_JumpRestoresScale()
		{
			var go = Go("Image", Go("House").transform);
			// Each renderer gets a new material with the given name, tinted gray (0.5); tint()
			// reads index 1 of GetComponentsInChildren, which is Roof.
			Func<string, GameObject, Material> rend = (name, at) =>
			{
				var r = at.AddComponent<SpriteRenderer>();
				r.material = new Material { name = name };
				r.material.SetColor("_TintColor", Color.gray);
				return r.material;
			};
			rend("hit_material", go);
			rend("hit_material", Go("Roof", go.transform));
			rend("shadow", Go("Shadow", go.transform));
			var hit = go.AddComponent<HitImage>();
			Func<Color> tint = () => go.GetComponentsInChildren<SpriteRenderer>()[1].material.GetColor("_TintColor");
			// Image and Roof both use a material named "hit_material" and end up sharing one,
			// while Shadow keeps its own: two distinct materials.
			Assert.True(go.GetComponentsInChildren<SpriteRenderer>().Select(r => r.material).Distinct().Count() == 2);
			hit.SetBaseColor(Color.red);
			hit.SetTempColor(Color.white);
			hit.ResetTempColor();
			Assert.Equal(Color.red, tint());

			hit.OnClickAnimation(false); // a failed click pulses white, at most 40 % of the way
			Host.Run(0.35f);
			// 40 % of the way from 0.5 to 1 is 0.5 + 0.4 × 0.5 = 0.7.
			Assert.InRange(tint().r, 0.69f, 0.71f); // gray 0.5 towards white 1
			Host.Run(2f);
			hit.ResetTempColor(); // the normal color replaced the base one
			Assert.Equal(Color.gray, tint());

			// A scale of 2 rather than 1 shows that the jump restores the scale it started from.
			go.transform.localScale = new Vector3(2, 2, 2);
			hit.OnClickAnimation(true);
			Host.Run(0.1f);
			Assert.False(go.transform.localScale == new Vector3(2, 2, 2));
			Host.Run(0.5f, 0.035f); // the last step overshoots; the end restores the scale
			Assert.True(go.transform.localScale == new Vector3(2, 2, 2));
		}

		/// <summary>
		/// Registers its image list under the name "Items" in Awake, before PanelAwake runs; the
		/// group is filled from the child object of that name.
		/// </summary>
		private class TipsPanel : ItemsPanel
		{
			public List<Image> Group = new List<Image>();
			private void Awake() { AddGroup("Items", Group); PanelAwake(); }
		}

		[Fact]
		public void ItemsPanel_ShowsTheTipAtTheHoveredItem_HidesItOnExit()
		{
			// The root starts inactive so that TipsPanel's Awake runs only on SetActive(true)
			// below, after the items and the tip exist.
			var root = Go("Awards", null, false);
			var items = Go("Items", root.transform);
			for (int i = 0; i < 3; i++) Go("Item", items.transform).AddComponent<Image>().transform.position = new Vector3(i, 1, 0);
			var tip = Go("Tip", root.transform);
			Go("Text", tip.transform).AddComponent<Text>();
			var panel = root.AddComponent<TipsPanel>();
			root.SetActive(true);
			Assert.True(panel.Group.Count == 3 && !tip.activeSelf);
			panel.OnMouseOverImage(panel.Group[2]);
			// The tip is shown at the hovered item's position: item 2 was placed at (2, 1, 0).
			Assert.True(tip.activeSelf && tip.transform.position == new Vector3(2, 1, 0));
			panel.OnMouseOverImage(Go("Stray").AddComponent<Image>()); // not an item: ignored
			Assert.True(tip.transform.position == new Vector3(2, 1, 0));
			panel.OnMouseExitImage();
			Assert.False(tip.activeSelf);
		}

		[Fact]
		public void LevelData_Score_IsFivePerResourcePlusTheMedalBonus()
		{
			// 200 resources × 5 = 1000, so the medal bonuses are 0, 3000 and 10000: 1000, 4000 and
			// 11000.
			Assert.Equal(new[] { 1000, 4000, 11000 }, new[] { 1, 2, 3 }.Select(m => new LevelData { ResourcesCollected = 200, Medal = m }.Score));
		}
	}
}
