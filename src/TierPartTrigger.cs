/*
 * Clicking this tier part builds the structure at index myBuildingId on the parent slot.
 */
using UnityEngine;

public class TierPartTrigger : MonoBehaviour
{
    public int myBuildingId;

    private void OnMouseDown()
    {
        GetComponentInParent<SlotManager>().Build(myBuildingId);
    }
}
