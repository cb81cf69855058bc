/*
 * Moves this object toward targetObject at up to moveSpeed units per second and eases its facing
 * toward the target by turnSpeed. Turning stops within 0.1 units so the direction does not swing
 * wildly when it is nearly on target.
 */
using UnityEngine;

public class GraphicObject : MonoBehaviour
{
    public Transform targetObject;
    public float moveSpeed = 10;
    public float turnSpeed = 10;

    // Update is called once per frame
    void Update()
    {
        if (targetObject)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetObject.transform.position, Time.deltaTime * moveSpeed);
            if (Vector3.Distance(transform.position, targetObject.position) > 0.1f)
            {
                transform.forward = Vector3.Lerp(transform.forward, targetObject.transform.position - transform.position, Time.deltaTime * turnSpeed);
            }
        }
    }
}
