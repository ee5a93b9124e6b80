/*
 * Checks the mod's changes to steering and sails on the stub game classes. The Asturias whipstaff
 * follows its rudder with a banded angle and a shift along z, while a wheel of another name or on
 * another ship's rudder keeps the stub's mapping. A hand-built shipyard ship checks that the
 * rudder graphics fix follows the ordered steering option and that admitting a ship zeroes wheel
 * input, and the sail cases check which masts get the Standard shader.
 */
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// The expected angle is not one factor of the rudder's: 5 gives 10 and -15 gives -30, twice
    /// themselves, but 25 gives 53.75 and -40 gives -67.5; z falls from 4.02 towards 3 as the
    /// rudder turns further.
    /// </summary>
    [Theory]
    [InlineData(5f, 10f, 4.02f)]
    [InlineData(-15f, -30f, 3.785f)]
    [InlineData(25f, 53.75f, 3.28f)]
    [InlineData(-40f, -67.5f, 3f)]
    public void WhipstaffFollowsTheRudderInBands(float rudder, float wheel, float z)
    {
        World.Start();
        World.AsturiasModel.Find("rudder").GetComponent<Rudder>().currentAngle = rudder;
        Engine.RunFrame();
        Transform whipstaff = World.AsturiasModel.Find("whipstaff");
        World.AssertTurned(Quaternion.Euler(0f, 0f, wheel), whipstaff.localRotation);
        Assert.Equal(-7.399f, whipstaff.localPosition.x, 4);
        Assert.Equal(z, whipstaff.localPosition.z, 4);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OtherWheelKeepsTheGameMapping(bool renamed)
    {
        World.Start();
        Transform model = World.AsturiasModel;
        // Either the whipstaff loses its name or its rudder's hinge is tied to the Santa Maria's
        // body; in both, the stub's mapping, wheel angle equal to rudder angle, must hold with z
        // left at 0.
        if (renamed)
            model.Find("whipstaff").name = "wheel";
        else
            model.Find("rudder").GetComponent<HingeJoint>().connectedBody = GameObject.Find("BOAT SANTA MARIA (222)(Clone)").GetComponent<Rigidbody>();
        model.Find("rudder").GetComponent<Rudder>().currentAngle = 15f;
        Engine.RunFrame();
        Transform wheel = model.Find(renamed ? "wheel" : "whipstaff");
        World.AssertTurned(Quaternion.Euler(0f, 0f, 15f), wheel.localRotation);
        Assert.Equal(0f, wheel.localPosition.z);
    }

    // A ship in the shipyard whose one part has two steering options, each a wheel on a rudder of its own.
    static (ShipyardPartsInstaller, GPButtonSteeringWheel[], Transform[]) ShipyardShip()
    {
        var parts = new GameObject("ship").AddComponent<BoatCustomParts>();
        var part = new BoatPart();
        var wheels = new GPButtonSteeringWheel[2];
        var fixes = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            var option = new GameObject("option " + i).AddComponent<BoatPartOption>();
            option.transform.SetParent(parts.transform);
            var rudder = new GameObject("rudder " + i).AddComponent<Rudder>();
            rudder.rudderGraphicsFix = fixes[i] = new GameObject("fix " + i).transform;
            wheels[i] = new GameObject("wheel " + i).AddComponent<GPButtonSteeringWheel>();
            wheels[i].attachedRudder = rudder.gameObject.AddComponent<HingeJoint>();
            wheels[i].transform.SetParent(option.transform);
            part.partOptions.Add(option);
        }
        // Option 0 is the installed one: option 1 and its fix start inactive, matching
        // orderedOptions {0} below and activeOption's default of 0.
        part.partOptions[1].gameObject.SetActive(false);
        fixes[1].gameObject.SetActive(false);
        parts.availableParts.Add(part);
        var installer = new GameObject("installer").AddComponent<ShipyardPartsInstaller>();
        installer.currentParts = parts;
        installer.currentOrder = new BoatPartsOrder { orderedOptions = new[] { 0 } };
        return (installer, wheels, fixes);
    }

    [Fact]
    public void PartChangeSwapsRudderGraphicsFixAndResetRestoresIt()
    {
        Engine.NewScene();
        var (installer, _, fixes) = ShipyardShip();
        // With two options the stub wraps ((0 + 1) % 2 + 2) % 2 to 1, so the fixes must swap;
        // ResetOrder then writes activeOption 0 back.
        installer.ChangeOrderedOption(0, 1);
        Assert.Equal((false, true), (fixes[0].gameObject.activeSelf, fixes[1].gameObject.activeSelf));
        installer.ResetOrder();
        Assert.Equal((true, false), (fixes[0].gameObject.activeSelf, fixes[1].gameObject.activeSelf));
    }

    [Fact]
    public void AdmittingAShipZeroesEveryWheel()
    {
        Engine.NewScene();
        var (installer, wheels, _) = ShipyardShip();
        wheels[0].currentInput = wheels[1].currentInput = 0.7f;
        // Wheel 1 lies under the inactive option, so both reading 0 means inactive wheels are
        // reached too.
        new GameObject("shipyard").AddComponent<Shipyard>().AdmitShip(installer.currentParts.gameObject);
        Assert.Equal((0f, 0f), (wheels[0].currentInput, wheels[1].currentInput));
    }

    [Theory]
    [InlineData("AttachSailToMast", "BOAT SANTA MARIA (222)(Clone)", true)]
    [InlineData("AttachSailToMast", "BOAT ASTURIAS (227)(Clone)", true)]
    [InlineData("AttachSailToMast", "BOAT CUTTER", false)]
    [InlineData("AttachInitialSail", "BOAT CUTTER", true)]
    public void SailShadersAreFixed(string attach, string ship, bool fixedShaders)
    {
        World.Start();
        // The clone is renamed, so the mast lies under a ship of another name.
        if (ship == "BOAT CUTTER") GameObject.Find("BOAT SANTA MARIA (222)(Clone)").name = ship;
        Mast mast = GameObject.Find(ship).GetComponentsInChildren<Mast>()[0];
        // A sail with the art's own shader, as the bundle's objects have before the mod swaps it.
        var bundle = AssetBundle.LoadFromFile(World.BundlePath);
        var art = (GameObject)bundle.LoadAsset("BOAT SANTA MARIA (222)");
        bundle.Unload(false);
        GameObject sail = GameObject.Instantiate(art.transform.Find("hull").gameObject, null);
        typeof(Mast).GetMethod(attach).Invoke(mast, new object[] { sail });
        Assert.Equal(fixedShaders, sail.GetComponent<Renderer>().materials[0].shader == Shader.Find("Standard"));
    }
}
