/*
 * Spawns the coin truck and plans traffic around it in timed steps. FixedUpdate starts an AddStep
 * coroutine while fewer than maxStepsAhead steps are pending. Each step picks the truck's next
 * track and sends vehicles to other tracks, timed to arrive near the truck after step·interval
 * seconds. The coroutine then waits that long, moves the truck and frees the step. CoinTruckDied
 * stops all pending steps and spawns a new truck far ahead. It plans at most two steps ahead until
 * EnableStepAdding runs 17 seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MobManager : SingletonBehaviour<MobManager> {
	
	public System.Action killMobs;
	
	public int truckNo = 0;
	
	public float interval = 1.5f;

	private int maxStepsAhead = 4;
	
	private int lastStep = 0;
	
	private int step = 0;
	
	private Queue<int> takenTracks = new Queue<int>();

	public List<GameObject> activeMobs = new List<GameObject>();
	
	private Queue<GameObject> mobsToRemove = new Queue<GameObject>();

	private float lastStepTimestamp = 0;
	private bool stepAddingEnabled = true; 
	
	
	[System.Serializable]
	public class Mob
	{
		public GameObject mobPrefab;
		public float length;
		[Range (0, 1)]
		public float probabilityWeight;
	}

	public float[] ratios = new float[4];
	
	public float coinTruckDistance = 20;

	public Mob[] mobs;
	private float totalWeight = 0;
	
	private Vector3 mobPos;
	
	private int sign_ = 1;

	public Dictionary<GameObject, int> mobTrackInfo = new Dictionary<GameObject, int>();

	/// <summary>
	/// From track 0 the change is 0 or +1, from 1 or 2 it is -1 or +1, and from 3 or higher it is
	/// -1 or 0. Inputs 0..3 therefore stay within 0..3.
	/// </summary>
	private int RandomTruckTrackChange(int currenttrack, out int direction)
	{
		switch (currenttrack)
		{
			case 0:
				{
					direction = random.Next(2);
				}
				break;
			case 1:
			case 2:
				{
					direction = Random.Range(0, 2) * 2 - 1;
				}
				break;
			case 3:
			default:
				{
					direction = random.Next(2) - 1;
				}
				break;
		}
	
		return currenttrack + direction;
	}

	private float acceleration
	{
		get
		{
			return GameManager.instance.acceleration;
		}
	}

	private float speed
	{ 
		get
		{
			return GameManager.instance.speed;
		}
	}
	
	private float truckZ
	{
		get
		{
			return GameManager.instance.coinTruckBehaviour.transform.position.z;
		}
	}

	private CoinTruckBehaviour coinTruckBehaviour
	{
	  get
	  {
	    return GameManager.instance.coinTruckBehaviour;
	  }
	  set
	  {
	    GameManager.instance.coinTruckBehaviour = value;
	  }
	}

	private void SpawnCointruck(bool far = false)
	{
	  // Each truck after the first shortens the interval by 0.1, until it is no longer above 1.
	  if(truckNo > 0 && interval > 1)
	  {
	    interval -= 0.1f;
	  }
	  
	  truckNo++;
	  
	  // The truck is placed coinTruckDistance ahead of the player, or six times that with `far`:
	  // 20 or 120 with the default.
	  GameObject truck = Instantiate(GameManager.instance.coinTruckPrefab, (GameManager.instance.playerTransform.position.z + coinTruckDistance * (far ? 6 : 1)) * Vector3.forward, Quaternion.identity) as GameObject;
	  
	  GameManager.instance.coinTruckBehaviour = truck.GetComponent<CoinTruckBehaviour>();
	  if(truckNo == 1)
	  {
	    // Only the first truck gets a heavier first throwable and a 0.75 frequency factor.
	    coinTruckBehaviour.throwables[0].probabilityWeight *= 1.75f;
	    coinTruckBehaviour.throwFrequency *= 0.75f;
	  }
	}

	System.Random random
	{
		get
		{
			return GnatMisc.random;
		}
	}

	/// <summary>
	/// Uses the constant-acceleration formula z = ½·a·t² + v0·t + z0. The track's ratio scales a
	/// only when a track is given. Example: a 0.1, v0 5, t 3, z0 0 gives 15.45.
	/// </summary>
	private float CalculateZ(float v0, float z0, float t, int track = -1)
	{
		
		if(track != -1)
			return acceleration * ratios[track] *t*t * 1/2 + v0 * t + z0;
		else
			return acceleration *t*t * 1/2 + v0 * t + z0;
	}

	IEnumerator AddStep()
	{
		if(stepAddingEnabled && coinTruckBehaviour != null)
		{
			while(lastStepTimestamp > Time.time + interval)
			{
				yield return new WaitForFixedUpdate();
			}

			int truckTrackChange;

			// The first pending step starts from the truck's actual track. Later steps chain from
			// the previous plan.
			if(step == 0)
			{
				lastStep = coinTruckBehaviour.currentTrack;
			}
			++step;
			lastStep = RandomTruckTrackChange(lastStep, out truckTrackChange);

			// Later steps plan further ahead: step 3 with interval 1.5 gives 4.5 s.
			float t = step * interval;

			takenTracks.Enqueue(lastStep);
			
			// The bound is rolled again on each pass, so i=0 always runs and i=1 runs half the
			// time, adding one or two tracks.
			for (int i = 0; i < random.Next(2)+1; ++i)
			{
				takenTracks.Enqueue(random.NextExcluding(StraightEndlessGenerator.numberOfTracks, takenTracks));
			}
			
			// Removes the truck's own track, which was queued first, so vehicles are spawned only
			// on the other queued tracks.
			takenTracks.Dequeue();
			
			// The first two pending steps spawn no vehicles.
			if(step > 2)
			{
				foreach(int track in takenTracks)
				{
					// Tracks 0 and 1 carry oncoming traffic (sign -1, model turned 180°). Tracks 2
					// and 3 go the player's way (sign 1, 0°).
					sign_ = track < 2 ? -1 : 1;
					
					// Start z is truckZ + speed, shifted by sign·speed·ratio·0.75 or 0.25.
					// Example: speed 5, truckZ 100, track 3 with ratio 0.5 gives 105 - 0.625 =
					// 104.375. CalculateZ then adds the motion over t.
					float z = CalculateZ(speed, truckZ + speed - sign_ * (speed * ratios[track] * ((track < 2) ? 0.75f : 0.25f)), t, -1);

					// When both tracks on one side are taken, the outer vehicle gets a random z
					// shift of up to ±speed·interval·ratio.
					if(track == 0 && takenTracks.Contains(0) && takenTracks.Contains(1)
						|| track == 3 && takenTracks.Contains(2) && takenTracks.Contains(3))
					{
						z += speed * interval * Random.Range(-ratios[track], ratios[track]);
					}

					GameObject mob = Instantiate(GetRandomMob().mobPrefab, Vector3.right * StraightEndlessGenerator.TrackX(track), Quaternion.identity) as GameObject;
					mob.transform.GetChild(0).Rotate( Vector3.up * (90-sign_*90));
					mob.AddComponent<MobBehaviour>();
					mob.GetComponent<MobBehaviour>().speed = speed * ratios[track] * sign_;
					mob.GetComponent<MobBehaviour>().BeThereInTime(z, t);

					activeMobs.Add(mob);
					mobTrackInfo.Add(mob, track);
				}
			}

			takenTracks.Clear();
			lastStepTimestamp = Time.time;
			yield return new WaitForSeconds(t);

			// Runs only after the planned time, so the truck changes lanes when the traffic
			// planned for that step arrives.
			coinTruckBehaviour.ChangeTrack(truckTrackChange);
			--step;
		}
	}
	
	public void CoinTruckDied()
	{
	  // Also cancels track changes still pending for the dead truck.
	  StopAllCoroutines();
	  step = 0;
      maxStepsAhead = 2;
	  SpawnCointruck(true);
      Invoke("EnableStepAdding", 17);
	}

    void EnableStepAdding()
    {
         StopAllCoroutines();
	  step = 0;
      maxStepsAhead = 4;
    }
	
	private int coinTruckCurrentTrack
	{
	  get{
	    return GameManager.instance.coinTruckBehaviour.currentTrack;
	  }
	}
	
	void Start()
	{
	  SpawnCointruck();
	  lastStep = coinTruckCurrentTrack;
	  transform.position = Vector3.zero;
	  transform.rotation = Quaternion.identity;

	  foreach(Mob mob in mobs)
	  {
	  	totalWeight += mob.probabilityWeight;
	  }
	}
	
	Mob GetRandomMob()
	{
		// Weighted pick: with weights 0.2, 0.5, 0.3 and rnd 0.6, the first check fails and leaves
		// 0.4, which selects the second. The last mob is the fallback if rnd ends at or past the
		// total.
		var rnd = Random.Range(0f, totalWeight);

		Mob pick = mobs.LastOrDefault();

		foreach(var mob in mobs)
		{
			if(rnd < mob.probabilityWeight)
			{
				pick = mob;
				break;
			}
			rnd -= mob.probabilityWeight;
		}

		return pick;
	}

	public void ClearMobs()
	{
		// Each live MobBehaviour subscribes DestroyMe in OnEnable, so this destroys all of them.
		if(killMobs != null)
		{
			killMobs();
		}
	}
	
	void FixedUpdate()
	{
		if(stepAddingEnabled && coinTruckBehaviour != null && step < maxStepsAhead)
		{
			// AddStep raises step before its first yield unless its wait loop yields first. This
			// keeps each fixed step from starting more than one new step.
			StartCoroutine(AddStep());
		}
	}
}
