/*
 * Marks a menu camera point with an id and move speed, ordering points by id.
 */
using UnityEngine;
using System;

public class CameraMenuParametrs : MonoBehaviour, IComparable<CameraMenuParametrs> {
    public int id;
    public float speed = 1;

    void Start() {
        
    }
    
    void Update() {
        
    }

    public int CompareTo(CameraMenuParametrs other) {
        return id.CompareTo(other.id);
    }
}
