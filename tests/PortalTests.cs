/*
 * Checks the portal scripts in a scene that is built and then run for a number of frames. Each
 * portal settles 1 above the top of the ground tile under it, and the player is carried to the
 * first portal's home. A portal with no ground under it waits until the player comes near. Settled
 * portals spin and bob, and they show only near the player. Holding Return opens a ring of portals
 * and labels around the player, and choosing a portal moves the player to its home as the ring
 * closes.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class PortalTests
{
    /// <summary>
    /// The first spot, (2, 3), is also the text the first portal's label should show.
    /// </summary>
    static readonly Vector2[] Spots = { new Vector2(2, 3), new Vector2(-4, 5), new Vector2(6, -2) };

    /// <summary>
    /// Builds portals at the given x, z spots and runs 50 frames so they can find ground, then
    /// returns their transforms; the tests rely on the order matching the spots, as portals[0] is
    /// the portal labelled "2 3".
    /// </summary>
    static Transform[] Settled(params Vector2[] spots)
    {
        Scenes.Portals(spots);
        Scenes.Settle(50);
        return Scenes.PortalList();
    }

    static Transform Player
    {
        get { return GameObject.Find("FPSController").transform; }
    }

    /// <summary>
    /// Picks the Ground child whose x and z exactly equal the point's, so the point must sit on a
    /// tile centre (a portal at (2, 3) needs a tile at x 2, z 3). It returns the tile's top face:
    /// its centre y plus half its height, so a tile at y 0.4 with height 2 gives 1.4, and the
    /// portal's home is expected at 2.4.
    /// </summary>
    static float GroundTop(Vector3 at)
    {
        Transform tile = GameObject.Find("Ground").transform.Cast<Transform>().First(t => t.position.x == at.x && t.position.z == at.z);
        return tile.position.y + tile.lossyScale.y / 2;
    }

    [Fact]
    public void PortalsSettleOnTheGroundAndCarryThePlayerThere()
    {
        Transform[] portals = Settled(new Vector2(2, 3), new Vector2(300, 300));
        Vector3 home = portals[0].GetComponent<SetPortalVisible>().originalPos;
        Assert.Equal(GroundTop(home) + 1, home.y, 3);
        Assert.Equal(home.ToString(), Player.position.ToString());
        // No ground under the second: it keeps trying from where it is.
        Assert.False(portals[1].GetComponent<SetPortalPosition>().positionSet);
        Assert.Equal(1000, portals[1].position.y);

        // Once the player stands at the second spot, 50 more frames give that portal a home, and
        // the player is carried there as with the first.
        Player.position = new Vector3(300, 0, 300);
        Scenes.Settle(50);
        home = portals[1].GetComponent<SetPortalVisible>().originalPos;
        Assert.Equal(GroundTop(home) + 1, home.y, 3);
        Assert.Equal(home.ToString(), Player.position.ToString());
    }

    [Fact]
    public void PortalsSpinBobAndShowOnlyNearThePlayer()
    {
        Transform[] portals = Settled(new Vector2(2, 3), new Vector2(300, 300));
        Quaternion before = portals[0].rotation;
        float y = portals[0].position.y;
        // One frame must change both the turn and the height, and the bob keeps within 0.4 of
        // home; the portal at (300, 300), far from the player, is scaled to 0, which hides it.
        Scenes.Frames(1);
        Assert.NotEqual(before, portals[0].rotation);
        Assert.NotEqual(y, portals[0].position.y);
        Assert.InRange(portals[0].position.y - portals[0].GetComponent<SetPortalVisible>().originalPos.y, -0.4f, 0.4f);
        Assert.Equal(0.4f, portals[0].localScale.x);
        Assert.Equal(0, portals[1].localScale.x);
    }

    [Fact]
    public void ReturnOpensTheRingAndOnAPortalTeleportsThePlayer()
    {
        Transform[] portals = Settled(Spots);
        Vector3[] settled = portals.Select(p => p.GetComponent<SetPortalVisible>().originalPos).ToArray();
        PortalSetMenu menu = GameObject.Find("Portals").GetComponent<PortalSetMenu>();
        Vector3 start = Player.position;
        // Calling teleport while the ring is closed does nothing: two frames later the player is
        // still at the start.
        portals[0].GetComponent<SetPortalVisible>().teleport(settled[0]);
        Scenes.Frames(2);
        Assert.Equal(start.ToString(), Player.position.ToString());

        Scenes.Frames(15, KeyCode.Return);
        Assert.True(menu.inMenu);
        // The eye is 3 above the player: the ring sits 0.6 above the player, 0.6 round it.
        Assert.All(portals, p => Assert.Equal(0.6f, Vector3.Distance(p.position, start + new Vector3(0, 0.6f, 0)), 3));

        // Return with nothing aimed at keeps the ring open.
        Scenes.Aim(null);
        Scenes.Frames(15, KeyCode.Return);
        Assert.True(menu.inMenu);

        // After 5 frames the first portal must be at least 1 from its home and at least 1 nearer
        // to it than the start is, so it is part way along its path.
        Scenes.Aim(portals[1]);
        Scenes.Frames(5, KeyCode.Return);
        // The portals glide home from the ring rather than jump.
        Assert.InRange(Vector3.Distance(portals[0].position, settled[0]), 1, Vector3.Distance(start, settled[0]) - 1);
        // Ten more frames close the ring, put the player at the second portal's home, and bring
        // every portal back within its 0.4 bob of home.
        Scenes.Frames(10);
        Assert.False(menu.inMenu);
        Assert.Equal(settled[1].ToString(), Player.position.ToString());
        Assert.All(portals, p => Assert.InRange(Vector3.Distance(p.position, p.GetComponent<SetPortalVisible>().originalPos), 0, 0.4f));

        // Opening and then closing the ring without a portal does not teleport again.
        Player.position = start;
        Scenes.Frames(15, KeyCode.Return);
        // Setting menu with no Return held closes the ring over the following 15 frames, and the
        // player stays at the start.
        menu.menu = true;
        Scenes.Frames(15);
        Assert.False(menu.inMenu);
        Assert.Equal(start.ToString(), Player.position.ToString());
    }

    [Fact]
    public void LabelsShowTheSpotFaceThePlayerAndShowOnlyInTheMenu()
    {
        Transform[] portals = Settled(Spots);
        Transform label = portals[0].GetChild(0);
        Assert.Equal("2 3", label.GetComponent<TextMeshPro>().text);
        Assert.Equal(0, label.localScale.x);

        Scenes.Frames(15, KeyCode.Return);
        Assert.Equal(1, label.localScale.x);
        Assert.Equal(portals[0].position.y - 0.6f, label.position.y, 3);
        // Turns the label's forward axis into the world and flattens both it and the direction to
        // the player to the ground plane; the two must then point almost opposite ways, within 0.1
        // once normalized.
        Vector3 facing = label.rotation * new Vector3(0, 0, 1);
        Vector3 toPlayer = Player.position - label.position;
        facing.y = toPlayer.y = 0;
        // Its back turned to the player, so the text reads the right way round.
        Assert.True(Vector3.Distance(facing.normalized, toPlayer.normalized * -1) < 0.1f);
    }
}
