/*
 * Scrolls the water's waves in the editor and at runtime. Each frame it writes a time-based
 * _WaveOffset into the shared material, so every object using that material moves together. It
 * stops early if there is no renderer or material.
 */
using UnityEngine;


namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    public class WaterBasic : MonoBehaviour
    {
        private void Update()
        {
            var renderer = GetComponent<Renderer>();
            if (!renderer)
            {
                return;
            }
            var material = renderer.sharedMaterial;
            if (!material)
            {
                return;
            }

            var v = material.GetVector("WaveSpeed");

            float waveScale = material.GetFloat("_WaveScale");

            // At Time.time 40, t is 2; with a WaveSpeed x of 0.8 and _WaveScale 1, the x offset is
            // 1.6.
            var t = Time.time / 20.0f;

            var offsetVector = v * (t* waveScale);

            // Mathf.Repeat wraps each component into [0, 1), so 1.6 becomes 0.6 and the offset
            // stays small however long the game runs.
            var offsetClamped = new Vector4(
                    Mathf.Repeat(offsetVector.x, 1.0f),
                    Mathf.Repeat(offsetVector.y, 1.0f),
                    Mathf.Repeat(offsetVector.z, 1.0f),
                    Mathf.Repeat(offsetVector.w, 1.0f)
                    );
                
			material.SetVector ("_WaveOffset", offsetClamped);
        }
    }
}
