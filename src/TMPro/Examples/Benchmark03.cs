/*
 * Spawns NumberOfNPC objects at the world origin when the scene starts, each showing a yellow "@"
 * at font size 96. SpawnType 0 uses TextMeshPro, and any other value uses the legacy TextMesh,
 * which needs TheFont assigned.
 */
using UnityEngine;


namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {

        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;


        void Awake()
        {

        }


        // Use this for initialization
        void Start()
        {
            // Runs once per object, so zero or a negative count spawns nothing; every object
            // shares position (0,0,0) and overlaps the others.
            for (int i = 0; i < NumberOfNPC; i++)
            {

                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro textMeshPro = go.AddComponent<TextMeshPro>();

                    textMeshPro.alignment = TextAlignmentOptions.Center;

                    textMeshPro.fontSize = 96;

                    textMeshPro.text = "@";

                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh textMesh = go.AddComponent<TextMesh>();
                    // The renderer takes TheFont's material so glyphs draw from that font's
                    // texture; TheFont must not be null here.
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;

                    textMesh.font = TheFont;

                    textMesh.anchor = TextAnchor.MiddleCenter;

                    textMesh.fontSize = 96;

                    textMesh.color = new Color32(255, 255, 0, 255);

                    textMesh.text = "@";

                }

            }
        }

    }
}
