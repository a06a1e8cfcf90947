/*
 * Lays the level out as a queue of segment instances placed end to end along z, with that state
 * kept in static fields that every generator shares. In Awake the starting generator resets that
 * state and spawns generateAhead+1 segments. Each MoveToNextSegment marks the second-oldest
 * segment as the player's and spawns the next prefab, shuffled or in list order, at
 * currentGenerationZ. It then advances that z by the prefab's size and reshuffles after the list's
 * last entry. Finally it destroys the oldest segment once the queue is full and raises
 * OnSegmentChange.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Random = System.Random;

/// <summary>
/// This component is responsible for generation of the level.
/// </summary>
public class StraightEndlessGenerator : MonoBehaviour
{
    public static int currentNode = 0;

    public static int numberOfTracks = 4;
    public static float trackWidth = 1;

    public static int generateAhead = 5;

    public static float startingGenerationZ = -5000;

    private static Queue<Segment> activeSegments = new Queue<Segment>();

    private static Random rand = new Random();

    public bool isStartingGenerator = false;

    // Inspector-populated settings
    public Segment[] segmentPrefabList;
    public string generatorName = "default";
    public bool randomizedGeneration = true;
    
    public static StraightEndlessGenerator[] generators;
    private int previousSegmentIdx = 0;
    private Segment[] shuffledSegmentList;
    private static float currentSegmentPosition = 0;
    
    public static event Action OnSegmentChange;
    public static event Action OnGenerationListEOL;
    
    
    private static Segment lastGeneratedSeg;

    private static Segment currentPlayerSegment;

    private static float currentGenerationZ;

    void Awake() {
        if (isStartingGenerator) {
           
            ResetGenerators();
        }
        ShuffleSegments();
        // Each generator's Awake resets the node counter used in segment names.
        currentNode = 0;
        if (isStartingGenerator) {
            currentNode = 0;
        }
        else {
            return;
        }
        // Starting at -1 runs generateAhead+1 times, 6 with the default.
        for (int i = -1; i < generateAhead; i++) {
            MoveToNextSegment();
        }
    }

    private void ShuffleSegments() {
        shuffledSegmentList = GnatMisc.RandomPermutation<Segment>(segmentPrefabList);
    }

    public static StraightEndlessGenerator GetGeneratorByName(string name) {


        // Returns the first generator with that name, or null.
        return generators.Where(g => g.generatorName == name).FirstOrDefault(g => g.GetComponent<StraightEndlessGenerator>());
    }

    public static StraightEndlessGenerator GetFirstGenerator() {
        return
            generators.Where(g => g.isStartingGenerator == true).FirstOrDefault(g => g.GetComponent<StraightEndlessGenerator>());
    }

    private void SpawnSegment(int index) {
        Segment segmentPrefab;
        if (randomizedGeneration) {
            segmentPrefab = shuffledSegmentList[index];
        }
        else {
            segmentPrefab = segmentPrefabList[index];
        }
        GameObject g = Instantiate(segmentPrefab.gameObject, Vector3.forward * currentGenerationZ, Quaternion.Euler(segmentPrefab.rotation)) as GameObject;
        // The wrapper keeps the instance and its size. Its rotation stays zero because the
        // prefab's rotation is already applied.
        var s = new Segment(g, segmentPrefab.size);
        activeSegments.Enqueue(s);
        g.transform.parent = transform;
        g.name = currentNode + generatorName + "_" + segmentPrefab.gameObject.name;
        currentNode++;
        lastGeneratedSeg = s;
        // Example: from -5000, segments of size 20 start at -5000, -4980 and so on.
        currentGenerationZ += segmentPrefab.size;
    }

	public static float currentNodePosition {
        get {
            return currentSegmentPosition;
        }
    }

    [Serializable]
    public class Segment
    {
        public GameObject gameObject;
        public Vector3 rotation;
        public float size = 20f;

        public Segment(GameObject prefab, float size) {
            gameObject = prefab;
            this.size = size;
        }
    }
    
    
    public static Segment lastGeneratedSegment {
        get { return lastGeneratedSeg; }
    }
    
    public static Segment oldestAliveSegment {
        get { return currentPlayerSegment; }
    }

    public static void ResetGenerators() {
        activeSegments = new Queue<Segment>();
        generators = FindObjectsOfType(typeof (StraightEndlessGenerator)) as StraightEndlessGenerator[];
        currentSegmentPosition = startingGenerationZ;
        currentGenerationZ=startingGenerationZ;
    }

    public void MoveToNextSegment() {
        if (activeSegments.Count > 1) {
            currentPlayerSegment = activeSegments.ElementAt(1);
            // Stores the end z of the second-oldest segment.
            currentSegmentPosition = currentPlayerSegment.gameObject.transform.position.z + currentPlayerSegment.size;
        }

        // The index wraps but the counter does not. With 4 prefabs the order is 1,2,3,0,1. The
        // end-of-list check fires right after index 3, so a reshuffle applies from index 0 on.
        SpawnSegment((previousSegmentIdx + 1) % segmentPrefabList.Length);
        previousSegmentIdx++;
        if ((previousSegmentIdx + 1) % segmentPrefabList.Length == 0){
            if (OnGenerationListEOL != null) {
                OnGenerationListEOL();
            }
            if (randomizedGeneration) {
                ShuffleSegments();
            }
        }
        // After each call at most generateAhead-1 segments remain, 4 by default.
        if (activeSegments.Count >= generateAhead) {
            Destroy(activeSegments.Dequeue().gameObject);
        }

        if (OnSegmentChange != null) OnSegmentChange();
        
    }
    
    public static float TrackX(int track) {
         if (numberOfTracks % 2 == 0) {
            // Even counts are centered on 0: 4 tracks of width 1 give -1.5, -0.5, 0.5, 1.5.
            return -trackWidth * numberOfTracks / 2 + trackWidth / 2 + trackWidth * track;
        }
        else {
            // Odd counts put the middle track at 0: 3 tracks give -1, 0, 1.
            return trackWidth * track - trackWidth * Mathf.FloorToInt(numberOfTracks / 2);
        }
        
    }
}
