/*
 * Checks that the Asturias model's GPButtonCustomDoor parts move with their copies under WALK boat
 * asturias: a gunport swings to -135 degrees about y and back, and a door given a slide distance
 * rises by it without turning.
 */
using exploration;
using UnityEngine;
using Xunit;

public class DoorTests
{
    /// <summary>
    /// That is 1.2 s at the stub's fixed 0.02 s step; the asserts expect the motion to have ended
    /// by then.
    /// </summary>
    static void RunFrames()
    {
        for (int i = 0; i < 60; i++) Engine.RunFrame();
    }

    [Fact]
    public void GunportSwingsOpenAndShutWithItsWalkCopy()
    {
        World.Start();
        var gunport = World.AsturiasModel.Find("gunport (1)").GetComponent<GPButtonCustomDoor>();
        Transform walkCopy = GameObject.Find("WALK boat asturias").transform.Find("trapdoor");
        // A second press one frame after the first still leaves the gunport open once the frames
        // have run.
        gunport.OnActivate();
        Engine.RunFrame();
        gunport.OnActivate();
        RunFrames();
        Assert.True(gunport.IsOpen());
        World.AssertTurned(Quaternion.Euler(0f, -135f, 0f), gunport.transform.localRotation);
        World.AssertTurned(Quaternion.Euler(0f, -135f, 0f), walkCopy.localRotation);
        gunport.OnActivate();
        RunFrames();
        Assert.False(gunport.IsOpen());
        World.AssertTurned(Quaternion.identity, gunport.transform.localRotation);
        World.AssertTurned(Quaternion.identity, walkCopy.localRotation);
    }

    [Fact]
    public void DoorWithSlideDistanceSlides()
    {
        World.Start();
        var door = World.AsturiasModel.Find("door (1)").GetComponent<GPButtonCustomDoor>();
        // The third BoxCollider in depth-first order of the walk object's tree.
        Transform walkCopy = GameObject.Find("WALK boat asturias").GetComponentsInChildren<BoxCollider>()[2].transform;
        door.slideDistance = 0.5f;
        door.OnActivate();
        RunFrames();
        World.AssertTurned(Quaternion.identity, door.transform.localRotation);
        Assert.Equal(0.5f, door.transform.localPosition.y, 4);
        Assert.Equal(0.5f, walkCopy.localPosition.y, 4);
    }
}
