using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Starts one script's scene, feeds it the inputs and prints what the script did.
/// </summary>
public static class Program
{
    const string Usage = "usage: dotnet run --project example -- SCRIPT INPUT...\n"
        + "  EndlessTerrain_004|EndlessTerrain_005|EndlessTerrain_007|EndlessTerrain_008|PillarGenerator|PillarGenerator_006 x,z...\n"
        + "  Portals x,z... N\n"
        + "  PlaceTargetWithMouse px,py...";

    public static int Main(string[] args)
    {
        // Points are written as x,z with a dot for decimals, so parsing and the printed numbers
        // must not follow a culture that uses a decimal comma.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string script = args.FirstOrDefault();
        bool portals = script == "Portals";
        int n = -1;
        List<Vector2> points = new List<Vector2>();
        // For Portals the last argument is N and the points lie between it and the script name, so
        // "Portals 2,3 -4,5 1" gives two points and N 1. Every script needs at least one point,
        // and one malformed point rejects the whole line.
        bool read = (portals || script == "PlaceTargetWithMouse" || Scenes.TerrainScripts.Contains(script))
            && args.Length > (portals ? 2 : 1)
            && (!portals || int.TryParse(args[args.Length - 1], out n))
            && args.Skip(1).Take(args.Length - (portals ? 2 : 1)).All(a => Point(a, points));
        // N later indexes the portal list, so it is kept below the number of spots.
        if (!read || (portals && (n < 0 || n >= points.Count)))
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        if (portals)
            RunPortals(points, n);
        else if (script == "PlaceTargetWithMouse")
            RunPlaceTarget(points);
        else
            RunTerrain(script, points);
        return 0;
    }

    static bool Point(string text, List<Vector2> points)
    {
        string[] parts = text.Split(',');
        if (parts.Length != 2 || !float.TryParse(parts[0], out float x) || !float.TryParse(parts[1], out float y))
            return false;
        points.Add(new Vector2(x, y));
        return true;
    }

    static void RunTerrain(string script, List<Vector2> points)
    {
        GameObject spawner = Scenes.Terrain(script);
        Transform viewer = GameObject.Find("Viewer").transform;
        foreach (Vector2 point in points)
        {
            viewer.position = new Vector3(point.x, 0, point.y);
            // Two frames, as in the tests: the first places the tiles and the second decides which
            // are shown.
            Scenes.Frames(2);
            Transform[] tiles = spawner.transform.Cast<Transform>().ToArray();
            // Nearest by x and z only. Ties go to the earliest child, and First throws if the
            // spawner has no tiles.
            Transform under = tiles.OrderBy(t => Math.Pow(t.position.x - viewer.position.x, 2) + Math.Pow(t.position.z - viewer.position.z, 2)).First();
            Console.WriteLine("viewer " + viewer.position + ": tiles " + tiles.Length + ", shown " + tiles.Count(t => t.gameObject.activeSelf)
                + ", height under viewer " + under.position.y.ToString("F2"));
            if (script != "EndlessTerrain_008")
                continue;
            Transform[] parts = tiles.SelectMany(t => t.Cast<Transform>()).ToArray();
            Light[] lights = parts.Select(p => p.GetComponent<Light>()).Where(l => l != null).ToArray();
            Console.WriteLine("  lights " + lights.Length + ", ceilings " + parts.Count(p => p.gameObject.name == "Pillar_cave(Clone)")
                + ", clear flags " + GameObject.Find("Camera").GetComponent<Camera>().clearFlags);
            if (lights.Length > 0)
                Console.WriteLine("  light colour " + lights[0].color + ", its pillar's emission "
                    + lights[0].transform.parent.GetChild(0).GetComponent<Renderer>().material.GetColor("_EmissionColor"));
        }
    }

    static void RunPortals(List<Vector2> spots, int n)
    {
        Scenes.Portals(spots);
        Transform player = GameObject.Find("FPSController").transform;
        Transform[] portals = Scenes.PortalList();
        Scenes.Settle(200);
        Console.WriteLine("settled:");
        foreach (Transform portal in portals)
            Console.WriteLine("  portal " + portal.position + " label \"" + portal.GetChild(0).GetComponent<TextMeshPro>().text + "\"");
        Console.WriteLine("  player " + player.position);
        Scenes.Frames(15, KeyCode.Return);
        Console.WriteLine("Return:");
        PrintRing(portals);
        // Aiming at nothing, Return leaves the ring open.
        Scenes.Aim(null);
        Scenes.Frames(15, KeyCode.Return);
        Console.WriteLine("Return at the sky: ring open " + GameObject.Find("Portals").GetComponent<PortalSetMenu>().inMenu);
        Scenes.Aim(portals[n]);
        Scenes.Frames(15, KeyCode.Return);
        Console.WriteLine("Return at portal " + n + ":");
        Console.WriteLine("  player " + player.position);
        PrintRing(portals);
    }

    static void PrintRing(Transform[] portals)
    {
        foreach (Transform portal in portals)
            Console.WriteLine("  portal " + portal.position + " label scale " + portal.GetChild(0).localScale);
    }

    static void RunPlaceTarget(List<Vector2> clicks)
    {
        Transform target = Scenes.PlaceTarget();
        foreach (Vector2 click in clicks)
        {
            Scenes.Click(click.x, click.y);
            Console.WriteLine("click " + click.x + "," + click.y + ": target " + target.position);
        }
    }
}
