/*
 * Map-attached arrow that follows a building and reveals its images one by one in a loop, timed
 * from the moment it was attached.
 */
using UnityEngine;

public class UIBuildingArrowIcon : UIMapAttachedElement
{
    [SerializeField] private GameObject[] _images;
    [SerializeField] private float _stageDuaration;

    private float _startTime;
    private BuildingInteract _buidlingInteract;

    public void AttachToBuildingInteract(BuildingInteract buildingInteract)
    {
        // Re-attaching the same building returns early so the reveal cycle is not restarted.
        if (_buidlingInteract == buildingInteract)
        {
            return;
        }
        gameObject.SetActive(true);
        _startTime = Time.time;
        _buidlingInteract = buildingInteract;
        var arrowAttachPoint = _buidlingInteract.arrowIconAttachPoint;
        if (arrowAttachPoint != null)
        {
            SetTarget(_buidlingInteract.arrowIconAttachPoint, Vector3.zero);
        }
        else
        {
            // Without an attach point the arrow targets the centre of the building's BoxCollider.
            SetTarget(_buidlingInteract.transform, _buidlingInteract.GetComponent<BoxCollider>().center);
        }
        UpdateState();
    }

    public void DetachIcon()
    {
        gameObject.SetActive(false);
        _buidlingInteract = null;
    }

    protected override void UpdateState()
    {
        base.UpdateState();
        float dtime = Time.time - _startTime;
        float str = dtime / _stageDuaration;
        // Stages run 0..Length, including one with no image; e.g. with 3 images and 0.5 s stages,
        // at 1.7 s floor(3.4)=3 shows all three, at 2.1 s 4%4=0 hides all.
        int stageId = Mathf.FloorToInt(str) % (_images.Length + 1);
        
        for (int i = 0; i < _images.Length; i++)
        {
            _images[i].gameObject.SetActive(i < stageId);
        }
    }
}
