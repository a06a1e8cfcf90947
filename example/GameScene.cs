/*
 * Builds the game level. Both random generators are seeded first, then the scene gets the chase
 * camera, two road generators, effects, the HUD, sounds, a GameManager holding one car prefab per
 * Cars.Names entry and the coin-truck prefab, the MobManager traffic, the helicopter and the
 * skyline. The helpers Body, Mob, Throwable, Chest, Truck and Wheel each build one prefab piece.
 * Body gives any piece its tag, rigidbody and box collider, and GameHost's show command lists the
 * bodies tagged "Obstacle" and "Chest".
 */
using UnityEngine;

/// <summary>
/// The game level "game": GameManager with the car and coin-truck prefabs, MobManager with
/// the traffic, two road generators, the chase camera, the HUD, sounds, effects and the helicopter.
/// </summary>
public static class GameScene
{
	public const string Name = "game";

	public static void Create()
	{
		// both randoms seeded: the same commands replay the same run, whatever came before it
		GnatMisc.random = new System.Random(1);
		Random.seed = 1;
		GameObject camera = Build.Obj("Main Camera", null);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		StraightEndlessCamera chase = camera.AddComponent<StraightEndlessCamera>();
		chase.distance = 4;
		chase.height = 1.6f;
		chase.lookAbove = 0.6f;
		// The cinematic camera is present but starts disabled, next to the enabled chase camera.
		camera.AddComponent<CinemticCamera>().enabled = false;

		Material bend = Build.Mat("Custom/bend spec");
		Build.Mat("Custom/Curved lightmapped");
		Build.Child<CurvatureManager>("Curvature", null).Parameters = new CurvatureManager.CurveParameters();
		// "city" is the starting generator with 3 segments, and "highway" has 2, matching the
		// level counts of the boot scene's groups of the same names.
		Generator("city", true, bend, 3);
		Generator("highway", false, bend, 2);

		GameObject skidmarks = Build.Obj("Skidmarks", null);
		skidmarks.AddComponent<Skidmarks>();
		Build.Child<ParticleEmitter>("SkidSmoke", skidmarks.transform);
		Build.Child<ParticleSystem>("Explosion", null).gameObject.AddComponent<DeadlyExplosion>();
		Build.Child<HitFrame>("HitFrame", null);
		GUIStatsController hud = Build.Child<GUIStatsController>("HUD", null);
		hud.coinsText = Build.Text("HudCoins", hud.transform, -4, 2.8f, "0");
		hud.hpText = Build.Text("HudHp", hud.transform, 4, 2.8f, "100%");
		CarSounds sounds = Build.Child<CarSounds>("CarSounds", null);
		sounds.crashes = new AudioSource[] { Build.Child<AudioSource>("Crash1", sounds.transform), Build.Child<AudioSource>("Crash2", sounds.transform) };
		sounds.finalCrashes = new AudioSource[] { Build.Child<AudioSource>("FinalCrash", sounds.transform) };

		GameObject sparks = Cars.Sparks();
		GameObject manager = Build.Obj("GameManager", null);
		GameManager game = manager.AddComponent<GameManager>();
		game.playerCarPrefabs = new GameObject[Cars.Names.Length];
		for (int i = 0; i < Cars.Names.Length; i++)
			game.playerCarPrefabs[i] = Cars.Make(i, null, sparks, true);
		game.coinTruckPrefab = Truck();
		manager.AddComponent<InputManager>();
		manager.AddComponent<TalvemexInputManager>();

		MobManager mobs = Build.Child<MobManager>("MobManager", null);
		mobs.ratios = new float[] { 0.6f, 0.5f, 0.7f, 0.8f };
		// the car keeps 2.2 behind the truck: one boost brings it alongside; a lane change (and traffic) every 3 s
		mobs.coinTruckDistance = 2.2f;
		mobs.interval = 3;
		// The weights 0.5, 0.3 and 0.2 add up to 1.
		mobs.mobs = new MobManager.Mob[] { Mob("Taxi", 0.5f), Mob("Van", 0.3f), Mob("Bus", 0.2f) };

		BigHelicopterBehaviour helicopter = Build.Child<BigHelicopterBehaviour>("Helicopter", null);
		helicopter.rotor = Build.Obj("Rotor", helicopter.transform, 0, 0.5f, 0).transform;
		// the bomb hangs at the cars' height: the stand-in has no gravity to drop it onto the road
		helicopter.bombAttachmentPoint = Build.Obj("BombPoint", helicopter.transform, 0, 0.3f - helicopter.height, 0).transform;
		// The bomb is a kinematic body tagged "Obstacle", like the traffic.
		helicopter.bombPrefab = Body(Build.Prefab("Bomb"), new Vector3(0.4f, 0.4f, 0.4f), "Obstacle", true);

		Kurvature skyline = Build.Child<Kurvature>("Skyline", null, 0, 0, -4600);
		// The skyline sits at z -4600 with its one tower 6 units to the side.
		skyline.kurvedObjects = new Transform[] { Build.Obj("Tower", skyline.transform, 6, 0, 0).transform };
	}

