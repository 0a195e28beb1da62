/*
 * Checks that a click on the floor moves the target to 1.5 above the point clicked, and that a
 * click off the floor, or a frame where the mouse moves but nothing is clicked, leaves the target
 * where it was.
 */
using UnityEngine;
using Xunit;

public class PlaceTargetTests
{
    [Fact]
    public void ClickPlacesTheTargetAboveTheFloor()
    {
        Transform target = Scenes.PlaceTarget();
        Scenes.Click(400, 300);
        Assert.Equal(new Vector3(0, 1.5f, 0).ToString(), target.position.ToString());
        Scenes.Click(500, 200);
        Vector3 placed = target.position;
        Assert.Equal(1.5f, placed.y, 4);
        Assert.True(placed.x > 1 && placed.z < -1);

        // A click beside the floor, and a frame with no click, leave it.
        Scenes.Click(0, 0);
        Assert.Equal(placed, target.position);
        // The mouse moves back over the floor but no button is pressed, so an unchanged position
        // shows that only a click moves the target.
        Input.mousePosition = new Vector3(400, 300, 0);
        Scenes.Frames(1);
        Assert.Equal(placed, target.position);
    }
}
