// Editor tools in the example's level scene: the lane drawer tracing the four lane lines, the lane files,
// and the path tweaks' context-menu commands, called as the editor calls them.
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>
	/// Each test opens the level scene through Open and calls the drawer's and tweaks' commands
	/// directly. Results are read back as LineRenderer positions and iTweenPath nodes.
	/// </summary>
	public class EditorToolTests
	{
		LevelMaster lm;
		LaneDrawer drawer;

		// The level scene as the editor holds it, with the path chosen on its GameManager; Play runs frames.
		void Open(int path, string root = null)
		{
			TestGame.Start(Scenes.Level, root);
			// The level and path index take the same value, so the scene's path matches the lines
			// that Lines(path) reads.
			GameManager.Master.currentLevel = path;
			GameManager.Master.currentPath = path;
			// Every world-one warning prompt is marked seen. InterfaceTests shows that an unseen
			// one holds the run.
			GameManager.Master.w1WarningPromptsSeen = Enumerable.Repeat(1, Scenes.W1Levels).ToArray();
			lm = Object.FindObjectOfType<LevelMaster>();
			drawer = lm.transform.Find("LaneDrawer").GetComponent<LaneDrawer>();
		}

		/// <summary>
		/// The four lane lines are the children 0 to 3 of the path's spline controller, in child
		/// order.
		/// </summary>
		LineRenderer[] Lines(int path) { return Enumerable.Range(0, 4).Select(i => lm.transform.Find("SplineControllers").GetChild(path).GetChild(i).GetComponent<LineRenderer>()).ToArray(); }

		static Vector3[] Points(LineRenderer line) { return Enumerable.Range(0, line.positionCount).Select(line.GetPosition).ToArray(); }

		// A [ContextMenu] command, called by name as the editor calls it.
		static void Menu(Component c, string method) { c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(c, null); }

		static void Near(Vector3 expected, Vector3 actual, float within = 0.001f) { Assert.InRange(Vector3.Distance(expected, actual), 0f, within); }

		[Fact]
		public void LaneDrawingTracesTheFourLanesOnTheGroundKeepingTheNewest110Points()
		{
			Open(1);
			Engine.Run(2f);
			LineRenderer[] lines = Lines(1);
			Assert.Same(lines[0], drawer.l[0]);
			// Two seconds of play give 20 to 22 traced points after the first two, and the loop
			// below checks only those.
			Assert.InRange(lines[0].positionCount, 2 + 20, 2 + 22);
			for (int p = 2; p < lines[0].positionCount; p++)
			{
				Vector3[] at = lines.Select(l => l.GetPosition(p)).ToArray();
				// The path runs straight along +z here, so the lanes' offsets are their x.
				for (int i = 0; i < 4; i++)
					Near(new Vector3(new[] { -0.6f, 0.6f, -1.75f, 1.75f }[i], 0.1f, at[0].z), at[i]);
				Assert.True(at[0].z > lines[0].GetPosition(p - 1).z);
			}

			Engine.Run(9f);
			// After nine more seconds every line is capped at 110 points. Its first point now lies
			// beyond z = 1, so the oldest points were dropped from the front while the order by z
			// was kept.
			Assert.All(lines, l => Assert.Equal(110, l.positionCount));
			Assert.True(lines[0].GetPosition(0).z > 1f);
			Assert.Equal(Points(lines[0]).OrderBy(v => v.z), Points(lines[0]));
			// One 0.1 s step lets the finished flag take effect. After that, a further second
			// changes no point.
			drawer.finished = true;
			Engine.Run(0.1f);
			Vector3[] last = Points(lines[0]);
			Engine.Run(1f);
			Assert.Equal(last, Points(lines[0]));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void LegacyLaneDrawingStartsEachLineFourUnitsBehind()
		{
			Open(0);
			drawer.legacy = true;
			LineRenderer[] lines = Lines(0);
			// The loop waits up to 120 frames for the second point to be written, since it starts
			// at zero.
			for (int f = 0; f < 120 && lines[0].GetPosition(1) == Vector3.zero; f++)
				Engine.Frame();
			Assert.All(lines, l => Assert.Equal(2, l.positionCount));
			// In legacy mode each line starts as two points 4 units apart in z at height 0.1. Half
			// a second then adds 9 to 11 more points.
			Assert.All(lines, l => Assert.Equal(4f, l.GetPosition(1).z - l.GetPosition(0).z, 3));
			Assert.All(lines, l => Assert.Equal(0.1f, l.GetPosition(0).y, 4));
			Engine.Run(0.5f);
			Assert.All(lines, l => Assert.InRange(l.positionCount, 11, 13));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void RecordedLanesGoToTheFileAndComeBackIntoTheCurrentPathInTheEditor()
		{
			// A fresh temporary root keeps the written lane file apart from other tests, and the
			// reopen below reuses that root.
			string root = Path.Combine(Path.GetTempPath(), "runner-tests", Path.GetRandomFileName());
			Open(1, root);
			// With the "_B" suffix the file becomes LanePositions_Game_B.dat in the data path's
			// LanePositions folder.
			drawer.additionalDataPathText = "_B";
			Engine.Run(2f);
			Menu(drawer, "RecordPositions");
			Vector3[][] recorded = Lines(1).Select(Points).ToArray();
			Assert.True(File.Exists(Path.Combine(Application.dataPath, "LanePositions", "LanePositions_Game_B.dat")));

			// Reopening the scene resets the traced lines. SetPositions then restores path 1
			// exactly, while path 0 keeps its two starting points.
			Open(1, root);
			drawer.additionalDataPathText = "_B";
			Menu(drawer, "SetPositions");
			Assert.Equal(recorded, Lines(1).Select(Points).ToArray());
			Assert.Equal(2, Lines(0)[0].positionCount);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void SettingLanesWithoutTheirFileLogsAnError()
		{
			Open(0);
			Menu(drawer, "SetPositions");
			// Without a file, SetPositions logs exactly one error and leaves the lines alone.
			Assert.Equal(new[] { "File does not exist" }, Debug.Errors);
			Assert.Equal(2, Lines(0)[0].positionCount);
		}

		[Fact]
		public void TweakPathResamplesOntoTheGroundAndPlacesTheRigAtItsStart()
		{
			Open(1);
			Transform editor = lm.transform.Find("SplineControllerEditors").GetChild(1);
			iTweenPath source = editor.GetComponent<iTweenPath>();
			// The source nodes are lifted 3 units, so the checks below show that the tweak puts
			// them back on the ground.
			source.nodes = source.nodes.Select(n => n + Vector3.up * 3f).ToList();
			Menu(editor.GetComponent<iTweenTweaks>(), "TweakPath");

			Transform target = lm.transform.Find("SplineControllers").GetChild(1);
			var nodes = target.GetComponent<iTweenPath>().nodes;
			Assert.Equal(nodes.Count, target.GetComponent<iTweenPath>().nodeCount);
			Assert.InRange(nodes.Count, 125, 135);
			for (int i = 1; i < nodes.Count - 1; i++)
				Assert.InRange(Vector3.Distance(nodes[i - 1], nodes[i]), 2f, 2.01f);
			Assert.All(nodes, n => Assert.Equal(0.05f, n.y, 4));
			// The last node is the original path end, raised to 0.05.
			Near(Scenes.PathNodes(1).Last() + Vector3.up * 0.05f, nodes.Last());
			Vector3 facing = (nodes[1] - nodes[0]).normalized;
			// The rig, camera, look-at targets, lane drawer and Grimmer are all moved to the first
			// node and turned along the first segment.
			foreach (string name in new[] { "PlayerMaster/PlayerRoot", "PlayerMaster/Camera", "PlayerMaster/LookAtHead", "PlayerMaster/LookAtPos", "LaneDrawer", "LaneDrawerLookAt", "Grimmer" })
			{
				Transform t = lm.transform.Find(name);
				Near(nodes[0], t.position);
				Near(facing, t.forward);
			}
			foreach (LineRenderer line in Lines(1))
			{
				Near(nodes[0], line.transform.position);
				Near(nodes[0], line.GetPosition(0));
			}
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void RopeTweakLinesUpTheRopeWhichOutlivesItsEditorInPlay()
		{
			Open(0);
			Vector3 rigAt = lm.transform.Find("PlayerMaster/PlayerRoot").position;
			// The editor path that holds the rope, lifted off the ground, with rope ticked.
			Transform editors = lm.transform.Find("SplineControllerEditors"), editor = editors.GetChild(2);
			iTweenPath source = editor.GetComponent<iTweenPath>();
			source.nodes = source.nodes.Select(n => n + Vector3.up * 3f).ToList();
			editor.GetComponent<iTweenTweaks>().rope = true;
			Menu(editor.GetComponent<iTweenTweaks>(), "TweakPath");

			var nodes = editor.GetChild(0).GetComponent<iTweenPath>().nodes;
			LineRenderer rope = editor.GetChild(0).GetChild(0).GetComponent<LineRenderer>();
			// With rope ticked, the resampled nodes go to the editor's child path and keep the
			// lifted height of 3 rather than dropping to the ground. The rig does not move.
			Assert.InRange(nodes.Count, 125, 135);
			Near(source.nodes.Last(), nodes.Last());
			Assert.All(nodes, n => Assert.Equal(3f, n.y, 4));
			Assert.Equal(nodes, Points(rope));
			Assert.Equal(rigAt, lm.transform.Find("PlayerMaster/PlayerRoot").position);

			// After one frame the rope's line hangs under SplineControllerEditors and the editor
			// object is destroyed. Unity's overloaded == reports a destroyed object as null.
			Engine.Frame();
			Assert.Same(editors, rope.transform.parent);
			Assert.True(editor == null);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ReverseAndBreakEditTheNodes()
		{
			Open(0);
			Transform editors = lm.transform.Find("SplineControllerEditors");
			iTweenTweaks tweaks = editors.GetChild(0).GetComponent<iTweenTweaks>();
			iTweenPath path = tweaks.GetComponent<iTweenPath>();
			Vector3[] reversed = Enumerable.Reverse(Scenes.PathNodes(0)).ToArray();

			Menu(tweaks, "ReversePath");
			Assert.Equal(reversed, path.nodes);

			tweaks.breakLocation = 0.3f;
			// With breakLocation 0.3 this path splits at index 8: Break1 gets nodes 0 to 7 and
			// Break2 the rest. The original is renamed with _Old and keeps all its nodes.
			Menu(tweaks, "BreakPath");
			Assert.Equal("Editor Path 1_Old", path.name);
			Assert.Equal(reversed, path.nodes);
			Assert.Equal(reversed.Take(8), editors.Find("Editor Path 1_Break1").GetComponent<iTweenPath>().nodes);
			Assert.Equal(reversed.Skip(8), editors.Find("Editor Path 1_Break2").GetComponent<iTweenPath>().nodes);

			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void InsertNodesRepeatsTheNodeAtTheIndex()
		{
			Open(0);
			iTweenTweaks tweaks = lm.transform.Find("SplineControllerEditors").GetChild(0).GetComponent<iTweenTweaks>();
			Vector3[] nodes = Scenes.PathNodes(0);
			tweaks.insertIndex = 2;
			tweaks.insertAmount = 3;
			// insertIndex 2 with insertAmount 3 puts three copies of node 2 in front of it, so a,
			// b, c, d becomes a, b, c, c, c, c, d. nodeCount follows the new length.
			Menu(tweaks, "InsertNodes");
			Vector3[] expected = nodes.Take(2).Concat(Enumerable.Repeat(nodes[2], 3)).Concat(nodes.Skip(2)).ToArray();
			Assert.Equal(expected, tweaks.GetComponent<iTweenPath>().nodes);
			Assert.Equal(expected.Length, tweaks.GetComponent<iTweenPath>().nodeCount);
		}
	}
}
