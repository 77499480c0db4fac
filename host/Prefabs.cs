// The prefabs the game loads by name from Resources or a bundle, as the host makes them for the engine stand-in
// (UnityEngine.Engine.Prefabs): blank GameObjects, made inactive, carrying the game's components and the serialized values it reads.
using UnityEngine;
using static Host.SceneParts;

namespace Host
{
    public static class Prefabs
    {
        public static void Register()
        {
            Engine.Prefabs["Waypoints"] = Waypoints;
            Engine.Prefabs["MailPopup"] = () =>
            {
                var go = Popup<UIBaseMailPopup>("MailPopup");
                var mail = go.GetComponent<UIBaseMailPopup>();
                Button(mail, "ClaimButton", mail.CloseWindow);
                return go;
            };
            GardenLife.RegisterPrefabs();
            ServicesParts.RegisterPrefabs();
            Match3Scene.RegisterPrefabs();
        }

        // A popup window prefab: the window component with its engine parts (texts, images, buttons) wired.
        static GameObject Popup<T>(string name) where T : UIBaseWindow
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var window = Add<T>(go);
            window.nameId = name;
            Parts(window);
            return go;
        }

        // One pathfinder per WaypointsZone (Quests, Passerby1, Car), each over a square of waypoints 2 apart on the ground
        // (x, z), as the characters walk.
        static GameObject Waypoints()
        {
            var go = new GameObject("Waypoints");
            go.SetActive(false);
            var zones = new[] { "Quests", "Passerby1", "Car" };
            var finders = new WaypointPathfinder[zones.Length];
            for (int z = 0; z < zones.Length; z++)
            {
                var zone = Child(go, zones[z], false);
                finders[z] = Add<WaypointPathfinder>(zone);
                for (int i = 0; i < 9; i++)
                {
                    Child(zone, zones[z] + i).transform.localPosition = new Vector3(i % 3 * 2f, 0f, i / 3 * 2f);
                }
            }
            Add<PathfinderManager>(go).waypointPathfinders = finders;
            return go;
        }
    }
}
