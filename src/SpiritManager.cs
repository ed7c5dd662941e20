/*
 * Drives this object's NavMeshAgent toward currentTarget every frame and can switch that target to
 * the nearest transform in a given list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class SpiritManager : MonoBehaviour
{
    public Transform currentTarget;
    private NavMeshAgent agent;
    public int damage;

    private void Start()
    {
        agent = GetComponent<NavMeshAgent>();
    }

    private void Update()
    {
        // currentTarget must be set before the first Update; re-sending each frame follows a
        // moving target.
        agent.SetDestination(currentTarget.position);
    }

    public void FindNewTarget(List<Transform> targets)
    {
        // Seeds the search with the first entry, so the list must be non-empty; the strict
        // comparison keeps the earlier of equal distances.
        float dist = Vector3.Distance(transform.position, targets[0].position);
        Transform target = targets[0];
        float[] targetDist = new float[targets.Count];
        for (int i = 1; i < targetDist.Length; i++)
        {
            targetDist[i] = Vector3.Distance(transform.position, targets[i].position);
            if (targetDist[i] < dist)
            {
                dist = targetDist[i];
                target = targets[i];
            }
        }
        currentTarget = target;
        agent.SetDestination(currentTarget.position);
    }
}
