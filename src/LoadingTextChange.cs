/*
 * Puts a random loading tip on a TextMeshPro label in the language stored under "LanguageIndex" in
 * PlayerPrefs, then swaps it for another tip every three to six real-time seconds.
 * AnimatedTextWave lifts each visible character by the same eased amount, frame by frame, rising
 * and falling over a 50-frame cycle.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class LoadingTextChange : MonoBehaviour
{
    TextMeshProUGUI loadingText;
    #region Vertex Anim Struct
    struct VertexAnim
    {
        public float jump;
    }
    #endregion

    #region Loading Text Strings
    public StringNxArray[] flavorText;
    #endregion

    #region Loading Text Stuff
    /// <summary>
    /// RollRandomText calls this each time, so the text component never needs fetching beforehand.
    /// </summary>
    void Init()
    {
        loadingText = GetComponent<TextMeshProUGUI>();
    }
    #endregion

    #region Loading Text Animation
    IEnumerator AnimatedTextWave()
    {
        // Holds one entry per character index.
        VertexAnim[] vertexAnims = new VertexAnim[1024];

        for (int i = 0; i < 100000; i++)
        {
            // Rebuilding the mesh from the text resets every vertex, so each frame's lift replaces
            // the last one instead of adding to it.
            loadingText.ForceMeshUpdate();

            Vector3[] vertices = loadingText.mesh.vertices;

            int characterCount = loadingText.textInfo.characterCount;

            for (int j = 0; j < characterCount; j++)
            {
                VertexAnim vertAnim = vertexAnims[j];

                TMP_CharacterInfo charInfo = loadingText.textInfo.characterInfo[j];

                if (!charInfo.isVisible)
                    continue;

                int index = charInfo.vertexIndex;

                // Vertices 0 and 2 are opposite corners of the glyph's quad, so the pivot sits at
                // its horizontal center, at the top of the character.
                Vector2 pivot = new Vector2((vertices[index + 0].x + vertices[index + 2].x) / 2f, charInfo.topRight.y);

                Vector3 pivotToZero = pivot;

                vertices[index + 0] += -pivotToZero;
                vertices[index + 1] += -pivotToZero;
                vertices[index + 2] += -pivotToZero;
                vertices[index + 3] += -pivotToZero;

                // PingPong(i / 25, 1) rises from 0 to 1 over 25 frames and falls back over the
                // next 25, and SmoothStep eases that into 0 to 100: frame 25 gives 100, frames 0
                // and 50 give 0.
                float jumpAmount = Mathf.SmoothStep(0, 100, Mathf.PingPong(i / 25f, 1));
                Vector3 jump = new Vector3(0, jumpAmount);
                // The matrix only translates, so moving to the pivot and back cancels out and the
                // net effect is a straight upward shift.
                Matrix4x4 matrix = Matrix4x4.TRS(jump, Quaternion.Euler(0, 0, 0), Vector3.one);

                vertices[index + 0] = matrix.MultiplyPoint3x4(vertices[index + 0]);
                vertices[index + 1] = matrix.MultiplyPoint3x4(vertices[index + 1]);
                vertices[index + 2] = matrix.MultiplyPoint3x4(vertices[index + 2]);
                vertices[index + 3] = matrix.MultiplyPoint3x4(vertices[index + 3]);

                vertices[index + 0] += pivotToZero;
                vertices[index + 1] += pivotToZero;
                vertices[index + 2] += pivotToZero;
                vertices[index + 3] += pivotToZero;

                vertexAnims[j] = vertAnim;
            }

            // The moved vertices go to the text's mesh, and the wave goes on at the next frame.
            loadingText.mesh.vertices = vertices;
            loadingText.canvasRenderer.SetMesh(loadingText.mesh);
            yield return null;
        }

        yield break;
    }

    public void RollRandomText()
    {
        Init();
        // Random.Range with ints excludes the upper bound, so the roll falls in 0 to Length minus
        // 1.
        int roll = UnityEngine.Random.Range(0, flavorText[PlayerPrefs.GetInt("LanguageIndex", 0)].strings.Length);
        loadingText.text = flavorText[PlayerPrefs.GetInt("LanguageIndex", 0)].strings[roll];
        // Stopping every coroutine leaves only the new Delay running; it also stops
        // AnimatedTextWave if that is running.
        StopAllCoroutines();
        StartCoroutine(Delay());
    }

    /// <summary>
    /// RollRandomText and Delay start each other, so tips keep changing until this object is
    /// disabled or destroyed. An extra outside call to RollRandomText restarts the one cycle.
    /// </summary>
    IEnumerator Delay()
    {
        // Gives a whole number of seconds from 3 to 6, waited in real time so Time.timeScale
        // changes do not affect it.
        int roll = UnityEngine.Random.Range(3, 7);
        yield return new WaitForSecondsRealtime(roll);
        RollRandomText();
    }
    #endregion
}