	static void Generator(string name, bool starting, Material material, int segments)
	{
		StraightEndlessGenerator generator = Build.Child<StraightEndlessGenerator>(name, null);
		generator.generatorName = name;
		generator.isStartingGenerator = starting;
		generator.segmentPrefabList = new StraightEndlessGenerator.Segment[segments];
		for (int i = 0; i < segments; i++)
		{
			GameObject road = Build.Prefab(name + "Road" + i);
			// Every segment shares the one material instance passed in.
			road.AddComponent<MeshRenderer>().material = material;
			Kurvature lamp = road.AddComponent<Kurvature>();
			lamp.kurvedObjects = new Transform[] { Build.Obj("Lamp", road.transform, 2.5f, 0, 10).transform };
			// One Segment is built per prefab, so segmentPrefabList has exactly the segments count
			// passed in.
			generator.segmentPrefabList[i] = new StraightEndlessGenerator.Segment(road, 20);
		}
	}

	static GameObject Body(GameObject go, Vector3 size, string tag, bool kinematic)
	{
		// The same object is returned so callers can chain more setup.
		go.tag = tag;
		go.AddComponent<Rigidbody>().isKinematic = kinematic;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	static MobManager.Mob Mob(string name, float weight)
	{
		MobManager.Mob mob = new MobManager.Mob();
		// The collider depth of 1.4 equals mob.length.
		mob.mobPrefab = Body(Build.Prefab(name), new Vector3(0.6f, 0.6f, 1.4f), "Obstacle", true);
		Build.Obj("Model", mob.mobPrefab.transform);
		mob.length = 1.4f;
		mob.probabilityWeight = weight;
		return mob;
	}

	static CoinTruckBehaviour.Throwable Throwable(GameObject prefab, float weight)
	{
		CoinTruckBehaviour.Throwable throwable = new CoinTruckBehaviour.Throwable();
		throwable.prefab = prefab;
		throwable.probabilityWeight = weight;
		return throwable;
	}

	public static GameObject Chest(ChestBehaviour.ChestType type)
	{
		// The chest is not kinematic, so physics moves it when thrown, within the constraints set
		// next.
		GameObject chest = Body(Build.Prefab("Chest" + type), new Vector3(0.4f, 0.4f, 0.4f), "Chest", false);
		// no gravity nor road in the stand-in to hold a chest: it keeps to its lane and height
		chest.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
		ChestBehaviour behaviour = chest.AddComponent<ChestBehaviour>();
		behaviour.type = type;
		behaviour.thingsToHideUponCollecting = new Transform[] { Build.Obj("Lid", chest.transform).transform };
		behaviour.particle = Build.Child<ParticleSystem>("Sparkle", chest.transform);
		return chest;
	}

	static GameObject Truck()
	{
		GameObject truck = Body(Build.Prefab("CoinTruck"), new Vector3(0.7f, 0.9f, 2.2f), "CoinTruck", false);
		// Only rotation is frozen on the truck.
		truck.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		Transform t = truck.transform;
		CoinTruckBehaviour behaviour = truck.AddComponent<CoinTruckBehaviour>();
		// behind the rear: a chest's forward kick lands it just behind the truck, where the chasing car can reach it
		behaviour.throwPoint = Build.Obj("ThrowPoint", t, 0, 0.5f, -2.7f).transform;
		// The weights 0.4, 0.2, 0.15 and 0.25 add up to 1, so a gold chest is the most likely
		// throw.
		behaviour.throwables = new CoinTruckBehaviour.Throwable[]
		{
			Throwable(Chest(ChestBehaviour.ChestType.gold), 0.4f),
			Throwable(Chest(ChestBehaviour.ChestType.boost), 0.2f),
			Throwable(Chest(ChestBehaviour.ChestType.hp), 0.15f),
			Throwable(Body(Build.Prefab("Barrel"), new Vector3(0.4f, 0.6f, 0.4f), "Obstacle", false), 0.25f),
		};
		// The side trigger is 0.9 wide around the 0.7-wide body. The rear trigger is centred at z
		// -1.25, just past the body's back face at -1.1.
		Build.Box("sides", t, Vector3.zero, new Vector3(0.9f, 0.8f, 2.2f)).collider.isTrigger = true;
		Build.Box("rear", t, new Vector3(0, 0, -1.25f), new Vector3(0.6f, 0.8f, 0.3f)).collider.isTrigger = true;
		// Only the two front wheels are detachable and handed to the behaviour. The rear pair are
		// plain wheels.
		behaviour.leftWheel = Wheel("WheelL", t, -0.35f);
		behaviour.rightWheel = Wheel("WheelR", t, 0.35f);
		Build.Child<WheelBehaviour>("WheelRearL", t, -0.35f, 0.2f, -0.7f);
		Build.Child<WheelBehaviour>("WheelRearR", t, 0.35f, 0.2f, -0.7f);
		return truck;
	}

	static DetachableWheel Wheel(string name, Transform truck, float x)
	{
		// Wheels are placed at z 0.7 toward the front, each with a Hub child collider.
		DetachableWheel wheel = Build.Child<DetachableWheel>(name, truck, x, 0.2f, 0.7f);
		wheel.gameObject.AddComponent<WheelBehaviour>();
		Build.Child<MeshCollider>("Hub", wheel.transform);
		return wheel;
	}
}
