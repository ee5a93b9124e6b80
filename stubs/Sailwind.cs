// Stand-in for Sailwind's own classes (Assembly-CSharp), which can't be had here: only the members that the mod
// reaches, each doing the plain thing that its name and the mod's patches imply.
using System.Collections.Generic;
using UnityEngine;

public class FloatingOriginManager : MonoBehaviour
{
    void Start() { }
}

public class BoatMooringRopes : MonoBehaviour
{
    public Transform mooringFront;
    public Transform mooringBack;
}

public class BoatRefs : MonoBehaviour
{
    public Transform boatModel;
}

public class BoatEmbarkCollider : MonoBehaviour
{
    public Transform walkCollider;
}

public class InteriorEffectsTrigger : MonoBehaviour { }

public class GoPointerButton : MonoBehaviour
{
    public virtual void OnActivate() { }
}

public class Rudder : MonoBehaviour
{
    public float currentAngle;
    public Transform rudderGraphicsFix;
}

public class GPButtonSteeringWheel : GoPointerButton
{
    public HingeJoint attachedRudder;
    public float currentInput;
    Rudder rudder;

    void Start() => rudder = attachedRudder.GetComponent<Rudder>();

    // The wheel turns about its axle with the rudder.
    void Update() => transform.localRotation = Quaternion.Euler(0f, 0f, RudderToWheelAngle());

    float RudderToWheelAngle() => rudder.currentAngle;
}

public class Mast : MonoBehaviour
{
    public Rigidbody shipRigidbody;
    public List<GameObject> sails = new List<GameObject>();

    public void AttachInitialSail(GameObject sail)
    {
        sail.transform.SetParent(transform);
        sails.Add(sail);
    }

    public void AttachSailToMast(GameObject sail)
    {
        sail.transform.SetParent(transform);
        sails.Add(sail);
    }
}

public class BoatPartOption : MonoBehaviour { }

public class BoatPart
{
    public int activeOption;
    public List<BoatPartOption> partOptions = new List<BoatPartOption>();
}

public class BoatCustomParts : MonoBehaviour
{
    public List<BoatPart> availableParts = new List<BoatPart>();
}

public class BoatPartsOrder
{
    public int[] orderedOptions;
}

public class ShipyardPartsInstaller : MonoBehaviour
{
    public BoatPartsOrder currentOrder;
    public BoatCustomParts currentParts;

    // Moves the part's ordered option by one or more steps, round its options.
    public void ChangeOrderedOption(int partIndex, int direction)
    {
        int count = currentParts.availableParts[partIndex].partOptions.Count;
        currentOrder.orderedOptions[partIndex] = ((currentOrder.orderedOptions[partIndex] + direction) % count + count) % count;
    }

    // Puts the order back to the installed options.
    public void ResetOrder()
    {
        for (int i = 0; i < currentParts.availableParts.Count; i++)
            currentOrder.orderedOptions[i] = currentParts.availableParts[i].activeOption;
    }
}

public class Shipyard : MonoBehaviour
{
    public GameObject currentShip;

    public void AdmitShip(GameObject ship) => currentShip = ship;
}
