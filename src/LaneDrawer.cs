/*
 * Traces four lane lines behind this object and saves or loads them. OnCreatePoint takes four
 * LineRenderers under SplineControllers/SplineController and starts a coroutine. Every 0.05
 * seconds it writes one point per line at a fixed sideways offset, drops the point onto the ground
 * below and reschedules itself until finished is set. RecordPositions writes the lines to a
 * per-scene binary file under the data folder, and SetPositions reads that file back into the
 * spline controller chosen by GameManager's currentPath.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;

[System.Serializable]
public class LaneRendererData {
    public float[] p1x, p1y, p1z, p2x, p2y, p2z, p3x, p3y, p3z, p4x, p4y, p4z;
}

public class LaneDrawer : MonoBehaviour {
    public bool legacy;
    public string additionalDataPathText;
    /// <summary>
    /// Sideways distance of the line being written, rewritten for each line on every pass.
    /// </summary>
    public float offset;
    public LineRenderer[] l;
    public bool finished;
    /// <summary>
    /// Per-line flag that marks the legacy mode's first pass.
    /// </summary>
    private bool[] setFirstPoint;

    public void OnCreatePoint() {
        l = new LineRenderer[4];
        Transform spliners = transform.parent.Find("SplineControllers/SplineController");
        for (int i = 0; i < 4; i++)
            l[i] = spliners.GetChild(i).GetComponent<LineRenderer>();

        if (!legacy)
            StartCoroutine(CreatePoint());
        else {
            // Legacy mode expects each line to already hold at least two points, since its first
            // pass writes to index positionCount - 2.
            setFirstPoint = new bool[4] { false, false, false, false };
            StartCoroutine(CreatePointLegacy());
        }
    }

    IEnumerator CreatePoint() {
        // Each call waits 0.05 s, writes one point per line and then starts a fresh call, giving
        // about 20 points a second until finished is true.
        yield return new WaitForSeconds(0.05f);
        for (int i = 0; i < 4; i++) {

            if (i == 0)
                offset = -0.6f;
            else if (i == 1)
                offset = 0.6f;
            else if (i == 2)
                offset = -1.75f;
            else if (i == 3)
                offset = 1.75f;

            // A line keeps at most 110 points. Below that it grows by one; at 110, points 1 to 109
            // move down one index, so the oldest drops off and the last slot is reused.
            if (l[i].positionCount < 110)
                l[i].positionCount += 1;
            else {
                for (int p = 0; p < 109; p++) {
                    l[i].SetPosition(p, l[i].GetPosition(p + 1));
                }
            }
            // The point starts 0.1 above this object's position, at the offset.
            l[i].SetPosition(l[i].positionCount - 1, transform.position + transform.right * offset + Vector3.up * 0.1f);

            RaycastHit rch;
            // A downward ray from 3 units above, up to 10 long, on the player's groundMask snaps
            // the point to 0.1 above the hit; with no hit the unsnapped point stays.
            if (Physics.Raycast(l[i].GetPosition(l[i].positionCount - 1) + Vector3.up * 3f, -Vector3.up, out rch, 10f, transform.parent.Find("PlayerMaster/PlayerRoot").GetChild(0).GetComponent<PlayerController>().groundMask)) {
                l[i].SetPosition(l[i].positionCount - 1, rch.point + Vector3.up * 0.1f);
            }
        }

        if (!finished)
            StartCoroutine(CreatePoint());
    }

    IEnumerator CreatePointLegacy() {
        yield return new WaitForSeconds(0.05f);
        for (int i = 0; i < 4; i++) {

            if (i == 0)
                offset = -0.6f;
            else if (i == 1)
                offset = 0.6f;
            else if (i == 2)
                offset = -1.75f;
            else if (i == 3)
                offset = 1.75f;

            // On its first pass a line's second-last point is moved 4 units behind this object and
            // snapped, and after that each pass appends a point. Legacy lines have no 110-point
            // limit.
            if (!setFirstPoint[i]) {
                setFirstPoint[i] = true;
                l[i].SetPosition(l[i].positionCount - 2, transform.position + transform.right * offset + Vector3.up * 0.1f + transform.forward * -4f);

                RaycastHit rch;
                if (Physics.Raycast(l[i].GetPosition(l[i].positionCount - 2) + Vector3.up * 3f, -Vector3.up, out rch, 10f, transform.parent.Find("PlayerMaster/PlayerRoot").GetChild(0).GetComponent<PlayerController>().groundMask))
                    l[i].SetPosition(l[i].positionCount - 2, rch.point + Vector3.up * 0.1f);
            } else
                l[i].positionCount += 1;

            // The newest point is written and snapped the same way as in CreatePoint.
            l[i].SetPosition(l[i].positionCount - 1, transform.position + transform.right * offset + Vector3.up * 0.1f);



            RaycastHit rch2;
            if (Physics.Raycast(l[i].GetPosition(l[i].positionCount - 1) + Vector3.up * 3f, -Vector3.up, out rch2, 10f, transform.parent.Find("PlayerMaster/PlayerRoot").GetChild(0).GetComponent<PlayerController>().groundMask))
                l[i].SetPosition(l[i].positionCount - 1, rch2.point + Vector3.up * 0.1f);
        }

        if (!finished)
            StartCoroutine(CreatePointLegacy());
    }

    [ContextMenu("Record Positions")]
    public void RecordPositions() {
        // Reads l as filled by OnCreatePoint or SetPositions, so one of them must have run first.
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create overwrites an existing file of the same scene and suffix, and the
        // LanePositions folder must already exist.
        FileStream fs = File.Create(Application.dataPath + "/LanePositions/LanePositions_" + SceneManager.GetActiveScene().name + additionalDataPathText + ".dat");

        LaneRendererData data = new LaneRendererData();

        data.p1x = new float[l[0].positionCount];
        data.p1y = new float[l[0].positionCount];
        data.p1z = new float[l[0].positionCount];

        data.p2x = new float[l[0].positionCount];
        data.p2y = new float[l[0].positionCount];
        data.p2z = new float[l[0].positionCount];

        data.p3x = new float[l[0].positionCount];
        data.p3y = new float[l[0].positionCount];
        data.p3z = new float[l[0].positionCount];

        data.p4x = new float[l[0].positionCount];
        data.p4y = new float[l[0].positionCount];
        data.p4z = new float[l[0].positionCount];


        for (int i = 0; i < 4; i++) {
            for (int t = 0; t < l[0].positionCount; t++) {
                    if (i == 0) {
                        data.p1x[t] = l[i].GetPosition(t).x;
                        data.p1y[t] = l[i].GetPosition(t).y;
                        data.p1z[t] = l[i].GetPosition(t).z;
                    } else if (i == 1) {
                        data.p2x[t] = l[i].GetPosition(t).x;
                        data.p2y[t] = l[i].GetPosition(t).y;
                        data.p2z[t] = l[i].GetPosition(t).z;
                    } else if (i == 2) {
                        data.p3x[t] = l[i].GetPosition(t).x;
                        data.p3y[t] = l[i].GetPosition(t).y;
                        data.p3z[t] = l[i].GetPosition(t).z;
                    } else if (i == 3) {
                        data.p4x[t] = l[i].GetPosition(t).x;
                        data.p4y[t] = l[i].GetPosition(t).y;
                        data.p4z[t] = l[i].GetPosition(t).z;
                    }
            }
        }

        bf.Serialize(fs, data);
        fs.Close();
    }

    [ContextMenu("Set Positions")]
    public void SetPositions() {
        // Without the file, only an error is logged and the lines are left untouched.
        if (File.Exists(Application.dataPath + "/LanePositions/LanePositions_" + SceneManager.GetActiveScene().name + additionalDataPathText + ".dat")) {
            l = new LineRenderer[4];
            print(transform.parent.Find("SplineControllers").name);
            for (int i = 0; i < 4; i++)
                l[i] = transform.parent.Find("SplineControllers").GetChild(FindObjectOfType<GameManager>().currentPath).GetChild(i).GetComponent<LineRenderer>();

            BinaryFormatter bf = new BinaryFormatter();
            FileStream fs = File.Open(Application.dataPath + "/LanePositions/LanePositions_" + SceneManager.GetActiveScene().name + additionalDataPathText + ".dat", FileMode.Open);
            LaneRendererData data = (LaneRendererData)bf.Deserialize(fs);
            fs.Close();

            l[0].positionCount = data.p1x.Length;
            l[1].positionCount = data.p2x.Length;
            l[2].positionCount = data.p3x.Length;
            l[3].positionCount = data.p4x.Length;

            for (int i = 0; i < 4; i++) {
                for (int t = 0; t < l[0].positionCount; t++) {
                    if (i == 0)
                        l[i].SetPosition(t, new Vector3(data.p1x[t], data.p1y[t], data.p1z[t]));
                    else if (i == 1)
                        l[i].SetPosition(t, new Vector3(data.p2x[t], data.p2y[t], data.p2z[t]));
                    else if (i == 2)
                        l[i].SetPosition(t, new Vector3(data.p3x[t], data.p3y[t], data.p3z[t]));
                    else if (i == 3)
                        l[i].SetPosition(t, new Vector3(data.p4x[t], data.p4y[t], data.p4z[t]));
                }
            }
        } else {
            Debug.LogError("File does not exist");
        }
    }
}
