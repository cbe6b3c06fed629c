/*
 * A component on platform and slope colliders that tells the player movement which surface the
 * player is on. Activate records the obstacle type and the lanes it covers, and for ordinary
 * platforms it shows or hides a sibling "Slope" object depending on what a raycast finds. The
 * component's type is taken from its parent's tag when it starts or is enabled. Trigger callbacks
 * then set or clear PlayerMovement's OnPlatform, OnSlope and Colliding state.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
    public enum Type
    {
        None,
        Platform,
        Slope
    }

    /// <summary>
    /// Not serialized, so each instance works out its type at runtime from its parent's tag.
    /// </summary>
    [System.NonSerialized]
    public Type type = Type.None;

    public Theme.ObstacleTypes ObstacleType { get; private set; }
    public int[] Lanes { get; private set; }

    private GameObject slopeObject = null;

    public void Activate(Theme.ObstacleTypes obstacleType, int lane)
    {
        ObstacleType = obstacleType;

        // A HousePlatform covers three lanes on one side: a negative lane gives -2, -1 and 0, and
        // any other lane gives 0, 1 and 2.
        if(obstacleType == Theme.ObstacleTypes.HousePlatform)
        {
            if(lane < 0)
            {
                Lanes = new int[] {-2, -1, 0};
            }
            else
            {
                Lanes = new int[] {0, 1, 2 };
            }
        }
        else
        {
            Lanes = new int[] { lane };
        }

        // This expects the component to sit two levels below the obstacle root, and it activates
        // both ancestors.
        Transform grandParent = transform.parent.parent;
        transform.parent.gameObject.SetActive(true);
        grandParent.gameObject.SetActive(true);

        if (obstacleType == Theme.ObstacleTypes.Platform)
        {
            bool slope = CheckForSlope(grandParent);
            if (slopeObject == null)
            {
                // The grandparent's "Slope" child is looked up once and then cached.
                slopeObject = grandParent.FindChild("Slope").gameObject;
            }
            slopeObject.SetActive(slope);
        }
    }

    public bool CoversLane(int lane)
    {
        for(int i = 0; i < Lanes.Length; i++)
        {
            if(Lanes[i] == lane)
            {
                return true;
            }
        }
        return false;
    }

    private bool CheckForSlope(Transform grandParent)
    {
        // The ray starts 5 units ahead of the obstacle root and runs 10 units back, so it covers 5
        // units on each side against Danger.ObstacleMask.
        RaycastHit[] hits = Physics.RaycastAll(grandParent.position + (grandParent.forward * 5f),
            grandParent.forward * -1, 10f, Danger.ObstacleMask);

        foreach(RaycastHit hit in hits)
        {
            if(hit.transform.parent == null)
            {
                continue;
            }

            // A pit, or a different platform at another position, in that span means no slope is
            // shown.
            if(hit.transform.parent.name.Contains("Pits") 
                || (hit.transform.parent.name.Contains("Platform") && hit.transform.position != grandParent.position))
            {
                return false;
            }
        }

        return true;

    }

    private void Start()
    {
        if(type == Type.None)
        {
            DetermineType();
        }
    }

    private void DetermineType()
    {
        if (transform.parent.CompareTag("Platform"))
        {
            type = Type.Platform;
        }
        else if (transform.parent.tag.Equals("Slope"))
        {
            type = Type.Slope;
        }
    }

    /// <summary>
    /// OnEnable can run before Start, so the type is worked out here as well.
    /// </summary>
    private void OnEnable()
    {
        if (type == Type.None)
        {
            DetermineType();
        }

        if (type == Type.Slope)
        {
            Vector3 temp = transform.localPosition;
            // Moves a slope back along z by its collider's depth.
            temp.z = -GetComponent<BoxCollider>().size.z;
            transform.localPosition = temp;
        }
    }

    private void OnTriggerStay(Collider collider)
    {
        if(!collider.CompareTag("Player"))
        {
            return;
        }

        if(type == Type.Platform)
        {
            if (PlayerMovement.Instance.OnPlatform != gameObject)
            {
                // The cast applies before the division, so this is integer division. For example,
                // a height of 3.8 becomes 3, and 3 / 2 gives 1.
                int groundLevel = (int)transform.GetComponent<Collider>().bounds.size.y / 2;
                PlayerMovement.Instance.SetGroundLevel(groundLevel, gameObject);
            }

        }
        else if(type == Type.Slope)
        {
            if (PlayerMovement.Instance.OnSlope != gameObject)
            {
                PlayerMovement.Instance.OnSlope = gameObject;
            }
        }


    }

    private void OnTriggerExit(Collider collider)
    {
        if(type == Type.None)
        {
            return;
        }

        if (!collider.tag.Equals("Player"))
        {
            return;
        }

        // Colliding is cleared only when the player is not also on the other kind of surface, and
        // then this surface's reference is dropped.
        if(PlayerMovement.Instance.OnPlatform == gameObject || PlayerMovement.Instance.OnSlope == gameObject)
        {
            if (type == Type.Platform && PlayerMovement.Instance.OnSlope == null)
            {
                PlayerMovement.Instance.Colliding = false;
            }
            else if (type == Type.Slope && PlayerMovement.Instance.OnPlatform == null)
            {
                PlayerMovement.Instance.Colliding = false;
            }

            if (type == Type.Platform)
            {
                PlayerMovement.Instance.OnPlatform = null;
            }
            else if (type == Type.Slope)
            {
                PlayerMovement.Instance.OnSlope = null;
            }

        }
    }

}
