/*
 * Scrolls the water pattern each frame, in edit mode too. It reads wave speed and scale from the
 * shared material, multiplies them by time divided by 20, wraps each component into 0 to 1, and
 * writes the result as the wave offset.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    public class WaterBasic : MonoBehaviour
    {
        private void Update()
        {
            var mr = this.GetComponent<Renderer>();
            if (!mr) { return; }
            var mat = mr.sharedMaterial;
            if (!mat) { return; }

            var v = mat.GetVector("WaveSpeed");
            var scale = mat.GetFloat("_WaveScale");

            var t = (Time.time / 20);
            var offset = v * (t * scale); // #_WaveScale# in #WaterBasic-Specular.shader#
            var waveOffset = new Vector4(Mathf.Repeat(offset.x, 1), Mathf.Repeat(offset.y, 1), Mathf.Repeat(offset.z, 1), Mathf.Repeat(offset.w, 1));
            mat.SetVector("_WaveOffset", waveOffset);
        }
    }
}
