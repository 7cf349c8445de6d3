// The level scene "Game" (Scenes.Level): the scene's own GameManager object (as every scene of the build
// holds one, so that the editor's Play works from here; a second one removes itself), GlobalAudio, and
// the "LevelMaster" root with what the level scripts look up by name: the lightmap switch, one path per
// level path with its lane lines, the path editors, the obstacles and pickups of each path, guide
// volumes, scenery, the lights, the player rig, the lane drawers and the Grimmer. Also the objective
// assets GameManager holds. Paths run straight along +z (lanes at x = -3, 0, 3) and bend after z = 160.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Water;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>Seconds the player's run along a path takes (the path is 260 units long).</summary>
		public const float RunTime = 40f;
		/// <summary>
		/// Layer index of the ground slab. It is shifted into a one-bit mask (1 &lt;&lt; 9 = 512)
		/// for the path editors' tweaks and the player controller.
		/// </summary>
		public const int GroundLayer = 9;
		/// <summary>
		/// A lane index times LaneWidth gives its x, so lanes -1, 0 and 1 sit at -3, 0 and 3.
		/// PathLength over NodeSpacing gives 26 spans, which is 27 nodes per path.
		/// </summary>
		const float LaneWidth = 3f, PathLength = 260f, NodeSpacing = 10f;

		// Objective ID: its words per language and whether it counts up to a target.
		static readonly string[][] ObjectiveWords =
		{
			new[] { "Collect the tail", "Náðu halanum" }, new[] { "Collect berries", "Safnaðu berjum" },
			new[] { "Reach the score", "Náðu stigunum" }, new[] { "Slide under obstacles", "Renndu þér undir hindranir" },
			new[] { "Jump over obstacles", "Hoppaðu yfir hindranir" }, new[] { "Dodge obstacles", "Forðastu hindranir" },
			new[] { "Slide under spikes", "Renndu þér undir gadda" }, new[] { "Jump over pitfalls", "Hoppaðu yfir gryfjur" },
			new[] { "Finish without jumping", "Kláraðu án þess að hoppa" }, new[] { "Finish without sliding", "Kláraðu án þess að renna þér" },
			new[] { "Jump over spikes", "Hoppaðu yfir gadda" }, new[] { "Collect melons", "Safnaðu melónum" },
			new[] { "Collect rune shards", "Safnaðu rúnabrotum" }, new[] { "Jump through hoops", "Hoppaðu í gegnum hringi" },
		};
		/// <summary>
		/// IDs into ObjectiveWords whose interface text gets no counter children.
		/// </summary>
		static readonly int[] UntargetedObjectives = { 0, 8, 9 };
		// Per path: the three objective IDs (a tail objective in slot 0) and their targets.
		static readonly int[][] PathObjectives = { new[] { 0, 1, 10 }, new[] { 2, 4, 3 }, new[] { 8, 9, 11 } };
		/// <summary>
		/// These line up slot by slot with PathObjectives. Path 2's score objective (ID 2) has
		/// target 1500, and path 3's two untargeted objectives (IDs 8 and 9) carry 0.
		/// </summary>
		static readonly int[][] PathTargets = { new[] { 1, 8, 1 }, new[] { 1500, 3, 2 }, new[] { 0, 0, 1 } };

		/// <summary>
		/// Builds one ObjectiveObject per row of ObjectiveWords, so an objective's ID equals its
		/// index in gm.objectiveList. GameScene later looks objectives up by that index, so the
		/// list has to be filled before those lookups.
		/// </summary>
		static partial void LevelAssets(GameManager gm)
		{
			gm.objectiveList = new ObjectiveObject[ObjectiveWords.Length];
			for (int id = 0; id < ObjectiveWords.Length; id++)
			{
				var objective = ScriptableObject.CreateInstance<ObjectiveObject>();
				objective.name = "Objective " + id;
				// textPF holds one text prefab per language, indexed by the same language number
				// as the columns of ObjectiveWords.
				objective.objectiveInfo = new ObjectiveInfo { ID = id, textPF = new GameObject[Languages] };
				for (int l = 0; l < Languages; l++)
					objective.objectiveInfo.textPF[l] = ObjectiveText(id, l);
				gm.objectiveList[id] = objective;
			}
		}

		// The objective's text as the interface shows it: inactive, with its counters when it has a target.
		static GameObject ObjectiveText(int id, int language)
		{
			GameObject text = Engine.Prefab("Objective " + id);
			// The RectTransform replaces the plain Transform, as UI elements under a canvas use.
			text.AddComponent<RectTransform>();
			text.SetActive(false);
			Child(text.transform, "HighlightText", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = ObjectiveWords[id][language];
			// Only objectives with a target get the three counter texts. For example, ID 1
			// (berries) gets them, while IDs 0, 8 and 9 do not.
			if (!UntargetedObjectives.Contains(id))
				foreach (string counter in new[] { "DynamicText_Int", "DynamicText_IntTotal", "DynamicText_IntCurrent" })
					Child(text.transform, counter, typeof(RectTransform), typeof(TextMeshProUGUI));
			return text;
		}

		/// <summary>
		/// gm is taken first because the objective assignment near the end reads its objectiveList.
		/// The player rig is built before the LevelMaster fields are set, since one of them is
		/// taken from the rig's prefabs.
		/// </summary>
		static partial void GameScene()
		{
			GameManager gm = GameManagerObject();
			GlobalAudio();
			var root = new GameObject("LevelMaster");
			LevelMaster lm = root.AddComponent<LevelMaster>();
			Lightmaps(root.transform);

			Transform splines = Child(root.transform, "SplineControllers").transform;
			Transform editors = Child(root.transform, "SplineControllerEditors").transform;
			Transform level = Child(root.transform, "Level").transform;
			Transform obstacles = Child(level, "Obstacles").transform;
			Transform pickups = Child(level, "Pickups").transform;
			Transform guides = Child(level, "GuideObjects").transform;
			// The ground slab is 400 by 400 and 1 thick with its centre at y -0.5, so its top face
			// is at y 0. It is centred at z 130, the middle of the 260-unit paths.
			GameObject ground = Child(level, "Ground", typeof(BoxCollider));
			ground.layer = GroundLayer;
			Box(ground, new Vector3(400, 1, 400), new Vector3(0, -0.5f, 130), false);
			// Everything built for path p shares the index p: the spline, its editor copy, and the
			// obstacle, pickup and guide sets named "Path p+1".
			for (int p = 0; p < Paths; p++)
			{
				Vector3[] nodes = PathNodes(p);
				// The spline's name ("New Path 1", "New Path 2", ...) is the same string
				// PathEvents writes into each tween's "path" value, so the two must stay in step.
				GameObject path = Child(splines, "New Path " + (p + 1), typeof(iTweenPath));
				path.GetComponent<iTweenPath>().pathName = path.name;
				path.GetComponent<iTweenPath>().nodes = nodes.ToList();
				path.GetComponent<iTweenPath>().nodeCount = nodes.Length;
				// Four two-point line renderers under each spline.
				for (int i = 0; i < 4; i++)
					Child(path.transform, "Lane " + (i + 1), typeof(LineRenderer)).GetComponent<LineRenderer>().positionCount = 2;
				// The editor path carries the same nodes as the spline, plus tweaks that use the
				// ground mask.
				GameObject editor = Child(editors, "Editor Path " + (p + 1), typeof(iTweenPath), typeof(iTweenTweaks));
				editor.GetComponent<iTweenPath>().pathName = editor.name;
				editor.GetComponent<iTweenPath>().nodes = nodes.ToList();
				editor.GetComponent<iTweenPath>().nodeCount = nodes.Length;
				editor.GetComponent<iTweenTweaks>().groundMask = 1 << GroundLayer;
				// The last editor path holds a rope (its path and line), which its tweaks lay out in rope mode.
				if (p == Paths - 1)
					Child(Child(editor.transform, "Rope Path", typeof(iTweenPath)).transform, "Rope", typeof(LineRenderer));

				// Only the current path's obstacles and pickups are switched on by the LevelMaster.
				Transform obstacleSet = Child(obstacles, "Path " + (p + 1)).transform;
				Transform pickupSet = Child(pickups, "Path " + (p + 1)).transform;
				// The guide set is left empty here. TutorialParts later adds its guide volumes
				// under this object.
				Child(guides, "Path " + (p + 1)).SetActive(false);
				// The nodes are passed so that the finish line lands on this path's own curve. The
				// sets are filled first and only then switched off.
				PathContent(p, obstacleSet, pickupSet, nodes);
				obstacleSet.gameObject.SetActive(false);
				pickupSet.gameObject.SetActive(false);
			}
			Scenery(Child(level, "Scenery").transform);
			Child(root.transform, "Sunlight", typeof(Light)).GetComponent<Light>().type = LightType.Directional;
			Child(root.transform, "Moonlight", typeof(Light)).GetComponent<Light>().type = LightType.Directional;

			PlayerController pc = PlayerRig(root.transform);
			Transform laneLook = Child(root.transform, "LaneDrawerLookAt").transform;
			GameObject lanes = Child(root.transform, "LaneDrawer", typeof(LaneDrawer));
			// The lane drawer's tweens look at LaneDrawerLookAt, which rides the same paths
			// oriented to them. So both objects get one tween per path.
			PathEvents(laneLook.gameObject, null);
			PathEvents(lanes, laneLook);
			GameObject grimmer = Child(root.transform, "Grimmer", typeof(Grimmer));
			grimmer.GetComponent<Grimmer>().gap = 8f;
			Child(grimmer.transform, "Model", typeof(Animator), typeof(SkinnedMeshRenderer));
			grimmer.SetActive(false);

			lm.drawLanes = true;
			// One time scale per path, three entries in all.
			lm.currentTimeScale = new[] { 1f, 1f, 1f };
			lm.lightmapShit = true;
			lm.dayLevels = 2;
			lm.skyMat = new[] { new Material { name = "Day Sky" }, new Material { name = "Night Sky" } };
			// Only index 1 holds a sprite; the other two entries are null.
			lm.watchOutPrompts = new[] { null, Sprite("Watch out: pitfalls"), null };
			// Index 2 of projectilePFs is the Dust effect made in PlayerRig, which is why the rig
			// is built above this point.
			lm.DustParticlesPF = pc.projectilePFs[2];
			lm.playerAnimControllers = new[] { new RuntimeAnimatorController { name = "Tryggvi" }, new RuntimeAnimatorController { name = "Freydis" } };
			lm.playerAnimAvatars = new[] { new Avatar { name = "Tryggvi Avatar" }, new Avatar { name = "Freydis Avatar" } };
			// Skins prefabs per character, each with a Head child tagged TrymHead or FreiaHead.
			lm.trymSkins = Enumerable.Range(0, Skins).Select(i => Skin("Tryggvi Skin " + i, "TrymHead")).ToArray();
			lm.freiaSkins = Enumerable.Range(0, Skins).Select(i => Skin("Freydis Skin " + i, "FreiaHead")).ToArray();
			lm.objectives = new Objectives[Paths];
			// Each path's objectives are looked up by ID in gm.objectiveList, so path 1 gets
			// objectives 0, 1 and 10 with targets 1, 8 and 1. The targets are cloned so that
			// changes to the LevelMaster's arrays leave PathTargets untouched.
			for (int p = 0; p < Paths; p++)
				lm.objectives[p] = new Objectives
				{
					objectives = PathObjectives[p].Select(id => gm.objectiveList[id]).ToArray(),
					objectiveDynamicInts = (int[])PathTargets[p].Clone(),
				};
			lm.globalInterfacePrefabs = new GameObject[Languages];
			for (int l = 0; l < Languages; l++)
			{
				// InterfacePrefab assigns through ref, so it fills this language's slot of the
				// array in place.
				InterfacePrefab(l, ref lm.globalInterfacePrefabs[l]);
			}
		}

		/// <summary>
		/// Two lightmap indices (0 and 1), each with a colour and a direction texture for day and
		/// for night. All four arrays are indexed alike.
		/// </summary>
		static void Lightmaps(Transform root)
		{
			LightmapSwitch lights = Child(root, "Lightmaps", typeof(LightmapSwitch)).GetComponent<LightmapSwitch>();
			lights.dayColor = new[] { Texture("Lightmap-0_day_color"), Texture("Lightmap-1_day_color") };
			lights.dayDir = new[] { Texture("Lightmap-0_day_dir"), Texture("Lightmap-1_day_dir") };
			lights.nightColor = new[] { Texture("Lightmap-0_night_color"), Texture("Lightmap-1_night_color") };
			lights.nightDir = new[] { Texture("Lightmap-0_night_dir"), Texture("Lightmap-1_night_dir") };
		}

		/// <summary>
		/// A 4 by 4 texture that only carries the given name.
		/// </summary>
		static Texture2D Texture(string name) { return new Texture2D(4, 4) { name = name }; }

		/// <summary>Evenly spaced nodes: straight along +z, then path 2 bends right and path 3 left.</summary>
		public static Vector3[] PathNodes(int path)
		{
			// Path 0 stays straight. Path 1 drifts +0.15 in x per unit of z past the bend, and
			// path 2 drifts -0.15.
			float bend = path == 0 ? 0f : path == 1 ? 0.15f : -0.15f;
			// 260 / 10 + 1 = 27 nodes, at z 0, 10, ..., 260.
			var nodes = new Vector3[(int)(PathLength / NodeSpacing) + 1];
			for (int i = 0; i < nodes.Length; i++)
			{
				float z = i * NodeSpacing;
				// x stays 0 up to z 160. At the last node (z 260) a bent path is 0.15 × 100 = 15
				// units to the side.
				nodes[i] = new Vector3(bend * Mathf.Max(0f, z - 160f), 0f, z);
			}
			return nodes;
		}

		// One iTweenEvent per path, started by the player controller at its stage.
		static void PathEvents(GameObject go, Transform lookTarget)
		{
			// Adds disabled iTweenEvents in path order, one per path, all lasting RunTime seconds.
			// A lookTarget makes the object face that transform; otherwise iTween turns it along
			// the path.
			for (int p = 0; p < Paths; p++)
			{
				iTweenEvent e = go.AddComponent<iTweenEvent>();
				e.enabled = false;
				e.Values["path"] = "New Path " + (p + 1);
				e.Values["time"] = RunTime;
				if (lookTarget != null)
					e.Values["looktarget"] = lookTarget;
				else
					e.Values["orienttopath"] = true;
			}
		}

		/// <summary>
		/// The player master holds three things: the root that rides the paths, the camera rig, and
		/// two look-at points that ride the same paths facing along them.
		/// </summary>
		static PlayerController PlayerRig(Transform root)
		{
			Transform master = Child(root, "PlayerMaster").transform;
			GameObject playerRoot = Child(master, "PlayerRoot");
			GameObject camera = Child(master, "Camera", typeof(CameraController));
			Transform lookAtHead = Child(master, "LookAtHead").transform;
			Transform lookAtPos = Child(master, "LookAtPos").transform;
			// playerRoot's tweens look at LookAtPos, which is itself tweened along each path.
			PathEvents(playerRoot, lookAtPos);
			PathEvents(lookAtHead.gameObject, null);
			PathEvents(lookAtPos.gameObject, null);
			camera.GetComponent<CameraController>().speed = 2f;
			Transform pivot = Child(camera.transform, "Pivot").transform;
			Child(camera.transform, "PivotTarget");
			GameObject cam = Child(pivot, "Main Camera", typeof(Camera), typeof(Animator));
			cam.tag = "MainCamera";
			// The main camera sits 4 up and 7 behind its pivot.
			cam.transform.localPosition = new Vector3(0, 4, -7);
			Child(pivot, "TiltTarget");

			GameObject player = Child(playerRoot.transform, "Player", typeof(Animator));
			PlayerController pc = player.AddComponent<PlayerController>();
			// Shifter carries the Rigidbody. The solid box and every trigger below are its
			// children, so they move with it.
			Transform body = Child(player.transform, "Shifter", typeof(Rigidbody)).transform;
			// The body's solid box, which lands on the ground (kept out of raycasts).
			Box(body.gameObject, new Vector3(0.8f, 2f, 0.8f), new Vector3(0, 1f, 0), false);
			body.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
			// On the "Guide" layer, which the tutorial's guide volumes wait for.
			PlayerTrigger(body, "HazardCollider", new Vector3(0.8f, 2f, 0.8f), true, false).layer = LayerMask.NameToLayer("Guide");
			// The pickup trigger is 1.4 wide against the hazard trigger's 0.8, so pickups are
			// caught a little beside the body.
			PlayerTrigger(body, "PickupCollider", new Vector3(1.4f, 2f, 1.4f), false, true);
			GameObject sphere = Child(body, "ProtectionSphere", typeof(SphereCollider), typeof(Animator), typeof(ProtectionSphereHelper));
			Box(sphere, new Vector3(4, 4, 4), new Vector3(0, 1, 0), true);
			sphere.SetActive(false);
			// A 10 by 10 magnet trigger that reacts to pickups only and starts inactive.
			PlayerTrigger(body, "Magnet", new Vector3(10, 3, 10), false, true).SetActive(false);

			pc.speed = 5f;
			pc.shiftSpeed = 8f;
			pc.jumpForce = 400f;
			pc.groundMask = 1 << GroundLayer;
			// Four cooldowns, as many as the buff prefabs set below.
			pc.buffCooldowns = new[] { 6f, 8f, 8f, 5f };
			pc.specialAttackDuration = 3f;
			// The projectile gains 0.05 of the path a second: (500 / 27 nodes) * 0.0027.
			pc.specialAttackProjectileSpeed = 0.0027f;
			// For each character, 18 voice clips numbered 0 to 17.
			pc.playerSounds = new[] { "Tryggvi", "Freydis" }.Select(c => new PlayerSounds { playerSounds = Enumerable.Range(0, 18).Select(i => Clip(c + " Voice " + i)).ToList() }).ToArray();
			// The associatedAudio order is: growls at 0-7, laughs at 8-13, Berry through
			// RuneEnding at 14-20, and RuneACTIVE at 21, for 22 clips in all.
			var clips = new List<AudioClip>();
			for (int i = 0; i < 8; i++) clips.Add(Clip("Grimmer Growl " + i, 2f));
			for (int i = 0; i < 6; i++) clips.Add(Clip("Grimmer Laugh " + i, 2f));
			foreach (string name in new[] { "Berry", "Melon", "Slide", "Step", "Land", "Rune", "RuneEnding" })
				clips.Add(Clip(name, 0.5f));
			clips.Add(Clip("RuneACTIVE", 10f));
			pc.associatedAudio = clips.ToArray();
			// Range(3, 4) yields IDs 3, 4, 5 and 6. These are the same IDs PathContent gives the
			// Rune_Protection, Rune_Magnet, Rune_ScoreX and Rune_Burst pickups.
			pc.buffPFs = Enumerable.Range(3, 4).Select(id => PickupPrefab("Rune " + id, id)).ToArray();
			// Index 0 is the projectile, 1 the crumbling explosion, and 2 the dust that
			// LevelMaster's DustParticlesPF reads.
			pc.projectilePFs = new[] { Projectile(), Effect("Explosion", true), Effect("Dust", false) };
			return pc;
		}

		/// <summary>
		/// A trigger box centred 1.05 up on the body. Its TriggerScript flags choose whether it
		/// reacts to hazards, to pickups, or to both.
		/// </summary>
		static GameObject PlayerTrigger(Transform body, string name, Vector3 size, bool hazards, bool pickups)
		{
			GameObject trigger = Child(body, name, typeof(BoxCollider), typeof(TriggerScript));
			Box(trigger, size, new Vector3(0, 1.05f, 0), true);
			trigger.GetComponent<TriggerScript>().allowHazard = hazards;
			trigger.GetComponent<TriggerScript>().allowPickup = pickups;
			return trigger;
		}

		static void Box(GameObject go, Vector3 size, Vector3 center, bool trigger)
		{
			// Reuses the collider the object already has and adds a BoxCollider only when none is
			// found.
			Collider c = go.GetComponent<Collider>() ?? go.AddComponent<BoxCollider>();
			c.size = size;
			c.center = center;
			c.isTrigger = trigger;
		}

		static GameObject Skin(string name, string headTag)
		{
			GameObject skin = Engine.Prefab(name);
			skin.AddComponent<SkinnedMeshRenderer>();
			Child(skin.transform, "Head").tag = headTag;
			return skin;
		}

		// The special attack: one child per character (the shown one is switched on), each a trigger that
		// crumbles what it touches.
		static GameObject Projectile()
		{
			GameObject projectile = Engine.Prefab("Projectile");
			foreach (string character in new[] { "Tryggvi", "Freydis" })
			{
				// Each character's shot is a 2-unit trigger cube and starts inactive.
				GameObject shot = Child(projectile.transform, character, typeof(BoxCollider), typeof(SpecialAbility), typeof(ParticleSystem));
				Box(shot, new Vector3(2, 2, 2), Vector3.zero, true);
				shot.SetActive(false);
			}
			return projectile;
		}

		/// <summary>
		/// Only a crumbling effect gets a SpecialAbility and a 6 by 4 by 6 trigger box; the dust
		/// effect is particles alone.
		/// </summary>
		static GameObject Effect(string name, bool crumbles)
		{
			GameObject effect = Engine.Prefab(name);
			effect.AddComponent<ParticleSystem>();
			if (crumbles)
			{
				effect.AddComponent<SpecialAbility>();
				Box(effect, new Vector3(6, 4, 6), Vector3.zero, true);
			}
			return effect;
		}

		static GameObject PickupPrefab(string name, int id)
		{
			GameObject pickup = Engine.Prefab(name);
			Child(pickup.transform, "Model", typeof(Animator)).GetComponent<Animator>().enabled = false;
			Box(pickup, Vector3.one, Vector3.zero, true);
			pickup.AddComponent<InteractableObject>().id = id;
			return pickup;
		}

		/// <summary>
		/// x is the lane times 3, and the pickup floats 1 unit up. The id marks its kind as
		/// PathContent names them: 1 Berry, 2 Melon, 3-6 the runes, 7 Tail, 8 RuneShard.
		/// </summary>
		static GameObject Pickup(Transform set, string name, int id, int lane, float z)
		{
			GameObject pickup = Child(set, name);
			pickup.transform.localPosition = new Vector3(lane * LaneWidth, 1f, z);
			Child(pickup.transform, "Model", typeof(Animator)).GetComponent<Animator>().enabled = false;
			Box(pickup, Vector3.one, Vector3.zero, true);
			pickup.AddComponent<InteractableObject>().id = id;
			return pickup;
		}

		// An obstacle named for its kind (its hitbox's id comes from that name): child 0 its model, child 1
		// its hitbox, a tall trigger so that a jump over it still passes through.
		static GameObject Hazard(Transform set, string name, int lane, float z, HazardType type, ReactionType reaction, float width = 2.4f)
		{
			GameObject hazard = Child(set, name);
			// Hazards stand on the ground (y 0) at their lane's x. Their hitbox is 5 tall by
			// default width 2.4, under one lane.
			hazard.transform.localPosition = new Vector3(lane * LaneWidth, 0f, z);
			Child(hazard.transform, "Model", typeof(MeshRenderer));
			Hitbox(hazard.transform, type, reaction, new Vector3(width, 5f, 1f));
			return hazard;
		}

		static GameObject Hitbox(Transform parent, HazardType type, ReactionType reaction, Vector3 size)
		{
			GameObject hitbox = Child(parent, "Hitbox", typeof(BoxCollider));
			// The box's centre is raised by half its height plus 0.05, so its bottom sits 0.05
			// above the parent. For example, a height of 5 gives a centre at 2.55.
			Box(hitbox, size, new Vector3(0, size.y / 2f + 0.05f, 0), true);
			HazardObject hz = hitbox.AddComponent<HazardObject>();
			hz.hazardType = type;
			hz.reactionType = reaction;
			return hitbox;
		}

		/// <summary>
		/// The pathName equals the GameObject's name, which is the name a PathTween's "path" value
		/// refers to.
		/// </summary>
		static GameObject NamedPath(Transform parent, string name, params Vector3[] nodes)
		{
			GameObject path = Child(parent, name, typeof(iTweenPath));
			path.GetComponent<iTweenPath>().pathName = name;
			path.GetComponent<iTweenPath>().nodes = nodes.ToList();
			path.GetComponent<iTweenPath>().nodeCount = nodes.Length;
			return path;
		}

		/// <summary>
		/// Adds a disabled iTweenEvent that follows the named path over the given number of
		/// seconds. The mine cart in Scenery is the only caller here that enables it.
		/// </summary>
		static iTweenEvent PathTween(GameObject go, string path, float time)
		{
			iTweenEvent e = go.AddComponent<iTweenEvent>();
			e.enabled = false;
			e.Values["path"] = path;
			e.Values["time"] = time;
			return e;
		}

		/// <summary>
		/// Places each path's hazards and pickups by lane (-1, 0, 1) and z, then a finish line on
		/// the path's curve. Path 0 gets the most varied set.
		/// </summary>
		static void PathContent(int p, Transform obstacles, Transform pickups, Vector3[] nodes)
		{
			// 3 × 3 + 1 = 10 units: the three lanes' 9 units plus 1, used for hitboxes that span
			// every lane.
			var full = 3 * LaneWidth + 1f;
			if (p == 0)
			{
				Hazard(obstacles, "Spikes", 0, 25, HazardType.JumpOver, ReactionType.Flinch);
				Hazard(obstacles, "FallenLog", -1, 40, HazardType.SlideUnder, ReactionType.Flinch);
				Hazard(obstacles, "Pitfall", 1, 55, HazardType.JumpOver, ReactionType.Pitfall);
				GameObject snake = Hazard(obstacles, "Snake", 0, 70, HazardType.JumpOver, ReactionType.Flinch);
				// GetChild(0) is the Model child that Hazard made, so the animated body goes under
				// the model.
				Child(snake.transform.GetChild(0), "Body", typeof(Animator));
				snake.AddComponent<snakeAnimTrigger>();

				// The bird waits until the player reaches its trigger, then swoops down the middle lane.
				GameObject bird = Child(obstacles, "Bird", typeof(BirdTrigger));
				bird.transform.localPosition = new Vector3(0, 0, 77);
				GameObject flyer = Child(bird.transform, "Bird");
				// Set in world space to the first node of Bird Path 1, (0, 10, 100). Its 1.5 s
				// tween drops to 0.4 above the ground by z 85.
				flyer.transform.position = new Vector3(0, 10, 100);
				PathTween(flyer, "Bird Path 1", 1.5f);
				Child(flyer.transform, "Model", typeof(Animator)).GetComponent<Animator>().enabled = false;
				// The bird's hitbox is only 1.2 tall and raised to y 1, so it is slid under,
				// unlike the 5-tall default hitboxes.
				Hitbox(flyer.transform, HazardType.SlideUnder, ReactionType.Flinch, new Vector3(2.4f, 1.2f, 1f)).transform.localPosition = new Vector3(0, 1f, 0);
				// The lane-wide Trigger hitbox on the bird's root, at local z 77, is what the
				// player runs into to set it off.
				Hitbox(bird.transform, HazardType.Trigger, ReactionType.Flinch, new Vector3(full, 5f, 1f));
				NamedPath(bird.transform, "Bird Path 1", new Vector3(0, 10, 100), new Vector3(0, 4, 95), new Vector3(0, 0.4f, 90), new Vector3(0, 0.4f, 85));

				Hazard(obstacles, "Hoop", -1, 100, HazardType.JumpOver, ReactionType.Flinch);
				Hazard(obstacles, "Beetle", 1, 110, HazardType.Neither, ReactionType.Destroy);
				// A lane-wide Trigger at z 123, just past the Tail pickup at z 120. TutorialParts
				// removes both.
				Hazard(obstacles, "Tail", 0, 123, HazardType.Trigger, ReactionType.Flinch, full);
				Hazard(obstacles, "Roots", 0, 135, HazardType.Either, ReactionType.Instafail);
				Wagon(obstacles);

				Row(pickups, "Berry", 1, 0, 12, 8);
				Row(pickups, "Berry", 1, -1, 28, 8);
				Pickup(pickups, "Melon", 2, 0, 45);
				Pickup(pickups, "RuneShard", 8, 0, 50);
				Pickup(pickups, "Rune_Protection", 3, -1, 60);
				Pickup(pickups, "Rune_Magnet", 4, 1, 75);
				Pickup(pickups, "Rune_ScoreX", 5, 1, 95);
				Pickup(pickups, "Rune_Burst", 6, -1, 105);
				Pickup(pickups, "Tail", 7, 1, 120);
				Row(pickups, "Berry", 1, 1, 125, 8);
			}
			else if (p == 1)
			{
				Hazard(obstacles, "Spikes", 0, 30, HazardType.JumpOver, ReactionType.Flinch);
				Hazard(obstacles, "FallenLog", 0, 50, HazardType.SlideUnder, ReactionType.Flinch);
				Hazard(obstacles, "LeafMound", 0, 70, HazardType.Either, ReactionType.Flinch);
				Hazard(obstacles, "Pinecone", 0, 90, HazardType.Neither, ReactionType.Destroy);
				Hazard(obstacles, "Sunray", -1, 100, HazardType.Neither, ReactionType.Destroy);
				Row(pickups, "Berry", 1, 0, 10, 10);
				Pickup(pickups, "Melon", 2, 0, 40);
			}
			else
			{
				Hazard(obstacles, "Spikes", 0, 30, HazardType.JumpOver, ReactionType.Flinch);
				Hazard(obstacles, "TwoHumps", 0, 60, HazardType.JumpOver, ReactionType.Flinch);
				Hazard(obstacles, "All3Lanes", 0, 90, HazardType.SlideUnder, ReactionType.Instafail, full);
				Row(pickups, "Berry", 1, 0, 10, 10);
				Row(pickups, "RuneShard", 8, 0, 22, 6);
				Pickup(pickups, "Melon", 2, 0, 40);
			}
			GameObject finish = Child(obstacles, "FinishLine", typeof(BoxCollider));
			finish.tag = "FinishLine";
			finish.transform.position = iTween.PointOnPath(nodes, 0.96f);
			Box(finish, new Vector3(14, 6, 1), new Vector3(0, 3, 0), true);
		}

		/// <summary>
		/// Places count pickups one unit apart at z, z+1, ..., z+count-1. For example, z 10 with
		/// count 10 fills 10 to 19.
		/// </summary>
		static void Row(Transform set, string name, int id, int lane, float z, int count)
		{
			for (int i = 0; i < count; i++)
				Pickup(set, name, id, lane, z + i);
		}

		// A wagon that starts rolling across the lanes when the player reaches its start trigger, and stops
		// (wheels and tween) when it rolls into its stop trigger.
		static void Wagon(Transform set)
		{
			GameObject wagon = Child(set, "Wagon");
			GameObject cart = Child(wagon.transform, "Cart1", typeof(BoxCollider));
			// The cart starts at the first node of Wagon Path 1, x -20, and rolls along z 150
			// toward x 20.
			cart.transform.position = new Vector3(-20, 0, 150);
			Box(cart, new Vector3(3, 2, 2), new Vector3(0, 1, 0), false);
			PathTween(cart, "Wagon Path 1", 3f);
			Child(cart.transform, "Wheels", typeof(Animator)).GetComponent<Animator>().enabled = false;
			Transform obstacle = Child(cart.transform, "WoodWagon_Obstacle").transform;
			Hitbox(obstacle, HazardType.Neither, ReactionType.Flinch, new Vector3(3, 2, 2));
			GameObject start = Child(wagon.transform, "StartTrigger", typeof(BoxCollider), typeof(WagonStartTrigger));
			// The lane-wide start trigger is at z 140, 10 units ahead of the cart's row.
			start.transform.position = new Vector3(0, 0, 140);
			Box(start, new Vector3(3 * LaneWidth + 1f, 5, 1), new Vector3(0, 2.5f, 0), true);
			GameObject stop = Child(wagon.transform, "StopTrigger", typeof(BoxCollider), typeof(CartTrigger));
			// At x 12, between the path's middle node (x 0) and its end (x 20), so the cart meets
			// it before the path's last node.
			stop.transform.position = new Vector3(12, 0, 150);
			Box(stop, new Vector3(1, 5, 3), new Vector3(0, 2.5f, 0), true);
			NamedPath(wagon.transform, "Wagon Path 1", new Vector3(-20, 0, 150), new Vector3(0, 0, 150), new Vector3(20, 0, 150));
		}

		// Shared by every path: terrain chunks with two levels of detail, a windmill, a lake, rocks to set on
		// the ground and a mine cart that stops its wheels at the end of its track.
		static void Scenery(Transform scenery)
		{
			// Three terrain chunks at x -30, 90 apart at z 0, 90 and 180, each with an 80-long
			// ground box in LOD0.
			for (int i = 0; i < 3; i++)
			{
				GameObject chunk = Child(scenery, "Terrain " + i, typeof(TerrainLOD));
				chunk.transform.position = new Vector3(-30, 0, i * 90);
				GameObject detail = Child(chunk.transform, "LOD0", typeof(BoxCollider));
				Box(detail, new Vector3(20, 1, 80), new Vector3(0, -0.5f, 0), false);
				Child(detail.transform, "Grass", typeof(MeshRenderer));
				Child(detail.transform, "Flowers", typeof(MeshRenderer));
				Child(Child(chunk.transform, "LOD1").transform, "GrassFar", typeof(MeshRenderer));
			}
			GameObject mill = Child(scenery, "Windmill", typeof(MeshRenderer));
			mill.transform.position = new Vector3(25, 0, 60);
			Child(mill.transform, "Blades", typeof(MeshRenderer), typeof(Spin)).GetComponent<Spin>().speed = 45f;

			GameObject lake = Child(scenery, "Lake", typeof(MeshRenderer), typeof(WaterBasic));
			lake.transform.position = new Vector3(30, 0, 120);
			var water = new Material { name = "Water" };
			water.SetVector("WaveSpeed", new Vector4(9, 4.5f, -8, -3.5f));
			water.SetFloat("_WaveScale", 0.063f);
			lake.GetComponent<MeshRenderer>().sharedMaterial = water;

			for (int i = 0; i < 3; i++)
			{
				GameObject rock = Child(scenery, "Rock " + i, typeof(MeshRenderer), typeof(PropObject));
				// Rocks start 5 units up at x 12, 14, 16 and z 30, 70, 110.
				rock.transform.position = new Vector3(12 + i * 2, 5, 30 + i * 40);
				rock.GetComponent<PropObject>().groundOffset = 0.2f;
			}

			NamedPath(scenery, "Mine Track", new Vector3(18, 0, 20), new Vector3(18, 0, 40), new Vector3(22, 0, 60));
			GameObject mine = Child(scenery, "MineCart", typeof(iTweenCartObstacle));
			GameObject minecart = Child(mine.transform, "Cart", typeof(Animator), typeof(MeshRenderer));
			minecart.transform.position = new Vector3(18, 0, 20);
			// The mine cart's 8 s tween is left enabled. When it completes, iTween calls onTrigger
			// on the MineCart object, which holds the iTweenCartObstacle.
			iTweenEvent roll = PathTween(minecart, "Mine Track", 8f);
			roll.Values["oncomplete"] = "onTrigger";
			roll.Values["oncompletetarget"] = mine;
			roll.enabled = true;
		}
	}
}
