// The prefabs the motorman run loads: Track/* (cameras, the train H5, rail, trees, spot canvas),
// Station/station00_Canvas and station01_Canvas, Field/field00_Canvas, Event/event01..06_Canvas,
// Prefabs/ParticleCamera and Prefabs/GoalCanvas.
using UnityEngine;
using UnityEngine.UI;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class MotormanPrefabs : ILayout
    {
        public void Register()
        {
            Engine.RegisterPrefab("Track/MainCamera", () =>
            {
                GameObject camera = Camera("MainCamera");
                camera.AddComponent<AudioListener>();
                return camera;
            });
            Engine.RegisterPrefab("Track/CaptureCamera", () => Camera("CaptureCamera"));
            Engine.RegisterPrefab("Track/SpotCamera", () => Camera("SpotCamera"));
            Engine.RegisterPrefab("Track/H5", Train);
            Engine.RegisterPrefab("Track/rail00", () => Model("rail00"));
            Engine.RegisterPrefab("Track/TreeObj", () => Model("TreeObj"));
            Engine.RegisterPrefab("Track/spot_Canvas", () =>
            {
                GameObject root = Canvas("spot_Canvas");
                Image("spot_image", root.transform);
                Image("spotname_image", root.transform);
                return root;
            });
            Engine.RegisterPrefab("Station/station00_Canvas", () => Station("station00_Canvas", "pillar00_root", "pillar01_root", "pillar02_root", "escalator00"));
            Engine.RegisterPrefab("Station/station01_Canvas", () => Station("station01_Canvas", "pillar00_root", "obj01_root", "obj02_root"));
            Engine.RegisterPrefab("Field/field00_Canvas", () =>
            {
                GameObject root = Canvas("field00_Canvas");
                Transform noon = Node("noon", root.transform).transform;
                for (int i = 0; i < 3; i++) Image("field_image" + i, noon);
                return root;
            });
            for (int i = 1; i <= 6; i++)
            {
                string name = string.Format("event{0:00}_Canvas", i);
                Engine.RegisterPrefab("Event/" + name, () =>
                {
                    GameObject root = Canvas(name);
                    Image("bg_image", root.transform);
                    Image("event00_image", root.transform);
                    Image("event01_image", root.transform);
                    return root;
                });
            }
            Engine.RegisterPrefab("Prefabs/ParticleCamera", () => Camera("ParticleCamera"));
            Engine.RegisterPrefab("Prefabs/GoalCanvas", () =>
            {
                GameObject root = Canvas("GoalCanvas");
                Label("GoalText", root.transform, "終点に到着しました");
                return root;
            });
        }

        static GameObject Camera(string name)
        {
            GameObject go = Node(name);
            go.AddComponent<Camera>();
            return go;
        }

        /// <summary>The train: goTrain with its two sound sources and its body "Mesh Object".</summary>
        static GameObject Train()
        {
            GameObject go = Node("H5");
            go.AddComponent<goTrain>();
            Audio(go, null, true);
            Audio(go, null);
            Mesh(Node("Mesh Object", go.transform));
            return go;
        }

        static GameObject Model(string name)
        {
            GameObject go = Node(name);
            Mesh(go);
            return go;
        }

        static void Mesh(GameObject go)
        {
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            go.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = go.name };
        }

        /// <summary>A station: the roots of its scrolling rows, a window, a chair and two passenger groups.</summary>
        static GameObject Station(string name, params string[] rows)
        {
            GameObject root = Canvas(name);
            foreach (string row in rows)
            {
                GameObject r = Image(row, root.transform).gameObject;
                if (row.EndsWith("_root"))
                {
                    for (int i = 0; i < 6; i++) Image(row.Replace("_root", "_") + i, r.transform);
                }
            }
            Image("window", root.transform);
            Image("chair00", root.transform);
            Node("PeopleGroupIn", root.transform).AddComponent<Animator>();
            Node("PeopleGroupOut", root.transform).AddComponent<Animator>();
            return root;
        }
    }
}
