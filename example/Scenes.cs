using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using UnityStandardAssets.SceneUtils;

/// <summary>
/// The scene's part: the objects, the inspector references and the blank placeholder prefabs that
/// the scripts expect, and the frames that the engine would run.
/// </summary>
public static class Scenes
{
    public const float DeltaTime = 0.02f;
    public const int Ground = 8;
    public static readonly string[] TerrainScripts = { "EndlessTerrain_004", "EndlessTerrain_005", "EndlessTerrain_007", "EndlessTerrain_008", "PillarGenerator", "PillarGenerator_006" };

    // An empty scene with the prefabs that Resources.Load finds.
    public static void Prefabs()
    {
        Engine.Reset();
        Engine.SetLayerName(Ground, "Ground");
        foreach (string name in new[] { "Cube", "Pillar", "Pillar_w_cave", "Pillar_cave", "Hex_group" })
        {
            GameObject prefab = new GameObject(name);
            prefab.layer = Ground;
            prefab.AddComponent<BoxCollider>();
            if (name == "Pillar")
            {
                GameObject face = new GameObject("Face");
                face.AddComponent<Renderer>();
                face.transform.parent = prefab.transform;
            }
            Engine.AddPrefab(name, prefab);
        }
        GameObject light = new GameObject("Light");
        light.AddComponent<Light>();
        Engine.AddPrefab("Light", light);
    }

    public static void Frames(int count, KeyCode keyUp = KeyCode.None)
    {
        for (int i = 0; i < count; i++)
            Engine.RunFrame(DeltaTime, i == 0 ? keyUp : KeyCode.None);
    }

    // A viewer and an object with the named terrain script; returns that object, or null for
    // another name.
    public static GameObject Terrain(string script)
    {
        Prefabs();
        Transform viewer = new GameObject("Viewer").transform;
        GameObject spawner = new GameObject(script);
        switch (script)
        {
            case "EndlessTerrain_004": spawner.AddComponent<EndlessTerrain_004>().viewer = viewer; break;
            case "EndlessTerrain_005": spawner.AddComponent<EndlessTerrain_005>().viewer = viewer; break;
            case "EndlessTerrain_007": spawner.AddComponent<EndlessTerrain_007>().viewer = viewer; break;
            case "PillarGenerator": spawner.AddComponent<PillarGenerator>().viewer = viewer; break;
            case "PillarGenerator_006": spawner.AddComponent<PillarGenerator_006>().viewer = viewer; break;
            case "EndlessTerrain_008":
                EndlessTerrain_008 terrain = spawner.AddComponent<EndlessTerrain_008>();
                terrain.viewer = viewer;
                terrain.cam = new GameObject("Camera").AddComponent<Camera>();
                break;
            default: return null;
        }
        return spawner;
    }

    // The player with its eye and camera, ground around it, the menu and a portal high above
    // each spot, and MousePressed on a scene object.
    public static void Portals(IEnumerable<Vector2> spots)
    {
        Prefabs();
        GameObject player = new GameObject("FPSController");
        player.AddComponent<FirstPersonController>();
        GameObject eye = new GameObject("FPSController_offset");
        eye.AddComponent<Camera>();
        eye.transform.position = new Vector3(0, 3, 0);
        eye.transform.parent = player.transform;
        new GameObject("Ground").AddComponent<PillarGenerator>().viewer = player.transform;
        GameObject portals = new GameObject("Portals");
        portals.AddComponent<PortalSetMenu>();
        foreach (Vector2 spot in spots)
        {
            GameObject portal = new GameObject("Portal");
            portal.transform.position = new Vector3(spot.x, 1000, spot.y);
            portal.transform.parent = portals.transform;
            portal.AddComponent<Renderer>();
            portal.AddComponent<BoxCollider>();
            portal.AddComponent<SetPortalVisible>();
            portal.AddComponent<SetPortalPosition>();
            GameObject label = new GameObject("Label");
            label.transform.position = portal.transform.position;
            label.transform.parent = portal.transform;
            label.AddComponent<TextMeshPro>();
            label.AddComponent<SetPortalText>();
        }
        new GameObject("Menu").AddComponent<MousePressed>();
    }

    public static Transform[] PortalList()
    {
        return GameObject.Find("Portals").transform.Cast<Transform>().ToArray();
    }

    // Runs frames until every portal has settled, at most maxFrames, then two more so that the
    // player and the portals take their places.
    public static void Settle(int maxFrames)
    {
        for (int i = 0; i < maxFrames && PortalList().Any(p => !p.GetComponent<SetPortalPosition>().positionSet); i++)
            Frames(1);
        Frames(2);
    }

    // Turns the main camera toward the target, or straight up with none, and puts the mouse in
    // the middle of the screen.
    public static void Aim(Transform target)
    {
        Camera camera = Camera.main;
        if (target == null)
            camera.transform.rotation = Quaternion.Euler(-90, 0, 0);
        else
            camera.transform.LookAt(target);
        Input.mousePosition = new Vector3(camera.pixelWidth / 2f, camera.pixelHeight / 2f, 0);
    }

    // A 20 by 20 floor whose top is at height 0, the main camera 20 above it looking down, and a
    // target with PlaceTargetWithMouse; returns the target.
    public static Transform PlaceTarget()
    {
        Prefabs();
        GameObject floor = new GameObject("Floor");
        floor.AddComponent<BoxCollider>();
        floor.transform.position = new Vector3(0, -0.5f, 0);
        floor.transform.localScale = new Vector3(20, 1, 20);
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 20, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        GameObject target = new GameObject("Target");
        target.AddComponent<PlaceTargetWithMouse>();
        return target.transform;
    }

    // Presses the left button at that pixel and runs a frame.
    public static void Click(float x, float y)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        Engine.RunFrame(DeltaTime, KeyCode.None, 0);
    }
}
