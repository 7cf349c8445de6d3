/*
 * Editor helper that rebuilds iTweenPath node lists from context-menu commands. TweakPath samples
 * this object's own path into points spaced just over distance apart. In rope mode, it writes
 * those points into the path on its first child and redraws the rope's LineRenderer. Otherwise it
 * drops the points onto the ground, writes them into the SplineControllers path at the same
 * sibling index, and moves the player, camera and lane rigs to the start, facing the second point.
 * The other commands reverse, split or pad the node list in place. At Start, a rope object hands
 * its grandchild to its own parent and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class iTweenTweaks : MonoBehaviour
{
    public LayerMask groundMask;
    public int insertIndex;
    public int insertAmount;
    /// <summary>
    /// Fraction of the node list that BreakPath gives to the first half.
    /// </summary>
    [Range(0, 1)] public float breakLocation;
    public bool rope;
    public int amount = 100000;
    /// <summary>
    /// Minimum straight-line gap, in world units, between kept sample points.
    /// </summary>
    public float distance = 2;

    // Start is called before the first frame update
    void Start()
    {
        if(rope)
        {
            this.transform.GetChild(0).GetChild(0).SetParent(this.transform.parent);
            Destroy(this.gameObject);
        }
    }
    [ContextMenu("Tweak Path")]
    public void TweakPath()
    {
        print("Don't forget to break prefab instance");

        // The sample count is reset on every run, so the curve is always sampled in 100000 steps,
        // whatever the inspector value.
        amount = 100000;
        iTweenPath path = null;
        if(rope)
        {
            path = this.transform.GetChild(0).GetComponent<iTweenPath>();
        }
        else
        {
            // The target is matched by sibling index, so the order of the SplineControllers
            // children must mirror the order of these objects.
            path = this.transform.root.Find("SplineControllers").GetChild(this.transform.GetSiblingIndex()).GetComponent<iTweenPath>();
        }
        path.enabled = true;
        // Source nodes always come from this object's own path; the target path only receives the
        // result.
        Vector3[] newPoints = GetComponent<iTweenPath>().nodes.ToArray();
        List<Vector3> betterPoints = new List<Vector3>() { Vector3.zero };
        betterPoints[0] = newPoints[0];
        int j = 0;
        for (int i = 0; i < amount; i++)
        {
            // Keeps a sample once it is farther than distance from the last kept point. On a
            // 10-unit curve with distance 2, this yields the start and then roughly four points
            // about 2 units apart.
            if (Vector3.Distance(betterPoints[j], iTween.PointOnPath(newPoints, i / (float)amount)) > distance)
            {
                betterPoints.Add(iTween.PointOnPath(newPoints, i / (float)amount));
                j++;
            }
        }
        // The end node is always appended, even if it lies closer than distance to the previous
        // point, so the list holds at least two points.
        betterPoints.Add(newPoints[newPoints.Length - 1]);
        if(!rope)
        {
            for (int i = 0; i < betterPoints.Count; i++)
            {
                // Casts 500 units down onto groundMask, and a hit point is lifted 0.05 above the
                // surface.
                if (Physics.Raycast(betterPoints[i], Vector3.down, out RaycastHit hit, 500, groundMask))
                {
                    betterPoints[i] = hit.point + Vector3.up * .05f;
                }
                else if (i > 0)
                {
                    // A miss keeps its x and z but copies the previous point's height; a miss at
                    // index 0 keeps its own height.
                    betterPoints[i] = new Vector3(betterPoints[i].x, betterPoints[i - 1].y, betterPoints[i].z);
                }
            }
            // Each rig object is placed at the path start facing the second point; betterPoints[1]
            // exists because the start and the end are always present.
            this.transform.root.Find("PlayerMaster/PlayerRoot").position = betterPoints[0];
            this.transform.root.Find("PlayerMaster/PlayerRoot").LookAt(betterPoints[1]);
            this.transform.root.Find("PlayerMaster/Camera").position = betterPoints[0];
            this.transform.root.Find("PlayerMaster/Camera").LookAt(betterPoints[1]);
            this.transform.root.Find("PlayerMaster/LookAtHead").position = betterPoints[0];
            this.transform.root.Find("PlayerMaster/LookAtHead").LookAt(betterPoints[1]);
            this.transform.root.Find("PlayerMaster/LookAtPos").position = betterPoints[0];
            this.transform.root.Find("PlayerMaster/LookAtPos").LookAt(betterPoints[1]);
            this.transform.root.Find("LaneDrawer").position = betterPoints[0];
            this.transform.root.Find("LaneDrawerLookAt").position = betterPoints[0];
            this.transform.root.Find("LaneDrawer").LookAt(betterPoints[1]);
            this.transform.root.Find("LaneDrawerLookAt").LookAt(betterPoints[1]);
            this.transform.root.Find("Grimmer").position = betterPoints[0];
            this.transform.root.Find("Grimmer").LookAt(betterPoints[1]);
            // The first four children of the target path start at the path start, with their
            // LineRenderer's first position moved there too.
            for (int i = 0; i < 4; i++)
            {
                path.transform.GetChild(i).position = betterPoints[0];
                path.transform.GetChild(i).GetComponent<LineRenderer>().SetPosition(0, betterPoints[0]);
            }
        }
        path.nodes = betterPoints;
        // nodeCount is kept equal to the new list length.
        path.nodeCount = betterPoints.Count;
        if(rope)
        {
            AlignLineRenderer();
        }
    }

    void AlignLineRenderer()
    {
        if(this.transform.GetChild(0) && this.transform.GetChild(0).GetChild(0) && this.transform.GetChild(0).GetChild(0).GetComponent<LineRenderer>())
        {
            LineRenderer ropeLine = this.transform.GetChild(0).GetChild(0).GetComponent<LineRenderer>();
            // Reads the child path that TweakPath has just filled in rope mode.
            Vector3[] points = this.transform.GetChild(0).GetComponent<iTweenPath>().nodes.ToArray();
            ropeLine.positionCount = points.Length;
            for (int i = 0; i < points.Length; i++)
            {
                ropeLine.SetPosition(i, points[i]);
            }
        }
    }

#pragma warning disable IDE0051 // Used in editor only
    [ContextMenu("Reverse Path")]
    void ReversePath()
    {
        // Reversing keeps the length, so nodeCount needs no update.
        GetComponent<iTweenPath>().nodes.Reverse();
    }
#pragma warning restore IDE0051

#pragma warning disable IDE0051 // Used in editor only
    [ContextMenu("Break Path")]
    void BreakPath()
    {
        iTweenPath ogPath = GetComponent<iTweenPath>();
        Vector3[] ogNodes = ogPath.nodes.ToArray();
        // With 10 nodes and breakLocation 0.3, breakPoint is 3, so the first half gets 3 nodes and
        // the second gets 7.
        int breakPoint = Mathf.RoundToInt(ogNodes.Length * breakLocation);
        Vector3[] pathone = new Vector3[breakPoint];
        Vector3[] pathTwo = new Vector3[ogNodes.Length - breakPoint];
        for(int i = 0; i < pathone.Length; i++)
        {
            pathone[i] = ogNodes[i];
        }
        for (int i = 0; i < pathTwo.Length; i++)
        {
            // The second half starts at breakPoint, so the two halves share no node.
            pathTwo[i] = ogNodes[i + breakPoint];
        }
        iTweenPath one = Instantiate(ogPath.gameObject, ogPath.transform.parent).GetComponent<iTweenPath>();
        iTweenPath two = Instantiate(ogPath.gameObject, ogPath.transform.parent).GetComponent<iTweenPath>();
        one.gameObject.name = ogPath.gameObject.name + "_Break1";
        two.gameObject.name = ogPath.gameObject.name + "_Break2";
        // The original stays in the scene under a renamed object, beside both copies.
        ogPath.gameObject.name = ogPath.gameObject.name + "_Old";
        one.nodeCount = pathone.Length;
        two.nodeCount = pathTwo.Length;
        for (int i = 0; i < pathone.Length; i++)
        {
            one.nodes[i] = pathone[i];
        }
        for (int i = 0; i < pathTwo.Length; i++)
        {
            two.nodes[i] = pathTwo[i];
        }
        // The copies came with all the original nodes; each keeps only its part.
        one.nodes.RemoveRange(pathone.Length, one.nodes.Count - pathone.Length);
        two.nodes.RemoveRange(pathTwo.Length, two.nodes.Count - pathTwo.Length);
    }
#pragma warning restore IDE0051

#pragma warning disable IDE0051 // Used in editor only
    [ContextMenu("Insert Nodes")]
    void InsertNodes()
    {
        List<Vector3> newList = GetComponent<iTweenPath>().nodes;
        for (int i = 0; i < insertAmount; i++)
        {
            // Duplicates the node at insertIndex insertAmount times and pushes later nodes along.
            // For example, index 2 and amount 3 on 5 nodes gives 8 nodes, with node 2 repeated
            // four times.
            newList.Insert(insertIndex, newList[insertIndex]);
            GetComponent<iTweenPath>().nodeCount++;
        }
        GetComponent<iTweenPath>().nodes = newList;
    }
#pragma warning restore IDE0051
}
