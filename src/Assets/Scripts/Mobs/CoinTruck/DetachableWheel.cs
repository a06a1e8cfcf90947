/*
 * Lets a wheel break off the coin truck. Start disables the wheel's child mesh collider and
 * remembers its parent as the truck. DetachWheel unparents the wheel and gives the truck an upward
 * impulse at the wheel's spot. A coroutine then waits one physics step, gives the wheel its own
 * lighter rigidbody pushed away from the truck, and destroys it two seconds later.
 */
using UnityEngine;
using System.Collections;

public class DetachableWheel : MonoBehaviour
{
    private MeshCollider meshCollider;
    private Transform truck;

    void Start()
    {
        meshCollider = transform.GetComponentInChildren<MeshCollider>();
        meshCollider.enabled = false;
        // Captured here because DetachWheel clears the parent, and AddRigid still needs the
        // truck's position afterwards.
        truck = transform.parent;
    }

    public void DetachWheel(Vector3 velocity)
    {
        transform.parent = null;
        StartCoroutine(AddRigid(velocity));
        // The impulse is applied at the wheel's position, so it lifts that side of the truck
        // instead of the whole body evenly.
        GameManager.instance.coinTruckBehaviour.rigidbody.AddForceAtPosition(Vector3.up * 2f, transform.position, ForceMode.Impulse);
    }

    private IEnumerator AddRigid(Vector3 velocity)
    {
        yield return new WaitForFixedUpdate();
        gameObject.AddComponent<Rigidbody>();
        // The new body's default mass is divided by five, so the impulses below throw the wheel
        // harder.
        rigidbody.mass /= 5f;
        rigidbody.velocity = velocity;
        rigidbody.AddTorque(Vector3.up + Vector3.right * 2f);
        rigidbody.AddForce(GnatMisc.Project(this.transform.position - truck.position, Vector3.right).normalized + Vector3.up, ForceMode.Impulse);
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }

    public void ActivateCollider()
    {
        meshCollider.enabled = true;
    }
}
