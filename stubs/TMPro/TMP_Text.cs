// Stand-in for the TextMesh Pro text components (TMPro TMP_Text, TextMeshProUGUI): they keep their
// text, colour and font material; ForceMeshUpdate lays the characters out as plain quads in a row.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int vertexIndex;
        public Vector3 topRight;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    public abstract class TMP_Text : Graphic
    {
        const float Advance = 18f, Height = 36f;

        string m_text = string.Empty;
        Material m_fontMaterial;
        readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();
        readonly Mesh m_mesh = new Mesh();

        public virtual string text { get { return m_text; } set { m_text = value; } }

        // The component's own copy of the font material, made when first asked for.
        public virtual Material fontMaterial
        {
            get { return m_fontMaterial ?? (m_fontMaterial = new Material(Shader.Find("TextMeshPro/Distance Field"))); }
            set { m_fontMaterial = value; }
        }

        public TMP_TextInfo textInfo { get { return m_textInfo; } }
        public Mesh mesh { get { return m_mesh; } }

        // Every character gets an entry; each visible one a quad (bottom-left, top-left, top-right,
        // bottom-right) at its place in a single line.
        public void ForceMeshUpdate()
        {
            string s = m_text ?? string.Empty;
            m_textInfo.characterCount = s.Length;
            m_textInfo.characterInfo = new TMP_CharacterInfo[s.Length];
            var vertices = new System.Collections.Generic.List<Vector3>();
            for (int i = 0; i < s.Length; i++)
            {
                float x = i * Advance;
                bool visible = !char.IsWhiteSpace(s[i]);
                m_textInfo.characterInfo[i] = new TMP_CharacterInfo { isVisible = visible, vertexIndex = vertices.Count, topRight = new Vector3(x + Advance, Height, 0) };
                if (!visible)
                    continue;
                vertices.Add(new Vector3(x, 0, 0));
                vertices.Add(new Vector3(x, Height, 0));
                vertices.Add(new Vector3(x + Advance, Height, 0));
                vertices.Add(new Vector3(x + Advance, 0, 0));
            }
            m_mesh.vertices = vertices.ToArray();
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
