/*
 * Builds one player car, either as a prefab for the game level or as a live child for the garage.
 * Each car gets a kinematic body, a collider, priced part sets, three paints, four wheels and
 * driving values that grow with the car index. Names and Prices are both indexed by carNo, so the
 * two arrays must stay the same length.
 */
using UnityEngine;

/// <summary>
/// The player's cars as the garage shows them and as the game level spawns them:
/// CarAddons with its parts, CarBehaviour with its shadow, wheels, a kinematic body.
/// </summary>
public static class Cars
{
	public static readonly string[] Names = { "Roadster", "Muscle", "Interceptor" };
	public static readonly int[] Prices = { 0, 1500, 4000 };

	public static GameObject Make(int carNo, Transform parent, GameObject sparksPrefab, bool prefab)
	{
		// When prefab is true, parent is not used.
		GameObject car = prefab ? Build.Prefab(Names[carNo]) : Build.Obj(Names[carNo], parent);
		Transform t = car.transform;
		car.tag = "Player";
		car.AddComponent<Rigidbody>().isKinematic = true;
		BoxCollider box = car.AddComponent<BoxCollider>();
		box.size = new Vector3(0.6f, 0.5f, 1.2f);
		box.center = new Vector3(0, 0.25f, 0);

		CarAddons addons = car.AddComponent<CarAddons>();
		addons.carNo = carNo;
		addons.carBody = Build.Obj("Body", t);
		addons.carBody.AddComponent<MeshRenderer>();
		// Prices step per part. For car 2, spoilers cost 0, 500 and 1000.
		addons.spoilers = Parts("Spoiler", t, 3, 300 + carNo * 100);
		addons.bumpers = Parts("Bumper", t, 3, 400 + carNo * 100);
		addons.neons = Parts("Neon", t, 3, 250);
		addons.rims = Parts("Rims", t, 3, 200);
		addons.carPaints = new CarAddons.CarPaint[3];
		string[] paints = { "Stock", "Red", "Chrome" };
		for (int i = 0; i < paints.Length; i++)
		{
			addons.carPaints[i] = new CarAddons.CarPaint();
			addons.carPaints[i].material = Build.Mat("Paint/" + paints[i]);
			// Paint prices come out as 0, 350 and 700, so "Stock" is free.
			addons.carPaints[i].price = i * 350;
		}
		// i < 2 puts wheels 0 and 1 at x -0.3, and even i puts a wheel at z 0.4. The four wheels
		// land at the four corners.
		for (int i = 0; i < 4; i++)
			Build.Child<WheelBehaviour>("Wheel" + i, t, i < 2 ? -0.3f : 0.3f, 0.1f, i % 2 == 0 ? 0.4f : -0.4f);

		CarBehaviour behaviour = car.AddComponent<CarBehaviour>();
		behaviour.shadow = Build.Obj("Shadow", t).transform;
		behaviour.sparksPrefab = sparksPrefab;
		// Car 0 gets resistance 0 and strafe 3.5. Car 2 gets 0.1 and 4.5.
		behaviour.damageResistance = 0.05f * carNo;
		behaviour.strafeSpeed = 3.5f + carNo * 0.5f;
		car.AddComponent<PartPrice>().price = Prices[carNo];
		car.AddComponent<CarInMenuMovement>();
		return car;
	}

	static GameObject[] Parts(string kind, Transform car, int count, int price)
	{
		GameObject[] parts = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			parts[i] = Build.Obj(kind + i, car);
			// i * price makes the first part of every kind cost 0.
			parts[i].AddComponent<PartPrice>().price = i * price;
		}
		return parts;
	}

	public static GameObject Sparks()
	{
		GameObject sparks = Build.Prefab("Sparks");
		sparks.AddComponent<ParticleSystem>();
		return sparks;
	}
}
